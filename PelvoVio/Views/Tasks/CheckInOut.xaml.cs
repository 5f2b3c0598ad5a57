/*
 * Drives a check-in or check-out screen: the caller passes "1" or "2", the page loads a site
 * status list, and Submit only shows an error until the required photos are taken. The first photo
 * also stores a local timestamp, cut GPS coordinates and a reverse-geocoded address in shared
 * fields. Once imageCount passes intImgQty, Submit's Clicked handler is swapped to the check-in or
 * check-out routine. That routine uploads each image over HTTP on a background thread, records
 * each one, then posts the final check-in or check-out and returns to the root page. IsLoading is
 * a busy flag that makes each button handler return early while an operation runs.
 */
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using PelvoVio.Models;

namespace PelvoVio.Views.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckInOut : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Number of photos required before Submit is armed. With the value 1, the first photo
        /// raises imageCount from 1 to 2, and 2 &gt; 1 stops further capture and switches the
        /// Submit handler.
        /// </summary>
        private int intImgQty = 1;
        /// <summary>
        /// Last photo returned by the camera in btnImage_Clicked; null when the user cancels the
        /// capture.
        /// </summary>
        private MediaFile photo;
        /// <summary>
        /// One-based number of the next photo, so imageCount - 1 photos are already in lstImages.
        /// It also becomes each photo's TaskName, and only the photo taken while it is 1 gets
        /// location data.
        /// </summary>
        private int imageCount = 1;
        /// <summary>
        /// Shared between capture and submit: the timestamp, coordinates and address are filled
        /// while the first photo is handled and are sent with every record. strFilename is
        /// overwritten by each UploadImage call, and strCheckInOut holds the "1" or "2" mode from
        /// the constructor.
        /// </summary>
        private string strCoordinates, strLocation, strCheckInOut, strTimeStamp, strFilename, strEmpUID, strUID;
        /// <summary>
        /// Report photo filled by btnRpt_Clicked; a non-null mediaFile here also makes Cancel ask
        /// before discarding.
        /// </summary>
        TaskImage imgRpt = new TaskImage();
        ObservableCollection<DropDownItem> ddlSiteStatusList;
        /// <summary>
        /// Captured photos in order; bound to taskListView and read by the background upload loop
        /// at submit.
        /// </summary>
        ObservableCollection<TaskImage> lstImages = new ObservableCollection<TaskImage>();

        /// <summary>
        /// Busy flags: while isLoading is true each handler returns at once. IsLoadingBg is set and
        /// cleared alongside it, and both setters raise PropertyChanged so bound views update.
        /// </summary>
        bool isLoading, isLoadingBg;
        public bool IsLoading { get { return isLoading; } set { isLoading = value; RaisePropertyChanged("IsLoading"); } }
        public bool IsLoadingBg { get { return isLoadingBg; } set { isLoadingBg = value; RaisePropertyChanged("IsLoadingBg"); } }
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }



        /// <summary>
        /// Builds no controls and sets no state; only the three-argument constructor prepares the
        /// page.
        /// </summary>
        public CheckInOut() { }

        /// <summary>
        /// strStatus picks the mode: "1" for check-in, "2" for check-out. Any other value leaves
        /// the title unset and never arms Submit, so it keeps showing the capture error. strEmpUID
        /// is later sent with check-out.
        /// </summary>
        public CheckInOut(string strStatus, string strUID, string strEmpUID)
        {
            InitializeComponent();
            // Must follow InitializeComponent because it writes to lblMsg and ddlSiteStatus.
            getSiteStatusList();
            // Hiding the navigation back button, together with OnBackButtonPressed returning true,
            // leaves Cancel and a successful submit as the ways off this page.
            NavigationPage.SetHasBackButton(this, false);
            IsLoading = false;
            IsLoadingBg = false;
            // With the page as its own binding context, bindings can read IsLoading and
            // IsLoadingBg, which is why the class raises PropertyChanged.
            BindingContext = this;
            this.strEmpUID = strEmpUID;
            this.strUID = strUID;

            strCheckInOut = strStatus;
            // Initial handler until enough photos exist; btnImage_Clicked later removes it and
            // attaches the real check-in or check-out handler.
            btnCheckInOut.Clicked += BtnCheckInOut_Clicked;
            taskListView.ItemsSource = lstImages;

            if (strCheckInOut == "1") 
            {
                this.Title =  "Check In"; lblStatus.Text = "Check In";
                initializeCheckIn();
            }
            else if (strCheckInOut == "2")
            {
                this.Title = "Check Out"; lblStatus.Text = "Check Out";
                initializeCheckOut();
            }
            // These label texts, prefixes included, are later passed to DataManager.Log.
            lblDevName.Text = "Device Name :" + DeviceInfo.Name;
            lblDevType.Text = "DeviceType :" + DeviceInfo.DeviceType.ToString();
            lblPlt.Text = "Platform : " + DeviceInfo.Platform.ToString();
            lblVer.Text = "Version :" + DeviceInfo.Version?.ToString();
            lblIdiom.Text = "Idiom :" + DeviceInfo.Idiom.ToString();

            lblMdl.Text = "Model :" + DeviceInfo.Model;
            lblMfg.Text = "Manufacturer :" + DeviceInfo.Manufacturer;
        }

        /// <summary>
        /// Answers Submit while the photo quota is not met; the alert is not awaited.
        /// </summary>
        private void BtnCheckInOut_Clicked(object sender, EventArgs e)
        {
            if (IsLoading) return;
            DisplayAlert("Error", "Please capture the image(s) required.", "OK");
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Both modes set up the same view: the image section shown and every report control
        /// hidden.
        /// </summary>
        private void initializeCheckIn()
        {
            imgSection.IsVisible = true;
            lblRpt.IsVisible = false; btnRpt.IsVisible = false; rptImg.IsVisible = false;
        }
        private void initializeCheckOut()
        {
            imgSection.IsVisible = true;
            lblRpt.IsVisible = false; btnRpt.IsVisible = false; rptImg.IsVisible = false;
        }

        #region getSiteStatusList
        /// <summary>
        /// Fills the site status picker from DataManager. On an empty list the picker gets no items
        /// and a message shows instead, so a later submit stops at "Select Site Status".
        /// </summary>
        public void getSiteStatusList()
        {
            ddlSiteStatusList = App.DataManager.getddlSiteStatusList(null);

            if (ddlSiteStatusList.Count() != 0)
            {
                lblMsg.IsVisible = false;
                ddlSiteStatus.ItemsSource = ddlSiteStatusList;
            }
            else
            {
                lblMsg.IsVisible = true;
                lblMsg.Text = "No record(s) found.";
            }
        }
        #endregion

        /// <summary>
        /// Captures one photo once storage and camera permissions are granted. The first photo also
        /// stamps time, GPS position and address, while later ones are only added. Afterwards it
        /// either re-enables capture or arms Submit.
        /// </summary>
        private async void btnImage_Clicked(object sender, EventArgs e)
        {
            if (IsLoading) return;

            var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
            if (storageStatus != PermissionStatus.Granted)
            {
                // The rationale alert appears only when the OS says one should be shown; the
                // request follows either way. The camera permission is requested without a
                // rationale.
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                {
                    await DisplayAlert("Info", "Need permission for camera and storage", "OK");
                }
                storageStatus = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
            }
            var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
            if (cameraStatus != PermissionStatus.Granted)
            {
                cameraStatus = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
            }
            // Either permission still denied ends the tap here; btnImage has not been disabled
            // yet, so the user can try again.
            if (storageStatus != PermissionStatus.Granted || cameraStatus != PermissionStatus.Granted)
            {
                await DisplayAlert("Info", "Need permission for camera and storage", "OK");
                return;
            }

            // Quota already met, so no more photos are taken.
            if (imageCount > intImgQty)
            {
                return;
            }

            // Initialize runs before the camera availability properties are read.
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert("No Camera", ":( No camera available.", "OK");
                return;
            }

            photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions() { PhotoSize = PhotoSize.Medium });
        

            // Disabled even if the user cancelled the camera; the block after the try re-enables
            // it while the quota is unmet.
            btnImage.IsEnabled = false;

            // The location permission result is only logged; the code goes on whatever it is.
            var locationStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationWhenInUsePermission>();
            if (locationStatus != PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.LocationWhenInUse))
                {
                    await DisplayAlert("Info", "Need permission for location", "OK");
                }
                locationStatus = await CrossPermissions.Current.RequestPermissionAsync<LocationWhenInUsePermission>();
            }

            // Tested again because the awaits above let other taps run in the meantime.
            if (!IsLoading)
            {
                try
                {
                    IsLoading = true;
                    IsLoadingBg = true;

                    // Only the first photo (imageCount 1) gets location work; a cancelled capture
                    // (photo null) skips both branches and just logs.
                    if (photo != null && imageCount == 1)
                    {
                        #region Get Location/Stamp Timestamp
                        var locator = CrossGeolocator.Current;

                        if (!locator.IsGeolocationAvailable)
                        {
                            // Both throws land in the catch below, which logs the exception, shows
                            // the location alert and leaves the photo out of lstImages.
                            throw new NotSupportedException("Geolocation not available");
                        }

                        if (!locator.IsGeolocationEnabled)
                        {
                            throw new Exception("A Geolocation Error Occured : Position Unavailable. Please turn on Location Information.");
                        }

                        locator.DesiredAccuracy = 1;
                        lblLocation.Text = "Getting gps...";

                        // Local device time, taken before the position is read, in year-month-day
                        // 24-hour form; this is the time the records send.
                        strTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        lblLocation.Text = strTimeStamp;

                        // Waits up to 10 seconds and asks for heading too; a null result leaves
                        // strCoordinates as it was.
                        var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(10), null, true);

                        if (position != null)
                        {
                            lblLocation.Text += string.Format("Time: {0} \nLat: {1} \nLong: {2} \nAltitude: {3} \nAltitude Accuracy: {4} \nAccuracy: {5} \nHeading: {6} \nSpeed: {7}",
                                                                    position.Timestamp, position.Latitude, position.Longitude, position.Altitude, position.AltitudeAccuracy, position.Accuracy, position.Heading, position.Speed);

                            // Coordinates are cut, not rounded, to four decimal places, written
                            // with "." whatever the device's language. For example, longitude
                            // 121.123456 has "." at index 3, and Substring(0, 8) gives "121.1234".
                            // A value with fewer than four decimal digits is kept whole.
                            var poslong = Convert.ToString(position.Longitude, CultureInfo.InvariantCulture);
                            var poslat = Convert.ToString(position.Latitude, CultureInfo.InvariantCulture);
                            // If the text has no ".", IndexOf gives -1 and the cut keeps at most
                            // four characters, so "121" stays "121".
                            int indexLongitude = poslong.IndexOf(".");
                            int indexLatitude = poslat.IndexOf(".");
                            var strlongFin = poslong.Substring(0, Math.Min(poslong.Length, indexLongitude + 5));
                            var strlatFin = poslat.Substring(0, Math.Min(poslat.Length, indexLatitude + 5));
                            strCoordinates = string.Format("Long: {0}, Lat: {1}", strlongFin, strlatFin);
                        }

                        // Reset so a failed lookup sends no address from an earlier attempt.
                        strLocation = null;
                        var address = await locator.GetAddressesForPositionAsync(position);
                        if (address == null || address.Count() == 0)
                            lblLocation.Text += "Unable to find address";
                        else
                        {
                            var geoaddress = address.FirstOrDefault();
                            lblLocation.Text += "\nAddress: Thoroughfare = " + geoaddress.Thoroughfare + "\nLocality = " + geoaddress.Locality + "\nCountryCode = " + geoaddress.CountryCode
                                + "\nCountryName = " + geoaddress.CountryName + "\nPostalCode = " + geoaddress.PostalCode + "\nSubLocality = " + geoaddress.SubLocality + "\n";

                            lblLocation.Text += "\nSubThoroughfare = " + geoaddress.SubThoroughfare + "\nAdminArea=" + geoaddress.AdminArea
                                + "\nSubAdminArea=" + geoaddress.SubAdminArea + "\nSubLocality=" + geoaddress.SubLocality + "\nFeatureName=" + geoaddress.FeatureName + " ";

                            // strLocation is only set when an address is found. Otherwise it stays
                            // null.
                            strLocation = string.Format("Name : {0}, SubLocality : {1}, Locality : {2}, PostalCode : {3}, Area : {4}, Country : {5}",
                                                              geoaddress.FeatureName, geoaddress.SubLocality, geoaddress.Locality, geoaddress.PostalCode, geoaddress.AdminArea, geoaddress.CountryName);
                        }
                        #endregion

                        // The shown check-in time comes from strTimeStamp, so it matches the time
                        // sent on submit.
                        CheckInTime.Text = strTimeStamp;
                        var taskImage = new TaskImage() { TaskName = imageCount.ToString(), mediaFile = photo };
                        // The source reopens the media file's stream each time it is read, so the
                        // picture can be loaded more than once.
                        taskImage.imageSource = ImageSource.FromStream(() => { return taskImage.mediaFile.GetStream(); });
                        lstImages.Add(taskImage);
                        imageCount += 1;
                    }
                    else if (photo != null)
                    {
                        var taskImage = new TaskImage() { TaskName = imageCount.ToString(), mediaFile = photo };
                        taskImage.imageSource = ImageSource.FromStream(() => { return taskImage.mediaFile.GetStream(); });
                        lstImages.Add(taskImage);
                        imageCount += 1;
                    }

                    // Success log: the exception argument is null, and the permission states and
                    // device labels go along.
                    App.DataManager.Log("Check In/Out", "btnImage_Clicked", null, locationStatus.ToString(), storageStatus.ToString(), cameraStatus.ToString(),
                        lblMfg.Text, lblMdl.Text, lblPlt.Text, lblVer.Text, App.currUser.UserUID);
                }
                catch (Exception ex)
                {
                    App.DataManager.Log("Check In/Out", "btnImage_Clicked", ex.ToString(), locationStatus.ToString(), storageStatus.ToString(), cameraStatus.ToString(),
                        lblMfg.Text, lblMdl.Text, lblPlt.Text, lblVer.Text, App.currUser.UserUID);
                    await DisplayAlert("Error", "Please turn on Location Information and make sure you are having stable internet connection.", "OK");
                    // Clears the shown time; if the failure came before the photo was added,
                    // imageCount is still 1 and the button is re-enabled below for a retake.
                    CheckInTime.Text = string.Empty;
                }
                finally
                {
                    IsLoading = false;
                    IsLoadingBg = false;
                }
            }

            // With intImgQty 1, imageCount 1 (no photo yet) re-enables capture, while imageCount 2
            // swaps Submit to the handler matching strCheckInOut.
            if (imageCount <= intImgQty)
            {
                btnImage.IsEnabled = true;
            }
            else if (imageCount > intImgQty)
            {
                if (strCheckInOut == "1")
                {
                    btnCheckInOut.Clicked -= BtnCheckInOut_Clicked;
                    btnCheckInOut.Clicked += btnCheckIn_Clicked;
                }
                else if (strCheckInOut == "2")
                {
                    btnCheckInOut.Clicked -= BtnCheckInOut_Clicked;
                    btnCheckInOut.Clicked += btnCheckOut_Clicked;
                }
            }
        }
        /// <summary>
        /// Captures the report photo into imgRpt without the permission checks of btnImage_Clicked;
        /// on failure it resets imgRpt and the report controls. Submit is armed here only when the
        /// photo quota is met and a report photo exists.
        /// </summary>
        private async void btnRpt_Clicked(object sender, EventArgs e)
        {
            if (IsLoading) return;
            //Take Picture Event.
            var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions() { PhotoSize = PhotoSize.Medium });

            btnRpt.IsEnabled = false;

            if (!IsLoading)
            {
                try
                {
                    IsLoading = true;
                    IsLoadingBg = true;

                    if (photo != null)
                    {
                        // TaskName takes the current imageCount, which is the number after the
                        // last captured photo.
                        imgRpt.TaskName = imageCount.ToString();
                        imgRpt.mediaFile = photo;
                        imgRpt.imageSource = ImageSource.FromStream(() => { return imgRpt.mediaFile.GetStream(); });
                        rptImg.Text = "Report attached.";
                        rptImg.HorizontalTextAlignment = TextAlignment.Start;
                        btnRpt.IsVisible = false;
                    }
                }
                catch (Exception)
                {
                    await DisplayAlert("Error", "Unable to capture image at the moment, please try again later.", "OK");
                    imgRpt.imageSource = null;
                    imgRpt.mediaFile = null;
                    rptImg.HorizontalTextAlignment = TextAlignment.Center;
                    btnRpt.IsVisible = true;
                    btnRpt.IsEnabled = true;
                    rptImg.Text = "Please attach report.";
                }
                finally
                {
                    IsLoading = false;
                    IsLoadingBg = false;
                }
            }

            if (imageCount <= intImgQty)
            {
                btnImage.IsEnabled = true;
            }
            else if (imageCount > intImgQty && imgRpt.mediaFile != null)
            {
                if (strCheckInOut == "1")
                {
                    btnCheckInOut.Clicked -= BtnCheckInOut_Clicked;
                    btnCheckInOut.Clicked += btnCheckIn_Clicked;
                }
                else if (strCheckInOut == "2")
                {
                    btnCheckInOut.Clicked -= BtnCheckInOut_Clicked;
                    btnCheckInOut.Clicked += btnCheckOut_Clicked;
                }
            }
        }

        /// <summary>
        /// Check-in submit, attached only after the photo quota is met. It needs a site status,
        /// then uploads and records every image on a background thread before posting the check-in
        /// itself.
        /// </summary>
        private async void btnCheckIn_Clicked(object sender, EventArgs e)
        {
            if (IsLoading) return;

            if (!IsLoading)
            {
                string responseCode = null;
                string strUID, strSiteStatus;
                try
                {

                    // This return still runs the finally block, which clears flags that were not
                    // yet set.
                    if (ddlSiteStatus.SelectedIndex == -1)
                    {
                        await DisplayAlert("Error", "Select Site Status", "OK");
                        return;
                    }
                    var objSiteStatus = ddlSiteStatus.SelectedItem as DropDownItem;
                    // A fresh GUID per submit, in a local that hides the field of the same name,
                    // ties the image records and the check-in together.
                    strUID = Guid.NewGuid().ToString();
                    strSiteStatus = objSiteStatus.Value;
                    IsLoading = true;
                    IsLoadingBg = true;


                    // UploadImage blocks on its HTTP calls, so the loop runs on a pool thread, and
                    // every alert raised inside is sent back to the main thread.
                    await Task.Run(() =>
                   {
                       try
                       {
                           for (int jj = 0; jj < lstImages.Count; jj++)
                           {
                               var result = UploadImage(lstImages.ElementAt(jj));
                               // UploadImage returns the HTTP status name, so only a 200 response
                               // counts; a 201 would give "Created" and be treated as a failure. A
                               // failed image shows an alert, but the loop goes on with the next
                               // one.
                               if (result == "OK")
                               {
                                   // UploadImage sets strFilename as a side effect, so it must run
                                   // before this call. responseCode holds the service's answer to
                                   // the last image record, so a rejected record stops the check-in.
                                   responseCode = App.DataManager.CheckInOutImg(strUID, strFilename, strCoordinates, strLocation, strCheckInOut, strTimeStamp, lstImages.ElementAt(jj).TaskName);
                               }
                               else
                               {
                                   Device.BeginInvokeOnMainThread(() =>
                                   {
                                       DisplayAlert("Error", "Unable to upload image(s).", "OK");
                                   });
                               }
                           }

                       }
                       catch (Exception ex)
                       {
                           // An exception ends the loop but not the lambda: the responseCode check
                           // below still runs with whatever value it holds.
                           Device.BeginInvokeOnMainThread(() =>
                            {
                                DisplayAlert("Error", ex.ToString(), "OK");
                            });
                       }

                       if (responseCode == "OK")
                       {
                           // Check-in passes the current user's UID where check-out passes
                           // strEmpUID. It sends status "1" and strFilename as left by the last
                           // upload.
                           var response = App.DataManager.CheckIn(strUID, App.currUser.UserUID, strFilename, strCoordinates, strLocation, "1", strSiteStatus, strTimeStamp, null, App.currUser.UserUID);
                           System.Console.Write(strEmpUID + "," + strFilename + "," + strCoordinates + "," + strLocation + "," + strCheckInOut + "," + strTimeStamp);
                           if (response == "OK")
                           {
                               Device.BeginInvokeOnMainThread(async () =>
                               {
                                   // The return below leaves only this lambda. The finally block
                                   // clears the loading flags once the background work ends, and
                                   // the pop to root follows 900 ms later on the main thread;
                                   // Submit stays disabled until then.
                                   btnCheckInOut.IsEnabled = false;
                                   await WaitAndExecute(900, () => Navigation.PopToRootAsync());
                               });
                               return;
                           }
                           else
                           {
                               Device.BeginInvokeOnMainThread(() =>
                               {
                                   // A rejected check-in leaves the page open with Submit still
                                   // attached, so the user can submit again.
                                   DisplayAlert("Error CheckIn ", response, "OK");
                               });
                           }
                       }
                   });
                }
                finally
                {
                    // Runs once the background task finishes, whether it ended in success, error
                    // or an early return.
                    IsLoading = false;
                    IsLoadingBg = false;
                }
            }
        }
        /// <summary>
        /// Check-out counterpart of btnCheckIn_Clicked with the same steps; it differs only in the
        /// final call and its arguments.
        /// </summary>
        private async void btnCheckOut_Clicked(object sender, EventArgs e)
        {
            if (IsLoading) return;
            if (!IsLoading)
            {
                string responseCode = null;
                string strUID, strSiteStatus;
                try
                {

                    if (ddlSiteStatus.SelectedIndex == -1)
                    {
                        await DisplayAlert("Error", "Select Site Status", "OK");
                        return;
                    }
                    var objSiteStatus = ddlSiteStatus.SelectedItem as DropDownItem;
                    strUID = Guid.NewGuid().ToString();
                    strSiteStatus = objSiteStatus.Value;
                    IsLoading = true;
                    IsLoadingBg = true;


                    await Task.Run(() =>
                    {
                        try
                        {

                            for (int jj = 0; jj < lstImages.Count; jj++)
                            {
                                var result = UploadImage(lstImages.ElementAt(jj));
                                if (result == "OK")
                                {
                                    responseCode = App.DataManager.CheckInOutImg(strUID, strFilename, strCoordinates, strLocation, strCheckInOut, strTimeStamp, lstImages.ElementAt(jj).TaskName);
                                }

                                else
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        DisplayAlert("Error", "Unable to upload image(s).", "OK");
                                    });
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DisplayAlert("Error", ex.ToString(), "OK");
                            });
                        }

                        if (responseCode == "OK")
                        {
                            // Sends strEmpUID from the constructor and status "2"; on "OK" the
                            // page pops to root 900 ms later, as with check-in.
                            string result = App.DataManager.CheckOut(strUID, strEmpUID, strFilename, strCoordinates, strLocation, "2", strSiteStatus, strTimeStamp, null, App.currUser.UserUID);
                            System.Console.Write(strUID + "," + strEmpUID + "," + strFilename + "," + strCoordinates + "," + strLocation + "," + strCheckInOut + "," + strTimeStamp);
                            if (result == "OK")
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    btnCheckInOut.IsEnabled = false;
                                    await WaitAndExecute(900, () => Navigation.PopToRootAsync());
                                });
                                return;
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    DisplayAlert("Error checkOut ", result, "OK");
                                });
                            }
                        }
                       
                    });
                }

                finally
                {
                    IsLoading = false;
                    IsLoadingBg = false;
                }
            }
        }

        /// <summary>
        /// Posts one image as multipart form data and returns the response status name, for example
        /// "OK" for 200. The response body is stored in the shared strFilename, which the caller
        /// reads right after, so calls must not overlap. It blocks on .Result and so runs off the
        /// main thread.
        /// </summary>
        private string UploadImage(TaskImage taskImg)
        {
            // An environment variable overrides the upload address.
            var _url = Environment.GetEnvironmentVariable("PELVOVIO_UPLOAD_URL") ?? "https://uploads.example/WebServices/UploadImgHandler";
            using var formData = new MultipartFormDataContent();
            
            // The part name and file name are sent in quotes; the file name is the local path of
            // the photo.
            formData.Add(new StreamContent(taskImg.mediaFile.GetStream()), "\"file\"", "\"" + taskImg.mediaFile.Path + "\"");

            using var client = new HttpClient();

            // The user's UID goes in the query string along with the upload type and passcode.
            var uri = _url + "?uploadType=images&passcode=YOUR_PASSCODE&userUID=" + App.currUser.UserUID;
            using var resp = client.PostAsync(uri, formData).Result;
            var code = resp.StatusCode.ToString();

            using (var r = resp.Content)
            {
                // The body is read whatever the status, so strFilename changes even when an upload
                // fails.
                strFilename = r.ReadAsStringAsync().Result;
            }

            return code;
        }
        /// <summary>
        /// Same request as UploadImage, but with uploadType=documents to a separate address; the
        /// body goes back through the ref parameter instead of a shared field.
        /// </summary>
        private string UploadReport(TaskImage taskImg, ref string strTmpFileNm)
        {
            var _url = "https://reports.example/WebServices/UploadImgHandler";
            using var formData = new MultipartFormDataContent();
            formData.Add(new StreamContent(taskImg.mediaFile.GetStream()), "\"file\"", "\"" + taskImg.mediaFile.Path + "\"");

            using var client = new HttpClient();

            var uri = _url + "?uploadType=documents&passcode=YOUR_PASSCODE&userUID=" + App.currUser.UserUID;
            using var resp = client.PostAsync(uri, formData).Result;
            var code = resp.StatusCode.ToString();

            using (var r = resp.Content)
            {
                strTmpFileNm = r.ReadAsStringAsync().Result;
            }

            return code;
        }

        /// <summary>
        /// Waits the given milliseconds, then runs the action. Because the parameter is an Action,
        /// a Task the lambda returns, such as PopToRootAsync's, is started but not awaited.
        /// </summary>
        private async Task WaitAndExecute(int milisec, Action actionToExecute)
        {
            await Task.Delay(milisec);
            actionToExecute();
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so the page stays open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Leaves the page, asking first when photos or a report photo exist. Only the "Discard"
        /// choice pops, while "Cancel" or dismissing the sheet stays. It pops one page, not to
        /// root.
        /// </summary>
        private async void btnCancel_Clicked(object sender, EventArgs e)
        {
            if (IsLoading) return;
            if (lstImages.Count > 0 || imgRpt.mediaFile != null)
            {
                var action = await DisplayActionSheet("Are you sure you want to discard the images?", "Cancel", "Discard");

                if (action == "Discard")
                {
                    await Navigation.PopAsync();
                }
            }
            else
            {
                await Navigation.PopAsync();
            }

        }
    }
}
