// Stands in for the Android device: starts the app, runs its one UI loop, and shows the screen as text.
using System;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Runtime
{
    public static class Device
    {
        public const int ScreenWidth = 1920, ScreenHeight = 1200;
        public const float Density = 2f, Dpi = 224f;
        public static readonly List<string> Toasts = new List<string>(), Notifications = new List<string>(), Intents = new List<string>(), Errors = new List<string>();
        // The URL of every request the app has sent, kept across starts.
        public static readonly List<string> Urls = new List<string>();
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly List<Win> Windows = new List<Win>();
        internal static readonly object Gate = new object();
        internal static Loop Loop = new Loop();
        internal static int Http, PendingLaunches;
        internal static long LastHttp;
        static readonly int[] shown = new int[4];
        static int shownBadge;

        static Device() => DiagnosticListener.AllListeners.Subscribe(new HttpWatch());

        public static string Dir => System.IO.Directory.CreateDirectory(System.Environment.GetEnvironmentVariable("EDGE_DEVICE_DIR") ?? System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "device")).FullName;
        public static bool Offline { get; set; }
        public static int Badge { get; set; }
        public static Assembly App { get; private set; }
        public static Application Application { get; private set; }
        public static Activity TopActivity => Stack.LastOrDefault();

        // Starts the app afresh: the [Application] class, then the [Activity(MainLauncher = true)] one. Drain() runs it.
        public static void Start(Assembly app)
        {
            lock (Gate)
            {
                Loop = new Loop();
                Stack.Clear(); Windows.Clear(); PendingLaunches = 0;
                foreach (var l in new[] { Toasts, Notifications, Intents, Errors }) lock (l) l.Clear();
                Array.Clear(shown); Badge = shownBadge = 0; Offline = false;
                App = app;
                AppRes.Init(app);
                var at = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null && typeof(Application).IsAssignableFrom(t));
                Application = at == null ? new Application() : (Application)Activator.CreateInstance(at, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
                Post(Application.OnCreate);
                var main = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (main != null) Launch(new Intent(Application, main));
            }
        }

        // Starts an activity of the app by class name on top of the current one, as `am start` does.
        public static void StartActivity(string className)
        {
            var t = App.GetTypes().FirstOrDefault(x => typeof(Activity).IsAssignableFrom(x) && (x.Name.Equals(className, StringComparison.OrdinalIgnoreCase) || x.FullName.Equals(className, StringComparison.OrdinalIgnoreCase)))
                ?? throw new ArgumentException("no activity " + className);
            Launch(new Intent(Application, t));
        }

        // Runs the UI loop until nothing is queued and no async void operation or HTTP call is outstanding (delayed posts run
        // at once, in order). Returns false if still busy after the timeout.
        public static bool Drain(int timeoutMs = 60000)
        {
            long end = System.Environment.TickCount64 + timeoutMs;
            while (true)
            {
                var loop = Loop;
                bool busy = loop.Ops > 0 || Http > 0 || System.Environment.TickCount64 - LastHttp < 150;
                if (System.Environment.TickCount64 > end) return false;
                if (loop.Take(!busy, out var cb, out var st)) Run(() => cb(st));
                else if (!busy) return true;
                else loop.Wait(20);
            }
        }

        // Runs the UI loop until an HTTP call is outstanding (one whose URL holds `path`, if given), so that a test can act
        // while a screen is still loading. Returns false if the app settles or the timeout passes first.
        public static bool RunUntilHttp(string path = null, int timeoutMs = 60000)
        {
            long end = System.Environment.TickCount64 + timeoutMs;
            int start = Urls.Count;
            while (Http == 0 || path != null && !LastSent(start, path))
            {
                var loop = Loop;
                if (System.Environment.TickCount64 > end) return false;
                if (loop.Take(loop.Ops == 0, out var cb, out var st)) Run(() => cb(st));
                else if (loop.Ops == 0) return false;
                else loop.Wait(20);
            }
            return true;
        }

        static bool LastSent(int start, string path)
        {
            lock (Urls) return Urls.Count > start && Urls[^1].Contains(path);
        }

        // The top activity's view tree and the windows over it, then what was recorded since the last call.
        public static string Screen()
        {
            var sb = new StringBuilder();
            lock (Gate)
            {
                var a = TopActivity;
                var count = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                foreach (var (v, d, head) in Visible())
                {
                    if (head != null) { sb.AppendLine(head); continue; }
                    string name = AppRes.IdName(v.Id), state = v.DescribeState();
                    if (name != null) { count[name] = count.TryGetValue(name, out var n) ? n + 1 : 1; if (n > 0) name += "#" + (n + 1); }
                    sb.Append(' ', 2 * d).Append(name == null ? "" : name + " ").Append(v.GetType().Name).Append(v.Enabled ? "" : " (disabled)")
                      .Append(state == "" ? "" : " " + state).AppendLine();
                }
                Since(sb, Toasts, 0, "toast"); Since(sb, Notifications, 1, "notification"); Since(sb, Intents, 2, "intent"); Since(sb, Errors, 3, "error");
                if (Badge != shownBadge) sb.AppendLine("badge: " + (shownBadge = Badge));
            }
            return sb.ToString();
        }

        static void Since(StringBuilder sb, List<string> l, int k, string label)
        {
            lock (l) { for (; shown[k] < l.Count; shown[k]++) sb.AppendLine(label + ": " + l[shown[k]]); }
        }

        // Visible views in screen order with their print depth; window headers come as (null, 0, header).
        static List<(View, int, string)> Visible()
        {
            var r = new List<(View, int, string)>();
            var a = TopActivity;
            r.Add((null, 0, a == null ? "[no activity]" : "[" + a.GetType().Name + (string.IsNullOrEmpty(a.Title) ? "" : " \"" + a.Title + "\"") + "]"));
            if (a != null) Walk(a.Decor, 1, r);
            foreach (var w in Windows.Where(w => w.Activity == null || w.Activity == a).ToList())
            {
                r.Add((null, 0, "[" + w.Kind + (string.IsNullOrEmpty(w.Title) ? "" : " \"" + w.Title + "\"") + "]"));
                Walk(w.Root, 1, r);
            }
            return r;
        }

        static void Walk(View v, int d, List<(View, int, string)> r)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            bool print = v.Id != Android.Resource.Id.Content && AppRes.IdName(v.Id) != null || v.DescribeState() != "" || v is AdapterView || !(v is ViewGroup);
            if (print) r.Add((v, d, null));
            if (v is ViewGroup g) foreach (var c in g.Shown().ToList()) Walk(c, print ? d + 1 : d, r);
        }

        // The nth (1-based) visible view whose id name, else text, else type name is `id`.
        public static View FindView(string id, int nth = 1)
        {
            lock (Gate)
            {
                var all = Visible().Where(x => x.Item3 == null).Select(x => x.Item1).ToList();
                foreach (var f in new Func<View, bool>[] { v => string.Equals(AppRes.IdName(v.Id), id, StringComparison.OrdinalIgnoreCase),
                    v => v is TextView t && string.Equals(t.Text?.Trim(), id, StringComparison.OrdinalIgnoreCase),
                    v => v.GetType().Name.Equals(id, StringComparison.OrdinalIgnoreCase) })
                {
                    var hits = all.Where(f).ToList();
                    if (hits.Count >= nth) return hits[nth - 1];
                }
                return null;
            }
        }

        static View On(string id, int nth)
        {
            var v = FindView(id, nth) ?? throw new ArgumentException("no view " + id + (nth > 1 ? "#" + nth : ""));
            return v.Enabled ? v : throw new ArgumentException(id + " is disabled");
        }

        public static void Tap(string id, int nth = 1) { var v = On(id, nth); Run(v.Tap); }
        public static void LongTap(string id, int nth = 1) { var v = On(id, nth); Run(() => v.PerformLongClick()); }

        public static void Type(string id, string text, int nth = 1)
        {
            var v = On(id, nth);
            if (v is DatePicker p) { var d = DateTime.Parse(text, System.Globalization.CultureInfo.InvariantCulture); Run(() => p.DateTime = d); }
            else if (v is TextView t) Run(() => { t.Text = text; t.Error = null; }); // typed text hides the error, as Android's keyboard input does
            else throw new ArgumentException(id + " takes no text");
        }

        public static void Select(string id, string rowOrText, int nth = 1)
        {
            var av = On(id, nth) as AdapterView ?? throw new ArgumentException(id + " has no rows");
            int row = int.TryParse(rowOrText, out var n) ? n : Enumerable.Range(0, av.Count).FirstOrDefault(i => string.Equals(av.GetItemAtPosition(i)?.ToString(), rowOrText, StringComparison.OrdinalIgnoreCase), -1);
            if (row < 0 || row >= av.Count) throw new ArgumentException("no row " + rowOrText + " in " + id);
            Run(() => { if (av is Spinner) av.SetSelection(row); else av.TapItem(row); });
        }

        public static void Item(string id, int row, int nth = 1)
        {
            var v = On(id, nth);
            bool ok = true;
            Run(() => ok = v.TapItem(row));
            if (!ok) throw new ArgumentException("no item " + row + " in " + id);
        }

        // Long-clicks `from` (which starts the drag), then delivers Started to every drag listener, Drop to `to`, Ended to all.
        public static void Drag(string from, string to, int fromNth = 1, int toNth = 1)
        {
            var a = FindView(from, fromNth) ?? throw new ArgumentException("no view " + from);
            var b = FindView(to, toNth) ?? throw new ArgumentException("no view " + to);
            Run(() =>
            {
                View.Dragging = null;
                a.PerformLongClick();
                var (data, state) = View.Dragging ?? (ClipData.NewPlainText("", ""), a);
                var all = new List<View>();
                void Collect(View v) { if (v.DragListener != null) all.Add(v); if (v is ViewGroup g) foreach (var c in g.Children.ToList()) Collect(c); }
                Collect(a.RootView);
                foreach (var v in all) v.DragListener.OnDrag(v, new DragEvent(DragAction.Started, data, state));
                var t = b; while (t != null && t.DragListener == null) t = t.Parent as View;
                t?.DragListener.OnDrag(t, new DragEvent(DragAction.Drop, data, state));
                foreach (var v in all) v.DragListener.OnDrag(v, new DragEvent(DragAction.Ended, data, state));
                View.Dragging = null;
            });
        }

        // Back: closes the top window if it can be cancelled, else calls the top activity's OnBackPressed.
        public static void Back() => Run(() =>
        {
            var w = Windows.LastOrDefault(x => x.Activity == null || x.Activity == TopActivity);
            if (w != null) { if (w.Cancelable) w.Close(); }
            else TopActivity?.OnBackPressed();
        });

        // Runs code on the UI loop's thread context; an exception is recorded as the app's crash.
        internal static void Run(Action a)
        {
            lock (Gate)
            {
                var old = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(Loop);
                // An exception from app code is only added to Errors, and the loop goes on. On
                // Android, an uncaught exception on the UI thread ends the app's process.
                try { a(); }
                catch (Exception e) { while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException; Record(Errors, e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim()); }
                finally { SynchronizationContext.SetSynchronizationContext(old); }
            }
        }

        internal static void Post(Action a, long delayMs = 0) => Loop.Add(_ => a(), null, delayMs);

        internal static void Record(List<string> l, string s) { lock (l) l.Add(s); }

        internal static void Launch(Intent i)
        {
            // An intent with no component is only recorded here. Android would resolve it to an
            // activity of some installed app, or throw ActivityNotFoundException when none
            // matches.
            if (i.Component == null) { Record(Intents, i.ToString()); return; }
            Interlocked.Increment(ref PendingLaunches);
            Post(() =>
            {
                Interlocked.Decrement(ref PendingLaunches);
                var top = TopActivity;
                var a = (Activity)Activator.CreateInstance(i.Component);
                a.Intent = i;
                top?.DoPause();
                Stack.Add(a);
                Run(a.DoCreate);
                Run(a.DoResume);
                if (top != null && Stack.Contains(top))
                {
                    top.DoStop();
                    if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) Stack.Remove(top);
                }
            });
        }

        internal static void Finish(Activity a)
        {
            if (!Stack.Remove(a)) return;
            Post(() =>
            {
                a.DoStop();
                a.Destroy();
                Windows.RemoveAll(w => w.Activity == a);
                if (PendingLaunches == 0) TopActivity?.DoResume();
            });
        }

        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener l)
            {
                if (l.Name == "HttpHandlerDiagnosticListener") l.Subscribe(this, n => n == "System.Net.Http.Request" || n == "System.Net.Http.Response");
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.Request")
                {
                    Record(Urls, (e.Value?.GetType().GetProperty("Request")?.GetValue(e.Value) as System.Net.Http.HttpRequestMessage)?.RequestUri?.ToString());
                    Interlocked.Increment(ref Http);
                }
                else { LastHttp = System.Environment.TickCount64; Interlocked.Decrement(ref Http); }
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }

    // A window over the activity: a dialog, popup window or popup menu.
    internal sealed class Win
    {
        public string Kind, Title;
        public View Root;
        public Activity Activity;
        public bool Cancelable = true;
        public Action Close;
    }

    // The UI thread's message queue; delayed messages keep a virtual clock.
    internal sealed class Loop : SynchronizationContext
    {
        readonly List<(long due, long seq, SendOrPostCallback cb, object st)> q = new List<(long, long, SendOrPostCallback, object)>();
        long seq, now;
        internal int Ops;

        public override void Post(SendOrPostCallback d, object state) => Add(d, state, 0);
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override void OperationStarted() => Interlocked.Increment(ref Ops);
        public override void OperationCompleted() { Interlocked.Decrement(ref Ops); Wake(); }
        public override SynchronizationContext CreateCopy() => this;

        internal void Add(SendOrPostCallback d, object state, long delay)
        {
            lock (q) { q.Add((now + delay, seq++, d, state)); Monitor.PulseAll(q); }
        }

        internal bool Take(bool advance, out SendOrPostCallback cb, out object st)
        {
            lock (q)
            {
                cb = null; st = null;
                if (q.Count == 0) return false;
                var m = q.OrderBy(x => x.due).ThenBy(x => x.seq).First();
                // When advance is true, a delayed message jumps the virtual clock to its due time.
                // Android's Handler waits the real delay instead.
                if (m.due > now && !advance) return false;
                now = Math.Max(now, m.due);
                q.Remove(m);
                cb = m.cb; st = m.st;
                return true;
            }
        }

        internal void Wait(int ms) { lock (q) Monitor.Wait(q, ms); }
        void Wake() { lock (q) Monitor.PulseAll(q); }
    }
}
