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
    public class PortfolioGraphFragment : Android.Support.V4.App.Fragment, HorizontalScrollViewListener, IRunnable
    {
        IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSites;
        IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesSorted;
        IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesInternalSorting;
        IList<usp_EDGE4_getAllUnitListForPortfolioCategory> UnitsObjs;
        string returnMessage = string.Empty;
        string loginname = string.Empty;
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
        bool isUserCategoryAction, isUserUnitAction, isBarUnitAction = false;
        Android.Widget.TextView SelectedTextView;
        View rootView;
        public bool IsUnitsLoaded = false;
        string stationNumber;
        private ChartTooltipBehavior tooltipBehavior;
        bool NeedWidgetsRefresh = false;
        List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> weatherstationsitesList = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
        List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> pieChartSitesList = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
        bool fromPie = false;
        PortfolioViewModel portfolioViewModel;
        public bool IsRenneren = false;
        int SiteId = 0;
        TextView labelClick;
        List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesInternalCurrent;
        List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesInternalRef;

        TorreRa.CommonBL.CommonBL objCommonBL = new TorreRa.CommonBL.CommonBL();
        List<string> sitesList = new List<string>();


        public PortfolioGraphFragment()
        {
        }

        // STEP19.10 - ValueBindingPortfolioPerformance calss to bind the data in for the chart
        class ValueBindingPortfolioPerformance : DataPointBinding
        {
            string propertyName;

            public ValueBindingPortfolioPerformance(string propertyName)
            {
                this.propertyName = propertyName;
            }

            /// <summary>
            /// The "Month" binding returns the site name as the category. Any other name returns
            /// the value, and a missing value is returned as null rather than 0.
            /// </summary>
            public override Java.Lang.Object GetValue(Java.Lang.Object p0)
            {
                if (propertyName == "Month")
                {
                    return ((MonthResult)p0).SiteName;
                }

                double? value = ((MonthResult)p0).Result;

                if (!value.HasValue)
                {
                    return null;
                }

                return value.GetValueOrDefault();
            }

        }

        // STEP19.12 - MonthResult class to get the site name and result values
        public class MonthResult : Java.Lang.Object
        {
            public double? Result { get; set; }
            public string SiteName { get; set; }
            public MonthResult(string month, double result)
            {
                SiteName = month;
                Result = result;
            }
        }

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
            /// Only the entry matching the saved sort option is drawn black and the others gray. A
            /// saved "Download" or "Refresh" that matches gets no colour set here.
            /// </summary>
            public override View GetDropDownView(int position, View cnvtView, ViewGroup prnt)
            {
                View view = GetView(position, cnvtView, prnt);
                TextView txtItem = (TextView)view.FindViewById(Android.Resource.Id.Text1);
                AppPreferences data = new AppPreferences(Android.App.Application.Context);
                string sortParam = data.getKey("Sorting");
                if (sortParam == txtItem.Text)
                {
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

            public override void SetSelection(int position)
            {
                // When the chosen position equals the current one, the base Spinner raises no
                // ItemSelected event. This override raises it by hand after the base call, so
                // picking the same entry again still reaches the listener. The listener must
                // already be set, otherwise this line throws.
                bool sameSelected = position == SelectedItemPosition;
                base.SetSelection(position);
                if (sameSelected)
                {
                    OnItemSelectedListener.OnItemSelected(this, SelectedView, position, SelectedItemId);
                }
            }
        }

        // STEP19.16 - getthe data to show in the chart. This method is called frpm the widget UX click(ie. all sites or a specific site)event
        public void RefreshPortfolioGraphFromWeatherWidget(string stationNumber)
        {
            SiteId = 0;
            weatherstationsitesList = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> LeftSitesLists = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            // Station ids are compared after trimming on both sides. A site with a null
            // WeatherStationID throws here.
            weatherstationsitesList = newObjSites.Where(p => p.WeatherStationID.Trim() == stationNumber.Trim()).ToList();
            LeftSitesLists = newObjSites.Where(p => p.WeatherStationID.Trim() != stationNumber.Trim()).ToList();
            AppPreferences preferences = new AppPreferences(mContext);
            string sortParam = preferences.getKey("Sorting");

            // Sites matched to the weather station are sorted and placed first, then the rest are
            // sorted the same way. Any unknown sort value falls back to region, then name.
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
            //STEP19.16.1 - assign isSelected property to false to highlight the website name in dark grey colour
            RelativeLayout RPortfolioGraph = (RelativeLayout)rootView.FindViewById(Resource.Id.PGraph);

            TextView txtMainTitle = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioTitle);
            foreach (usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result obj in LeftSitesLists)
            {
                obj.IsSelected = false;
            }

            //STEP19.16.2 -  assign isSelected property to true to highlight the website name in colour to users
            foreach (usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result obj in weatherstationsitesList)
            {
                obj.IsSelected = true;
            }
            //STEP19.16.3 - concat the records for which isSelected is true 
            List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> alllcat = weatherstationsitesList.Concat(LeftSitesLists).ToList();
            // STEP19.16.4 -  call BindChartData
            BindChartData(alllcat, "", rootView, RPortfolioGraph, weatherstationsitesList.Distinct().Select(p => p.siterefno).Distinct().Count(), txtMainTitle);
        }

        public override void OnResume()
        {
            base.OnResume();
            // The weather station number is cleared on resume so a returning screen does not keep
            // a station filter.
            stationNumber = string.Empty;
        }

        // load the portfolio data, the categories and the units and bind the chart
        public async void LoadChartContents(string unitId, View rootView, RelativeLayout linearLayoutPortfolioGraph, string param, string category, TextView tPorfolioTitle)
        {
            TextView txtPortfolioNoDataAvailable = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioNoDataAvailable);
            rootView.FindViewById<TextView>(Resource.Id.txtPortfolioUnit).Text = "";
            rootView.FindViewById<ImageView>(Resource.Id.imgbtnSavePng).Enabled = true;
            try
            {
                string unitName = "";
                AppPreferences data = new AppPreferences(mContext);
                if (data.getKey("Sorting") == "")
                {
                    data.saveKey("Sorting", "Sort by Region");
                }
                unitName = data.getKey("DefaultUnit");
                if (UnitsObjs != null)
                {
                    // The unit id is looked up from the saved unit name once units are known. If
                    // no unit has that name, FirstOrDefault returns null and the catch shows the
                    // no-data state.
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

                WebApiCall objWebApi = new WebApiCall();
                IList<usp_EDGE4_getDeviceCategoriesForPortfolioPerformanceGraph_Result> categories = await objWebApi.PortfolioGraphCategoryListCall(((HomeActivity)Activity).loginId, 0, 0, true, Convert.ToInt16(portfolioId));
                // The category list is fetched on every load but kept only the first time. Later
                // loads reuse the cached list.
                if (CategoryObj == null)
                {
                    CategoryObj = categories;
                }

                // An empty result leaves newObjSitesSorted pointing at the empty list, so the
                // leader board and widgets receive no sites.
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
                    newObjSitesSorted = newObjSites;
                    SetInitialCategoryParameter();
                }
            }
            catch (System.Exception)
            {
                rootView.FindViewById<ImageView>(Resource.Id.imgbtnSavePng).Enabled = false;
                txtPortfolioNoDataAvailable.Visibility = ViewStates.Visible;
                linearLayoutPortfolioGraph.Visibility = ViewStates.Gone;
                SetInitialCategoryParameter();
            }

            if (Activity == null)
            {
                return;
            }
            // reload the widgets for the whole portfolio
            if (NeedWidgetsRefresh)
            {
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
            // After every load the widget scroll view is scrolled back to the top, if the widget
            // container holds a fragment.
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
            // Captions are reset from the saved preferences only on a load with no unit and no
            // category chosen.
            if (string.IsNullOrEmpty(unitId) && category == "0")
            {
                rootView.FindViewById<TextView>(Resource.Id.txtSelectedCategory).Text = data.getKey("DefaultCategory");
                rootView.FindViewById<TextView>(Resource.Id.txtSelectedUnit).Text = data.getKey("DefaultUnit");
                rootView.FindViewById<TextView>(Resource.Id.txtSortBy).Text = data.getKey("Sorting");
            }
            BindChartData(newObjSitesSorted, unitId, rootView, linearLayoutPortfolioGraph, 0, tPortfolioTitle);
        }

        // build the chart, its axis and the site labels
        public void BindChartData(IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesInternal, string unitId, View rootView, RelativeLayout linearLayoutPortfolioGraph, int weatherStationSitesCount, TextView tPortfolioTitle)
        {
            try
            {
                newObjSitesInternalSorting = newObjSitesInternal;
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
                // The reference period text comes from the first row. An empty list gives an empty
                // string here, but the unit line below then throws.
                rootView.FindViewById<TextView>(Resource.Id.txtRefPeriod).Text = string.Format("{0}", newObjSitesInternal.Select(p => p.RefPeriodText).FirstOrDefault());
                AppPreferences data = new AppPreferences(mContext);
                rootView.FindViewById<TextView>(Resource.Id.txtCurrentPeriod).Text = string.Format("{0}", periodText);
                // The unit shown is the text between the first "(" and ")" of UnitName, e.g.
                // "Energy (kWh)" gives "kWh". A name without parentheses throws here and the catch
                // shows the no-data state.
                string unit = newObjSitesInternal.FirstOrDefault().UnitName.Split('(')[1].Split(')')[0].Trim();
                rootView.FindViewById<TextView>(Resource.Id.txtPortfolioUnit).Text = string.Format("({0})", unit);
                // Category and unit are taken from the first row. They overwrite the saved
                // defaults so the spinners and labels always match what the server returned, not
                // what was requested.
                string categoryName = newObjSitesInternal.FirstOrDefault().DeviceCategoryName;
                string displayUnitName = newObjSitesInternal.FirstOrDefault().DisplayUnitName;
                data.deleteKey("DefaultCategory");
                data.deleteKey("DefaultUnit");
                data.saveKey("DefaultCategory", categoryName);
                data.saveKey("DefaultUnit", displayUnitName);
                rootView.FindViewById<TextView>(Resource.Id.txtSelectedUnit).Text = data.getKey("DefaultUnit");
                TextView txtSelectedCategory = (TextView)rootView.FindViewById(Resource.Id.txtSelectedCategory);
                txtSelectedCategory.Text = " - " + categoryName;
                txtSelectedCategory.Gravity = GravityFlags.CenterHorizontal;
                GenerateChartData(newObjSitesInternal);

                // chart behind the scroll view which shows the vertical axis
                RadCartesianChartView axisChart = new RadCartesianChartView(Activity);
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
                tooltipBehavior = new ChartTooltipBehavior(Activity);
                tooltipBehavior.SetContentAdapter(new PortfolioPerformanceToolTip(Activity, true));
                tooltipBehavior.ApplyDefaultStyles = false;
                chart.Behaviors.Add(tooltipBehavior);
                // The zero-valued base series is added first so the category order comes from the
                // full site list. The reference and current series are then clustered onto those
                // categories, in that order.
                chart.Series.Add(baseSeries);
                chart.Series.Add(refSeries);
                chart.Series.Add(currentSeries);

                // size the chart and the labels as per the number of sites
                int axisWidth = Convert.ToInt32(rootView.Width * 0.04);
                int siteWidth = 0;
                double fontSize = 12;
                int chartWidth = 0;
                int sitesCount = newObjSitesInternal.Select(x => x.SiteName).Distinct().Count();
                double labelTop = 0;
                double labelLeft = axisWidth;
                double widthFactor;
                double siteFactor;
                // The bands are 12 and over, 10 and under, and exactly 11 in the else branch. The
                // else branch shares the width evenly: widthFactor = 1/11, siteWidth = round(1037
                // / 11) = 94.
                if (sitesCount >= 12)
                {
                    widthFactor = 0.08;
                    // Convert.ToUInt16 rounds half to even and throws for negative values, so this
                    // needs a laid-out view wider than axisWidth. While the view is not yet
                    // measured, the width is 0 and siteWidth is 0.
                    siteWidth = Convert.ToUInt16((rootView.Width - axisWidth) * widthFactor);
                    fontSize = siteWidth * 0.17;
                    // siteFactor is the horizontal step between site labels. It is slightly less
                    // than siteWidth so the rotated labels line up under the bar clusters rather
                    // than at each slot's left edge.
                    siteFactor = siteWidth - siteWidth * 0.7 / sitesCount;
                    labelLeft = axisWidth + axisWidth * 0.31;
                    chartWidth = siteWidth * sitesCount;
                }
                else if (sitesCount <= 10)
                {
                    widthFactor = 0.1;
                    siteWidth = Convert.ToUInt16((rootView.Width - axisWidth) * widthFactor);
                    fontSize = siteWidth * 0.14;
                    siteFactor = siteWidth - siteWidth * 0.5 / sitesCount;
                    labelLeft = axisWidth + axisWidth * 0.35;
                    // One site gets 40 px of extra chart width here. The layout params below also
                    // add 150 px, because the single-element series carries a leading dummy point.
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
                    widthFactor = 1d / sitesCount;
                    siteWidth = Convert.ToUInt16((rootView.Width - axisWidth) * widthFactor);
                    siteFactor = siteWidth - siteWidth * 0.7 / sitesCount;
                    fontSize = siteWidth * 0.18;
                    labelLeft = axisWidth + axisWidth * 0.33;
                    chartWidth = siteWidth * sitesCount;
                }

                verticalAxis.LabelValueToStringConverter = new Utils.LabelValueConverter();
                verticalAxis.Visible = true;
                verticalAxis.ShowLine = false;
                verticalAxis.ShowLabels = true;
                verticalAxis.LastLabelVisibility = AxisLastLabelVisibility.Hidden;
                // The scroll view is padded by the axis width so the first bar starts to the right
                // of the fixed axis chart drawn behind it.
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
                // Labels start at 72% of the view height, just above the bottom of the chart,
                // which takes 74%. The rotated text then runs upward over the lower chart edge.
                labelTop = Convert.ToInt16(rootView.Height * 0.72);
                linearLayoutPortfolioGraph.AddView(chart, chartLayoutParams);
                verticalAxis.TickThickness = 0f;
                TableRow tblRow = new TableRow(Activity);
                // Distinct runs over an anonymous type, so it compares SiteName, siterefno and
                // IsSelected by value. A site with both a current and a reference row gets one
                // label, not two.
                foreach (var site in newObjSitesInternal.Select(p => new { p.SiteName, p.siterefno, p.IsSelected }).Distinct())
                {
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
                isAysncCallDone = true;
                isFrameLoaded = true;
                // Both flags were just set to true, so the leader board is always rebuilt after a
                // successful bind. It uses the site currently chosen in siteRefNo.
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
            if (pieFragment != null)
            {
                PieChartFragment pieChart = (PieChartFragment)pieFragment;
                // The selected doughnut is cleared for any rebind not started from the pie chart.
                // fromPie is consumed here, so it only affects the one bind it was set for.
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
            rootView.FindViewById<RelativeLayout>(Resource.Id.PGraphAxis).RemoveAllViews();
            rootView.FindViewById<RelativeLayout>(Resource.Id.PGraph).RemoveAllViews();
            rootView.FindViewById<RelativeLayout>(Resource.Id.PGraphAxis).Visibility = ViewStates.Gone;
            rootView.FindViewById<RelativeLayout>(Resource.Id.PGraph).Visibility = ViewStates.Gone;
            rootView.FindViewById<RelativeLayout>(Resource.Id.Cat).Visibility = ViewStates.Visible;
            rootView.FindViewById<RelativeLayout>(Resource.Id.Unit).Visibility = ViewStates.Visible;
            rootView.FindViewById<RelativeLayout>(Resource.Id.Sort).Visibility = ViewStates.Visible;
            // A caption of one character or less counts as no selection. That option's arrow is
            // hidden and its panel disabled, while the others stay usable.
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
            LeaderBoard leaderBoard = new LeaderBoard();
            leaderBoard.newSites = newObjSitesSorted;
            leaderBoard.siteRefNo = siteRefNo;
            leaderBoard.portfolioId = portfolioId;
            leaderBoard.dateOfInterest = dateOfInterest;
            Android.Support.V4.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
            WidgetLayoutFragment widgetLayout = (WidgetLayoutFragment)FragmentManager.FindFragmentById(Resource.Id.widgetPortfolioContainer);
            // The leader board is only replaced once the widget layout has reported a container id
            // greater than 0.
            if (widgetLayout.leaderBoardContainerId > 0)
            {
                transaction.Replace(widgetLayout.leaderBoardContainerId, leaderBoard, "LeaderBoard");
                transaction.Commit();
            }
            // Both highlight lists are cleared after the leader board is rebuilt; the refresh
            // methods assign new lists before use.
            weatherstationsitesList = null;
            pieChartSitesList = null;
        }

        // add a rotated site name label under the chart
        private void BindLabel(string sitename, double left, double top, double fontSize, bool SetDifferentColor, RelativeLayout portfolioGraph, double siteFactor, string siteRefNo, TableRow tblRow)
        {
            TextView txtSite = new TextView(Activity);
            txtSite.Text = sitename;
            txtSite.SetTextSize(ComplexUnitType.Px, (float)fontSize);
            txtSite.SetHeight(Convert.ToInt16(siteFactor * 0.35));
            txtSite.Gravity = GravityFlags.Left;
            txtSite.SetSingleLine(true);
            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            layoutParams.SetMargins((int)left, (int)top - 10, 0, 0);
            if (!SetDifferentColor)
            {
                txtSite.SetTextColor(Android.Graphics.Color.ParseColor("#58585A"));
            }
            else
            {
                txtSite.SetTextColor(Android.Graphics.Color.ParseColor("#A40047"));
            }
            // siterefno must parse as an integer. The label of the site whose widgets are loaded
            // (SiteId) is green, overriding the highlight colours set above.
            if (!string.IsNullOrEmpty(siteRefNo) && int.Parse(siteRefNo) == SiteId)
            {
                txtSite.SetTextColor(Android.Graphics.Color.Green);
            }
            txtSite.LayoutParameters = layoutParams;
            txtSite.Gravity = GravityFlags.Left;
            txtSite.SetTypeface(Typeface.Create("helvetica neue", TypefaceStyle.Normal), TypefaceStyle.Normal);
            txtSite.Click += ReloadWidgetFrame;
            txtSite.Clickable = true;
            txtSite.LongClick += ReloadWidgetFrameAndSiteFrame;
            // The tag holds "siterefno|sitename". The click handlers split on '|' to get back the
            // reference number and the name. A site name that contains '|' would only keep the
            // part before it in position 1.
            txtSite.Tag = siteRefNo + "|" + sitename;
            // The label is rotated 270° about its left edge (PivotX 0), so it reads bottom to top
            // from its margin point. The −10 on the top margin lifts it slightly into the chart.
            txtSite.Rotation = 270f;
            txtSite.PivotX = 0f;
            txtSite.BringToFront();
            portfolioGraph.AddView(txtSite);
        }

        // long click on a site label selects the site in the site list of the home page
        private void ReloadWidgetFrameAndSiteFrame(object sender, View.LongClickEventArgs e)
        {
            if (!((HomeActivity)Activity).progressDialog.IsShowing)
            {
                ((HomeActivity)Activity).progressDialog.Show();
            }
            TextView txtSite = (TextView)sender;
            // This relies on the fixed view nesting of the layouts: four parents up from the label
            // is the graph layout, and six more is the home layout that holds the site spinner.
            // Changing either layout's nesting breaks this cast.
            RelativeLayout graphLayout = (RelativeLayout)txtSite.Parent.Parent.Parent.Parent;
            LinearLayout homeLayout = (LinearLayout)graphLayout.Parent.Parent.Parent.Parent.Parent.Parent;
            Spinner spinnerSites = (Spinner)homeLayout.FindViewById(Resource.Id.spinnerSitesHome);
            ArrayAdapter adapter = (ArrayAdapter)spinnerSites.Adapter;
            string siteName;
            if (txtSite != null)
            {
                siteName = txtSite.Tag.ToString().Split('|')[1];
            }
            else
            {
                siteName = "";
            }
            // Sites are matched by display name against the home page site list. The first match
            // is selected and NeedWidgetsRefresh is set, so the next chart load also rebuilds the
            // portfolio widgets. With no match nothing changes, and the progress dialog shown
            // above stays open.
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

        public void Run()
        {
            labelClick.Enabled = true;
        }

        // click on a site label loads the widgets of the site, a second click loads the portfolio widgets again
        private void ReloadWidgetFrame(object sender, EventArgs e)
        {
            // Each tapped label is disabled and re-enabled by Run() after 1000 ms through
            // PostDelayed(this), which blocks double taps. A previously tapped label is re-enabled
            // at once, because only one pending label is tracked.
            try
            {
                if (labelClick != null)
                {
                    labelClick.Enabled = true;
                }
                labelClick = (TextView)sender;
                labelClick.Enabled = false;
                labelClick.PostDelayed(this, 1000);
                // Label taps only act once every widget has finished loading (WidgetCount equals
                // WidgetNo) and the network is up. Otherwise the tap is ignored apart from the
                // short disable.
                if ((Activity.Application as MyApplication).WidgetCount == (Activity.Application as MyApplication).WidgetNo && Utils.IsNetworkAvailable)
                {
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
                        selectedSiteRefNo = SelectedTextView.Tag.ToString().Split('|')[0].Trim();
                    }
                    else
                    {
                        selectedSiteRefNo = "";
                    }
                    // Tapping a site other than the one loaded shows that site's widgets and
                    // records it in SiteId. Tapping the loaded site again falls to the else branch
                    // and returns to portfolio-level widgets with SiteId 0.
                    if (!string.IsNullOrEmpty(selectedSiteRefNo) && int.Parse(selectedSiteRefNo) != SiteId)
                    {
                        SelectedTextView.SetTextColor(Android.Graphics.Color.Green);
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
                SiteId = 0;
            }
        }

        // split the sites into current period and reference period values
        private void GenerateChartData(IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newObjSitesInternal)
        {
            // Both lists are rebuilt on every bind. The current-period and reference-period series
            // must list the same sites in the same order, or the clustered bars drift apart.
            newObjSitesInternalCurrent = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            newObjSitesInternalRef = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            foreach (usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result item in newObjSitesInternal)
            {
                // A site with a single row has a value for only one period. A zero-valued twin is
                // added to the other list so the site still gets a slot in both series. For
                // example, if site A has only a current row, the reference list gets A with 0.
                if (newObjSitesInternal.Count(m => m.siterefno == item.siterefno) == 1)
                {
                    // IsRefPeriod is read with .Value, so a row with no period flag throws.
                    // BindChartData's catch then shows the no-data state.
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
            Java.Util.ArrayList chartData = new Java.Util.ArrayList();
            MonthResult result;
            // A single-element series gets an extra leading point labelled "0" with value 0. With
            // one site the series therefore has two categories, not one.
            if (newObjSitesInternal.Count == 1)
            {
                result = new MonthResult("0", 0d);
                chartData.Add(result);
            }
            for (int i = 0; i < newObjSitesInternal.Count; i++)
            {
                // An empty param builds the base series. It has every row's site name with value
                // 0, so the category axis gets one slot per row before the coloured series are
                // added.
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

        // STEP19.20 - user click event on sort by option for chart 
        private void barImage_click(object sender, EventArgs e)
        {
            if (tooltipBehavior != null)
            {
                tooltipBehavior.Close();
            }
            Sorting_Click();
        }

        //STEP19.21 - sort click logic block
        private void Sorting_Click()
        {
            if (Utils.IsNetworkAvailable)
            {
                Spinner spinnerSortOptions = rootView.FindViewById<Spinner>(Resource.Id.spinSortOptions);
                //STEP19.21.1 - to create multiple sorting options used spinner.focus is on spinner
                spinnerSortOptions.Touch += S_Touch;
                isBarUnitAction = false;
                //STEP19.21.2 - Get the last used sort options store in preference
                AppPreferences data = new AppPreferences(mContext);
                if (data.getKey("Sorting") == "")
                {
                    data.saveKey("Sorting", "Sort by Region");
                }
                //STEP19.21.3 - bind the spinner to the adapter interface assign the value to it and select the default first value
                spinnerAdapter spnAdapter = new spinnerAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, SortOptions); spnAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinnerSortOptions.Adapter = spnAdapter;
                if (!string.IsNullOrWhiteSpace(data.getKey("Sorting")))
                {
                    spinnerSortOptions.SetSelection(spnAdapter.GetPosition(data.getKey("Sorting")));
                }

                //STEP 19.21.4 - perform click ot open  
                spinnerSortOptions.PerformClick();
                // STEP19.21.5 - hide the spinner text not the dropdown items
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

        private void S_Touch(object sender, View.TouchEventArgs e)
        {
            isBarUnitAction = false;
        }

        //STEP19.22 - locate the item and call sort and render
        private void Sorting_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // STEP19.22.1 - create sender spinner and textview for hide text but show the opening items 
            Spinner spinner = (Spinner)sender;

            // STEP19.22.2 - locate item using isBarUnitAction
            if (isBarUnitAction)
            {
                //STEP19.22.3 - get the value frpm item at positon to sort
                AppPreferences data = new AppPreferences(mContext);
                RelativeLayout RPortfolioGraph = rootView.FindViewById<RelativeLayout>(Resource.Id.PGraph);

                string selectedParam = spinner.GetItemAtPosition(e.Position).ToString();
                TextView txtMainTitle = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioTitle);

                rootView.FindViewById<TextView>(Resource.Id.txtSortBy).Text = selectedParam;
                data.saveKey("Sorting", selectedParam);

                // STEP19.22.4 - sort Chart by passing selected param in parameter
                if (!((HomeActivity)Activity).progressDialog.IsShowing)
                { ((HomeActivity)Activity).progressDialog.Show(); }
                (Activity.Application as MyApplication).IsPortfolioLoad = false;

                // Sorting rebinds the data already loaded without a new request. An empty unit id
                // passed here lets SortAndBindChart keep the captions as they are.
                SortAndBindChart(newObjSites, "", rootView, RPortfolioGraph, txtMainTitle);
            }
            else
            {
                //STEP19.22.5 - other wise assign the value to true
                isBarUnitAction = true;
            }
            // STEP19.22.6 - call a textview for hide text but show the opening items 

            TextView txtView = (TextView)(spinner.GetChildAt(0));
            if (txtView != null)
            {
                txtView.Visibility = ViewStates.Gone;
            }

            // STEP19.22.7 - bring all to front 
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Cat).BringToFront();
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Unit).BringToFront();
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Sort).BringToFront();
        }


        //STEP19.18 - when user click to image  
        private void CreateSaveBitmapAsync(View rootView)
        {
            //STEP19.18.1 - to save chart as a img in the download folder in the device

            Date now = new Date();
            string ExternalStorePath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
            string fileName = "PortfolioGraph " + Android.Text.Format.DateFormat.Format("yyyy-MM-dd_HH-mm-ss", now) + ".png";
            string path = System.IO.Path.Combine(ExternalStorePath, fileName);
            // The file name contains the current time as text. An existing file with the same name
            // is deleted first, because FileMode.CreateNew throws if the file exists.
            if (System.IO.File.Exists(path))
                System.IO.File.Delete(path);
            if (!System.IO.Directory.Exists(ExternalStorePath))
            {
                System.IO.Directory.CreateDirectory(ExternalStorePath);
            }
            //STEP19.18.2 - we create a bitmap and set a background color (default background is transparent)
            rootView.DrawingCacheEnabled = true;
            rootView.SetBackgroundColor(Android.Graphics.Color.White);

            View v1 = rootView;

            Android.Graphics.Bitmap bitmap = Android.Graphics.Bitmap.CreateBitmap(v1.GetDrawingCache(true));
            v1.DrawingCacheEnabled = false;

            // STEP19.18.3 - open a FileStream and pass the path where you would like to save the Bitmap
            using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.CreateNew))
            {
                /*This compresses the Bitmap into JPEG format and write/copy it into the FileStream/path*/
                bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 95, fs);
            }

            // The media scanner broadcast makes the new file show up in the device's downloads and
            // gallery without a rescan.
            Android.Content.Intent scanFileIntent = new Android.Content.Intent(Android.Content.Intent.ActionMediaScannerScanFile);
            Android.Net.Uri contentUri = Android.Net.Uri.FromFile(new Java.IO.File(path));
            scanFileIntent.SetData(contentUri);
            Activity.SendBroadcast(scanFileIntent);

            // STEP19.18.4 - show successful message to user
            Toast.MakeText(Activity, "Image has been saved to this device", ToastLength.Long).Show();

        }
        // STEP19.6 - onCreate to initialise viewmodel/PortfolioViewModel
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            portfolioViewModel = new PortfolioViewModel();
        }
        // STEP19.7 - onCreateView for handle all the events on the portfolio graph page , or handle all the event for the graphs
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = inflater.Inflate(Resource.Layout.portfolioGraph_fragment_layout, container, false);
            RelativeLayout linearLayoutPortfolioGraph = (RelativeLayout)rootView.FindViewById(Resource.Id.PGraph);
            TextView tPorfolioTitle = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioTitle);
            AppPreferences data = new AppPreferences(mContext);
            // The saved category and unit are cleared on every view creation, so the first load
            // uses the server's default and BindChartData saves it back.
            data.deleteKey("DefaultCategory");
            data.deleteKey("DefaultUnit");
            SortOptions.Add("Sort by Region");
            SortOptions.Add("Sort by NLA");
            (Activity.Application as MyApplication).IsPortfolioLoad = false;

            // STEP19.7.1 - call loadchartcontents to show and bind the graph
            LoadChartContents("", rootView, linearLayoutPortfolioGraph, "", category, tPorfolioTitle);
            // STEP19.7.2 - call imageview save to download option for portfolio graph 
            ImageView imgbtnSavePng = (ImageView)rootView.FindViewById(Resource.Id.imgbtnSavePng);
            imgbtnSavePng.Click += (s, e) =>
            {
                Utils baseActivity = new Utils();
                // Below API 23 storage permission is granted at install time. From 23 on, the
                // image is only saved when the runtime permission check returns true.
                if ((int)Build.VERSION.SdkInt < 23)
                {
                    //STEP19.7.2.1 - create Savebitmap as async , to save imgae saving
                    CreateSaveBitmapAsync(rootView);
                }
                else if (baseActivity.CreateSaveBitmapPermissionAsync(base.Activity))
                {
                    CreateSaveBitmapAsync(rootView);
                }
                //STEP19.7.2.2 - set the background to null to download in white background
                rootView.Background = null;
            };
            // STEP19.7.3 - imageview for selecting category and loadCategoryOptions to load the options.
            RelativeLayout panelCategory = (RelativeLayout)rootView.FindViewById(Resource.Id.Cat);
            panelCategory.Click += CategoryImage_Click;

            // STEP19.7.4 - imageview for selecting unit and LoadUnitOptions to load the options.
            RelativeLayout panelUnit = (RelativeLayout)rootView.FindViewById(Resource.Id.Unit);
            panelUnit.Click += UnitImage_Click;

            // STEP19.7.5 - imageview for selecting sorting and Sorting_Click  to load the options.
            RelativeLayout panelSort = (RelativeLayout)rootView.FindViewById(Resource.Id.Sort);
            panelSort.Click += barImage_click;

            // STEP19.7.6 - Category spinner (Click event handle -when user select a category ref Category_ItemSelected method)
            Spinner spinerCategory = (Spinner)rootView.FindViewById(Resource.Id.spinCategory);
            spinerCategory.ItemSelected += Category_ItemSelected;

            // STEP19.7.7 - Unit spinner( Click event handle -when user select a unit ref Unit_ItemSelected method) 
            Spinner spinnerUnit = (Spinner)rootView.FindViewById(Resource.Id.spinUnit);
            spinnerUnit.ItemSelected += Unit_ItemSelected;

            // STEP19.7.8 - Sort spinner (Click event handle -when user select a sorting options ref Sorting_ItemSelected method)
            Spinner spinnerSortOptions = (Spinner)rootView.FindViewById(Resource.Id.spinSortOptions);
            spinnerSortOptions.ItemSelected += Sorting_ItemSelected;

            // STEP19.7.9 - relative layout when user click event handle on graph(when user click on graph it will close the tool tip)
            RelativeLayout PGraph = (RelativeLayout)rootView.FindViewById(Resource.Id.portfolioGraphRoot);
            PGraph.Click += (s, e) =>
            {
                if (tooltipBehavior != null)
                {
                    tooltipBehavior.Close();
                }
            };
            //STEP19.7.10 - call observer for scroll view
            rootView.FindViewById<ObservableHorizontalScrollView>(Resource.Id.hsView).setScrollViewListener(this);
            return rootView;
        }

        // close the tool tip when the chart is scrolled
        public void OnScrollChanged(ObservableHorizontalScrollView scrollView)
        {
            // Closing the tooltip while scrolling keeps it from pointing at a bar that has moved.
            // Errors here are ignored.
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

        // STEP19ref.0 bind the category to spinner and to select the last used value(ref STEP19.21 in L3)
        private void SetInitialCategoryParameter()
        {
            AppPreferences data = new AppPreferences(mContext);
            // Only when no category has been saved: category is enabled, while unit and sort stay
            // disabled, with placeholder captions, until a category is chosen.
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

        // STEP19ref.1 Bind the Category values to Category spinner and hien all the option views in graph page(ref STEP19.22)
        public void LoadCategoryOptions(string CategoryName)
        {
            SetCategoryName = CategoryName;
            try
            {
                isUserCategoryAction = false;
                if (CategoryObj != null)
                {
                    // STEPref19.1.1 -using category obj(CategoryObj) assign a value to the list(Category) and prepending the Catname(if available)
                    Spinner spinner = rootView.FindViewById<Spinner>(Resource.Id.spinCategory);
                    Category = CategoryObj.Select(p => p.DeviceCategory.Trim()).OrderBy(p => p).ToList();
                    // With exactly one category, a placeholder is placed at the top. Selecting the
                    // placeholder is ignored in Category_ItemSelected.
                    if (CategoryObj.Count == 1)
                    {
                        Category.Insert(0, "-- Select Category --");
                    }
                    //STEPref19.1.2 - bind the category to the spinner, set the ui properties and set the default select property
                    CategorySpinnerAdapter adapter = new CategorySpinnerAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, Category); adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                    spinner.Adapter = adapter;
                    AppPreferences data = new AppPreferences(mContext);
                    if (!string.IsNullOrWhiteSpace(data.getKey("DefaultCategory")))
                    {
                        spinner.SetSelection(adapter.GetPosition(data.getKey("DefaultCategory")));
                    }
                    //STEPref19.1.3 - perfom click here 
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
        private void UnitImage_Click(object sender, EventArgs e)
        {
            if (Utils.IsNetworkAvailable)
            {
                if (tooltipBehavior != null)
                {
                    tooltipBehavior.Close();
                }
                // STEPref19.8 - Method to load the data to unit spinner
                LoadUnitOptions(true);
            }
            else
            {
                Toast.MakeText(Activity, Resources.GetText(Resource.String.no_connection), ToastLength.Long).Show();
            }
        }

        // STEP19ref.3 - bind the units to the spinner
        public async Task<bool> BindUnits(bool isOpen)
        {
            // STEP19ref.3.1 - intialise the elements
            ((RelativeLayout)rootView.FindViewById(Resource.Id.Unit)).Enabled = true;
            ((RelativeLayout)rootView.FindViewById(Resource.Id.Sort)).Enabled = true;
            AppPreferences data = new AppPreferences(mContext);
            string categorySelection = data.getKey("DefaultCategory");
            WebApiCall objWebApi = new WebApiCall();
            int catId = 0;
            // The category id comes from the saved category name. Without one it falls back to the
            // first cached category, and stays 0 when no categories are cached. The id must fit in
            // Int16.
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
            // STEPref19.9.2 - then get all the units and list the units
            UnitsObjs = await objWebApi.PortfolioGraphUnitsListCall(Convert.ToInt16(portfolioId), catId);
            UnitsObjs = UnitsObjs.OrderBy(m => m.UnitName).ToList();
            // STEPref19.9.3 - select which is selected in drop down()
            if (!(UnitsObjs.Select(p => p.UnitName).Contains(data.getKey("DefaultUnit"))))
            {
                data.saveKey("DefaultUnit", UnitsObjs.Select(p => p.UnitName).FirstOrDefault());
            }
            rootView.FindViewById<TextView>(Resource.Id.txtSelectedUnit).Text = data.getKey("DefaultUnit");
            return true;
        }


        // when category image was clicked - this method is called 
        private async void Category_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // NOTE - Every chart options we get the data newly where need to call from backing side(service || backing class || dbaccess)because the options will be changed as per category and unit names
            // STEP19ref.9.1 - create sender spinner
            Spinner Sender = (Spinner)sender;
            if (isUserCategoryAction)
            {
                //STEP19ref.9.2 - get the items and initilaise as a prefer value in default category
                AppPreferences data = new AppPreferences(mContext);
                // STEP19ref.9.2.1 - create rlpgraph to refer the chart, text(main title) 
                RelativeLayout RPortfolioGraph = rootView.FindViewById<RelativeLayout>(Resource.Id.PGraph);
                TextView txtMainTitle = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioTitle);

                string selectedParam = Sender.GetItemAtPosition(e.Position).ToString();
                if (!string.IsNullOrEmpty(selectedParam))
                {
                    if (selectedParam != "-- Select Category --")
                    {
                        rootView.FindViewById<TextView>(Resource.Id.txtSelectedCategory).Text = selectedParam;
                        //STEP19ref.9.2.2 - save the value in the preferance because same value will be called from another place using data.getkey
                        //passing the value will help to identify the exact category for the respective graph
                        data.saveKey("DefaultCategory", selectedParam);
                        string Sortvalues = data.getKey("Sorting");
                        var selectedCat = CategoryObj.Where(x => x.DeviceCategory == selectedParam);

                        // STEPref19.9.3 - get the unit
                        string categoryId = "0";
                        if (selectedCat.Count() != 0)
                        {
                            categoryId = selectedCat.FirstOrDefault().CategoryID.ToString();
                        }
                        // STEPref19.9.1 - call progress dialog until unit data fetch
                        if (!((HomeActivity)Activity).progressDialog.IsShowing)
                        {
                            ((HomeActivity)Activity).progressDialog.Show();
                        }

                        // STEP19ref.9.4 - awaite the model to get the units list (RefSTEP19ref.3)
                        IsUnitsLoaded = await BindUnits(false);
                        // STEP19ref.9.5 - set NeedWidgetsRefresh to true because widget will be loaded again(when user random over the sites)
                        NeedWidgetsRefresh = true;
                        // STEP19ref.9.6 - set site id to 0
                        SiteId = 0;
                        // STEP19ref.9.7 - check unit load once  done
                        if (IsUnitsLoaded)
                        {
                            // STEP19ref.9.8 - call loadchartcontents
                            LoadChartContents("", rootView, RPortfolioGraph, selectedParam, categoryId, txtMainTitle);
                        }

                    }
                }

            }
            else
            {
                // Same pattern as the sort spinner: the event raised by attaching the adapter only
                // arms the flag. A real category choice then reloads units and the chart.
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

        //STEPref19.9 - bind the data to units whenever , idon frame load and idonCategoryChange
        public void LoadUnitOptions(bool isOpen)
        {
            // STEPref19.9.1 - to load the data to unit spinner
            try
            {
                //STEPref19.9.2 bind units dataList
                if (UnitsObjs != null && UnitsObjs.Count > 0)
                {
                    Units = UnitsObjs.Select(p => p.UnitName).OrderBy(p => p).ToList();
                }
                else
                {
                    // With no units loaded, a single "No Data Available" entry is offered.
                    Units = new List<string> { "No Data Available" };
                }
                // STEPref19.9.3 - create spinner (declare spinner using findviewbyid recefer the id in .axml)
                Spinner spinner = rootView.FindViewById<Spinner>(Resource.Id.spinUnit);
                // Touching the unit spinner clears the sort flag, not the unit flag.
                spinner.Touch += S_Touch;
                isUserUnitAction = false;
                // STEPref19.9.4 - initilaise the unitspinneradapter and assign the layout and list to it
                UnitsSpinnerAdapter adapter = new UnitsSpinnerAdapter(Activity, Android.Resource.Layout.SimpleSpinnerDropDownItem, Units); adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinner.Adapter = adapter;
                // STEPref19.9.5 - set the selected options for the unitname(which was previously selected will be shown to user )
                AppPreferences data = new AppPreferences(mContext);
                if (!string.IsNullOrWhiteSpace(data.getKey("DefaultUnit")))
                    spinner.SetSelection(adapter.GetPosition(data.getKey("DefaultUnit")));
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

        // STEP19ref.10 - when user select a unit - like RAT , Louvre, etc from unit dropdown this method is called 
        private void Unit_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // STEP19ref.9.1 - create sender spinner
            Spinner spinner = (Spinner)sender;
            if (isUserUnitAction)
            {
                //STEP19ref.9.2 - get the items and initilaise as a prefer value in default category
                AppPreferences pref = new AppPreferences(mContext);
                // STEP19ref.9.2.1 - create rlpgraph to refer the chart, text(main title) 
                TextView txtMainTitle = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioTitle);
                RelativeLayout RPortfolioGraph = rootView.FindViewById<RelativeLayout>(Resource.Id.PGraph);
                string selectedUnit = spinner.GetItemAtPosition(e.Position).ToString();
                rootView.FindViewById<TextView>(Resource.Id.txtSelectedUnit).Text = selectedUnit;
                pref.deleteKey("DefaultUnit");
                pref.saveKey("DefaultUnit", selectedUnit);
                string Sortvalues = pref.getKey("Sorting");
                string selectedCategory = pref.getKey("DefaultCategory");
                // STEPref19.9.3 - get the CategoryID
                var selectedCat = CategoryObj.Where(x => x.DeviceCategory == selectedCategory);
                string categoryId = "0";
                if (selectedCat.Count() != 0)
                {
                    categoryId = selectedCat.FirstOrDefault().CategoryID.ToString();
                }
                // STEPref19.9.4 - get the UnitID
                var selectedUnitObj = UnitsObjs.Where(x => x.UnitName == selectedUnit);
                string unitId = "0";
                if (selectedUnitObj.Count() != 0)
                {
                    unitId = selectedUnitObj.FirstOrDefault().UnitID.ToString();
                }
                // STEPref19.9.5 - once get the unit and category id then call progressdialog
                if (!((HomeActivity)Activity).progressDialog.IsShowing)
                {
                    ((HomeActivity)Activity).progressDialog.Show();
                }
                // STEPref19.9.6 - set nesWidgetRefresh to true because widget need to refresh as per cat and unit selected same way set the siteid to 0
                NeedWidgetsRefresh = true;
                SiteId = 0;
                // STEP19ref.9.7 - call loadcontent for chart
                LoadChartContents(unitId, rootView, RPortfolioGraph, selectedUnit, categoryId, txtMainTitle);

            }
            else
            {
                // The event raised by attaching the adapter in LoadUnitOptions only arms the flag.
                // The next selection saves the unit and reloads the chart.
                isUserUnitAction = true;
            }
            // STEP19ref.9.8 - call the view group to hide the spinner text 
            TextView txtView = (TextView)(spinner.GetChildAt(0));
            if (txtView != null)
            {
                txtView.Visibility = ViewStates.Gone;
            }
            // STEP19ref.9.9 - set all the widget to front within square
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Cat).BringToFront();
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Unit).BringToFront();
            rootView.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.Sort).BringToFront();
        }

        //STEP19ref.12 - call from pieChartFragment ref(STEP15.25) from touch event the refreshPortfolioGraphFromPieChartClick
        //is called in portfolioGraph(herealso from user defined chart int gets passed)
        public async void RefreshPortfolioGraphFromPieChartClick(int doughnutId)
        {
            // STEPref19.4 - declare all the elements to call
            SiteId = 0;
            // Marks this bind as coming from the pie chart, so BindChartData keeps the doughnut
            // selection.
            fromPie = true;
            // STEPref19.4.1 - call the service or getinformation 
            sitesList = await objCommonBL.GetSitesAsPerDonutChartId(doughnutId);
            pieChartSitesList = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> LeftSitesLists = new List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result>();
            RelativeLayout RPortfolioGraph = (RelativeLayout)rootView.FindViewById(Resource.Id.PGraph);
            TextView txtMainTitle = (TextView)rootView.FindViewById(Resource.Id.txtPortfolioTitle);
            // STEPref19.4.2 add pie chart sites to list
            pieChartSitesList.AddRange(newObjSites.Join(sitesList, item => item.siterefno.Trim(), site => site.Trim(),
                (item, site) => item));
            // STEPref19.4.3 - add all the data which is present in newobjsites and which is not in pie chartsiteslist
            LeftSitesLists.AddRange(newObjSites.Where(item => !pieChartSitesList.Contains(item)));
            // STEPref19.4.4 - sort the value(if sort by region then request with region id ref; sort by nla then ref nlavalue
            AppPreferences data = new AppPreferences(mContext);
            string sortParam = data.getKey("Sorting");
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

            //STEPref19.4.5 - assign isselected properties , pie chart visibying locations
            foreach (usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result obj in LeftSitesLists)
            {
                obj.IsSelected = false;
            }

            //STEPref19.4.6 - assign isselected properties as true for the other locations
            foreach (usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result obj in pieChartSitesList)
            {
                obj.IsSelected = true;
            }

            //STEPref19.4.7 - concate both list
            List<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> allcat = pieChartSitesList.Concat(LeftSitesLists).ToList();

            //STEPref19.4.8 - call the binchartdata method (ref STEP19.14)
            BindChartData(allcat, "", rootView, RPortfolioGraph, pieChartSitesList.Distinct().Select(p => p.siterefno).Distinct().Count(), txtMainTitle);
            // STEPref19.4.9 - must to reset this value to empty if not will load full data  to widget
            stationNumber = string.Empty;
        }
        #endregion
    }
}
