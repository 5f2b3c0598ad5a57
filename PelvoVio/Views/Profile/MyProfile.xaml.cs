/*
 * Shows the signed-in user's profile, lets them change their password and lets them log out. The
 * constructor fills six labels from the first record returned by App.DataManager.getUserDetails,
 * or puts "No record found." in each label when the collection is empty. Submit first checks that
 * all three password boxes are filled, that the new and re-typed values match, and that some
 * network access exists. Only then does it pass the old and new passwords to submitNewPassword,
 * with IsBusy blocking repeat submissions until that call's finally block clears it.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelvoVio.Models;
using PelvoVio.Model;
using PelvoVio;
using System.Collections.ObjectModel;
using Xamarin.Essentials;

namespace PelvoVio.Views.Profile
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyProfile : ContentPage
	{
        /// <summary>
        /// Holds the records from the last load; only the element at index 0 is ever displayed.
        /// </summary>
        ObservableCollection<UserDetails> listofDetails;

        public MyProfile()
		{
			InitializeComponent ();
            // Must follow InitializeComponent, because it writes to labels that call creates.
            getUserDetails();
        }

        public async void getUserDetails()
        {
            // Any exception from loading or filling the labels is shown in an alert instead of
            // escaping the constructor.
            try
            {
                listofDetails = App.DataManager.getUserDetails();

                if (listofDetails.Count() > 0)
                {
                    lblFullName.Text = listofDetails[0].UserDetailsFullName;
                    lblNickName.Text = listofDetails[0].UserDetailsNickName;
                    lblOfficeEmail.Text = listofDetails[0].UserDetailsOfficeEmailAddr;
                    lblContactNo.Text = listofDetails[0].UserDetailsContactNo;
                    lblOfficeContactNo.Text = listofDetails[0].UserDetailsOfficeContactNo;
                    lblAccStatus.Text = listofDetails[0].UserDetailsAccountStatusName;
                }
                else
                {
                    lblFullName.Text = "No record found.";
                    lblNickName.Text = "No record found.";
                    lblOfficeEmail.Text = "No record found.";
                    lblContactNo.Text = "No record found.";
                    lblOfficeContactNo.Text = "No record found.";
                    lblAccStatus.Text = "No record found.";
                }
               
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private async void btnSubmit_Clicked(object sender, EventArgs e)
        {
            // IsBusy becomes true only once a request is about to be sent, so clicks during a
            // pending change return here without touching the boxes.
            if (IsBusy) return;
            txtOldPassword.IsEnabled = false;
            txtNewPassword.IsEnabled = false;
            txtConfirmPassword.IsEnabled = false;

            if (string.IsNullOrEmpty(txtOldPassword.Text) || string.IsNullOrEmpty(txtNewPassword.Text) || string.IsNullOrEmpty(txtConfirmPassword.Text))
                 await DisplayAlert("Error", "All Fields are required!", "OK");
            else if (txtNewPassword.Text != txtConfirmPassword.Text)
                 await DisplayAlert("Error", "Re-type Password must be the same as New Password!", "OK");
            else
            {
                var current = Connectivity.NetworkAccess;

                // Only NetworkAccess.None stops the request; limited or local access still goes
                // ahead.
                if (current == NetworkAccess.None)
                {
                    await DisplayAlert("Error", "No Internet Connection", "OK");
                }
                else
                {
                    IsBusy = true;
                    // This call is not awaited, so the boxes below are re-enabled once
                    // submitNewPassword reaches its first await, which is its alert.
                    submitNewPassword(txtOldPassword.Text, txtNewPassword.Text);
                }

            }

            txtOldPassword.IsEnabled = true;
            txtNewPassword.IsEnabled = true;
            txtConfirmPassword.IsEnabled = true;
        }

        private async void submitNewPassword(string strOldPassword, string strNewPassword)
        {
            try
            {
                string reply = App.DataManager.ChangePassword(strOldPassword, strNewPassword);

                // "OK" is the only reply treated as success; any other reply is shown to the user
                // verbatim, and the boxes keep their text.
                if (reply == "OK")
                {
                    await DisplayAlert("Info", "Password Changed.", "OK");
                    txtConfirmPassword.Text = string.Empty;
                    txtNewPassword.Text = string.Empty;
                    txtOldPassword.Text = string.Empty;
                }
                else
                {
                    await DisplayAlert("Info", reply, "OK");
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
            finally
            {
                // Clearing IsBusy in finally means a thrown exception still lets the user submit
                // again.
                IsBusy = false;
            }
        }

        private void btnLogout_Clicked(object sender, EventArgs e)
        {
            // Runs the confirmation prompt and the page swap on the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await DisplayAlert("Log Out", "Are you sure to log out?", "Yes", "No");
                if (answer)
                {
                    // The stored login is cleared, the current user is replaced with an empty
                    // User, and swapping MainPage drops this page and its navigation stack.
                    App.ClearUserDetails();
                    App.currUser = new User();
                    Application.Current.MainPage = new MainPage();
                }
                else
                {
                    new MyProfile();
                }
            });
        }
    }
}
