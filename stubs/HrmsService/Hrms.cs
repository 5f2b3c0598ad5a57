/*
 * Answers the SOAP operations from one in-memory HrmsData object, locking it around most reads and
 * writes. Users, projects and site statuses are found by case-insensitive UID matching, and
 * usernames are matched the same way, but passwords are not. Check-ins and check-outs append
 * attendance records, and Records lists an employee's records last-added first, so a check-out is
 * accepted only when that employee's latest record is a check-in ("1"). An image must already sit
 * in data.Uploads before submitCheckInOutImg records it, and getTaskImage returns those uploaded
 * bytes as base64.
 */
using System;
using System.Linq;
using PelvoVio.Droid.WebReference;

namespace HrmsService
{
    /// <summary>
    /// The SOAP operations, each computed from its input and the data.
    /// </summary>
    public class Hrms : ServiceSoap
    {
        readonly HrmsData data;

        public Hrms(HrmsData data)
        {
            this.data = data;
        }

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        HrmsData.User User(string uid) => data.Users.FirstOrDefault(u => Same(u.UserUID, uid));
        HrmsData.Project Project(string uid) => data.Projects.FirstOrDefault(p => Same(p.UID, uid));
        ddlSiteStatusListResult SiteStatus(string uid) => data.SiteStatuses.FirstOrDefault(s => Same(s.strValue, uid));

        /// <summary>The employee's records, newest first.</summary>
        HrmsData.AttendanceRecord[] Records(string empUID) =>
            data.Attendance.Where(r => Same(r.EmpUID, empUID)).Reverse().ToArray();

        public LoginResult Login(string username, string password)
        {
            lock (data)
            {
                var user = data.Users.FirstOrDefault(u => Same(u.Username, username));
                if (user == null || user.Password != password)
                    return new LoginResult { LoginStatus = "Invalid username or password." };
                return new LoginResult
                {
                    LoginStatus = "OK",
                    FullName = user.FullName,
                    LoginDateTime = DateTime.Now,
                    UserUID = user.UserUID,
                    UserGroupUID = user.UserGroupUID
                };
            }
        }

        public CheckStatusResult CheckStatus(string AppVersion) => new CheckStatusResult
        {
            StatusMessage = AppVersion == data.AppVersion ? "OK" : $"Version {AppVersion} is out of date; the current version is {data.AppVersion}."
        };

        public UpdatePasswordResult UpdatePassword(string userUID, string strOldPassword, string strNewPassword)
        {
            lock (data)
            {
                var user = User(userUID);
                var message = user == null ? "User not found."
                    : user.Password != strOldPassword ? "Old password is incorrect."
                    : null;
                if (message == null)
                    user.Password = strNewPassword;
                return new UpdatePasswordResult { StatusMessage = message ?? "OK" };
            }
        }

        public CheckinResult submitCheckIn(string strUID, string strEmpUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strSiteStatus, string strTimeStamp, string strProjectUID, string strCreatedBy) =>
            new CheckinResult { StatusMessage = Submit("1", strUID, strEmpUID, strFileName, strCoordinates, strLocation, strSiteStatus, strTimeStamp, strProjectUID, strCreatedBy) };

        public CheckoutResult submitCheckOut(string strUID, string strEmpUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strSiteStatus, string strTimeStamp, string strProjectUID, string strCreatedBy) =>
            new CheckoutResult { StatusMessage = Submit("2", strUID, strEmpUID, strFileName, strCoordinates, strLocation, strSiteStatus, strTimeStamp, strProjectUID, strCreatedBy) };

        /// <summary>Stores a check-in ("1") or check-out ("2"); a check-out closes the open
        /// check-in and, sent without a project, keeps that check-in's project.</summary>
        string Submit(string status, string strUID, string strEmpUID, string strFileName, string strCoordinates, string strLocation,
            string strSiteStatus, string strTimeStamp, string strProjectUID, string strCreatedBy)
        {
            lock (data)
            {
                var user = User(strEmpUID);
                var site = SiteStatus(strSiteStatus);
                var project = Project(strProjectUID);
                var open = user == null ? null : Records(user.UserUID).FirstOrDefault();
                if (user == null)
                    return "Unknown employee.";
                if (site == null)
                    return "Unknown site status.";
                if (!string.IsNullOrEmpty(strProjectUID) && project == null)
                    return "Unknown project.";
                if (status == "2" && open?.Status != "1")
                    return "No open check-in.";
                data.Attendance.Add(new HrmsData.AttendanceRecord
                {
                    UID = strUID,
                    EmpUID = user.UserUID,
                    Status = status,
                    Time = strTimeStamp ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    SiteStatus = site.strValue,
                    ProjectUID = project?.UID ?? (status == "2" ? open.ProjectUID : null),
                    FileName = strFileName,
                    Coordinates = strCoordinates,
                    Location = strLocation,
                    CreatedBy = strCreatedBy
                });
                return "OK";
            }
        }

        public TaskImageResult[] getTaskImage(string strTaskUID)
        {
            lock (data)
                return data.Images.Where(i => Same(i.CheckInUID, strTaskUID)).Select(i => new TaskImageResult
                {
                    strImageData = Convert.ToBase64String(data.Uploads[i.FileName]),
                    strTaskName = i.Seq
                }).ToArray();
        }

        public CheckinResult submitCheckInOutImg(string strUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strTimeStamp, string strSeq)
        {
            lock (data)
            {
                if (strFileName == null || !data.Uploads.ContainsKey(strFileName))
                    return new CheckinResult { StatusMessage = "Image not found." };
                data.Images.Add(new HrmsData.ImageRecord
                {
                    CheckInUID = strUID,
                    FileName = strFileName,
                    Coordinates = strCoordinates,
                    Location = strLocation,
                    Type = strType,
                    TimeStamp = strTimeStamp,
                    Seq = strSeq
                });
                return new CheckinResult { StatusMessage = "OK" };
            }
        }

        public UserDetailsResult[] getUserDetails(string strUserUID)
        {
            lock (data)
            {
                var details = User(strUserUID)?.Details;
                return details == null ? new UserDetailsResult[0] : new[] { details };
            }
        }

        public AttendanceListResult[] getAttendanceList(string strUID)
        {
            lock (data)
                return Records(strUID).Select(r =>
                {
                    var project = Project(r.ProjectUID);
                    return new AttendanceListResult
                    {
                        strUID = r.UID,
                        strEmpUID = r.EmpUID,
                        strNickName = User(r.EmpUID).Details?.strNickName,
                        strStatus = r.Status,
                        strTime = r.Time,
                        strSiteStatus = r.SiteStatus,
                        strProjectUID = r.ProjectUID,
                        strSiteStatusName = SiteStatus(r.SiteStatus).strText,
                        strProjectName = project?.Name,
                        strProjectNo = project?.No,
                        strProjectAbbr = project?.Abbr
                    };
                }).ToArray();
        }

        /// <summary>The records for the list on screen: the site status by name.</summary>
        public AttendanceDetailsListResult[] getAttendanceDetailsList(string strUserUID)
        {
            lock (data)
                return Records(strUserUID).Select(r => new AttendanceDetailsListResult
                {
                    strUID = r.UID,
                    strEmpUID = r.EmpUID,
                    strStatus = r.Status,
                    strTime = r.Time,
                    strSiteStatus = SiteStatus(r.SiteStatus).strText,
                    strProjectUID = r.ProjectUID,
                    strProjectNo = Project(r.ProjectUID)?.No
                }).ToArray();
        }

        /// <summary>"0" or nothing: every site status; else the one with that UID.</summary>
        public ddlSiteStatusListResult[] getddlSiteStatusList(string strSiteStatus) =>
            data.SiteStatuses.Where(s => string.IsNullOrEmpty(strSiteStatus) || strSiteStatus == "0" || Same(s.strValue, strSiteStatus)).ToArray();

        public ddlProjectListResult[] getddlProjectList(string strUserUID) =>
            data.Projects.Where(p => p.Members.Any(m => Same(m, strUserUID)))
                .Select(p => new ddlProjectListResult { strValue = p.UID, strText = p.No, strAbbr = p.Abbr }).ToArray();

        public InsertLogResult insertLog(string strPageName, string strFunction, string strErrMsg, string strLocationPermission, string strStoragePermission,
            string strCameraPermission, string strManufacturer, string strPhoneModel, string strPlatform, string AndroidVersion, string strCreatedBy)
        {
            lock (data)
                data.Logs.Add(new[] { strPageName, strFunction, strErrMsg, strLocationPermission, strStoragePermission, strCameraPermission,
                    strManufacturer, strPhoneModel, strPlatform, AndroidVersion, strCreatedBy });
            return new InsertLogResult { StatusMessage = "OK" };
        }
    }
}
