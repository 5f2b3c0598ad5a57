/*
 * Drives a login page. The constructor shows the app version, asks the data manager whether that
 * version is the latest, and fills the username from secure storage. Pressing login locks the
 * inputs and checks that both fields have text. It then passes them to validateUser, which
 * animates the overlay's progress and asks the data manager to validate. On "OK", validateUser
 * marks the user logged in and switches navigation. The remember checkbox stores or clears the
 * saved username, and the focus handlers add or remove a spacer so the fields can scroll above the
 * keyboard.
 */
using System;
using System.Collections.Generic;
using PelvoVio.Data;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelvoVio
{

    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Holds the result of the version check; only CheckAppVersion sets it, and an outdated
        /// version only raises a warning, so login is not blocked.
        /// </summary>
        bool IsLatest;


        private string strAppVer = string.Empty;
        public MainPage()
        {
            InitializeComponent();
            // Both calls are async void, so the constructor does not wait for them; they come
            // after InitializeComponent because they use the named controls.
            CheckAppVersion();
            OnDisplay();
        }

        private async void CheckAppVersion()
        {
            try
            {
                var strAppVersion = DependencyService.Get<IAppVersionProvider>().AppVersion;
                lblAppVer.Text = string.Format("Version {0}", strAppVersion);

                IsLatest = App.DataManager.checkAppVersion(strAppVersion);

                if (IsLatest == false)
                {
                    await DisplayAlert("Info", string.Format("A newer version of the app is available.{0}Please update app before proceeding.",Environment.NewLine), "OK");
                }
            }
            catch (Exception ex)
            {
                // With no network, the exception message is shown first and then a second alert
                // about the connection; otherwise only the message appears.
                if(Connectivity.NetworkAccess == NetworkAccess.None)
                {
                    await DisplayAlert("Error", ex.Message, "OK");
                    await DisplayAlert("Error", "No Internet Connection", "OK");

                }
                else
                {
                    await DisplayAlert("Error", ex.Message, "OK");
                }
            }

        }

        private async void btnLogin_Clicked(object sender, EventArgs e)
        {
            btnLogin.IsEnabled = false;
            txtPassword.IsEnabled = false;
            txtUsername.IsEnabled = false;

            try
            {
                lblErrMsg.Text = "";
                if (string.IsNullOrEmpty(txtPassword.Text) || string.IsNullOrEmpty(txtUsername.Text))
                {
                    await DisplayAlert("Error", "Please enter username and password.", "OK");
                    btnLogin.IsEnabled = true;
                    txtUsername.IsEnabled = true;
                    txtPassword.IsEnabled = true;
                    return;
                }
                else
                {
                    // validateUser is async void and not awaited, so this handler returns at once
                    // with the controls still disabled; validateUser re-enables them when it ends
                    // and catches its own exceptions, so the catch below does not see them.
                    validateUser(txtUsername.Text, txtPassword.Text);
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Please turn on Location Information and make sure you are having stable internet connection.", "OK");
                btnLogin.IsEnabled = true;
                txtUsername.IsEnabled = true;
                txtPassword.IsEnabled = true;
            }
        }

        public async void validateUser(string username, string password)
        {
            try
            {
                // Only on iOS is the overlay shown and hidden here; on other platforms only its
                // progress value changes.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    loadOverlay.IsVisible = true;
                }

                // The bar reaches half over one second before validation, which then runs
                // synchronously.
                await loadOverlay.ProgressTo(0.5, 1000, Easing.Linear);
                // Any result other than exactly "OK" is treated as an error message and shown to
                // the user.
                var strResult = App.DataManager.ValidateUser(username, password);

                if (strResult == "OK")
                {
                    // On success the user is stored as logged in for the next start, the bar
                    // fills over one second, then waits one more second, then navigation starts.
                    // The bar and the fields are reset afterwards, in case this page is shown again.
                    App.Current.Properties["IsLoggedIn"] = true;
                    App.SetUserDetails(App.currUser);
                    await loadOverlay.ProgressTo(1, 1000, Easing.Linear);
                    await System.Threading.Tasks.Task.Delay(1000);
                    App.SetNavPage();
                    await loadOverlay.ProgressTo(0, 1000, Easing.Linear);
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        loadOverlay.IsVisible = false;
                    }
                    txtPassword.Text = string.Empty;
                    txtUsername.Text = string.Empty;
                }
                else
                {
                    await DisplayAlert("Login Error", strResult, "OK");
                    // A duration of 0 snaps the bar back to empty at once.
                    await loadOverlay.ProgressTo(0, 0, Easing.Linear);
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        loadOverlay.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
                await loadOverlay.ProgressTo(0, 0, Easing.Linear);
                if (Device.RuntimePlatform == Device.iOS)
                {
                    loadOverlay.IsVisible = false;
                }
            }

            // Reached after success, failure or exception alike, so the inputs become usable again
            // in each case.
            btnLogin.IsEnabled = true;
            txtUsername.IsEnabled = true;
            txtPassword.IsEnabled = true;
        }

        private void UserPassword_Focused(object sender, FocusEventArgs e)
        {
            // Shrinks the first row to 50 and appends a 300-high spacer so the scroll view has
            // room to bring the overlay to the top; each focus adds another spacer, and unfocus
            // clears them and restores the automatic row height.
            rowfirst.Height = new GridLength(50);

            var spacer = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 300
            };

            PopulateData.Children.Add(spacer);

            scroll.ScrollToAsync(loadOverlay, ScrollToPosition.Start, true);
        }

        private void UserPassword_UnFocused(object sender, FocusEventArgs e)
        {
            rowfirst.Height = GridLength.Auto;
            PopulateData.Children.Clear();
        }

        protected async void OnDisplay()
        {
            try
            {
                var strUser = await SecureStorage.GetAsync("username_token");
                txtUsername.Text = strUser;
                // A stored username is taken to mean remember was chosen earlier, so the box is
                // ticked.
                if (strUser != null)
                {
                    chkRemember.IsChecked = true;
                }
                else
                {
                    chkRemember.IsChecked = false;
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Device doesn't support secure storage", "OK");
            }
        }

        private async void OnCheckBoxChanged(object sender, CheckedChangedEventArgs e)
        {
            try
            {
                // Ticking saves the current username text; unticking removes the key and then
                // RemoveAll clears every other secure-storage entry of the app too.
                if (e.Value == true)
                {
                    await SecureStorage.SetAsync("username_token", txtUsername.Text);
                }
                else
                {
                    SecureStorage.Remove("username_token");
                    SecureStorage.RemoveAll();
                }

            }
            catch (Exception)
            {
                // Any storage failure, such as saving while the username field is empty, is
                // reported as missing input.
                await DisplayAlert("Error", "Please fill in Username and Password", "OK");
            }
        }

        /// <summary>
        /// True means the password is currently masked; each click flips IsPassword, the eye icon
        /// and this flag together.
        /// </summary>
        bool showpass = true;

        void ShowButtonOnClicked(object sender, EventArgs e)
        {
            if(showpass == false)
            {
                txtPassword.IsPassword = true;
                PasswordImg.Source = "eye_closed.png";
                showpass = true;
            }
            else
            {
                txtPassword.IsPassword = false;
                PasswordImg.Source = "eye_open.png";
                showpass = false;
            }
        }
    }
}
