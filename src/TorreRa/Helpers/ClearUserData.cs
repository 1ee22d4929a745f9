/*
 * Removes the two stored user-data preference keys, optionally terminating the process afterwards.
 */
using Android.App;

namespace TorreRa.Helpers
{
    public class ClearUserData
    {
        public void ClearUserDataAndExitApp()
        {
            AppPreferences pref = new AppPreferences(Application.Context);
            pref.deleteKey("XDATA");
            pref.deleteKey("YDATA");

            // Commit in deleteKey is synchronous, so both removals are saved before the process
            // exits with code 0.
            System.Environment.Exit(0);
        }
        public void ClearUserDataOnly()
        {
            AppPreferences pref = new AppPreferences(Application.Context);
            pref.deleteKey("XDATA");
            pref.deleteKey("YDATA");

        }

    }
}
