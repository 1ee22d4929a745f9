/*
 * Backs a ListView of KPI figures. Each SemiCircleDataModel becomes a row with a colored heading,
 * a formatted value and a unit. A ViewHolder kept in the row's Tag means the views are looked up
 * only on first inflation.
 */
using Android.Widget;
using Android.Views;
using System.Collections.Generic;
using TorreRa.Models;
using Android.Content;
using Android.App;
using Android.Graphics;

namespace EDGE4App.Droid.Helpers
{
    public class SiteSemiListAdapter : BaseAdapter
    {
        List<SemiCircleDataModel> items;

        Android.Views.LayoutInflater inflator;
        Context context;
        public SiteSemiListAdapter(Activity context, List<SemiCircleDataModel> items) : base()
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

        public SemiCircleDataModel GetMonoItem(int position)
        {
            return items[position];
        }

        /// <summary>
        /// Unlike the other list adapters here, the id is the model's CategoryID, so it follows the
        /// item rather than its position.
        /// </summary>
        public override long GetItemId(int position)
        {
            return items[position].CategoryID;
        }

        #region Public Overrides
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder holder;
            SemiCircleDataModel kpi = items[position];
            if (convertView == null)
            {
                convertView = inflator.Inflate(Resource.Layout.KPIListLayout, null);

                holder = new ViewHolder();
                holder.Name = convertView.FindViewById<TextView>(Resource.Id.saveNameChildTextView);
                holder.Val = convertView.FindViewById<TextView>(Resource.Id.kpiListValueTextView);
                holder.Unit = convertView.FindViewById<TextView>(Resource.Id.kpiListUnitTextView);
                convertView.Tag = holder;
            }
            else
            {
                holder = (ViewHolder)convertView.Tag;
            }
            // LabelColor must be a string Color.ParseColor accepts, such as #RRGGBB, or the call
            // throws.
            holder.Name.SetTextColor(Color.ParseColor(kpi.LabelColor));
            holder.Name.Text = kpi.Heading;
            // The n0 format groups thousands and rounds away decimals using the current culture;
            // 12345.6 shows as 12,346 under an English culture.
            holder.Val.Text = string.Format("{0:n0}", kpi.Value);
            holder.Unit.Text = kpi.UnitName;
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

        class ViewHolder : Java.Lang.Object
        {
            public TextView Name;
            public TextView Val;
            public TextView Unit;

        }
    }
}
