using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using PelvoVio.Droid.WebReference;

namespace HrmsService
{
    /// <summary>
    /// The service's data: users, projects, site statuses and the current app version from the
    /// seed file; attendance, uploaded files, images and logs in memory.
    /// </summary>
    public class HrmsData
    {
        public string AppVersion { get; set; }
        public List<User> Users { get; set; }
        public List<Project> Projects { get; set; }
        public List<ddlSiteStatusListResult> SiteStatuses { get; set; }

        public readonly List<AttendanceRecord> Attendance = new List<AttendanceRecord>();
        public readonly List<ImageRecord> Images = new List<ImageRecord>();
        public readonly List<string[]> Logs = new List<string[]>();
        public readonly Dictionary<string, byte[]> Uploads = new Dictionary<string, byte[]>();

        public static HrmsData Load(string path) => JsonSerializer.Deserialize<HrmsData>(File.ReadAllText(path));

        /// <summary>Keeps an uploaded file under a new name, which it returns.</summary>
        public string StoreUpload(string userUID, string extension, byte[] content)
        {
            lock (this)
            {
                var name = userUID + "_" + Guid.NewGuid().ToString("N") + extension;
                Uploads[name] = content;
                return name;
            }
        }

        public class User
        {
            public string UserUID { get; set; }
            public string UserGroupUID { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
            public string FullName { get; set; }
            public UserDetailsResult Details { get; set; }
        }

        public class Project
        {
            public string UID { get; set; }
            public string No { get; set; }
            public string Name { get; set; }
            public string Abbr { get; set; }
            public List<string> Members { get; set; }
        }

        public class AttendanceRecord
        {
            public string UID, EmpUID, Status, Time, SiteStatus, ProjectUID, FileName, Coordinates, Location, CreatedBy;
        }

        public class ImageRecord
        {
            public string CheckInUID, FileName, Coordinates, Location, Type, TimeStamp, Seq;
        }
    }
}
