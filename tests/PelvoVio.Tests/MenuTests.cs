/*
 * Tests the menu tab after login: the project and site status pickers, the latest check-in loaded
 * from the service, checking in with a position and address from the phone's settings, the
 * validation errors and the failure log, checking out, and logging out. CheckInAtTheService puts
 * an open check-in (status "1") into the service's data before login, so the menu starts in the
 * checked-in state.
 */
using System;
using System.Globalization;
using System.Linq;
using PelvoVio.Views;
using Xamarin.Forms;
using Xunit;

namespace PelvoVio.Tests
{
    public class MenuTests : AppTest
    {
        /// <summary>
        /// The position string is given ready-made in the form the app itself sends, so the menu
        /// shows the same data it would after a check-in made on the phone.
        /// </summary>
        void CheckInAtTheService() =>
            Service.submitCheckIn(Guid.NewGuid().ToString(), Alice, null, "Long: 103.8500, Lat: 1.2893", "Harbour Front", "1", OnSite, "2026-12-14 08:00:00", Project1001, Alice);

        [Fact]
        public void MenuLoads_PickersAndTheLatestCheckIn()
        {
            CheckInAtTheService();
            LogIn();
            WaitFor("label lblProject P-1001");
            WaitFor("label lblSiteStatus On Site");
            // The newline pins the order of the buttons and that Check Out carries no "(disabled)"
            // after it: Check In disabled with Check Out enabled is the checked-in state.
            WaitFor("button btnCheckIn Check In (disabled)\nbutton btnCheckOut Check Out\n");
            WaitFor("row: 2026-12-14 08:00:00 | 1 | On Site | P-1001");
            Assert.Equal(Project1001, App.DataManager.getAttendanceDetailsList(Alice).Single().ProjectUID);
        }

        [Fact]
        public void MenuLoads_NotCheckedIn_PickersFilledAndOnlyCheckInEnabled()
        {
            LogIn();
            WaitFor("picker ddlProject Select Project: P-1001 / P-1002; selected: none");
            WaitFor("picker ddlSiteStatus Select Site Status: On Site / Off Site / Standby; selected: none");
            WaitFor("button btnCheckIn Check In\nbutton btnCheckOut Check Out (disabled)");
        }

        [Fact]
        public void MenuLoads_EmptyListsSayNoRecordsAndAnOfflinePullSaysNoInternet()
        {
            // carol's lists come back empty, which the message label reports while the pickers
            // still fill.
            LogIn("carol", "carol123");
            WaitFor("picker ddlSiteStatus Select Site Status: On Site");
            var menu = (MenuPage)((Shell)Application.Current.MainPage).CurrentPage;
            Assert.Equal("No record(s) found.", menu.FindByName<Label>("lblMsg").Text);
            // With the network set to none, a pull to refresh reports the missing connection
            // instead of loading.
            Do("set PELVOVIO_NETWORK none", "pull");
            WaitFor("alert: Error: No Internet Connection");
        }

        [Fact]
        public void CheckIn_SendsTheCutPositionAndAddressAndShowsTheCheckedInState()
        {
            LogIn();
            WaitFor("picker ddlSiteStatus Select Site Status: On Site");
            // The position is given as latitude then longitude with eight decimals; the record
            // writes longitude first, cut to four places: -103.85007198 becomes -103.8500 and
            // 1.28936731 becomes 1.2893. Of the eight address parts, the record uses all but the
            // second and the last.
            Do("set PELVOVIO_LOCATION 1.28936731,-103.85007198", "set PELVOVIO_ADDRESS Harbour Front;Marina Way;Downtown;Central;018989;Central Region;Singapore;SG");
            // Picker indexes start at 0, so ddlProject 1 is the second project, P-1002, as the
            // label then shows.
            Do("pick ddlProject 1", "pick ddlSiteStatus 0", "tap Check In");
            WaitFor("alert: Info: Successfully Check In");
            WaitFor("label lblProject P-1002");
            WaitFor("button btnCheckIn Check In (disabled)\nbutton btnCheckOut Check Out\n");
            var record = Data.Attendance.Single();
            Assert.Equal("1", record.Status);
            Assert.Equal("Long: -103.8500, Lat: 1.2893", record.Coordinates);
            Assert.Equal("Name : Harbour Front, SubLocality : Downtown, Locality : Central, PostalCode : 018989, Area : Central Region, Country : Singapore", record.Location);
        }

        [Fact]
        public void CheckIn_InACommaLanguageWithFewDecimals_SendsThePositionWithAPoint()
        {
            // de-DE writes decimals with a comma, so the expected "1.5" shows that the position is
            // formatted with a point whatever the culture; 1.5 also stays as written, while the
            // longitude 103.85007198 is cut to 103.8500.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                LogIn();
                WaitFor("picker ddlSiteStatus Select Site Status: On Site");
                Do("set PELVOVIO_LOCATION 1.5,103.85007198", "pick ddlProject 0", "pick ddlSiteStatus 0", "tap Check In");
                WaitFor("alert: Info: Successfully Check In");
                Assert.Equal("Long: 103.8500, Lat: 1.5", Data.Attendance.Single().Coordinates);
            }
            finally
            {
                // DefaultThreadCurrentCulture applies to the whole process, so it is reset even
                // when the test fails, to keep later tests in their default culture.
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        [Fact]
        public void CheckIn_WithNoSelectionOrLocationOff_SaysWhyAndLogsTheFailure()
        {
            LogIn();
            WaitFor("picker ddlSiteStatus Select Site Status: On Site");
            Do("pick ddlProject 0", "tap Check In");
            WaitFor("alert: Error: Please Select Project/Site Status");
            // The trailing newline checks that Check In is still enabled after the refused try.
            WaitFor("button btnCheckIn Check In\n");
            // Now both pickers have a selection, so the location check is the one that fails.
            Do("set PELVOVIO_LOCATION off", "pick ddlSiteStatus 0", "tap Check In");
            WaitFor("alert: Error: Please turn on Location");
            Assert.Empty(Data.Attendance);
            // The failure log reaches the service without the test waiting on it, so it is polled;
            // the entry is matched by position: index 0 holds the page title, 1 the handler and 10
            // the user.
            Eventually(() => Data.Logs.Any(log => log[0] == "Check In" && log[1] == "btnCheckIn_Clicked" && log[10] == Alice));
        }

        [Fact]
        public void CheckOut_ClosesTheOpenCheckInWithItsProjectAndSiteStatus()
        {
            CheckInAtTheService();
            LogIn();
            WaitFor("label lblProject P-1001");
            Do("tap Check Out");
            WaitFor("alert: Info: Successfully Check Out");
            WaitFor("picker ddlProject Select Project");
            WaitFor("button btnCheckIn Check In\nbutton btnCheckOut Check Out (disabled)");
            var record = Data.Attendance.Last();
            // The check-out record carries the open check-in's project and site status, even
            // though the pickers were empty when Check Out was tapped.
            Assert.Equal(("2", Project1001, OnSite), (record.Status, record.ProjectUID, record.SiteStatus));
        }

        [Fact]
        public void LogOut_NoStaysYesShowsTheLoginPageWithABlankUser()
        {
            LogIn();
            Do("tap LOGOUT");
            WaitFor("alert: Log Out: Are you sure to log out? [Yes] [No]");
            // "No" answers the first alert, and the page is still AppShell when LOGOUT is tapped
            // again.
            Do("No", "tap LOGOUT");
            Assert.IsType<AppShell>(Application.Current.MainPage);
            WaitFor("alert: Log Out");
            Do("Yes");
            WaitFor("(MainPage) ==");
            // After logging out, the current user is a blank User, not null, so its UID reads as
            // null.
            Assert.Null(App.currUser.UserUID);
            // Launching again still shows the login page, so the logged-in state was cleared as
            // well.
            Launch();
            WaitFor("(MainPage) ==");
        }
    }
}
