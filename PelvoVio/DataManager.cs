/*
 * Passes each call to the ISoapService given to the constructor and returns that service's answer
 * unchanged, with no checks, caching or retries of its own. Most methods take every value from
 * their parameters. ChangePassword and getUserDetails instead read the user id from App.currUser,
 * so the current user must be set before either is called.
 */
using System.Collections.ObjectModel;
using PelvoVio.Models;

namespace PelvoVio
{
    public class DataManager
    {
        /// <summary>
        /// Set only by the constructor, which does not check it for null; every method calls
        /// through it.
        /// </summary>
        private ISoapService soapService;
        public DataManager(ISoapService service)
        {
            soapService = service;
        }

        public string ValidateUser(string username, string password)
        {
            return soapService.ValidateUser(username, password);
        }

        public string ChangePassword(string strOldPassword, string strNewPassword)
        {
            // The user id comes from App.currUser rather than from a parameter; both passwords go
            // to the service as given.
            return soapService.ChangePassword(App.currUser.UserUID, strOldPassword, strNewPassword);
        }

        public ObservableCollection<TaskImage> getTaskImages(string strTaskUID)
        {
            // The caller gets back the collection the service returns; this class keeps no
            // reference to it.
            return soapService.getTaskImage(strTaskUID);
        }

        /// <summary>
        /// Arguments keep the same order in the service call; CheckOut below takes the same list in
        /// the same order.
        /// </summary>
        public string CheckIn(string strUID, string strEmpUID, string strFileName, string strCoordinates, string strLocation, string strType, string strSiteStatus, string strTimeStamp, string strProjectUID, string strCreatedBy)
        {
            return soapService.CheckIn(strUID, strEmpUID, strFileName, strCoordinates, strLocation, strType, strSiteStatus, strTimeStamp, strProjectUID, strCreatedBy);
        }
        public string CheckOut(string strUID, string strEmpUID, string strFileName, string strCoordinates, string strLocation, string strType, string strSiteStatus, string strTimeStamp, string strProjectUID, string strCreatedBy)
        {
            return soapService.CheckOut(strUID, strEmpUID, strFileName, strCoordinates, strLocation, strType, strSiteStatus, strTimeStamp, strProjectUID, strCreatedBy);
        }
        /// <summary>
        /// strSeq is forwarded as given, so any numbering of images is left to the caller.
        /// </summary>
        public string CheckInOutImg(string strUID, string strFileName, string strCoordinates, string strLocation, string strType, string strTimeStamp, string strSeq)
        {
            return soapService.CheckInOutImg(strUID, strFileName, strCoordinates, strLocation, strType, strTimeStamp, strSeq);
        }
        /// <summary>
        /// Returns the service's GetCheckStatus result for the version string as is.
        /// </summary>
        public bool checkAppVersion(string AppVersion)
        {
            return soapService.GetCheckStatus(AppVersion);
        }
        public ObservableCollection<UserDetails> getUserDetails()
        {
            // Fetches details only for the user held in App.currUser.
            return soapService.getUserDetails(App.currUser.UserUID);
        }
        public ObservableCollection<Attendance> getAttendanceList(string strUID)
        {
            return soapService.getAttendanceList(strUID);
        }
        public ObservableCollection<Attendance> getAttendanceDetailsList(string strUserUID)
        {
            return soapService.getAttendanceDetailsList(strUserUID);
        }

        public ObservableCollection<DropDownItem> getddlSiteStatusList(string strSiteStatus)
        {
            return soapService.getddlSiteStatusList(strSiteStatus);
        }
        public ObservableCollection<DropDownItem> getddlProjectList(string strUserUID)
        {
            return soapService.getddlProjectList(strUserUID);
        }
        /// <summary>
        /// Sends the error text together with the permission and device strings as one log entry.
        /// </summary>
        public string Log(string strPageName, string strFunction, string strErrMsg, string strLocationPermission, string strStoragePermission, string strCameraPermission, string strManufacturer, string strPhoneModel, string strPlatform, string AndroidVersion, string strCreatedBy)
        {
            return soapService.Log(strPageName, strFunction, strErrMsg, strLocationPermission, strStoragePermission, strCameraPermission, strManufacturer, strPhoneModel, strPlatform, AndroidVersion, strCreatedBy);
        }
    }
}
