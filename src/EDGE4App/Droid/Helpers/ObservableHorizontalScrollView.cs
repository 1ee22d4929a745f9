/*
 * A HorizontalScrollView that reports each scroll change to a single registered listener, after
 * the base class has handled it.
 */
using Android.Content;
using Android.Util;
using Android.Widget;

namespace EDGE4App.Droid.Helpers
{
    public partial class ObservableHorizontalScrollView : HorizontalScrollView
    {
        private HorizontalScrollViewListener HorizontalScrollViewListener;

        public ObservableHorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {

        }

        /// <summary>
        /// Replaces any earlier listener; passing null stops the notifications.
        /// </summary>
        public void setScrollViewListener(HorizontalScrollViewListener horizontalScrollViewListener)
        {
            HorizontalScrollViewListener = horizontalScrollViewListener;
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
            if (HorizontalScrollViewListener != null)
            {
                // The listener receives only this view, not the offsets, and reads the position
                // from it.
                HorizontalScrollViewListener.OnScrollChanged(this);
            }
        }

    }
}
