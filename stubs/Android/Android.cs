// Stand-in for the Android platform (Mono.Android and AndroidX.AppCompat), only what the app
// calls: activities with layouts read from the app's Resources folder, the package manager
// reading the app's manifest, logging, drawables and animators. AndroidStub.Phone runs them.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using AndroidStub;

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Writes to standard error with a D/ prefix instead of to logcat, and always returns 0,
        /// where Android returns the number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg)
        {
            Console.Error.WriteLine("D/" + tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Renumbers the ids of library resources; this app's resources come from no
        /// library, so there is nothing to renumber.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags { Activities = 1, MetaData = 128 }

    public class PackageInfo
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        /// <summary>The installed app's Properties/AndroidManifest.xml.</summary>
        static XElement Manifest => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root;

        internal static string InstalledPackage => (string)Manifest.Attribute("package");

        /// <summary>
        /// Ignores the flags and reads only package and versionName from the manifest. An unknown
        /// package throws InvalidOperationException here, where Android throws
        /// PackageManager.NameNotFoundException.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var manifest = Manifest;
            if ((string)manifest.Attribute("package") != packageName)
                throw new InvalidOperationException("Package not installed: " + packageName);
            return new PackageInfo { PackageName = packageName, VersionName = (string)manifest.Attribute(android + "versionName") };
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public string PackageName => PM.PackageManager.InstalledPackage;
        public PM.PackageManager PackageManager { get; } = new PM.PackageManager();
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        internal string Name;
        public override string ToString() => Name;
    }

    public class AnimationDrawable : Drawable
    {
        internal int Frames;
        public bool IsRunning { get; private set; }
        /// <summary>
        /// Only marks the drawable as running and never changes a frame, unlike Android, which
        /// steps through the animation-list.
        /// </summary>
        public void Start() => IsRunning = true;
        public override string ToString() => $"{Name}, animation-list of {Frames} frame(s){(IsRunning ? ", running" : "")}";
    }
}

namespace Android.Views
{
    public class View
    {
        public int Id { get; internal set; }
        internal string Kind, IdName;
        internal View[] Children = new View[0];

        internal View Find(int id) =>
            Id == id ? this : Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        internal virtual string Describe() => Kind + " " + IdName;

        /// <summary>Builds the views of layout file Resources/layout/NAME.xml, NAME being the
        /// app's Resource.Layout constant with that id.</summary>
        internal static View Inflate(Assembly app, int layoutId)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", "layout", ResourceName(app, "Layout", layoutId) + ".xml");
            return Build(app, XDocument.Load(file).Root);
        }

        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        static View Build(Assembly app, XElement element)
        {
            // Only ImageView gets its own class; every other tag becomes a plain View, unlike
            // Android's inflater, which creates the named widget.
            var view = element.Name.LocalName == "ImageView" ? new Widget.ImageView() : new View();
            view.Kind = element.Name.LocalName;
            var id = ((string)element.Attribute(android + "id"))?.Split('/').Last();
            if (id != null)
            {
                view.IdName = id;
                view.Id = ResourceId(app, "Id", id);
            }
            var src = (string)element.Attribute(android + "src");
            if (view is Widget.ImageView image && src != null)
                image.Drawable = LoadDrawable(src.Split('/').Last());
            view.Children = element.Elements().Select(e => Build(app, e)).ToArray();
            return view;
        }

        static Graphics.Drawables.Drawable LoadDrawable(string name)
        {
            var xml = Path.Combine(AppContext.BaseDirectory, "Resources", "drawable", name + ".xml");
            if (File.Exists(xml) && XDocument.Load(xml).Root is XElement root && root.Name.LocalName == "animation-list")
                return new Graphics.Drawables.AnimationDrawable { Name = name, Frames = root.Elements().Count() };
            return new Graphics.Drawables.Drawable { Name = name };
        }

        static FieldInfo[] ResourceFields(Assembly app, string kind) =>
            app.GetTypes().First(t => t.Name == kind && t.DeclaringType?.Name == "Resource").GetFields();

        static string ResourceName(Assembly app, string kind, int id) =>
            ResourceFields(app, kind).First(f => (int)f.GetValue(null) == id).Name;

        static int ResourceId(Assembly app, string kind, string name) =>
            (int)ResourceFields(app, kind).First(f => f.Name == name).GetValue(null);
    }
}

namespace Android.Widget
{
    public class ImageView : Views.View
    {
        public Graphics.Drawables.Drawable Drawable { get; internal set; }
        internal override string Describe() => base.Describe() + ": " + Drawable;
    }
}

namespace Android.Animation
{
    public class ValueAnimator
    {
        int from, to;
        long duration = 300;
        public int RepeatCount { get; set; }
        public object AnimatedValue { get; private set; }
        public event EventHandler<AnimatorUpdateEventArgs> Update;

        /// <summary>
        /// Keeps only the first and last values, so intermediate values are skipped, unlike
        /// Android, which passes through each given value.
        /// </summary>
        public static ValueAnimator OfInt(params int[] values) =>
            new ValueAnimator { from = values[0], to = values[values.Length - 1], AnimatedValue = values[0] };

        public ValueAnimator SetDuration(long milliseconds)
        {
            duration = milliseconds;
            return this;
        }

        /// <summary>Steps the value from start to end over the duration, once more for each
        /// repeat, a frame each 16 ms on the UI thread.</summary>
        public void Start()
        {
            var clock = Stopwatch.StartNew();
            var total = duration * (RepeatCount + 1);
            Phone.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                var elapsed = Math.Min(clock.ElapsedMilliseconds, total);
                // Steps linearly, where Android's default interpolator accelerates and then
                // decelerates.
                var fraction = elapsed == total ? 1 : (elapsed % duration) / (double)duration;
                AnimatedValue = from + (int)Math.Round((to - from) * fraction);
                Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
                return elapsed < total;
            });
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; }
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
    }

    public class Application : Content.Context
    {
        public static Content.Context Context { get; } = new Application();
    }

    public class Activity : Content.Context
    {
        internal Views.View ContentView;

        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }
        internal void Create(OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public virtual void OnBackPressed() => Finish();
        public virtual void OnWindowFocusChanged(bool hasFocus) { }

        public void SetContentView(int layoutResID) => ContentView = Views.View.Inflate(GetType().Assembly, layoutResID);
        public T FindViewById<T>(int id) where T : Views.View => ContentView?.Find(id) as T;
        public void RunOnUiThread(Action action) => Phone.Post(action);
        public void StartActivity(Type type) => Phone.StartActivity(this, type);
        public void Finish() => Phone.Finish(this);
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}
