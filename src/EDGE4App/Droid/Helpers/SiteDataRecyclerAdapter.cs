/*
 * RecyclerView version of the site data list. OnCreateViewHolder inflates SiteDataLayout and wraps
 * it in the namespace-level ViewHolder, which looks up the three TextViews once. OnBindViewHolder
 * writes a SiteDataGridDataModel's parameter name, reference value and current value into them.
 */
using Android.Widget;
using Android.Views;
using System.Collections.Generic;
using TorreRa.Models;
using Android.Content;
using Android.App;
using Android.Support.V7.Widget;

namespace EDGE4App.Droid.Helpers
{
    public class SiteDataRecyclerAdapter : RecyclerView.Adapter
    {
        List<SiteDataGridDataModel> items;

        Android.Views.LayoutInflater inflator;
        Context context;

        public SiteDataRecyclerAdapter(Activity context, List<SiteDataGridDataModel> items) : base()
        {
            this.items = items;
            inflator = context.LayoutInflater;
            this.context = context;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The cast holds because OnCreateViewHolder only ever creates this ViewHolder type.
            ViewHolder holderObj = (ViewHolder)holder;
            holderObj.Name.Text = items[position].ParameterName;
            holderObj.Date1.Text = items[position].ReferenceValue;
            holderObj.Date2.Text = items[position].CurrentValue;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Passing the parent with attachToRoot false lets the row take its layout parameters
            // from the RecyclerView, while leaving the attaching to it.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.SiteDataLayout, parent, false);
            return new ViewHolder(itemView);
        }

        public override int ItemCount
        {
            get
            {
                return items.Count;
            }
        }
    }

    /// <summary>
    /// Declared at namespace level; the nested ViewHolder classes in the other adapters hide it
    /// inside their own classes.
    /// </summary>
    public class ViewHolder : RecyclerView.ViewHolder
    {
        public TextView Name { get; set; }
        public TextView Date1 { get; set; }
        public TextView Date2 { get; set; }

        public ViewHolder(View itemView) : base(itemView)
        {
            Name = itemView.FindViewById<TextView>(Resource.Id.saveNameChildTextView);
            Date1 = itemView.FindViewById<TextView>(Resource.Id.siteDataDate1TextView);
            Date2 = itemView.FindViewById<TextView>(Resource.Id.siteDataDate2TextView);
        }
    }
}
