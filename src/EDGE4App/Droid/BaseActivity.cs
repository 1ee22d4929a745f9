using Android.Support.V4.App;

namespace EDGE4App.Droid
{
    /// <summary>
    /// Base of the app's fragment-hosting screens; tells when the app went to the background.
    /// </summary>
    public class BaseActivity : FragmentActivity
    {
        public static bool s_mainactivityvisible;
        public static int s_activitycounter;
        protected bool m_isAppWentToBg;

        protected override void OnStop()
        {
            base.OnStop();
            // No screen of the app is visible any more, so the app went to the background.
            if (!s_mainactivityvisible && s_activitycounter == 0)
            {
                m_isAppWentToBg = true;
            }
        }
    }
}
