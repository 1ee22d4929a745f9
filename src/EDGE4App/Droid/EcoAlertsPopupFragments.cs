/*
 * Builds one page of an alert popup, choosing between two layouts by the index passed to the
 * constructor. Index 0 shows the alert graph in a WebView and lets the user acknowledge the alert
 * and open a dialog that sets a temporary threshold with an end date. Any other index loads the
 * alert's comment history into a list. The alert comes from the hosting EcoAlertsPopupActivity,
 * and server calls go through the application-wide WidgetViewModel. The date picker reports back
 * through OnDateSet, and OnPause copies the typed acknowledge comment to the application's Alert.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using EDGE4App.Droid.Helpers;
using TorreRa.Models;
using TorreRa.ViewModels;
using System;
using System.Linq;

namespace EDGE4App.Droid
{
	/// <summary>
	/// A fragment that also acts as the date picker listener, so the picker can write the chosen
	/// date straight into the threshold dialog.
	/// </summary>
	public class EcoAlertsPopupFragments : Android.Support.V4.App.Fragment, DatePickerDialog.IOnDateSetListener
	{
        #region Variables
        /// <summary>
        /// 0 selects the acknowledge page; any other value selects the comment history page.
        /// </summary>
        int index;
		/// <summary>
		/// Root of the inflated page layout, returned by OnCreateView and searched by every
		/// handler.
		/// </summary>
		View view;
		/// <summary>
		/// Root of the threshold dialog layout. It is replaced each time the dialog is built, and
		/// OnDateSet writes into it.
		/// </summary>
		View layout;
        WidgetViewModel widgetViewModel;
        /// <summary>
        /// End date for the temporary threshold. The dialog sets it first, and the date picker
        /// changes it later.
        /// </summary>
        DateTime date;
        AlertDialog SimpleFieldEdit;
        /// <summary>
        /// True from the start of ShowContinuingEventDialog until it finishes, so taps during the
        /// awaited threshold lookup don't build a second dialog.
        /// </summary>
        bool IsOpeningDialog;
        #endregion

        #region Constructor & onCreate
        public EcoAlertsPopupFragments(int index)
		{
			this.index = index;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Keeps the fragment instance, and so its fields, across activity recreation.
			RetainInstance = true;
		}

		public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			// Stored in a field because the dialog and comment history code use it after the view
			// is created.
			widgetViewModel = ((MyApplication)this.Activity.Application).WidgetViewModel;
            // Both builders are async void and set the view field before their first await, so the
            // returned view is already inflated even though data fills in later.
            if (index == 0)
            {
                GenerateAcknowledge(inflater);
                
            }
            else
            {
                GenerateCommentHistory(inflater);
            }
            return view;
		}
        #endregion

        #region Acknowledge
        private async void GenerateAcknowledge(LayoutInflater inflater)
		{
			// Assigned before any await so OnCreateView can return it at once.
			view = inflater.Inflate(Resource.Layout.EcoAlertsDetails, null);
            try
            {
                var web_view = view.FindViewById<WebView>(Resource.Id.webviewAlert);
                web_view.Settings.JavaScriptEnabled = true;
                web_view.Settings.LoadWithOverviewMode = true;
                web_view.Settings.UseWideViewPort = true;
                WidgetViewModel widgetViewModel = ((MyApplication)this.Activity.Application).WidgetViewModel;
                var alert = ((EcoAlertsPopupActivity)Activity).alert;

                if (alert != null)
                {
                    
                    // The URL is fetched from the server, so the WebView stays empty until this
                    // await completes.
                    var url = await widgetViewModel.GetAlertURLForGraph(Convert.ToInt32(alert.AlertID),
                                                                    alert.BizID,
                                                                    ((EcoAlertsPopupActivity)Activity).loginId,
                                                                    ((EcoAlertsPopupActivity)Activity).portfolioId,
                                                                    "");

                    web_view.SetWebViewClient(new HyperLinkWebViewClient());
                    web_view.LoadUrl(url);
                    view.FindViewById<TextView>(Resource.Id.alertMessage).Text = alert.AlertEmailMessage;
                    // With no saved comment, the editable box shows. With a saved comment, the
                    // text shows read-only, and the add button swaps back to an empty edit box.
                    if (string.IsNullOrEmpty(alert.AcknowledgeComment))
                    {
                        this.view.FindViewById<EditText>(Resource.Id.ackComment).Visibility = ViewStates.Visible;

                        this.view.FindViewById<LinearLayout>(Resource.Id.addCommentLayout).Visibility = ViewStates.Gone;
                        this.view.FindViewById<EditText>(Resource.Id.ackComment).Text = alert.AcknowledgeComment;
                    }
                    else
                    {
                        this.view.FindViewById<EditText>(Resource.Id.ackComment).Visibility = ViewStates.Gone;

                        this.view.FindViewById<LinearLayout>(Resource.Id.addCommentLayout).Visibility = ViewStates.Visible;
                        this.view.FindViewById<TextView>(Resource.Id.ackCommentText).Text = alert.AcknowledgeComment;
                        view.FindViewById<ImageView>(Resource.Id.addComment).Click += (s, e) =>
                        {
                            this.view.FindViewById<EditText>(Resource.Id.ackComment).Visibility = ViewStates.Visible;

                            this.view.FindViewById<LinearLayout>(Resource.Id.addCommentLayout).Visibility = ViewStates.Gone;
                            this.view.FindViewById<EditText>(Resource.Id.ackComment).Text = string.Empty;
                        };
                    }

                    // The button is enabled only when IsAcknowledgeAccess is exactly true; false
                    // or null disables it.
                    if (alert.IsAcknowledgeAccess == true)
                    {
                        this.view.FindViewById<Button>(Resource.Id.alertAcknowledge).Enabled = true;
                    }
                    else
                    {
                        this.view.FindViewById<Button>(Resource.Id.alertAcknowledge).Enabled = false;
                    }
                }
                // The handler is attached even when alert is null. It reads the comment box at the
                // moment of the tap.
                this.view.FindViewById<Button>(Resource.Id.alertAcknowledge).Click += async (s, e) =>
                {
                    try
                    {                       
                        var response =await widgetViewModel.UpdateAlert(Convert.ToInt32(alert.AlertID), true, view.FindViewById<EditText>(Resource.Id.ackComment).Text, ((EcoAlertsPopupActivity)this.Activity).loginId, DateTime.Now);
                        // 1 means newly acknowledged and -99 means already acknowledged. Both mark
                        // the alert acknowledged, record whether the comment was empty and disable
                        // the button; they differ only in the toast. -1 only shows an error, and
                        // any other value does nothing.
                        switch (response)
                        {
                            case 1:
                                alert.IsAcknowledged = true;
                                Toast.MakeText(Activity, "Alert has been successfully acknowledged.", ToastLength.Long).Show();
                                if (string.IsNullOrEmpty(view.FindViewById<EditText>(Resource.Id.ackComment).Text))
                                {
                                    alert.IsAcknowledgedWithoutCommnet = true;
                                }
                                else
                                {
                                    alert.IsAcknowledgedWithoutCommnet = false;
                                }
                                if (alert != null && alert.IsAcknowledged == true)
                                {
                                    view.FindViewById<Button>(Resource.Id.alertAcknowledge).Enabled = false;
                                }
                                break;
                            case -99:
                                alert.IsAcknowledged = true;
                                if (string.IsNullOrEmpty(view.FindViewById<EditText>(Resource.Id.ackComment).Text))
                                {
                                    alert.IsAcknowledgedWithoutCommnet = true;
                                }
                                else
                                {
                                    alert.IsAcknowledgedWithoutCommnet = false;
                                }
                                if (alert != null && alert.IsAcknowledged == true)
                                {
                                    view.FindViewById<Button>(Resource.Id.alertAcknowledge).Enabled = false;
                                }
                                Toast.MakeText(Activity, "This Alert has been already acknowledged.", ToastLength.Long).Show();
                                break;
                            case -1:                            
                                Toast.MakeText(Activity, "Unknown Error", ToastLength.Long).Show();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure of the update call, including a thrown conversion of
                        // AlertID, ends here with a generic toast.
                        Toast.MakeText(Activity, "Unknown Error", ToastLength.Long).Show();
                        var error = ex.Message;
                    }
                };
                this.view.FindViewById<Button>(Resource.Id.alertContEvent).Click += (s, e) =>
                {
                    // Opens a new dialog only when none is being opened and none exists or the
                    // previous one is closed, so quick repeated taps don't stack several dialogs.
                    if (!this.IsOpeningDialog && (
                        (this.SimpleFieldEdit != null && this.SimpleFieldEdit.IsShowing == false) ||
                        (this.SimpleFieldEdit == null)))
                    {
                        this.ShowContinuingEventDialog();
                    }
                };
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Builds and shows the threshold dialog. The existing temporary threshold is fetched
        /// before the layout is filled, so the dialog appears only after that server call returns.
        /// </summary>
        private async void ShowContinuingEventDialog()
        {
            try
            {               
                this.IsOpeningDialog = true;
                // Building Dialog Box
                AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);

                this.layout = Activity.LayoutInflater.Inflate(Resource.Layout.ContinueEvent, null);
                var alert = ((EcoAlertsPopupActivity)Activity).alert;
                // A result with Id 0 is treated the same as no result.
                AlertThreshold smartAlertResult = await widgetViewModel.GetTemporaryThreshold(Convert.ToInt32(alert.AlertID));
                // An existing threshold prefills its own end date and value. Otherwise the date
                // defaults to one month ahead (for example, 15 Jan becomes 15 Feb) and the value
                // comes from the alert's suggested threshold, with an empty field when that is
                // null.
                if (smartAlertResult != null && smartAlertResult.Id != 0)
                {
                    this.date = smartAlertResult.ValidTo.Value;
                    this.layout.FindViewById<EditText>(Resource.Id.contEventDate).Text = date.ToShortDateString();
                    this.layout.FindViewById<EditText>(Resource.Id.contEventExistingThreshold).Text = (smartAlertResult.Threshold == null ? "" : smartAlertResult.Threshold.Value.ToString());
                    this.layout.FindViewById<TextView>(Resource.Id.label3).Text = string.Format("Existing Threshold ({0})", alert.UnitName);
                }
                else
                {
                    this.date = DateTime.Now.AddMonths(1);
                    this.layout.FindViewById<EditText>(Resource.Id.contEventDate).Text = this.date.ToShortDateString();
                    this.layout.FindViewById<EditText>(Resource.Id.contEventExistingThreshold).Text = (alert.SuggestedTemporaryThreshold == null ? "" : alert.SuggestedTemporaryThreshold.Value.ToString());
                    this.layout.FindViewById<TextView>(Resource.Id.label3).Text = string.Format("New Threshold ({0})", alert.UnitName);
                }

                // Reacting on touch-down opens the picker before the soft keyboard can take focus.
                // This fragment receives the result in OnDateSet.
                this.layout.FindViewById<EditText>(Resource.Id.contEventDate).Touch += (s, e) =>
                {
                    if (e.Event.Action == MotionEventActions.Down)
                    {
                        new DatePickerFragment(this.Activity, this.date, this, false).Show(this.FragmentManager, "datePicker");
                    }
                };
                builder.SetView(this.layout);
                this.SimpleFieldEdit = builder.Create();
                this.SimpleFieldEdit.SetTitle("Change Alert Threshold");

                // Save is enabled only when IsUpdateTHAccess is exactly true.
                if (alert.IsUpdateTHAccess == true)
                {
                    this.layout.FindViewById<Button>(Resource.Id.btnSave).Enabled = true;
                }
                else
                {
                    this.layout.FindViewById<Button>(Resource.Id.btnSave).Enabled = false;
                }
                this.layout.FindViewById<Button>(Resource.Id.btnSave).Click += async (s, e) =>
                {
                    // newThreshold stays 0 when the field is empty or not a number; the error set
                    // below then blocks saving.
                    float newThreshold = 0;
                    // A value such as "12.5" parses to 12.5. Text like "abc" or an empty box sets
                    // an error on the field, and that error stops the save below.
                    if (!Single.TryParse(this.layout.FindViewById<EditText>(Resource.Id.contEventExistingThreshold).Text, out newThreshold))
                    {
                        this.layout.FindViewById<EditText>(Resource.Id.contEventExistingThreshold).RequestFocus();
                        this.layout.FindViewById<EditText>(Resource.Id.contEventExistingThreshold).SetError("Value can't be empty", Android.Graphics.Drawables.Drawable.CreateFromPath(string.Empty));
                    }
                    var currentThreshold = Convert.ToDouble(alert.AlertValue.HasValue ? alert.AlertValue.Value : 0);
                    // Dates before today are rejected, and today itself is allowed. Saving goes
                    // ahead only when neither field carries an error.
                    if (this.date.Date < DateTime.Today.Date)
                    {
                        this.layout.FindViewById<EditText>(Resource.Id.contEventDate).RequestFocus();
                        this.layout.FindViewById<EditText>(Resource.Id.contEventDate).SetError("Please select date greater than yesterday", Android.Graphics.Drawables.Drawable.CreateFromPath(string.Empty));
                    }
                    else if (string.IsNullOrEmpty(this.layout.FindViewById<EditText>(Resource.Id.contEventExistingThreshold).Error) && string.IsNullOrEmpty(this.layout.FindViewById<EditText>(Resource.Id.contEventDate).Error))
                    {

                        // The dialog closes before the update call, so a failure shows only as a
                        // toast afterwards.
                        this.SimpleFieldEdit.Dismiss();
                        var result = await widgetViewModel.UpdateTemporaryTheshold(Convert.ToInt32(alert.AlertID), DateTime.Now, this.date, newThreshold, ((EcoAlertsPopupActivity)this.Activity).loginId);
                        // A result of 0 is the only value reported as a failure.
                        if (result == 0)
                        {
                            Toast.MakeText(Activity, "Unknown Error", ToastLength.Long).Show();
                        }
                        // Soft Key Focus fix
                        this.view.FindViewById<Button>(Resource.Id.alertContEvent).Focusable = true;
                        // Hides the soft keyboard from whichever view still has focus after the
                        // dialog closes.
                        var view = this.Activity.CurrentFocus;
                        if (view != null)
                        {
                            InputMethodManager imm = (InputMethodManager)this.Activity.GetSystemService(Android.Content.Context.InputMethodService);
                            imm.HideSoftInputFromWindow(view.WindowToken, 0);
                        }
                    }
                };
                this.layout.FindViewById<Button>(Resource.Id.btnCancel).Click += (s, e) =>
                {
                    this.SimpleFieldEdit.Dismiss();
                    // Soft Key Focus Fix
                    this.view.FindViewById<Button>(Resource.Id.alertContEvent).Focusable = true;
                };
                // Taps outside the dialog don't close it, so it closes only through Save or
                // Cancel.
                this.SimpleFieldEdit.SetCanceledOnTouchOutside(false);
                // Showing Alert Message
                this.SimpleFieldEdit.Show();

            }
            catch
            {
            }
            // Reset after success or any swallowed exception, so the alertContEvent guard opens
            // again.
            this.IsOpeningDialog = false;
        }

        #region Hyperlink WebView Client
        /// <summary>
        /// Loads every link inside the same WebView instead of handing it to another app.
        /// </summary>
        class HyperLinkWebViewClient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                view.LoadUrl(url);
                // Returning false lets the WebView carry on with the load itself.
                return false;
            }
        }
        #endregion
        #endregion
        #region Comment History
        private void GenerateCommentHistory(LayoutInflater inflater)
		{
			view = inflater.Inflate(Resource.Layout.EcoAlertsCommentsHistory, null);
            LoadEcoALertsCommentsHistory();
        }

        public async void LoadEcoALertsCommentsHistory()
        {
            try
            {
                // Loads the history for the activity's current alert. Errors, including a missing
                // alert, are swallowed and leave the list empty.
                var objList = await widgetViewModel.GetCommentHistory(Convert.ToInt32(((EcoAlertsPopupActivity)Activity).alert.AlertID));
                var result = objList.ToList();
                // An empty result leaves the list without an adapter.
                if (result.Count>0)
                {
                    this.view.FindViewById<Android.Widget.ListView>(Resource.Id.commentHistoryList).Adapter = (new CommentHistoryAdapter(Activity, result.ToList()));
                }              
            }
            catch
            {
            }
        }
        #endregion

        #region Override Methods
        public override void OnPause()
        {
            base.OnPause();
            // Only the acknowledge page has the comment box, so other pages skip this. The text
            // goes to the application's Alert, not to the activity's copy.
            if (index == 0)
            {
                ((MyApplication)this.Activity.Application).Alert.AcknowledgeComment = (this.view.FindViewById<EditText>(Resource.Id.ackComment).Text);
            }
        }
        #endregion
        #region Overriden Methods
        /// <summary>
        /// Reads the date from the picker itself and ignores the separate year, month and day
        /// values. The dialog layout must already exist, since the field is written there.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            this.date = view.DateTime;
            this.layout.FindViewById<EditText>(Resource.Id.contEventDate).Text = view.DateTime.ToShortDateString();
        }
        #endregion
    }
}
