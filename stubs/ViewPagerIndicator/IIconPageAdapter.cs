// Stand-in for DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces (ViewPagerIndicator binding): pager adapters with tab icons.
namespace DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces
{
    public interface IIconPageAdapter
    {
        /// <summary>Drawable id of the tab icon for a page; 0 = none.</summary>
        int GetIconResId(int index);
    }
}
