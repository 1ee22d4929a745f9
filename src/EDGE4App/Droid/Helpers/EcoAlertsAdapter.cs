/*
 * Drives an expandable list of eco alerts in which each alert is a group with exactly one child. A
 * group row shows the alert's date, time and site name with an expand or collapse icon. For alerts
 * whose sourceId is 6, the child row is a suggested-threshold editor with an Apply button; for
 * others it shows the alert's message and an Action Alert button that opens a popup activity.
 * Child rows are recycled through a ChildViewHolder whose Position is refreshed on each bind, so
 * the one click handler attached at inflation acts on the alert the row currently shows. A
 * successful Apply removes the alert from the shared list.
 */
using System;
using Android.Widget;
using Android.Support.V4.App;
using Android.Views;
using TorreRa.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views.InputMethods;

namespace EDGE4App.Droid.Helpers
{
    public class EcoAlertsAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// For the Action Alert path this must be a HomeActivity, and for the Apply path its
        /// Application must be a MyApplication; the click handler casts to both.
        /// </summary>
        private FragmentActivity _activity;
        /// <summary>
        /// This must be an EcoAlertsFragment, because the Apply handler casts it to read loginId,
        /// the expandable list and the root view that holds the count.
        /// </summary>
        private Android.Support.V4.App.Fragment frag;
        /// <summary>
        /// This is the caller's list itself, not a copy. A successful Apply removes entries from
        /// it, so the caller sees the removal too.
        /// </summary>
        private List<EcoAlertsDataModel> _alerts;

        public EcoAlertsAdapter(FragmentActivity activity, Android.Support.V4.App.Fragment frag, List<EcoAlertsDataModel> alerts)
        {
            _alerts = alerts;
            _activity = activity;
            this.frag = frag;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // Returns the message string of the group's single child, converted to a Java object.
            return _alerts[groupPosition].AlertEmailMessage;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return 0;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // There is exactly one child per alert, so childPosition is 0 in every child callback.
            return 1;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            ChildViewHolder holder = null;

            string element = _alerts[groupPosition].AlertEmailMessage;
            // When no view is passed, or the Tag holds no ChildViewHolder, holder stays null and a
            // fresh row is inflated below.
            if (convertView != null)
                holder = convertView.Tag as ChildViewHolder;
            if (holder == null)
            {

                convertView = _activity.LayoutInflater.Inflate(Resource.Layout.list_eco_alerts_children_list, null);
                holder = new ChildViewHolder
                {
                    Description = convertView.FindViewById<TextView>(Resource.Id.eco_alerts_children_description),
                    ActionButton = convertView.FindViewById<Button>(Resource.Id.eco_alerts_children_action_alert),
                    ExistingTh = convertView.FindViewById<TextView>(Resource.Id.eco_alerts_children_existing_value),
                    SuggestedTh = convertView.FindViewById<EditText>(Resource.Id.eco_alerts_children_suggested_value),
                    txtSuggestedTh = convertView.FindViewById<TextView>(Resource.Id.eco_alerts_children_txt_suggested_value),
                    txtExistingTh = convertView.FindViewById<TextView>(Resource.Id.eco_alerts_children_txt_existing_value),
                    SuggestedLayout = convertView.FindViewById<LinearLayout>(Resource.Id.eco_alerts_children_layout),
                    Position = groupPosition
                };

                // The handler is attached only once per inflated row. It reads holder.Position at
                // click time rather than capturing groupPosition, because the row may since have
                // been rebound to another alert.
                holder.ActionButton.Click += async (s, e) =>
                {
                    if (_alerts[holder.Position].sourceId == 6)
                    {
                        // An empty field, or text that is not a number, shows an error instead of
                        // calling the service. A failed call shows the Unknown Error toast.
                        double suggested;
                        if (double.TryParse(holder.SuggestedTh.Text, out suggested))
                        {
                            int result;
                            try
                            {
                                // AlertID goes through Convert.ToInt32, so it must convert to an
                                // int. Any exception from that conversion or from the service call
                                // becomes result -1.
                                result = await (_activity.Application as MyApplication).WidgetViewModel.UpdateSuggestedTheshold(Convert.ToInt32(_alerts[holder.Position].AlertID), suggested, ((EcoAlertsFragment)frag).loginId);
                            }
                            catch (Exception)
                            {
                                result = -1;
                            }
                            // The three handled codes are 1 (applied), -99 (already acknowledged)
                            // and -1 (failure). Any other value matches no case, so no message
                            // appears and the alert stays in the list.
                            switch (result)
                            {
                                case 1:
                                    // The alert is removed from the shared list before
                                    // NotifyDataSetChanged, so the list redraws without it. The
                                    // count view is then set to the reduced size.
                                    _alerts.RemoveAt(holder.Position);
                                    this.NotifyDataSetChanged();
                                    ((EcoAlertsFragment)frag).listviewExpand.CollapseGroup(holder.Position);

                                    ((EcoAlertsFragment)frag).view.FindViewById<TextView>(Resource.Id.Eco_Count).Text = _alerts.Count().ToString();
                                    Toast.MakeText(_activity, "Threshold has been applied and acknowledged.", ToastLength.Long).Show();
                                    break;
                                case -99:
                                    Toast.MakeText(_activity, "This Alert has been already acknowledged.", ToastLength.Long).Show();
                                    break;
                                case -1:
                                    Toast.MakeText(_activity, "Unknown Error", ToastLength.Long).Show();
                                    break;
                            }

                            
                        }
                        else {
                            holder.SuggestedTh.RequestFocus();
                            holder.SuggestedTh.SetError("Value can't be empty", Android.Graphics.Drawables.Drawable.CreateFromPath(""));
                        }

                        // This runs after both the service call and a failed parse, and hides the
                        // soft keyboard from whichever view currently holds focus.
                        var view = _activity.CurrentFocus;
                        if (view != null)
                        {
                            InputMethodManager inputMethodManager = (InputMethodManager)_activity.GetSystemService(Context.InputMethodService);
                            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
                        }
                    }
                    else {
                        // Passes the popup the whole alert serialized to JSON, plus the login and
                        // portfolio ids read from the host activity.
                        Intent popup = new Intent(_activity, typeof(EcoAlertsPopupActivity));
                        popup.PutExtra("alert", JsonConvert.SerializeObject(_alerts[holder.Position]));
                        popup.PutExtra("loginId", ((HomeActivity)_activity).loginId);
                        popup.PutExtra("portfolioId", ((HomeActivity)_activity).portfolioId);

                        _activity.StartActivity(popup);
                    }

                };

                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ChildViewHolder;
                // Rebinds the reused holder to this group so that its click handler acts on the
                // right alert.
                holder.Position = groupPosition;
            }

            if (_alerts[groupPosition].sourceId == 6)
            {
                // Apply is enabled only when IsUpdateTHAccess is set and true; null and false both
                // disable it.
                if(_alerts[groupPosition].IsUpdateTHAccess.HasValue && _alerts[groupPosition].IsUpdateTHAccess.GetValueOrDefault())
                {
                    holder.ActionButton.Enabled = true;
                    
                }
                else
                {
                    holder.ActionButton.Enabled = false;
                    
                }

                holder.ActionButton.Text = "Apply";
                holder.SuggestedLayout.Visibility = ViewStates.Visible;
                holder.Description.Visibility = ViewStates.Gone;
                // The editable field is prefilled with the alert's AlertValue as the suggestion,
                // and the current Threshold is shown read-only beside it.
                holder.SuggestedTh.Text = _alerts[groupPosition].AlertValue.ToString();
                holder.ExistingTh.Text = _alerts[groupPosition].Threshold.ToString();
                holder.txtSuggestedTh.Text = $"Suggested Threshold ({_alerts[groupPosition].UnitName}):";
                holder.txtExistingTh.Text = $"Existing Threshold ({_alerts[groupPosition].UnitName}):";
            }
            else
            {
                // Text and both visibilities are set in each branch because a recycled row may
                // arrive configured for the other kind of alert.
                holder.ActionButton.Text = "Action Alert";
                holder.SuggestedLayout.Visibility = ViewStates.Gone;
                holder.Description.Visibility = ViewStates.Visible;
                holder.Description.Text = element;
            }

            return convertView;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return _alerts[groupPosition].ToString();
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var theModel = _alerts[groupPosition];
            if (convertView == null)
            {
                // Group rows use no holder, so each child view is looked up again on every call.
                convertView = _activity.LayoutInflater.Inflate(Resource.Layout.list_eco_alert_group, null);
            }
            // A minus icon marks an expanded group and a plus icon a collapsed one. Both are set
            // on every bind because group rows are recycled.
            if (isExpanded)
                convertView.FindViewById<ImageView>(Resource.Id.iv_retrofit).SetImageResource(Resource.Drawable.ic_minus_circle_outline);
            else
                convertView.FindViewById<ImageView>(Resource.Id.iv_retrofit).SetImageResource(Resource.Drawable.ic_plus_circle_outline);

            // The date is shown as a two-digit day with the abbreviated month name, and the time
            // on a 12-hour clock with an AM/PM designator. Both follow the current culture.
            convertView.FindViewById<TextView>(Resource.Id.textViewDate).SetText(theModel.AlertDate.ToString("dd MMM"), TextView.BufferType.Normal);
            convertView.FindViewById<TextView>(Resource.Id.textViewTime).SetText(theModel.AlertDate.ToString("hh:mm tt"), TextView.BufferType.Normal);
            convertView.FindViewById<TextView>(Resource.Id.textViewSiteName).SetText(theModel.SetupName, TextView.BufferType.Normal);

            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override int GroupCount
        {
            get
            {
                return _alerts.Count;
            }
        }


        /// <summary>
        /// Group ids are the group positions returned by GetGroupId.
        /// </summary>
        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        class ChildViewHolder : Java.Lang.Object
        {

            public TextView Description;
            public Button ActionButton;
            public int Position;
            public LinearLayout SuggestedLayout;
            public TextView ExistingTh;
            public EditText SuggestedTh;
            public TextView txtSuggestedTh;
            public TextView txtExistingTh;
        }

    }
}
