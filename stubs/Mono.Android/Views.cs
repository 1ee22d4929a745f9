// Stands in for Android.Views: the view tree, layout inflation from the app's XML, menus and input events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Context @base, int themeResId) { Base = @base; }
    }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
    }

    public class View : Java.Lang.Object, IViewParent
    {
        internal ViewGroup parent;
        internal IOnDragListener DragListener;
        internal static (ClipData, Java.Lang.Object)? Dragging;
        IOnLongClickListener longClickListener;
        Dictionary<int, Java.Lang.Object> tags;
        int scrollX, scrollY;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }

        // One line of this view's text/state for the printed screen.
        public virtual string DescribeState() => "";
        // "item <id> <n>": acts on item n of this view; false if there is none.
        public virtual bool TapItem(int index) => false;

        public virtual View FindViewById(int id) => id == Id ? this : null;
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public virtual ViewStates Visibility { get; set; }
        public virtual Java.Lang.Object Tag { get; set; }
        public virtual Java.Lang.Object GetTag(int key) => tags != null && tags.TryGetValue(key, out var t) ? t : null;
        public virtual int Id { get; set; }
        // Sizes are not measured: a set size, else the layout params' size, else the parent's (the screen's at the top).
        internal int W, H;
        public int Width => W > 0 ? W : LayoutParameters?.Width > 0 ? LayoutParameters.Width : parent?.Width ?? Device.ScreenWidth;
        public int Height => H > 0 ? H : LayoutParameters?.Height > 0 ? LayoutParameters.Height : parent?.Height ?? Device.ScreenHeight;
        /// <summary>
        /// Left and Top stay 0 here, so Right and Bottom equal Width and Height; on Android they
        /// give the view's laid-out offset in its parent.
        /// </summary>
        public int Left => 0;
        public int Top => 0;
        public int Right => Width;
        public int Bottom => Height;
        public IViewParent Parent => parent;
        public virtual View RootView => parent?.RootView ?? this;
        public Context Context { get; }
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public virtual Android.Graphics.Drawables.Drawable Background { get; set; }
        /// <summary>
        /// The colour is dropped and Background is left as it was; Android sets a colour drawable
        /// as the background.
        /// </summary>
        public virtual void SetBackgroundColor(Color color) { }
        public virtual void SetBackgroundResource(int resid) => Background = new Android.Graphics.Drawables.ResDrawable { Id = resid };
        public virtual void SetPadding(int left, int top, int right, int bottom) { }
        public virtual void SetMinimumHeight(int minHeight) { }
        public virtual void SetMinimumWidth(int minWidth) { }
        public virtual bool Enabled { get; set; } = true;
        public virtual bool Clickable { get; set; } = true; // as after setOnClickListener; only a later false stops the taps
        public virtual bool Focusable { get; set; }

        public virtual void BringToFront()
        {
            if (parent == null) return;
            parent.Children.Remove(this);
            parent.Children.Add(this);
        }

        public virtual bool PostDelayed(Java.Lang.IRunnable action, long delayMillis) { Device.Post(action.Run, delayMillis); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Device.Post(action, delayMillis); return true; }
        public virtual float Rotation { get; set; }
        public virtual float PivotX { get; set; }
        public virtual TextAlignment TextAlignment { get; set; }
        public virtual bool DrawingCacheEnabled { get; set; }
        /// <summary>
        /// The bitmap here is blank at the view's size; Android draws the view's content into it.
        /// </summary>
        public virtual Bitmap GetDrawingCache(bool autoScale) => new Bitmap(Width, Height);
        public virtual void DestroyDrawingCache() { }
        public virtual void StartAnimation(Android.Views.Animations.Animation animation) { }

        /// <summary>
        /// Here a drag only records the clip data and local state in the static Dragging, ignoring
        /// the shadow and flags; Android also sends a started event to drag listeners and draws the
        /// shadow.
        /// </summary>
        public bool StartDrag(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object myLocalState, int flags)
        {
            Dragging = (data, myLocalState);
            return true;
        }

        public virtual void SetOnDragListener(IOnDragListener l) => DragListener = l;
        public virtual void SetOnLongClickListener(IOnLongClickListener l) => longClickListener = l;
        public virtual ViewTreeObserver ViewTreeObserver => new ViewTreeObserver();
        public virtual bool VerticalScrollBarEnabled { get; set; }

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool PerformLongClick()
        {
            if (LongClick != null) { var e = new LongClickEventArgs(true); LongClick(this, e); return e.Handled; }
            return longClickListener?.OnLongClick(this) ?? false;
        }

        // A finger's tap: Touch down and up (a handled touch stops the click), then the click.
        internal void Tap()
        {
            if (Touch == null && (Click == null || !Clickable) && !(this is Android.Widget.Button) && parent is View p) { p.Tap(); return; } // unhandled: the parent gets it, as on Android (buttons handle their own)
            if (Touch != null)
            {
                Touch(this, new TouchEventArgs(true, new MotionEvent(MotionEventActions.Down)));
                var up = new TouchEventArgs(true, new MotionEvent(MotionEventActions.Up));
                Touch?.Invoke(this, up);
                if (up.Handled) return;
            }
            PerformClick();
        }

        public bool GetGlobalVisibleRect(Rect r)
        {
            // Only Right and Bottom are written here, from the unmeasured size; Android fills all
            // four sides with the visible part in root coordinates.
            r.Right = Width; r.Bottom = Height;
            return IsShown;
        }

        public void GetLocationOnScreen(int[] location) { }

        public virtual bool RequestFocus()
        {
            // Focus is taken and true returned even for a view that is not focusable; Android
            // returns false then.
            if (Context is Android.App.Activity a) a.Focus = this;
            return true;
        }

        /// <summary>
        /// A view with no parent counts as shown here; on Android a view not attached to a window
        /// is not shown.
        /// </summary>
        public bool IsShown => Visibility == ViewStates.Visible && (parent == null || parent.IsShown);
        public void GetWindowVisibleDisplayFrame(Rect outRect) { outRect.Right = Device.ScreenWidth; outRect.Bottom = Device.ScreenHeight; }
        public Android.OS.IBinder WindowToken => null;
        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }

        public virtual void ScrollTo(int x, int y)
        {
            if (x == scrollX && y == scrollY) return;
            int ox = scrollX, oy = scrollY;
            scrollX = x; scrollY = y;
            OnScrollChanged(x, y, ox, oy);
        }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }

            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public interface IOnLongClickListener : IJavaObject
        {
            bool OnLongClick(View v);
        }

        public interface IOnDragListener : IJavaObject
        {
            bool OnDrag(View v, DragEvent e);
        }

        public class DragShadowBuilder : Java.Lang.Object
        {
            public DragShadowBuilder(View view) { }
        }
    }

    public enum TextAlignment { Center = 4 }

    public sealed class ViewTreeObserver : Java.Lang.Object { }

    public abstract class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        // The children the screen shows (a pager shows only its current page).
        internal virtual IEnumerable<View> Shown() => Children;

        public override View FindViewById(int id)
        {
            if (id == Id) return this;
            foreach (var c in Children.ToList())
            {
                var v = c.FindViewById(id);
                if (v != null) return v;
            }
            return null;
        }

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index)
        {
            // A child that already has a parent is moved here; Android throws
            // IllegalStateException instead.
            child.parent?.RemoveView(child);
            // An index past the end appends here; on Android it throws.
            Children.Insert(index < 0 || index > Children.Count ? Children.Count : index, child);
            child.parent = this;
        }

        public virtual void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child);
        }

        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }

        public virtual void RemoveView(View view)
        {
            if (Children.Remove(view)) view.parent = null;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var c in Children) c.parent = null;
            Children.Clear();
        }

        public virtual int ChildCount => Children.Count;
        public virtual View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

        public class LayoutParams : Java.Lang.Object
        {
            public const int FillParent = -1;
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            /// <summary>
            /// Left and bottom margins are dropped here; Android keeps all four.
            /// </summary>
            public virtual void SetMargins(int left, int top, int right, int bottom) { TopMargin = top; RightMargin = right; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
        }
    }

    public abstract class LayoutInflater : Java.Lang.Object
    {
        public static LayoutInflater From(Context context) => new Inflater(context);
        public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot) => null;
        public abstract LayoutInflater CloneInContext(Context newContext);
    }

    // Builds views from Resources/layout/<name>.xml.
    internal sealed class Inflater : LayoutInflater
    {
        readonly Context context;

        public Inflater(Context context) { this.context = context; }

        /// <summary>
        /// The clone keeps the old context and ignores newContext; Android's clone inflates with
        /// the new one.
        /// </summary>
        public override LayoutInflater CloneInContext(Context newContext) => new Inflater(context);

        public override View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View v;
            // Any framework layout becomes a bare TextView with id Text1 here; Android inflates
            // the layout itself.
            if (resource >> 24 == 1)
                v = new TextView(context) { Id = Android.Resource.Id.Text1, LayoutParameters = new ViewGroup.LayoutParams(-1, -2) };
            else
            {
                var x = AppRes.Xml("layout", "Layout", resource);
                // A merge root here always adds its children to root, even when attachToRoot is
                // false; Android throws InflateException unless a root is given and attached to.
                if (x.Name.LocalName == "merge") { foreach (var c in x.Elements()) root.AddView(Build(c, root)); return root; }
                v = Build(x, root);
            }
            if (attachToRoot && root != null) { root.AddView(v); return root; }
            return v;
        }

        View Build(XElement e, ViewGroup parent)
        {
            string A(string n) => (string)e.Attribute(AppRes.A + n);
            var tag = e.Name.LocalName;
            View v;
            if (tag == "include")
            {
                v = Inflate(AppRes.Ref((string)e.Attribute("layout")), null, false);
            }
            else
            {
                // An unknown tag falls back to LinearLayout when it has children, else TextView;
                // Android throws InflateException for a class it cannot find.
                var t = AppRes.FindType(tag == "view" ? (string)e.Attribute("class") : tag) ?? (e.HasElements ? typeof(LinearLayout) : typeof(TextView));
                var c2 = t.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                // Constructors get an empty attribute set here and only the attributes read below
                // are applied; Android passes and applies the element's real attributes.
                v = (View)(c2 != null ? c2.Invoke(new object[] { context, new Attrs() }) : Activator.CreateInstance(t, context));
                var w = AppRes.Dimen(A("layout_width")); var h = AppRes.Dimen(A("layout_height"));
                v.LayoutParameters = parent is TableRow ? new TableRow.LayoutParams(w, h) : parent is LinearLayout ? new LinearLayout.LayoutParams(w, h)
                    : parent is RelativeLayout ? new RelativeLayout.LayoutParams(w, h) : new ViewGroup.MarginLayoutParams(w, h);
                if (v is TextView tv && A("text") != null) tv.Text = AppRes.Text(A("text"));
                if (v is CompoundButton cb) cb.Checked = A("checked") == "true";
                if (v is LinearLayout ll) ll.Orientation = A("orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
                if (v is ImageView iv && A("src") != null) iv.SetImageResource(AppRes.Ref(A("src")));
                if (A("enabled") == "false") v.Enabled = false;
                if (A("tag") != null) v.Tag = A("tag");
                if (v is ViewGroup g) foreach (var c in e.Elements()) g.AddView(Build(c, g));
            }
            if (A("id") != null) v.Id = AppRes.Ref(A("id"));
            if (A("visibility") != null) v.Visibility = A("visibility") == "gone" ? ViewStates.Gone : A("visibility") == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            return v;
        }

        sealed class Attrs : Java.Lang.Object, IAttributeSet { }
    }

    public class MenuInflater : Java.Lang.Object
    {
        public virtual void Inflate(int menuRes, IMenu menu) => Fill((Menu)menu, AppRes.Xml("menu", "Menu", menuRes));

        internal static void Fill(Menu menu, XElement x)
        {
            foreach (var e in x.Elements())
            {
                if (e.Name.LocalName == "group") { Fill(menu, e); continue; }
                var i = new MenuItem { ItemId = AppRes.Ref((string)e.Attribute(AppRes.A + "id")), Title = AppRes.Text((string)e.Attribute(AppRes.A + "title")), Visible = (string)e.Attribute(AppRes.A + "visible") != "false" };
                if (e.Element("menu") is XElement sub) Fill(i.SubMenu = new Menu(), sub);
                menu.Items.Add(i);
            }
        }
    }

    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum WindowFeatures { NoTitle = 1 }

    public interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        IMenuItem SetVisible(bool visible);
        Java.Lang.ICharSequence TitleFormatted { get; }
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();

        public IMenuItem FindItem(int id) => Items.Select(i => i.ItemId == id ? i : i.SubMenu?.FindItem(id) as MenuItem).FirstOrDefault(i => i != null);
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal string Title;
        internal bool Visible = true;
        internal Menu SubMenu;
        internal View View;

        public int ItemId { get; set; }
        public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(Title);

        public IMenuItem SetVisible(bool visible)
        {
            Visible = visible;
            if (View != null) View.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
            return this;
        }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action) { Action = action; }

        public MotionEventActions Action { get; }
        /// <summary>
        /// Y is always 0 here; Android gives the touch position.
        /// </summary>
        public float GetY() => 0;
    }

    [Flags]
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2 }

    public class DragEvent : Java.Lang.Object
    {
        internal DragEvent(DragAction action, ClipData data, Java.Lang.Object state) { Action = action; ClipData = data; LocalState = state; }

        public DragAction Action { get; }
        public ClipData ClipData { get; }
        public Java.Lang.Object LocalState { get; }
    }

    public enum DragAction { Started = 1, Location = 2, Drop = 3, Ended = 4 }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            var d = DisplayMetrics.Device();
            outMetrics.Density = d.Density; outMetrics.WidthPixels = d.WidthPixels; outMetrics.HeightPixels = d.HeightPixels; outMetrics.Xdpi = d.Xdpi; outMetrics.Ydpi = d.Ydpi;
        }
    }

    public abstract class Window : Java.Lang.Object
    {
        public abstract View DecorView { get; }
        public virtual void SetLayout(int width, int height) => DecorView.LayoutParameters = new ViewGroup.LayoutParams(width, height);
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(-1, -1) { }
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    [Flags]
    public enum SoftInput { StateHidden = 2, AdjustPan = 32 }

    [Flags]
    public enum GravityFlags { CenterHorizontal = 1, Left = 3, AxisPullAfter = 4, Right = 5, CenterVertical = 16, Center = 17, Top = 48 }

    public enum FocusSearchDirection { Left = 17, Up = 33 }
}

namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object { }

    public class AnimationUtils : Java.Lang.Object
    {
        /// <summary>
        /// Any id gives an empty animation here that never runs; Android loads the resource and
        /// throws for an unknown id.
        /// </summary>
        public static Animation LoadAnimation(Android.Content.Context context, int id) => new Anim();

        sealed class Anim : Animation { }
    }
}

namespace Android.Views.InputMethods
{
    public sealed class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
    }

    [Flags]
    public enum HideSoftInputFlags { }
}
