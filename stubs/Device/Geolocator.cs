// Stand-in for Plugin.Geolocator: the GPS. PELVOVIO_LOCATION is "lat,long" (a default position
// when unset) or "off"; PELVOVIO_ADDRESS is one address,
// "FeatureName;Thoroughfare;SubLocality;Locality;PostalCode;AdminArea;CountryName;CountryCode",
// none when unset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public DateTimeOffset Timestamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double AltitudeAccuracy { get; set; }
        public double Accuracy { get; set; }
        public double Heading { get; set; }
        public double Speed { get; set; }
    }

    public class Address
    {
        public string FeatureName { get; set; }
        public string Thoroughfare { get; set; }
        public string SubThoroughfare { get; set; }
        public string SubLocality { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
        public string AdminArea { get; set; }
        public string SubAdminArea { get; set; }
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
    }
}

namespace Plugin.Geolocator
{
    public class CrossGeolocator
    {
        public static CrossGeolocator Current { get; } = new CrossGeolocator();

        static string Setting(string name) => Environment.GetEnvironmentVariable(name);

        public bool IsGeolocationAvailable => true;
        public bool IsGeolocationEnabled => Setting("PELVOVIO_LOCATION") != "off";
        public double DesiredAccuracy { get; set; } = 100;

        /// <summary>
        /// Ignores the timeout, token and includeHeading, and reports DesiredAccuracy as the fix's
        /// accuracy, where Plugin.Geolocator waits for a measured fix.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (!IsGeolocationEnabled)
                throw new InvalidOperationException("Location is off.");
            var parts = (Setting("PELVOVIO_LOCATION") ?? "1.28936731,103.85007198").Split(',');
            var position = new Position
            {
                Timestamp = DateTimeOffset.Now,
                Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture),
                Accuracy = DesiredAccuracy
            };
            Xamarin.Essentials.Geolocation.LastKnown = new Xamarin.Essentials.Location { Latitude = position.Latitude, Longitude = position.Longitude };
            return Task.FromResult(position);
        }

        /// <summary>
        /// Ignores the position's coordinates and mapKey, unlike the plugin, which reverse-geocodes
        /// them. SubThoroughfare and SubAdminArea always stay null.
        /// </summary>
        public Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position, string mapKey = null)
        {
            var addresses = new List<Address>();
            var setting = Setting("PELVOVIO_ADDRESS");
            if (position != null && !string.IsNullOrEmpty(setting))
            {
                var f = (setting + ";;;;;;;").Split(';');
                addresses.Add(new Address
                {
                    FeatureName = f[0], Thoroughfare = f[1], SubLocality = f[2], Locality = f[3],
                    PostalCode = f[4], AdminArea = f[5], CountryName = f[6], CountryCode = f[7]
                });
            }
            return Task.FromResult<IEnumerable<Address>>(addresses);
        }
    }
}
