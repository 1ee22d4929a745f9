/*
 * Shows a list of comment-history models in a list view, one row per model, with each comment's
 * text, author and date/time string. The list view reads Count and then calls GetView for each
 * visible position. GetView inflates a row only when no recycled view is passed; otherwise it
 * reuses that row and its cached ViewHolder. GetMonoItem returns the model at a position, while
 * GetItem and GetItemId return the position and 0.
 */
#region

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using TorreRa.Models;
using Java.Lang;
using System.Collections.Generic;

#endregion

namespace EDGE4App.Droid.Helpers
{
    public class CommentHistoryAdapter : BaseAdapter
    {
        private readonly List<CommentsHistoryModel> items;
        private readonly LayoutInflater inflator;
        private readonly Context context;

        public CommentHistoryAdapter(Activity context, List<CommentsHistoryModel> items)
        {
            this.items = items;
            this.inflator = context.LayoutInflater;
            this.context = context;
        }

        public override Object GetItem(int position)
        {
            return position;
        }

        public CommentsHistoryModel GetMonoItem(int position)
        {
            return items[position];
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        /// <summary>
        /// Every row this adapter inflates is tagged before it is returned, so a recycled row
        /// carries a ViewHolder in its Tag. All three texts are overwritten on each call, so a
        /// reused row never keeps the previous model's values.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            CommentHistoryAdapter.ViewHolder viewholder;
            if (convertView == null)
            {
                convertView = inflator.Inflate(Resource.Layout.list_eco_alert_comment_history, null);
                viewholder = new ViewHolder();
                viewholder.Comments = convertView.FindViewById<TextView>(Resource.Id.comment_history_comments);
                viewholder.CommentedBy = convertView.FindViewById<TextView>(Resource.Id.comment_history_commentedBy);
                viewholder.CommentDate = convertView.FindViewById<TextView>(Resource.Id.comment_history_datetime);
                convertView.Tag = viewholder;
            }
            else
            {
                viewholder = (ViewHolder)convertView.Tag;
            }
            viewholder.Comments.Text = items[position].Comments;
            viewholder.CommentedBy.Text = items[position].CommentedBy;
            viewholder.CommentDate.Text = items[position].CommentDateTime;

            return convertView;
        }

        public override int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Caches the three TextViews, which are looked up once per inflated row. It derives from
        /// Java.Lang.Object so it can be stored in the View's Tag.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            public TextView Comments;
            public TextView CommentedBy;
            public TextView CommentDate;
        }
    }
}
