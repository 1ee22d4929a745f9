namespace EDGE4App.Droid
{
    /// <summary>
    /// Fills a widget frame that got no widget.
    /// </summary>
    public class BlankFragment : Android.Support.V4.App.Fragment
    {
    }
}
