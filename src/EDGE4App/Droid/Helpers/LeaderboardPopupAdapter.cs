/*
 * Shows leaderboard site models in list rows with rank, site name and value, one row per model.
 * The list view reads Count and calls GetView. GetView inflates a row only when no recycled view
 * is passed, and otherwise reuses the row's cached ViewHolder and overwrites all three texts.
 * GetMonoItem returns the model, while GetItem and GetItemId give the position and 0.
 */
#region

using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Android.App;
using TorreRa.Models;

#endregion

namespace EDGE4App.Droid.Helpers
{
    public class LeaderboardPopupAdapter : BaseAdapter
    {
        /// <summary>
        /// The list is kept by reference, not copied, so Count reads its current size on every
        /// call.
        /// </summary>
        List<SiteDataDisplayModel> items;
        LayoutInflater inflator;
        Context context;

        public LeaderboardPopupAdapter(Activity context, List<SiteDataDisplayModel> items)
        {
            this.items = items;
            this.inflator = context.LayoutInflater;
            this.context = context;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public SiteDataDisplayModel GetMonoItem(int position)
        {
            return items[position];
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            LeaderboardPopupAdapter.ViewHolder viewholder;
            if (convertView == null)
            {
                convertView = inflator.Inflate(Resource.Layout.list_leaderboard_child, null);
                viewholder = new LeaderboardPopupAdapter.ViewHolder();
                viewholder.No = convertView.FindViewById<TextView>(Resource.Id.popup_lead_item_no);
                viewholder.Site = convertView.FindViewById<TextView>(Resource.Id.popup_lead_item_site);
                viewholder.Energy = convertView.FindViewById<TextView>(Resource.Id.popup_lead_item_energy);
                convertView.Tag = viewholder;
            }
            else
            {
                viewholder = (LeaderboardPopupAdapter.ViewHolder)convertView.Tag;
            }
            // Rank and Value are already strings on the model and are shown exactly as they are
            // held there.
            viewholder.No.Text = items[position].Rank;
            viewholder.Site.Text = items[position].SiteName;
            viewholder.Energy.Text = items[position].Value;

            return convertView;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Caches the three TextViews of a row. It derives from Java.Lang.Object so it can be
        /// stored in the View's Tag.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            public TextView No;
            public TextView Site;
            public TextView Energy;

        }
    }
}
