/*
 * Tests the CheckInOut photo page, opened by pushing it onto the Shell after login with status "1"
 * for a check-in or "2" for a check-out. A capture saves the photo under Pictures in the data
 * folder; submitting uploads the file through the upload handler, records the image and the
 * attendance at the service, and returns to the menu. The other tests cover what the page asks
 * for, back and discard, a missing camera, refused permissions, and DataManager.getTaskImages.
 */
using System;
using System.IO;
using System.Linq;
using AndroidStub;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using PelvoVio.Views.Tasks;
using Xamarin.Forms;
using Xunit;

namespace PelvoVio.Tests
{
    public class PhotoTests : AppTest
    {
        void OpenPhotoPage(string status)
        {
            LogIn();
            // For a check-out the test waits for the menu's checked-in label; for a check-in, for
            // the filled site status picker.
            WaitFor(status == "1" ? "picker ddlSiteStatus Select Site Status: On Site" : "label lblSiteStatus On Site");
            Phone.Invoke(() => Shell.Current.Navigation.PushAsync(new CheckInOut(status, Guid.NewGuid().ToString(), Alice)));
            WaitFor(status == "1" ? "== Check In (CheckInOut) ==" : "== Check Out (CheckInOut) ==");
        }

        [Fact]
        public void PhotoCheckIn_UploadsThePhotoRecordsItAndReturnsToTheMenu()
        {
            OpenPhotoPage("1");
            WaitFor("picker ddlSiteStatus Select Site Status: On Site / Off Site / Standby; selected: none");
            // Only the site status picker appears in the photo flow, so the record below has no
            // project.
            Do("set PELVOVIO_LOCATION 1.5,103.25", "tap CAPTURE");
            WaitFor("row: 1 | image (photo)");
            Do("pick ddlSiteStatus 1", "tap SUBMIT");
            WaitFor("== HRMS (MenuPage) ==");
            var record = Data.Attendance.Single();
            // Index 1 selects the second site status, whose UID is the one expected here.
            Assert.Equal(("1", Alice, null, "E5F6A7B8-C9D0-4E1F-2A3B-4C5D6E7F8A12"), (record.Status, record.EmpUID, record.ProjectUID, record.SiteStatus));
            // Values with fewer than four decimals are sent as they are, with no padding.
            Assert.Equal("Long: 103.25, Lat: 1.5", record.Coordinates);
            var image = Data.Images.Single();
            // The image is tied to the attendance record through its UID, and as the first photo
            // it has sequence "1".
            Assert.Equal((record.UID, "1", "1"), (image.CheckInUID, image.Seq, image.Type));
            var photo = Directory.GetFiles(Path.Combine(DataFolder, "Pictures")).Single();
            // The bytes the service keeps are the same as the photo file saved on the phone.
            Assert.Equal(File.ReadAllBytes(photo), Data.Uploads[image.FileName]);
        }

        [Fact]
        public void PhotoCheckIn_ImageRecordRejected_DoesNotCheckIn()
        {
            // A second server with its own data: the upload lands there, so the file name the app
            // then records at this test's service is not among that service's uploads.
            var elsewhere = HrmsService.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            elsewhere.Start();
            Environment.SetEnvironmentVariable("PELVOVIO_UPLOAD_URL", elsewhere.Urls.First() + "/WebServices/UploadImgHandler");
            OpenPhotoPage("1");
            Do("tap CAPTURE");
            WaitFor("row: 1 | image (photo)");
            Do("pick ddlSiteStatus 1", "tap SUBMIT");
            // Waiting for the upload to arrive first keeps the checks below from passing only
            // because nothing had been sent yet.
            Eventually(() => elsewhere.Services.GetRequiredService<HrmsService.HrmsData>().Uploads.Count == 1);
            // A second and a half with no menu and no attendance record shows the check-in stopped
            // after the image record failed.
            Assert.DoesNotContain("MenuPage", After(1500));
            Assert.Empty(Data.Attendance);
            elsewhere.StopAsync().Wait();
        }

        [Fact]
        public void PhotoCheckOut_ClosesTheOpenCheckIn()
        {
            // Seeds an open check-in with no position or address for the check-out to close.
            Service.submitCheckIn("CHECKIN-1", Alice, null, null, null, "1", OnSite, "2026-12-14 08:00:00", Project1001, Alice);
            OpenPhotoPage("2");
            Do("tap CAPTURE");
            WaitFor("row: 1 | image (photo)");
            Do("pick ddlSiteStatus 0", "tap SUBMIT");
            WaitFor("== HRMS (MenuPage) ==");
            var record = Data.Attendance.Last();
            // The check-out takes its project from the open check-in, since the photo page has no
            // project picker.
            Assert.Equal(("2", Project1001), (record.Status, record.ProjectUID));
        }

        [Fact]
        public void PhotoPage_AsksForAPhotoAndASiteStatusSwallowsBackAndAsksBeforeDiscarding()
        {
            OpenPhotoPage("1");
            Do("tap SUBMIT");
            WaitFor("alert: Error: Please capture the image(s) required.");
            Do("tap CAPTURE");
            WaitFor("row: 1 | image (photo)");
            Do("tap SUBMIT");
            WaitFor("alert: Error: Select Site Status");
            Do("back");
            // Back is pressed on the page; 300 ms without the menu shows it was swallowed.
            Assert.DoesNotContain("MenuPage", After(300));
            Do("tap CANCEL");
            WaitFor("sheet: Are you sure you want to discard the images? [Discard] [Cancel]");
            Do("Cancel");
            Assert.IsType<CheckInOut>(Shell.Current.CurrentPage);
            // Cancel in the sheet keeps the page; Discard leaves it without recording anything.
            Do("tap CANCEL", "Discard");
            WaitFor("== HRMS (MenuPage) ==");
            Assert.Empty(Data.Attendance);
        }

        [Fact]
        public void PhotoPage_WithNoCamera_SaysSo()
        {
            OpenPhotoPage("1");
            Do("set PELVOVIO_CAMERA off", "tap CAPTURE");
            WaitFor("alert: No Camera: :( No camera available.");
        }

        [Fact]
        public void PhotoPage_WithPermissionsTurnedDown_AsksForThemAndTakesNoPhoto()
        {
            OpenPhotoPage("1");
            Do("set PELVOVIO_PERMISSIONS denied", "tap CAPTURE");
            WaitFor("alert: Info: Need permission for camera and storage");
            Assert.DoesNotContain("FATAL", After(500));
        }

        [Fact]
        public void TaskImages_AreTheCheckInsUploadedPhotosInOrder()
        {
            // Uploads are seeded directly, and b.png is shared by two check-ins so that the filter
            // by check-in is tested.
            Data.Uploads["a.png"] = new byte[] { 1, 2, 3 };
            Data.Uploads["b.png"] = new byte[] { 4, 5 };
            Service.submitCheckInOutImg("CHECKIN-1", "a.png", null, null, "1", null, "1");
            Service.submitCheckInOutImg("CHECKIN-1", "b.png", null, null, "1", null, "2");
            Service.submitCheckInOutImg("CHECKIN-2", "b.png", null, null, "1", null, "1");
            Launch();
            WaitFor("Version 1.0");
            var images = App.DataManager.getTaskImages("CHECKIN-1");
            // Each image comes back as the Base64 of its uploaded bytes, { 1, 2, 3 } as "AQID" and
            // { 4, 5 } as "BAU=", with its sequence as TaskName; only CHECKIN-1's two images are
            // returned, in sequence order.
            Assert.Equal(new[] { ("AQID", "1"), ("BAU=", "2") }, images.Select(i => (i.ImageData, i.TaskName)));
        }
    }
}
