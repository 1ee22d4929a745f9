// Stand-in for DK.Ostebaronen.Droid.ViewPagerIndicator (ViewPagerIndicator binding): a row of text tabs over a ViewPager.
using System;
using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Widget;

namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
    public class PageSelectedEventArgs : EventArgs
    {
        public PageSelectedEventArgs(int position) { Position = position; }

        public int Position { get; }
    }

    /// <summary>Child 0 is a LinearLayout holding one clickable TextView a page; a click selects that page.</summary>
    public class TabPageIndicator : HorizontalScrollView
    {
        readonly LinearLayout tabLayout;
        ViewPager viewPager;
        int selectedIndex;

        public TabPageIndicator(Context context) : this(context, null) { }

        public TabPageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            tabLayout = new LinearLayout(context);
            AddView(tabLayout);
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public void SetViewPager(ViewPager view)
        {
            if (viewPager != view)
            {
                if (viewPager != null)
                    viewPager.PageSelected -= OnPagerPageSelected;
                viewPager = view;
                viewPager.PageSelected += OnPagerPageSelected;
            }
            NotifyDataSetChanged();
        }

        public void NotifyDataSetChanged()
        {
            tabLayout.RemoveAllViews();
            var adapter = viewPager?.Adapter;
            int count = adapter?.Count ?? 0;
            for (int i = 0; i < count; i++)
            {
                int index = i;
                // Tabs carry only the page title: this stub shows no icon for an adapter that
                // implements IIconPageAdapter, unlike the library's TabPageIndicator, which adds
                // the icon from GetIconResId beside the title.
                var tab = new TextView(Context) { Text = adapter.GetPageTitleFormatted(i)?.ToString() ?? "" };
                tab.Click += (s, e) => viewPager.CurrentItem = index;
                tabLayout.AddView(tab);
            }
            selectedIndex = viewPager?.CurrentItem ?? 0;
        }

        void OnPagerPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
        {
            selectedIndex = e.Position;
            PageSelected?.Invoke(this, new PageSelectedEventArgs(e.Position));
        }

        /// <summary>Taps tab n: clicks it, which selects that page.</summary>
        public override bool TapItem(int index) => tabLayout.GetChildAt(index)?.PerformClick() ?? false;

        public override string DescribeState()
        {
            var tab = tabLayout.GetChildAt(selectedIndex) as TextView;
            return tab == null ? "" : "selected: " + tab.Text;
        }
    }
}
