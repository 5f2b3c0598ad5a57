// Stand-in for the Xamarin.Forms Android platform: Forms.Init gives Xamarin.Forms its platform
// services (UI thread, timers, animation ticker), device facts, system resources and the store
// of Application.Properties; FormsAppCompatActivity starts the app and hands Back to it.
// AndroidStub.Phone draws the pages it shows on the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using AndroidStub;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new PhonePlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new PhoneSystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertyStore());
            Phone.ListenForAlerts();
            IsInitialized = true;
        }
    }

    class PhonePlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Phone.IsUiThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light, where Xamarin.Forms on Android reads the system's light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);
        public Ticker CreateTicker() => new PhoneTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => Phone.StartTimer(interval, callback);
        public void QuitApplication() => Phone.Quit();

        /// <summary>Android's text sizes in dp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        /// <summary>
        /// These services throw NotSupportedException here (hashing, named colors, streams,
        /// storage, opening URIs, native sizes), where the real Android platform implements them.
        /// </summary>
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Color GetNamedColor(string name) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
    }

    /// <summary>Drives Xamarin.Forms animations (ProgressTo and the like) at 60 frames a second.</summary>
    class PhoneTicker : Ticker
    {
        Timer timer;
        protected override void EnableTimer() => timer = new Timer(_ => Phone.Post(() => SendSignals()), null, 0, 16);
        protected override void DisableTimer() => timer?.Dispose();
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// A fixed 1080 by 1920 screen at scale 3 on any machine, where the real platform reads the
        /// device.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class PhoneSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Returns an empty dictionary, so the Device.Styles entries that the real Android provider
        /// supplies are missing here.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties, kept in PropertyStore.forms in the app's data folder.</summary>
    class PropertyStore : IDeserializer
    {
        static string FilePath => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "PropertyStore.forms");
        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!File.Exists(FilePath))
                return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
            using (var stream = File.OpenRead(FilePath))
                return Task.FromResult<IDictionary<string, object>>((Dictionary<string, object>)serializer.ReadObject(stream));
        }

        /// <summary>Values of types the store cannot write leave the file as it was.</summary>
        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            try
            {
                var buffer = new MemoryStream();
                serializer.WriteObject(buffer, new Dictionary<string, object>(properties));
                File.WriteAllBytes(FilePath, buffer.ToArray());
            }
            catch (SerializationException e)
            {
                Android.Util.Log.Debug("Xamarin.Forms PropertyStore", "Could not write Application.Properties: " + e.Message);
            }
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        protected void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application);
            application.SendStart();
        }

        /// <summary>The shown page handles Back first; when it does not, the activity closes.</summary>
        public override void OnBackPressed()
        {
            if (Application.Current?.MainPage?.SendBackButtonPressed() == true)
                return;
            base.OnBackPressed();
        }
    }
}
