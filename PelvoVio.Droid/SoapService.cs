/*
 * Adapts a generated SOAP proxy to the ISoapService interface so that shared app code can reach
 * the web service through one object. Each public method makes exactly one web call. Status calls
 * return the service's status string, or a bool in the case of GetCheckStatus. List calls turn
 * each result record into a model object through a private From* mapper and collect them in a new
 * ObservableCollection. ValidateUser also copies the login data into App.currUser when the login
 * succeeds. The To* mappers reverse the From* field pairing and no call in this class uses them.
 */
using System;
using System.Collections.ObjectModel;
using PelvoVio;
using PelvoVio.Droid.WebReference;
using PelvoVio.Models;
using Xamarin.Forms;

using Xamarin.Essentials;

namespace PelvoVio.Droid
{
    class SoapService : ISoapService
    {
        /// <summary>
        /// Each collection property holds the collection built by the latest call of its get method
        /// and stays null until that call. It is replaced rather than cleared, so a collection
        /// returned earlier keeps its old items.
        /// </summary>
        public ObservableCollection<TaskImage> TaskImages { get; private set; }
        public ObservableCollection<UserDetails> UserDetails { get; private set; }
        public ObservableCollection<Attendance> AttendanceList { get; private set; }
        public ObservableCollection<Attendance> AttendanceDetailsList { get; private set; }
        public ObservableCollection<DropDownItem> ddlSiteStatusList { get; private set; }
        public ObservableCollection<DropDownItem> ddlProjectList { get; private set; }

        /// <summary>
        /// One proxy is built per SoapService instance and shared by every call, so all requests
        /// use the same proxy settings.
        /// </summary>
        Service webService;

        public SoapService()
        {
            webService = new Service();
        }

        /// <summary>
        /// Returns the service's login status string unchanged, so the caller decides what each
        /// status means.
        /// </summary>
        public string ValidateUser(string username, string password)
        {
            LoginResult result;
            try
            {
                result = webService.Login(username, password);
            }
            catch (Exception)
            {
                // If the first attempt throws, the login is sent a second time, and an exception
                // from it propagates to the caller.
                result = webService.Login(username, password);
            }

            // The comparison is exact and case-sensitive. Any other status, such as "ok", leaves
            // App.currUser as it was.
            if (result.LoginStatus == "OK")
            {
                App.currUser.FullName = result.FullName;
                App.currUser.LoginDateTime = result.LoginDateTime;
                App.currUser.Username = username;
                // The password is kept as typed on the shared current-user object, next to the
                // values returned by the service.
                App.currUser.Password = password;
                App.currUser.UserUID = result.UserUID;
                App.currUser.UserGroupUID = result.UserGroupUID;
            }

            return result.LoginStatus;

        }


        /// <summary>
        /// Asks the service whether this app version may run. Only a StatusMessage equal to "OK"
        /// gives true. Any other message, including null or "ok", gives false.
        /// </summary>
        public bool GetCheckStatus(string AppVersion)
        {
            bool CheckStatus;
            CheckStatusResult result = webService.CheckStatus(AppVersion);

            if (result.StatusMessage == "OK")
                CheckStatus = true;
            else
                CheckStatus = false;

            return CheckStatus;
        }

        /// <summary>
        /// Sends the user UID with the old and new passwords and returns the service's message
        /// without checking it.
        /// </summary>
        public string ChangePassword(string userUID, string strOldPassword, string strNewPassword)
        {
            UpdatePasswordResult result = webService.UpdatePassword(userUID, strOldPassword, strNewPassword);
            return result.StatusMessage;
        }

        /// <summary>
        /// Passes all ten strings to submitCheckIn in the same order and returns the status
        /// message. Formatting of the timestamp and coordinates is left to the caller.
        /// </summary>
        public string CheckIn(string strUID, string strEmpUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strSiteStatus, string strTimeStamp, string strProjectUID, string strCreatedBy)
        {
           
            CheckinResult result = webService.submitCheckIn(strUID, strEmpUID, strFileName, strCoordinates, strLocation,
            strType, strSiteStatus, strTimeStamp, strProjectUID, strCreatedBy);
            return result.StatusMessage;
        }

        /// <summary>
        /// Takes the same parameter list as CheckIn but calls submitCheckOut. The reply is a
        /// CheckoutResult, and only its status message is returned.
        /// </summary>
        public string CheckOut(string strUID, string strEmpUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strSiteStatus ,string strTimeStamp, string strProjectUID, string strCreatedBy)
        {

            CheckoutResult result = webService.submitCheckOut(strUID, strEmpUID, strFileName, strCoordinates, strLocation,
            strType, strSiteStatus, strTimeStamp, strProjectUID, strCreatedBy);
            return result.StatusMessage;
        }

        /// <summary>
        /// Builds a fresh collection, so a second call with another task UID does not mix images
        /// into the first call's result.
        /// </summary>
        public ObservableCollection<TaskImage> getTaskImage(string strTaskUID)
        {
            TaskImages = new ObservableCollection<TaskImage>();
            var results = webService.getTaskImage(strTaskUID);
            foreach (TaskImageResult result in results)
            {
                TaskImages.Add(FromTaskImageResult(result));
            }
            return TaskImages;
        }

        /// <summary>
        /// Sends an image record tied to a check-in or check-out UID. It carries a sequence string
        /// and no employee, site status, project or creator. The service answers with the same
        /// CheckinResult type as submitCheckIn.
        /// </summary>
        public string CheckInOutImg(string strUID, string strFileName, string strCoordinates, string strLocation,
            string strType, string strTimeStamp,  string strSeq)
        {

            CheckinResult result = webService.submitCheckInOutImg(strUID, strFileName, strCoordinates, strLocation,
            strType, strTimeStamp, strSeq);
            return result.StatusMessage;
        }

        /// <summary>
        /// Maps each user record through FromUserDetailsResult in the order the service returns
        /// them.
        /// </summary>
        public ObservableCollection<UserDetails> getUserDetails(string strUserUID)
        {
            UserDetails = new ObservableCollection<UserDetails>();
            var results = webService.getUserDetails(strUserUID);
            foreach (UserDetailsResult result in results)
            {
                UserDetails.Add(FromUserDetailsResult(result));
            }
            return UserDetails;
        }
        /// <summary>
        /// Uses the full attendance mapper, so site status name, project name, nickname, project
        /// number and abbreviation are all filled.
        /// </summary>
        public ObservableCollection<Attendance> getAttendanceList(string strUID)
        {

            AttendanceList = new ObservableCollection<Attendance>();
            var results = webService.getAttendanceList(strUID);
            foreach (AttendanceListResult result in results)
            {
                AttendanceList.Add(FromAttendanceListResult(result));
            }
            return AttendanceList;

        }

        /// <summary>
        /// This maps through FromAttendanceDetailsListResult. In that mapper SiteStatusName,
        /// ProjectName and NickName stay unset.
        /// </summary>
        public ObservableCollection<Attendance> getAttendanceDetailsList(string strUserUID)
        {

            AttendanceDetailsList = new ObservableCollection<Attendance>();
            var results = webService.getAttendanceDetailsList(strUserUID);
            foreach (AttendanceDetailsListResult result in results)
            {
                AttendanceDetailsList.Add(FromAttendanceDetailsListResult(result));
            }
            return AttendanceDetailsList;

        }

        /// <summary>
        /// The site status argument is passed straight to the service. Each record becomes a
        /// DropDownItem holding only a value and a text.
        /// </summary>
        public ObservableCollection<DropDownItem> getddlSiteStatusList(string strSiteStatus)
        {
            ddlSiteStatusList = new ObservableCollection<DropDownItem>();
            var results = webService.getddlSiteStatusList(strSiteStatus);
            foreach (ddlSiteStatusListResult result in results)
            {
                ddlSiteStatusList.Add(FromddlSiteStatusListResult(result));
            }
            return ddlSiteStatusList;
        }

        /// <summary>
        /// Project items also carry the project abbreviation in DropDownItem.Name. For example,
        /// strValue "P1", strText "Main" and strAbbr "M" give Value "P1", Text "Main" and Name "M".
        /// </summary>
        public ObservableCollection<DropDownItem> getddlProjectList(string strUserUID)
        {
            ddlProjectList = new ObservableCollection<DropDownItem>();
            var results = webService.getddlProjectList(strUserUID);
            foreach (ddlProjectListResult result in results)
            {
                ddlProjectList.Add(FromddlProjectListResult(result));
            }
            return ddlProjectList;
        }

        /// <summary>
        /// Sends page, function, error text, three permission states, device details and creator to
        /// insertLog, and returns its status message.
        /// </summary>
        public string Log(string strPageName, string strFunction, string strErrMsg, string strLocationPermission, string strStoragePermission,
            string strCameraPermission, string strManufacturer, string strPhoneModel, string strPlatform, string AndroidVersion, string strCreatedBy)
        {
            InsertLogResult result = webService.insertLog(strPageName, strFunction, strErrMsg, strLocationPermission, strStoragePermission,
            strCameraPermission, strManufacturer, strPhoneModel, strPlatform, AndroidVersion, strCreatedBy);
            return result.StatusMessage;
        }

        /// <summary>
        /// Copies only the image data and task name, so any other field on TaskImage keeps its
        /// default.
        /// </summary>
        private TaskImage FromTaskImageResult(TaskImageResult image)
        {
            return new TaskImage
            {
                ImageData = image.strImageData,
                TaskName = image.strTaskName

            };
        }

        /// <summary>
        /// Mirror of FromTaskImageResult with the same two fields.
        /// </summary>
        private TaskImageResult ToTaskImageResult(TaskImage image)
        {
            return new TaskImageResult
            {
                strImageData = image.ImageData,
                strTaskName = image.TaskName

            };
        }


        /// <summary>
        /// Copies ten string fields one to one. Each str-prefixed field goes to the
        /// UserDetails-prefixed property with the same suffix.
        /// </summary>
        private UserDetails FromUserDetailsResult(UserDetailsResult userDetails)
        {
            return new UserDetails
            {
                UserDetailsUID = userDetails.strUserUID,
                UserDetailsFullName = userDetails.strFullName,
                UserDetailsNickName = userDetails.strNickName,
                UserDetailsEmailAddr = userDetails.strEmailAddr,
                UserDetailsContactNo = userDetails.strContactNo,
                UserDetailsOfficeContactNo = userDetails.strOfficeContactNo,
                UserDetailsOfficeEmailAddr = userDetails.strOfficeEmailAddr,
                UserDetailsFaxNo = userDetails.strFaxNo,
                UserDetailsUserGroupName = userDetails.strUserGroupName,
                UserDetailsAccountStatusName = userDetails.strAccountStatusName
            };
        }

        /// <summary>
        /// Reverses FromUserDetailsResult field for field, so a round trip keeps all ten values.
        /// </summary>
        private UserDetailsResult ToUserDetailsResult(UserDetails userDetails)
        {
            return new UserDetailsResult
            {
                strUserUID = userDetails.UserDetailsUID,
                strFullName = userDetails.UserDetailsFullName,
                strNickName = userDetails.UserDetailsNickName,
                strEmailAddr = userDetails.UserDetailsEmailAddr,
                strContactNo = userDetails.UserDetailsContactNo,
                strOfficeContactNo = userDetails.UserDetailsOfficeContactNo,
                strOfficeEmailAddr = userDetails.UserDetailsOfficeEmailAddr,
                strFaxNo = userDetails.UserDetailsFaxNo,
                strUserGroupName = userDetails.UserDetailsUserGroupName,
                strAccountStatusName = userDetails.UserDetailsAccountStatusName
            };
        }

        /// <summary>
        /// Copies all eleven fields of an attendance list record. Unlike the details mapper, this
        /// includes nickname, site status name, project name and project abbreviation.
        /// </summary>
        private Attendance FromAttendanceListResult(AttendanceListResult attendanceList)
        {
            return new Attendance
            {
                UID = attendanceList.strUID,
                EmpUID = attendanceList.strEmpUID,
                NickName = attendanceList.strNickName,
                Status = attendanceList.strStatus,
                Time = attendanceList.strTime,
                SiteStatus = attendanceList.strSiteStatus,
                ProjectUID = attendanceList.strProjectUID,
                SiteStatusName=attendanceList.strSiteStatusName,
                ProjectName=attendanceList.strProjectName,
                ProjectNo=attendanceList.strProjectNo,
                ProjectAbbr=attendanceList.strProjectAbbr
            };
        }

        /// <summary>
        /// Reverses FromAttendanceListResult for the same eleven fields.
        /// </summary>
        private AttendanceListResult ToAttendanceListResult(Attendance attendanceList)
        {
            return new AttendanceListResult
            {
                strUID = attendanceList.UID,
                strEmpUID = attendanceList.EmpUID,
                strNickName = attendanceList.NickName,
                strStatus = attendanceList.Status,
                strTime = attendanceList.Time,
                strSiteStatus = attendanceList.SiteStatus,
                strProjectUID = attendanceList.ProjectUID,
                strSiteStatusName = attendanceList.SiteStatusName,
                strProjectName = attendanceList.ProjectName,
                strProjectNo = attendanceList.ProjectNo,
                strProjectAbbr = attendanceList.ProjectAbbr
                
            };
        }

        /// <summary>
        /// strProjectUID is written to ProjectUID and strProjectNo to ProjectNo.
        /// ToAttendanceDetailsListResult reverses the same pairing, so a round trip keeps the
        /// values in place.
        /// </summary>
        private Attendance FromAttendanceDetailsListResult(AttendanceDetailsListResult attendanceDetailsList)
        {
            return new Attendance
            {
                UID = attendanceDetailsList.strUID,
                EmpUID = attendanceDetailsList.strEmpUID,
                Status = attendanceDetailsList.strStatus,
                Time = attendanceDetailsList.strTime,
                SiteStatus = attendanceDetailsList.strSiteStatus,
                ProjectUID = attendanceDetailsList.strProjectUID,
                ProjectNo = attendanceDetailsList.strProjectNo
            };
        }

        /// <summary>
        /// Writes back only the seven fields that FromAttendanceDetailsListResult reads. Names and
        /// abbreviation set on the Attendance are not sent.
        /// </summary>
        private AttendanceDetailsListResult ToAttendanceDetailsListResult(Attendance attendanceDetailsList)
        {
            return new AttendanceDetailsListResult
            {
                strUID = attendanceDetailsList.UID,
                strEmpUID = attendanceDetailsList.EmpUID,
                strStatus = attendanceDetailsList.Status,
                strTime = attendanceDetailsList.Time,
                strSiteStatus = attendanceDetailsList.SiteStatus,
                strProjectUID = attendanceDetailsList.ProjectUID,
                strProjectNo = attendanceDetailsList.ProjectNo,
                
            };
        }

        /// <summary>
        /// Value carries the service's strValue and Text its strText, the same pairing used for
        /// project items.
        /// </summary>
        private DropDownItem FromddlSiteStatusListResult(ddlSiteStatusListResult site)
        {
            return new DropDownItem
            {
                Value = site.strValue,
                Text = site.strText
            };
        }

        /// <summary>
        /// Reverses FromddlSiteStatusListResult. Name on the DropDownItem is not copied.
        /// </summary>
        private ddlSiteStatusListResult ToddlSiteStatusListResult(DropDownItem site)
        {
            return new ddlSiteStatusListResult
            {
                strValue = site.Value,
                strText = site.Text
            };
        }

        /// <summary>
        /// Name receives the abbreviation, so code reading DropDownItem.Name sees strAbbr for
        /// project items and null for site status items built here.
        /// </summary>
        private DropDownItem FromddlProjectListResult(ddlProjectListResult project)
        {
            return new DropDownItem
            {
                Value = project.strValue,
                Text = project.strText,
                Name = project.strAbbr
            };
        }

        /// <summary>
        /// Reverses FromddlProjectListResult, sending Name back as strAbbr.
        /// </summary>
        private ddlProjectListResult ToddlProjectListResult(DropDownItem project)
        {
            return new ddlProjectListResult
            {
                strValue = project.Value,
                strText = project.Text,
                strAbbr = project.Name
            };
        }

    }
}
