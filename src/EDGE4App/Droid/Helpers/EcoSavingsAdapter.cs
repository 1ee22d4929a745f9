/*
 * Builds the tabs of the eco savings pager. Energy and Emissions are always present, and Water is
 * added only when the savings data has an entry whose parameter name is VOLUME in any letter case.
 * Each page is a new EcoSavingsTabFragment given its index and the full savings list.
 */
using System.Collections.Generic;
using System.Linq;
using TorreRa.Models;
using Android.Support.V4.App;
using DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces;
using Java.Lang;

namespace EDGE4App.Droid.Helpers
{
    public class EcoSavingsAdapter : FragmentStatePagerAdapter, IIconPageAdapter
    {
        private List<string> Content = new List<string>();
        private List<EcoSavingsModel> ecoSavings;
        public EcoSavingsAdapter(Android.Support.V4.App.FragmentManager fm, List<EcoSavingsModel> ecoSavings)
            : base(fm)
        {
            this.ecoSavings = ecoSavings;     
            Content.Add("Energy");
            Content.Add("Emissions");
            if(ecoSavings != null)
            {
                // ToUpper makes the match ignore case, so Volume or volume also adds the Water
                // tab. A null ParameterName on any entry checked before a match would throw.
                if(ecoSavings.Where(m=>m.ParameterName.ToUpper() == "VOLUME").FirstOrDefault() != null)
                {
                    Content.Add("Water");
                }
            }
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
            return 0;
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // Every page receives the same list reference and tells its content apart only by
            // position.
            return new EcoSavingsTabFragment(position, ecoSavings);
        }

        public override ICharSequence GetPageTitleFormatted(int p0)
        {
            return new Java.Lang.String(Content[p0]);
        }

    }
}
