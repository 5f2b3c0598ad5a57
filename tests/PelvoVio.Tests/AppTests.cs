/*
 * Calls App's static user and navigation helpers directly and checks which page each one leaves as
 * Application.Current.MainPage, then checks that a BottomBarPage keeps its mode and theme and
 * raises CurrentPageChanged.
 */
using AndroidStub;
using BottomBar.XamarinForms;
using PelvoVio.Views;
using Xamarin.Forms;
using Xunit;

namespace PelvoVio.Tests
{
    public class AppTests : AppTest
    {
        [Fact]
        public void AppCalls_SetTheUserAndThePageTheyName()
        {
            Launch();
            WaitFor("Version 1.0");
            var user = new Model.User { FullName = "Alice Tan", UserUID = Alice };
            // Changes to App are made through Phone.Invoke, and the asserts read the state only
            // after each call has returned.
            Phone.Invoke(() => App.SetUserDetails(user));
            Assert.Same(user, App.currUser);
            Phone.Invoke(() =>
            {
                // checkStatus chooses the page from the IsLoggedIn property: true leads to
                // AppShell and false to MainPage, as the asserts after each call show.
                Application.Current.Properties["IsLoggedIn"] = true;
                App.checkStatus();
            });
            Assert.IsType<AppShell>(Application.Current.MainPage);
            Assert.Equal(("Alice Tan", Alice), (App.currUser.FullName, App.currUser.UserUID));

            Phone.Invoke(App.ClearUserDetails);
            Assert.Null(App.currUser);
            // Clearing the user also empties Application.Current.Properties, so the stored
            // IsLoggedIn flag is gone as well.
            Assert.Empty(Application.Current.Properties);

            Phone.Invoke(() =>
            {
                Application.Current.Properties["IsLoggedIn"] = false;
                App.checkStatus();
            });
            Assert.IsType<MainPage>(Application.Current.MainPage);

            Phone.Invoke(App.SetMainPage);
            Assert.IsType<MenuPage>(Application.Current.MainPage);
            Phone.Invoke(App.SetNavPage);
            Assert.IsType<AppShell>(Application.Current.MainPage);
            Phone.Invoke(App.NavToLoginPage);
            Assert.IsType<MainPage>(Application.Current.MainPage);
        }

        [Fact]
        public void BottomBarPage_KeepsItsModeAndThemeAndRaisesCurrentPageChanged()
        {
            // Forms is set up here because this page is built directly, without launching the app.
            Forms.Init(null, null);
            var bar = new BottomBarPage { FixedMode = true, BarTheme = BottomBarPage.BarThemeTypes.DarkWithAlpha };
            bar.Children.Add(new ContentPage { Title = "One" });
            var raised = 0;
            bar.CurrentPageChanged += (sender, e) => raised++;
            // The counter goes up once for each handler call, so a value of 1 shows the event was
            // raised exactly once.
            bar.RaiseCurrentPageChanged();
            Assert.Equal(1, raised);
            Assert.True(bar.FixedMode);
            Assert.Equal(BottomBarPage.BarThemeTypes.DarkWithAlpha, bar.BarTheme);
        }
    }
}
