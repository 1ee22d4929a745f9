// Stands in for Android.Widget and Android.Webkit: text, buttons, layouts, lists, spinners, adapters, toasts and popups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context) { }

        public string Text
        {
            get => text;
            set { text = value ?? ""; TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(text)); }
        }

        public override string DescribeState() => (Text == "" ? "" : "\"" + Text.Replace("\n", "\\n") + "\"") + (Error == null ? "" : " error=\"" + Error + "\"")
            + string.Concat(drawables.Where(d => d != 0).Select(d => " @drawable/" + AppRes.Name("Drawable", d)));
        public void SetText(string text, BufferType type) => Text = text;
        /// <summary>
        /// Text colour is not kept here, nor is the typeface below; Android applies both.
        /// </summary>
        public virtual void SetTextColor(Color color) { }
        public virtual void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public virtual float TextSize { get; set; }
        public virtual void SetTypeface(Typeface tf, TypefaceStyle style) { }
        public virtual GravityFlags Gravity { get; set; }
        public virtual void SetHeight(int pixels) => H = pixels;
        public virtual void SetWidth(int pixels) => W = pixels;
        /// <summary>
        /// Line limits are ignored here; Android applies them.
        /// </summary>
        public virtual void SetMaxLines(int maxLines) { }
        public virtual void SetSingleLine(bool singleLine) { }
        public virtual PaintFlags PaintFlags { get; set; }
        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public sealed class BufferType : Java.Lang.Object
        {
            public static BufferType Normal => new BufferType();
        }

        int[] drawables = new int[4];
        public virtual void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) => drawables = new[] { left, top, right, bottom };
        public string Error { get; set; }
        /// <summary>
        /// The icon is ignored here; Android shows it with the error.
        /// </summary>
        public virtual void SetError(string error, Android.Graphics.Drawables.Drawable icon) => Error = error;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public abstract class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context) { }

        public virtual bool Checked
        {
            get => isChecked;
            set { if (value == isChecked) return; isChecked = value; CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value)); }
        }

        public override bool PerformClick() { Toggle(); return base.PerformClick(); }
        internal virtual void Toggle() => Checked = !Checked;
        public override string DescribeState() => (Checked ? "[x] " : "[ ] ") + base.DescribeState();
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

            public bool IsChecked { get; }
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }

        // A radio button only turns on, and turns off the other radio buttons beside it.
        internal override void Toggle()
        {
            if (Checked) return;
            // The radio buttons of any parent are turned off here; on Android only a RadioGroup
            // parent keeps its radio buttons exclusive.
            if (Parent is ViewGroup g) foreach (var r in g.Children.OfType<RadioButton>()) r.Checked = false;
            Checked = true;
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        int res;

        public ImageView(Context context) : base(context) { }

        public virtual void SetImageResource(int resId) => res = resId;
        /// <summary>
        /// A drawable not loaded from a resource records no image here; Android shows any drawable.
        /// </summary>
        public virtual void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) => res = (drawable as Android.Graphics.Drawables.ResDrawable)?.Id ?? 0;
        // The image, else a background set from a resource (rating stars are drawn as backgrounds).
        public override string DescribeState() => AppRes.Name("Drawable", res != 0 ? res : (Background as Android.Graphics.Drawables.ResDrawable)?.Id ?? 0) is string n ? "@drawable/" + n : "";
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
    }

    public sealed class Space : View
    {
        public Space(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public virtual Orientation Orientation { get; set; }
        /// <summary>
        /// Gravity setters are ignored here; Android uses them to place children.
        /// </summary>
        public virtual void SetHorizontalGravity(GravityFlags horizontalGravity) { }
        public virtual void SetVerticalGravity(GravityFlags g) { }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public GravityFlags Gravity { get; set; }
        }
    }

    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h) { }
        }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context) { }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h) { }
        }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context) { }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h) { }
            public LayoutParams() : base(-1, -2) { }

            public int Span { get; set; }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public virtual bool FullScroll(FocusSearchDirection direction) { ScrollTo(0, 0); return true; }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public virtual bool FullScroll(FocusSearchDirection direction) { ScrollTo(0, 0); return true; }
    }

    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context) { }
    }

    // Rows are asked of the adapter on the loop after it is set or notified, as Android's layout pass does.
    public abstract class AdapterView : ViewGroup
    {
        internal int Selected = -1;
        int fired = -1;
        bool fillPending, checkPending;
        IOnItemSelectedListener listener;
        BaseAdapter observed;

        public AdapterView(Context context) : base(context) { }
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AdapterView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        internal virtual IAdapter Raw => null;
        internal abstract void Fill();

        internal void Watch(object adapter)
        {
            if (observed != null) observed.Changed -= Changed;
            observed = adapter as BaseAdapter;
            if (observed != null) observed.Changed += Changed;
            Selected = Count > 0 ? 0 : -1; fired = -1;
            Refresh();
        }

        internal void Changed()
        {
            if (Selected < 0 && Count > 0) Selected = 0;
            if (Selected >= Count) Selected = Count - 1;
            Refresh();
        }

        internal void Refresh()
        {
            if (!fillPending) { fillPending = true; Device.Post(() => { fillPending = false; Fill(); }); }
            if (this is Spinner && !checkPending)
            {
                checkPending = true;
                Device.Post(() =>
                {
                    checkPending = false;
                    if (Selected != fired && Selected >= 0 && Selected < Count) { fired = Selected; OnItemSelectedListener.OnItemSelected(this, SelectedView, Selected, SelectedItemId); }
                });
            }
        }

        public virtual Java.Lang.Object GetItemAtPosition(int position) => position >= 0 && position < Count ? Raw.GetItem(position) : null;
        public virtual Java.Lang.Object SelectedItem => GetItemAtPosition(Selected);
        public virtual int SelectedItemPosition => Selected;
        public virtual long SelectedItemId => Selected >= 0 && Selected < Count ? Raw.GetItemId(Selected) : long.MinValue;
        public virtual View SelectedView => GetChildAt(Selected);
        public virtual int Count => Raw?.Count ?? 0;
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public override bool TapItem(int index)
        {
            if (index < 0 || index >= Count) return false;
            ItemClick?.Invoke(this, new ItemClickEventArgs(index));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }

            public int Position { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(int position) { Position = position; }

            public int Position { get; }
        }

        public interface IOnItemSelectedListener : IJavaObject
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
        }

        sealed class Raiser : Java.Lang.Object, IOnItemSelectedListener
        {
            public void OnItemSelected(AdapterView parent, View view, int position, long id) => parent.ItemSelected?.Invoke(parent, new ItemSelectedEventArgs(position));
        }

        public virtual void SetSelection(int position) { Selected = position; Refresh(); }
        public IOnItemSelectedListener OnItemSelectedListener { get => listener ??= new Raiser(); set => listener = value; }
        /// <summary>
        /// Every row counts as visible here; Android gives only the rows on screen.
        /// </summary>
        public virtual int FirstVisiblePosition => 0;
        public virtual int LastVisiblePosition => Count - 1;
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T adapter;

        public AdapterView(Context context) : base(context) { }
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AdapterView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        internal override IAdapter Raw => adapter;
        public virtual T Adapter { get => adapter; set { adapter = value; Watch(value); } }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        public AbsListView(Context context) : base(context) { }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }

        internal override void Fill()
        {
            RemoveAllViews();
            // Every row is built fresh with no convertView; Android builds only the rows on screen
            // and passes recycled views back.
            for (int i = 0; i < Count; i++) AddView(Raw.GetView(i, null, this));
        }

        public override string DescribeState() => Count + " rows";
    }

    public class ExpandableListView : ListView
    {
        IExpandableListAdapter exp;
        readonly HashSet<int> open = new HashSet<int>();
        readonly List<(int g, int c)> rows = new List<(int, int)>();

        public ExpandableListView(Context context) : base(context) { }

        public virtual void SetAdapter(IExpandableListAdapter adapter)
        {
            if (exp is BaseExpandableListAdapter o) o.Changed -= Refresh;
            exp = adapter;
            open.Clear(); // a new adapter starts with every group collapsed
            if (exp is BaseExpandableListAdapter n) n.Changed += Refresh;
            Refresh();
        }

        public virtual bool ExpandGroup(int groupPos) { Refresh(); return open.Add(groupPos); }
        public virtual bool CollapseGroup(int groupPos) { Refresh(); return open.Remove(groupPos); }

        internal override void Fill()
        {
            RemoveAllViews(); rows.Clear();
            for (int g = 0; g < (exp?.GroupCount ?? 0); g++)
            {
                AddView(exp.GetGroupView(g, open.Contains(g), null, this)); rows.Add((g, -1));
                if (!open.Contains(g)) continue;
                int n = exp.GetChildrenCount(g);
                for (int c = 0; c < n; c++) { AddView(exp.GetChildView(g, c, c == n - 1, null, this)); rows.Add((g, c)); }
            }
        }

        // A group row expands or collapses its group.
        public override bool TapItem(int index)
        {
            if (index < 0 || index >= rows.Count) return false;
            // A child row only refreshes here; Android raises a child click for it.
            if (rows[index].c < 0 && !open.Remove(rows[index].g)) open.Add(rows[index].g);
            Refresh();
            return true;
        }

        public override string DescribeState() => rows.Count + " rows";
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        public AbsSpinner(Context context) : base(context) { }
        public AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AbsSpinner(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
    }

    // Child 0 is the selected row's view; the screen shows the selection and all items.
    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Spinner(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        internal override void Fill()
        {
            RemoveAllViews();
            if (Selected >= 0 && Selected < Count) AddView(Raw.GetView(Selected, null, this));
        }

        internal override IEnumerable<View> Shown() => Enumerable.Empty<View>();
        public override View SelectedView => GetChildAt(0);
        public override bool TapItem(int index) { if (index < 0 || index >= Count) return false; SetSelection(index); return true; }
        public override string DescribeState() => Count == 0 ? "" : "\"" + SelectedItem + "\" [" + string.Join(" | ", Enumerable.Range(0, Count).Select(GetItemAtPosition)) + "]";
    }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }

    public interface ISpinnerAdapter : IAdapter { }

    public interface IExpandableListAdapter : IJavaObject
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event Action Changed;

        public BaseAdapter() { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        internal event Action Changed;

        public BaseExpandableListAdapter() { }

        public abstract int GroupCount { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract bool HasStableIds { get; }
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    // Rows are the given layout (the framework ones are a TextView with id Text1) showing item.ToString().
    public class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        int dropDown;
        internal readonly IList Items;

        public ArrayAdapter(Context context, int textViewResourceId) : this(context, textViewResourceId, new List<object>()) { }

        public ArrayAdapter(Context context, int resource, IList objects)
        {
            this.context = context; this.resource = resource; Items = objects;
        }

        public override int Count => Items.Count;
        public override Java.Lang.Object GetItem(int position) => Items[position] is object o ? o as Java.Lang.Object ?? (o is string s ? new Java.Lang.String(s) : new Java.Lang.Object { Value = o }) : null;
        public override long GetItemId(int position) => position;
        public override View GetView(int position, View convertView, ViewGroup parent) => Row(position, convertView, parent, resource);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Row(position, convertView, parent, dropDown != 0 ? dropDown : resource);

        View Row(int position, View convertView, ViewGroup parent, int res)
        {
            var v = convertView ?? LayoutInflater.From(context).Inflate(res, parent, false);
            // A row without a text view is returned unfilled here; Android's ArrayAdapter throws
            // instead.
            var t = v as TextView ?? v.FindViewById<TextView>(Android.Resource.Id.Text1);
            if (t != null) t.Text = GetItem(position)?.ToString();
            return v;
        }

        public virtual void SetDropDownViewResource(int resource) => dropDown = resource;
        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) => new ArrayAdapter(context, textViewResId, AppRes.GetArray(textArrayResId).ToList());
        public virtual int GetPosition(Java.Lang.Object item) => Enumerable.Range(0, Count).FirstOrDefault(i => Equals(GetItem(i), item), -1);
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, objects as IList ?? objects.ToList()) { }

        public int GetPosition(T item) => Enumerable.Range(0, Count).FirstOrDefault(i => Equals(Items[i], item), -1);
    }

    public class Toast : Java.Lang.Object
    {
        public Toast(Context context)
        {
            var l = new LinearLayout(context);
            l.AddView(new TextView(context) { Id = Android.Resource.Id.Message });
            View = l;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            var t = new Toast(context);
            t.View.FindViewById<TextView>(Android.Resource.Id.Message).Text = text;
            return t;
        }

        /// <summary>
        /// Nothing is displayed here: the message text is recorded in Device.Toasts, where Android
        /// shows it on screen.
        /// </summary>
        public virtual void Show() => Device.Record(Device.Toasts, View.FindViewById<TextView>(Android.Resource.Id.Message)?.Text);
        /// <summary>
        /// Gravity and offsets are ignored here; Android places the toast by them.
        /// </summary>
        public virtual void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        public virtual View View { get; set; }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class PopupWindow : Java.Lang.Object
    {
        readonly Win win;

        public PopupWindow(Context context) { win = new Win { Kind = "PopupWindow", Activity = context as Android.App.Activity, Close = Dismiss }; }

        public virtual View ContentView { get; set; }
        public virtual int Width { get; set; }
        public virtual int Height { get; set; }
        public virtual bool OutsideTouchable { get; set; }
        public virtual bool Touchable { get; set; }

        public virtual void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
        {
            // The parent, gravity and offsets are ignored here and the window is only listed in
            // Device.Windows; Android places the popup by them.
            ContentView.LayoutParameters ??= new ViewGroup.LayoutParams(Width, Height);
            win.Root = ContentView;
            if (!Device.Windows.Contains(win)) Device.Windows.Add(win);
        }

        public virtual void Dismiss() => Device.Windows.Remove(win);
    }

    // Shown as a window of one text view per visible item (id = the item's id); a tap on one raises MenuItemClick.
    public class PopupMenu : Java.Lang.Object
    {
        readonly Context context;
        readonly Menu menu = new Menu();
        Win win;

        /// <summary>
        /// The anchor is ignored here; Android opens the menu beside it.
        /// </summary>
        public PopupMenu(Context context, View anchor) { this.context = context; }

        public IMenu Menu => menu;
        public virtual void Inflate(int menuRes) => new MenuInflater().Inflate(menuRes, menu);
        public virtual void Show() => Open(menu);

        void Open(Menu m)
        {
            Dismiss();
            var root = new LinearLayout(context) { Orientation = Orientation.Vertical };
            foreach (var i in m.Items.Where(i => i.Visible))
            {
                var v = new TextView(context) { Id = i.ItemId, Text = i.Title };
                v.Click += (s, e) => { if (i.SubMenu != null) Open(i.SubMenu); else { MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(i)); Dismiss(); } };
                root.AddView(v);
            }
            Device.Windows.Add(win = new Win { Kind = "PopupMenu", Root = root, Activity = context as Android.App.Activity, Close = Dismiss });
        }

        public virtual void Dismiss() { Device.Windows.Remove(win); win = null; }
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item) { Item = item; }

            public IMenuItem Item { get; }
        }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }

        public DateTime DateTime { get; set; }
        public override string DescribeState() => DateTime.ToString("yyyy-MM-dd");
    }
}

namespace Android.Webkit
{
    // Records the last URL or data loaded; nothing is rendered.
    public class WebView : Android.Widget.AbsoluteLayout
    {
        string shown = "";

        public WebView(Android.Content.Context context) : base(context) { }

        public virtual void LoadUrl(string url) => shown = "url=" + url;
        public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => shown = "data=" + (data?.Length > 80 ? data.Substring(0, 80) + "..." : data);
        public virtual WebSettings Settings { get; } = new S();
        /// <summary>
        /// The client is dropped here, so ShouldOverrideUrlLoading is never called; Android calls
        /// it on later navigation.
        /// </summary>
        public virtual void SetWebViewClient(WebViewClient client) { }
        public override string DescribeState() => shown.Replace("\n", " ");

        sealed class S : WebSettings
        {
            public override int DefaultFontSize { get; set; }
            public override bool JavaScriptEnabled { get; set; }
            public override bool LoadWithOverviewMode { get; set; }
            public override bool UseWideViewPort { get; set; }
        }
    }

    public abstract class WebSettings : Java.Lang.Object
    {
        public abstract int DefaultFontSize { get; set; }
        public abstract bool JavaScriptEnabled { get; set; }
        public abstract bool LoadWithOverviewMode { get; set; }
        public abstract bool UseWideViewPort { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }
}
