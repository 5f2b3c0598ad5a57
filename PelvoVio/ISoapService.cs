/*
 * Declares the operations the shared code uses to reach the HRMS service, one for each ServiceSoap
 * operation but in app terms. Single-result calls come back as a string or, for the version check,
 * a bool. List calls come back as ObservableCollections of the Models classes rather than as
 * result arrays.
 */
using System.Collections.ObjectModel;
using PelvoVio.Models;

namespace PelvoVio
{
    public interface ISoapService
    {
        /// <summary>
        /// Returns a single string, not LoginResult with its five fields.
        /// </summary>
        string ValidateUser(string username, string password);
        bool GetCheckStatus(string AppVersion);
        string ChangePassword(string userUID, string strOldPassword, string strNewPassword);
        string CheckIn(string strUID, string strEmpUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strSiteStatus, string strTimeStamp, string strProjectUID, string strCreatedBy);
        string CheckOut(string strUID, string strEmpUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strSiteStatus, string strTimeStamp, string strProjectUID, string strCreatedBy);
        ObservableCollection<TaskImage> getTaskImage(string strTaskUID);
        string CheckInOutImg(string strUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strTimeStamp, string strSeq);
        ObservableCollection<UserDetails> getUserDetails(string strUserUID);
        ObservableCollection<Attendance> getAttendanceList(string strUID);
        /// <summary>
        /// Uses the same element type as getAttendanceList, although the details reply carries
        /// fewer fields.
        /// </summary>
        ObservableCollection<Attendance> getAttendanceDetailsList(string strUserUID);
        ObservableCollection<DropDownItem> getddlSiteStatusList(string strSiteStatus);
        ObservableCollection<DropDownItem> getddlProjectList(string strUserUID);
        string Log(string strPageName, string strFunction, string strErrMsg, string strLocationPermission, string strStoragePermission,
            string strCameraPermission, string strManufacturer, string strPhoneModel, string strPlatform, string AndroidVersion, string strCreatedBy);
    }
}
