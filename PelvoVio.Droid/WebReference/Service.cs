/*
 * Turns each operation of the ServiceSoap contract into a synchronous method that passes its
 * arguments through unchanged and returns the object the reply deserializes to. The constructor
 * fixes the endpoint, the transport security and the message size limit once. Every method then
 * goes through the one channel it creates and the shared Call helper.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace PelvoVio.Droid.WebReference
{
    /// <summary>
    /// Client of the HRMS web service at PELVOVIO_SERVICE_URL, else the address below. Each call
    /// blocks until the answer comes; it runs on a pool thread, so a call made on the UI thread
    /// returns too.
    /// </summary>
    public class Service
    {
        /// <summary>
        /// Made once by the constructor and shared by every operation method; nothing replaces it
        /// afterwards.
        /// </summary>
        readonly ServiceSoap channel;

        public Service()
        {
            // The variable is read only here, so setting it later affects only Service objects
            // built after the change. A variable set to an empty string is not null, so it is used
            // as the address instead of the fallback.
            var url = Environment.GetEnvironmentVariable("PELVOVIO_SERVICE_URL") ?? "https://hrms.example/WebServices/Service.asmx";
            // Only a lowercase https prefix selects Transport (TLS) security; anything else, plain
            // http included, gets None. MaxReceivedMessageSize is raised from the binding's
            // 65,536-byte default so that long replies, such as getTaskImage's image strings, are
            // not refused.
            var binding = new BasicHttpBinding(url.StartsWith("https") ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue
            };
            // CreateChannel returns a proxy that implements ServiceSoap; the factory itself is not
            // kept.
            channel = new ChannelFactory<ServiceSoap>(binding, new EndpointAddress(url)).CreateChannel();
        }

        /// <summary>
        /// GetAwaiter().GetResult() rethrows the channel's own exception, such as a FaultException
        /// or CommunicationException, instead of wrapping it in an AggregateException.
        /// </summary>
        static T Call<T>(Func<T> call) => Task.Run(call).GetAwaiter().GetResult();

        public LoginResult Login(string username, string password) => Call(() => channel.Login(username, password));

        public CheckStatusResult CheckStatus(string AppVersion) => Call(() => channel.CheckStatus(AppVersion));

        public UpdatePasswordResult UpdatePassword(string userUID, string strOldPassword, string strNewPassword) =>
            Call(() => channel.UpdatePassword(userUID, strOldPassword, strNewPassword));

        /// <summary>
        /// All ten arguments are strings passed by position in the contract's order, so two swapped
        /// arguments still compile and reach the service swapped.
        /// </summary>
        public CheckinResult submitCheckIn(string strUID, string strEmpUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strSiteStatus, string strTimeStamp, string strProjectUID, string strCreatedBy) =>
            Call(() => channel.submitCheckIn(strUID, strEmpUID, strFileName, strCoordinates, strLocation, strType, strSiteStatus, strTimeStamp, strProjectUID, strCreatedBy));

        public CheckoutResult submitCheckOut(string strUID, string strEmpUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strSiteStatus, string strTimeStamp, string strProjectUID, string strCreatedBy) =>
            Call(() => channel.submitCheckOut(strUID, strEmpUID, strFileName, strCoordinates, strLocation, strType, strSiteStatus, strTimeStamp, strProjectUID, strCreatedBy));

        public TaskImageResult[] getTaskImage(string strTaskUID) => Call(() => channel.getTaskImage(strTaskUID));

        /// <summary>
        /// Takes a sequence string but no employee, site status, project or creator arguments, and
        /// its reply reuses CheckinResult.
        /// </summary>
        public CheckinResult submitCheckInOutImg(string strUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strTimeStamp, string strSeq) =>
            Call(() => channel.submitCheckInOutImg(strUID, strFileName, strCoordinates, strLocation, strType, strTimeStamp, strSeq));

        public UserDetailsResult[] getUserDetails(string strUserUID) => Call(() => channel.getUserDetails(strUserUID));

        public AttendanceListResult[] getAttendanceList(string strUID) => Call(() => channel.getAttendanceList(strUID));

        public AttendanceDetailsListResult[] getAttendanceDetailsList(string strUserUID) => Call(() => channel.getAttendanceDetailsList(strUserUID));

        public ddlSiteStatusListResult[] getddlSiteStatusList(string strSiteStatus) => Call(() => channel.getddlSiteStatusList(strSiteStatus));

        public ddlProjectListResult[] getddlProjectList(string strUserUID) => Call(() => channel.getddlProjectList(strUserUID));

        public InsertLogResult insertLog(string strPageName, string strFunction, string strErrMsg, string strLocationPermission, string strStoragePermission,
            string strCameraPermission, string strManufacturer, string strPhoneModel, string strPlatform, string AndroidVersion, string strCreatedBy) =>
            Call(() => channel.insertLog(strPageName, strFunction, strErrMsg, strLocationPermission, strStoragePermission, strCameraPermission, strManufacturer, strPhoneModel, strPlatform, AndroidVersion, strCreatedBy));
    }
}
