/*
 * Launcher entry point that starts MainActivity at once; NoHistory drops it from the back stack,
 * so Back never returns here.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace EDGE4App.Droid
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.SensorLandscape)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            StartActivity(typeof (MainActivity));
        }
    }
}
