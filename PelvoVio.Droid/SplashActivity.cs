using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.App;
using Android.Animation;

namespace PelvoVio.Droid
{
    /// <summary>
    /// This is the launcher entry. With NoHistory, the splash leaves the back stack once
    /// MainActivity starts, so Back cannot return to it.
    /// </summary>
    [Activity(Theme = "@style/MyTheme.Splash", Icon = "@drawable/hrms_transparent", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        static readonly string TAG = "X:" + typeof(SplashActivity).Name;
        private ValueAnimator animator;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Log.Debug(TAG, "SplashActivity.OnCreate");
            SetContentView(Resource.Layout.splashscreen);
            // The delay runs on a pool thread so OnCreate returns and the splash layout can draw
            // during the wait. It is queued on the first create only: an activity recreated after
            // a configuration change gets a saved state, and the first launch is still pending.
            if (savedInstanceState == null)
                System.Threading.ThreadPool.QueueUserWorkItem(o => LoadActivity());

            // Animates an int from 18 to 44. The update handler reads the value but does nothing
            // else with it.
            animator = ValueAnimator.OfInt(18, 44);
            animator.Update += (sender, e) => {
                int value = (int)e.Animation.AnimatedValue;
            };
        }
        /// <summary>
        /// Back is swallowed so the user cannot leave the splash before MainActivity opens.
        /// </summary>
        public override void OnBackPressed() { }

        // Launches the startup task
        private void LoadActivity()
        {
            // A fixed 5-second pause; the splash always shows for at least this long.
            System.Threading.Thread.Sleep(5000); // Simulate a long loading process on app startup.
            // StartActivity must run on the UI thread, which is why it is marshalled off the pool
            // thread.
            RunOnUiThread(() => StartActivity(typeof(MainActivity)));
        }

        /// <summary>
        /// Drawable animations have to start once the window has focus; calling Start in OnCreate
        /// would be too early.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus) 
        {
            base.OnWindowFocusChanged(hasFocus);
            if (!hasFocus)
                return;
            var imageView = FindViewById<ImageView>(Resource.Id.imageView);
            AnimationDrawable splashAnimation = (AnimationDrawable)imageView.Drawable;
            splashAnimation.Start();
            // With RepeatCount 1 the 10-second animation plays twice, about 20 seconds in total,
            // which is longer than the 5-second delay.
            animator.RepeatCount = 1;
            animator.SetDuration(10000);
            animator.Start(); // starts animation                      
        }
    }
}
