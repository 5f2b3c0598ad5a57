/*
 * Covers how the app starts: the splash screen leading to the login page, and a second launch that
 * goes straight to the tabs for a user who is already logged in.
 */
using Xunit;

namespace PelvoVio.Tests
{
    public class LaunchTests : AppTest
    {
        [Fact]
        public void Splash_AnimatesIgnoresBackThenOpensLoginThroughMainActivity()
        {
            Launch(splash: true);
            WaitFor("== SplashActivity ==");
            WaitFor("ImageView imageView: splash_animation, animation-list of 1 frame(s), running");
            Do("back");
            // Back is pressed while the splash runs; half a second with no closing message shows
            // the press was ignored.
            Assert.DoesNotContain("(the app is closed)", After(500));
            WaitFor("(MainPage) ==", 10);
            WaitFor("Version 1.0");
            Assert.IsType<DataManager>(App.DataManager);
        }

        [Fact]
        public void LoggedIn_NextStartOpensTheTabsForTheStoredUser()
        {
            LogIn();
            // Clearing the in-memory user first means Alice's UID can only come back from what the
            // app stored at login.
            App.currUser = new Model.User();
            Launch();
            WaitFor("tabs: [Menu] Profile");
            Assert.Equal(Alice, App.currUser.UserUID);
            WaitFor("picker ddlProject Select Project: P-1001 / P-1002");
        }
    }
}
