/*
 * Shows weather readings in an Android support fragment: a main grid for one station and a
 * horizontally scrolling row of cards for other stations. OnCreateView inflates the layout and
 * starts LoadData, which awaits LoadWeatherWidget. That method fetches rows through WeatherBL,
 * caches them in weatherData, converts them and hands the display model to BindWeatherWidget,
 * which fills the top grid and then rebuilds the station cards. Tapping a card rebinds both parts
 * from the cached rows for that station, and tapping a card or the main grid pushes a changed
 * station to the fragments tagged "MARS" and "Portfolio", using prevWeatherStationNumber to skip
 * repeats. Both click handlers do nothing while siteRefNo is set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Graphics;
using Android.Support.V4.App;
using TorreRa.Weather;
using TorreRa.Models;

namespace EDGE4App.Droid
{
    public class WeatherWidget : Android.Support.V4.App.Fragment
    {
        private IList<TorreRa.Models.WeatherWidgetModel> newObjWeather;
        /// <summary>
        /// Rows from the last fetch that returned; station_click converts from this cached list
        /// instead of calling WeatherBL again, so a tap always works on the data of the most recent
        /// load.
        /// </summary>
        private IList<TorreRa.Models.WeatherWidgetModel> weatherData;
        /// <summary>
        /// Display model currently bound; replaced on every load and on every card tap.
        /// </summary>
        private TorreRa.Models.WeatherDisplayModel objModel;
        WeatherBL objWeatherBL = new WeatherBL();
        public int cnt;
        public bool isMoved;
        public Android.Views.ViewGroup rootView;
        public string returnMessage = string.Empty;
        public string portfolioId { get; set; }
        public string dateOfInterest { get; set; }
        /// <summary>
        /// Last station number pushed to the MARS and Portfolio fragments; both click handlers read
        /// and update it, so tapping the same station again does not refresh those fragments a
        /// second time.
        /// </summary>
        public string prevWeatherStationNumber { get; set; }
        public string weatherStationNumber { get; set; }
        /// <summary>
        /// Passed to WeatherWidgetCall; while it is non-empty both click handlers return without
        /// doing anything.
        /// </summary>
        public string siteRefNo { get; set; }

        /// <summary>
        /// Sent to WeatherWidgetCall as the setup id when LoadData runs.
        /// </summary>
        public int DonutChartId { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager attaches the returned view; the
            // container only supplies layout parameters.
            rootView = (Android.Views.ViewGroup)inflater.Inflate(Resource.Layout.fragment_weather_widget, container, false);
            var OtherStationsList = rootView.FindViewById<Android.Widget.TableLayout>(Resource.Id.other_stations_table);
            // The main grid's handler reads the grid's Tag, which BindTopGrid sets to the shown
            // station number.
            OtherStationsList.Click += TableLayout_Click;
            var stationsLayout = rootView.FindViewById<Android.Widget.HorizontalScrollView>(Resource.Id.scrollView12);
            var stationsLayoutTreeObserver = stationsLayout.ViewTreeObserver;
            var imgWeatherExport = rootView.FindViewById<Android.Widget.ImageView>(Resource.Id.imgWitemsExport);
            // Runs only below API 21 (Lollipop), and only when a fragment sits at scrollView2.
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.Lollipop)
            {
                var fragment = FragmentManager.FindFragmentById(Resource.Id.scrollView2);
                if (fragment != null)
                {
                    var scrollViewMain = ((WidgetLayoutFragment)fragment).mainScrollView;
                    Helpers.Utils.NestedScroll(scrollViewMain, OtherStationsList);
                }

            }
            // LoadData is async void, so OnCreateView returns the view at once and the grids fill
            // in when the fetch completes; dateOfInterest must be set before the view is created.
            LoadData(dateOfInterest);
            return rootView;
        }

        public async Task<bool> LoadWeatherWidget(int donutChartSetupID, string _dateOfInterest, Android.Widget.TableLayout tableLayout, Android.Widget.LinearLayout lSubStation, string weatherStationNumber, Android.Widget.LinearLayout rootLayout, Android.Widget.HorizontalScrollView hsv)
        {
            // Neither the back key nor an outside tap closes this dialog, so the user cannot
            // interact during the fetch; both return paths below dismiss it.
            ProgressDialog progressDialog = new ProgressDialog(Activity, AlertDialog.ThemeTraditional);
            progressDialog.SetMessage("Please wait...");
            progressDialog.SetCancelable(false);
            progressDialog.SetCanceledOnTouchOutside(false);
            progressDialog.Show();
            var imgWeatherExport = rootLayout.FindViewById<Android.Widget.ImageView>(Resource.Id.imgWitemsExport);
            // Clears a no-data message left by an earlier load before the new fetch.
            rootView.FindViewById<TextView>(Resource.Id.tvNOMessage).Visibility = ViewStates.Gone;
            try
            {
                // The hosting activity is cast to HomeActivity to read loginId.
                weatherData = await objWeatherBL.WeatherWidgetCall(donutChartSetupID, portfolioId, _dateOfInterest, ((HomeActivity)Activity).loginId, siteRefNo);
                if (weatherData != null && weatherData.Count > 0)
                {
                    // The station argument is left empty here, while station_click passes the
                    // tapped card's number.
                    objModel = objWeatherBL.ConvertToWeatherWidgetObject(weatherData, "");
                    if (objModel != null)
                        BindWeatherWidget(objModel, rootLayout);
                    // Enabled only once rows arrive: a disabled view delivers no click, so
                    // TableLayout_Click cannot run while nothing is shown.
                    imgWeatherExport.Enabled = true;
                    rootView.FindViewById<Android.Widget.TableLayout>(Resource.Id.other_stations_table).Enabled = true;
                }
                else
                {
                    // With no rows the message is shown and the other-stations title and spacer
                    // collapse, since Gone also frees their space.
                    rootView.FindViewById<TextView>(Resource.Id.tvNOMessage).Visibility = ViewStates.Visible;
                    rootView.FindViewById<RelativeLayout>(Resource.Id.othersTitleLayout).Visibility = ViewStates.Gone;
                    rootView.FindViewById<Space>(Resource.Id.space3).Visibility = ViewStates.Gone;
                    imgWeatherExport.Enabled = false;
                    rootView.FindViewById<Android.Widget.TableLayout>(Resource.Id.other_stations_table).Enabled = false;
                }
            }
            catch
            {
                // Same fallback for any exception from fetching, converting or binding, for
                // example int.Parse failing on a non-numeric station number while the cards are
                // built.
                rootView.FindViewById<TextView>(Resource.Id.tvNOMessage).Visibility = ViewStates.Visible;
                rootView.FindViewById<RelativeLayout>(Resource.Id.othersTitleLayout).Visibility = ViewStates.Gone;
                rootView.FindViewById<Space>(Resource.Id.space3).Visibility = ViewStates.Gone;
                imgWeatherExport.Enabled = false;
                rootView.FindViewById<Android.Widget.TableLayout>(Resource.Id.other_stations_table).Enabled = false;
            }

            // The fragment can detach while the fetch is awaited; Activity is then null, so the
            // method returns before the Application cast below.
            if (Activity == null)
            {
                progressDialog.Dismiss();
                return true;
            }
            // Counts finished loads up to WidgetNo: with WidgetNo 3 and WidgetCount 2 it becomes
            // 3, and further loads leave it at 3.
            if (((MyApplication)Activity.Application).WidgetCount < ((MyApplication)Activity.Application).WidgetNo)
            {
                ((MyApplication)Activity.Application).WidgetCount++;
            }
            
            // The catch swallows all exceptions, so the non-cancelable dialog is always
            // dismissed.
            progressDialog.Dismiss();
            // Always returns true; success or failure shows only in the views.
            return true;
        }

        /// <summary>
        /// Rebuilds the whole widget from one model: the top grid first, then the card list, so
        /// both reflect the same station selection.
        /// </summary>
        private void BindWeatherWidget(TorreRa.Models.WeatherDisplayModel model, Android.Widget.LinearLayout rootLayout)
        {
            var tableLayoutScroll = (Android.Widget.TableLayout)rootLayout.FindViewById(Resource.Id.other_stations_table);
            // Besides filling the grid, this stores the station number in the main table's Tag for
            // TableLayout_Click.
            BindTopGrid(model.StationName, model.WeatherStationNumber, model.topGridModel, rootLayout);
            BindOtherStationsList(model.scrollListModel, rootLayout);
        }

        private void BindOtherStationsList(IList<TorreRa.Models.OtherStationsModel> scrollListModel, Android.Widget.LinearLayout rootLayout)
        {
            rootView.FindViewById<HorizontalScrollView>(Resource.Id.scrollView12).Visibility = ViewStates.Visible;
            var tableOtherStations = (LinearLayout)rootLayout.FindViewById(Resource.Id.inner_other_stations);
            var tableMain = (Android.Widget.TableLayout)rootLayout.FindViewById(Resource.Id.other_stations_table);
            // Sizes are fractions of the current main-table width and root height in pixels. For a
            // width of 500 and height of 1000: 240, 140 and 120 wide, with rows 60, 50 and 50
            // high. Convert.ToInt16 rounds to the nearest value and throws OverflowException above
            // 32767.
            var w50 = Convert.ToInt16((tableMain.Width) * 0.48);
            var w25 = Convert.ToInt16((tableMain.Width) * 0.28);
            var w24 = Convert.ToInt16((tableMain.Width) * 0.24);
            var hr1 = Convert.ToInt16((rootLayout.Height) * .06);
            var hr2 = Convert.ToInt16((rootLayout.Height) * .05);
            var hr3 = Convert.ToInt16((rootLayout.Height) * .05);

            // Old cards are removed first so repeated binds, such as after a card tap, do not
            // stack copies.
            tableOtherStations.RemoveAllViews();

            var nestedscrollView = (Android.Widget.ScrollView)rootLayout.FindViewById(Resource.Id.scrollView4);

            if (scrollListModel.Count() != 0)
            {

                // Each entry becomes one card of three rows: station name, column headings, then
                // parameter name with reference and current values.
                for (int i = 0; i < scrollListModel.Count(); i++)
                {
                    //Create station table
                    TableLayout tableLayout_station = new Android.Widget.TableLayout(this.Activity);
                    tableLayout_station.VerticalScrollBarEnabled = true;
                    tableLayout_station.SetMinimumHeight(Convert.ToInt16((rootLayout.Height) * .3));
                    tableLayout_station.SetMinimumWidth(tableMain.Width);
                    tableLayout_station.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.White));
                    Android.Widget.TableRow tableRowStationName = new TableRow(this.Activity);
                    tableLayout_station.Click += station_click;
                    // The card's view Id carries the station number, which station_click reads
                    // back; a non-numeric number throws FormatException here.
                    tableLayout_station.Id = int.Parse(scrollListModel[i].WeatherStationNumber);

                    TableRow mainheader_row = new TableRow(this.Activity);
                    TableRow.LayoutParams mainheader_rowparams = new TableRow.LayoutParams(TableRow.LayoutParams.MatchParent, hr2);
                    mainheader_row.LayoutParameters = mainheader_rowparams;
                    TableRow tableRow_1 = new TableRow(this.Activity);
                    TableRow.LayoutParams param = new TableRow.LayoutParams(TableRow.LayoutParams.MatchParent, hr3);
                    tableRow_1.LayoutParameters = param;

                    TextView txtBoxstationName = new TextView(this.Activity);
                    txtBoxstationName.Text = scrollListModel[i].StationName;
                    txtBoxstationName.SetTextColor(Color.ParseColor("#58585A"));
                    txtBoxstationName.SetTextSize(Android.Util.ComplexUnitType.Dip, 12);
                    txtBoxstationName.SetPadding(5, 5, 0, 0);
                    TableRow.LayoutParams txtparams = new TableRow.LayoutParams(TableRow.LayoutParams.MatchParent, hr1);
                    // Span 3 lets the name stretch over the three value columns below it.
                    txtparams.Span = 3;
                    txtBoxstationName.LayoutParameters = txtparams;
                    tableRowStationName.AddView(txtBoxstationName);
                    tableLayout_station.AddView(tableRowStationName, 0);

                    //add header
                    TextView wheader = new TextView(this.Activity);
                    wheader.Text = "";
                    wheader.SetWidth(Convert.ToInt32(w50));
                    TextView lheader = new TextView(this.Activity);
                    // Headings always come from the first entry, so every card shows the same
                    // column titles; this heading cell has a fixed width of 70 pixels.
                    lheader.Text = scrollListModel[0].Heading1;
                    lheader.SetWidth(70);
                    lheader.SetTextColor(Color.ParseColor("#58585A"));
                    lheader.SetTextSize(Android.Util.ComplexUnitType.Dip, 12);
                    TextView mheader = new TextView(this.Activity);
                    mheader.Text = scrollListModel[0].Heading2;
                    mheader.SetTextColor(Color.ParseColor("#58585A"));
                    mheader.SetTextSize(Android.Util.ComplexUnitType.Dip, 12);
                    mainheader_row.AddView(wheader);
                    mainheader_row.AddView(lheader);
                    mainheader_row.AddView(mheader);
                    tableLayout_station.AddView(mainheader_row, 1);

                    //add row
                    TextView t22 = new TextView(this.Activity);
                    t22.Text = scrollListModel[i].ParameterName;
                    t22.SetWidth(Convert.ToInt32(w50));
                    t22.SetTextColor(Color.ParseColor("#58585A"));
                    t22.SetTextSize(Android.Util.ComplexUnitType.Dip, 12);
                    t22.SetPadding(5, 0, 0, 0);

                    TextView t24 = new TextView(this.Activity);
                    // An empty reference or current value is shown as a dash.
                    t24.Text = scrollListModel[i].RefValue == "" ? "-" : scrollListModel[i].RefValue;
                    t24.SetWidth(Convert.ToInt32(w25));
                    t24.SetTextColor(Color.ParseColor("#58585A"));
                    t24.SetTextSize(Android.Util.ComplexUnitType.Dip, 12);

                    TextView t25 = new TextView(this.Activity);
                    t25.Text = scrollListModel[i].CurrentValue == "" ? "-" : scrollListModel[i].CurrentValue;
                    t25.SetTextColor(Color.ParseColor("#58585A"));
                    t25.SetTextSize(Android.Util.ComplexUnitType.Dip, 12);

                    tableRow_1.AddView(t22);
                    tableRow_1.AddView(t24);
                    tableRow_1.AddView(t25);

                    Space space_1 = new Space(this.Activity);
                    // Gives a 6-pixel-wide gap between neighbouring cards.
                    LinearLayout.LayoutParams sp_1 = new LinearLayout.LayoutParams(6, tableLayout_station.Height);

                    // The explicit indexes 0, 1 and 2 keep name, headings and values in that order
                    // within the card.
                    tableLayout_station.AddView(tableRow_1, 2);
                    tableOtherStations.AddView(tableLayout_station);
                    tableOtherStations.AddView(space_1, sp_1);
                }

                // Returns the card strip to its start so the first station is visible after a
                // rebind.
                rootLayout.FindViewById<HorizontalScrollView>(Resource.Id.scrollView12).FullScroll(FocusSearchDirection.Left);
                var swipeIcon = rootView.FindViewById<ImageView>(Resource.Id.swipelefticon);
                swipeIcon.Visibility = ViewStates.Visible;
                Android.Views.Animations.Animation objAnimation = AnimationUtils.LoadAnimation(this.Activity, Resource.Animation.animate);
                swipeIcon.StartAnimation(objAnimation);
                // The swipe hint is hidden after 500 ms; Invisible keeps its space, so the layout
                // does not shift.
                swipeIcon.PostDelayed(() => swipeIcon.Visibility = ViewStates.Invisible, 500);
            }
            else
            {
                // With no other stations the section title and its spacer collapse.
                rootView.FindViewById<RelativeLayout>(Resource.Id.othersTitleLayout).Visibility = ViewStates.Gone;
                rootView.FindViewById<Space>(Resource.Id.space3).Visibility = ViewStates.Gone;
            }
        }

        private void BindTopGrid(string weatherStationName, string weatherStationNumber, IList<TorreRa.Models.WeatherDisplayTopGridListModel> topGridModel, Android.Widget.LinearLayout rootLayout)
        {
            var tableMain = (Android.Widget.TableLayout)rootLayout.FindViewById(Resource.Id.other_stations_table);
            var scrollViewOS = (Android.Widget.ScrollView)rootLayout.FindViewById(Resource.Id.scrollView4);
            var tvNoMessage = ((Android.Widget.TextView)rootLayout.FindViewById(Resource.Id.tvNOMessage));
            tvNoMessage.Visibility = ViewStates.Gone;
            // Columns take 48, 26 and 26 percent of the table width, for 500 pixels that is 240,
            // 130 and 130; each cell is 12 percent of the root height.
            var w50 = Convert.ToInt16((tableMain.Width) * 0.48);
            var w25 = Convert.ToInt16((tableMain.Width) * 0.26);
            var w25_2 = Convert.ToInt16((tableMain.Width) * 0.26);
            int hr = Convert.ToInt16((rootLayout.Height) * .12);

            // An empty list leaves the current rows and Tag as they are and only shows the no-data
            // message.
            if (topGridModel.Count() != 0)
            {

                //Clear existing widget items.
                tableMain.RemoveAllViews();

                //Assign station number to Tag.
                tableMain.Tag = weatherStationNumber;

                // The minimum height is 60 percent of the root layout height.
                tableMain.SetMinimumHeight(Convert.ToInt16((rootLayout.Height) * .6));

                LinearLayout.LayoutParams dividerParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, Convert.ToInt16((rootLayout.Height) * .638));

                rootView.FindViewById<TextView>(Resource.Id.station_name).Text = weatherStationName;
                //Reference value row
                rootView.FindViewById<TextView>(Resource.Id.reference).Text = topGridModel[0].RefValue;
                // The first entry fills the fixed reference and current labels and is not repeated
                // as a row; unlike the rows, its empty values get no dash.
                rootView.FindViewById<TextView>(Resource.Id.current).Text = topGridModel[0].CurrentValue;

                // Rows start at entry 1 and go in at index i - 1, so 4 entries give 3 rows at
                // indexes 0, 1 and 2.
                for (int i = 1; i < topGridModel.Count(); i++)
                {
                    //Row
                    TableRow tableRow_1 = new TableRow(this.Activity);
                    // Each row carries the same station number as the table's Tag.
                    tableRow_1.Tag = weatherStationNumber;

                    //row txt box
                    TextView t23 = new TextView(this.Activity);
                    t23.Text = topGridModel[i].ParameterName;
                    t23.SetTextColor(Color.ParseColor("#58585A"));
                    t23.SetTextSize(Android.Util.ComplexUnitType.Dip, 12);
                    t23.SetWidth(Convert.ToInt32(w50));
                    t23.SetPadding(5, 5, 0, 0);
                    t23.SetHeight(hr);

                    TextView t24 = new TextView(this.Activity);
                    t24.Text = topGridModel[i].RefValue == "" ? "-" : topGridModel[i].RefValue;
                    t24.SetTextColor(Color.ParseColor("#58585A"));
                    t24.SetTextSize(Android.Util.ComplexUnitType.Dip, 12);
                    t24.SetWidth(Convert.ToInt32(w25));
                    t24.SetHeight(hr);

                    TextView t25 = new TextView(this.Activity);
                    t25.Text = topGridModel[i].CurrentValue == "" ? "-" : topGridModel[i].CurrentValue;
                    t25.SetTextColor(Color.ParseColor("#58585A"));
                    t25.SetTextSize(Android.Util.ComplexUnitType.Dip, 12);
                    t25.SetWidth(Convert.ToInt32(w25_2));
                    t25.SetHeight(hr);

                    tableRow_1.AddView(t23);
                    tableRow_1.AddView(t24);
                    tableRow_1.AddView(t25);

                    tableMain.AddView(tableRow_1, (i - 1));
                }

                tvNoMessage.Visibility = ViewStates.Gone;
            }
            else
            {
                tvNoMessage.Visibility = ViewStates.Visible;
            }

        }

        /// <summary>
        /// Public so the host can reload for another date; the date is stored first, so later
        /// reloads and the fragment keep using it. Being async void, callers cannot await it, and
        /// the result is ignored.
        /// </summary>
        public async void LoadData(string _dateOfInterest)
        {
            dateOfInterest = _dateOfInterest;

            var stationsTable = (Android.Widget.TableLayout)rootView.FindViewById(Resource.Id.other_stations_table);
            var rootLayout = (Android.Widget.LinearLayout)rootView.FindViewById(Resource.Id.tblView);
            var lSubStation = (LinearLayout)rootView.FindViewById(Resource.Id.inner_other_stations);
            var hsv = (HorizontalScrollView)rootView.FindViewById(Resource.Id.scrollView12);

            //call get function
            var result = await LoadWeatherWidget(DonutChartId, dateOfInterest, stationsTable,
                                                             lSubStation, weatherStationNumber,
                                                             rootLayout, hsv);
        }

        //other stations list item click
        private void station_click(object sender, EventArgs e)
        {
            // Taps are ignored while a site reference is set.
            if (string.IsNullOrEmpty(siteRefNo))
            {
                Android.Widget.TableLayout tv = (Android.Widget.TableLayout)sender;
                // The Id set in BindOtherStationsList gives the tapped station's number.
                int? stationNumber = Convert.ToInt32(tv.Id);
                Android.Widget.LinearLayout rootLayout = rootView.FindViewById<LinearLayout>(Resource.Id.tblView);
                var tableMain = (Android.Widget.TableLayout)rootView.FindViewById(Resource.Id.other_stations_table);

                if (stationNumber != null)
                {
                    // Converts the cached rows for that station, then rebinds both parts; this
                    // rebuilds the card list too, the tapped card included.
                    objModel = objWeatherBL.ConvertToWeatherWidgetObject(weatherData, stationNumber.ToString());
                    BindWeatherWidget(objModel, rootLayout);

                    // The rebind runs on every tap, but other fragments refresh only on a change:
                    // tapping station 1204 twice refreshes them once.
                    if (prevWeatherStationNumber != stationNumber.Value.ToString())
                    {
                        // Each fragment is looked up by tag and skipped when it is not present.
                        var MARSFragment = FragmentManager.FindFragmentByTag("MARS");
                        if (MARSFragment != null)
                        {
                            ((MarsSummaryFragment)(MARSFragment)).RefreshMARSSummary(stationNumber.Value, "Weather");
                        }
                        var fragment = FragmentManager.FindFragmentByTag("Portfolio");
                        if (fragment != null)
                        {
                            ((PortfolioGraphFragment)(fragment)).RefreshPortfolioGraphFromWeatherWidget(stationNumber.Value.ToString());
                        }
                        prevWeatherStationNumber = stationNumber.Value.ToString();
                    }
                }
            }
        }
        /// <summary>
        /// Handles taps on the main grid: reads the station number that BindTopGrid stored in the
        /// Tag, which comes back as a Java.Lang.String, and only notifies other fragments, because
        /// the grid already shows that station.
        /// </summary>
        public void TableLayout_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(siteRefNo))
            {
                Android.Widget.TableLayout tableLayout = (Android.Widget.TableLayout)sender;
                string stationNumber = ((Java.Lang.String)tableLayout.Tag).ToString();

                if (prevWeatherStationNumber != stationNumber)
                {
                    // call MARS charts
                    var MARSFragment = FragmentManager.FindFragmentByTag("MARS");
                    // The MARS summary takes the station as an int; Convert.ToInt32 throws
                    // FormatException on a non-numeric Tag.
                    if (MARSFragment != null)
                    {
                        ((MarsSummaryFragment)(MARSFragment)).RefreshMARSSummary(Convert.ToInt32(((Java.Lang.String)tableLayout.Tag).ToString()), "Weather");
                    }
                    // The portfolio graph takes the station number as a string.
                    var fragment = FragmentManager.FindFragmentByTag("Portfolio");
                    if (fragment != null)
                    {
                        ((PortfolioGraphFragment)(fragment)).RefreshPortfolioGraphFromWeatherWidget(((Java.Lang.String)tableLayout.Tag).ToString());
                    }

                    // Stored so that a repeat tap on either the grid or the card of this station
                    // does not refresh again.
                    prevWeatherStationNumber = stationNumber;
                }
            }
        }
    }
}
