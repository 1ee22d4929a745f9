// Stands in for the Android support libraries (v4 fragments, ViewPager, compat helpers; v7 RecyclerView).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        internal int ContainerId;
        internal string Tag;
        internal Android.Views.View View;
        internal bool Detached, Created, Resumed;

        public Fragment() { }

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnResume() { }
        public virtual void OnPause() { }

        public FragmentActivity Activity { get; internal set; }
        public FragmentManager FragmentManager => Activity?.SupportFragmentManager;
        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;
        public bool RetainInstance { get; set; }
        public string GetText(int resId) => AppRes.GetString(resId);
        public virtual void StartActivity(Intent intent) => Activity.StartActivity(intent);
    }

    // Shown as a dialog window: OnCreateDialog, then OnCreateView's view as its content.
    public class DialogFragment : Fragment
    {
        public DialogFragment() { }

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity);
        public Android.App.Dialog Dialog { get; internal set; }
        public virtual void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(0, this, tag).Commit();
        public virtual int Show(FragmentTransaction transaction, string tag) => transaction.Add(0, this, tag).Commit();
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager manager;

        public FragmentActivity() { }

        public virtual FragmentManager SupportFragmentManager => manager ??= new Manager(this);
        internal override void Fragments(bool resume) => (manager as Manager)?.Dispatch(resume);
        internal override void Destroy() => (manager as Manager)?.DetachAll();
    }

    public abstract class FragmentManager : Java.Lang.Object
    {
        public abstract FragmentTransaction BeginTransaction();
        public abstract Fragment FindFragmentById(int id);
        public abstract Fragment FindFragmentByTag(string tag);
    }

    // One manager per activity; committed transactions run on the loop, in order.
    internal sealed class Manager : FragmentManager
    {
        readonly FragmentActivity activity;
        readonly List<Fragment> added = new List<Fragment>();

        public Manager(FragmentActivity activity) { this.activity = activity; }

        public override FragmentTransaction BeginTransaction() => new Transaction(this);
        public override Fragment FindFragmentById(int id) => added.LastOrDefault(f => f.ContainerId == id && id != 0);
        public override Fragment FindFragmentByTag(string tag) => added.LastOrDefault(f => f.Tag == tag && tag != null);

        // As the support library does, Add/Replace register the fragment and the transaction brings it up at its end,
        // while Detach/Attach act at once.
        internal void Add(Fragment f, int id, string tag)
        {
            if (added.Contains(f)) return;
            f.Activity = activity; f.ContainerId = id; f.Tag = tag; f.Detached = f.Created = false;
            added.Add(f);
        }

        internal void Bring(Fragment f, ViewGroup container = null)
        {
            if (!added.Contains(f) || f.Detached || f.Created) return;
            f.Created = true;
            f.OnCreate(null);
            if (f is DialogFragment d)
            {
                d.Dialog = d.OnCreateDialog(null);
                d.Dialog.Content = d.OnCreateView(activity.LayoutInflater, null, null) ?? d.Dialog.Content; // no view keeps the dialog's own
                // Dismissing only drops the fragment from the list, with no OnPause, where the
                // support library's DialogFragment removes itself through a fragment transaction
                // on dismissal.
                d.Dialog.DismissEvent += (s, e) => added.Remove(d);
                d.Dialog.Show();
            }
            else CreateView(f, container);
            f.Resumed = true;
            f.OnResume();
        }

        internal void Dispatch(bool resume)
        {
            foreach (var f in added.Where(f => f.Created && !f.Detached && f.Resumed != resume).ToList())
            {
                f.Resumed = resume;
                if (resume) f.OnResume(); else f.OnPause();
            }
        }

        void CreateView(Fragment f, ViewGroup container)
        {
            container ??= (activity.Decor.FindViewById(f.ContainerId) ?? Device.Windows.Select(w => w.Root.FindViewById(f.ContainerId)).FirstOrDefault(v => v != null)) as ViewGroup;
            if (container == null) Device.Record(Device.Errors, "no view found for id " + (AppRes.IdName(f.ContainerId) ?? f.ContainerId.ToString()) + " for fragment " + f.GetType().Name);
            f.View = f.OnCreateView(activity.LayoutInflater, container, null);
            if (f.View != null) container?.AddView(f.View);
        }

        internal void Remove(Fragment f)
        {
            if (!added.Remove(f)) return;
            if (f.Created && !f.Detached)
            {
                // Only OnPause runs on removal here, while the support library also takes the
                // fragment through stopping, view destruction, destroy and detach.
                f.OnPause();
                (f.View?.Parent as ViewGroup)?.RemoveView(f.View);
            }
            f.Activity = null; // a removed fragment is detached from its activity
        }

        internal void Replace(Fragment f, int id, string tag)
        {
            foreach (var o in added.Where(o => o.ContainerId == id && o != f).ToList()) Remove(o);
            Add(f, id, tag);
        }

        internal void Detach(Fragment f)
        {
            if (!added.Contains(f) || f.Detached) return;
            f.Detached = true;
            if (!f.Created) return;
            f.OnPause();
            (f.View?.Parent as ViewGroup)?.RemoveView(f.View);
        }

        // The activity is destroyed: its fragments are detached from it.
        internal void DetachAll()
        {
            foreach (var f in added) f.Activity = null;
        }

        internal void Attach(Fragment f)
        {
            if (!added.Contains(f) || !f.Detached) return;
            f.Detached = false;
            if (!f.Created) return;
            CreateView(f, null);
            f.Resumed = true;
            f.OnResume();
        }
    }

    public abstract class FragmentTransaction : Java.Lang.Object
    {
        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment);
        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);
        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);
        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag);
        public abstract FragmentTransaction Attach(Fragment fragment);
        public abstract FragmentTransaction Detach(Fragment fragment);
        public abstract int Commit();
    }

    internal sealed class Transaction : FragmentTransaction
    {
        static int ids;
        readonly Manager m;
        readonly List<Action> ops = new List<Action>();
        readonly List<Fragment> adds = new List<Fragment>();

        public Transaction(Manager m) { this.m = m; }

        FragmentTransaction Op(Action a) { ops.Add(a); return this; }
        public override FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public override FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { adds.Add(fragment); return Op(() => m.Add(fragment, containerViewId, tag)); }
        public override FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public override FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { adds.Add(fragment); return Op(() => m.Replace(fragment, containerViewId, tag)); }
        public override FragmentTransaction Attach(Fragment fragment) => Op(() => m.Attach(fragment));
        public override FragmentTransaction Detach(Fragment fragment) => Op(() => m.Detach(fragment));

        public override int Commit()
        {
            Device.Post(() =>
            {
                foreach (var op in ops) Device.Run(op);
                foreach (var f in adds) Device.Run(() => m.Bring(f));
            });
            // Returns a rising counter, whereas the support library returns a negative value when
            // the transaction was not added to the back stack.
            return ++ids;
        }
    }

    // Pages are fragments placed straight into the pager.
    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        public FragmentPagerAdapter(FragmentManager fm) { Manager = fm; }

        public abstract Fragment GetItem(int position);
        internal override Fragment Page(int position) => GetItem(position);
    }

    public abstract class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        /// <summary>
        /// Behaves exactly like FragmentPagerAdapter here, while the support library version
        /// destroys fragments that leave the offscreen range and keeps their saved state.
        /// </summary>
        public FragmentStatePagerAdapter(FragmentManager fm) { Manager = fm; }

        public abstract Fragment GetItem(int position);
        internal override Fragment Page(int position) => GetItem(position);
    }

    public class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
        /// <summary>
        /// Always false, while Android returns true after the user has denied the permission
        /// without asking not to be asked again.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => false;
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => new Android.Graphics.Drawables.ResDrawable { Id = id };
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal Android.Support.V4.App.FragmentManager Manager;
        internal event Action Changed;

        public abstract int Count { get; }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
        internal virtual Android.Support.V4.App.Fragment Page(int position) => null;
    }

    // Holds every page as a child; the screen shows the current one. "item <pager> <n>" swipes to page n.
    public class ViewPager : Android.Views.ViewGroup
    {
        PagerAdapter adapter;
        readonly List<Android.Support.V4.App.Fragment> pages = new List<Android.Support.V4.App.Fragment>();
        int current;
        bool pending;

        public ViewPager(Context context) : base(context) { }

        public virtual PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null) adapter.Changed -= Refresh;
                adapter = value;
                if (adapter != null) adapter.Changed += Refresh;
                current = 0;
                Refresh();
            }
        }

        void Refresh()
        {
            if (pending) return;
            pending = true;
            Device.Post(() =>
            {
                pending = false;
                // Every change drops all page fragments and builds each page again, unlike
                // ViewPager, which keeps the pages it already has.
                foreach (var f in pages) ((Android.Support.V4.App.Manager)f.FragmentManager)?.Remove(f);
                pages.Clear();
                RemoveAllViews();
                if (adapter == null) return;
                var m = (Android.Support.V4.App.Manager)adapter.Manager;
                for (int i = 0; i < adapter.Count; i++)
                {
                    var f = adapter.Page(i);
                    pages.Add(f);
                    var before = ChildCount;
                    Device.Run(() => { m.Add(f, Id, "android:switcher:" + Id + ":" + i); m.Bring(f, this); });
                    if (ChildCount == before) AddView(new Android.Widget.FrameLayout(Context));
                }
            });
        }

        /// <summary>
        /// Only stored. Refresh creates every page at once, unlike ViewPager, which keeps just the
        /// current page and this many pages on each side.
        /// </summary>
        public virtual int OffscreenPageLimit { get; set; }

        public virtual int CurrentItem
        {
            get => current;
            // An out-of-range value is ignored here, where ViewPager clamps it to the first or
            // last page.
            set { if (value == current || adapter == null || value < 0 || value >= adapter.Count) return; current = value; PageSelected?.Invoke(this, new PageSelectedEventArgs(value)); }
        }

        internal override IEnumerable<Android.Views.View> Shown() => Children.Skip(current).Take(1);
        public override bool TapItem(int index) { if (adapter == null || index < 0 || index >= adapter.Count) return false; CurrentItem = index; return true; }
        public override string DescribeState() => adapter == null ? "" : "page " + current + " of " + adapter.Count + " \"" + adapter.GetPageTitleFormatted(current) + "\"";
        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }

            public int Position { get; }
        }
    }
}

namespace Android.Support.V7.Widget
{
    // Only the adapter types are used (compile-only in the app).
    public class RecyclerView : Android.Views.ViewGroup
    {
        public RecyclerView(Context context) : base(context) { }

        public abstract class Adapter : Java.Lang.Object
        {
            public Adapter() { }

            public abstract int ItemCount { get; }
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public abstract ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType);
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            /// <summary>
            /// The item view is dropped, while the support library keeps it in the holder's
            /// ItemView field.
            /// </summary>
            public ViewHolder(Android.Views.View itemView) { }
        }
    }
}
