/*
 * Draws a portfolio bar chart that compares each site's current-period value with its
 * reference-period value, and keeps the category, unit and sort drop-downs, the site labels and
 * the neighbouring widget and leader board fragments in step with it. OnCreateView wires the
 * panels and starts LoadChartContents, which fetches the site records and categories, loads the
 * units, and hands the records to SortAndBindChart and then BindChartData. BindChartData splits
 * the records with GenerateChartData, builds a fixed axis chart plus a horizontally scrolling bar
 * chart, places a rotated label per site and rebinds the leader board. The chosen category, unit
 * and sort option live in AppPreferences under DefaultCategory, DefaultUnit and Sorting, which the
 * adapters, BindUnits and the chart code all read and write. Clicks on labels, a weather widget or
 * a pie doughnut re-order or highlight sites and swap the widget fragment; siteRefNo and SiteId
 * carry the selected site between these calls.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using System.Collections.Generic;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Engine.Axes.Common;
using Android.Support.V4.App;
using Android.Graphics;
using Android.Text;
using Android.Content.Res;
using TorreRa;
using TorreRa.Models;
using TorreRa.Helpers;
using Android.Util;
using Java.Lang;
using EDGE4App.Droid.Helpers;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using System.Threading.Tasks;
using Java.Util;
using Android.OS;
using TorreRa.ViewModels;

namespace EDGE4App.Droid
{
    /// <summary>
    /// Implements HorizontalScrollViewListener so the scroll view can report scrolling
    /// (OnScrollChanged closes the tooltip), and IRunnable so a clicked site label can be posted
    /// back to Run to be enabled again after a delay.
    /// </summary>
    public class PortfolioGraphFragment : Android.Support.V4.App.Fragment, HorizontalScrollViewListener, IRunnable
    {
        /// <summary>
        /// Records as returned by the last fetch in LoadChartContents; the sort, weather-widget and
        /// pie-chart paths all start from this list, not from a sorted copy.
        /// </summary>
        IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSites;
        /// <summary>
        /// Sorted copy made by SortAndBindChart; this is the list handed to the widget and leader
        /// board fragments. When a fetch returns nothing it is set to that empty list.
        /// </summary>
        IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesSorted;
        /// <summary>
        /// The list most recently bound by BindChartData, in chart order; ReloadWidgetFrame clears
        /// IsSelected on exactly these records before highlighting a label.
        /// </summary>
        IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesInternalSorting;
        /// <summary>
        /// Units of the current category, sorted by name in BindUnits; once filled,
        /// LoadChartContents looks up the unit id here by the saved DefaultUnit name.
        /// </summary>
        IList<usp_EDGE4_getAllUnitListForPortfolioCategory> UnitsObjs;
        string returnMessage = string.Empty;
        string loginname = string.Empty;
        /// <summary>
        /// Reference number of the site chosen through a label click, or empty for the whole
        /// portfolio; together with IsRenneren it decides which data set is fetched and how the
        /// period is captioned.
        /// </summary>
        string siteRefNo = string.Empty;
        string SetCategoryName;

        public string portfolioId { get; set; }

        public string dateOfInterest { get; set; }

        public int loginId { get; set; }

        Context mContext = Android.App.Application.Context;
        IList<usp_EDGE4_getDeviceCategoriesForPortfolioPerformanceGraph_Result> CategoryObj = null;
        List<string> Category;
        List<string> Units;
        List<string> SortOptions = new List<string>();
        bool isAysncCallDone = false;
        bool isFrameLoaded = false;
        string category = "0"; string selectedCategory = string.Empty;
        /// <summary>
        /// Gates for the three spinners: attaching an adapter raises ItemSelected, so each handler
        /// treats the first call after its flag is cleared as programmatic and only sets the flag;
        /// the next selection is acted on. Only isBarUnitAction gets an explicit initialiser; the
        /// other two start false as fields.
        /// </summary>
        bool isUserCategoryAction, isUserUnitAction, isBarUnitAction = false;
        /// <summary>
        /// The label last clicked through ReloadWidgetFrame; it is turned grey again on the next
        /// click.
        /// </summary>
        Android.Widget.TextView SelectedTextView;
        View rootView;
        public bool IsUnitsLoaded = false;
        string stationNumber;
        private ChartTooltipBehavior tooltipBehavior;
        /// <summary>
        /// Set before a reload that changes the data set (category or unit change, long click on a
        /// label); LoadChartContents then replaces the widget fragment at portfolio level and
        /// clears the flag.
        /// </summary>
        bool NeedWidgetsRefresh = false;
        /// <summary>
        /// Sites of the tapped weather station; rebuilt on each weather refresh and set to null
        /// after the leader board is rebound.
        /// </summary>
        List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> weatherstationsitesList = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
        List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> pieChartSitesList = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
        /// <summary>
        /// True only while BindChartData runs for a pie-chart refresh, so the tapped doughnut stays
        /// selected; BindChartData clears it afterwards.
        /// </summary>
        bool fromPie = false;
        PortfolioViewModel portfolioViewModel;
        /// <summary>
        /// With no site selected, true requests the single-month data set and the Monthly Total
        /// caption instead of the moving annual total.
        /// </summary>
        public bool IsRenneren = false;
        /// <summary>
        /// Numeric reference of the site whose label is drawn green, 0 when none; a second click on
        /// the same label sets it back to 0.
        /// </summary>
        int SiteId = 0;
        /// <summary>
        /// Label locked for one second after a click; Run unlocks it.
        /// </summary>
        TextView labelClick;
        /// <summary>
        /// Per-period lists filled by GenerateChartData; when each site has at most one record per
        /// period they hold one entry per site in the same order, so the clustered current and
        /// reference bars line up by site.
        /// </summary>
        List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesInternalCurrent;
        List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesInternalRef;

        TorreRa.CommonBL.CommonBL objCommonBL = new TorreRa.CommonBL.CommonBL();
        List<string> sitesList = new List<string>();


        public PortfolioGraphFragment()
        {
        }

        // binds the site name (the category) or the value of a MonthResult for the chart
        class ValueBindingPortfolioPerformance : DataPointBinding
        {
            /// <summary>
            /// Selects what GetValue extracts: "Month" returns the site name, any other name the
            /// numeric Result.
            /// </summary>
            string propertyName;

            public ValueBindingPortfolioPerformance(string propertyName)
            {
                this.propertyName = propertyName;
            }

            /// <summary>
            /// Called by the chart for every data point; p0 must be a MonthResult or the cast
            /// throws.
            /// </summary>
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                if (propertyName == "Month")
                {
                    return ((MonthResult)p0).SiteName;
                }

                double? value = ((MonthResult)p0).Result;

                // A missing value becomes a null point rather than a zero bar.
                if (!value.HasValue)
                {
                    return null;
                }

                // The double is turned into a Java object by the Xamarin implicit conversion.
                return value.GetValueOrDefault();
            }

        }

        // one chart point: the site name and its value
        public class MonthResult : Java.Lang.Object
        {
            /// <summary>
            /// Nullable so GetValue can hand the chart a null point.
            /// </summary>
            public double? Result { get; set; }
            public string SiteName { get; set; }
            /// <summary>
            /// Takes a non-null double, so points built here always carry a value.
            /// </summary>
            public MonthResult(string siteName, double result)
            {
                SiteName = siteName;
                Result = result;
            }
        }

        /// <summary>
        /// Category binding used by every series: points with the same SiteName share one category,
        /// which is how a site's reference and current bars end up clustered together.
        /// </summary>
        public class CategoryBinding : DataPointBinding
        {
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                return ((MonthResult)p0).SiteName;
            }
        }

        public class ConsumptionData : Java.Lang.Object
        {
            public string SiteName { get; set; }
            public double? ConsumptionValue { get; set; }
        }

        // spinner adapter for the sort options, highlights the current sort option
        public class spinnerAdapter : ArrayAdapter
        {
            public spinnerAdapter(Context ctx, int txtViewResourceId, List<string> objects) : base(ctx, txtViewResourceId, objects)
            {
            }

            /// <summary>
            /// Reuses GetView for each drop-down row and recolours its text background against the
            /// saved Sorting value each time the list is shown.
            /// </summary>
            public override View GetDropDownView(int position, View cnvtView, ViewGroup prnt)
            {
                View view = GetView(position, cnvtView, prnt);
                TextView txtItem = (TextView)view.FindViewById(Android.Resource.Id.Text1);
                AppPreferences data = new AppPreferences(Android.App.Application.Context);
                string sortParam = data.getKey("Sorting");
                if (sortParam == txtItem.Text)
                {
                    // A match on Download or Refresh leaves the background as it was; any other
                    // match is painted black.
                    if (sortParam != "Download" && sortParam != "Refresh")
                    {
                        txtItem.SetBackgroundColor(Android.Graphics.Color.Black);
                        return view;
                    }
                }
                else
                {
                    txtItem.SetBackgroundColor(Android.Graphics.Color.Gray);
                }
                return view;
            }
        }

        // spinner adapter for the categories, highlights the current category
        public class CategorySpinnerAdapter : ArrayAdapter
        {
            public CategorySpinnerAdapter(Context ctx, int txtViewResourceId, List<string> objects2) : base(ctx, txtViewResourceId, objects2)
            {
            }

            public override View GetDropDownView(int position, View cnvtView, ViewGroup prnt)
            {
                View view = GetView(position, cnvtView, prnt);
                TextView txtItem = (TextView)view.FindViewById(Android.Resource.Id.Text1);
                AppPreferences data = new AppPreferences(Android.App.Application.Context);
                // Same pattern as the sort adapter, compared against DefaultCategory: the saved
                // category row is black, all others grey.
                if (data.getKey("DefaultCategory") == txtItem.Text)
                {
                    txtItem.SetBackgroundColor(Android.Graphics.Color.Black);
                    return view;
                }
                txtItem.SetBackgroundColor(Android.Graphics.Color.Gray);
                return view;
            }
        }

        // spinner adapter for the units, highlights the current unit
        public class UnitsSpinnerAdapter : ArrayAdapter
        {
            public UnitsSpinnerAdapter(Context ctx, int txtViewResourceId, List<string> objects2) : base(ctx, txtViewResourceId, objects2)
            {
            }

            public override View GetDropDownView(int position, View cnvtView, ViewGroup prnt)
            {
                View view = GetView(position, cnvtView, prnt);
                TextView txtItem = (TextView)view.FindViewById(Android.Resource.Id.Text1);
                AppPreferences data = new AppPreferences(Android.App.Application.Context);
                // Same pattern compared against DefaultUnit: the saved unit row is black, all
                // others grey.
                if (data.getKey("DefaultUnit") == txtItem.Text)
                {
                    txtItem.SetBackgroundColor(Android.Graphics.Color.Black);
                    return view;
                }
                txtItem.SetBackgroundColor(Android.Graphics.Color.Gray);
                return view;
            }
        }

        // spinner that raises the item selected event also when the same item is selected again
        public class customSpinner : Spinner
        {
            public customSpinner(Context context) : base(context)
            {
            }

            public customSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
            {
            }

            public customSpinner(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
            {
            }

            /// <summary>
            /// Android skips ItemSelected when the position does not change; this override calls
            /// the listener itself in that case, so reselecting the current item still reaches the
            /// handler.
            /// </summary>
            public override void SetSelection(int position)
            {
                // Read before base.SetSelection updates SelectedItemPosition.
                bool sameSelected = position == SelectedItemPosition;
                base.SetSelection(position);
                if (sameSelected)
                {
                    OnItemSelectedListener.OnItemSelected(this, SelectedView, position, SelectedItemId);
                }
            }
        }

        // get the data to show in the chart. This method is called from the weather widget click (i.e. all sites or a specific site) event
        public void RefreshPortfolioGraphFromWeatherWidget(string stationNumber)
        {
            // Drops the label highlight so BindLabel paints no site green for this view.
            SiteId = 0;
            weatherstationsitesList = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> LeftSitesLists = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            // Splits newObjSites by weather station, comparing trimmed ids: records of the station
            // form the selected group, all others the rest.
            weatherstationsitesList = newObjSites.Where(p => p.WeatherStationID.Trim() == stationNumber.Trim()).ToList();
            LeftSitesLists = newObjSites.Where(p => p.WeatherStationID.Trim() != stationNumber.Trim()).ToList();
            AppPreferences preferences = new AppPreferences(mContext);
            string sortParam = preferences.getKey("Sorting");

            // Both groups are sorted as in SortAndBindChart, so the station's sites come first and
            // each group keeps the usual order; any value other than the two known options falls
            // back to region order.
            switch (sortParam)
            {
                case "Sort by Region":
                    {
                        weatherstationsitesList = weatherstationsitesList.OrderBy(p => p.regionID).ThenBy(p => p.SiteName).ToList();
                        LeftSitesLists = LeftSitesLists.OrderBy(p => p.regionID).ThenBy(p => p.SiteName).ToList();
                        break;
                    }
                case "Sort by NLA":
                    {
                        weatherstationsitesList = weatherstationsitesList.OrderBy(p => p.NLAValue).ThenBy(p => p.SiteName).ToList();
                        LeftSitesLists = LeftSitesLists.OrderBy(p => p.NLAValue).ThenBy(p => p.SiteName).ToList();
                        break;
                    }
                default:
                    {
                        weatherstationsitesList = weatherstationsitesList.OrderBy(p => p.regionID).ThenBy(p => p.SiteName).ToList();
                        LeftSitesLists = LeftSitesLists.OrderBy(p => p.regionID).ThenBy(p => p.SiteName).ToList();
                        break;
                    }
            }
            // isSelected false: the site name is shown in dark grey
            RelativeLayout RPortfolioGraph = (RelativeLayout)rootView.FindViewById(Resource.Id.PGraph);

            TextView txtMainTitle = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioTitle);
            foreach (usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result obj in LeftSitesLists)
            {
                obj.IsSelected = false;
            }

            // isSelected true: the site name is highlighted in colour
            foreach (usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result obj in weatherstationsitesList)
            {
                obj.IsSelected = true;
            }
            // the selected records come first
            List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> alllcat = weatherstationsitesList.Concat(LeftSitesLists).ToList();
            // The distinct site count of the selected group is passed on; e.g. 3 station sites
            // with a current and a reference record each give 6 records but a count of 3.
            BindChartData(alllcat, "", rootView, RPortfolioGraph, weatherstationsitesList.Distinct().Select(p => p.siterefno).Distinct().Count(), txtMainTitle);
        }

        /// <summary>
        /// Each time the fragment resumes, the stored station number is cleared.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            stationNumber = string.Empty;
        }

        // load the portfolio data, the categories and the units and bind the chart
        public async void LoadChartContents(string unitId, View rootView, RelativeLayout linearLayoutPortfolioGraph, string param, string category, TextView tPorfolioTitle)
        {
            // Being async void, this returns to its caller at the first await; the chart, widgets
            // and progress dialog are updated later, when the awaited calls complete.
            TextView txtPortfolioNoDataAvailable = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioNoDataAvailable);
            rootView.FindViewById<TextView>(Resource.Id.txtPortfolioUnit).Text = "";
            rootView.FindViewById<ImageView>(Resource.Id.imgbtnSavePng).Enabled = true;
            try
            {
                string unitName = "";
                AppPreferences data = new AppPreferences(mContext);
                // A missing sort option is stored as Sort by Region before anything reads it.
                if (data.getKey("Sorting") == "")
                {
                    data.saveKey("Sorting", "Sort by Region");
                }
                unitName = data.getKey("DefaultUnit");
                // Once units are loaded, the unitId argument is replaced by the id of the unit
                // saved as DefaultUnit; if no unit has that name, FirstOrDefault yields null, the
                // property access throws and the catch block shows the no-data state.
                if (UnitsObjs != null)
                {
                    unitId = UnitsObjs.Where(x => x.UnitName == unitName).FirstOrDefault().UnitID;
                }

                if (string.IsNullOrEmpty(siteRefNo) && IsRenneren)
                {
                    // The boolean argument asks for the single-month (Renneren) data set only when
                    // no site is selected. It mirrors the period choice made in BindChartData.
                    newObjSites = await portfolioViewModel.GetSitesForPortfolioGraph(Convert.ToInt32(portfolioId), dateOfInterest, ((HomeActivity)Activity).Loginname, unitId, Convert.ToInt32(category), true);
                }
                else
                {
                    newObjSites = await portfolioViewModel.GetSitesForPortfolioGraph(Convert.ToInt32(portfolioId), dateOfInterest, ((HomeActivity)Activity).Loginname, unitId, Convert.ToInt32(category), false);
                }

                // Categories are fetched on every load but only the first result is kept in
                // CategoryObj, so the category list stays as first loaded for the fragment's life.
                WebApiCall objWebApi = new WebApiCall();
                IList<usp_EDGE4_getDeviceCategoriesForPortfolioPerformanceGraph_Result> categories = await objWebApi.PortfolioGraphCategoryListCall(((HomeActivity)Activity).loginId, 0, 0, true, Convert.ToInt16(portfolioId));
                if (CategoryObj == null)
                {
                    CategoryObj = categories;
                }

                // With records, units are loaded for the saved category and awaited, so
                // DefaultUnit is checked against them before the chart is sorted and drawn.
                if (newObjSites.Count != 0)
                {
                    (Activity.Application as MyApplication).IsPortfolioLoad = false;
                    IsUnitsLoaded = await BindUnits(false);
                    linearLayoutPortfolioGraph.Visibility = ViewStates.Visible;
                    txtPortfolioNoDataAvailable.Visibility = ViewStates.Gone;
                    SortAndBindChart(newObjSites, unitId, rootView, linearLayoutPortfolioGraph, tPorfolioTitle);
                }
                else
                {
                    txtPortfolioNoDataAvailable.Visibility = ViewStates.Visible;
                    NoDataException();
                    // The empty list is kept as the sorted list, so a pending widget refresh
                    // receives no sites.
                    newObjSitesSorted = newObjSites;
                    SetInitialCategoryParameter();
                }
            }
            catch (System.Exception)
            {
                // Any exception from the fetches, the unit lookup or BindUnits lands here: saving
                // is disabled and the no-data text replaces the graph.
                rootView.FindViewById<ImageView>(Resource.Id.imgbtnSavePng).Enabled = false;
                txtPortfolioNoDataAvailable.Visibility = ViewStates.Visible;
                linearLayoutPortfolioGraph.Visibility = ViewStates.Gone;
                SetInitialCategoryParameter();
            }

            // The fragment may have been detached while awaiting; without an activity the UI work
            // below is skipped.
            if (Activity == null)
            {
                return;
            }
            // reload the widgets for the whole portfolio
            if (NeedWidgetsRefresh)
            {
                // A fresh portfolio-level widget fragment (empty siteRefNo) with the sorted sites
                // replaces whatever the widget container holds; the flag is cleared afterwards so
                // later loads do not repeat this.
                WidgetLayoutFragment widgetFragment = new WidgetLayoutFragment();
                widgetFragment.portfolioId = portfolioId;
                widgetFragment.dateOfInterest = dateOfInterest;
                widgetFragment.siteRefNo = "";
                widgetFragment.IsWidgetsRefresh = true;
                widgetFragment.IsPortfolioLevel = true;
                widgetFragment.newSites = newObjSitesSorted;
                Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                transaction.Detach(widgetFragment);
                transaction.Replace(Resource.Id.widgetPortfolioContainer, widgetFragment);
                transaction.Attach(widgetFragment);
                transaction.Commit();
                NeedWidgetsRefresh = false;
            }
            (Activity.Application as MyApplication).IsPortfolioLoad = true;
            ((HomeActivity)Activity).spinnerPortfoliolist.Enabled = true;
            ((HomeActivity)Activity).spinnerSiteList.Enabled = true;
            ((HomeActivity)Activity).progressDialog.Dismiss();
            // Scrolls the widget layout back to its top once loading has finished.
            Android.Support.V4.App.Fragment widgetLayout = FragmentManager.FindFragmentById(Resource.Id.widgetPortfolioContainer);
            if (widgetLayout != null)
            {
                ((WidgetLayoutFragment)widgetLayout).mainScrollView.FullScroll(FocusSearchDirection.Up);
            }
        }

        // sort the sites as per the selected sort option and bind the chart
        public void SortAndBindChart(IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSites, string unitId, View rootView, RelativeLayout linearLayoutPortfolioGraph, TextView tPortfolioTitle)
        {
            AppPreferences data = new AppPreferences(mContext);
            string sortParam = data.getKey("Sorting");
            newObjSitesSorted = newObjSites;
            // Each case builds a new list, leaving the caller's list order untouched. Example with
            // Sort by NLA: sites B (NLA 500), C (200) and A (200) come out A, C, B, since equal
            // NLA values fall back to the site name.
            switch (sortParam)
            {
                case "Sort by Region":
                    {
                        newObjSitesSorted = newObjSitesSorted.OrderBy(x => x.regionID).ThenBy(p => p.SiteName).ToList();
                        break;
                    }
                case "Sort by NLA":
                    {
                        newObjSitesSorted = newObjSitesSorted.OrderBy(x => x.NLAValue).ThenBy(p => p.SiteName).ToList();
                        break;
                    }
                default:
                    {
                        newObjSitesSorted = newObjSitesSorted.OrderBy(x => x.regionID).ThenBy(p => p.SiteName).ToList();
                        break;
                    }
            }

            // Shows the graph, the axis area and all three option panels with their arrows and
            // enables the panels, undoing what NoDataException or SetInitialCategoryParameter may
            // have hidden or disabled.
            linearLayoutPortfolioGraph.Visibility = ViewStates.Visible;
            rootView.FindViewById<RelativeLayout>(Resource.Id.PGraphAxis).Visibility = ViewStates.Visible;
            rootView.FindViewById<RelativeLayout>(Resource.Id.Cat).Visibility = ViewStates.Visible;
            rootView.FindViewById<RelativeLayout>(Resource.Id.Unit).Visibility = ViewStates.Visible;
            rootView.FindViewById<RelativeLayout>(Resource.Id.Sort).Visibility = ViewStates.Visible;
            rootView.FindViewById<ImageView>(Resource.Id.imgSelectCategory).Visibility = ViewStates.Visible;
            rootView.FindViewById<ImageView>(Resource.Id.imgSelectUnit).Visibility = ViewStates.Visible;
            rootView.FindViewById<ImageView>(Resource.Id.imgSortBy).Visibility = ViewStates.Visible;
            rootView.FindViewById<RelativeLayout>(Resource.Id.Cat).Enabled = true;
            rootView.FindViewById<RelativeLayout>(Resource.Id.Unit).Enabled = true;
            rootView.FindViewById<RelativeLayout>(Resource.Id.Sort).Enabled = true;
            // The category field keeps its initial "0" in this class, so the captions are
            // refreshed from preferences whenever unitId is empty, as on the first load and after
            // a sort change.
            if (string.IsNullOrEmpty(unitId) && category == "0")
            {
                rootView.FindViewById<TextView>(Resource.Id.txtSelectedCategory).Text = data.getKey("DefaultCategory");
                rootView.FindViewById<TextView>(Resource.Id.txtSelectedUnit).Text = data.getKey("DefaultUnit");
                rootView.FindViewById<TextView>(Resource.Id.txtSortBy).Text = data.getKey("Sorting");
            }
            // A count of 0 is passed because a plain sort has no highlighted group at the front.
            BindChartData(newObjSitesSorted, unitId, rootView, linearLayoutPortfolioGraph, 0, tPortfolioTitle);
        }

        // build the chart, its axis and the site labels
        public void BindChartData(IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesInternal, string unitId, View rootView, RelativeLayout linearLayoutPortfolioGraph, int weatherStationSitesCount, TextView tPortfolioTitle)
        {
            try
            {
                // Remembered for ReloadWidgetFrame, which resets IsSelected on exactly these
                // records.
                newObjSitesInternalSorting = newObjSitesInternal;
                // Both layouts are emptied first; the chart, the axis chart and every site label
                // are rebuilt from scratch on each call.
                linearLayoutPortfolioGraph.RemoveAllViews();
                rootView.FindViewById<RelativeLayout>(Resource.Id.PGraphAxis).RemoveAllViews();
                string periodText = dateOfInterest;
                rootView.FindViewById<View>(Resource.Id.viewLegendCurrent).Visibility = ViewStates.Visible;
                rootView.FindViewById<View>(Resource.Id.viewLegendRef).Visibility = ViewStates.Visible;
                rootView.FindViewById<TextView>(Resource.Id.txtPeriodTitle).Visibility = ViewStates.Visible;
                rootView.FindViewById<TextView>(Resource.Id.txtRefPeriod).Visibility = ViewStates.Visible;
                rootView.FindViewById<TextView>(Resource.Id.txtCurrentPeriod).Visibility = ViewStates.Visible;

                if (string.IsNullOrEmpty(siteRefNo) && IsRenneren)
                {
                    // With no site selected and IsRenneren set, the figure is a single month, e.g.
                    // "Jun 24". Otherwise it is a moving annual total: twelve months ending in the
                    // month of interest, start = date − 1 year + 1 month.
                    periodText = string.Format("{0}", Convert.ToDateTime(dateOfInterest).ToString("MMM yy"));
                    rootView.FindViewById<TextView>(Resource.Id.txtPeriodTitle).Text = "Monthly Total - ";
                }
                else
                {
                    string periodStart = Convert.ToDateTime(dateOfInterest).AddYears(-1).AddMonths(1).ToString("MMM yy");
                    periodText = string.Format("{0} - {1}", periodStart, Convert.ToDateTime(dateOfInterest).ToString("MMM yy"));
                    rootView.FindViewById<TextView>(Resource.Id.txtPeriodTitle).Text = "Moving Annual Total(MAT) - ";
                }
                // The reference period caption comes from the first record; an empty list gives an
                // empty caption.
                rootView.FindViewById<TextView>(Resource.Id.txtRefPeriod).Text = string.Format("{0}", newObjSitesInternal.Select(p => p.RefPeriodText).FirstOrDefault());
                AppPreferences data = new AppPreferences(mContext);
                rootView.FindViewById<TextView>(Resource.Id.txtCurrentPeriod).Text = string.Format("{0}", periodText);
                // The unit beside the title is the text between the first parentheses of the first
                // record's UnitName, e.g. "Electricity (kWh)" gives "kWh". A name without "("
                // throws, as does an empty list, and the catch below turns either into the no-data
                // view.
                string unit = newObjSitesInternal.FirstOrDefault().UnitName.Split('(')[1].Split(')')[0].Trim();
                rootView.FindViewById<TextView>(Resource.Id.txtPortfolioUnit).Text = string.Format("({0})", unit);
                string categoryName = newObjSitesInternal.FirstOrDefault().DeviceCategoryName;
                string displayUnitName = newObjSitesInternal.FirstOrDefault().DisplayUnitName;
                // DefaultCategory and DefaultUnit are overwritten with what the first record
                // reports, so the adapters highlight, and BindUnits checks against, the data
                // actually drawn.
                data.deleteKey("DefaultCategory");
                data.deleteKey("DefaultUnit");
                data.saveKey("DefaultCategory", categoryName);
                data.saveKey("DefaultUnit", displayUnitName);
                rootView.FindViewById<TextView>(Resource.Id.txtSelectedUnit).Text = data.getKey("DefaultUnit");
                TextView txtSelectedCategory = (TextView)rootView.FindViewById(Resource.Id.txtSelectedCategory);
                txtSelectedCategory.Text = " - " + categoryName;
                txtSelectedCategory.Gravity = GravityFlags.CenterHorizontal;
                // Must run before the series are built: it fills newObjSitesInternalCurrent and
                // newObjSitesInternalRef, which the bar series below read.
                GenerateChartData(newObjSitesInternal);

                // chart behind the scroll view which shows the vertical axis
                RadCartesianChartView axisChart = new RadCartesianChartView(Activity);
                // This chart sits in PGraphAxis outside the scroll view and shows only the
                // vertical axis. It gets the same reference and current data with transparent
                // bars, so its value range matches the scrolling chart and the axis labels stay
                // aligned while the bars scroll.
                LinearAxis verticalAxis = new LinearAxis();
                CategoricalAxis horizontalAxis = new CategoricalAxis();
                horizontalAxis.ShowLine = false;
                horizontalAxis.ShowLabels = false;
                BarSeries axisCurrentSeries = new BarSeries();
                axisCurrentSeries.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                axisCurrentSeries.CategoryBinding = new CategoryBinding();
                axisCurrentSeries.Data = getChartData(newObjSitesInternalCurrent, "CurrentPeriod");
                axisCurrentSeries.CanApplyPalette = false;
                axisCurrentSeries.StrokeColor = (int)Android.Graphics.Color.Transparent;
                axisCurrentSeries.FillColor = (int)Android.Graphics.Color.Transparent;
                BarSeries axisRefSeries = new BarSeries();
                axisRefSeries.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                axisRefSeries.CategoryBinding = new CategoryBinding();
                // Cluster combine mode puts bars of the same category side by side instead of over
                // one another.
                axisRefSeries.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
                axisRefSeries.Data = getChartData(newObjSitesInternalRef, "RefPeriod");
                axisRefSeries.CanApplyPalette = false;
                axisRefSeries.StrokeColor = (int)Android.Graphics.Color.Transparent;
                axisRefSeries.FillColor = (int)Android.Graphics.Color.Transparent;
                axisChart.VerticalAxis = verticalAxis;
                axisChart.HorizontalAxis = horizontalAxis;
                axisChart.Series.Add(axisRefSeries);
                axisChart.Series.Add(axisCurrentSeries);
                rootView.FindViewById<RelativeLayout>(Resource.Id.PGraphAxis).AddView(axisChart);

                // scrollable chart with the bars of the current and the reference period
                RadCartesianChartView chart = new RadCartesianChartView(Activity);
                LinearAxis chartVerticalAxis = new LinearAxis();
                CategoricalAxis chartHorizontalAxis = new CategoricalAxis();
                chartHorizontalAxis.ShowLine = false;
                chartHorizontalAxis.ShowLabels = false;
                // Base series: one zero-value point per record of the full list, so every site
                // becomes a category on the horizontal axis even where a period list lacks it.
                BarSeries baseSeries = new BarSeries();
                baseSeries.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                baseSeries.CategoryBinding = new CategoryBinding();
                baseSeries.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
                baseSeries.Data = getChartData(newObjSitesInternal.ToList(), "");
                BarSeries currentSeries = new BarSeries();
                currentSeries.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                currentSeries.CategoryBinding = new CategoryBinding();
                currentSeries.Data = getChartData(newObjSitesInternalCurrent, "CurrentPeriod");
                currentSeries.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
                currentSeries.CanApplyPalette = false;
                // Current-period bars get a fixed colour; CanApplyPalette false keeps the chart
                // palette from overriding it.
                currentSeries.StrokeColor = (int)Android.Graphics.Color.ParseColor("#00A8E1");
                currentSeries.FillColor = (int)Android.Graphics.Color.ParseColor("#00A8E1");
                BarSeries refSeries = new BarSeries();
                refSeries.ValueBinding = new ValueBindingPortfolioPerformance("Result");
                refSeries.CategoryBinding = new CategoryBinding();
                refSeries.CombineMode = Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Cluster;
                refSeries.Data = getChartData(newObjSitesInternalRef, "RefPeriod");
                refSeries.CanApplyPalette = false;
                refSeries.StrokeColor = (int)Android.Graphics.Color.ParseColor("#FFB60F");
                refSeries.FillColor = (int)Android.Graphics.Color.ParseColor("#FFB60F");
                chart.VerticalAxis = chartVerticalAxis;
                chart.HorizontalAxis = chartHorizontalAxis;
                // A new tooltip behaviour is made on each build and kept in the field, so the
                // scroll, click and option handlers close the current one.
                tooltipBehavior = new ChartTooltipBehavior(Activity);
                tooltipBehavior.SetContentAdapter(new PortfolioPerformanceToolTip(Activity, true));
                tooltipBehavior.ApplyDefaultStyles = false;
                chart.Behaviors.Add(tooltipBehavior);
                chart.Series.Add(baseSeries);
                chart.Series.Add(refSeries);
                chart.Series.Add(currentSeries);

                // size the chart and the labels as per the number of sites
                int axisWidth = Convert.ToInt32(rootView.Width * 0.04);
                // The axis width is 4% of the root view width; e.g. a width of 1000 px gives 40
                // px, leaving 960 px for the site columns in the branches below.
                int siteWidth = 0;
                double fontSize = 12;
                int chartWidth = 0;
                // Distinct site names, not records, set the column count, since a site usually has
                // a current and a reference record.
                int sitesCount = newObjSitesInternal.Select(x => x.SiteName).Distinct().Count();
                double labelTop = 0;
                double labelLeft = axisWidth;
                double widthFactor;
                double siteFactor;
                // Twelve or more sites, with 960 px to share: 8% gives siteWidth 77
                // (Convert.ToUInt16 rounds 76.8), font 13.09 px; with 12 sites siteFactor = 77 -
                // 77*0.7/12 ≈ 72.5 and chartWidth = 924, so from 13 sites on the chart is wider
                // than 960 px and scrolls.
                if (sitesCount >= 12)
                {
                    widthFactor = 0.08;
                    siteWidth = Convert.ToUInt16((rootView.Width - axisWidth) * widthFactor);
                    fontSize = siteWidth * 0.17;
                    siteFactor = siteWidth - siteWidth * 0.7 / sitesCount;
                    labelLeft = axisWidth + axisWidth * 0.31;
                    chartWidth = siteWidth * sitesCount;
                }
                else if (sitesCount <= 10)
                {
                    // Up to ten sites: siteWidth = 96 of 960, font 13.44 px; with 4 sites
                    // siteFactor = 96 - 48/4 = 84 and chartWidth = 384. A single site gets 40 px
                    // extra here and another 150 px in the layout params, 286 px in all.
                    widthFactor = 0.1;
                    siteWidth = Convert.ToUInt16((rootView.Width - axisWidth) * widthFactor);
                    fontSize = siteWidth * 0.14;
                    siteFactor = siteWidth - siteWidth * 0.5 / sitesCount;
                    labelLeft = axisWidth + axisWidth * 0.35;
                    if (sitesCount == 1)
                    {
                        chartWidth = siteWidth * sitesCount + 40;
                    }
                    else
                    {
                        chartWidth = siteWidth * sitesCount;
                    }
                }
                else
                {
                    // Exactly eleven sites: the width is shared evenly, 960/11 rounds to 87, font
                    // 15.66 px, siteFactor = 87 - 60.9/11 ≈ 81.5 and chartWidth = 957.
                    widthFactor = 1d / sitesCount;
                    siteWidth = Convert.ToUInt16((rootView.Width - axisWidth) * widthFactor);
                    siteFactor = siteWidth - siteWidth * 0.7 / sitesCount;
                    fontSize = siteWidth * 0.18;
                    labelLeft = axisWidth + axisWidth * 0.33;
                    chartWidth = siteWidth * sitesCount;
                }

                // Only the fixed axis chart shows value labels; the scrolling chart's vertical
                // axis is hidden but given the same width and converter, so both plot areas are
                // laid out alike.
                verticalAxis.LabelValueToStringConverter = new Utils.LabelValueConverter();
                verticalAxis.Visible = true;
                verticalAxis.ShowLine = false;
                verticalAxis.ShowLabels = true;
                verticalAxis.LastLabelVisibility = AxisLastLabelVisibility.Hidden;
                // The scroll view is padded by axisWidth so the scrolling bars start to the right
                // of the fixed axis labels.
                rootView.FindViewById<ObservableHorizontalScrollView>(Resource.Id.hsView).SetPadding(axisWidth, 0, 0, 0);
                chartVerticalAxis.VerticalWidth = axisWidth;
                chartVerticalAxis.LabelValueToStringConverter = new Utils.LabelValueConverter();
                chartVerticalAxis.Visible = false;
                chartVerticalAxis.ShowLine = false;
                chartVerticalAxis.ShowLabels = false;
                chartVerticalAxis.LastLabelVisibility = AxisLastLabelVisibility.Hidden;

                ViewGroup.LayoutParams chartLayoutParams;
                if (sitesCount == 1)
                {
                    chartLayoutParams = new ViewGroup.LayoutParams(chartWidth + 150, Convert.ToInt16(rootView.Height * 0.74));
                }
                else
                {
                    chartLayoutParams = new ViewGroup.LayoutParams(chartWidth, Convert.ToInt16(rootView.Height * 0.74));
                }
                // The chart takes 74% of the root view height and labels start at 72%, so they sit
                // along the chart's bottom edge.
                labelTop = Convert.ToInt16(rootView.Height * 0.72);
                linearLayoutPortfolioGraph.AddView(chart, chartLayoutParams);
                verticalAxis.TickThickness = 0f;
                TableRow tblRow = new TableRow(Activity);
                // One label per distinct name, reference and selected flag, in first-appearance
                // order; a site's current and reference records collapse into one label because
                // anonymous types compare by value. Labels step right by siteFactor from
                // labelLeft.
                foreach (var site in newObjSitesInternal.Select(p => new { p.SiteName, p.siterefno, p.IsSelected }).Distinct())
                {
                    // Both branches place the label the same way; the count is decremented as the
                    // leading highlighted sites are passed.
                    if (weatherStationSitesCount > 0)
                    {
                        BindLabel(site.SiteName, labelLeft, labelTop, fontSize, site.IsSelected, linearLayoutPortfolioGraph, siteFactor, site.siterefno, tblRow);
                        labelLeft += siteFactor;
                        weatherStationSitesCount--;
                    }
                    else
                    {
                        BindLabel(site.SiteName, labelLeft, labelTop, fontSize, site.IsSelected, linearLayoutPortfolioGraph, siteFactor, site.siterefno, tblRow);
                        labelLeft += siteFactor;
                    }
                }
                chartHorizontalAxis.TickThickness = 0f;
                horizontalAxis.TickThickness = 0f;
                // Both flags are set just before they are tested, so the leader board is rebound
                // on every build that gets this far, with the current site selection.
                isAysncCallDone = true;
                isFrameLoaded = true;
                if (isFrameLoaded && isAysncCallDone)
                {
                    BindLeaderBoardDataWidget(siteRefNo);
                }
                ((HomeActivity)Activity).progressDialog.Dismiss();
            }
            catch (System.Exception)
            {
                NoDataException();
            }

            // reset the selected doughnut when the chart was not refreshed from the pie chart
            Android.Support.V4.App.Fragment pieFragment = FragmentManager.FindFragmentByTag("PIE");
            // A refresh that did not come from a doughnut tap clears the pie chart's DoughnutId;
            // fromPie is consumed here whether or not the build succeeded.
            if (pieFragment != null)
            {
                PieChartFragment pieChart = (PieChartFragment)pieFragment;
                if (pieChart != null && !fromPie)
                {
                    pieChart.DoughnutId = 0;
                }
                fromPie = false;
            }
        }

        // hide the chart and disable the options without data
        private void NoDataException()
        {
            ((HomeActivity)Activity).progressDialog.Dismiss();
            // Clears both charts and their labels so nothing stale remains behind the no-data
            // text.
            rootView.FindViewById<RelativeLayout>(Resource.Id.PGraphAxis).RemoveAllViews();
            rootView.FindViewById<RelativeLayout>(Resource.Id.PGraph).RemoveAllViews();
            rootView.FindViewById<RelativeLayout>(Resource.Id.PGraphAxis).Visibility = ViewStates.Gone;
            rootView.FindViewById<RelativeLayout>(Resource.Id.PGraph).Visibility = ViewStates.Gone;
            rootView.FindViewById<RelativeLayout>(Resource.Id.Cat).Visibility = ViewStates.Visible;
            rootView.FindViewById<RelativeLayout>(Resource.Id.Unit).Visibility = ViewStates.Visible;
            rootView.FindViewById<RelativeLayout>(Resource.Id.Sort).Visibility = ViewStates.Visible;
            // Each option keeps its arrow only if its caption has more than one character;
            // otherwise the arrow is hidden and the panel disabled, so an option with nothing
            // chosen cannot be opened.
            if (rootView.FindViewById<TextView>(Resource.Id.txtSelectedCategory).Text.Length > 1)
            {
                rootView.FindViewById<ImageView>(Resource.Id.imgSelectCategory).Visibility = ViewStates.Visible;
            }
            else
            {
                rootView.FindViewById<ImageView>(Resource.Id.imgSelectCategory).Visibility = ViewStates.Gone;
                rootView.FindViewById<RelativeLayout>(Resource.Id.Cat).Enabled = false;
            }
            if (rootView.FindViewById<TextView>(Resource.Id.txtSelectedUnit).Text.Length > 1)
            {
                rootView.FindViewById<ImageView>(Resource.Id.imgSelectUnit).Visibility = ViewStates.Visible;
            }
            else
            {
                rootView.FindViewById<ImageView>(Resource.Id.imgSelectUnit).Visibility = ViewStates.Gone;
                rootView.FindViewById<RelativeLayout>(Resource.Id.Unit).Enabled = false;
            }
            if (rootView.FindViewById<TextView>(Resource.Id.txtSortBy).Text.Length > 1)
            {
                rootView.FindViewById<ImageView>(Resource.Id.imgSortBy).Visibility = ViewStates.Visible;
            }
            else
            {
                rootView.FindViewById<ImageView>(Resource.Id.imgSortBy).Visibility = ViewStates.Gone;
                rootView.FindViewById<RelativeLayout>(Resource.Id.Sort).Enabled = false;
            }
            // Legends and period captions belong to drawn data and are hidden; saving is disabled
            // because there is no chart to capture.
            rootView.FindViewById<View>(Resource.Id.viewLegendCurrent).Visibility = ViewStates.Gone;
            rootView.FindViewById<View>(Resource.Id.viewLegendRef).Visibility = ViewStates.Gone;
            rootView.FindViewById<TextView>(Resource.Id.txtRefPeriod).Visibility = ViewStates.Gone;
            rootView.FindViewById<TextView>(Resource.Id.txtCurrentPeriod).Visibility = ViewStates.Gone;
            rootView.FindViewById<TextView>(Resource.Id.txtPeriodTitle).Visibility = ViewStates.Gone;
            rootView.FindViewById<ImageView>(Resource.Id.imgbtnSavePng).Enabled = false;
        }

        // load the leader board widget with the sorted sites
        private void BindLeaderBoardDataWidget(string siteRefNo)
        {
            // The leader board gets the list sorted by SortAndBindChart, not the highlighted order
            // passed to BindChartData, plus the selected site reference.
            LeaderBoard leaderBoard = new LeaderBoard();
            leaderBoard.newSites = newObjSitesSorted;
            leaderBoard.siteRefNo = siteRefNo;
            leaderBoard.portfolioId = portfolioId;
            leaderBoard.dateOfInterest = dateOfInterest;
            Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
            WidgetLayoutFragment widgetLayout = (WidgetLayoutFragment)FragmentManager.FindFragmentById(Resource.Id.widgetPortfolioContainer);
            // Replaced only when the widget layout reports a leader board container id above 0;
            // the fragment is tagged LeaderBoard.
            if (widgetLayout.leaderBoardContainerId > 0)
            {
                transaction.Replace(widgetLayout.leaderBoardContainerId, leaderBoard, "LeaderBoard");
                transaction.Commit();
            }
            // The highlight lists are dropped here; both refresh methods build new ones before
            // use.
            weatherstationsitesList = null;
            pieChartSitesList = null;
        }

        // add a rotated site name label under the chart
        private void BindLabel(string sitename, double left, double top, double fontSize, bool SetDifferentColor, RelativeLayout portfolioGraph, double siteFactor, string siteRefNo, TableRow tblRow)
        {
            // Creates one clickable site label, positioned by margins inside the chart's
            // RelativeLayout.
            TextView txtSite = new TextView(Activity);
            txtSite.Text = sitename;
            txtSite.SetTextSize(ComplexUnitType.Px, (float)fontSize);
            // Height is 35% of the label step, e.g. 72.5 gives 25 px.
            txtSite.SetHeight(Convert.ToInt16(siteFactor * 0.35));
            txtSite.Gravity = GravityFlags.Left;
            txtSite.SetSingleLine(true);
            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            // Placed at the running left offset and lifted 10 px above labelTop.
            layoutParams.SetMargins((int)left, (int)top - 10, 0, 0);
            // Grey for ordinary sites and a highlight colour for sites flagged IsSelected by a
            // weather or pie refresh; the site held in SiteId then overrides both with green.
            if (!SetDifferentColor)
            {
                txtSite.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
            }
            else
            {
                txtSite.SetTextColor(Android.Graphics.Color.ParseColor("#A40047"));
            }
            // siteRefNo must be numeric here; int.Parse throws otherwise, which ends in
            // BindChartData's catch.
            if (!string.IsNullOrEmpty(siteRefNo) && int.Parse(siteRefNo) == SiteId)
            {
                txtSite.SetTextColor(Android.Graphics.Color.Green);
            }
            txtSite.LayoutParameters = layoutParams;
            txtSite.Gravity = GravityFlags.Left;
            txtSite.SetTypeface(Typeface.Create("helvetica neue", TypefaceStyle.Normal), TypefaceStyle.Normal);
            // A click selects or deselects the site for the widgets; a long click selects it in
            // the home page's site list.
            txtSite.Click += ReloadWidgetFrame;
            txtSite.Clickable = true;
            txtSite.LongClick += ReloadWidgetFrameAndSiteFrame;
            // The tag "reference|name" is the only link back to the site: the click handlers split
            // it on '|' for the reference (part 0) and the name (part 1).
            txtSite.Tag = siteRefNo + "|" + sitename;
            // Rotated a quarter turn about its left edge (PivotX 0), so the name runs upwards
            // along its column.
            txtSite.Rotation = 270f;
            txtSite.PivotX = 0f;
            txtSite.BringToFront();
            portfolioGraph.AddView(txtSite);
        }

        // long click on a site label selects the site in the site list of the home page
        private void ReloadWidgetFrameAndSiteFrame(object sender, View.LongClickEventArgs e)
        {
            // The dialog stays up while the home page reacts to the new spinner selection.
            if (!((HomeActivity)Activity).progressDialog.IsShowing)
            {
                ((HomeActivity)Activity).progressDialog.Show();
            }
            TextView txtSite = (TextView)sender;
            // Reaches the graph layout and the home layout by fixed counts of Parent hops, so
            // these casts depend on the exact view nesting of the layouts; changing that nesting
            // breaks this lookup.
            RelativeLayout graphLayout = (RelativeLayout)txtSite.Parent.Parent.Parent.Parent;
            LinearLayout homeLayout = (LinearLayout)graphLayout.Parent.Parent.Parent.Parent.Parent.Parent;
            Spinner spinnerSites = (Spinner)homeLayout.FindViewById(Resource.Id.spinnerSitesHome);
            ArrayAdapter adapter = (ArrayAdapter)spinnerSites.Adapter;
            string siteName;
            if (txtSite != null)
            {
                // The site name is the part after '|' in the label's tag.
                siteName = txtSite.Tag.ToString().Split('|')[1];
            }
            else
            {
                siteName = "";
            }
            // Selects the first spinner item whose text equals the name; NeedWidgetsRefresh is set
            // first so the next LoadChartContents also replaces the widget fragment. With no match
            // nothing is selected.
            for (int i = 0; i < adapter.Count; i++)
            {
                if (adapter.GetItem(i).ToString() == siteName)
                {
                    NeedWidgetsRefresh = true;
                    spinnerSites.SetSelection(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Posted from ReloadWidgetFrame with a one-second delay; it enables the last clicked label
        /// again, ending its click lock.
        /// </summary>
        public void Run()
        {
            labelClick.Enabled = true;
        }

        // click on a site label loads the widgets of the site, a second click loads the portfolio widgets again
        private void ReloadWidgetFrame(object sender, EventArgs e)
        {
            // Each click disables the label for one second to absorb repeated taps; a previously
            // locked label is unlocked at once, since labelClick tracks only one.
            try
            {
                if (labelClick != null)
                {
                    labelClick.Enabled = true;
                }
                labelClick = (TextView)sender;
                labelClick.Enabled = false;
                labelClick.PostDelayed(this, 1000);
                // Acts only when the widget counters in the application object are equal and the
                // network is available; otherwise the click only locks the label.
                if ((Activity.Application as MyApplication).WidgetCount == (Activity.Application as MyApplication).WidgetNo && Utils.IsNetworkAvailable)
                {
                    // Clears the weather or pie highlight flags on the bound records; label
                    // colours are handled separately below.
                    foreach (usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result obj in newObjSitesInternalSorting)
                    {
                        obj.IsSelected = false;
                    }
                    if (SelectedTextView != null)
                    {
                        SelectedTextView.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
                    }
                    SelectedTextView = (TextView)sender;
                    string selectedSiteRefNo;
                    if (SelectedTextView != null)
                    {
                        // The reference is the part before '|' in the tag, trimmed.
                        selectedSiteRefNo = SelectedTextView.Tag.ToString().Split('|')[0].Trim();
                    }
                    else
                    {
                        selectedSiteRefNo = "";
                    }
                    // A reference different from SiteId selects that site; an empty reference, or
                    // a click on the highlighted site again, takes the else branch back to the
                    // portfolio. E.g. SiteId 0, click site 17: green, widgets for 17, SiteId 17;
                    // click 17 again: grey, portfolio widgets, SiteId 0.
                    if (!string.IsNullOrEmpty(selectedSiteRefNo) && int.Parse(selectedSiteRefNo) != SiteId)
                    {
                        SelectedTextView.SetTextColor(Android.Graphics.Color.Green);
                        // siteRefNo also feeds LoadChartContents and BindChartData, so later
                        // reloads follow the per-site fetch and period rules while it is set.
                        siteRefNo = selectedSiteRefNo.Trim();
                        WidgetLayoutFragment widgetFragment = new WidgetLayoutFragment();
                        widgetFragment.portfolioId = portfolioId;
                        widgetFragment.dateOfInterest = dateOfInterest;
                        widgetFragment.siteRefNo = selectedSiteRefNo.Trim();
                        widgetFragment.IsWidgetsRefresh = true;
                        widgetFragment.IsPortfolioLevel = true;
                        widgetFragment.newSites = newObjSitesSorted;
                        Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                        transaction.Detach(widgetFragment);
                        transaction.Replace(Resource.Id.widgetPortfolioContainer, widgetFragment);
                        transaction.Attach(widgetFragment);
                        transaction.Commit();
                        SiteId = int.Parse(selectedSiteRefNo);
                    }
                    else
                    {
                        SelectedTextView.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
                        siteRefNo = string.Empty;
                        WidgetLayoutFragment widgetFragment = new WidgetLayoutFragment();
                        widgetFragment.portfolioId = portfolioId;
                        widgetFragment.dateOfInterest = dateOfInterest;
                        widgetFragment.siteRefNo = "";
                        widgetFragment.IsPortfolioLevel = true;
                        widgetFragment.newSites = newObjSitesSorted;
                        Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                        transaction.Detach(widgetFragment);
                        transaction.Replace(Resource.Id.widgetPortfolioContainer, widgetFragment);
                        transaction.Attach(widgetFragment);
                        transaction.Commit();
                        SiteId = 0;
                    }
                    // All other labels in the same layout turn grey, which also removes any
                    // weather or pie highlight colour.
                    RelativeLayout labelsLayout = (RelativeLayout)SelectedTextView.Parent;
                    for (int i = 0; i < labelsLayout.ChildCount; i++)
                    {
                        View child = labelsLayout.GetChildAt(i);
                        if (child is TextView)
                        {
                            TextView txtChild = (TextView)child;
                            if (txtChild.Tag != SelectedTextView.Tag)
                            {
                                txtChild.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
                            }
                        }
                    }
                }
            }
            catch
            {
                (Activity.Application as MyApplication).WidgetCount = 0;
                (Activity.Application as MyApplication).WidgetNo = 0;
                // On any failure the widget counters and the selected site are reset to 0.
                SiteId = 0;
            }
        }

        // split the sites into current period and reference period values
        private void GenerateChartData(IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesInternal)
        {
            // Rebuilt on every call, so no entry from an earlier build survives.
            newObjSitesInternalCurrent = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            newObjSitesInternalRef = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            foreach (usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result item in newObjSitesInternal)
            {
                // A site with a single record gets a zero placeholder in the other period list,
                // keeping both lists aligned by site. E.g. records A current 10, A reference 8, B
                // current 5 give current = [A 10, B 5] and reference = [A 8, B 0].
                if (newObjSitesInternal.Count(m => m.siterefno == item.siterefno) == 1)
                {
                    // IsRefPeriod must have a value; .Value throws on null.
                    if (item.IsRefPeriod.Value)
                    {
                        newObjSitesInternalRef.Add(item);
                        newObjSitesInternalCurrent.Add(new usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result { Consumptionvalue = 0d, SiteName = item.SiteName, siterefno = item.siterefno });
                    }
                    else
                    {
                        newObjSitesInternalCurrent.Add(item);
                        newObjSitesInternalRef.Add(new usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result { Consumptionvalue = 0d, SiteName = item.SiteName, siterefno = item.siterefno });
                    }
                }
                else if (item.IsRefPeriod.Value)
                {
                    newObjSitesInternalRef.Add(item);
                }
                else
                {
                    newObjSitesInternalCurrent.Add(item);
                }
            }
        }

        // create the data points for a series
        private Java.Util.ArrayList getChartData(IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesInternal, string param)
        {
            // Wraps records as MonthResult points in a Java list for the chart series; an empty
            // param gives zero values, any other uses Consumptionvalue.
            Java.Util.ArrayList chartData = new Java.Util.ArrayList();
            MonthResult result;
            // A one-record list is preceded by an extra zero point in category "0", so such a
            // series has two categories instead of one.
            if (newObjSitesInternal.Count == 1)
            {
                result = new MonthResult("0", 0d);
                chartData.Add(result);
            }
            for (int i = 0; i < newObjSitesInternal.Count; i++)
            {
                if (param == "")
                {
                    result = new MonthResult(newObjSitesInternal[i].SiteName, 0d);
                }
                else
                {
                    result = new MonthResult(newObjSitesInternal[i].SiteName, Convert.ToDouble(newObjSitesInternal[i].Consumptionvalue));
                }
                chartData.Add(result);
            }
            return chartData;
        }

        #region User Interaction Events

        // user click event on the sort by option of the chart
        private void barImage_click(object sender, EventArgs e)
        {
            // The open tooltip is closed first so it does not sit over the drop-down.
            if (tooltipBehavior != null)
            {
                tooltipBehavior.Close();
            }
            Sorting_Click();
        }

        private void Sorting_Click()
        {
            if (Utils.IsNetworkAvailable)
            {
                Spinner spinnerSortOptions = rootView.FindViewById<Spinner>(Resource.Id.spinSortOptions);
                // Touching the spinner clears isBarUnitAction; the handler is attached on each
                // opening.
                spinnerSortOptions.Touch += S_Touch;
                // Cleared so the ItemSelected raised by attaching the adapter below is treated as
                // programmatic.
                isBarUnitAction = false;
                // the last used sort option is stored in the preferences
                AppPreferences data = new AppPreferences(mContext);
                if (data.getKey("Sorting") == "")
                {
                    data.saveKey("Sorting", "Sort by Region");
                }
                // bind the spinner to the adapter and select the saved option
                spinnerAdapter spnAdapter = new spinnerAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, SortOptions); spnAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                // A new adapter per opening, so the black row follows the saved Sorting value.
                spinnerSortOptions.Adapter = spnAdapter;
                if (!string.IsNullOrWhiteSpace(data.getKey("Sorting")))
                {
                    spinnerSortOptions.SetSelection(spnAdapter.GetPosition(data.getKey("Sorting")));
                }

                // perform a click to open it
                spinnerSortOptions.PerformClick();
                // hide the spinner text, not the drop-down items
                TextView txtView = (TextView)(spinnerSortOptions.GetChildAt(0));
                {
                    if (txtView != null)
                    {
                        txtView.Visibility = ViewStates.Gone;
                    }
                }
            }
            else
            {
                Toast.MakeText(Activity, Resources.GetText(Resource.String.no_connection), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Shared touch handler of the sort and the unit spinner; it clears only isBarUnitAction.
        /// </summary>
        private void S_Touch(object sender, View.TouchEventArgs e)
        {
            isBarUnitAction = false;
        }

        // locate the item, then sort and render
        private void Sorting_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;

            // The first call after Sorting_Click only arms the flag; later calls carry a real
            // choice, which is saved under Sorting and redrawn from the unsorted newObjSites.
            if (isBarUnitAction)
            {
                // get the value from the item at the position to sort by
                AppPreferences data = new AppPreferences(mContext);
                RelativeLayout RPortfolioGraph = rootView.FindViewById<RelativeLayout>(Resource.Id.PGraph);

                string selectedParam = spinner.GetItemAtPosition(e.Position).ToString();
                TextView txtMainTitle = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioTitle);

                rootView.FindViewById<TextView>(Resource.Id.txtSortBy).Text = selectedParam;
                data.saveKey("Sorting", selectedParam);

                // sort the chart by the selected param
                if (!((HomeActivity)Activity).progressDialog.IsShowing)
                { ((HomeActivity)Activity).progressDialog.Show(); }
                (Activity.Application as MyApplication).IsPortfolioLoad = false;

                // An empty unitId makes SortAndBindChart refresh the three captions from
                // preferences.
                SortAndBindChart(newObjSites, "", rootView, RPortfolioGraph, txtMainTitle);
            }
            else
            {
                // the selection raised by attaching the adapter only arms the flag
                isBarUnitAction = true;
            }
            // hide the spinner text but show the opening items

            TextView txtView = (TextView)(spinner.GetChildAt(0));
            if (txtView != null)
            {
                txtView.Visibility = ViewStates.Gone;
            }

            // bring the option panels to the front
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Cat).BringToFront();
            // Panels are raised in this order, so the sort panel ends up topmost.
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Unit).BringToFront();
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Sort).BringToFront();
        }


        // save the chart as an image
        private void CreateSaveBitmapAsync(View rootView)
        {
            // the image is saved in the Downloads folder of the device

            Date now = new Date();
            // Writes to the public Downloads folder; from Android M on, the click handler checks
            // permission before calling this.
            string ExternalStorePath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
            // The timestamp to the second keeps names apart; a file with the same name is deleted
            // first because FileMode.CreateNew fails on an existing file.
            string fileName = "PortfolioGraph " + Android.Text.Format.DateFormat.Format("yyyy-MM-dd_HH-mm-ss", now) + ".png";
            string path = System.IO.Path.Combine(ExternalStorePath, fileName);
            if (System.IO.File.Exists(path))
                System.IO.File.Delete(path);
            if (!System.IO.Directory.Exists(ExternalStorePath))
            {
                System.IO.Directory.CreateDirectory(ExternalStorePath);
            }
            // set a background colour for the bitmap (the default background is transparent)
            rootView.DrawingCacheEnabled = true;
            // White is set so the snapshot is not transparent; the click handler removes it after
            // this returns.
            rootView.SetBackgroundColor(Android.Graphics.Color.White);

            // Copies the drawing cache so the bitmap stays valid after the cache is turned off.
            Android.Graphics.Bitmap bitmap = Android.Graphics.Bitmap.CreateBitmap(rootView.GetDrawingCache(true));
            rootView.DrawingCacheEnabled = false;

            // open a FileStream on the path the bitmap is saved to
            using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.CreateNew))
            {
                /*This compresses the Bitmap into JPEG format and write/copy it into the FileStream/path*/
                bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 95, fs);
            }

            // Asks the media scanner to index the new file so other apps list it.
            Android.Content.Intent scanFileIntent = new Android.Content.Intent(Android.Content.Intent.ActionMediaScannerScanFile);
            Android.Net.Uri contentUri = Android.Net.Uri.FromFile(new Java.IO.File(path));
            scanFileIntent.SetData(contentUri);
            Activity.SendBroadcast(scanFileIntent);

            Toast.MakeText(Activity, "Image has been saved to this device", ToastLength.Long).Show();

        }
        // initialise the PortfolioViewModel
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Created before OnCreateView, which starts LoadChartContents and needs it.
            portfolioViewModel = new PortfolioViewModel();
        }
        // handle all the events of the portfolio graph page
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = inflater.Inflate(Resource.Layout.portfolioGraph_fragment_layout, container, false);
            RelativeLayout linearLayoutPortfolioGraph = (RelativeLayout)rootView.FindViewById(Resource.Id.PGraph);
            TextView tPorfolioTitle = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioTitle);
            AppPreferences data = new AppPreferences(mContext);
            // Cleared so the first build takes category and unit from the fetched data, and
            // SetInitialCategoryParameter shows placeholders when nothing is fetched.
            data.deleteKey("DefaultCategory");
            data.deleteKey("DefaultUnit");
            // These strings must match the case labels of the sort switches and the saved Sorting
            // value.
            SortOptions.Add("Sort by Region");
            SortOptions.Add("Sort by NLA");
            (Activity.Application as MyApplication).IsPortfolioLoad = false;

            // Started without awaiting (async void), so the handlers below are attached while the
            // data is still loading.
            LoadChartContents("", rootView, linearLayoutPortfolioGraph, "", category, tPorfolioTitle);
            // save button: downloads the portfolio graph as an image
            ImageView imgbtnSavePng = (ImageView)rootView.FindViewById(Resource.Id.imgbtnSavePng);
            imgbtnSavePng.Click += (s, e) =>
            {
                Utils baseActivity = new Utils();
                // Below Android M there are no runtime permissions, so the image is saved at once;
                // from M on the helper must report permission first.
                if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                {
                    CreateSaveBitmapAsync(rootView);
                }
                else if (baseActivity.CreateSaveBitmapPermissionAsync(base.Activity))
                {
                    CreateSaveBitmapAsync(rootView);
                }
                // set the background back to null; it was made white for the download
                rootView.Background = null;
            };
            // the category panel loads the category options
            RelativeLayout panelCategory = (RelativeLayout)rootView.FindViewById(Resource.Id.Cat);
            panelCategory.Click += CategoryImage_Click;

            // the unit panel loads the unit options
            RelativeLayout panelUnit = (RelativeLayout)rootView.FindViewById(Resource.Id.Unit);
            panelUnit.Click += UnitImage_Click;

            // the sort panel loads the sort options
            RelativeLayout panelSort = (RelativeLayout)rootView.FindViewById(Resource.Id.Sort);
            panelSort.Click += barImage_click;

            // category spinner (see Category_ItemSelected)
            Spinner spinerCategory = (Spinner)rootView.FindViewById(Resource.Id.spinCategory);
            spinerCategory.ItemSelected += Category_ItemSelected;

            // unit spinner (see Unit_ItemSelected)
            Spinner spinnerUnit = (Spinner)rootView.FindViewById(Resource.Id.spinUnit);
            spinnerUnit.ItemSelected += Unit_ItemSelected;

            // sort spinner (see Sorting_ItemSelected)
            Spinner spinnerSortOptions = (Spinner)rootView.FindViewById(Resource.Id.spinSortOptions);
            spinnerSortOptions.ItemSelected += Sorting_ItemSelected;

            // a click on the graph closes the tooltip
            RelativeLayout PGraph = (RelativeLayout)rootView.FindViewById(Resource.Id.portfolioGraphRoot);
            // Tapping the graph area closes any open tooltip.
            PGraph.Click += (s, e) =>
            {
                if (tooltipBehavior != null)
                {
                    tooltipBehavior.Close();
                }
            };
            // observe the horizontal scroll view
            rootView.FindViewById<ObservableHorizontalScrollView>(Resource.Id.hsView).setScrollViewListener(this);
            return rootView;
        }

        // close the tool tip when the chart is scrolled
        public void OnScrollChanged(ObservableHorizontalScrollView scrollView)
        {
            // Exceptions from closing the tooltip are swallowed so scrolling goes on.
            try
            {
                if (tooltipBehavior != null)
                {
                    tooltipBehavior.Close();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs after a failed or empty load: only when no category is saved does it show the
        /// panels with placeholder captions and enable only the category panel, so a category must
        /// be picked before unit or sort can be opened.
        /// </summary>
        private void SetInitialCategoryParameter()
        {
            AppPreferences data = new AppPreferences(mContext);
            if (string.IsNullOrEmpty(data.getKey("DefaultCategory")))
            {
                ((RelativeLayout)rootView.FindViewById(Resource.Id.Cat)).Visibility = ViewStates.Visible;
                ((RelativeLayout)rootView.FindViewById(Resource.Id.Unit)).Visibility = ViewStates.Visible;
                ((RelativeLayout)rootView.FindViewById(Resource.Id.Sort)).Visibility = ViewStates.Visible;

                ((RelativeLayout)rootView.FindViewById(Resource.Id.Cat)).Enabled = true;
                ((RelativeLayout)rootView.FindViewById(Resource.Id.Unit)).Enabled = false;
                ((RelativeLayout)rootView.FindViewById(Resource.Id.Sort)).Enabled = false;

                ((TextView)rootView.FindViewById(Resource.Id.txtSelectedCategory)).Visibility = ViewStates.Visible;
                ((TextView)rootView.FindViewById(Resource.Id.txtSelectedUnit)).Visibility = ViewStates.Visible;
                ((TextView)rootView.FindViewById(Resource.Id.txtSortBy)).Visibility = ViewStates.Visible;


                ((ImageView)rootView.FindViewById(Resource.Id.imgSelectCategory)).Visibility = ViewStates.Visible;
                ((ImageView)rootView.FindViewById(Resource.Id.imgSelectUnit)).Visibility = ViewStates.Visible;
                ((ImageView)rootView.FindViewById(Resource.Id.imgSortBy)).Visibility = ViewStates.Visible;
                rootView.FindViewById<TextView>(Resource.Id.txtSelectedCategory).Text = "Category";
                rootView.FindViewById<TextView>(Resource.Id.txtSelectedUnit).Text = "Parameter";
                rootView.FindViewById<TextView>(Resource.Id.txtSortBy).Text = data.getKey("Sorting");
            }
        }

        /// <summary>
        /// Opens the category drop-down when online, closing the tooltip first.
        /// </summary>
        private void CategoryImage_Click(object sender, EventArgs e)
        {
            if (Utils.IsNetworkAvailable)
            {
                if (tooltipBehavior != null)
                {
                    tooltipBehavior.Close();
                }
                LoadCategoryOptions("");
            }
            else
            {
                Toast.MakeText(Activity, Resources.GetText(Resource.String.no_connection), ToastLength.Long).Show();
            }
        }

        // bind the category values to the category spinner and open it
        public void LoadCategoryOptions(string CategoryName)
        {
            // Stores the name passed in; the drop-down itself is always rebuilt from CategoryObj.
            SetCategoryName = CategoryName;
            try
            {
                // Cleared so the selection raised by attaching the adapter only arms the flag.
                isUserCategoryAction = false;
                // Nothing happens until LoadChartContents has stored CategoryObj.
                if (CategoryObj != null)
                {
                    // fill Category from CategoryObj
                    Spinner spinner = rootView.FindViewById<Spinner>(Resource.Id.spinCategory);
                    // Names are trimmed and sorted alphabetically.
                    Category = CategoryObj.Select(p => p.DeviceCategory.Trim()).OrderBy(p => p).ToList();
                    // With one category a placeholder is put first; Category_ItemSelected ignores
                    // it.
                    if (CategoryObj.Count == 1)
                    {
                        Category.Insert(0, "-- Select Category --");
                    }
                    // bind the categories to the spinner and select the saved one
                    CategorySpinnerAdapter adapter = new CategorySpinnerAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, Category); adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    spinner.Adapter = adapter;
                    AppPreferences data = new AppPreferences(mContext);
                    if (!string.IsNullOrWhiteSpace(data.getKey("DefaultCategory")))
                    {
                        spinner.SetSelection(adapter.GetPosition(data.getKey("DefaultCategory")));
                    }
                    // PerformClick opens the drop-down for the user right away.
                    spinner.PerformClick();
                    TextView txtView = (TextView)(spinner.GetChildAt(0));
                    if (txtView != null)
                    {
                        txtView.Visibility = ViewStates.Gone;
                    }
                }
            }
            catch (System.Exception)
            {

            }

        }
        /// <summary>
        /// Same as the category click, for the unit drop-down, which is opened.
        /// </summary>
        private void UnitImage_Click(object sender, EventArgs e)
        {
            if (Utils.IsNetworkAvailable)
            {
                if (tooltipBehavior != null)
                {
                    tooltipBehavior.Close();
                }
                LoadUnitOptions(true);
            }
            else
            {
                Toast.MakeText(Activity, Resources.GetText(Resource.String.no_connection), ToastLength.Long).Show();
            }
        }

        // load the units of the saved category
        public async Task<bool> BindUnits(bool isOpen)
        {
            ((RelativeLayout)rootView.FindViewById(Resource.Id.Unit)).Enabled = true;
            ((RelativeLayout)rootView.FindViewById(Resource.Id.Sort)).Enabled = true;
            // Resolves the category id: the saved DefaultCategory if any, otherwise the first
            // fetched category, otherwise 0. A saved name missing from CategoryObj makes
            // FirstOrDefault return null and the property access throw.
            AppPreferences data = new AppPreferences(mContext);
            string categorySelection = data.getKey("DefaultCategory");
            WebApiCall objWebApi = new WebApiCall();
            int catId = 0;
            if (!string.IsNullOrEmpty(categorySelection))
            {
                if (CategoryObj != null && CategoryObj.Count > 0)
                {
                    catId = Convert.ToInt16(CategoryObj.Where(x => x.DeviceCategory == categorySelection).FirstOrDefault().CategoryID);
                }
            }
            else if (CategoryObj != null && CategoryObj.Count > 0)
            {
                catId = Convert.ToInt16(CategoryObj.FirstOrDefault().CategoryID);
            }
            // then get all the units and list them
            UnitsObjs = await objWebApi.PortfolioGraphUnitsListCall(Convert.ToInt16(portfolioId), catId);
            // Sorted by name so the first entry is a stable default.
            UnitsObjs = UnitsObjs.OrderBy(m => m.UnitName).ToList();
            // keep the saved unit if it is in the list, otherwise take the first
            if (!(UnitsObjs.Select(p => p.UnitName).Contains(data.getKey("DefaultUnit"))))
            {
                // A saved unit that the fetched category does not offer is replaced by the first
                // unit name, so a category change does not keep a unit from another category.
                data.saveKey("DefaultUnit", UnitsObjs.Select(p => p.UnitName).FirstOrDefault());
            }
            rootView.FindViewById<TextView>(Resource.Id.txtSelectedUnit).Text = data.getKey("DefaultUnit");
            // Returns true once units are stored; failures surface as exceptions rather than
            // false.
            return true;
        }


        // when category image was clicked - this method is called 
        private async void Category_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // NOTE - Every chart options we get the data newly where need to call from backing side(service || backing class || dbaccess)because the options will be changed as per category and unit names
            Spinner Sender = (Spinner)sender;
            // Ignores the programmatic selection raised by LoadCategoryOptions; see
            // isUserCategoryAction.
            if (isUserCategoryAction)
            {
                AppPreferences data = new AppPreferences(mContext);
                RelativeLayout RPortfolioGraph = rootView.FindViewById<RelativeLayout>(Resource.Id.PGraph);
                TextView txtMainTitle = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioTitle);

                string selectedParam = Sender.GetItemAtPosition(e.Position).ToString();
                if (!string.IsNullOrEmpty(selectedParam))
                {
                    if (selectedParam != "-- Select Category --")
                    {
                        rootView.FindViewById<TextView>(Resource.Id.txtSelectedCategory).Text = selectedParam;
                        // save the value in the preferences, because it is read again elsewhere through data.getKey
                        //passing the value will help to identify the exact category for the respective graph
                        data.saveKey("DefaultCategory", selectedParam);
                        string Sortvalues = data.getKey("Sorting");
                        // Looks up the id by exact name; the drop-down shows trimmed names, so a
                        // stored name with extra spaces finds no match and the id stays "0".
                        var selectedCat = CategoryObj.Where(x => x.DeviceCategory == selectedParam);

                        // get the category id
                        string categoryId = "0";
                        if (selectedCat.Count() != 0)
                        {
                            categoryId = selectedCat.FirstOrDefault().CategoryID.ToString();
                        }
                        // show the progress dialog until the units are fetched
                        if (!((HomeActivity)Activity).progressDialog.IsShowing)
                        {
                            ((HomeActivity)Activity).progressDialog.Show();
                        }

                        // wait for the unit list
                        IsUnitsLoaded = await BindUnits(false);
                        // the widgets are loaded again, so NeedWidgetsRefresh is set
                        NeedWidgetsRefresh = true;
                        // Clears the site highlight because the new category brings a new site
                        // set.
                        SiteId = 0;
                        // Units were fetched first so LoadChartContents resolves the unit id from
                        // the checked DefaultUnit; the empty unitId passed here is replaced there.
                        if (IsUnitsLoaded)
                        {
                            LoadChartContents("", rootView, RPortfolioGraph, selectedParam, categoryId, txtMainTitle);
                        }

                    }
                }

            }
            else
            {
                isUserCategoryAction = true;
            }

            TextView txtView = (TextView)(Sender.GetChildAt(0));
            if (txtView != null)
            {
                txtView.Visibility = ViewStates.Gone;
            }

            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Cat).BringToFront();
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Unit).BringToFront();
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Sort).BringToFront();
        }

        // bind the units to the unit spinner
        public void LoadUnitOptions(bool isOpen)
        {
            try
            {
                // Falls back to a single No Data Available entry when no units are known.
                if (UnitsObjs != null && UnitsObjs.Count > 0)
                {
                    Units = UnitsObjs.Select(p => p.UnitName).OrderBy(p => p).ToList();
                }
                else
                {
                    Units = new List<string> { "No Data Available" };
                }
                Spinner spinner = rootView.FindViewById<Spinner>(Resource.Id.spinUnit);
                spinner.Touch += S_Touch;
                // Cleared so the selection raised by attaching the adapter below is ignored and
                // the next selection is the user's.
                isUserUnitAction = false;
                UnitsSpinnerAdapter adapter = new UnitsSpinnerAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, Units); adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinner.Adapter = adapter;
                // select the unit chosen before
                AppPreferences data = new AppPreferences(mContext);
                if (!string.IsNullOrWhiteSpace(data.getKey("DefaultUnit")))
                    spinner.SetSelection(adapter.GetPosition(data.getKey("DefaultUnit")));
                // False only rebuilds the list; UnitImage_Click passes true to open it.
                if (isOpen)
                {
                    spinner.PerformClick();
                }

                TextView txtView = (TextView)(spinner.GetChildAt(0));
                if (txtView != null)
                {
                    txtView.Visibility = ViewStates.Gone;
                }

            }
            catch (System.Exception)
            {

            }
        }

        // called when the user selects a unit from the unit drop-down
        private void Unit_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            if (isUserUnitAction)
            {
                AppPreferences pref = new AppPreferences(mContext);
                TextView txtMainTitle = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioTitle);
                RelativeLayout RPortfolioGraph = rootView.FindViewById<RelativeLayout>(Resource.Id.PGraph);
                string selectedUnit = spinner.GetItemAtPosition(e.Position).ToString();
                rootView.FindViewById<TextView>(Resource.Id.txtSelectedUnit).Text = selectedUnit;
                // Saves the chosen unit, then resolves the category id from the saved category and
                // the unit id from UnitsObjs, each defaulting to "0" when not found.
                pref.deleteKey("DefaultUnit");
                pref.saveKey("DefaultUnit", selectedUnit);
                string Sortvalues = pref.getKey("Sorting");
                string selectedCategory = pref.getKey("DefaultCategory");
                // get the category id
                var selectedCat = CategoryObj.Where(x => x.DeviceCategory == selectedCategory);
                string categoryId = "0";
                if (selectedCat.Count() != 0)
                {
                    categoryId = selectedCat.FirstOrDefault().CategoryID.ToString();
                }
                // get the unit id
                var selectedUnitObj = UnitsObjs.Where(x => x.UnitName == selectedUnit);
                string unitId = "0";
                if (selectedUnitObj.Count() != 0)
                {
                    unitId = selectedUnitObj.FirstOrDefault().UnitID.ToString();
                }
                // with both ids known, show the progress dialog
                if (!((HomeActivity)Activity).progressDialog.IsShowing)
                {
                    ((HomeActivity)Activity).progressDialog.Show();
                }
                // the widgets must be refreshed for the chosen category and unit, and the site id is reset to 0
                NeedWidgetsRefresh = true;
                // The selected site is dropped and the widgets refreshed, as for a category
                // change.
                SiteId = 0;
                // LoadChartContents replaces unitId again from DefaultUnit, which now names the
                // same unit.
                LoadChartContents(unitId, rootView, RPortfolioGraph, selectedUnit, categoryId, txtMainTitle);

            }
            else
            {
                isUserUnitAction = true;
            }
            // hide the spinner text
            TextView txtView = (TextView)(spinner.GetChildAt(0));
            if (txtView != null)
            {
                txtView.Visibility = ViewStates.Gone;
            }
            // bring the option panels to the front
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Cat).BringToFront();
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Unit).BringToFront();
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Sort).BringToFront();
        }

        // called from PieChartFragment when a doughnut chart is tapped
        public async void RefreshPortfolioGraphFromPieChartClick(int doughnutId)
        {
            // Highlights the sites of a tapped doughnut: they move to the front of the chart and
            // their labels take the highlight colour.
            SiteId = 0;
            // Set so BindChartData keeps the pie chart's DoughnutId instead of resetting it.
            fromPie = true;
            // Fetches the site references of the doughnut; the UI work below continues after this
            // await.
            sitesList = await objCommonBL.GetSitesAsPerDonutChartId(doughnutId);
            pieChartSitesList = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            // Records whose trimmed siterefno appears in the fetched list form the tapped group,
            // and a reference listed twice adds its records twice; every other record goes to the
            // rest.
            List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> LeftSitesLists = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            RelativeLayout RPortfolioGraph = (RelativeLayout)rootView.FindViewById(Resource.Id.PGraph);
            TextView txtMainTitle = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioTitle);
            // the sites of the tapped doughnut chart
            pieChartSitesList.AddRange(newObjSites.Join(sitesList, item => item.siterefno.Trim(), site => site.Trim(),
                (item, site) => item));
            // and all the other sites
            LeftSitesLists.AddRange(newObjSites.Where(item => !pieChartSitesList.Contains(item)));
            // sort both lists by region or by NLA
            AppPreferences data = new AppPreferences(mContext);
            string sortParam = data.getKey("Sorting");
            // Sorted by the saved option as in SortAndBindChart, with region order as the default.
            switch (sortParam)
            {
                case "Sort by Region":
                    {
                        pieChartSitesList = pieChartSitesList.OrderBy(p => p.regionID).ThenBy(p => p.SiteName).ToList();
                        LeftSitesLists = LeftSitesLists.OrderBy(p => p.regionID).ThenBy(p => p.SiteName).ToList();
                        break;
                    }
                case "Sort by NLA":
                    {
                        pieChartSitesList = pieChartSitesList.OrderBy(p => p.NLAValue).ThenBy(p => p.SiteName).ToList();
                        LeftSitesLists = LeftSitesLists.OrderBy(p => p.NLAValue).ThenBy(p => p.SiteName).ToList();
                        break;
                    }
                default:
                    {
                        pieChartSitesList = pieChartSitesList.OrderBy(p => p.regionID).ThenBy(p => p.SiteName).ToList();
                        LeftSitesLists = LeftSitesLists.OrderBy(p => p.regionID).ThenBy(p => p.SiteName).ToList();
                        break;
                    }
            }

            // the other sites are not selected
            foreach (usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result obj in LeftSitesLists)
            {
                obj.IsSelected = false;
            }

            // the doughnut chart's sites are selected
            foreach (usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result obj in pieChartSitesList)
            {
                obj.IsSelected = true;
            }

            // Tapped group first, then the rest; the group's distinct reference count goes to
            // BindChartData.
            List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> allcat = pieChartSitesList.Concat(LeftSitesLists).ToList();

            BindChartData(allcat, "", rootView, RPortfolioGraph, pieChartSitesList.Distinct().Select(p => p.siterefno).Distinct().Count(), txtMainTitle);
            // this must be reset to empty, otherwise the full data is loaded into the widgets
            stationNumber = string.Empty;
        }
        #endregion
    }
}
