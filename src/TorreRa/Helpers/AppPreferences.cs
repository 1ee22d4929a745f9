/*
 * Wraps the app's default Android shared preferences to store, read and remove string values by
 * key.
 */
using Android.Content;
using Android.Preferences;
namespace TorreRa.Helpers
{
    public class AppPreferences
    {
        ISharedPreferences mSharedPrefs;
        ISharedPreferencesEditor mPrefsEditor;
        Context mContext;
        public AppPreferences(Context context)
        {
            this.mContext = context;
            mSharedPrefs = PreferenceManager.GetDefaultSharedPreferences(mContext);
            // A single editor is created per instance and reused, and each write or remove is
            // committed synchronously.
            mPrefsEditor = mSharedPrefs.Edit();
        }

        public void saveKey(string keyname, string value)
        {
            mPrefsEditor.PutString(keyname, value);
            mPrefsEditor.Commit();
        }
        public string getKey(string keyname)
        {
            // A missing key reads as an empty string, not null.
            return mSharedPrefs.GetString(keyname, "");

        }
        public void deleteKey(string keyname)
        {
            mPrefsEditor.Remove(keyname);
            mPrefsEditor.Commit();
        }

    }
}
