/*
 * Constructors and listener slot of ObservableScrollView. Both constructors call Initialize, which
 * makes the background transparent. SetScrollViewListener stores a single listener and replaces
 * any earlier one. Passing null empties the slot.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Util;

namespace EDGE4App.Droid.Helpers
{
    public partial class ObservableScrollView : ScrollView
    {
        /// <summary>
        /// Holds at most one listener and starts as null, so any code that reads it must allow for
        /// none being set.
        /// </summary>
        private ScrollViewListener scrollViewListener = null;

        public ObservableScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        public ObservableScrollView(Context context) : base(context)
        {
            Initialize();
        }

        private void Initialize()
        {
            SetBackgroundColor(Color.Transparent);
        }

        public void SetScrollViewListener(ScrollViewListener scrollViewListener)
        {
            this.scrollViewListener = scrollViewListener;
        }

    }
}
