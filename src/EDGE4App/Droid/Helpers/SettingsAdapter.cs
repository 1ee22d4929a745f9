/*
 * Drives an ExpandableListView of settings. Each SettingsModel is a group with a name, an expand
 * arrow and an optional add-link icon. Each SchedulesModel in its ScheduleList is a child row with
 * a name and an optional link icon. Tapping a child's name opens a popup listing its Values
 * through ScheduleAdapter, and the link icons open their URLs in a browser. Click handlers are
 * wired once, when a row view is inflated, and read the row's current positions from its holder,
 * so recycled views act on the row they now show.
 */
using System;
using Android.Widget;
using Android.Views;
using System.Collections.Generic;
using TorreRa.Models;
using Android.Content;
using Android.Support.V4.App;
using AlertDialog = Android.App.AlertDialog;

namespace EDGE4App.Droid.Helpers
{
    public class SettingsAdapter : BaseExpandableListAdapter
    {

        /// <summary>
        /// The activity supplies the LayoutInflater and starts the popups and browser intents.
        /// </summary>
        FragmentActivity _activity;
        List<SettingsModel> _dictGroup;
        public SettingsAdapter(FragmentActivity activity, List<SettingsModel> dictGroup)
        {
            _dictGroup = dictGroup;
            _activity = activity;
        }

        /// <summary>
        /// Method to get particular child data from the list
        /// </summary>
        /// <returns>The child.</returns>
        /// <param name="groupPosition">Group position.</param>
        /// <param name="childPosition">Child position.</param>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // Returns the child model's ToString text as a Java string; the row views read the
            // models directly instead.
            return _dictGroup[groupPosition].ScheduleList[childPosition].ToString();
        }

        /// <summary>
        /// Method to get child id from the list
        /// </summary>
        /// <returns>The child identifier.</returns>
        /// <param name="groupPosition">Group position.</param>
        /// <param name="childPosition">Child position.</param>
        public override long GetChildId(int groupPosition, int childPosition)
        {
            // A child's id is just its index within the group, paired with the group index from
            // GetGroupId.
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return _dictGroup[groupPosition].ScheduleList.Count;
        }

        // Method to get child data from the child position
        public override View GetChildView(int groupPosition, int childPosition,
            bool isLastChild, View convertView, ViewGroup parent)
        {
            ChildViewHolder holder = null;
            SchedulesModel child = _dictGroup[groupPosition].ScheduleList[childPosition];
            if (convertView != null)
            {
                // The as-cast leaves holder null if the recycled view carries some other tag, so a
                // fresh row is inflated instead of reusing it.
                holder = convertView.Tag as ChildViewHolder;
            }
            if (holder == null)
            {
                convertView = _activity.LayoutInflater.Inflate(Resource.Layout.SettingsChildLayout, null);
                holder = new ChildViewHolder();
                holder.Name = convertView.FindViewById<TextView>(Resource.Id.saveNameChildTextView);
                holder.Link = convertView.FindViewById<ImageView>(Resource.Id.settingChildLinkImage);
                holder.NameLayout = convertView.FindViewById<LinearLayout>(Resource.Id.saveNameLayout);
                // The handlers below read these fields at click time rather than capturing the
                // arguments, so updating them on reuse retargets the clicks.
                holder.groupPosition = groupPosition;
                holder.childPosition = childPosition;
                holder.NameLayout.Click += delegate (object s, EventArgs e)
                {
                    // Children without Values get no popup; tapping their name does nothing.
                    if (_dictGroup[holder.groupPosition].ScheduleList[holder.childPosition].Values!=null)
                    {
                        AlertDialog.Builder SimpleGroupEdit = new AlertDialog.Builder(_activity,AlertDialog.ThemeHoloLight);
                        View promptview = _activity.LayoutInflater.Inflate(Resource.Layout.CustomPopup, null);
                        var title= promptview.FindViewById<TextView>(Resource.Id.txtInformationMsg);
                        title.Text = _dictGroup[holder.groupPosition].ScheduleList[holder.childPosition].Name;
                        var list = promptview.FindViewById<ListView>(Resource.Id.clvListView);
                        // Lists the child's schedule values, one ScheduleAdapter row per entry;
                        // the popup adds no buttons of its own.
                        list.Adapter = new ScheduleAdapter(_activity, _dictGroup[holder.groupPosition].ScheduleList[holder.childPosition].Values);
                        SimpleGroupEdit.SetView(promptview);
                        AlertDialog popup;
                        popup = SimpleGroupEdit.Create();
                        popup.Show();
                        
                    }
                };

                holder.Link.Click += delegate (object s, EventArgs e)
                {
                    // Opens the child's Link with ActionView, which Android hands to an app that
                    // can view the URI, such as a browser. The icon is hidden when Link is null or
                    // empty.
                    Intent browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(_dictGroup[holder.groupPosition].ScheduleList[holder.childPosition].Link));
                    _activity.StartActivity(browserIntent);
                };

                convertView.Tag = holder;
            }
            else
            {
                // Recycled row: the holder is repointed at this position so its existing click
                // handlers act on the child now shown.
                holder = convertView.Tag as ChildViewHolder;
                holder.groupPosition = groupPosition;
                holder.childPosition = childPosition;
            }

            holder.Name.Text = child.Name;
            
            
            // Null or empty links hide the icon with Gone, so the name can use the space.
            if (string.IsNullOrEmpty(child.Link))
            {
                holder.Link.Visibility = ViewStates.Gone;
            }
            else
            {
                holder.Link.Visibility = ViewStates.Visible;
            }

            return convertView;
        }

        /// <summary>
        /// Method to get all information of a particular group
        /// </summary>
        /// <returns>The group.</returns>
        /// <param name="groupPosition">Group position.</param>
        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            // Returns the group model's ToString text as a Java string, not the model.
            return _dictGroup[groupPosition].ToString();
        }

        /// <summary>
        /// Method to get id of a particular group
        /// </summary>
        /// <returns>The group identifier.</returns>
        /// <param name="groupPosition">Group position.</param>
        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        // Method to get group data from group position
        public override View GetGroupView(int groupPosition, bool isExpanded,
            View convertView, ViewGroup parent)
        {
            SettingsModel group = _dictGroup[groupPosition];
            ViewHolder holder;
            // Group views only test for null, so a recycled view is assumed to carry a ViewHolder
            // in its Tag.
            if (convertView == null)
            {
                convertView = _activity.LayoutInflater.Inflate(Resource.Layout.SettingsGroupLayout, null);
                holder = new ViewHolder();
                holder.Name = convertView.FindViewById<TextView>(Resource.Id.saveNameChildTextView);
                holder.Indicator = convertView.FindViewById<ImageView>(Resource.Id.groupPackUpImage);
                holder.AddLink = convertView.FindViewById<ImageView>(Resource.Id.settingAddLinkImage);
                holder.AddLinkLayout=convertView.FindViewById<LinearLayout>(Resource.Id.settingAddLinkImageLayout);
                holder.Position = groupPosition;
                convertView.Tag = holder;
                // Wired once per inflated view. It reads holder.Position at click time, and the
                // else branch updates that on reuse.
                convertView.FindViewById<ImageView>(Resource.Id.settingAddLinkImage).Click += delegate (object s, EventArgs e)
                {
                    Intent browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(_dictGroup[holder.Position].KPICreateLink));
                    _activity.StartActivity(browserIntent);
                };
            }
            else
            {
                holder = (ViewHolder)convertView.Tag;
                holder.Position = groupPosition;
            }

            // The arrow points up for an open group and down for a closed one, refreshed on every
            // bind.
            if (isExpanded)
                holder.Indicator.SetImageResource(Resource.Drawable.arrow_up_48);
            else
                holder.Indicator.SetImageResource(Resource.Drawable.arrow_down_48);

            // The text NA marks a group with no create link and hides the add-link area.
            // KPICreateLink must not be null, or CompareTo throws NullReferenceException; the
            // comparison uses the current culture.
            if(group.KPICreateLink.CompareTo("NA") == 0)
            {
                holder.AddLinkLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                holder.AddLinkLayout.Visibility = ViewStates.Visible;
            }
            holder.Name.SetText(group.GroupName, TextView.BufferType.Normal);
            return convertView;
        }

        /// <summary>
        /// Method to check whether the child is selectable or not
        /// </summary>
        /// <returns><c>true</c>, if child selected, <c>false</c> otherwise.</returns>
        /// <param name="groupPosition">Group position.</param>
        /// <param name="childPosition">Child position.</param>
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override int GroupCount
        {
            get
            {
                return _dictGroup.Count;
            }
        }

        /// <summary>
        /// Reports that ids stay fixed for the same item, while GetGroupId and GetChildId return
        /// positions.
        /// </summary>
        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Holds the row's widgets plus the positions the click handlers read, so one inflated view
        /// can serve any child.
        /// </summary>
        class ChildViewHolder : Java.Lang.Object
        {
            public TextView Name;
            public ImageView Link;
            public int groupPosition;
            public int childPosition;
            public LinearLayout NameLayout;

        }

        class ViewHolder : Java.Lang.Object
        {
            public TextView Name;
            public ImageView Indicator;
            public ImageView AddLink;
            public int Position;
            public LinearLayout AddLinkLayout;
        }
    }
}
