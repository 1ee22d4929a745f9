/*
 * Declares one callback that takes an ObservableHorizontalScrollView; implementations are
 * registered through its SetScrollViewListener.
 */
namespace EDGE4App.Droid.Helpers
{
    public interface HorizontalScrollViewListener
    {
        void OnScrollChanged(ObservableHorizontalScrollView scrollView);
    }
}
