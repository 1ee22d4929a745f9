/*
 * Feeds a two-page pager with its tab titles, Acknowledge and Comments History. It builds an
 * EcoAlertsPopupFragments for a page index whenever the pager asks for one.
 */
#region

using System.Collections.Generic;
using Android.Support.V4.App;
using DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces;
using Java.Lang;

#endregion

namespace EDGE4App.Droid.Helpers
{
    public class EcoAlertsPopupAdapter : FragmentPagerAdapter, IIconPageAdapter
    {
        /// <summary>
        /// Holds only the fragment built by the most recent GetItem call.
        /// </summary>
        private EcoAlertsPopupFragments fragment;

        private List<string> Content = new List<string>();
        public EcoAlertsPopupAdapter(Android.Support.V4.App.FragmentManager fm)
            : base(fm)
        {

            Content.Add("Acknowledge");
            Content.Add("Comments History");

        }

        public override int Count
        {
            get
            {
                return (Content.Count);
            }
        }

        public int GetIconResId(int index)
        {
            // Returns 0 for every index, so no tab has an icon resource.
            return 0;
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            fragment = new EcoAlertsPopupFragments(position);
            return fragment;
        }

        public override ICharSequence GetPageTitleFormatted(int p0)
        {
            return new Java.Lang.String(Content[p0]);
        }

    }
}
