/*
 * Constructors and listener slot of ObservableHorizontalScrollView. Both constructors call
 * Initialize, which gives the view a transparent background. SetScrollViewListener stores a single
 * listener and replaces any earlier one. Passing null leaves the slot empty.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Util;

namespace EDGE4App.Droid.Helpers
{
    public partial class ObservableHorizontalScrollView : HorizontalScrollView
    {
        /// <summary>
        /// Holds at most one listener and starts as null, so any code that reads it must allow for
        /// no listener being set.
        /// </summary>
        private HorizontalScrollViewListener scrollViewListener = null;

        public ObservableHorizontalScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        public ObservableHorizontalScrollView(Context context) : base(context)
        {
            Initialize();
        }

        private void Initialize()
        {
            SetBackgroundColor(Color.Transparent);
        }

        public void SetScrollViewListener(HorizontalScrollViewListener scrollViewListener)
        {
            this.scrollViewListener = scrollViewListener;
        }

    }
}
