/*
 * Runs a periodic background loop on one shared instance. Start launches a task that calls
 * AlertsProcess and then waits on AlertsAutoEvent for up to cycleTimeout before the next pass,
 * until the token is cancelled. A pass does work only when Enabled is true and a network is
 * connected. Setting IsApplicationRunning to true, or calling Stop, signals the event so the loop
 * wakes at once instead of sitting out the rest of the wait. Stop relies on a prior Start, which
 * creates the token it cancels.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Net;
using TorreRa.Interfaces;


namespace TorreRa.Storage
{
    public class AlertsService
    {
        IStorageAPI ApiStorage;
        public AutoResetEvent AlertsAutoEvent;
        static readonly AlertsService _instance = new AlertsService();
        Task task;
        CancellationTokenSource token;

        /// <summary>
        /// The first wait is 15000 ms. Each pass that does work replaces it, so a pass skipped for
        /// being disabled or offline keeps the previous wait.
        /// </summary>
        int cycleTimeout = FifteenSeconds;

        private const int OneMinute = 60000;
        private const int OneHour = 3600000;
        private const int FifteenSeconds = 15000;

        /// <summary>
        /// The constructor is private, so _instance is the only instance. The event starts
        /// unsignalled, so the first WaitOne lasts the full timeout unless something calls Set.
        /// </summary>
        private AlertsService()
        {
            AlertsAutoEvent = new AutoResetEvent(false);
            ApiStorage = new StorageAPI();
            Enabled = true;
            IsBackgroundTask = false;
            IsApplicationRunning = true;
        }

        public static AlertsService Instance
        {
            get
            {
                return _instance;
            }
        }

        public bool IsRunning
        {
            get
            {
                if (task == null)
                    return false;

                return task.Status == TaskStatus.Running;
            }
        }
        public bool IsBackgroundTask { get; set; }
        public bool Enabled { get; set; }

        bool isApplicationRunning;

        /// <summary>
        /// Only setting true wakes the loop. Setting false takes effect when the next pass picks
        /// the one-hour wait.
        /// </summary>
        public bool IsApplicationRunning
        {
            get { return isApplicationRunning; }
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
        /// Cancel comes before Set. If Set ran first, the woken loop could see no cancellation, run
        /// another pass and then wait out a full cycle.
        /// </summary>
        public void Stop(bool enabled = false)
        {
            Enabled = enabled;
            token.Cancel();
            AlertsAutoEvent.Set();
        }

        /// <summary>
        /// Each call creates a new token and task and overwrites the fields. Any exception while
        /// scheduling is discarded.
        /// </summary>
        public void Start()
        {
            try
            {
                token = new CancellationTokenSource();
                var ct = token.Token;

                task = Task.Factory.StartNew(() =>
                {
                    while (!ct.IsCancellationRequested)
                    {
                        AlertsProcess();
                        // This skips the wait when cancellation arrived during the pass. A Set
                        // made while the loop was not waiting stays latched, so the next WaitOne
                        // returns at once.
                        if (!ct.IsCancellationRequested)
                            AlertsAutoEvent.WaitOne(cycleTimeout);
                    }

                }, ct);
            }
            catch (Exception)
            {
            }
        }

        public void AlertsProcess()
        {
            if (Enabled && IsNetworkAvailable)
            {

                // For example, with the application running, the next wait is 60000 ms; without
                // it, 3600000 ms.
                cycleTimeout = IsApplicationRunning ? OneMinute : OneHour;

                // A WebException is discarded here so that one failed network pass does not end
                // the loop.
                try
                {
                    ProcessGettingAlerts();
                }
                catch (System.Net.WebException)
                {
                }
            }
        }

        public static bool IsNetworkAvailable
        {
            get
            {
                try
                {
                    // This is true if any network that ConnectivityManager reports is connected.
                    // Any exception counts as no network.
                    return ConnectivityManager.FromContext(Application.Context).GetAllNetworkInfo().Any(i => i.IsConnected);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public async void ProcessGettingAlerts()
        {

        }
    }
}
