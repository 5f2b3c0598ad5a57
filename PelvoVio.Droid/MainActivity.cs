/*
 * Starts the app on Android: Xamarin.Forms is initialized first, then App.DataManager gets a
 * DataManager backed by SoapService before App is created, so it is in place when App starts.
 */
using Android.App;
using Android.OS;

namespace PelvoVio.Droid
{
    [Activity(Label = "PelvoVio", Icon = "@drawable/hrms_transparent", Theme = "@style/MainTheme")]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            App.DataManager = new DataManager(new SoapService());
            LoadApplication(new App());
        }
    }
}
