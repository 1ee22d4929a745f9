/*
 * Fills a chart screen with savings figures, in a portfolio mode or a single-site mode.
 * OnCreateView inflates the layout and adds a one-slice pie chart as a backdrop. A non-empty
 * siteRefno selects site mode; otherwise the portfolio mode is used. Each mode starts an async
 * void loader that awaits a fetch. The loader then sizes the semicircle area from the chart
 * layout's height and fills text views or a list. Failures show the tvsemicirclenodata text
 * instead. portfolioId, dateOfInterest and siteRefno must be set before the view is created, and
 * the host activity must be a HomeActivity, because loginId and IsRenneren are read from it.
 */
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using EDGE4App.Droid.Helpers;
using TorreRa.Models;
using TorreRa.SemiCircle;
using TorreRa.ViewModels;
using Com.Telerik.Widget.Chart.Visualization.PieChart;
using Java.Util;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.Collections.Generic;
using Com.Telerik.Widget.Chart.Engine.Databinding;

namespace EDGE4App.Droid
{
	public class PortfolioSemiCircleInnerPieChartFragment : Fragment
	{
		/// <summary>
		/// Starts empty. LoadSemiCircle shows the no-data text instead of the figures when this
		/// equals the portfolio contact error string resource.
		/// </summary>
		public string returnMessage = string.Empty;
		/// <summary>
		/// Converted with Convert.ToInt32 in LoadSemiCircle. A null value becomes 0. A non-numeric
		/// value throws FormatException, which is caught there and ends in the no-data text.
		/// </summary>
		public string portfolioId { get; set; }
		/// <summary>
		/// Passed to both loaders. Site mode also parses it with Convert.ToDateTime to print an
		/// abbreviated month and a two-digit year.
		/// </summary>
		public string dateOfInterest { get; set; }
		public string URL = string.Empty;
        /// <summary>
        /// Chooses the mode in OnCreateView: null or empty means portfolio mode, anything else
        /// means site mode.
        /// </summary>
        public string siteRefno = string.Empty;

        /// <summary>
        /// Holds the result of the latest portfolio fetch. It is read only inside LoadSemiCircle,
        /// after the await that sets it.
        /// </summary>
        PortfolioSemiCircleModel newObjSemiCircle;

        /// <summary>
        /// Created in OnCreateView, so LoadSiteSemiCircleData can run only after the view has been
        /// created.
        /// </summary>
        SemiCircleBL objSemiCircelBL = null;
        /// <summary>
        /// Created here because Android calls OnCreate before OnCreateView, so the portfolio loader
        /// always finds it set.
        /// </summary>
        PortfolioViewModel portfolioViewModel;

        public override void OnCreate(Bundle savedInstanceState)
        {
			base.OnCreate(savedInstanceState);	
            portfolioViewModel = new PortfolioViewModel();
        }


        /// <summary>
        /// Builds the view tree, adds the backdrop chart, and starts one of the two loaders without
        /// awaiting it. The view is returned while data is still loading, and the loaders fill it
        /// in later on the UI thread.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager attaches the returned view to the
            // container itself.
            ViewGroup rootView = (ViewGroup)inflater.Inflate(Resource.Layout.activity_details, container, false);
            objSemiCircelBL = new SemiCircleBL();
             
            RadPieChartView radPieChart = createPieChart();

            // The chart is appended as the last child, so it draws over earlier children. This is
            // why the loaders later call BringToFront on the label and detail layouts.
            rootView.AddView(radPieChart);

            // In both branches nodata is false, so the no-data text starts hidden. Only the
            // layoutLabel/detailspage pair is switched by mode.
            if (!string.IsNullOrEmpty(siteRefno))
            {
                ShowHidePortfolioLevelControls(rootView, "Hide", false);
                // The cast throws InvalidCastException if the host activity is not a HomeActivity.
                LoadSiteChartContents(rootView, siteRefno, dateOfInterest, ((HomeActivity)base.Activity).loginId);
            }
            else
            {
                ShowHidePortfolioLevelControls(rootView, "Show", false);
                LoadChartContents(rootView);
            }

            return rootView;
		}

		/// <summary>
		/// Forwards to LoadSiteSemiCircleData. That method is async void, so control returns here
		/// as soon as its first await starts.
		/// </summary>
		void LoadSiteChartContents(ViewGroup rootView, string siteRefNo, string dateOfInterest, int loginID)
		{
            LoadSiteSemiCircleData(rootView, siteRefno, dateOfInterest, ((HomeActivity)base.Activity).loginId);
        }

		/// <summary>
		/// Starts the portfolio load without awaiting it.
		/// </summary>
		void LoadChartContents(ViewGroup rootView)
		{
			LoadSemiCircle(rootView);
		}

		/// <summary>
		/// Creates a pie chart with one series, no labels and a single data point. The lone point
		/// becomes one slice that fills the whole ring, so the chart is a plain backdrop. Any
		/// exception during setup is caught and the chart is returned in whatever state it reached.
		/// </summary>
		RadPieChartView createPieChart()
        {
            RadPieChartView radPieChart = new RadPieChartView(Activity);
            try
            {
                radPieChart.DestroyDrawingCache();
                PieSeries series1 = new PieSeries();
                // The series reads each Java data item through ValueBinding, so every item in Data
                // must be a DataEntity.
                series1.ValueBinding = new ValueBinding();
                series1.ShowLabels = false;
                series1.Data = getData();
                var style = new SliceStyle();
                // Both slice styles get the same fill colour, so the slice looks the same
                // whichever style the series applies to it.
                style.FillColor = Android.Graphics.Color.Rgb(87, 86, 91);
                var style1 = new SliceStyle();
                style1.FillColor = Android.Graphics.Color.Rgb(87, 86, 91);
                var styles = new List<SliceStyle>();
                styles.Add(style);
                styles.Add(style1);
                series1.SliceStyles = styles;
                radPieChart.Series.Add(series1);
            }
            catch
            {

            }

            return radPieChart;
        }

		/// <summary>
		/// The loop runs once (i = 0 only), so the list holds one DataEntity with value 50. Because
		/// a single slice takes the whole pie, its value does not change the drawing. The Random
		/// instance is not read.
		/// </summary>
		ArrayList getData()
		{
			Random random = new Random();

			ArrayList dataEntities = new ArrayList();

			for (int i = 0; i < 1; i++)
			{
				DataEntity dataEntity = new DataEntity();
				dataEntity.value = 50;
				dataEntities.Add(dataEntity);
			}

			return dataEntities;
		}

		/// <summary>
		/// Returns a fixed caption and reads no state.
		/// </summary>
		public string Title()
        {
			return "Doughnut series";
        }

		/// <summary>
		/// Tells the chart how to get a numeric value from each data item. p0 is cast with "as", so
		/// an item that is not a DataEntity gives a null reference and throws. The double is turned
		/// into a Java object by Java.Lang.Object's implicit conversion.
		/// </summary>
		public class ValueBinding : DataPointBinding
		{
			public override Java.Lang.Object GetValue(Java.Lang.Object p0)
			{
				return (p0 as DataEntity).value;
			}
		}

		/// <summary>
		/// Derives from Java.Lang.Object so it can be stored in a Java ArrayList and passed through
		/// the chart's Java API.
		/// </summary>
		public class DataEntity : Java.Lang.Object
		{
			public double value;
		}


		/// <summary>
		/// Fetches the portfolio savings model and fills the label panel. It is async void, so
		/// callers cannot await it or observe its exceptions. All failures are caught below and
		/// shown as the no-data text. Every exit path leaves the progress bar gone.
		/// </summary>
		public async void LoadSemiCircle(ViewGroup rootView)
		{
			try
			{
                // Shows the spinner above the chart while the fetch is pending.
                rootView.FindViewById<ProgressBar>(Resource.Id.progressBarsc).Visibility = ViewStates.Visible;
                rootView.FindViewById<ProgressBar>(Resource.Id.progressBarsc).BringToFront();

				// IsRenneren is passed as true only on the portfolio screen, that is, when siteRefno
				// is empty.
				if (string.IsNullOrEmpty(siteRefno)&& (Activity as HomeActivity).IsRenneren)
				{
                    // Both calls differ only in the final flag. portfolioId is converted here, so
                    // a bad id throws before any fetch is made.
                    newObjSemiCircle = await portfolioViewModel.GetSemicircleContentForPortfolioGraph(System.Convert.ToInt32(portfolioId), (Activity as HomeActivity).loginId, dateOfInterest, true);
                }
				else
				{
                    newObjSemiCircle = await portfolioViewModel.GetSemicircleContentForPortfolioGraph(System.Convert.ToInt32(portfolioId), (Activity as HomeActivity).loginId, dateOfInterest, false);
                }

                // Hidden before any branch, so each of the outcomes below starts with the spinner
                // already gone.
                rootView.FindViewById<ProgressBar>(Resource.Id.progressBarsc).Visibility = ViewStates.Gone;

                if (newObjSemiCircle != null)
                {
                   
                    // The panel is filled if at least one of the eight accumulative (ACC) or
                    // moving-annual-total (MAT) values is non-null. If all eight are null, the
                    // no-data text is shown.
                    if (newObjSemiCircle.ACCEnergy != null || newObjSemiCircle.ACCCo2 != null || newObjSemiCircle.ACCCost != null || newObjSemiCircle.ACCWater != null || newObjSemiCircle.MATCo2 != null || newObjSemiCircle.MATCost != null || newObjSemiCircle.MATEnergy != null || newObjSemiCircle.MATWater != null)
                    {
                        if (returnMessage != GetText(Resource.String.Portfolio_level_contact_error_message))
                        {
                            RelativeLayout piechareLayout = rootView.FindViewById<RelativeLayout>(Resource.Id.piechareLayout);
                            // The semicircle area gets 25% of piechareLayout's current height, for
                            // example 200 px for an 800 px layout. Height is read at this moment,
                            // and a view that has not been laid out yet reports 0, which gives a
                            // zero-height area.
                            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(WindowManagerLayoutParams.WrapContent, (int)(piechareLayout.Height * 0.25));
                            rootView.FindViewById<LinearLayout>(Resource.Id.semicircleLayout).LayoutParameters = layoutParams;

                            TextView tvsemidescription = rootView.FindViewById<TextView>(Resource.Id.tvsemidescription);
                            TextView asofdate = rootView.FindViewById<TextView>(Resource.Id.portfolioSavingsAsofDate);
                            TextView tvsemidesc2 = rootView.FindViewById<TextView>(Resource.Id.tvsemidescription2);
                            TextView tvsemidesc3 = rootView.FindViewById<TextView>(Resource.Id.tvsemidescription3);
                            TextView costsavingVal = rootView.FindViewById<TextView>(Resource.Id.costsavingVal);
                            TextView energyVal = rootView.FindViewById<TextView>(Resource.Id.energyVal);
                            TextView energyUOMVal = rootView.FindViewById<TextView>(Resource.Id.energyUOMVal);
                            TextView co2Val = rootView.FindViewById<TextView>(Resource.Id.co2Val);
                            TextView co2UOMVal = rootView.FindViewById<TextView>(Resource.Id.co2UOMVal);
                            TextView waterVal = rootView.FindViewById<TextView>(Resource.Id.waterVal);
                            TextView waterUOMVal = rootView.FindViewById<TextView>(Resource.Id.waterUOMVal);
                            TextView tvmavsdiscr = rootView.FindViewById<TextView>(Resource.Id.movingAnnualTotalVsTextView2);
                            TextView tvmavsdiscr2 = rootView.FindViewById<TextView>(Resource.Id.clientNameTextView);
                            TextView tvcostmavas = rootView.FindViewById<TextView>(Resource.Id.costmavsVal);
                            TextView tvmenergyval = rootView.FindViewById<TextView>(Resource.Id.tvmenergyval);
                            TextView tvmenergyValUOM = rootView.FindViewById<TextView>(Resource.Id.tvmenergyValUOM);
                            TextView tvmenergyValUOM2 = rootView.FindViewById<TextView>(Resource.Id.tvmenergyValUOM2);
                            TextView tvmco2val = rootView.FindViewById<TextView>(Resource.Id.tvmco2val);
                            TextView tvmco2ValUOM = rootView.FindViewById<TextView>(Resource.Id.tvmco2ValUOM);
                            TextView tvmwaterval = rootView.FindViewById<TextView>(Resource.Id.tvmwaterval);
                            TextView tvmwaterValUOM = rootView.FindViewById<TextView>(Resource.Id.tvmwaterValUOM);
                            TextView tvmwaterValUOM2 = rootView.FindViewById<TextView>(Resource.Id.tvmwaterValUOM2);

                            // The accumulative header texts and the date line are set only when at
                            // least one ACC value exists. Otherwise they keep their layout
                            // defaults.
                            if (newObjSemiCircle.ACCEnergy != null || newObjSemiCircle.ACCCo2 != null || newObjSemiCircle.ACCWater != null || newObjSemiCircle.ACCCost != null)
                            {
                                asofdate.Text = "As of  " + newObjSemiCircle.Time1;
                                tvsemidescription.Text = "Portfolio Savings:";
                                tvsemidesc2.Text = "Accumulative since";
                                tvsemidesc3.Text = "inception:";
                            }
                            if (newObjSemiCircle.ACCEnergy != null || newObjSemiCircle.ACCCo2 != null || newObjSemiCircle.ACCWater != null || newObjSemiCircle.ACCCost != null)
                            {
                                asofdate.Text = "As of  " + newObjSemiCircle.Time1;
                                tvsemidescription.Text = "Portfolio Savings:";
                                tvsemidesc2.Text = "Accumulative since";
                                tvsemidesc3.Text = "inception:";
                            }
                            // A null or empty cost shows as blank text, but the view stays
                            // visible, unlike the energy, CO2 and water views.
                            if (string.IsNullOrEmpty(newObjSemiCircle.ACCCost))
                            {
                                costsavingVal.Text = "";
                            }
                            else
                            {
                                costsavingVal.Text = newObjSemiCircle.ACCCost;
                            }

                            int count = 0;
                            // Each value is stored as "amount|unit". For example, "120|kWh" puts
                            // "120" in energyVal and "kWh" in energyUOMVal. String.Split returns
                            // at least one element, so the amount is shown whenever the value is
                            // non-null, and a value with no '|' hides only the unit view.
                            if (newObjSemiCircle.ACCEnergy != null)
                            {
                                string[] values = newObjSemiCircle.ACCEnergy.ToString().Split('|');
                                if (values.Count() > 0)
                                {
                                    // Splitting again gives the same text as values[0].
                                    energyVal.Text = newObjSemiCircle.ACCEnergy.ToString().Split('|')[0];
                                }
                                else
                                {
                                    energyVal.Visibility = ViewStates.Gone;
                                }
                                if (values.Count() > 1)
                                {
                                    energyUOMVal.Text = newObjSemiCircle.ACCEnergy.ToString().Split('|')[1];
                                }
                                else
                                {
                                    energyUOMVal.Visibility = ViewStates.Gone;
                                }

                            }
                            else
                            {
                                // A null energy value hides both its views instead of leaving
                                // stale layout text.
                                energyVal.Visibility = ViewStates.Gone;
                                energyUOMVal.Visibility = ViewStates.Gone;
                                count++;
                            }
                            // Same "amount|unit" handling as energy. For example, "3.5|t" gives
                            // "3.5" and "t".
                            if (newObjSemiCircle.ACCCo2 != null)
                            {
                                string[] values = newObjSemiCircle.ACCCo2.ToString().Split('|');

                                if (values.Count() > 0)
                                {
                                    co2Val.Text = newObjSemiCircle.ACCCo2.ToString().Split('|')[0];
                                }
                                else
                                {
                                    co2Val.Visibility = ViewStates.Gone;
                                }
                                if (values.Count() > 1)
                                {
                                    co2UOMVal.Text = newObjSemiCircle.ACCCo2.ToString().Split('|')[1];
                                }
                                else
                                {
                                    co2UOMVal.Visibility = ViewStates.Gone;
                                }
                            }
                            else
                            {
                                co2Val.Visibility = ViewStates.Gone;
                                co2UOMVal.Visibility = ViewStates.Gone;
                                count++;
                            }
                            // Same two-part handling for water. A value with no '|' hides
                            // waterUOMVal.
                            if (newObjSemiCircle.ACCWater != null)
                            {
                                string[] values = newObjSemiCircle.ACCWater.ToString().Split('|');

                                if (values.Count() > 0)
                                {
                                    waterVal.Text = newObjSemiCircle.ACCWater.ToString().Split('|')[0];
                                }
                                else
                                {
                                    waterVal.Visibility = ViewStates.Gone;
                                }
                                if (values.Count() > 1)
                                {
                                    waterUOMVal.Text = newObjSemiCircle.ACCWater.ToString().Split('|')[1];
                                }
                                else
                                {
                                    waterUOMVal.Visibility = ViewStates.Gone;
                                }
                            }
                            else
                            {
                                waterVal.Visibility = ViewStates.Gone;
                                waterUOMVal.Visibility = ViewStates.Gone;
                                count++;
                            }
                            // When any MAT value exists, this writes the moving-annual-total
                            // headers. It also sets the date line and the main description, so
                            // they appear even when every ACC value is null.
                            if (newObjSemiCircle.MATCost != null || newObjSemiCircle.MATEnergy != null || newObjSemiCircle.MATCo2 != null || newObjSemiCircle.MATWater != null)
                            {
                                tvmavsdiscr.Text = "Moving annual total vs";
                                tvmavsdiscr2.Text = "Baseline: ";
                                asofdate.Text = "As of  " + newObjSemiCircle.Time1;
                                tvsemidescription.Text = "Portfolio Savings:";
                            }
                            // As with the ACC cost, a null or empty MAT cost blanks the text and
                            // does not hide the view.
                            if (string.IsNullOrEmpty(newObjSemiCircle.MATCost))
                            {
                                tvcostmavas.Text = "";
                            }
                            else
                            {
                                tvcostmavas.Text = newObjSemiCircle.MATCost;
                            }

                            // MAT energy can have three '|' parts, for example "40|a|b" sets
                            // tvmenergyval to "40", tvmenergyValUOM to "a" and tvmenergyValUOM2 to
                            // "b". Each part that is missing hides its own view.
                            if (newObjSemiCircle.MATEnergy != null)
                            {
                                string[] values = newObjSemiCircle.MATEnergy.ToString().Split('|');

                                if (values.Count() > 0)
                                {
                                    tvmenergyval.Text = newObjSemiCircle.MATEnergy.ToString().Split('|')[0];
                                }
                                else
                                {
                                    tvmenergyval.Visibility = ViewStates.Gone;
                                }
                                if (values.Count() > 1)
                                {
                                	tvmenergyValUOM.Text = newObjSemiCircle.MATEnergy.ToString().Split('|')[1];
                                }
                                else
                                {
                                    tvmenergyValUOM.Visibility = ViewStates.Gone;
                                }
                                if (values.Count() > 2)
                                {
                                    tvmenergyValUOM2.Text = newObjSemiCircle.MATEnergy.ToString().Split('|')[2];
                                }
                                else
                                {
                                    tvmenergyValUOM2.Visibility = ViewStates.Gone;
                                }
                            }
                            else
                            {
                                tvmenergyval.Visibility = ViewStates.Gone;
                                tvmenergyValUOM.Visibility = ViewStates.Gone;
                                tvmenergyValUOM2.Visibility = ViewStates.Gone;
                                count++;
                            }

                            // MAT CO2 reads at most two parts. Any third part is ignored.
                            if (newObjSemiCircle.MATCo2 != null)
                            {
                                string[] values = newObjSemiCircle.MATCo2.ToString().Split('|');

                                if (values.Count() > 0)
                                {
                                    tvmco2val.Text = newObjSemiCircle.MATCo2.ToString().Split('|')[0];
                                }
                                else
                                {
                                    tvmco2val.Visibility = ViewStates.Gone;
                                }
                                if (values.Count() > 1)
                                {
                                    tvmco2ValUOM.Text = newObjSemiCircle.MATCo2.ToString().Split('|')[1];
                                }
                                else
                                {
                                    tvmco2ValUOM.Visibility = ViewStates.Gone;
                                }
                            }
                            else
                            {
                                tvmco2val.Visibility = ViewStates.Gone;
                                tvmco2ValUOM.Visibility = ViewStates.Gone;
                                count++;
                            }

                            // MAT water follows the same three-part rule as MAT energy.
                            if (newObjSemiCircle.MATWater != null)
                            {
                                string[] values = newObjSemiCircle.MATWater.ToString().Split('|');

                                if (values.Count() > 0)
                                {
                                    tvmwaterval.Text = newObjSemiCircle.MATWater.ToString().Split('|')[0];
                                }
                                else
                                {
                                    tvmwaterval.Visibility = ViewStates.Gone;
                                }
                                if (values.Count() > 1)
                                {
                                    tvmwaterValUOM.Text = newObjSemiCircle.MATWater.ToString().Split('|')[1];
                                }
                                else
                                {
                                    tvmwaterValUOM.Visibility = ViewStates.Gone;
                                }
                                if (values.Count() > 2)
                                {
                                    tvmwaterValUOM2.Text = newObjSemiCircle.MATWater.ToString().Split('|')[2];
                                }
                                else
                                {
                                    tvmwaterValUOM2.Visibility = ViewStates.Gone;
                                }
                            }
                            else
                            {
                                tvmwaterval.Visibility = ViewStates.Gone;
                                tvmwaterValUOM.Visibility = ViewStates.Gone;
                                tvmwaterValUOM2.Visibility = ViewStates.Gone;
                                count++;
                            }

                            // Raised above the backdrop chart that was added after the layout was
                            // inflated, so the filled labels are not covered.
                            rootView.FindViewById<LinearLayout>(Resource.Id.layoutLabel).BringToFront();
                        }
                        else
                        {
                            // The model has values, but returnMessage matches the contact error
                            // text, so no figures are shown.
                            rootView.FindViewById<TextView>(Resource.Id.tvsemicirclenodata).Visibility = ViewStates.Visible;
                            rootView.FindViewById<TextView>(Resource.Id.tvsemicirclenodata).BringToFront();
                            rootView.FindViewById<ProgressBar>(Resource.Id.progressBarsc).Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        // The model came back but all eight values are null.
                        rootView.FindViewById<TextView>(Resource.Id.tvsemicirclenodata).Visibility = ViewStates.Visible;
                        rootView.FindViewById<TextView>(Resource.Id.tvsemicirclenodata).BringToFront();
                        rootView.FindViewById<ProgressBar>(Resource.Id.progressBarsc).Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    // The fetch returned no model.
                    rootView.FindViewById<TextView>(Resource.Id.tvsemicirclenodata).Visibility = ViewStates.Visible;
                    rootView.FindViewById<TextView>(Resource.Id.tvsemicirclenodata).BringToFront();
                    rootView.FindViewById<ProgressBar>(Resource.Id.progressBarsc).Visibility = ViewStates.Gone;
                }
			}
			catch (System.Exception err)
			{
                rootView.FindViewById<TextView>(Resource.Id.tvsemicirclenodata).Visibility = ViewStates.Visible;
                rootView.FindViewById<TextView>(Resource.Id.tvsemicirclenodata).BringToFront();
                rootView.FindViewById<ProgressBar>(Resource.Id.progressBarsc).Visibility = ViewStates.Gone;
            }
		}
		/// <summary>
		/// To load Site Semi circle data
		/// </summary>
		/// <param name="siteRefNo">Site reference no to get the data</param>
		/// <param name="dateOfInterest">Date of interest to get the data</param>
		/// <param name="loginID">Current Logged in User ID</param>
		public async void LoadSiteSemiCircleData(ViewGroup rootView, string siteRefNo, string dateOfInterest, int loginID)
		{
			// Converts the site data into a display model, then either sizes and fills the site
			// detail area and list, or falls back to the portfolio load with the no-data text
			// shown. The fragment in semiGraph, when present, receives the same category and data
			// lists, or empty lists on fallback.
			try
			{
                // IsRenneren is passed on so the display model can match the host's mode.
                SemiCircleDisplayModel semiCircleDisplayModel = await objSemiCircelBL.ConvertIntoSemiCircleDisplayModel(siteRefNo, dateOfInterest, loginID, ((HomeActivity)Activity).IsRenneren);
                // This finds the half-ring chart in semiGraph. The cast assumes any fragment found
                // there is a PortfolioPerformanceWithSemiGraphFragment.
                Fragment fragment = FragmentManager.FindFragmentById(Resource.Id.semiGraph);
                // Site data is used only when the model exists and reports isDataAvailable.
                // Otherwise the else branch runs.
                if (semiCircleDisplayModel != null && semiCircleDisplayModel.isDataAvailable)
                {
                    RelativeLayout rlSemi = rootView.FindViewById<RelativeLayout>(Resource.Id.piechareLayout);
                    // On the site screen the semicircle takes 42% of the chart layout's height
                    // when IsRenneren is set and 25% otherwise. For a 1000 px layout that is 420 px
                    // or 250 px.
                    RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(WindowManagerLayoutParams.WrapContent, (int)(rlSemi.Height * (((HomeActivity)Activity).IsRenneren?0.42:0.25)));
                    rootView.FindViewById<LinearLayout>(Resource.Id.semicircleLayout).LayoutParameters = layoutParams;
                    
                    // The list takes 40% of the chart layout's height, for example 400 px for a
                    // 1000 px layout. As above, an unmeasured layout gives 0.
                    LinearLayout.LayoutParams layoutParams1 = new LinearLayout.LayoutParams(WindowManagerLayoutParams.WrapContent, (int)(rlSemi.Height * 0.40));
                    rootView.FindViewById<ListView>(Resource.Id.listview).LayoutParameters = layoutParams1;
                   
                    // The new chart is appended as the last child, after the one from
                    // OnCreateView, so it draws over earlier children until detailspage is raised
                    // below.
                    RadPieChartView radPieChart = createPieChart();
                    rootView.AddView(radPieChart);

                    // The list is bound before the other fragment is updated. Both get copies made
                    // by ToList, which always builds a new list.
                    this.BindSemiCircleDataList(rootView, semiCircleDisplayModel.semiCircleDataList);
                    if (fragment != null)
                    {
                        ((PortfolioPerformanceWithSemiGraphFragment)fragment).LoadSiteSemi(semiCircleDisplayModel.categorySeries.ToList(),semiCircleDisplayModel.semiCircleDataList.ToList());
                    }
                    

                    // Convert.ToDateTime throws on text it cannot parse, and the catch below ends
                    // the method there. "MMM yy" gives the abbreviated month and two-digit year in
                    // the current culture.
                    rootView.FindViewById<TextView>(Resource.Id.tvsitedatedescription).Text = System.Convert.ToDateTime(dateOfInterest).ToString("MMM yy");
                    // Raises the detail panel above both charts.
                    rootView.FindViewById<LinearLayout>(Resource.Id.detailspage).BringToFront();
                }
                else
                {
                    // With nodata true, both panels are hidden and the no-data text is shown. The
                    // portfolio load is then started on the same root view without waiting for it.
                    ShowHidePortfolioLevelControls(rootView, "Hide", true);
                    LoadChartContents(rootView);

                    // The other fragment is given empty lists rather than being skipped, so it is
                    // still called when this site has no data.
                    if (fragment != null)
                    {
                        ((PortfolioPerformanceWithSemiGraphFragment)fragment).LoadSiteSemi(new List<CategoryModel>(), new List<SemiCircleDataModel>());

                        // Keeps the no-data text above the chart. This happens only when the
                        // semiGraph fragment exists.
                        rootView.FindViewById<TextView>(Resource.Id.tvsemicirclenodata).BringToFront();
                    }
                }
            }
            catch(System.Exception err)
			{
				// The exception ends the load here. Its message is read into a local, and the view
				// is left as it was at the point of failure.
				var msg = err.Message;
			}
		}

        #region Binding SemiCircleDataList
        /// <summary>
        /// To Bind the Semi circle data list
        /// </summary>
        private void BindSemiCircleDataList(ViewGroup rootView, IList<SemiCircleDataModel> scrollListModel)
        {
            // The adapter gets a copy of the list. Later changes to scrollListModel do not reach
            // it.
            var listView = rootView.FindViewById<ListView>(Resource.Id.listview);
            listView.Adapter = new SiteSemiListAdapter(Activity, scrollListModel.ToList());

            // On tap, shows a toast with the TooltipText of the tapped row. e.Position indexes a
            // fresh copy of the same list, so it matches the adapter's order.
            listView.ItemClick += (s, e) =>
            {
                Toast toast = Toast.MakeText(this.Activity, scrollListModel.ToList()[e.Position].TooltipText, ToastLength.Short);

                View view = toast.View;
                // Finds the message TextView inside the toast's default view by the platform id,
                // then recolours the text and background.
                TextView text = (TextView)view.FindViewById(Android.Resource.Id.Message);
                text.SetTextColor(Android.Graphics.Color.ParseColor("#000000"));
                text.TextSize = 14;
                view.SetBackgroundColor(Android.Graphics.Color.ParseColor("#cccccc"));

                int[] location = new int[2];
                listView.GetLocationOnScreen(location);
                // Places the toast at the list's left edge, 130 px below the list's top on screen.
                // For a list at (0, 600), the toast appears at x 0, y 730.
                toast.SetGravity(GravityFlags.Top | GravityFlags.Left, location[0], location[1] + 130);
                toast.Show();
            };
        }
        #endregion

        /// <summary>
        /// To Show or Hide the Portfolio level chart controls
        /// </summary>
        private void ShowHidePortfolioLevelControls(ViewGroup rootView, string mode, bool nodata=false)
        {
            // The comparison is exact and case-sensitive. Any mode other than "Hide" takes the
            // show branch.
            if (mode == "Hide")
            {
                
                rootView.FindViewById<LinearLayout>(Resource.Id.layoutLabel).Visibility = ViewStates.Gone;
                rootView.FindViewById<LinearLayout>(Resource.Id.detailspage).Visibility = ViewStates.Visible;

            }
            else
            {
               
                rootView.FindViewById<LinearLayout>(Resource.Id.layoutLabel).Visibility = ViewStates.Visible;
                rootView.FindViewById<LinearLayout>(Resource.Id.detailspage).Visibility = ViewStates.Gone;
            }
			// nodata overrides the mode: both panels end up hidden and only the no-data text is
			// visible, whatever mode was passed.
			if (nodata)
			{
                rootView.FindViewById<TextView>(Resource.Id.tvsemicirclenodata).Visibility = ViewStates.Visible;
                rootView.FindViewById<LinearLayout>(Resource.Id.detailspage).Visibility = ViewStates.Gone;
                rootView.FindViewById<LinearLayout>(Resource.Id.layoutLabel).Visibility = ViewStates.Gone;
            }
            else
            {
                // Without nodata, the no-data text is hidden, so a later failure must show it
                // again explicitly.
                rootView.FindViewById<TextView>(Resource.Id.tvsemicirclenodata).Visibility = ViewStates.Gone;
            }
        }
    }
}
