/*
 * Shows site-wise alert models in list rows, one per site, with the site's name and alert count. A
 * row is inflated only when the list view passes no recycled view. A reused row brings its cached
 * ViewHolder in the Tag, and both texts are overwritten. GetMonoItem returns the model at a
 * position, while GetItem and GetItemId return the position and 0.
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
    public class EcoAlertsSitesAdapter : BaseAdapter
    {
        List<SitesWiseDataModel> items;
        LayoutInflater inflator;
        Context context;

        public EcoAlertsSitesAdapter(Activity context, List<SitesWiseDataModel> items)
        {
            this.items = items;
            this.inflator = context.LayoutInflater;
            this.context = context;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public SitesWiseDataModel GetMonoItem(int position)
        {
            return items[position];
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            EcoAlertsSitesAdapter.ViewHolder viewholder;
            if (convertView == null)
            {
                convertView = inflator.Inflate(Resource.Layout.list_eco_alert_site, null);
                viewholder = new EcoAlertsSitesAdapter.ViewHolder();
                viewholder.Name = convertView.FindViewById<TextView>(Resource.Id.TextViewSiteName);
                viewholder.Count = convertView.FindViewById<TextView>(Resource.Id.TextViewSiteCount);
                convertView.Tag = viewholder;
            }
            else
            {
                viewholder = (EcoAlertsSitesAdapter.ViewHolder)convertView.Tag;
            }
            viewholder.Name.Text = items[position].SiteName;
            // The count is shown through its default string form.
            viewholder.Count.Text = items[position].AlertsCount.ToString();
            return convertView;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Holds the two TextViews, which are looked up once per row. It derives from
        /// Java.Lang.Object so it can sit in the View's Tag.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            public TextView Name;
            public TextView Count;

        }
    }
}
