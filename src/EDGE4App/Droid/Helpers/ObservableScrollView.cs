/*
 * A vertical ScrollView that hands each scroll change to one registered listener, once the base
 * class has run.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace EDGE4App.Droid.Helpers
{
    public partial class ObservableScrollView : ScrollView
    {
        private ScrollViewListener ScrollViewListener;

        public ObservableScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        /// <summary>
        /// Only one listener is held: a second call replaces the first, and null turns reporting
        /// off.
        /// </summary>
        public void setScrollViewListener(ScrollViewListener scrollViewListener)
        {
            ScrollViewListener = scrollViewListener;
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
            if (ScrollViewListener != null)
            {
                // Passes the view itself; the listener reads the scroll position from it.
                ScrollViewListener.OnScrollChanged(this);
            }
        }

    }
}
