/*
 * Shows MARS site-info models in list rows with the item id, issue date, category, a shortened
 * description and the savings potential. GetView inflates a row only when no recycled view is
 * passed, and otherwise reuses the row's cached ViewHolder and overwrites all five texts.
 * GetMonoItem returns the model at a position, while GetItem and GetItemId return the position and
 * 0.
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
    public class MarsPopupAdapter : BaseAdapter
    {
        List<MARSSiteInfoDisplayModel> items;
        LayoutInflater inflator;
        Context context;

        public MarsPopupAdapter(Activity context, List<MARSSiteInfoDisplayModel> items)
        {
            this.items = items;
            this.inflator = context.LayoutInflater;
            this.context = context;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public MARSSiteInfoDisplayModel GetMonoItem(int position)
        {
            return items[position];
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            MarsPopupAdapter.ViewHolder viewholder;
            if (convertView == null)
            {
                convertView = inflator.Inflate(Resource.Layout.list_mars_widget_child, null);
                viewholder = new MarsPopupAdapter.ViewHolder();
                viewholder.Id = convertView.FindViewById<TextView>(Resource.Id.popup_mars_wid_item_no);
                viewholder.Date = convertView.FindViewById<TextView>(Resource.Id.popup_mars_wid_item_date);
                viewholder.Category = convertView.FindViewById<TextView>(Resource.Id.popup_mars_wid_item_category);
                viewholder.Description = convertView.FindViewById<TextView>(Resource.Id.popup_mars_wid_item_desc);
                viewholder.Savings = convertView.FindViewById<TextView>(Resource.Id.popup_mars_wid_item_saving);
                convertView.Tag = viewholder;
            }
            else
            {
                viewholder = (MarsPopupAdapter.ViewHolder)convertView.Tag;
            }
            // Id, date, category and savings are already strings on the model and are shown
            // without further formatting.
            viewholder.Id.Text = items[position].MARSItemId;
            viewholder.Date.Text = items[position].DateIssued;
            viewholder.Category.Text = items[position].Category;
            // A description longer than 53 characters is cut to its first 50 characters plus three
            // dots, so the shown text never exceeds 53 characters. For example, 60 characters
            // become 50 + "..." = 53, while exactly 53 are shown whole. A null Description throws
            // here.
            if (items[position].Description.Length > 53)
            {
                viewholder.Description.Text = string.Format("{0}...", items[position].Description.Substring(0, 50));
            }
            else
            {
                viewholder.Description.Text = items[position].Description;
            }
            viewholder.Savings.Text = items[position].SavingsPotential;

            return convertView;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Holds the five TextViews, which are looked up once per row. It derives from
        /// Java.Lang.Object so it can be stored in the row's Tag.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            public TextView Id;
            public TextView Date;
            public TextView Category;
            public TextView Description;
            public TextView Savings;

        }
    }
}
