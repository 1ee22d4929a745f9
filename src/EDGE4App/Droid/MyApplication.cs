/*
 * Shared application-wide state for activities (widget counters, load flags, the current alert and
 * a lazily built widget view model), plus a background loop that polls for the count of
 * non-acknowledged alerts. OnCreate creates the wake-up event, then marks the app running and
 * starts the loop unless notifications were turned off in preferences. Each pass fetches the
 * summary, posts a notification and sets the launcher badge, then waits up to fifteen minutes or
 * until the event is signalled. StopAlertsNotification cancels the token and signals the event, so
 * the waiting loop wakes and exits.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using EDGE4App.Droid.Helpers;
using TorreRa.Helpers;
using TorreRa.Models;
using TorreRa.ViewModels;

namespace EDGE4App.Droid
{
    [Application(Icon = "@drawable/EptLaunchIcon", Debuggable = false)]
    public class MyApplication : Android.App.Application
    {
        public AutoResetEvent AlertsAutoEvent;

        public int WidgetNo { get; set; }

        public int WidgetCount { get; set; }

        public bool IsPortfolioLoad { get; set; }

        public bool IsSiteLoaded { get; set; }

        private WidgetViewModel widgetViewModel;

        public List<string> WidgetList { get; set; }

        public EcoAlertsDataModel Alert { get; set; }

        public string AppStart { get; set; }

        public string logout { get; set; }

        /// <summary>
        /// The getter creates the view model on first use; the setter ignores the assigned value,
        /// so the first instance stays in use.
        /// </summary>
        public WidgetViewModel WidgetViewModel
        {
            get
            {
                if (widgetViewModel == null)
                {
                    widgetViewModel = new WidgetViewModel();
                }
                return widgetViewModel;
            }
            set
            {
            }
        }

        public MyApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {

        }

        CancellationTokenSource token;
        bool isApplicationRunning = false;
        public bool IsApplicationRunning
        {
            get
            {
                return isApplicationRunning;
            }
            // Setting true signals the event, which wakes a waiting loop for an immediate poll.
            // AlertsAutoEvent must already exist, which is why OnCreate creates it before setting
            // this property.
            set
            {
                isApplicationRunning = value;
                if (isApplicationRunning)
                {
                    AlertsAutoEvent.Set();
                }
            }
        }

        /// <summary>
        /// Milliseconds: 900000 ms is 15 minutes, the longest wait between polls.
        /// </summary>
        int cycleTimeout = 900000; //15 minutes

        public int loginId { get; set; }

        public override void OnCreate()
        {
            base.OnCreate();
            WidgetCount = 0;
            WidgetNo = 0;
            // Notification Alerts 
            AlertsAutoEvent = new AutoResetEvent(false);

            IsApplicationRunning = true;

            AppPreferences ap = new AppPreferences(Application.Context);
            string isNotification = ap.getKey("Notification");
            // A stored value is parsed as a boolean, so "False" keeps the loop stopped. A missing
            // or empty key counts as enabled.
            if (!String.IsNullOrEmpty(isNotification) ? Boolean.Parse(isNotification) : String.IsNullOrEmpty(isNotification))
            {
                StartAlertsNotification();
            }
        }

        /// <summary>
        /// StartAlertsNotification must have run first so that token is set. Cancelling before Set
        /// means the woken loop sees the cancellation and leaves instead of polling again. The
        /// badge is reset to zero.
        /// </summary>
        public void StopAlertsNotification(bool enabled = false)
        {
            token.Cancel();
            AlertsAutoEvent.Set();
            Xamarin.ShortcutBadger.ShortcutBadger.SetBadge(this,0);
        }

        public void StartAlertsNotification()
        {
            try
            {
                // Each start replaces the field's source, so a later stop cancels only the newest
                // loop.
                token = new CancellationTokenSource();
                var ct = token.Token;

                // The token passed here only stops a task that has not begun. A running loop exits
                // through its own IsCancellationRequested checks.
                Task.Factory.StartNew(() =>
                {
                    while (!ct.IsCancellationRequested)
                    {
                        ProcessGettingAlerts();
                        if (!ct.IsCancellationRequested)
                            AlertsAutoEvent.WaitOne(cycleTimeout);
                    }
                }, ct);

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// async void: the loop calls this without awaiting it, so the fetch runs on after the call
        /// returns; a failed fetch is caught here, as its exceptions do not reach the caller.
        /// </summary>
        public async void ProcessGettingAlerts()
        {
            // Without a network or a logged-in user (loginId 0), no fetch is made and no
            // notification is posted.
            if (Utils.IsNetworkAvailable && loginId != 0)
            {
                // Get Notification

                RennerenSummaryModel widgetData;
                try
                {
                    widgetData = await WidgetViewModel.GetRennerenSummary(0, "", loginId);
                }
                catch (Exception)
                {
                    // A failed fetch skips this cycle; the loop polls again after the next wait.
                    return;
                }
                string message = string.Format("You have received {0} non-acknowledged alerts.", widgetData.TotalNonAcknowledgeAlerts);

                var resultIntent = new Intent(this, typeof(MainActivity));
                // ClearTop brings an existing MainActivity to the front instead of stacking
                // another. The OneShot pending intent can be used only once.
                resultIntent.AddFlags(ActivityFlags.ClearTop);
                PendingIntent resultPendingIntent = PendingIntent.GetActivity(this, 0, resultIntent, PendingIntentFlags.OneShot);


                Notification.Builder builder = new Notification.Builder(this)
                                            .SetSmallIcon(Resource.Drawable.EptLaunchIcon)
                                            .SetContentTitle("Eco Alerts")
                                            .SetContentText(message)
                                            .SetAutoCancel(true)
                                            .SetContentIntent(resultPendingIntent);

                NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
                // Notification id 0 means each poll replaces the previous alert notification
                // rather than adding another.
                notificationManager.Notify(0, builder.Build());

                Xamarin.ShortcutBadger.ShortcutBadger.SetBadge(this, widgetData.TotalNonAcknowledgeAlerts);

            }
        }

    }
}
