/*
 * Declares one callback that takes an ObservableScrollView; implementations are registered through
 * its SetScrollViewListener.
 */
namespace EDGE4App.Droid.Helpers
{
    public interface ScrollViewListener
    {
        void OnScrollChanged(ObservableScrollView scrollView);
    }
}
