/*
 * Each test starts the HRMS service on a free loopback port, points the app at it and at a new
 * temporary data folder through environment variables, and captures everything the phone prints in
 * one synchronized writer. Tests then launch the app, drive it with phone commands and read the
 * screen text back through WaitFor, which moves a mark forward so successive waits must match in
 * order. Because environment variables, Phone.Screen and App.currUser are process-wide, each test
 * resets them in the constructor and stops its server in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using AndroidStub;
using HrmsService;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using PelvoVio.Droid;
using Xunit;

namespace PelvoVio.Tests
{
    /// <summary>
    /// Parallel runs are turned off because every test rewrites process-wide environment variables
    /// and static state (Phone.Screen, App.currUser) that another test running at the same time
    /// would overwrite.
    /// </summary>
    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection { }

    /// <summary>
    /// Each test gets a fresh service replacement on 127.0.0.1, a fresh data folder and the
    /// phone's screen; it launches the app through the Android stand-in and drives it by touch.
    /// </summary>
    [Collection("app")]
    public abstract class AppTest : IDisposable
    {
        /// <summary>
        /// Identifiers the tests compare against the seeded data: Alice is the UserUID the app
        /// holds after logging in as alice, and the other two are checked as a record's ProjectUID
        /// and SiteStatus.
        /// </summary>
        public const string Alice = "6F1C2A9E-3B4D-4E5F-8A7B-1C2D3E4F5A61";
        public const string Project1001 = "A1B2C3D4-E5F6-4A7B-8C9D-0E1F2A3B4C01";
        public const string OnSite = "D4E5F6A7-B8C9-4D0E-1F2A-3B4C5D6E7F11";

        protected readonly HrmsData Data;
        protected readonly Hrms Service;
        protected readonly string DataFolder = Directory.CreateTempSubdirectory("pelvovio").FullName;
        readonly WebApplication server;
        readonly StringWriter screen = new StringWriter();
        readonly TextWriter phoneScreen;
        /// <summary>
        /// Offset into the screen text just past the last WaitFor match; each later WaitFor
        /// searches only from here.
        /// </summary>
        int mark;

        /// <summary>All that the phone printed so far.</summary>
        string Printed()
        {
            // The read takes the lock of the synchronized writer, so a snapshot is not taken while
            // an app thread is partway through a write.
            lock (phoneScreen)
                return screen.ToString();
        }

        protected AppTest()
        {
            // These settings are switched during a test with "set" commands; clearing them keeps
            // one test's network, location, camera or permission setting out of the next.
            foreach (var setting in new[] { "PELVOVIO_NETWORK", "PELVOVIO_LOCATION", "PELVOVIO_ADDRESS", "PELVOVIO_CAMERA", "PELVOVIO_PERMISSIONS" })
                Environment.SetEnvironmentVariable(setting, null);
            Environment.SetEnvironmentVariable("PELVOVIO_DATA", DataFolder);
            // Port 0 lets the operating system choose a free port; the bound address is only known
            // after Start, from server.Urls.
            server = Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            server.Start();
            var url = server.Urls.First();
            // The app reads both endpoints from these variables, so it talks to this test's server
            // and not to an earlier one.
            Environment.SetEnvironmentVariable("PELVOVIO_SERVICE_URL", url + "/WebServices/Service.asmx");
            Environment.SetEnvironmentVariable("PELVOVIO_UPLOAD_URL", url + "/WebServices/UploadImgHandler");
            // Data is the same singleton the server answers from, so tests can seed or inspect it
            // directly, and Service runs the operations on that data without going through SOAP.
            Data = server.Services.GetRequiredService<HrmsData>();
            Service = new Hrms(Data);
            // Output reaches this writer while WaitFor reads it, hence the synchronized wrapper
            // around the StringWriter.
            Phone.Screen = phoneScreen = TextWriter.Synchronized(screen);
            App.currUser = new Model.User();
        }

        /// <summary>Starts MainActivity as the splash does, or the splash itself.</summary>
        protected void Launch(bool splash = false) =>
            Phone.Launch(typeof(MainActivity).Assembly, splash ? null : typeof(MainActivity));

        protected void Do(params string[] lines)
        {
            foreach (var line in lines)
                Phone.Execute(line);
        }

        /// <summary>Waits until the screen shows text after what was last waited for, and returns what came on screen up to it.</summary>
        protected string WaitFor(string text, int seconds = 15)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < deadline)
            {
                var shown = Printed();
                // Example: with screen "A B A" and mark 0, WaitFor("A") returns "A" and sets mark
                // to 1; a second WaitFor("A") skips the first A and returns " B A", leaving mark
                // at 5.
                var at = shown.IndexOf(text, mark, StringComparison.Ordinal);
                if (at >= 0)
                {
                    var seen = shown.Substring(mark, at + text.Length - mark);
                    mark = at + text.Length;
                    return seen;
                }
                Thread.Sleep(50);
            }
            // On timeout the message holds only what was printed since the last match, which is
            // the part the test was waiting in.
            throw new Xunit.Sdk.XunitException($"Not on screen: {text}\n--- screen since last wait ---\n{Printed().Substring(mark)}");
        }

        protected static void Eventually(Func<bool> condition, int seconds = 15)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                // The condition is checked once before the deadline is, so one that is already
                // true passes at once.
                Assert.True(DateTime.Now < deadline, "The condition did not come true in time.");
                Thread.Sleep(50);
            }
        }

        /// <summary>The screen printed from now on, after waiting the given time.</summary>
        protected string After(int milliseconds)
        {
            // The length is taken before sleeping so only text printed during the wait comes back;
            // tests use this to show that something did not appear.
            var from = Printed().Length;
            Thread.Sleep(milliseconds);
            return Printed().Substring(from);
        }

        protected void LogIn(string username = "alice", string password = "alice123")
        {
            // Typing waits for the version label so the login page is up, and the method returns
            // only once the tab bar is shown.
            Launch();
            WaitFor("Version 1.0");
            Do($"type Username {username}", $"type Password {password}", "tap LOGIN");
            WaitFor("tabs: [Menu] Profile");
        }

        public void Dispose()
        {
            // Stopping the server frees its port, and sending the screen to TextWriter.Null
            // discards anything the app still prints after the test.
            server.StopAsync().Wait();
            Phone.Screen = TextWriter.Null;
        }
    }
}
