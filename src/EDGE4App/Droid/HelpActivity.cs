/*
 * Shows a landscape help screen by loading a packaged HTML page from the app's assets into a
 * WebView.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace EDGE4App.Droid
{
    [Activity(Label = "@string/HelpScreenHeader", ScreenOrientation = ScreenOrientation.SensorLandscape)]
    public class HelpActivity : Android.App.Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.HelpActivity);
            // The android_asset path reads Help.htm from the packaged assets folder.
            FindViewById<Android.Webkit.WebView>(Resource.Id.helpContent).LoadUrl("file:///android_asset/Help.htm");
        }
    }
}
