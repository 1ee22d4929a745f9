/*
 * Backs a ListView of schedule entries, one row per SchedulesValueModel showing start day, end
 * day, start time and end time. SettingsAdapter creates it for the popup that opens when a
 * schedule name is tapped. Rows are recycled through a ViewHolder kept in each view's Tag, so the
 * four TextViews are looked up only when a row is first inflated.
 */
using Android.Widget;
using Android.Views;
using System.Collections.Generic;
using TorreRa.Models;
using Android.Content;
using Android.App;

namespace EDGE4App.Droid.Helpers
{
    public class ScheduleAdapter : BaseAdapter
    {
        List<SchedulesValueModel> items;

        Android.Views.LayoutInflater inflator;
        Context context;
        public ScheduleAdapter(Activity context, List<SchedulesValueModel> items) : base()
        {
            this.items = items;
            inflator = context.LayoutInflater;
            this.context = context;
        }

        /// <summary>
        /// Returns the position, not the model; GetMonoItem gives the SchedulesValueModel.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public SchedulesValueModel GetMonoItem(int position)
        {
            return items[position];
        }

        /// <summary>
        /// Every row reports id 0, so rows cannot be told apart by id.
        /// </summary>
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
                convertView = inflator.Inflate(Resource.Layout.ValueLayout, null);

                holder = new ViewHolder();
                holder.FromDay = convertView.FindViewById<TextView>(Resource.Id.valueListFromDayTextView);
                holder.Today = convertView.FindViewById<TextView>(Resource.Id.valueListTodayTextView);
                holder.StartTime = convertView.FindViewById<TextView>(Resource.Id.valueListFromDayTimeTextView);
                holder.EndTime = convertView.FindViewById<TextView>(Resource.Id.valueListtodayTimeTextView);
                convertView.Tag = holder;
            }
            else
            {
                holder = (ViewHolder)convertView.Tag;
            }
            // All four fields are written on every bind, so a recycled row never keeps text from
            // the row it showed before.
            holder.FromDay.Text = items[position].StartDay;
            holder.Today.Text = items[position].EndDay;
            holder.StartTime.Text = items[position].StartTime;
            holder.EndTime.Text = items[position].EndTime;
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
        /// A Java.Lang.Object subclass so it can be stored in View.Tag.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            public TextView FromDay;
            public TextView Today;
            public TextView StartTime;
            public TextView EndTime;
           
        }
    }
}
