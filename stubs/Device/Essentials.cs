// Stand-in for Xamarin.Essentials on the phone: device facts, network state, the keystore
// (SecureStorage, kept in a file of the app's data folder) and the last GPS fix.
// Settings are read from environment variables at each call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum DeviceType { Unknown, Physical, Virtual }
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public struct DeviceIdiom
    {
        readonly string name;
        DeviceIdiom(string name) { this.name = name; }
        public static DeviceIdiom Phone => new DeviceIdiom("Phone");
        public override string ToString() => name;
    }

    public struct DevicePlatform
    {
        readonly string name;
        DevicePlatform(string name) { this.name = name; }
        public static DevicePlatform Android => new DevicePlatform("Android");
        public override string ToString() => name;
    }

    public static class DeviceInfo
    {
        public static string Name => Environment.MachineName;
        /// <summary>
        /// The device facts here are fixed (a virtual Android 10 phone, model "Console"), while
        /// Xamarin.Essentials reports the real device's values.
        /// </summary>
        public static DeviceType DeviceType => DeviceType.Virtual;
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static Version Version => new Version(10, 0);
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static string Model => "Console";
        public static string Manufacturer => "PelvoVio";
    }

    public static class Connectivity
    {
        /// <summary>
        /// Gives only None or Internet, never Local or ConstrainedInternet, whatever the real
        /// network is.
        /// </summary>
        public static NetworkAccess NetworkAccess =>
            Environment.GetEnvironmentVariable("PELVOVIO_NETWORK") == "none" ? NetworkAccess.None : NetworkAccess.Internet;
    }

    public static class FileSystem
    {
        /// <summary>PELVOVIO_DATA, else the user's local application data folder.</summary>
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("PELVOVIO_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelvoVio");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    /// <summary>Key and value a line, tab-separated, in securestorage.txt.</summary>
    public static class SecureStorage
    {
        static readonly object gate = new object();
        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "securestorage.txt");

        /// <summary>
        /// Values are kept as plain tab-separated text in the app data folder, unlike
        /// Xamarin.Essentials, which encrypts them with the Android keystore.
        /// </summary>
        static Dictionary<string, string> Read() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split(new[] { '\t' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        static void Write(Dictionary<string, string> values) =>
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "\t" + p.Value));

        public static Task<string> GetAsync(string key)
        {
            lock (gate)
                return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            lock (gate)
            {
                var values = Read();
                values[key] = value;
                Write(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (gate)
            {
                var values = Read();
                var removed = values.Remove(key);
                Write(values);
                return removed;
            }
        }

        public static void RemoveAll()
        {
            lock (gate)
                File.Delete(FilePath);
        }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// Xamarin.Essentials has no such field and reads the platform's cached fix. Here it is set
        /// only by the CrossGeolocator stub, so it stays null until GetPositionAsync has run.
        /// </summary>
        internal static Location LastKnown;

        /// <summary>The last position the GPS gave; null while location is off.</summary>
        public static Task<Location> GetLastKnownLocationAsync() =>
            Task.FromResult(Environment.GetEnvironmentVariable("PELVOVIO_LOCATION") == "off" ? null : LastKnown);
    }
}
