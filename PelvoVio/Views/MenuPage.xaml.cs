/*
 * Drives an attendance screen where the signed-in user checks in and out, sending a GPS position,
 * a reverse-geocoded address, a project and a site status through App.DataManager. Loaders fill
 * the project and site status pickers and the Attendance collection. getAttendanceList reads the
 * first attendance record into fields and switches between pickers and read-only labels.
 * getSiteStatusList depends on strStatus and strSiteStatusUID, so it has to run after
 * getAttendanceList. Check-in sends the picker choices, while check-out sends the project and site
 * status stored from the attendance record. After each attempt, a one-shot timer reloads every
 * list.
 */
using System;
using PelvoVio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using PelvoVio.Model;
using Xamarin.Essentials;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System.ComponentModel;
using System.Windows.Input;

namespace PelvoVio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds "Long: x, Lat: y" text from the latest fix. When a fix comes back null, it keeps
        /// the value from an earlier attempt, and that value is what gets sent.
        /// </summary>
        private String strCoordinates;
        /// <summary>
        /// Holds the one-line address sent with check-in or check-out. It is reset to null before
        /// each lookup and stays null when no address is found.
        /// </summary>
        private String strLocation;
        /// <summary>
        /// Holds the status of the first attendance record. "1" means checked in, while "0", "2",
        /// null or empty are all handled as not checked in.
        /// </summary>
        private String strStatus;
        /// <summary>
        /// Holds the site status UID of the current record. Check-out sends it, and
        /// getSiteStatusList passes it as the filter while the user is checked in.
        /// </summary>
        private string strSiteStatusUID;
        private string strSiteStatusName;
        /// <summary>
        /// Holds the project UID of the current record, which check-out upper-cases before sending.
        /// </summary>
        private string strProjectUID;
        private string strProjectNo;
        private string strProjectName;
        private string strProjectAbbr;
        /// <summary>
        /// Holds local time as "yyyy-MM-dd HH:mm:ss". It is taken before the GPS request, sent as
        /// the action time and shown in CheckInTime.
        /// </summary>
        private string strTimeStamp;
        /// <summary>
        /// Holds the record UID from the first attendance row. Both check handlers declare a local
        /// strUID with a fresh GUID, which hides this field inside them.
        /// </summary>
        private string strUID;
        /// <summary>
        /// Holds the employee UID from the current record, sent by check-out. Check-in sends the
        /// signed-in user's UID instead.
        /// </summary>
        private string strEmpUID;
        /// <summary>
        /// Seconds RefreshItemsAsync waits before it reloads.
        /// </summary>
        private const int RefreshDuration = 2;
        /// <summary>
        /// Is true while a check-in or check-out is running. Clicks that arrive while it is set are
        /// ignored.
        /// </summary>
        private bool isLoading;
        private bool isRefreshing;
        /// <summary>
        /// Filled first by getAttendanceList, then replaced by getAttendanceDetailsList whenever
        /// that call returns rows.
        /// </summary>
        private ObservableCollection<Attendance> _attendance;
        private ObservableCollection<DropDownItem> ddlSiteStatusList;
        private ObservableCollection<DropDownItem> ddlProjectList;
        /// <summary>
        /// Raises PropertyChanged so bindings follow it. RefreshItemsAsync keeps it true for its
        /// whole run.
        /// </summary>
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }
        /// <summary>
        /// Each read builds a new Command that runs RefreshItemsAsync.
        /// </summary>
        public ICommand RefreshCommand
        {
            get { return new Command(async () => await RefreshItemsAsync()); }
        }
        public ObservableCollection<Attendance> Attendance
        {
            get { return _attendance; }
            set
            {
                _attendance = value;
                OnPropertyChanged(nameof(Attendance));
            }
        }
        /// <summary>
        /// Sets the page as its own binding context, wires both buttons and fills the device
        /// labels. The project list loads at once, and the other lists load a second later.
        /// </summary>
        public MenuPage()
        {
            InitializeComponent();                  
            // Bindings to IsRefreshing, RefreshCommand and Attendance resolve against this page.
            BindingContext = this;
            getProjectList();            
            // Returning false makes the timer fire only once. Attendance loads before site status
            // so that strStatus is set when the site status filter is chosen.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {                   
                    getAttendanceList();
                    getAttendanceDetailsList();
                    getSiteStatusList();
                });
                return false;
            });

            // If bindData were also called, each handler would be attached twice and every click
            // would run it twice.
            btnCheckIn.Clicked += btnCheckIn_Clicked;
            btnCheckOut.Clicked += btnCheckOut_Clicked;

            // Log calls later send these label texts, prefixes included, as the device
            // manufacturer, model, platform and version.
            lblDevName.Text = "Device Name :" + DeviceInfo.Name;
            lblDevType.Text = "DeviceType :"+ DeviceInfo.DeviceType.ToString();            
            lblPlt.Text = "Platform : " + DeviceInfo.Platform.ToString();            
            lblVer.Text = "Version :" + DeviceInfo.Version;
            lblIdiom.Text = "Idiom :"+ DeviceInfo.Idiom.ToString();            
            lblMdl.Text = "Model :" + DeviceInfo.Model;            
            lblMfg.Text = "Manufacturer :" + DeviceInfo.Manufacturer;
        }
        /// <summary>
        /// Notifies through RaisePropertyChanged with a literal name, which has the same effect as
        /// OnPropertyChanged.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Check-in is disabled while the refresh runs. After the fixed delay, and only when the
        /// device has network access, the four loaders run in turn: attendance, details, projects,
        /// then site status. Any error is swallowed, and the button and IsRefreshing are restored
        /// afterwards.
        /// </summary>
        async Task RefreshItemsAsync()
        {
            btnCheckIn.IsEnabled = false;
            IsRefreshing = true;

            await Task.Delay(TimeSpan.FromSeconds(RefreshDuration));
            try
            {
                // With no network, only an alert is shown and every list keeps its current
                // contents.
                if (Connectivity.NetworkAccess == NetworkAccess.None)
                {
                    await DisplayAlert("Error", "No Internet Connection", "OK");
                }
                else
                {
                    getAttendanceList();

                    getAttendanceDetailsList();

                    getProjectList();

                    getSiteStatusList();
                }

            }
            catch (Exception) { /*Ignore all errors*/ }

            btnCheckIn.IsEnabled = true;
            IsRefreshing = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling member's name when no argument is given. The
        /// setters here pass the name explicitly.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }



        /// <summary>
        /// Attaches the same handlers as the constructor.
        /// </summary>
        void bindData()
        {
            btnCheckIn.Clicked += btnCheckIn_Clicked;
            btnCheckOut.Clicked += btnCheckOut_Clicked;
        }

        /// <summary>
        /// Treats the first row returned for the signed-in user as the current state. An empty
        /// result leaves every str field at its previous value, so the buttons follow the last
        /// known status. A null result throws from Count(), and the error is shown in an alert.
        /// </summary>
        public async void getAttendanceList()
        {
            try
            {
                Attendance = App.DataManager.getAttendanceList(App.currUser.UserUID);
                if (Attendance.Count() != 0)
                {
                    strUID = Attendance[0].UID;
                    strStatus = Attendance[0].Status;
                    strEmpUID = Attendance[0].EmpUID;
                    strSiteStatusUID = Attendance[0].SiteStatus;
                    strSiteStatusName = Attendance[0].SiteStatusName;
                    strProjectUID = Attendance[0].ProjectUID;
                    strProjectNo = Attendance[0].ProjectNo;
                    strProjectName = Attendance[0].ProjectName;
                    strProjectAbbr = Attendance[0].ProjectAbbr;


                }

                // Not checked in: only check-in is enabled, and the pickers are shown so a project
                // and site status can be chosen.
                if (strStatus == "0" || String.IsNullOrEmpty(strStatus))
                {
                    btnCheckIn.IsEnabled = true;
                    btnCheckOut.IsEnabled = false;
                    ddlProject.IsVisible = true;
                    ddlSiteStatus.IsVisible = true;
                    lblProject.IsVisible = false;
                    lblSiteStatus.IsVisible = false;
                }
                else if (strStatus == "1")
                {
                    btnCheckIn.IsEnabled = false;
                    btnCheckOut.IsEnabled = true;
                    ddlProject.IsVisible = false;
                    ddlSiteStatus.IsVisible = false;
                    lblProject.IsVisible = true;
                    lblSiteStatus.IsVisible = true;
                    lblProject.Text = strProjectNo;
                    lblSiteStatus.Text = strSiteStatusName;
                }
                else
                {
                    // Any other status, such as "2", gets the same layout as not checked in.
                    btnCheckIn.IsEnabled = true;
                    btnCheckOut.IsEnabled = false;
                    ddlProject.IsVisible = true;
                    ddlSiteStatus.IsVisible = true;
                    lblProject.IsVisible = false;
                    lblSiteStatus.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }

        }
        /// <summary>
        /// Asks for site statuses with "0" when the user is not checked in, and with the current
        /// record's site status UID when checked in. On failure, it shows a network or error alert
        /// without awaiting it and leaves the picker as it was.
        /// </summary>
        public void getSiteStatusList()
        {
            try
            {
                if (strStatus == "0" || strStatus == "2" || String.IsNullOrEmpty(strStatus))
                {
                    ddlSiteStatusList = App.DataManager.getddlSiteStatusList("0");
                }
                else
                {
                    ddlSiteStatusList = App.DataManager.getddlSiteStatusList(strSiteStatusUID);
                }

                // lblMsg is shared with getProjectList, so the loader that runs last decides it.
                // For example, an empty project list followed by a non-empty site status list
                // leaves the message hidden.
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
            catch (Exception e)
            {

                if (Connectivity.NetworkAccess == NetworkAccess.None)
                {
                    DisplayAlert("Error", "No Internet Connection", "OK");
                    return;
                }
                else
                {
                    DisplayAlert("Error", e.Message, "OK");
                    return;
                }
            }
        }

        /// <summary>
        /// Loads the project choices for the signed-in user into ddlProject. Any exception,
        /// whatever its cause, is reported as "No Internet Connection".
        /// </summary>
        public void getProjectList()
        {

            try
            {
                ddlProjectList = App.DataManager.getddlProjectList(App.currUser.UserUID);
                // An empty list keeps the previous ItemsSource and only shows the message.
                if (ddlProjectList.Count() != 0)
                {
                    lblMsg.IsVisible = false;
                    ddlProject.ItemsSource = ddlProjectList;
                }
                else
                {
                    lblMsg.IsVisible = true;
                    lblMsg.Text = "No record(s) found.";
                }


            }
            catch (Exception)
            {
                DisplayAlert("Error", "No Internet Connection", "OK");
            }

        }

        /// <summary>
        /// Checks location permission, gets a fix and an address, and fills the labels. Then, if
        /// both pickers have a selection, it sends a check-in with status "1" on a worker thread.
        /// Errors from the location steps are logged with the permission status. Other errors are
        /// shown in alerts.
        /// </summary>
        async void btnCheckIn_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // A click that arrives while an action is running does nothing.
                if (IsLoading == true)
                {

                }
                else
                {
                    // The button is disabled before the first await so a second tap cannot start
                    // another run.
                    btnCheckIn.IsEnabled = false;
                    // The outcome is kept in status, which the inner catch writes to the log. The
                    // code goes on whatever the user answers, and the geolocator checks below
                    // decide whether a fix is possible.
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationWhenInUsePermission>();

                    if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse))
                        {
                            await DisplayAlert("Info", "Need permission for location", "OK");
                        }

                        status = await CrossPermissions.Current.RequestPermissionAsync<LocationWhenInUsePermission>();
                    }
                    // Re-checked after the permission awaits, since IsLoading may have changed
                    // meanwhile.
                    if (IsLoading == false)
                    {
                        try
                        {
                            IsLoading = true;
                            var locator = CrossGeolocator.Current;
                            // Both checks throw into the inner catch, which re-enables the button
                            // and logs the error.
                            if (!(locator.IsGeolocationAvailable))
                            {
                                throw new System.NotSupportedException("Geolocation not available");
                            }
                            if (!(locator.IsGeolocationEnabled))
                            {
                                throw new Exception("A Geolocation Error Occured : Position Unavailable. " + "Please turn on Location Information.");
                            }


                            locator.DesiredAccuracy = 1;
                            lblLocation.Text = "Getting gps...";

                            // Taken before the fix, so the sent time is when the attempt began,
                            // not when the position arrived.
                            strTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                            lblLocation.Text = strTimeStamp;

                            // Waits up to 10 seconds with no cancellation token and with heading
                            // included. An exception from this call ends in the inner catch.
                            var position = await (locator.GetPositionAsync(TimeSpan.FromSeconds(10), null, true));

                            if (position != null)
                            {
                                lblLocation.Text += string.Format("Time: {0} \nLat: {1} \nLong: {2} \nAltitude: {3} \nAltitude Accuracy: {4} \nAccuracy: {5} \nHeading: {6} \nSpeed: {7}", position.Timestamp, position.Latitude, position.Longitude, position.Altitude, position.AltitudeAccuracy, position.Accuracy, position.Heading, position.Speed);

                                // The invariant culture keeps "." as the separator, so IndexOf
                                // finds it in any locale.
                                var sLong = Convert.ToString(position.Longitude, CultureInfo.InvariantCulture);
                                var sLat = Convert.ToString(position.Latitude, CultureInfo.InvariantCulture);
                                // For a whole number such as 100, IndexOf gives -1, and Min(3, 4)
                                // keeps "100" unchanged.
                                int indexLongitude = sLong.IndexOf(".");
                                int indexLatitude = sLat.IndexOf(".");
                                // Keeps four digits after the decimal point by cutting, not
                                // rounding, written with "." whatever the device's language. For
                                // 103.819836 the "." is at index 3, so Substring(0, 8) gives
                                // "103.8198". Fewer digits after the point are kept whole.
                                var fLong = sLong.Substring(0, Math.Min(sLong.Length, indexLongitude + 5));
                                var fLat = sLat.Substring(0, Math.Min(sLat.Length, indexLatitude + 5));

                                strCoordinates = string.Format("Long: {0}, Lat: {1}", fLong, fLat);
                            }

                            strLocation = null;
                            // The first address is used. The short strLocation text keeps the
                            // feature name, sublocality, locality, postal code, admin area and
                            // country.
                            var addresses = await locator.GetAddressesForPositionAsync(position, null);
                            if (addresses == null || addresses.Count() == 0)
                            {
                                lblLocation.Text += "Unable to find address";
                            }
                            else
                            {

                                var address = addresses.FirstOrDefault();
                                lblLocation.Text += "\nAddress: " + "Thoroughfare = " + address.Thoroughfare + "\nLocality = " + address.Locality + "\nCountryCode = " + address.CountryCode + "\nCountryName = " + address.CountryName + "\nPostalCode = " + address.PostalCode + "\nSubLocality = " + address.SubLocality + "\n";
                                lblLocation.Text += "\nSubThoroughfare = " + address.SubThoroughfare + "\nAdminArea=" + address.AdminArea + "\nSubAdminArea=" + address.SubAdminArea + "\nSubLocality=" + address.SubLocality + "\nFeatureName=" + address.FeatureName + " ";
                                strLocation = string.Format("Name : {0}, SubLocality : {1}, Locality : {2}, PostalCode : {3}, Area : {4}, Country : {5}", address.FeatureName, address.SubLocality, address.Locality, address.PostalCode, address.AdminArea, address.CountryName);
                            }

                            // lblLocation is overwritten with the short address, replacing the
                            // detailed text built above. strLocation is null when no address was
                            // found.
                            lblCoordinate.Text = strCoordinates;
                            lblLocation.Text = strLocation;
                            // CheckInTime shows the attempt's timestamp.
                            CheckInTime.Text = strTimeStamp;

                            // Both pickers need a selection. Without one, nothing is sent, but the
                            // reload timer below still runs.
                            if (ddlSiteStatus.SelectedIndex == -1 || ddlProject.SelectedIndex == -1)
                            {
                                await DisplayAlert("Error", "Please Select Project/Site Status", "OK");
                            }
                            else
                            {
                                var ddlModelSiteStatus = ddlSiteStatus.SelectedItem as DropDownItem;
                                var ddlModelProject = ddlProject.SelectedItem as DropDownItem;

                                // A new GUID for every attempt becomes the record UID.
                                var strUID = Guid.NewGuid().ToString();
                                var strSiteStatus = ddlModelSiteStatus.Value;
                                var strProject = ddlModelProject.Value;
                                IsLoading = true;

                                // The DataManager call runs off the UI thread, so its alerts are
                                // posted back to the main thread. Only the exact response "OK"
                                // counts as success, and any other text is shown as the error.
                                await Task.Run(() =>
                                {

                                    // The signed-in user's UID is passed twice, and "1" marks a
                                    // check-in.
                                    String response = App.DataManager.CheckIn(strUID, App.currUser.UserUID, null, strCoordinates, strLocation, "1", strSiteStatus, strTimeStamp, strProject, App.currUser.UserUID);
                                    if (response == "OK")
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await DisplayAlert("Info", "Successfully Check In", "OK");

                                        });

                                    }

                                    else
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await DisplayAlert("Error Check In ", response, "OK");

                                        });
                                    }
                                });

                            }
                            // Reloads a second later whether or not anything was sent.
                            // getAttendanceList runs before getSiteStatusList so the new status
                            // decides the site status filter, and it also sets which button is
                            // enabled.
                            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                             {
                                 Device.BeginInvokeOnMainThread(() =>
                                 {
                                     getProjectList();
                                     getAttendanceList();
                                     getAttendanceDetailsList();
                                     getSiteStatusList();
                                 });
                                 return false;
                             });
                        }
                        catch (Exception ex)
                        {
                            // A null last known location is taken to mean location is off, and the
                            // user is prompted.
                            btnCheckIn.IsEnabled = true;
                            if (await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync() == null)
                            {
                                await DisplayAlert("Error", "Please turn on Location", "OK");
                            }
                            // The log entry holds the full exception, the permission status, the
                            // device label texts and the user UID.
                            App.DataManager.Log("Check In", "btnCheckIn_Clicked", ex.ToString(), status.ToString(),null,null,lblMfg.Text,lblMdl.Text,lblPlt.Text,lblVer.Text,App.currUser.UserUID);
                        }
                        finally
                        {
                            // Runs on every path, so the spinner stops. The button is re-enabled by
                            // the catch above, or else by the reload a second later.
                            IsLoading = false;

                        }


                    }
                }


            }
            catch (Exception ex)
            {
                // Errors outside the location block are shown, and when offline the missing
                // connection is named too.
                if (Connectivity.NetworkAccess == NetworkAccess.None)
                {
                    // When offline, the error text is shown first, then the connection message.
                    await DisplayAlert("Error", ex.Message, "OK");
                    await DisplayAlert("Error", "No Internet Connection", "OK");
                    return;
                }
                else
                {
                    await DisplayAlert("Error", ex.Message, "OK");
                    return;
                }
            }



        }

        /// <summary>
        /// Works like check-in, with these differences: it sends status "2", the stored project and
        /// site status instead of picker choices, and the employee UID from the record. IsLoading
        /// is set before the permission prompt, which is why the guard below tests for true.
        /// </summary>
        async void btnCheckOut_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (IsLoading == true)
                {

                }
                else
                {

                    // This is set here rather than inside the inner try, so the block below runs
                    // on every click that passes the first check.
                    IsLoading = true;
                    btnCheckOut.IsEnabled = false;
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationWhenInUsePermission>();

                    if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse))
                        {
                            await DisplayAlert("Info", "Need permission for location", "OK");
                        }

                        status = await CrossPermissions.Current.RequestPermissionAsync<LocationWhenInUsePermission>();
                    }
                    if (IsLoading == true)
                    {
                        try
                        {
                            IsLoading = true;
                            var locator = CrossGeolocator.Current;
                            if (!(locator.IsGeolocationAvailable))
                            {
                                throw new System.NotSupportedException("Geolocation not available");
                            }
                            if (!(locator.IsGeolocationEnabled))
                            {
                                throw new Exception("A Geolocation Error Occured : Position Unavailable. " + "Please turn on Location Information.");
                            }


                            locator.DesiredAccuracy = 1;
                            lblLocation.Text = "Getting gps...";

                            strTimeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                            lblLocation.Text = strTimeStamp;

                            var position = await (locator.GetPositionAsync(TimeSpan.FromSeconds(10), null, true));

                            if (position != null)
                            {
                                lblLocation.Text += string.Format("Time: {0} \nLat: {1} \nLong: {2} \nAltitude: {3} \nAltitude Accuracy: {4} \nAccuracy: {5} \nHeading: {6} \nSpeed: {7}", position.Timestamp, position.Latitude, position.Longitude, position.Altitude, position.AltitudeAccuracy, position.Accuracy, position.Heading, position.Speed);

                                var sLong = Convert.ToString(position.Longitude, CultureInfo.InvariantCulture);
                                var sLat = Convert.ToString(position.Latitude, CultureInfo.InvariantCulture);
                                int indexLongitude = sLong.IndexOf(".");
                                int indexLatitude = sLat.IndexOf(".");
                                var fLong = sLong.Substring(0, Math.Min(sLong.Length, indexLongitude + 5));
                                var fLat = sLat.Substring(0, Math.Min(sLat.Length, indexLatitude + 5));

                                strCoordinates = string.Format("Long: {0}, Lat: {1}", fLong, fLat);
                            }

                            strLocation = null;
                            var addresses = await locator.GetAddressesForPositionAsync(position, null);
                            if (addresses == null || addresses.Count() == 0)
                            {
                                lblLocation.Text += "Unable to find address";
                            }
                            else
                            {

                                var address = addresses.FirstOrDefault();
                                lblLocation.Text += "\nAddress: " + "Thoroughfare = " + address.Thoroughfare + "\nLocality = " + address.Locality + "\nCountryCode = " + address.CountryCode + "\nCountryName = " + address.CountryName + "\nPostalCode = " + address.PostalCode + "\nSubLocality = " + address.SubLocality + "\n";
                                lblLocation.Text += "\nSubThoroughfare = " + address.SubThoroughfare + "\nAdminArea=" + address.AdminArea + "\nSubAdminArea=" + address.SubAdminArea + "\nSubLocality=" + address.SubLocality + "\nFeatureName=" + address.FeatureName + " ";
                                strLocation = string.Format("Name : {0}, SubLocality : {1}, Locality : {2}, PostalCode : {3}, Area : {4}, Country : {5}", address.FeatureName, address.SubLocality, address.Locality, address.PostalCode, address.AdminArea, address.CountryName);
                            }

                            lblCoordinate.Text = strCoordinates;
                            lblLocation.Text = strLocation;
                            CheckInTime.Text = strTimeStamp;

                            // Stops only when both labels are null. After a check-out, the reload
                            // sets them to empty strings, not null.
                            if (lblProject.Text == null && lblSiteStatus.Text == null)
                            {
                                await DisplayAlert("Error", "No Project/Site Status Selected", "OK");
                            }
                            else
                            {
                                var strUID = Guid.NewGuid().ToString();
                                // A null strProjectUID throws here, and the inner catch logs the
                                // error.
                                var strProject = strProjectUID.ToUpper();
                                var strSiteStatus = strSiteStatusUID;
                                IsLoading = true;

                                await Task.Run(() =>
                                {

                                    // "2" marks a check-out. The record's employee UID is sent
                                    // alongside the signed-in user's UID.
                                    String response = App.DataManager.CheckOut(strUID, strEmpUID, null, strCoordinates, strLocation, "2", strSiteStatus, strTimeStamp, strProject, App.currUser.UserUID);
                                    if (response == "OK")
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await DisplayAlert("Info", "Successfully Check Out", "OK");

                                        });

                                    }
                                    else
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await DisplayAlert("Error Check Out ", response, "OK");

                                        });
                                    }
                                });

                            }
                            // The labels are cleared before reloading, so a missing attendance row
                            // does not leave old project text on screen.
                            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    lblProject.Text = string.Empty;
                                    lblSiteStatus.Text = string.Empty;
                                    getProjectList();
                                    getAttendanceList();
                                    getAttendanceDetailsList();
                                    getSiteStatusList();
                                });
                                return false;
                            });
                        }
                        catch (Exception ex)
                        {
                            // Only check-out is re-enabled here, and the reload restores both
                            // buttons from the status.
                            btnCheckOut.IsEnabled = true;
                            if (await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync() == null)
                            {
                                await DisplayAlert("Error", "Please turn on Location", "OK");
                            }
                            // Logged the same way as check-in, under the "Check Out" name.
                            App.DataManager.Log("Check Out", "btnCheckOut_Clicked", ex.ToString(), status.ToString(), null, null, lblMfg.Text, lblMdl.Text, lblPlt.Text, lblVer.Text, App.currUser.UserUID);
                        }
                        finally
                        {
                            IsLoading = false;

                        }


                    }
                }


            }
            catch (Exception ex)
            {
                // Shows the error text, and when offline the connection message as well.
                if (Connectivity.NetworkAccess == NetworkAccess.None)
                {
                    await DisplayAlert("Error", ex.Message, "OK");
                    await DisplayAlert("Error", "No Internet Connection", "OK");
                    return;
                }
                else
                {
                    await DisplayAlert("Error", ex.Message, "OK");
                    return;
                }
            }


        }

        /// <summary>
        /// Replaces Attendance with the detail rows for the signed-in user. A null or empty result
        /// keeps the collection that getAttendanceList set. Any error shows a generic connection
        /// alert.
        /// </summary>
        public async void getAttendanceDetailsList()
        {
            try
            {
                var attendanceDetails = App.DataManager.getAttendanceDetailsList(App.currUser.UserUID);
                if (attendanceDetails != null && attendanceDetails.Any())
                {
                    Attendance = new ObservableCollection<Attendance>(attendanceDetails);
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Please make sure you are having stable internet connection and then refresh this page.", "OK");
            }

        }



        /// <summary>
        /// Asks for confirmation on the main thread. On Yes, the app returns to a new MainPage.
        /// </summary>
        private void btnLogout_Clicked(System.Object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool answer = await DisplayAlert("Log Out", "Are you sure to log out?", "Yes", "No");

                if (answer)
                {
                    // The stored login is cleared and a blank User replaces the signed-in one
                    // before the login page is shown.
                    App.ClearUserDetails();
                    App.currUser = new User();

                    // Replacing the root page drops this page from the screen.
                    Application.Current.MainPage = new MainPage();
                }

                else
                {
                    new MenuPage();
                }
            });
        }

        /// <summary>
        /// Half a second after a project is chosen, the selected item's Name is stored in
        /// strProjectAbbr. The read happens in a task continuation, and a null selection would
        /// throw there rather than in this handler.
        /// </summary>
        void ddlProject_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Task.Delay(500).ContinueWith(t => {

                var ddlModel = ddlProject.SelectedItem as DropDownItem;
                strProjectAbbr = ddlModel.Name;
            });
        }
    }
}
