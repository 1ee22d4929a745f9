// Stand-in for Xamarin.ShortcutBadger: there is no launcher icon to badge, so the count is recorded on the device.
using Android.Content;
using Android.Runtime;

namespace Xamarin.ShortcutBadger
{
    public static class ShortcutBadger
    {
        /// <summary>The badge count last set (0 = no badge); kept as the device's Badge, which the screen print shows.</summary>
        public static int Count => Device.Badge;

        public static bool SetBadge(Context context, int badgeCount)
        {
            Device.Badge = badgeCount;
            return true;
        }
    }
}
