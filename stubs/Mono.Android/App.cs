// Stands in for Android.App: activities, the application object, dialogs and notifications, on the device runtime.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Activity : ContextThemeWrapper
    {
        internal readonly LinearLayout Decor;
        readonly LinearLayout bar;
        readonly FrameLayout content;
        readonly Bar actionBar;
        bool started, resumed;
        internal View Focus;

        public Activity()
        {
            Decor = new LinearLayout(this) { Orientation = Orientation.Vertical };
            bar = new LinearLayout(this) { Visibility = ViewStates.Gone };
            content = new FrameLayout(this) { Id = Android.Resource.Id.Content };
            Decor.AddView(bar);
            Decor.AddView(content);
            actionBar = new Bar(this);
            Title = AppRes.Text(GetType().GetCustomAttribute<ActivityAttribute>()?.Label);
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        internal void DoCreate()
        {
            OnCreate(null);
            var menu = new Menu();
            if (OnCreateOptionsMenu(menu) && OnPrepareOptionsMenu(menu))
                foreach (var i in menu.Items) AddBarItem(i);
        }

        internal void DoResume()
        {
            if (!started) { started = true; OnStart(); }
            if (!resumed) { resumed = true; OnResume(); Fragments(true); }
        }

        internal void DoPause() { if (resumed) { resumed = false; Fragments(false); OnPause(); } }
        // The activity's fragments are resumed and paused with it, as FragmentActivity dispatches them.
        internal virtual void Fragments(bool resume) { }
        internal virtual void Destroy() { }
        internal void DoStop() { DoPause(); if (started) { started = false; OnStop(); } }

        void AddBarItem(MenuItem i)
        {
            var v = i.View = new TextView(this) { Id = i.ItemId, Text = i.Title, Visibility = i.Visible ? ViewStates.Visible : ViewStates.Gone };
            v.Click += (s, e) => OnOptionsItemSelected(i);
            bar.AddView(v);
            bar.Visibility = ViewStates.Visible;
        }

        public virtual View CurrentFocus => Focus;
        public virtual void SetContentView(int layoutResID)
        {
            content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, content, true);
        }

        public T FindViewById<T>(int id) where T : View => (T)Decor.FindViewById(id);
        public virtual void Finish() => Device.Finish(this);

        public void RunOnUiThread(Action action)
        {
            if (SynchronizationContextIsUi) action(); else Device.Post(action);
        }

        static bool SynchronizationContextIsUi => System.Threading.SynchronizationContext.Current == Device.Loop && System.Threading.Monitor.IsEntered(Device.Gate);

        /// <summary>
        /// Always returns true and applies nothing. On Android the feature changes the window, and
        /// asking for one after content is added throws.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;
        public virtual Intent Intent { get; set; }
        public virtual LayoutInflater LayoutInflater => new Inflater(this);
        public virtual MenuInflater MenuInflater => new MenuInflater();
        public virtual IWindowManager WindowManager => new WinManager();
        public virtual Window Window => new AppWindow(Decor);
        public Application Application => Device.Application;
        public virtual ActionBar ActionBar => actionBar;
        public string Title { get; set; }
        /// <summary>
        /// Empty: no prompt is shown and no result callback follows. Android asks the user and then
        /// calls OnRequestPermissionsResult.
        /// </summary>
        public virtual void RequestPermissions(string[] permissions, int requestCode) { }

        sealed class Bar : ActionBar
        {
            readonly Activity a;
            bool home;

            public Bar(Activity a) { this.a = a; }

            public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
            {
                // Passing false never removes the up item once it is added. On Android it hides
                // the up affordance again.
                if (showHomeAsUp && !home) { home = true; a.AddBarItem(new MenuItem { ItemId = Android.Resource.Id.Home, Title = "<" }); }
            }

            /// <summary>
            /// Ignored, whereas Android shows or hides the home icon.
            /// </summary>
            public override void SetDisplayShowHomeEnabled(bool showHome) { }
        }

        sealed class WinManager : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay => new Display();
        }
    }

    internal sealed class AppWindow : Window
    {
        readonly View decor;

        public AppWindow(View decor) { this.decor = decor; }

        public override View DecorView => decor;
    }

    public abstract class ActionBar : Java.Lang.Object
    {
        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
        public virtual void SetHomeButtonEnabled(bool enabled) { }
        public abstract void SetDisplayShowHomeEnabled(bool showHome);
    }

    public class Application : ContextWrapper
    {
        public Application() { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }

        public static Context Context => Device.Application;
        public virtual void OnCreate() { }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal readonly Context Context;
        internal readonly LinearLayout Root;
        internal View Content;
        internal Win Win;
        string title;

        public Dialog(Context context)
        {
            Context = context;
            Root = new LinearLayout(context) { Orientation = Orientation.Vertical };
            Win = new Win { Root = Root, Kind = GetType().Name, Close = Dismiss };
        }

        // Puts the title, message, content and buttons into the window's view tree.
        internal virtual void Build()
        {
            Root.RemoveAllViews();
            if (Content != null) Root.AddView(Content);
        }

        public virtual void Show()
        {
            Build();
            Win.Title = title;
            Win.Activity = Context as Activity ?? (Context as ContextThemeWrapper)?.Base as Activity;
            if (!IsShowing) Device.Windows.Add(Win);
            IsShowing = true;
        }

        public virtual void Dismiss()
        {
            bool was = IsShowing;
            Hide();
            if (was) DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Hide()
        {
            Device.Windows.Remove(Win);
            IsShowing = false;
        }

        public virtual void SetTitle(string title) => this.title = Win.Title = title;
        public virtual void SetCancelable(bool flag) => Win.Cancelable = flag;
        /// <summary>
        /// Ignored, whereas Android stores whether a touch outside the window cancels the dialog.
        /// </summary>
        public virtual void SetCanceledOnTouchOutside(bool cancel) { }
        public bool IsShowing { get; private set; }
        public virtual Window Window => new AppWindow(Root);
        public event EventHandler DismissEvent;
    }

    public class AlertDialog : Dialog
    {
        public const int ThemeTraditional = 1;
        public const int ThemeHoloLight = 3;
        internal string Message;
        internal readonly SortedDictionary<int, (string text, EventHandler<DialogClickEventArgs> h)> Buttons = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        protected AlertDialog(Context context) : base(context) { }

        public virtual void SetMessage(string message) => Message = message;
        public virtual void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => Buttons[whichButton] = (text, handler);

        internal override void Build()
        {
            base.Build();
            if (Message != null) Root.AddView(new TextView(Context) { Id = Android.Resource.Id.Message, Text = Message }, 0);
            foreach (var b in Buttons.Reverse())
            {
                var v = new Button(Context) { Id = Android.Resource.Id.Button1 - b.Key - 1, Text = b.Value.text };
                v.Click += (s, e) => { b.Value.h?.Invoke(this, new DialogClickEventArgs(b.Key)); Dismiss(); };
                Root.AddView(v);
            }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title, message;
            View view;
            readonly List<(int, string, EventHandler<DialogClickEventArgs>)> buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();

            public Builder(Context context) { this.context = context; }
            /// <summary>
            /// The theme is dropped here and in ProgressDialog's two-argument constructor. On
            /// Android it styles the dialog.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context) { }

            public virtual Builder SetTitle(string title) { this.title = title; return this; }
            public virtual Builder SetMessage(string message) { this.message = message; return this; }
            public virtual Builder SetView(View view) { this.view = view; return this; }
            public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons.Add((-1, text, handler)); return this; }
            public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons.Add((-2, text, handler)); return this; }

            public virtual AlertDialog Create()
            {
                var d = new AlertDialog(context) { Message = message, Content = view };
                if (title != null) d.SetTitle(title);
                foreach (var (w, t, h) in buttons) d.SetButton(w, t, h);
                return d;
            }

            public virtual AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public ProgressDialog(Context context, int theme) : base(context) { }

        public bool Indeterminate { get; set; }
        /// <summary>
        /// Ignored, whereas Android switches between a spinner and a horizontal bar.
        /// </summary>
        public virtual void SetProgressStyle(ProgressDialogStyle style) { }
    }

    public enum ProgressDialogStyle { Spinner = 0 }

    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            var p = new DatePicker(context) { DateTime = new DateTime(year, monthOfYear + 1, dayOfMonth) };
            Content = p;
            SetButton(-1, "OK", (s, e) => listener?.OnDateSet(p, p.DateTime.Year, p.DateTime.Month - 1, p.DateTime.Day));
            SetButton(-2, "Cancel", null);
        }

        public interface IOnDateSetListener : IJavaObject
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateTime Date { get; }
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text;

        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();

            public Builder(Context context) { }

            public virtual Builder SetContentTitle(string title) { n.Title = title; return this; }
            public virtual Builder SetContentText(string text) { n.Text = text; return this; }
            /// <summary>
            /// SetDefaults, SetSmallIcon, SetAutoCancel and SetContentIntent only return the
            /// builder and keep nothing. So no sound, icon, auto-cancel or tap action reaches the
            /// notification, all of which Android applies.
            /// </summary>
            public virtual Builder SetDefaults(NotificationDefaults defaults) => this;
            public virtual Builder SetSmallIcon(int icon) => this;
            public virtual Builder SetAutoCancel(bool autoCancel) => this;
            public virtual Builder SetContentIntent(PendingIntent intent) => this;
            public virtual Notification Build() => n;
        }
    }

    [Flags]
    public enum NotificationDefaults { Sound = 1 }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// Only records a line with the id, title and text in the device's notification list.
        /// Android posts the notification to the status bar.
        /// </summary>
        public virtual void Notify(int id, Notification notification) => Device.Record(Device.Notifications, "#" + id + " " + notification.Title + ": " + notification.Text);
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        /// <summary>
        /// Returns an empty object that ignores the context, request code, intent and flags.
        /// Android's PendingIntent wraps the intent so it can be launched later.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 1073741824 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
        public string Icon { get; set; }
    }
}
