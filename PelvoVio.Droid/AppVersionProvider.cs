/*
 * Gives shared code the app's Android versionName through the DependencyService registration
 * below, asking the package manager on every get rather than caching the value.
 */
using PelvoVio.Data;

[assembly: Xamarin.Forms.Dependency(typeof(PelvoVio.Droid.AppVersionProvider))]
namespace PelvoVio.Droid
{
    /// <summary>
    /// The versionName of the app's manifest.
    /// </summary>
    public class AppVersionProvider : IAppVersionProvider
    {
        public string AppVersion
        {
            get
            {
                var context = Android.App.Application.Context;
                return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            }
        }
    }
}
