/*
 * Feeds a ListView with legend rows for a chart. Each LegendDataModel becomes a colored box and a
 * label showing its name, its value and its share of the total passed in at construction. GetView
 * reuses recycled rows through a ViewHolder stored in the row's Tag, so FindViewById runs only
 * when a row is first inflated.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using System.Collections.Generic;
using TorreRa.Models;
using Android.Graphics;

namespace EDGE4App.Droid.Helpers
{
    public class LegendAdapter : BaseAdapter
    {


        LayoutInflater inflator;
        Context context;
        List<LegendDataModel> pielist;
        double total;
        /// <summary>
        /// Scratch value rewritten by every GetView call; it carries nothing from one row to the
        /// next.
        /// </summary>
        double percent;
        public LegendAdapter(Activity context, List<LegendDataModel> pielist, double totalValue) : base()
        {
            this.inflator = context.LayoutInflater;
            this.context = context;
            total = totalValue;
            this.pielist = pielist;



        }
        /// <summary>
        /// Returns the position itself, not the model; callers use GetMonoItem to get the
        /// LegendDataModel.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public LegendDataModel GetMonoItem(int position)
        {
            return pielist[position];
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        #region Public Overrides
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder holder;

            if (convertView == null)
            {
                convertView = inflator.Inflate(Resource.Layout.LegendListLayout, null);

                holder = new ViewHolder();
                holder.Box = convertView.FindViewById<View>(Resource.Id.listLegendImage);
                holder.Name = convertView.FindViewById<TextView>(Resource.Id.listLegendTextView);

                convertView.Tag = holder;
            }
            else
            {
                holder = (ViewHolder)convertView.Tag;
            }


            
            // RectColor must be a string Color.ParseColor accepts, such as #RRGGBB, or ParseColor
            // throws.
            holder.Box.SetBackgroundColor(Color.ParseColor(pielist[position].RectColor));
            // A zero total would make the double division yield NaN or infinity, so the share is
            // shown as 0 instead.
            if (total != 0)
            {
                percent = (pielist[position].SectionValue * 100) / total;
            }
            else
            {
                percent = 0;
            }
            // Example: SectionValue 25 and total 200 give 12.5, shown as the name, a line break,
            // then 25(12.5%). Math.Round keeps two decimals and rounds midpoints to even.
            holder.Name.Text = string.Format("{0} \n{1}({2}%)", pielist[position].Name, Math.Round(pielist[position].SectionValue, 2), Math.Round(percent,2));
            return convertView;

        }


        public override int Count
        {
            get
            {
                return pielist.Count;
            }
        }
        #endregion

        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag only stores Java objects.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            public View Box;
            public TextView Name;

        }

    }
}
