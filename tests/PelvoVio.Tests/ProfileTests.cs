/*
 * Drives the app's Profile tab through the text commands of AppTest: each test logs in, switches
 * tabs, then waits for labels, entries and alerts to appear in the returned screen text. The
 * password tests check the alerts, then confirm the outcome through the next login or the stored
 * user data.
 */
using System.Linq;
using Xunit;

namespace PelvoVio.Tests
{
    public class ProfileTests : AppTest
    {
        /// <summary>
        /// Waiting for the tab bar to show Profile selected makes each later step start on that
        /// tab.
        /// </summary>
        void OpenProfile(string username, string password)
        {
            LogIn(username, password);
            Do("tab Profile");
            WaitFor("tabs: Menu [Profile]");
        }

        [Fact]
        public void Profile_ShowsTheUsersDetails()
        {
            OpenProfile("alice", "alice123");
            WaitFor("label lblFullName Alice Tan");
            WaitFor("label lblNickName Alice");
            WaitFor("label lblOfficeEmail alice.tan@hrms.example");
            WaitFor("label lblOfficeContactNo +65 6123 4567");
            WaitFor("label lblContactNo +65 9123 4567");
            WaitFor("label lblAccStatus Active");
        }

        [Fact]
        public void Profile_WithNoDetails_SaysNoRecordInEachLabel()
        {
            OpenProfile("carol", "carol123");
            var shown = WaitFor("label lblAccStatus No record found.");
            // Counts screen lines ending in the message; six matches the six labels checked in the
            // first test.
            Assert.Equal(6, shown.Split('\n').Count(line => line.EndsWith("No record found.")));
        }

        [Fact]
        public void ChangePassword_KeepsTheNewPasswordForTheNextLogin()
        {
            OpenProfile("alice", "alice123");
            Do("type txtOldPassword alice123", "type txtNewPassword n3w", "type txtConfirmPassword n3w", "tap Change");
            WaitFor("alert: Info: Password Changed.");
            // An empty old-password entry shows the fields are cleared after a successful change.
            WaitFor("entry txtOldPassword [] ()");
            Do("tap LOGOUT", "Yes");
            WaitFor("(MainPage) ==");
            Do("type Username alice", "type Password n3w", "tap LOGIN");
            WaitFor("tabs: [Menu] Profile");
        }

        [Fact]
        public void ChangePassword_EmptyMismatchedOfflineOrWrong_SaysWhyAndKeepsTheFields()
        {
            OpenProfile("alice", "alice123");
            // Typing carries over between steps, so the failures come in order: no confirmation,
            // mismatch, no network, then a wrong old password.
            Do("type txtOldPassword wrong", "type txtNewPassword n3w", "tap Change");
            WaitFor("alert: Error: All Fields are required!");
            Do("type txtConfirmPassword other", "tap Change");
            WaitFor("alert: Error: Re-type Password must be the same as New Password!");
            Do("type txtConfirmPassword n3w", "set PELVOVIO_NETWORK none", "tap Change");
            WaitFor("alert: Error: No Internet Connection");
            // Setting the variable with no value brings the network back, so the old-password
            // check is reached.
            Do("set PELVOVIO_NETWORK", "tap Change");
            WaitFor("alert: Info: Old password is incorrect.");
            Do("show");
            // The masked old password shows the fields are kept after a failed change.
            WaitFor("entry txtOldPassword [*****] ()");
            // The first stored user must still hold the original password.
            Assert.Equal("alice123", Data.Users[0].Password);
        }
    }
}
