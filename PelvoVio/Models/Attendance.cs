/*
 * One attendance row as the shared code sees it, matching AttendanceListResult field by field
 * without the str prefix; ISoapService returns it for both attendance lists.
 */
namespace PelvoVio.Models
{
    public class Attendance
    {
        public string UID { get; set; }
        public string EmpUID { get; set; }
        public string NickName { get; set; }
        public string Status { get; set; }
        public string Time { get; set; }
        public string SiteStatus { get; set; }
        public string ProjectUID { get; set; }
        public string SiteStatusName { get; set; }
        public string ProjectName { get; set; }
        public string ProjectNo { get; set; }
        public string ProjectAbbr { get; set; }
    }
}
