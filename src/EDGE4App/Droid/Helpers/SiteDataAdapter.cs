/*
 * Backs a ListView of site data rows. Each SiteDataGridDataModel shows its parameter name,
 * reference value and current value in three TextViews of SiteDataLayout. Recycled rows reuse a
 * ViewHolder stored in the view's Tag, and each bind rewrites all three fields.
 */
using Android.Widget;
using Android.Views;
using System.Collections.Generic;
using TorreRa.Models;
using Android.Content;
using Android.App;

namespace EDGE4App.Droid.Helpers
{
    public class SiteDataAdapter : BaseAdapter
    {
        List<SiteDataGridDataModel> items;

        Android.Views.LayoutInflater inflator;
        Context context;
        public SiteDataAdapter(Activity context, List<SiteDataGridDataModel> items) : base()
        {
            this.items = items;
            inflator = context.LayoutInflater;
            this.context = context;
        }

        /// <summary>
        /// Returns the position; GetMonoItem returns the model.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public SiteDataGridDataModel GetMonoItem(int position)
        {
            return items[position];
        }

        /// <summary>
        /// Every row has id 0.
        /// </summary>
        public override long GetItemId(int position)
        {
            return 0;
        }

        #region Public Overrides
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder viewHolder;

            if (convertView == null)
            {
                // Inflated with a null parent, so layout attributes on the XML root are not
                // applied from here.
                convertView = inflator.Inflate(Resource.Layout.SiteDataLayout, null);

                viewHolder = new ViewHolder();
                viewHolder.Name = convertView.FindViewById<TextView>(Resource.Id.saveNameChildTextView);
                viewHolder.Date1 = convertView.FindViewById<TextView>(Resource.Id.siteDataDate1TextView);
                viewHolder.Date2 = convertView.FindViewById<TextView>(Resource.Id.siteDataDate2TextView);
                convertView.Tag = viewHolder;
            }
            else
            {
                viewHolder = (ViewHolder)convertView.Tag;
            }
            // Date1 takes ReferenceValue and Date2 takes CurrentValue; both strings are shown as
            // given, with no formatting.
            viewHolder.Name.Text = items[position].ParameterName;
            viewHolder.Date1.Text = items[position].ReferenceValue;
            viewHolder.Date2.Text = items[position].CurrentValue;
            return convertView;

        }
        #endregion

        public override int Count
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// Subclasses Java.Lang.Object so it fits in View.Tag.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            public TextView Name;
            public TextView Date1;
            public TextView Date2;

        }
    }
}
