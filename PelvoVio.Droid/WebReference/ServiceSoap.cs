/*
 * Declares the SOAP contract that Service's channel implements and the result classes that
 * XmlSerializer fills from each reply. WCF builds each request from these declarations: the method
 * name becomes the request element, each parameter name a child element, and the Action the
 * SOAPAction header. Renaming any of them, even by case as with AppVersion, changes the message
 * that is sent. Results bind to reply elements by property name, and a property with no matching
 * element keeps its default, null for a string.
 */
using System;
using System.ServiceModel;

namespace PelvoVio.Droid.WebReference
{
    /// <summary>
    /// The operations of the HRMS web service (Service.asmx), document/literal SOAP.
    /// </summary>
    [ServiceContract(Namespace = "http://tempuri.org/")]
    [XmlSerializerFormat]
    public interface ServiceSoap
    {
        /// <summary>
        /// Each Action is the contract namespace followed by the exact method name.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/Login")]
        LoginResult Login(string username, string password);

        [OperationContract(Action = "http://tempuri.org/CheckStatus")]
        CheckStatusResult CheckStatus(string AppVersion);

        [OperationContract(Action = "http://tempuri.org/UpdatePassword")]
        UpdatePasswordResult UpdatePassword(string userUID, string strOldPassword, string strNewPassword);

        [OperationContract(Action = "http://tempuri.org/submitCheckIn")]
        CheckinResult submitCheckIn(string strUID, string strEmpUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strSiteStatus, string strTimeStamp, string strProjectUID, string strCreatedBy);

        [OperationContract(Action = "http://tempuri.org/submitCheckOut")]
        CheckoutResult submitCheckOut(string strUID, string strEmpUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strSiteStatus, string strTimeStamp, string strProjectUID, string strCreatedBy);

        [OperationContract(Action = "http://tempuri.org/getTaskImage")]
        TaskImageResult[] getTaskImage(string strTaskUID);

        [OperationContract(Action = "http://tempuri.org/submitCheckInOutImg")]
        CheckinResult submitCheckInOutImg(string strUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strTimeStamp, string strSeq);

        [OperationContract(Action = "http://tempuri.org/getUserDetails")]
        UserDetailsResult[] getUserDetails(string strUserUID);

        [OperationContract(Action = "http://tempuri.org/getAttendanceList")]
        AttendanceListResult[] getAttendanceList(string strUID);

        [OperationContract(Action = "http://tempuri.org/getAttendanceDetailsList")]
        AttendanceDetailsListResult[] getAttendanceDetailsList(string strUserUID);

        [OperationContract(Action = "http://tempuri.org/getddlSiteStatusList")]
        ddlSiteStatusListResult[] getddlSiteStatusList(string strSiteStatus);

        [OperationContract(Action = "http://tempuri.org/getddlProjectList")]
        ddlProjectListResult[] getddlProjectList(string strUserUID);

        [OperationContract(Action = "http://tempuri.org/insertLog")]
        InsertLogResult insertLog(string strPageName, string strFunction, string strErrMsg, string strLocationPermission, string strStoragePermission,
            string strCameraPermission, string strManufacturer, string strPhoneModel, string strPlatform, string AndroidVersion, string strCreatedBy);
    }

    /// <summary>
    /// LoginDateTime is a DateTime, so a reply without it leaves DateTime.MinValue, and a value
    /// that is not a valid xs:dateTime makes deserialization throw instead of yielding the other
    /// fields.
    /// </summary>
    public class LoginResult
    {
        public string LoginStatus { get; set; }
        public string FullName { get; set; }
        public DateTime LoginDateTime { get; set; }
        public string UserUID { get; set; }
        public string UserGroupUID { get; set; }
    }

    /// <summary>
    /// This class and the next four (UpdatePasswordResult, CheckinResult, CheckoutResult and
    /// InsertLogResult) share one shape, a single StatusMessage. Each is still a separate type for
    /// its own operations' replies.
    /// </summary>
    public class CheckStatusResult
    {
        public string StatusMessage { get; set; }
    }

    public class UpdatePasswordResult
    {
        public string StatusMessage { get; set; }
    }

    /// <summary>
    /// Also the reply type of submitCheckInOutImg.
    /// </summary>
    public class CheckinResult
    {
        public string StatusMessage { get; set; }
    }

    public class CheckoutResult
    {
        public string StatusMessage { get; set; }
    }

    public class InsertLogResult
    {
        public string StatusMessage { get; set; }
    }

    /// <summary>
    /// The image arrives as a string, strImageData, paired with the task name.
    /// </summary>
    public class TaskImageResult
    {
        public string strImageData { get; set; }
        public string strTaskName { get; set; }
    }

    /// <summary>
    /// Every field, the contact and fax numbers included, is a string, so values are kept exactly
    /// as the service sends them.
    /// </summary>
    public class UserDetailsResult
    {
        public string strUserUID { get; set; }
        public string strFullName { get; set; }
        public string strNickName { get; set; }
        public string strEmailAddr { get; set; }
        public string strContactNo { get; set; }
        public string strOfficeContactNo { get; set; }
        public string strOfficeEmailAddr { get; set; }
        public string strFaxNo { get; set; }
        public string strUserGroupName { get; set; }
        public string strAccountStatusName { get; set; }
    }

    /// <summary>
    /// strTime is a string rather than a DateTime, so the reply's time text is kept as sent and no
    /// date format is checked on reading.
    /// </summary>
    public class AttendanceListResult
    {
        public string strUID { get; set; }
        public string strEmpUID { get; set; }
        public string strNickName { get; set; }
        public string strStatus { get; set; }
        public string strTime { get; set; }
        public string strSiteStatus { get; set; }
        public string strProjectUID { get; set; }
        public string strSiteStatusName { get; set; }
        public string strProjectName { get; set; }
        public string strProjectNo { get; set; }
        public string strProjectAbbr { get; set; }
    }

    /// <summary>
    /// A shorter row than AttendanceListResult: it has no nick name, site status name, project name
    /// or project abbreviation, yet ISoapService returns both lists as Attendance.
    /// </summary>
    public class AttendanceDetailsListResult
    {
        public string strUID { get; set; }
        public string strEmpUID { get; set; }
        public string strStatus { get; set; }
        public string strTime { get; set; }
        public string strSiteStatus { get; set; }
        public string strProjectUID { get; set; }
        public string strProjectNo { get; set; }
    }

    /// <summary>
    /// strValue and strText form a value/text pair; ISoapService hands both drop-down lists to the
    /// shared code as DropDownItem.
    /// </summary>
    public class ddlSiteStatusListResult
    {
        public string strValue { get; set; }
        public string strText { get; set; }
    }

    /// <summary>
    /// The same pair plus strAbbr, which the site status list does not have.
    /// </summary>
    public class ddlProjectListResult
    {
        public string strValue { get; set; }
        public string strText { get; set; }
        public string strAbbr { get; set; }
    }
}
