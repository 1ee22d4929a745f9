/*
 * Builds a summary panel of savings, item counts and a comment pie chart inside an Android support
 * fragment, then offers a popup table and a PDF export of the same rows. OnCreate caches the
 * screen size and creates the business-logic helpers. OnCreateView inflates the layout and starts
 * LoadMARSSummaryData, which awaits the web data and site info and passes the rows to
 * ConvertMarsSummaryWidget. That method either draws the grid and chart through
 * BindMARSSummaryGrid or shows the no-data text, and it stores the rows in marsCommentsForPdf.
 * RefreshMARSSummary filters the full marsComments by the sites behind a chart id and runs the
 * same path again. The export icon opens a portfolio or site popup depending on siteRefNo, and
 * only the popup's own icon writes the PDF, from the commentsList that popup just built.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;

using Android.Views;
using Android.Widget;
using Com.Telerik.Widget.Chart.Engine.ChartAreas;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.PieChart;

using EDGE4App.Droid.Helpers;
using TorreRa.CommonBL;
using TorreRa.Helpers;
using TorreRa.Models;
using TorreRa.Mars;
using Java.Lang;
using Java.Util;

namespace EDGE4App.Droid
{
 /// <summary>
 /// portfolioId, dateOfInterest and siteRefNo are set by the host before the view is created. An
 /// empty siteRefNo selects portfolio-wide behaviour throughout. A non-empty one switches the
 /// refresh, the popup and the PDF to that single site.
 /// </summary>
 public class MarsSummaryFragment : Android.Support.V4.App.Fragment
{

	/// <summary>
	/// Working list reused by RefreshMARSSummary. It is cleared before each filtered rebuild, so
	/// rows from an earlier chart selection do not carry over into the next one.
	/// </summary>
	List<usp_EDGE4_GetPortfolioMARSSummaryInfo_Result> commentsOnPieChart = new List<usp_EDGE4_GetPortfolioMARSSummaryInfo_Result>();
	public string returnMessage = string.Empty;
	/// <summary>
	/// Java list that InitData fills with one MonthResult per comment group and that becomes the
	/// pie series data. It is replaced with a new list on each bind, not appended to.
	/// </summary>
	Java.Util.ArrayList monthResults;
	public string portfolioId { get; set; }
	public string dateOfInterest { get; set; }
	public string siteRefNo { get; set; }
	TorreRa.WebApiCall objWebApi = new TorreRa.WebApiCall();
    /// <summary>
    /// Full, unfiltered rows from the last LoadMARSSummaryData call. RefreshMARSSummary always
    /// filters from this list, so a refresh that arrives before the load completes finds it null;
    /// the exception is caught and nothing is redrawn.
    /// </summary>
    private IList<usp_EDGE4_GetPortfolioMARSSummaryInfo_Result> marsComments;
    /// <summary>
    /// Rows last passed to ConvertMarsSummaryWidget, which may be a filtered subset. The popups
    /// convert these rather than marsComments, so the table and PDF follow the current chart
    /// selection.
    /// </summary>
    private IList<usp_EDGE4_GetPortfolioMARSSummaryInfo_Result> marsCommentsForPdf;
	Android.Util.DisplayMetrics metrics = new Android.Util.DisplayMetrics();
	Java.Util.ArrayList commentResults;

	/// <summary>
	/// Site-wise rows built each time a popup opens. MARSSummaryPDF reads this field, so it exports
	/// whatever the most recently opened popup produced.
	/// </summary>
	IList<MarsWidgetDataSitesModel> commentsList;
	MarsWidgetBL objMarBL;
	/// <summary>
	/// Screen size in pixels, captured once in OnCreate. Both popups size themselves as fractions
	/// of these two values.
	/// </summary>
	private int widthInpx;
	private int heightInpx;
	public ViewGroup rootView;
	public int DonutChartId { get; set; }

	/// <summary>
	/// Replaced with a new instance every time BindMARSSummaryGrid rebuilds the chart.
	/// </summary>
	public ChartTooltipBehavior tooltipBehaviorMars;
	CommonBL objCommonBL;
	/// <summary>
	/// Site detail rows loaded together with the summary. Only the site popup's list and the site
	/// branch of the PDF use them.
	/// </summary>
	private List<MARSSiteInfoDisplayModel> MARSSiteInfoDisplayModels;

	/// <summary>
	/// Activity is attached by the time OnCreate runs, so the display metrics can be read here. The
	/// two helpers must exist before OnCreateView starts the load that uses them.
	/// </summary>
	public override void OnCreate(Bundle savedInstanceState)
		{
			
			base.OnCreate(savedInstanceState);
			Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
			widthInpx = metrics.WidthPixels;
			heightInpx = metrics.HeightPixels;
			objCommonBL = new CommonBL();
			objMarBL = new MarsWidgetBL();
		}

	/// <summary>
	/// Inflates the layout without attaching it to container, because the fragment manager attaches
	/// the returned view. The load is started but not awaited, so this returns before any data
	/// arrives and the table is filled in later when the awaits resume.
	/// </summary>
	public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
	{

		base.OnCreateView(inflater, container, savedInstanceState);
		rootView = (ViewGroup)inflater.Inflate(Resource.Layout.fragment_marsSummary, container, false);

		ImageView exportMARSSummary = (ImageView)rootView.FindViewById(Resource.Id.Image_exportMARSSummary);
		exportMARSSummary.Click += exportMARSSummary_click;
		LoadMARSSummaryData(dateOfInterest);
		return rootView;
	}

	/// <summary>
	/// Declared async void so OnCreateView can start it without waiting; callers get no completion
	/// signal. The dialog is neither cancelable nor dismissed by an outside touch, so it blocks
	/// input across both awaits. Every path after the try dismisses it.
	/// </summary>
	public async void LoadMARSSummaryData(string _dateOfInterest)
    {
		ProgressDialog progressDialog = new ProgressDialog(Activity, AlertDialog.ThemeTraditional);
		progressDialog.SetMessage("Please wait...");
		progressDialog.SetCancelable(false);

		progressDialog.SetCanceledOnTouchOutside(false);
		progressDialog.Show();

		try
        {
			
			// Both calls cast Activity to HomeActivity to get loginId, so the fragment must be
			// hosted by that activity. The site-info conversion starts only after the summary call
			// has returned.
			this.marsComments = await objWebApi.MarsSummaryWidgetCall(portfolioId, _dateOfInterest, "", ((HomeActivity)this.Activity).loginId, siteRefNo);
			this.MARSSiteInfoDisplayModels = (await this.objMarBL.ConvertMarsSiteInfoModel(_dateOfInterest, ((HomeActivity)this.Activity).loginId, siteRefNo)).ToList<MARSSiteInfoDisplayModel>();
			// Rendering waits until both awaits finish, so MARSSiteInfoDisplayModels is already
			// filled when the user later opens the site popup.
			this.ConvertMarsSummaryWidget(this.marsComments);

		}
        catch (System.Exception)
        {
        }

		// The host can detach while the awaits are pending, and Activity is then null. The dialog
		// is dismissed and the shared widget counter below is left untouched.
		if (Activity == null)
		{
			progressDialog.Dismiss();
			return;
		}
		// Raises the application-wide WidgetCount by one, but never past WidgetNo. With WidgetNo 4
		// and WidgetCount 3 it becomes 4, and a later load leaves it at 4. This runs whether the
		// load succeeded or threw inside the try.
		if ((Activity.Application as MyApplication).WidgetCount < (Activity.Application as MyApplication).WidgetNo)
			(Activity.Application as MyApplication).WidgetCount = (Activity.Application as MyApplication).WidgetCount + 1;

		progressDialog.Dismiss();
	}

	/// <summary>
	/// Chooses between the bound grid and the no-data message. The no-data state is reached three
	/// ways: null or empty input, a converted model whose IsDataAvailable is false, or any
	/// exception during conversion or binding. Each of these clears the table, shows the message
	/// padded 150 px from the top and makes the export icon unclickable.
	/// </summary>
	private void ConvertMarsSummaryWidget(IList<usp_EDGE4_GetPortfolioMARSSummaryInfo_Result> CommentsBeforeConversion)
    {
		ImageView exportMARSSummary = (ImageView)rootView.FindViewById(Resource.Id.Image_exportMARSSummary);
		TextView NoBalanceAvl = (TextView)rootView.FindViewById(Resource.Id.synopsisNoDataString);
		TableLayout tableLayoutMain = (TableLayout)rootView.FindViewById(Resource.Id.commentsTable);
		try
		{
			// Stored before the emptiness check, so an empty selection also empties what the
			// popups later convert and export.
			this.marsCommentsForPdf = CommentsBeforeConversion;

			if (CommentsBeforeConversion != null && CommentsBeforeConversion.Count > 0)
			{
				MarsWidgetDataModel _marsWidgetModel = objMarBL.ConvertMarsSummaryWidgetObject(CommentsBeforeConversion);
				if (_marsWidgetModel.IsDataAvailable)
				{
					BindMARSSummaryGrid(_marsWidgetModel, tableLayoutMain);
					// Clickable is turned back on here because each no-data path turns it off.
					exportMARSSummary.Clickable = true;
					// Invisible rather than Gone, so the message keeps its space in the layout
					// while the grid is shown.
					NoBalanceAvl.Visibility = ViewStates.Invisible;
				}
				else
				{
					tableLayoutMain.RemoveAllViews();
					NoBalanceAvl.Visibility = ViewStates.Visible;
					NoBalanceAvl.SetPadding(0, 150, 0, 0);
					exportMARSSummary.Clickable = false;
				}
			}
			else
			{
				tableLayoutMain.RemoveAllViews();
				NoBalanceAvl.Visibility = ViewStates.Visible;
				NoBalanceAvl.SetPadding(0, 150, 0, 0);
				exportMARSSummary.Clickable = false;
			}
		}
		catch
		{
			tableLayoutMain.RemoveAllViews();
			NoBalanceAvl.Visibility = ViewStates.Visible;
			NoBalanceAvl.SetPadding(0, 150, 0, 0);
			exportMARSSummary.Clickable = false;

		}
	}

	/// <summary>
	/// Narrows the displayed rows to the sites behind a chart selection. "Pie" resolves sites by
	/// donut chart id, and any other value resolves them by weather-station id within the
	/// portfolio. When siteRefNo is set, the lookup is skipped and the list holds just that site.
	/// If no sites come back, nothing is redrawn and the previous view stays.
	/// </summary>
	public async void RefreshMARSSummary(int Id, string requestWidget)
	{
		try
		{
			if (requestWidget == "Pie")
			{
                List<string> listDonutSites = new List<string>();
                // Convert.ToInt16 throws OverflowException for ids outside the short range. The
                // outer catch absorbs it, leaving the current view unchanged.
                if (string.IsNullOrEmpty(siteRefNo))
                    listDonutSites = await objCommonBL.GetSitesAsPerDonutChartId(Convert.ToInt16(Id));
                else
                    listDonutSites.Add(siteRefNo);

				if (listDonutSites != null && listDonutSites.Count > 0)
				{
					commentsOnPieChart.Clear();
					foreach (string siteRef in listDonutSites)
					{
						if (siteRef != null)
						{
							// The trimmed comparison matches site references that carry padding.
							// Only the first row per site is taken, so a site that appears twice
							// in the list adds its row twice. A site with several rows adds just
							// one.
							var siteData = marsComments.Where(p => p.siterefno.Trim() == siteRef.Trim()).FirstOrDefault();
							if (siteData != null)
								commentsOnPieChart.Add(siteData);
						}
					}
					// A copy is passed, so marsCommentsForPdf holds its own list and a later Clear
					// of commentsOnPieChart does not empty it.
					ConvertMarsSummaryWidget(commentsOnPieChart.ToList());
				}
			}
			else
			{
				IList<string> listWeatherStationSites = new List<string>();
				if (string.IsNullOrEmpty(siteRefNo))
					listWeatherStationSites = await objCommonBL.GetSitesBasedonWeatherStationId(Convert.ToInt32(Id), Convert.ToInt32(portfolioId), ((HomeActivity)this.Activity).loginId);
				else
					listWeatherStationSites.Add(siteRefNo);

				if (listWeatherStationSites != null && listWeatherStationSites.Count > 0)
				{
					commentsOnPieChart.Clear();
					foreach (string siteRef in listWeatherStationSites)
					{
						// Unlike the pie branch, every row matching each site is added, not just
						// the first.
						commentsOnPieChart.AddRange(marsComments.Where(p => p.siterefno.Trim() == siteRef.Trim()).ToList());
					}
					// Here the shared list itself is passed, so marsCommentsForPdf refers to
					// commentsOnPieChart and changes when the next refresh clears and refills it.
					ConvertMarsSummaryWidget(commentsOnPieChart);
				}
			}
		}
		catch (System.Exception ex)
		{
			var exception = ex.Message;
		}
	}

	/// <summary>
	/// Rebuilds the table from scratch at fixed indexes 0 to 5: savings captions, savings values,
	/// item captions, item counts, the comments heading, and either the pie chart with its legend
	/// or a no-data row. All sizes are fractions of the table's and root view's measured size, so
	/// they come out as 0 if this runs before layout has measured them.
	/// </summary>
	public void BindMARSSummaryGrid(MarsWidgetDataModel marsWidgetModel, TableLayout tableLayoutMain)
	{
		try
		{

			// The caption uses the device's current month and two-digit year, not dateOfInterest.
			// Convert.ToDateTime on a DateTime returns the same value.
			this.rootView.FindViewById<TextView>(Resource.Id.synopsisOfString).Text = string.Format("As of {0}", Convert.ToDateTime(DateTime.Now).ToString("MMM yy"));

			tableLayoutMain.RemoveAllViews();
			TableLayout.LayoutParams tableParams = new TableLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.FillParent);
			TableRow.LayoutParams rowParams = new TableRow.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.FillParent);
			TableRow.LayoutParams rowParamsMain = new TableRow.LayoutParams() { Span = 2 };
			TableRow.LayoutParams textViewParams = new TableRow.LayoutParams() { Span = 2 };


			// Column widths are shares of the table width. A 1000 px table gives captions 490,
			// data cells 486, inner spacers 5 and edge spacers 10 px. Convert.ToInt16 rounds half
			// to even and throws above 32767.
			int firstCaption = Convert.ToInt16(tableLayoutMain.Width * 0.49);
			int firstColumn = Convert.ToInt16(tableLayoutMain.Width * 0.486);
			int emptyColumn = Convert.ToInt16(tableLayoutMain.Width * 0.005);
			int emptyColumn1 = Convert.ToInt16(tableLayoutMain.Width * 0.01);
			// Row heights follow the root view's height. At 1200 px, each data cell is 204 px tall
			// and the no-data row is 276 px.
			int DataRowHeight = Convert.ToInt16(rootView.Height * 0.17);
			int DataRow1Height = Convert.ToInt16(rootView.Height * 0.1);
			int noDataRowHeight = Convert.ToInt16(rootView.Height * 0.23);

			#region Savings Pending and Savings acheieved row
			TableRow row1 = new TableRow(base.Activity);
			// The first caption pair sits in its own nested TableLayout, so its widths are
			// measured apart from the outer table's columns.
			TableLayout firstTableRow = new TableLayout(base.Activity);
			TableRow label1Row = new TableRow(base.Activity);

			TextView empView = new TextView(base.Activity);
			empView.SetWidth(5);
			TextView label1 = new TextView(base.Activity);
			label1.Text = "Savings Pending:";
			label1.SetTextColor(Color.ParseColor("#58585A"));
			label1.Gravity = GravityFlags.Left;
			label1.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
			label1.SetWidth(firstCaption);
			TextView emptyView = new TextView(base.Activity);
			emptyView.SetWidth(emptyColumn);
			TextView label2 = new TextView(base.Activity);
			label2.Text = "Savings Achieved:";
			label2.SetTextColor(Color.ParseColor("#58585A"));
			label2.Gravity = GravityFlags.Left;
			label2.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);          
			label2.SetWidth(firstCaption);

			TextView emptyViewLabel = new TextView(base.Activity);
			emptyViewLabel.SetWidth(0);

			label1Row.AddView(empView);
			label1Row.AddView(label1);
			label1Row.AddView(emptyView);
			label1Row.AddView(label2);
			label1Row.AddView(emptyViewLabel);

			firstTableRow.AddView(label1Row);


			// Inserted at explicit index 0. The following rows go to indexes 1 through 5 in order,
			// and each lands at the end because the table was just emptied.
			tableLayoutMain.AddView(firstTableRow, 0);

			TableRow dataRow1 = new TableRow(base.Activity);

			TextView emptyViewData = new TextView(base.Activity);
			emptyViewData.SetWidth(emptyColumn1);

			dataRow1.AddView(emptyViewData);

			TextView dataRow1Column1 = new TextView(base.Activity);
			// The totals arrive as preformatted strings from MarsWidgetBL and are shown as they
			// are.
			dataRow1Column1.Text = marsWidgetModel.SavingsPendingTotal;
			dataRow1Column1.Gravity = GravityFlags.Center;
			dataRow1Column1.SetHeight(DataRowHeight);
			dataRow1Column1.SetWidth(firstColumn);
			dataRow1Column1.SetTextColor(Color.ParseColor("#58585A"));
			dataRow1Column1.SetBackgroundColor(Color.ParseColor("#F1EFF0"));
			dataRow1Column1.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);

			dataRow1.AddView(dataRow1Column1);

			TextView dataRow1emptyColumn1 = new TextView(base.Activity);
			dataRow1emptyColumn1.SetWidth(emptyColumn);

			dataRow1.AddView(dataRow1emptyColumn1);

			TextView dataRow1Column2 = new TextView(base.Activity);
			dataRow1Column2.SetBackgroundColor(Color.ParseColor("#F1EFF0"));
			dataRow1Column2.SetHeight(DataRowHeight);
			dataRow1Column2.SetWidth(firstColumn);
			dataRow1Column2.SetTextColor(Color.ParseColor("#58585A"));
			dataRow1Column2.SetBackgroundColor(Color.ParseColor("#F1EFF0"));
			dataRow1Column2.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
			dataRow1Column2.Text = marsWidgetModel.SavingsAchievedTotal;
			dataRow1Column2.Gravity = GravityFlags.Center;


			dataRow1.AddView(dataRow1Column2);

			TextView dataRow1Column3 = new TextView(base.Activity);
			dataRow1Column3.SetWidth(emptyColumn1);

			dataRow1.AddView(dataRow1Column3);


			tableLayoutMain.AddView(dataRow1, 1);
			#endregion

			#region Open Items and Closed items row
			TableRow TrRowCaption2 = new TableRow(base.Activity);
			TextView emptyContent1 = new TextView(base.Activity);
			emptyContent1.SetWidth(emptyColumn1);

			TextView Column1 = new TextView(base.Activity);
			Column1.Text = "Open Items:";
			Column1.SetTextColor(Color.ParseColor("#58585A"));
			Column1.Gravity = GravityFlags.Left;
			Column1.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
			Column1.SetWidth(firstColumn);

			TextView emptyContent2 = new TextView(base.Activity);
			emptyContent2.SetWidth(emptyColumn);

			TextView Column2 = new TextView(base.Activity);
			Column2.Text = "Closed Items:";
			Column2.SetTextColor(Color.ParseColor("#58585A"));
			Column2.Gravity = GravityFlags.Left;
			Column2.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
			Column2.SetWidth(firstColumn);

			TextView Column3 = new TextView(base.Activity);
			Column3.SetWidth(emptyColumn);



			TrRowCaption2.AddView(emptyContent1);
			TrRowCaption2.AddView(Column1);
			TrRowCaption2.AddView(emptyContent2);
			TrRowCaption2.AddView(Column2);
			TrRowCaption2.AddView(Column3);

			tableLayoutMain.AddView(TrRowCaption2, 2);

			TableRow dataRow2 = new TableRow(base.Activity);
			TextView empty1 = new TextView(base.Activity);
			empty1.SetWidth(emptyColumn1);

			dataRow2.AddView(empty1);

			TextView dataRow2Column1 = new TextView(base.Activity);
			dataRow2Column1.SetBackgroundColor(Color.ParseColor("#F1EFF0"));
			dataRow2Column1.SetTextColor(Color.ParseColor("#58585A"));
			dataRow2Column1.SetBackgroundColor(Color.ParseColor("#F1EFF0"));
			dataRow2Column1.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
			dataRow2Column1.Text = marsWidgetModel.OpenItemsCount;
			dataRow2Column1.SetHeight(DataRowHeight);
			dataRow2Column1.SetWidth(firstColumn);
			dataRow2Column1.Gravity = GravityFlags.Center;

			dataRow2.AddView(dataRow2Column1);

			TextView dataRow2emptyColumn1 = new TextView(base.Activity);
			dataRow2emptyColumn1.SetWidth(emptyColumn);

			dataRow2.AddView(dataRow2emptyColumn1);


			TextView dataRow2Column2 = new TextView(base.Activity);
			dataRow2Column2.SetTextColor(Color.ParseColor("#58585A"));
			dataRow2Column2.SetBackgroundColor(Color.ParseColor("#F1EFF0"));
			dataRow2Column2.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
			dataRow2Column2.Text = marsWidgetModel.ClosedItemsCount;
			dataRow2Column2.SetHeight(DataRowHeight);
			dataRow2Column2.SetWidth(firstColumn);
			dataRow2Column2.Gravity = GravityFlags.Center;
			dataRow2.AddView(dataRow2Column2);


			TextView dataRow2emptyColumn3 = new TextView(base.Activity);
			dataRow2emptyColumn3.SetWidth(emptyColumn1);

			dataRow2.AddView(dataRow2emptyColumn3);

			tableLayoutMain.AddView(dataRow2, 3);
			#endregion

			#region Mars Comments
			TableRow TrRowCaption3 = new TableRow(base.Activity);

			TextView captionEmptyContent1 = new TextView(base.Activity);
			captionEmptyContent1.SetWidth(emptyColumn1);

			TextView Comments = new TextView(base.Activity);
			Comments.Text = "MARS Comments";
			TableRow.LayoutParams rowParams1 = new TableRow.LayoutParams() { Span = 4 };
			Comments.SetTextColor(Color.ParseColor("#58585A"));
			Comments.Gravity = GravityFlags.Left;
			Comments.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);

			TrRowCaption3.AddView(captionEmptyContent1);
			TrRowCaption3.AddView(Comments);

			tableLayoutMain.AddView(TrRowCaption3, 4);

			IList<MarsComments> commentsList = marsWidgetModel.CommentsList;



			// The chart block is built only when the model reports comment data. Otherwise a
			// single message row spanning five columns takes index 5.
			if (marsWidgetModel.IsMarsCommentsDataAvailable)
			{
				// donLayout holds the pie chart across three columns and labelLinearLayout the
				// legend across two. Both are placed side by side in one table row.
				LinearLayout donLayout = new LinearLayout(base.Activity);
				donLayout.Orientation = Orientation.Vertical;

				TableRow.LayoutParams trparams1 = new TableRow.LayoutParams();
				trparams1.Span = 3;
				donLayout.LayoutParameters = trparams1;

				LinearLayout labelLinearLayout = new LinearLayout(base.Activity);
				labelLinearLayout.Orientation = Orientation.Vertical;

				TableRow.LayoutParams trparams2 = new TableRow.LayoutParams();
				trparams2.Gravity = GravityFlags.Right;
				trparams2.Span = 2;
				labelLinearLayout.LayoutParameters = trparams2;

				TableRow rowDonLayoutValues = new TableRow(base.Activity);

				// One legend entry per comment group: a 15 dp coloured square next to the
				// CommentBy text, each in its own small TableLayout stacked vertically.
				for (int i = 0; i < commentsList.Count; i++)
				{
					TableLayout tableLayParent = new TableLayout(base.Activity);
					TableRow.LayoutParams chillistParams = new TableRow.LayoutParams();
					TableRow rowDonLayout = new TableRow(base.Activity);
					TextView txtDon = new TextView(base.Activity);

					TextView txtDonVal = new TextView(base.Activity);
					txtDonVal.Text = commentsList[i].CommentBy;
					txtDonVal.SetTextColor(Color.ParseColor("#58585A"));
					txtDonVal.Gravity = GravityFlags.Left;
					txtDonVal.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);

					// The square gets RGB(0,168,225) when CommentBy starts with "E", otherwise
					// RGB(255,182,15). An empty CommentBy makes Substring throw, and the outer
					// catch then leaves the table partly built.
					if (txtDonVal.Text.Substring(0, 1) == "E")
						txtDon.SetBackgroundColor(Color.Rgb(0, 168, 225));
					else
						txtDon.SetBackgroundColor(Color.Rgb(255, 182, 15));

					// Converts 15 dp to pixels, adding 0.5 before truncation to round. At density
					// 2.0 that is (int)30.5 = 30 px; at 1.5 it is (int)23.0 = 23 px.
					txtDon.SetWidth((int)(15 * this.Resources.DisplayMetrics.Density + 0.5f));
					txtDon.SetHeight((int)(15 * this.Resources.DisplayMetrics.Density + 0.5f));
					txtDonVal.SetWidth(200);
					chillistParams.Gravity = GravityFlags.CenterVertical;
					// The same LayoutParams instance is given to both the text and the square.
					// Both need centre-vertical gravity, so sharing it gives them identical
					// settings.
					txtDonVal.LayoutParameters = chillistParams;
					chillistParams.Gravity = GravityFlags.CenterVertical;
					txtDon.LayoutParameters = chillistParams;
					txtDonVal.SetPadding(5, 1, 0, 1);
					rowDonLayout.AddView(txtDon);
					rowDonLayout.AddView(txtDonVal);

					tableLayParent.AddView(rowDonLayout);

					labelLinearLayout.AddView(tableLayParent);
				}

				// InitData must run before converter.Data is assigned, since it replaces
				// monthResults with the new comment groups.
				InitData(marsWidgetModel.CommentsList);

				DashboardConverter converter = new DashboardConverter();
				RadPieChartView chartView = new RadPieChartView(base.Activity);
				// Slice sizes come from MonthResult.Result, because any property name other than
				// "Month" selects Result.
				converter.ValueBinding = new MonthResultDataBinding("Result");
				converter.Data = monthResults;




				// The two styles are listed in this order. The first uses the same RGB as the "E"
				// legend squares and the second the same as the others.
				SliceStyle Sliceyellow = new SliceStyle();
				Sliceyellow.FillColor = (int)Android.Graphics.Color.Rgb(0, 168, 225);

				SliceStyle Sliceblue = new SliceStyle();
				Sliceblue.FillColor = (int)Android.Graphics.Color.Rgb(255, 182, 15);

				List<SliceStyle> chartStyle = new List<SliceStyle>();
				chartStyle.Add(Sliceyellow);
				chartStyle.Add(Sliceblue);
				converter.SliceStyles = chartStyle;
				// The pie starts at 270 degrees and sweeps the full 360.
				converter.AngleRange = new AngleRange(270, 360);

				tooltipBehaviorMars = new ChartTooltipBehavior(base.Activity);
				tooltipBehaviorMars.SetContentAdapter(new EDGE4App.Droid.Helpers.ContentAdapterMARSSummary(base.Activity, 0));
				tooltipBehaviorMars.ApplyDefaultStyles = false;
				chartView.Behaviors.Add(tooltipBehaviorMars);

				chartView.Series.Add(converter);
				donLayout.AddView(chartView);

				rowDonLayoutValues.AddView(donLayout);
				rowDonLayoutValues.AddView(labelLinearLayout);

				// Index 5 puts the chart row directly after the "MARS Comments" heading inserted
				// at index 4.
				tableLayoutMain.AddView(rowDonLayoutValues, 5);
			}
			else
			{
				// This inner catch stops a failure in the fallback row from reaching the outer
				// handler.
				try
				{
					TableRow data = new TableRow(base.Activity);
					TextView dataNoData = new TextView(base.Activity);
					TableRow.LayoutParams dataRowParams = new TableRow.LayoutParams();
					dataRowParams.Gravity = GravityFlags.CenterVertical;
					dataNoData.Text = "MARS Comments data unavailable";
					dataNoData.Gravity = GravityFlags.Center;
					dataNoData.SetTextColor(Color.ParseColor("#58585A"));
					dataNoData.Gravity = GravityFlags.Center;
					dataNoData.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
					dataRowParams.Span = 5;
					dataNoData.SetHeight(noDataRowHeight);

					dataNoData.LayoutParameters = dataRowParams;

					data.AddView(dataNoData);
					tableLayoutMain.AddView(data, 5);
				}
				catch (System.Exception)
				{

				}
			}
			#endregion
		}
		catch (System.Exception)
		{
		}
	}

	#region exportMARSSummary_click
	/// <summary>
	/// Without siteRefNo the portfolio popup opens with the per-site table. With a site, the site
	/// popup adds a chart layout and a site-info list below the same table.
	/// </summary>
	void exportMARSSummary_click(object sender, EventArgs e)
	{
		try
		{
			ImageView imageClick = sender as ImageView;
			if (string.IsNullOrEmpty(siteRefNo))
				Portfolio_popup(imageClick);
			else
				Site_popup(imageClick);
		}
		catch (System.Exception ex)
		{
			var exception = ex.Message;
		}
	}
	#endregion

	#region Portfolio_popup
	/// <summary>
	/// Builds a scrolling popup 85% of the screen in each direction. It holds a title row with its
	/// own PDF icon, an as-of row, a header row and one row per site. commentsList is recomputed
	/// from marsCommentsForPdf on every open, and MARSSummaryPDF later exports exactly that list.
	/// </summary>
	private void Portfolio_popup(ImageView imageClick)
	{
		ScrollView vertical = new ScrollView(base.Activity);
		vertical.SetBackgroundColor(Color.ParseColor("#FFFFFF"));
		PopupWindow dayPop = new PopupWindow(base.Activity);
		#region Popup Dimensions
		// Done before any view work, so the PDF icon inside the popup always sees the site-wise
		// rows of the current selection.
		commentsList = objMarBL.ConvertMarSummaryWidgetObjectSiteWise(marsCommentsForPdf);
		// On a 1080×1920 screen the popup is 918×1632 px.
		int popViewWidth = Convert.ToInt16(widthInpx * 0.85);
		int popViewHeight = Convert.ToInt16(heightInpx * 0.85);

		dayPop.Width = popViewWidth;
		dayPop.Height = popViewHeight;
		// Walks twelve parents up from the clicked icon to reach the LinearLayout used as the
		// anchor. The host layout must keep the icon exactly that deep, or the cast fails.
		LinearLayout anchorLayout = (LinearLayout)imageClick.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent;

		// Offsets are 10% of the anchor's width and 4% of its height.
		int popUpOffSetX = Convert.ToInt16(anchorLayout.Width * 0.10);
		int popUpOffSetY = Convert.ToInt16(anchorLayout.Height * 0.04);

		// Columns as shares of the popup width: site name 30%, each of the four value columns 14%,
		// and dividers 2%. At 918 px that gives 275, 129 and 18 px.
		short firstColumnWidth = Convert.ToInt16(dayPop.Width * 0.30);
		short winFirstColumnWidth = Convert.ToInt16(dayPop.Width * 0.14);
		short winSecondColumnWidth = Convert.ToInt16(dayPop.Width * 0.14);
		short winThirdColumnWidth = Convert.ToInt16(dayPop.Width * 0.14);
		short winFourthColumnWidth = Convert.ToInt16(dayPop.Width * 0.14);
		short dividerColumnWidth = Convert.ToInt16(dayPop.Width * 0.02);
		#endregion

		Android.Graphics.Drawables.GradientDrawable gd = new Android.Graphics.Drawables.GradientDrawable();
		gd.SetColor(Color.White);
		gd.SetStroke(1, Color.Black);

		TableRow.LayoutParams emptyParams = new TableRow.LayoutParams();
		emptyParams.SetMargins(10, 0, 0, 0);

		TableRow.LayoutParams emptyParams1 = new TableRow.LayoutParams();
		emptyParams1.SetMargins(10, 0, 0, 0);

		TableLayout tabLay = new TableLayout(base.Activity);
		TableRow tabLay1 = new TableRow(base.Activity);
		TextView tabLay3 = new TextView(base.Activity);
		tabLay3.Text = "MARS Summary";
		tabLay3.SetTextColor(Color.ParseColor("#58585A"));
		tabLay3.Gravity = GravityFlags.Left;
		tabLay3.SetTextSize(Android.Util.ComplexUnitType.Sp, 20);
		tabLay3.SetPadding(2, 2, 2, 0);
		TableRow.LayoutParams testParams = new TableRow.LayoutParams();
		testParams.Span = 8;
		testParams.SetMargins(8, 0, 0, 0);

		tabLay3.LayoutParameters = testParams;

		ImageView exportMARSSummaryForcom = new ImageView(base.Activity);
		exportMARSSummaryForcom.SetImageDrawable(Android.Support.V4.Content.ContextCompat.GetDrawable(base.Activity, Resource.Drawable.pdfexport_button));
		// The popup's own PDF icon. The fragment's icon only opens this popup, so every export
		// goes through a popup that has just rebuilt commentsList.
		exportMARSSummaryForcom.Click += download_MARSSummaryPDF;

		// 30 dp square icon, right-aligned, with 10 dp right and 5 dp top margins, each converted
		// with the same +0.5 rounding used for the legend squares.
		TableRow.LayoutParams linearParams = new TableRow.LayoutParams((int)(30 * this.Resources.DisplayMetrics.Density + 0.5f), (int)(30 * this.Resources.DisplayMetrics.Density + 0.5f));
		linearParams.Gravity = GravityFlags.Right;
		linearParams.RightMargin = (int)(10 * this.Resources.DisplayMetrics.Density + 0.5f);
		linearParams.TopMargin = (int)(5 * this.Resources.DisplayMetrics.Density + 0.5f);

		exportMARSSummaryForcom.LayoutParameters = linearParams;
		tabLay3.SetHeight((int)(40 * this.Resources.DisplayMetrics.Density + 0.5f));

		tabLay1.AddView(tabLay3);
		tabLay1.AddView(exportMARSSummaryForcom);

		// Rows go in at fixed indexes: title 0, as-of 1, header 2, then site rows from 3.
		tabLay.AddView(tabLay1, 0);

		tabLay1.SetBackgroundColor(Color.ParseColor("#E7F1FB"));




		TableRow asOfRow = new TableRow(base.Activity);
		asOfRow.SetBackgroundColor(Color.ParseColor("#E7F1FB"));
		TextView asOf = new TextView(base.Activity);
		asOf.Text = string.Format("As of {0}", Convert.ToDateTime(DateTime.Now).ToString("MMM yy"));
		asOf.SetTextColor(Color.ParseColor("#58585A"));
		asOf.SetTextSize(Android.Util.ComplexUnitType.Dip, 16);
		asOf.SetWidth(100);
		TableRow.LayoutParams emptyParamsaas = new TableRow.LayoutParams();
		emptyParamsaas.SetMargins(10, 0, 0, 10);

		asOf.LayoutParameters = emptyParamsaas;
		asOf.Gravity = GravityFlags.Left;

		asOfRow.AddView(asOf);
		tabLay.AddView(asOfRow, 1);

		TableRow TA = new TableRow(base.Activity);
		TA.SetBackgroundColor(Color.ParseColor("#E7F1FB"));
		TextView siteNameHeader = new TextView(base.Activity);
		siteNameHeader.Text = "Site Name";
		siteNameHeader.SetTextColor(Color.ParseColor("#58585A"));
		siteNameHeader.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
		siteNameHeader.SetWidth(50);
		// emptyParams and emptyParams1 are separate instances with the same 10 px left margin.
		// emptyParams1 is also shared by every data cell in the loop below.
		siteNameHeader.LayoutParameters = emptyParams;
		siteNameHeader.Gravity = GravityFlags.Left;

		TextView column1Empty = new TextView(base.Activity);
		column1Empty.Text = "";
		column1Empty.SetWidth(dividerColumnWidth);

		TextView savingsPendingHeader = new TextView(base.Activity);
		savingsPendingHeader.Text = "Savings Pending";
		savingsPendingHeader.SetWidth(winFirstColumnWidth);
		savingsPendingHeader.SetTextColor(Color.ParseColor("#58585A"));
		savingsPendingHeader.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
		savingsPendingHeader.Gravity = GravityFlags.Left;
		savingsPendingHeader.LayoutParameters = emptyParams1;

		TextView column2Empty = new TextView(base.Activity);
		column2Empty.Text = "";
		column2Empty.SetWidth(dividerColumnWidth);

		TextView openItemsHeader = new TextView(base.Activity);
		openItemsHeader.Text = "Open Items";
		openItemsHeader.SetWidth(winThirdColumnWidth);
		openItemsHeader.SetTextColor(Color.ParseColor("#58585A"));
		openItemsHeader.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
		openItemsHeader.Gravity = GravityFlags.Left;
		openItemsHeader.LayoutParameters = emptyParams1;

		TextView secondcolumn = new TextView(base.Activity);
		secondcolumn.Text = "Savings Achieved";
		secondcolumn.SetWidth(winSecondColumnWidth);
		secondcolumn.SetTextColor(Color.ParseColor("#58585A"));
		secondcolumn.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
		secondcolumn.Gravity = GravityFlags.Left;
		secondcolumn.LayoutParameters = emptyParams1;

		TextView thirdcolumn2 = new TextView(base.Activity);
		thirdcolumn2.Text = "";
		thirdcolumn2.SetWidth(dividerColumnWidth);

		TextView thirdcolumn3 = new TextView(base.Activity);
		thirdcolumn3.Text = "";
		thirdcolumn3.SetWidth(dividerColumnWidth);

		TextView closedItemsHeader = new TextView(base.Activity);
		closedItemsHeader.Text = "Closed Items";
		closedItemsHeader.SetWidth(winFourthColumnWidth);
		closedItemsHeader.SetTextColor(Color.ParseColor("#58585A"));
		closedItemsHeader.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
		closedItemsHeader.Gravity = GravityFlags.Left;
		closedItemsHeader.LayoutParameters = emptyParams1;

		TA.SetBackgroundColor(Color.ParseColor("#E7F1FB"));

		TA.AddView(siteNameHeader);
		TA.AddView(column1Empty);
		TA.AddView(savingsPendingHeader);
		TA.AddView(column2Empty);
		TA.AddView(openItemsHeader);
		TA.AddView(thirdcolumn2);
		TA.AddView(secondcolumn);
		TA.AddView(thirdcolumn3);
		TA.AddView(closedItemsHeader);

		tabLay.AddView(TA, 2);

		// One row per site-wise entry, and entry n lands at index n + 3 below the three header
		// rows. An empty commentsList gives a popup with headers only.
		for (int TaC = 0; TaC < commentsList.Count; TaC++)
		{
			TableRow TA1 = new TableRow(base.Activity);
			// Minimum 80 px height leaves room for site names wrapped to the two-line limit.
			TA1.SetMinimumHeight(80);
			TextView siteName = new TextView(base.Activity);

			siteName.Text = commentsList[TaC].SiteName;
			siteName.SetMaxLines(2);
			siteName.SetTextColor(Color.ParseColor("#58585A"));
			siteName.Gravity = GravityFlags.Left;
			siteName.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
			siteName.LayoutParameters = emptyParams1;
			siteName.SetWidth(firstColumnWidth);

			TextView column1 = new TextView(base.Activity);
			column1.Text = "";
			column1.SetWidth(dividerColumnWidth);

			TextView savingsPending = new TextView(base.Activity);
			savingsPending.Text = commentsList[TaC].SavingsPendingTotal;
			savingsPending.SetTextColor(Color.ParseColor("#58585A"));
			savingsPending.Gravity = GravityFlags.Left;
			savingsPending.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
			savingsPending.LayoutParameters = emptyParams1;
			savingsPending.SetWidth(winFirstColumnWidth);

			TextView column2 = new TextView(base.Activity);
			column2.Text = "";
			column2.SetWidth(dividerColumnWidth);

			TextView openItems = new TextView(base.Activity);
			openItems.Text = commentsList[TaC].OpenItemsCount;
			openItems.SetTextColor(Color.ParseColor("#58585A"));
			openItems.Gravity = GravityFlags.Left;
			openItems.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
			openItems.LayoutParameters = emptyParams1;
			openItems.SetWidth(winThirdColumnWidth);

			TextView column3 = new TextView(base.Activity);
			column3.Text = "";
			column3.SetWidth(dividerColumnWidth);

			TextView secondColumn1 = new TextView(base.Activity);
			secondColumn1.Text = commentsList[TaC].SavingsAchievedTotal;
			secondColumn1.SetTextColor(Color.ParseColor("#58585A"));
			secondColumn1.Gravity = GravityFlags.Left;
			secondColumn1.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
			secondColumn1.LayoutParameters = emptyParams1;
			secondColumn1.SetWidth(winSecondColumnWidth);

			TextView column4 = new TextView(base.Activity);
			column4.Text = "";
			column4.SetWidth(dividerColumnWidth);

			TextView closedItems = new TextView(base.Activity);
			closedItems.Text = commentsList[TaC].ClosedItemsCount;
			closedItems.SetTextColor(Color.ParseColor("#58585A"));
			closedItems.Gravity = GravityFlags.Left;
			closedItems.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
			closedItems.LayoutParameters = emptyParams1;
			closedItems.SetWidth(winFourthColumnWidth);

			TextView column5 = new TextView(base.Activity);
			column5.Text = "";
			column5.SetWidth(dividerColumnWidth);

			TA1.AddView(siteName);
			TA1.AddView(column1);
			TA1.AddView(savingsPending);
			TA1.AddView(column2);
			TA1.AddView(openItems);
			TA1.AddView(column3);
			TA1.AddView(secondColumn1);
			TA1.AddView(column4);
			TA1.AddView(closedItems);
			TA1.AddView(column5);

			tabLay.AddView(TA1, TaC + 3);
		}

		vertical.AddView(tabLay);

		#region Popup size
		dayPop.ContentView = vertical;

		dayPop.OutsideTouchable = true;
		dayPop.Touchable = true;
		// Shown over the anchor layout, offset by the values computed above.
		dayPop.ShowAtLocation(anchorLayout, GravityFlags.AxisPullAfter, popUpOffSetX, popUpOffSetY);
		#endregion
	}
	#endregion

	#region Site_popup
	/// <summary>
	/// Same table as Portfolio_popup but 90% of the screen wide, inside a non-scrolling vertical
	/// LinearLayout. Below the table come the inflated chart layout and a ListView of
	/// MARSSiteInfoDisplayModels.
	/// </summary>
	private void Site_popup(ImageView imageClick)
	{
		LinearLayout vertical = new LinearLayout(base.Activity);
		vertical.SetBackgroundColor(Color.ParseColor("#FFFFFF"));
		vertical.Orientation = Orientation.Vertical;
		PopupWindow dayPop = new PopupWindow(base.Activity);
		#region Popup Dimensions
		commentsList = objMarBL.ConvertMarSummaryWidgetObjectSiteWise(marsCommentsForPdf);
		// On a 1080 px wide screen this is 972 px, making the columns 292, 136 and 19 px.
		int popViewWidth = Convert.ToInt16(widthInpx * 0.9);
		int popViewHeight = Convert.ToInt16(heightInpx * 0.85);

		dayPop.Width = popViewWidth;
		dayPop.Height = popViewHeight;
		LinearLayout anchorLayout = (LinearLayout)imageClick.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent;

		// The horizontal offset is 5% here, against 10% in the portfolio popup.
		int popUpOffSetX = Convert.ToInt16(anchorLayout.Width * 0.05);
		int popUpOffSetY = Convert.ToInt16(anchorLayout.Height * 0.04);

		short firstColumnWidth = Convert.ToInt16(dayPop.Width * 0.30);
		short winFirstColumnWidth = Convert.ToInt16(dayPop.Width * 0.14);
		short winSecondColumnWidth = Convert.ToInt16(dayPop.Width * 0.14);
		short winThirdColumnWidth = Convert.ToInt16(dayPop.Width * 0.14);
		short winFourthColumnWidth = Convert.ToInt16(dayPop.Width * 0.14);
		short dividerColumnWidth = Convert.ToInt16(dayPop.Width * 0.02);
		#endregion

		Android.Graphics.Drawables.GradientDrawable gd = new Android.Graphics.Drawables.GradientDrawable();
		gd.SetColor(Color.White);
		gd.SetStroke(1, Color.Black);

		TableRow.LayoutParams emptyParams = new TableRow.LayoutParams();
		emptyParams.SetMargins(10, 0, 0, 0);

		TableRow.LayoutParams emptyParams1 = new TableRow.LayoutParams();
		emptyParams1.SetMargins(10, 0, 0, 0);

		TableLayout tabLay = new TableLayout(base.Activity);
		TableRow tabLay1 = new TableRow(base.Activity);
		TextView tabLay3 = new TextView(base.Activity);
		tabLay3.Text = "MARS Summary";
		tabLay3.SetTextColor(Color.ParseColor("#58585A"));
		tabLay3.Gravity = GravityFlags.Left;
		tabLay3.SetTextSize(Android.Util.ComplexUnitType.Sp, 20);
		tabLay3.SetPadding(2, 2, 2, 0);
		TableRow.LayoutParams testParams = new TableRow.LayoutParams();
		testParams.Span = 8;
		testParams.SetMargins(8, 0, 0, 0);

		tabLay3.LayoutParameters = testParams;

		ImageView exportMARSSummaryForcom = new ImageView(base.Activity);
		exportMARSSummaryForcom.SetImageDrawable(Android.Support.V4.Content.ContextCompat.GetDrawable(base.Activity, Resource.Drawable.pdfexport_button));
		exportMARSSummaryForcom.Click += download_MARSSummaryPDF;

		TableRow.LayoutParams linearParams = new TableRow.LayoutParams((int)(30 * this.Resources.DisplayMetrics.Density + 0.5f), (int)(30 * this.Resources.DisplayMetrics.Density + 0.5f));
		linearParams.Gravity = GravityFlags.Right;
		linearParams.RightMargin = (int)(10 * this.Resources.DisplayMetrics.Density + 0.5f);
		linearParams.TopMargin = (int)(5 * this.Resources.DisplayMetrics.Density + 0.5f);

		exportMARSSummaryForcom.LayoutParameters = linearParams;
		tabLay3.SetHeight((int)(40 * this.Resources.DisplayMetrics.Density + 0.5f));

		tabLay1.AddView(tabLay3);
		tabLay1.AddView(exportMARSSummaryForcom);

		tabLay.AddView(tabLay1, 0);

		tabLay1.SetBackgroundColor(Color.ParseColor("#E7F1FB"));




		TableRow asOfRow = new TableRow(base.Activity);
		asOfRow.SetBackgroundColor(Color.ParseColor("#E7F1FB"));
		TextView asOf = new TextView(base.Activity);
		asOf.Text = string.Format("As of {0}", Convert.ToDateTime(DateTime.Now).ToString("MMM yy"));
		asOf.SetTextColor(Color.ParseColor("#58585A"));
		asOf.SetTextSize(Android.Util.ComplexUnitType.Dip, 16);
		asOf.SetWidth(100);
		TableRow.LayoutParams emptyParamsaas = new TableRow.LayoutParams();
		emptyParamsaas.SetMargins(10, 0, 0, 10);

		asOf.LayoutParameters = emptyParamsaas;
		asOf.Gravity = GravityFlags.Left;

		asOfRow.AddView(asOf);
		tabLay.AddView(asOfRow, 1);

		TableRow TA = new TableRow(base.Activity);
		TA.SetBackgroundColor(Color.ParseColor("#E7F1FB"));
		TextView siteNameHeader = new TextView(base.Activity);
		siteNameHeader.Text = "Site Name";
		siteNameHeader.SetTextColor(Color.ParseColor("#58585A"));
		siteNameHeader.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
		siteNameHeader.SetWidth(50);
		siteNameHeader.LayoutParameters = emptyParams;
		siteNameHeader.Gravity = GravityFlags.Left;

		TextView column1Empty = new TextView(base.Activity);
		column1Empty.Text = "";
		column1Empty.SetWidth(dividerColumnWidth);

		TextView savingsPendingHeader = new TextView(base.Activity);
		savingsPendingHeader.Text = "Savings Pending";
		savingsPendingHeader.SetWidth(winFirstColumnWidth);
		savingsPendingHeader.SetTextColor(Color.ParseColor("#58585A"));
		savingsPendingHeader.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
		savingsPendingHeader.Gravity = GravityFlags.Left;
		savingsPendingHeader.LayoutParameters = emptyParams1;

		TextView column2Empty = new TextView(base.Activity);
		column2Empty.Text = "";
		column2Empty.SetWidth(dividerColumnWidth);

		TextView openItemsHeader = new TextView(base.Activity);
		openItemsHeader.Text = "Open Items";
		openItemsHeader.SetWidth(winThirdColumnWidth);
		openItemsHeader.SetTextColor(Color.ParseColor("#58585A"));
		openItemsHeader.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
		openItemsHeader.Gravity = GravityFlags.Left;
		openItemsHeader.LayoutParameters = emptyParams1;

		TextView secondcolumn = new TextView(base.Activity);
		secondcolumn.Text = "Savings Achieved";
		secondcolumn.SetWidth(winSecondColumnWidth);
		secondcolumn.SetTextColor(Color.ParseColor("#58585A"));
		secondcolumn.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
		secondcolumn.Gravity = GravityFlags.Left;
		secondcolumn.LayoutParameters = emptyParams1;

		TextView thirdcolumn2 = new TextView(base.Activity);
		thirdcolumn2.Text = "";
		thirdcolumn2.SetWidth(dividerColumnWidth);

		TextView thirdcolumn3 = new TextView(base.Activity);
		thirdcolumn3.Text = "";
		thirdcolumn3.SetWidth(dividerColumnWidth);

		TextView closedItemsHeader = new TextView(base.Activity);
		closedItemsHeader.Text = "Closed Items";
		closedItemsHeader.SetWidth(winFourthColumnWidth);
		closedItemsHeader.SetTextColor(Color.ParseColor("#58585A"));
		closedItemsHeader.SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
		closedItemsHeader.Gravity = GravityFlags.Left;
		closedItemsHeader.LayoutParameters = emptyParams1;

		TA.SetBackgroundColor(Color.ParseColor("#E7F1FB"));

		TA.AddView(siteNameHeader);
		TA.AddView(column1Empty);
		TA.AddView(savingsPendingHeader);
		TA.AddView(column2Empty);
		TA.AddView(openItemsHeader);
		TA.AddView(thirdcolumn2);
		TA.AddView(secondcolumn);
		TA.AddView(thirdcolumn3);
		TA.AddView(closedItemsHeader);

		tabLay.AddView(TA, 2);

		for (int TaC = 0; TaC < commentsList.Count; TaC++)
		{
			TableRow TA1 = new TableRow(base.Activity);
			TA1.SetMinimumHeight(80);
			TextView siteName = new TextView(base.Activity);

			siteName.Text = commentsList[TaC].SiteName;
			siteName.SetMaxLines(2);
			siteName.SetTextColor(Color.ParseColor("#58585A"));
			siteName.Gravity = GravityFlags.Left;
			siteName.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
			siteName.LayoutParameters = emptyParams1;
			siteName.SetWidth(firstColumnWidth);

			TextView column1 = new TextView(base.Activity);
			column1.Text = "";
			column1.SetWidth(dividerColumnWidth);

			TextView savingsPending = new TextView(base.Activity);
			savingsPending.Text = commentsList[TaC].SavingsPendingTotal;
			savingsPending.SetTextColor(Color.ParseColor("#58585A"));
			savingsPending.Gravity = GravityFlags.Left;
			savingsPending.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
			savingsPending.LayoutParameters = emptyParams1;
			savingsPending.SetWidth(winFirstColumnWidth);

			TextView column2 = new TextView(base.Activity);
			column2.Text = "";
			column2.SetWidth(dividerColumnWidth);

			TextView openItems = new TextView(base.Activity);
			openItems.Text = commentsList[TaC].OpenItemsCount;
			openItems.SetTextColor(Color.ParseColor("#58585A"));
			openItems.Gravity = GravityFlags.Left;
			openItems.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
			openItems.LayoutParameters = emptyParams1;
			openItems.SetWidth(winThirdColumnWidth);

			TextView column3 = new TextView(base.Activity);
			column3.Text = "";
			column3.SetWidth(dividerColumnWidth);

			TextView secondColumn1 = new TextView(base.Activity);
			secondColumn1.Text = commentsList[TaC].SavingsAchievedTotal;
			secondColumn1.SetTextColor(Color.ParseColor("#58585A"));
			secondColumn1.Gravity = GravityFlags.Left;
			secondColumn1.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
			secondColumn1.LayoutParameters = emptyParams1;
			secondColumn1.SetWidth(winSecondColumnWidth);

			TextView column4 = new TextView(base.Activity);
			column4.Text = "";
			column4.SetWidth(dividerColumnWidth);

			TextView closedItems = new TextView(base.Activity);
			closedItems.Text = commentsList[TaC].ClosedItemsCount;
			closedItems.SetTextColor(Color.ParseColor("#58585A"));
			closedItems.Gravity = GravityFlags.Left;
			closedItems.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);
			closedItems.LayoutParameters = emptyParams1;
			closedItems.SetWidth(winFourthColumnWidth);

			TextView column5 = new TextView(base.Activity);
			column5.Text = "";
			column5.SetWidth(dividerColumnWidth);

			TA1.AddView(siteName);
			TA1.AddView(column1);
			TA1.AddView(savingsPending);
			TA1.AddView(column2);
			TA1.AddView(openItems);
			TA1.AddView(column3);
			TA1.AddView(secondColumn1);
			TA1.AddView(column4);
			TA1.AddView(closedItems);
			TA1.AddView(column5);

			tabLay.AddView(TA1, TaC + 3);
		}

		TableLayout MarsChartTableLayout = new TableLayout(base.Activity);
		TableRow MarsChartTableRows = new TableRow(base.Activity);       

		// Inflated with no parent, so the layout's own root size attributes are not applied. The
		// row params below set it to the popup width.
		View view = base.Activity.LayoutInflater.Inflate(Resource.Layout.mars_comments_chart, null);

		TableRow.LayoutParams viewparams = new TableRow.LayoutParams(popViewWidth, ViewGroup.LayoutParams.WrapContent);
		MarsChartTableRows.AddView(view, viewparams);

		MarsChartTableLayout.AddView(MarsChartTableRows, 0);

		TableRow MarsGridTableRow1 = new TableRow(base.Activity);
		ListView listContent = new ListView(base.Activity);
		// The adapter reads MARSSiteInfoDisplayModels from LoadMARSSummaryData. RefreshMARSSummary
		// does not filter these rows.
		listContent.Adapter = new EDGE4App.Droid.Helpers.MarsPopupAdapter(base.Activity, this.MARSSiteInfoDisplayModels);
		// The list gets 60% of the popup height, for example (int)(1632 × 0.6) = 979 px.
		TableRow.LayoutParams listViewparams = new TableRow.LayoutParams(popViewWidth, (int)(popViewHeight * 0.6));
		MarsGridTableRow1.AddView(listContent, listViewparams);

		MarsChartTableLayout.AddView(MarsGridTableRow1, 1);

		vertical.AddView(tabLay);
		vertical.AddView(MarsChartTableLayout);

		#region Popup size
		dayPop.ContentView = vertical;

		dayPop.OutsideTouchable = true;
		dayPop.Touchable = true;
		dayPop.ShowAtLocation(anchorLayout, GravityFlags.AxisPullAfter, popUpOffSetX, popUpOffSetY);
		#endregion
	}
	#endregion


	#region MARS_Independent_PDF
	/// <summary>
	/// On Android 6.0 (API level 23) and later, the PDF is written only when the Utils helper
	/// returns true for the storage permission check. A false result writes nothing in this call.
	/// Older versions write directly.
	/// </summary>
	public void download_MARSSummaryPDF(object sender, EventArgs e)
	{
		Utils objUtils = new Utils();

		if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
		{
			if (objUtils.CreateSaveBitmapPermissionAsync(base.Activity))
			{
				MARSSummaryPDF();
			}
		}
		else
		{
			MARSSummaryPDF();
		}
	}

	/// <summary>
	/// Writes the documents from OutputInfoMARS to a time-stamped file in the public Downloads
	/// folder. It then broadcasts a media scan and shows a toast. commentsList must already be
	/// filled by a popup, since this method does not rebuild it.
	/// </summary>
	private void MARSSummaryPDF()
	{
		#region objDownloadsdirectory

		Java.IO.File path = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory,"pdf");
		string sdcard = path.ToString();
		if (System.IO.Directory.Exists(sdcard))
		{ System.IO.Directory.CreateDirectory(sdcard); }

		Java.Util.Date date = new Java.Util.Date();
		// The timestamp has one-second resolution, so exports made in different seconds get
		// distinct names.
		string timeStamp = Android.Text.Format.DateFormat.Format("yyyy-MM-dd_HH-mm-ss", date);
		string downloadsdirectory = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
		// FileName builds the name from timeStamp. The name is reused both for
		// the path on disk and as the title passed to OutputInfoMARS.
		string FileName = "MARSSummary" + timeStamp + ".pdf";
		string DirectoryPath = System.IO.Path.Combine(downloadsdirectory, FileName);

		#region Check if the file exits. Delete if Exists
		// An export in the same second reuses the name. Deleting first matters because the
		// OpenOrCreate stream below does not truncate, so a longer old file would keep its
		// trailing bytes.
		if (System.IO.File.Exists(DirectoryPath))
		{
			System.IO.File.Delete(DirectoryPath);
		}

		// Downloads is created if it is missing, before the stream is opened, because FileStream
		// does not create directories.
		if (!System.IO.Directory.Exists(downloadsdirectory))
		{
			System.IO.Directory.CreateDirectory(downloadsdirectory);
		}
		#endregion
		#endregion
		OutputInfo[] outputInfoMARS = null;
		// Portfolio mode passes null for the site info, and site mode passes
		// MARSSiteInfoDisplayModels. Both use commentsList from the last opened popup and the
		// portfolio name from HomeActivity.
		if (string.IsNullOrEmpty(siteRefNo))
			outputInfoMARS = objMarBL.OutputInfoMARS(FileName, commentsList, ((HomeActivity)base.Activity).portfolioName, dateOfInterest, null);
		else
			outputInfoMARS = objMarBL.OutputInfoMARS(FileName, commentsList, ((HomeActivity)base.Activity).portfolioName, dateOfInterest, MARSSiteInfoDisplayModels);
		
		// OpenOrCreate with Write access opens an existing file without truncating it.
		System.IO.FileStream outputFileStream1 = new System.IO.FileStream(DirectoryPath,
				System.IO.FileMode.OpenOrCreate,
				System.IO.FileAccess.Write);

		// Save the PDF document.
		for (int i = 0; i < outputInfoMARS.Length; i++)
		{
			outputInfoMARS[i].Document.Save(outputFileStream1);
            outputFileStream1.Flush();
            outputFileStream1.Dispose();
        }

        // Tell the media scanner about the new file so that it is
        // immediately available to the user.
        Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
		Android.Net.Uri contentUri = Android.Net.Uri.FromFile(new Java.IO.File(DirectoryPath));
		mediaScanIntent.SetData(contentUri);
		base.Activity.SendBroadcast(mediaScanIntent);

		Toast.MakeText(base.Activity, "Pdf has been saved to MyFiles on this device", ToastLength.Long).Show();
	}

	#endregion

	#region InitData
	/// <summary>
	/// Turns comment groups into MonthResult objects in the same order as the legend, so legend
	/// rows and data points line up by index. Count becomes the slice value, and an empty list
	/// gives an empty series.
	/// </summary>
	private void InitData(IList<MarsComments> commentsList)
	{
		monthResults = new Java.Util.ArrayList();

		for (int i = 0; i < commentsList.Count; i++)
		{
			monthResults.Add(new MonthResult(commentsList[i].CommentBy, commentsList[i].Count));
		}
		
	}
	#endregion

	#region New code for Pie

	/// <summary>
	/// Pie series whose legend title is each data point's CommentBy. DataItem must be a
	/// MonthResult, which holds because the series data is monthResults.
	/// </summary>
	public class DashboardConverter : PieSeries
	{
		protected override string GetLegendTitle(PieDataPoint point)
		{
			return (((MonthResult)point.DataItem).CommentBy).ToString();
		}
	}
	/// <summary>
	/// Binding for DataEntity items that returns the value field. The double becomes a Java object
	/// through the binding's conversion.
	/// </summary>
	public class ValueBinding : DataPointBinding
	{
		public override Java.Lang.Object GetValue(Java.Lang.Object p0)
		{
			return ((DataEntity)p0).value;
		}
	}
	public class DataEntity : Java.Lang.Object
	{
		public double value;
	}
	/// <summary>
	/// Derives from Java.Lang.Object so instances can go into a Java ArrayList and be passed to the
	/// chart.
	/// </summary>
	public class MonthResult : Java.Lang.Object
	{
		public double Result { get; set; }
		public string CommentBy { get; set; }

		public MonthResult(string commentBy, double result)
		{
			this.CommentBy = commentBy;
			this.Result = result;
		}

		public string getCommentName()
		{
			return CommentBy;
		}
	}
	/// <summary>
	/// The field is chosen by the name given at construction. "Month" returns CommentBy and any
	/// other name returns Result; for example, "Result" gives the slice size.
	/// </summary>
	public class MonthResultDataBinding : DataPointBinding
	{
		string propertyName;

		public MonthResultDataBinding(string propertyName)
		{
			this.propertyName = propertyName;
		}

		public override Java.Lang.Object GetValue(Java.Lang.Object p0)
		{
			// The comparison is exact and case-sensitive, so "month" falls through to Result.
			if (propertyName == "Month")
			{
				return ((MonthResult)p0).CommentBy;
			}
			else
			{
				return ((MonthResult)p0).Result;
			}
		}
	}
	#endregion
}
}
