/*
 * Drives the login page: the version check against the service's AppVersion, the remember-me
 * username kept in securestorage.txt in the data folder, the password eye toggle, logging in
 * (including a retry after a failed look-up and the error cases), and the spacer added while an
 * entry has focus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HrmsService;
using Xamarin.Forms;
using Xunit;

namespace PelvoVio.Tests
{
    public class LoginTests : AppTest
    {
        /// <summary>
        /// An absent file reads as an empty string, so "nothing remembered" and "never written"
        /// compare the same.
        /// </summary>
        string Stored => File.Exists(Path.Combine(DataFolder, "securestorage.txt")) ? File.ReadAllText(Path.Combine(DataFolder, "securestorage.txt")) : "";

        [Fact]
        public void VersionCheck_ShowsTheManifestVersionAndWarnsWhenTheServiceHasANewer()
        {
            // Raising the service's version above the app's 1.0 is what makes the newer-version
            // alert appear.
            Data.AppVersion = "2.0";
            Launch();
            WaitFor("label lblAppVer Version 1.0");
            WaitFor("alert: Info: A newer version of the app is available.");
        }

        [Fact]
        public void VersionCheck_ServiceUnreachable_ShowsTheError()
        {
            // Points the app at a loopback port where the test expects the connection to be
            // refused, so the version check fails and shows that error.
            Environment.SetEnvironmentVariable("PELVOVIO_SERVICE_URL", "http://127.0.0.1:9/WebServices/Service.asmx");
            Launch();
            WaitFor("alert: Error: Connection refused");
        }

        [Fact]
        public void RememberMe_StoresTheUsernameFillsItAtStartAndRemovesItWhenUnticked()
        {
            Launch();
            WaitFor("Version 1.0");
            Do("type Username alice", "tap chkRemember");
            // The file holds tab-separated key and value pairs; Trim drops the line end, so the
            // result must be the username entry alone.
            Assert.Equal("username_token\talice", Stored.Trim());

            // On the second launch the remembered username is filled in and the box is already
            // ticked; unticking it empties the file.
            Launch();
            WaitFor("entry txtUsername [alice] (Username)");
            WaitFor("check chkRemember [x]");
            Do("tap chkRemember");
            Assert.Equal("", Stored.Trim());
        }

        [Fact]
        public void RememberMe_WithNoUsername_AsksForIt()
        {
            Launch();
            WaitFor("Version 1.0");
            Do("tap chkRemember");
            WaitFor("alert: Error: Please fill in Username and Password");
        }

        [Fact]
        public void EyeImage_TogglesThePasswordBetweenShownAndHidden()
        {
            Launch();
            WaitFor("Version 1.0");
            Do("type Password secret", "tap PasswordImg", "show");
            WaitFor("entry txtPassword [secret] (Password)");
            WaitFor("image PasswordImg eye_open.png");
            Do("tap PasswordImg", "show");
            WaitFor("entry txtPassword [******] (Password)");
            WaitFor("image PasswordImg eye_closed.png");
        }

        [Fact]
        public void LogIn_FillsTheUserOpensTheTabsAndClearsTheFields()
        {
            Launch();
            WaitFor("Version 1.0");
            var login = (MainPage)Application.Current.MainPage;
            Do("type Username alice", "type Password alice123", "tap LOGIN");
            WaitFor("progress loadOverlay 1.0");
            WaitFor("tabs: [Menu] Profile");
            Assert.Equal("Alice Tan", App.currUser.FullName);
            Assert.Equal(Alice, App.currUser.UserUID);
            Assert.Equal("alice", App.currUser.Username);
            // Polled, because the fields may still hold their text for a moment after the tabs are
            // on screen.
            Eventually(() => login.FindByName<Entry>("txtUsername").Text == "" && login.FindByName<Entry>("txtPassword").Text == "");
        }

        [Fact]
        public void LogIn_RetriedAfterAFailedFirstTry_FillsTheUser()
        {
            Launch();
            WaitFor("Version 1.0");
            // The list is swapped in after the page is up; the service's first enumeration of its
            // users now throws, so reaching the tabs shows that the login was tried again.
            Data.Users = new UsersFailingOnce(Data.Users);
            Do("type Username alice", "type Password alice123", "tap LOGIN");
            WaitFor("tabs: [Menu] Profile");
            Assert.Equal(Alice, App.currUser.UserUID);
        }

        /// <summary>The service's users, failing the first look-up.</summary>
        class UsersFailingOnce : List<HrmsData.User>, IEnumerable<HrmsData.User>
        {
            /// <summary>
            /// Becomes true on the first enumeration through the interface, so only that first one
            /// throws.
            /// </summary>
            bool failed;
            public UsersFailingOnce(IEnumerable<HrmsData.User> users) : base(users) { }

            /// <summary>
            /// An explicit interface implementation: only callers that enumerate through
            /// IEnumerable of User, such as LINQ, reach it, while List's own public GetEnumerator,
            /// which the return below calls, goes past it.
            /// </summary>
            IEnumerator<HrmsData.User> IEnumerable<HrmsData.User>.GetEnumerator()
            {
                if (!failed)
                {
                    failed = true;
                    throw new InvalidOperationException("The user store is busy.");
                }
                return GetEnumerator();
            }
        }

        [Fact]
        public void LogIn_WithAnEmptyFieldOrAWrongPassword_SaysWhy()
        {
            Launch();
            WaitFor("Version 1.0");
            // The first tap has only a username, which fails the empty-field check; the second
            // adds a wrong password and is rejected by the service.
            Do("type Username alice", "tap LOGIN");
            WaitFor("alert: Error: Please enter username and password.");
            Do("type Password wrong", "tap LOGIN");
            WaitFor("alert: Login Error: Invalid username or password.");
        }

        [Fact]
        public void FocusingAnEntry_MakesRoomAboveTheKeyboardUntilItLosesFocus()
        {
            Launch();
            WaitFor("Version 1.0");
            var login = (MainPage)Application.Current.MainPage;
            var spacer = login.FindByName<StackLayout>("PopulateData");
            var entry = login.FindByName<Entry>("txtUsername");
            // SetValueFromRenderer with IsFocusedPropertyKey changes focus as a renderer would;
            // the spacer gains one child on focus and loses it on unfocus.
            AndroidStub.Phone.Invoke(() => ((IElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true));
            Assert.Single(spacer.Children);
            AndroidStub.Phone.Invoke(() => ((IElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false));
            Assert.Empty(spacer.Children);
        }
    }
}
