/*
 * Builds a dashboard of eight widget slots for either a portfolio or a single site, and lets the
 * user reorder those slots by drag and drop. OnCreateView sizes two layout rows for the screen and
 * starts GenerateWidgets. GenerateWidgets asynchronously loads the widget setup rows and instance
 * details, maps each row's order number to one of eight frames, and adds a matching child fragment
 * to each frame. Frames left empty receive blank fragments. Progress counters and a list of
 * fragment tags live on the shared application object: OnCreate resets the counters and
 * GenerateWidgets updates both. Scrolling closes open chart tooltips on the tagged fragments, a
 * drop swaps two frames and sends the new comma-separated order to the server, and OnResume sends
 * a pending alert acknowledgement and reloads the alert widgets.
 */
namespace EDGE4App.Droid
{
    using Android.Content;
    using Android.OS;
    using Android.Support.V4.App;
    using Android.Views;
    using Android.Widget;
    using EDGE4App.Droid.Helpers;
    using TorreRa;
    using TorreRa.Models;
    using Java.Lang;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TorreRa.Widget;

    /// <summary>
    /// Serves as its own scroll listener, long-click and drag listener for every widget frame, and
    /// as the runnable posted from OnCreateView to scroll the dashboard back to the top.
    /// </summary>
    public class WidgetLayoutFragment : Android.Support.V4.App.Fragment, ScrollViewListener, View.IOnLongClickListener, View.IOnDragListener, IRunnable
    {
        /// <summary>
        /// Setup rows returned by the service for the current level. GetListOfWidgets turns them
        /// into the widgets list that decides which fragment goes into which frame.
        /// </summary>
        private IList<usp_EDGE4_GetWidgetSetupListForSiteOrPortfolioForDisplay_Result> newObjWidgets = null;
        private IList<usp_EDGE4_GetWidgetSetupListForSiteOrPortfolioForDisplay_Result> newOrderWidgets = null;
        private WidgetBL objWidgetBL = new WidgetBL();
        /// <summary>
        /// Setup rows converted by GetListOfWidgets, minus rows whose name is the empty string. The
        /// dispatch loop in GenerateWidgets iterates this list.
        /// </summary>
        private List<Widget> widgets;
        /// <summary>
        /// Root of the inflated layout. It is kept so GenerateWidgets can still reach the row
        /// layouts after its awaits have resumed.
        /// </summary>
        private View view;
        public string portfolioId { get; set; }
        public string dateOfInterest { get; set; }
        public string siteRefNo { get; set; }
        public bool IsPortfolioLevel { get; set; }
        /// <summary>
        /// Only matters at site level. When true and siteRefNo is non-empty, the setup list is
        /// requested with the portfolio id as well as the site reference. Otherwise a portfolio id
        /// of 0 is sent.
        /// </summary>
        public bool IsWidgetsRefresh = false;

        /// <summary>
        /// Frame ids where the weather, MARS and leader board fragments were placed. Each stays 0
        /// until GenerateWidgets adds that widget.
        /// </summary>
        public int weatherContainerId = 0;
        public int marsContainerId = 0;
        public int leaderBoardContainerId = 0;

        public IList<usp_EDGE4_GetPortfolioPerformanceGraphData_V1_Result> newSites { get; set; }
        /// <summary>
        /// Number of widget instances returned by GetWidgetInstanceDetails, or 0 if that call
        /// failed.
        /// </summary>
        int widgetCount = 0;

        /// <summary>
        /// One entry per widget instance, holding its instance id, name and title. It starts empty
        /// so that OnScrollChanged can run before the fetch completes. GenerateWidgets rebuilds it
        /// and picks instance ids and titles from it, and OnScrollChanged derives the ECOTRACK tag
        /// count from it.
        /// </summary>
        private IList<WidgetSetUpModel> widgetSetupList = new List<WidgetSetUpModel>();

        /// <summary>
        /// Resets the application-wide counters before any widget is built. GenerateWidgets then
        /// increments WidgetNo once for each widget fragment it adds, but not for the trailing
        /// blank fragments.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            (this.Activity.Application as MyApplication).WidgetCount = 0;
            (this.Activity.Application as MyApplication).WidgetNo = 0;
        }

        /// <summary>
        /// Inflates the dashboard, sets the height of rows 5 and 8 for the screen size, starts the
        /// asynchronous widget build, wires the scroll listener, and schedules the scroll to the
        /// top. The view is returned before any widget fragment exists.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.widget_layout, container, false);
            var mainLayout = (RelativeLayout)view.FindViewById(Resource.Id.widgetContainer);

            // Picks a height in dp for both rows: 328 when the value is above 10, 310 when it is
            // strictly between 8 and 10, and 320 otherwise, including exactly 8 or exactly 10.
            // Multiplying by the density converts dp to pixels, and adding 0.5 before the int cast
            // rounds to the nearest pixel. For example, 310 dp at density 1.5 gives 465.5, which
            // truncates to 465.
            double deviceInch = Utils.GetDevice(Activity);
            if (deviceInch > 10)
            {
                view.FindViewById<LinearLayout>(Resource.Id.layoutWidget5).LayoutParameters.Height = (int)(328 * Resources.DisplayMetrics.Density + 0.5f);
                view.FindViewById<LinearLayout>(Resource.Id.layoutWidget8).LayoutParameters.Height = (int)(328 * Resources.DisplayMetrics.Density + 0.5f);
            }
            else if (deviceInch > 8 && deviceInch < 10)
            {
                view.FindViewById<LinearLayout>(Resource.Id.layoutWidget5).LayoutParameters.Height = (int)(310 * Resources.DisplayMetrics.Density + 0.5f);
                view.FindViewById<LinearLayout>(Resource.Id.layoutWidget8).LayoutParameters.Height = (int)(310 * Resources.DisplayMetrics.Density + 0.5f);
            }
            else
            {
                view.FindViewById<LinearLayout>(Resource.Id.layoutWidget5).LayoutParameters.Height = (int)(320 * Resources.DisplayMetrics.Density + 0.5f);
                view.FindViewById<LinearLayout>(Resource.Id.layoutWidget8).LayoutParameters.Height = (int)(320 * Resources.DisplayMetrics.Density + 0.5f);
            }

            // GenerateWidgets is async void, so this call returns at its first awaited fetch that
            // does not complete synchronously. Nothing here waits for the widgets. "P" selects the
            // portfolio request and "S" the site request.
            this.GenerateWidgets(IsPortfolioLevel ? "P" : "S", mainLayout);

            // GenerateWidgets reads this field only at its very end, after its awaits, so this
            // assignment must stay in place for that final scroll.
            this.mainScrollView = view.FindViewById<ObservableScrollView>(Resource.Id.scroll_view_widgetContainer);
            this.mainScrollView.setScrollViewListener(this);

            // Posts this fragment's Run after 20 ms, which scrolls the new scroll view to its top.
            this.mainScrollView.PostDelayed(this, 20);

            return view;
        }

        /// <summary>
        /// Fetches setup rows and instance details, then adds one child fragment per setup row to
        /// the frame chosen by its order number. A widget type can appear several times: the
        /// matching instances are sorted by instance id, and each occurrence takes the next one.
        /// For example, ECOTRACK instances with ids 7 and 3 give the first ECOTRACK slot id 3 with
        /// tag ECOTRACK0 and the second slot id 7 with tag ECOTRACK1. A third slot falls back to
        /// instance 0 with the plain tag ECOTRACK. It ends by filling free frames with blanks,
        /// showing or hiding row 8, and scrolling to the top.
        /// </summary>
        public async void GenerateWidgets(string level, RelativeLayout mainLayout)
        {
            // For each multi-instance type there are two counters. CountIncrement indexes the next
            // instance in the sorted list and is also the tag suffix. InstanceCount is how many
            // instances are still unused.
            int SiteGenerationCountIncrement = 0;
            int SiteGenerationInstanceCount = 0;

            int EcoEyeCountIncrement = 0;
            int EcoEyeInstanceCount = 0;

            int EcoTrackCountIncrement = 0;
            int EcoTrackInstanceCount = 0;

            int StarTrackCountIncrement = 0;
            int StarTrackInstanceCount = 0;
            // Portfolio level sends the portfolio id with an empty site reference. Site level
            // sends the site reference, with the portfolio id included only in refresh mode.
            // Convert.ToInt16 returns 0 for a null string and throws for text that is not a number
            // in the Int16 range. Casting Activity requires the host to be a HomeActivity.
            if (level == "P")
            {
                newObjWidgets = await objWidgetBL.GetWidgetSetUpList(Convert.ToInt16(portfolioId), "",((HomeActivity)this.Activity).loginId);
            }
            else
            {
                if (string.IsNullOrEmpty(siteRefNo) == false && IsWidgetsRefresh == true)
                {
                    newObjWidgets = await objWidgetBL.GetWidgetSetUpList(Convert.ToInt16(portfolioId), siteRefNo, ((HomeActivity)this.Activity).loginId);
                }
                else
                {
                    newObjWidgets = await objWidgetBL.GetWidgetSetUpList(0, siteRefNo, ((HomeActivity)this.Activity).loginId);
                }
            }

            // Any failure in the instance fetch or the mapping below is swallowed. widgetSetupList
            // then keeps its previous contents, which start empty, and every instance count stays
            // 0, so each multi-instance widget takes its default branch with instance id 0.
            try
            {
                var Widgets = await objWidgetBL.GetWidgetInstanceDetails(Convert.ToInt16(portfolioId), siteRefNo, ((HomeActivity)this.Activity).loginId);
                widgetCount = Widgets.Count();
                // Instance ids are narrowed with Convert.ToInt16, which throws for values outside
                // the Int16 range and lands in the catch above.
                widgetSetupList = Widgets.Select(p => new WidgetSetUpModel
                {
                    WidgetSetupID = Convert.ToInt16(p.WidgetInstanceId),
                    widgetName = p.WidgetName,
                    IsCreated = false,
                    WidgetTitle = p.WidgetTitle
                }).ToList();

                // Counts per type use an upper-cased, trimmed name comparison, so "EcoTrack " and
                // "ECOTRACK" count as the same type.
                SiteGenerationInstanceCount = widgetSetupList.Where(p => p.widgetName.ToUpper().Trim() == "SITEGENERATION").Count();
                EcoTrackInstanceCount = widgetSetupList.Where(p => p.widgetName.ToUpper().Trim() == "ECOTRACK").Count();
                EcoEyeInstanceCount = widgetSetupList.Where(p => p.widgetName.ToUpper().Trim() == "ECOEYE").Count();
                StarTrackInstanceCount = widgetSetupList.Where(p => p.widgetName.ToUpper().Trim() == "STARTRACK").Count();
            }
            catch { }

            // The eight frames of the layout, all marked free at first. Each branch of the loop
            // marks its frame as occupied, and the loop after it puts a blank fragment into every
            // frame still free.
            List<WidgetTrack> containers = new List<WidgetTrack>();
            containers.Add(new WidgetTrack { ContainerId = Resource.Id.frameWidget1, IsOccupied = false });
            containers.Add(new WidgetTrack { ContainerId = Resource.Id.frameWidget2, IsOccupied = false });
            containers.Add(new WidgetTrack { ContainerId = Resource.Id.frameWidget3, IsOccupied = false });
            containers.Add(new WidgetTrack { ContainerId = Resource.Id.frameWidget4, IsOccupied = false });
            containers.Add(new WidgetTrack { ContainerId = Resource.Id.frameWidget5, IsOccupied = false });
            containers.Add(new WidgetTrack { ContainerId = Resource.Id.frameWidget6, IsOccupied = false });
            containers.Add(new WidgetTrack { ContainerId = Resource.Id.frameWidget7, IsOccupied = false });
            containers.Add(new WidgetTrack { ContainerId = Resource.Id.frameWidget8, IsOccupied = false });

            // Activity is null when the fragment was detached while the fetches were awaited.
            // Returning here skips all UI work, which uses Activity and FragmentManager
            // throughout.
            if (this.Activity == null)
            {
                return;
            }
            (this.Activity.Application as MyApplication).WidgetList = new List<string>();

            // Rows whose name is the empty string are dropped, so their frames end up holding
            // blank fragments.
            widgets = GetListOfWidgets(this.newObjWidgets).Where(w => w.WidgetName != string.Empty).ToList();
            
            // Highest order number among the placed widgets. It decides at the end whether row 8
            // is shown.
            int maxPosition = 0;

            // In the Renneren mode both export buttons follow whether widget 14 is on the dashboard.
            // In the other mode the eco alerts export is always shown and the Renneren export is
            // always hidden.
            if (((HomeActivity)this.Activity).IsRenneren == true)
            {
                var rennerenAlertWi = widgets.Where(w => w.WidgetId == 14).FirstOrDefault();
                if (rennerenAlertWi != null)
                {
                    this.Activity.FindViewById<Button>(Resource.Id.btn_ExportEcoAlerts).Visibility = ViewStates.Visible;
                    this.Activity.FindViewById<Button>(Resource.Id.btn_ExportRennerenActions).Visibility = ViewStates.Visible;
                }
                else
                {
                    this.Activity.FindViewById<Button>(Resource.Id.btn_ExportEcoAlerts).Visibility = ViewStates.Invisible;
                    this.Activity.FindViewById<Button>(Resource.Id.btn_ExportRennerenActions).Visibility = ViewStates.Invisible;
                }
            }
            else
            {
                this.Activity.FindViewById<Button>(Resource.Id.btn_ExportEcoAlerts).Visibility = ViewStates.Visible;
                this.Activity.FindViewById<Button>(Resource.Id.btn_ExportRennerenActions).Visibility = ViewStates.Invisible;
            }

            // Branches are tried in order, by widget id for most types and by upper-cased name for
            // eco eye, site data and star track. Only the first match runs. Each branch copies the
            // portfolio, date and site context into a new fragment, commits it into the row's
            // frame, increments WidgetNo, marks the frame occupied and raises maxPosition.
            foreach (var item in widgets)
            {
                if (item.WidgetId == 1)
                {
                    // The MARS summary, placed under the tag "MARS" so that OnScrollChanged can
                    // find it and close its tooltip.
                    MarsSummaryFragment mars = new MarsSummaryFragment();
                    mars.portfolioId = this.portfolioId;
                    mars.dateOfInterest = this.dateOfInterest;
                    mars.siteRefNo = this.siteRefNo;

                    // Records where the MARS widget sits. The value stays 0 when the widget is
                    // absent.
                    this.marsContainerId = item.ContainerId;

                    var marsTransaction = FragmentManager.BeginTransaction();
                    marsTransaction.Add(item.ContainerId, mars, "MARS");
                    (this.Activity.Application as MyApplication).WidgetList.Add("MARS");
                    marsTransaction.Commit();
                    (this.Activity.Application as MyApplication).WidgetNo++;
                    
                    // A row whose order number is outside 1 to 8 has ContainerId 0. No tracked
                    // frame matches it, so nothing is marked occupied.
                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetId == 2)
                {
                    // Donut chart, tagged "PIE". OnScrollChanged closes its tooltip through this
                    // tag.
                    PieChartFragment pie = new PieChartFragment();
                    pie.portfolioId = this.portfolioId;
                    pie.dateOfInterest = this.dateOfInterest;
                    pie.siteRefNo = this.siteRefNo;
                    pie.DefaultName = "DONUT CHART";
                    var pieTransaction = FragmentManager.BeginTransaction();
                    pieTransaction.Add(item.ContainerId, pie, "PIE");
                    (this.Activity.Application as MyApplication).WidgetList.Add("PIE");
                    pieTransaction.Commit();
                    (this.Activity.Application as MyApplication).WidgetNo++;

                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetId == 3)
                {
                    // Weather widget. Its frame id is kept in weatherContainerId.
                    WeatherWidget weatherWidget = new WeatherWidget();
                    weatherWidget.portfolioId = this.portfolioId;
                    weatherWidget.dateOfInterest = this.dateOfInterest;
                    weatherWidget.siteRefNo = this.siteRefNo;
                    var weatherTransaction = FragmentManager.BeginTransaction();
                    this.weatherContainerId = item.ContainerId;
                    weatherTransaction.Add(item.ContainerId, weatherWidget, "WEATHER");
                    (this.Activity.Application as MyApplication).WidgetList.Add("WEATHER");
                    weatherTransaction.Commit();
                    (this.Activity.Application as MyApplication).WidgetNo++;

                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetId == 4)
                {
                    // The case study is added without a tag, so FindFragmentByTag cannot locate it
                    // and it is not recorded in WidgetList.
                    CaseStudyFragment caseStudy = new CaseStudyFragment();
                    caseStudy.portfolioId = this.portfolioId;
                    caseStudy.dateOfInterest = this.dateOfInterest;
                    caseStudy.siteRefNo = this.siteRefNo;
                    var caseStudyTransaction = FragmentManager.BeginTransaction();
                    caseStudyTransaction.Add(item.ContainerId, caseStudy);
                    caseStudyTransaction.Commit();
                    (this.Activity.Application as MyApplication).WidgetNo++;

                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetId == 5)
                {
                    // The leader board also receives the newSites list, which the caller must set
                    // before the view is created. It is added without a tag.
                    LeaderBoard lb = new LeaderBoard();
                    lb.newSites = this.newSites;
                    lb.siteRefNo = this.siteRefNo;
                    lb.portfolioId = this.portfolioId;
                    lb.dateOfInterest = this.dateOfInterest;
                   

                    this.leaderBoardContainerId = item.ContainerId;
                    var leaderBoardTransaction = FragmentManager.BeginTransaction();
                    leaderBoardTransaction.Add(item.ContainerId, lb);
                    leaderBoardTransaction.Commit();
                    (this.Activity.Application as MyApplication).WidgetNo++;

                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetId == 6)
                {
                    // Site generation instances sorted by instance id.
                    // SiteGenerationCountIncrement indexes this list for each occurrence of widget
                    // 6.
                    var siteGenerationInstanceList = widgetSetupList.Where(p => p.widgetName.ToUpper().Trim() == "SITEGENERATION").ToList().OrderBy(p => p.WidgetSetupID).ToList();

                    // While instances remain, this occurrence takes the next instance's id and
                    // title and gets a tag with its index. Once they run out, a default fragment
                    // with id "0", the title "SITE GENERATION" and an unindexed tag is added
                    // instead.
                    if (SiteGenerationInstanceCount > 0)
                    {
                        SiteGenerationFragment siteGenerationFragment = new SiteGenerationFragment();
                        siteGenerationFragment.portfolioId = this.portfolioId;
                        siteGenerationFragment.dateOfInterest = this.dateOfInterest;
                        siteGenerationFragment.siteRefNo = this.siteRefNo;
                        // The site generation fragment takes its instance id as a string, whereas
                        // the eco track, eco eye and star track fragments take it as a number.
                        siteGenerationFragment.widgetSetupId = siteGenerationInstanceList[SiteGenerationCountIncrement].WidgetSetupID.ToString();
                        siteGenerationFragment.DefaultName = siteGenerationInstanceList[SiteGenerationCountIncrement].WidgetTitle;
                        var sitegenerationTransaction = FragmentManager.BeginTransaction();
                        // Site generation tags are not added to WidgetList.
                        sitegenerationTransaction.Add(item.ContainerId, siteGenerationFragment, "SITEGENERATION" + SiteGenerationCountIncrement);
                        sitegenerationTransaction.Commit();
                        SiteGenerationCountIncrement++;
                        SiteGenerationInstanceCount--;
                        ((MyApplication)this.Activity.Application).WidgetNo++;
                    }
                    else
                    {
                        SiteGenerationFragment siteGenerationFragment = new SiteGenerationFragment();
                        siteGenerationFragment.portfolioId = this.portfolioId;
                        siteGenerationFragment.dateOfInterest = this.dateOfInterest;
                        siteGenerationFragment.siteRefNo = this.siteRefNo;
                        siteGenerationFragment.widgetSetupId = "0";
                        siteGenerationFragment.DefaultName = "SITE GENERATION";
                        var sitegenerationTransaction = FragmentManager.BeginTransaction();
                        sitegenerationTransaction.Add(item.ContainerId, siteGenerationFragment, "SITEGENERATION");
                        sitegenerationTransaction.Commit();
                        ((MyApplication)this.Activity.Application).WidgetNo++;
                    }

                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetId == 9)
                {
                    // Same instance selection as site generation, for widget id 9.
                    var ecoTrackInstanceList = widgetSetupList.Where(p => p.widgetName.ToUpper().Trim() == "ECOTRACK").ToList().OrderBy(p => p.WidgetSetupID).ToList();
                    if (EcoTrackInstanceCount > 0)
                    {
                        EcoTrackFragment ecoTrackFragment = new EcoTrackFragment();
                        ecoTrackFragment.portfolioId = this.portfolioId;
                        ecoTrackFragment.dateOfInterest = this.dateOfInterest;
                        ecoTrackFragment.siteRefNo = this.siteRefNo;
                        ecoTrackFragment.widgetSetUpId = ecoTrackInstanceList[EcoTrackCountIncrement].WidgetSetupID;
                        ecoTrackFragment.DefaultName = ecoTrackInstanceList[EcoTrackCountIncrement].WidgetTitle;
                        var widgetTransaction = FragmentManager.BeginTransaction();
                        // The indexed tags ECOTRACK0, ECOTRACK1 and so on are exactly the names
                        // that OnScrollChanged looks up, for indexes up to one less than the
                        // number of instances.
                        widgetTransaction.Add(item.ContainerId, ecoTrackFragment, "ECOTRACK" + EcoTrackCountIncrement);
                        (this.Activity.Application as MyApplication).WidgetList.Add("ECOTRACK" + EcoTrackCountIncrement);
                        widgetTransaction.Commit();
                        EcoTrackCountIncrement++;
                        EcoTrackInstanceCount--;
                        ((MyApplication)this.Activity.Application).WidgetNo++;
                    }
                    else
                    {
                        EcoTrackFragment ecoTrackFragment = new EcoTrackFragment();
                        ecoTrackFragment.portfolioId = this.portfolioId;
                        ecoTrackFragment.dateOfInterest = this.dateOfInterest;
                        ecoTrackFragment.siteRefNo = this.siteRefNo;
                        ecoTrackFragment.widgetSetUpId = 0;
                        // Fallback when no ECOTRACK instance is left. Instance id 0 and a fixed
                        // title are used, and the tag has no index.
                        ecoTrackFragment.DefaultName = "ECO TRACK";
                        var widgetTransaction = FragmentManager.BeginTransaction();
                        widgetTransaction.Add(item.ContainerId, ecoTrackFragment, "ECOTRACK");
                        (this.Activity.Application as MyApplication).WidgetList.Add("ECOTRACK");
                        widgetTransaction.Commit();
                        ((MyApplication)this.Activity.Application).WidgetNo++;
                    }
                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetName.ToUpper() == "ECOEYE")
                {
                    var ecoEyeInstanceList = widgetSetupList.Where(p => p.widgetName.ToUpper().Trim() == "ECOEYE").ToList().OrderBy(p => p.WidgetSetupID).ToList();
                    if (EcoEyeInstanceCount > 0)
                    {
                        EcoEyeFragment ecoEyeFragment = new EcoEyeFragment();
                        ecoEyeFragment.portfolioId = this.portfolioId;
                        ecoEyeFragment.dateOfInterest = this.dateOfInterest;
                        ecoEyeFragment.siteRefNo = this.siteRefNo;
                        ecoEyeFragment.widgetSetUpId = ecoEyeInstanceList[EcoEyeCountIncrement].WidgetSetupID;
                        ecoEyeFragment.DefaultName = ecoEyeInstanceList[EcoEyeCountIncrement].WidgetTitle;
                        var widgetTransaction = FragmentManager.BeginTransaction();
                        // Eco eye fragments get the tag "ECOEYE" with no index, whether or not an
                        // instance was available.
                        widgetTransaction.Add(item.ContainerId, ecoEyeFragment, "ECOEYE");
                        (this.Activity.Application as MyApplication).WidgetList.Add("ECOEYE");
                        widgetTransaction.Commit();
                        EcoEyeCountIncrement++;
                        EcoEyeInstanceCount--;
                        ((MyApplication)this.Activity.Application).WidgetNo++;
                    }
                    else
                    {
                        EcoEyeFragment ecoEyeFragment = new EcoEyeFragment();
                        ecoEyeFragment.portfolioId = this.portfolioId;
                        ecoEyeFragment.dateOfInterest = this.dateOfInterest;
                        ecoEyeFragment.siteRefNo = this.siteRefNo;
                        ecoEyeFragment.widgetSetUpId = 0;
                        ecoEyeFragment.DefaultName = "ECO EYE";
                        var widgetTransaction = FragmentManager.BeginTransaction();
                        widgetTransaction.Add(item.ContainerId, ecoEyeFragment, "ECOEYE");
                        (this.Activity.Application as MyApplication).WidgetList.Add("ECOEYE");
                        widgetTransaction.Commit();
                        ((MyApplication)this.Activity.Application).WidgetNo++;
                    }

                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetName.ToUpper() == "SITE DATA & NABERS RATING")
                {
                    SiteDataFragment siteDataFragment = new SiteDataFragment();
                    // This fragment takes the portfolio id as an int. Convert.ToInt32 throws for
                    // text that is not a number and returns 0 for null.
                    siteDataFragment.portfolioId = Convert.ToInt32(this.portfolioId);
                    siteDataFragment.dateOfInterest = this.dateOfInterest;
                    siteDataFragment.siteRefNo = this.siteRefNo;
                    siteDataFragment.DefaultName = "SITE DATA";
                    var siteDataTransaction = FragmentManager.BeginTransaction();
                    // Added under the tag "SITEDATE", and the same string is recorded in
                    // WidgetList.
                    siteDataTransaction.Add(item.ContainerId, siteDataFragment, "SITEDATE");
                    (this.Activity.Application as MyApplication).WidgetList.Add("SITEDATE");
                    siteDataTransaction.Commit();
                    (this.Activity.Application as MyApplication).WidgetNo++;

                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetId == 12)
                {
                    // Electricity chart, tagged "ELECTRICITY". OnScrollChanged closes its tooltip
                    // through this tag.
                    ElectricityConsumptionFragment electricityConsumptionFragment = new ElectricityConsumptionFragment();
                    electricityConsumptionFragment.portfolioId = this.portfolioId;
                    electricityConsumptionFragment.dateOfInterest = this.dateOfInterest;
                    electricityConsumptionFragment.siteRefNo = this.siteRefNo;
                    electricityConsumptionFragment.DefaultName = "ELECTRICITY";
                    var electricityTransaction = FragmentManager.BeginTransaction();
                    electricityTransaction.Add(item.ContainerId, electricityConsumptionFragment, "ELECTRICITY");
                    (this.Activity.Application as MyApplication).WidgetList.Add("ELECTRICITY");
                    electricityTransaction.Commit();
                    (this.Activity.Application as MyApplication).WidgetNo++;

                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetId == 13)
                {
                    // Water and gas chart, tagged "GAS". OnScrollChanged closes both of its
                    // tooltips through this tag.
                    GasWaterConsumtionFragment gasWaterConsumptionFragment = new GasWaterConsumtionFragment();
                    gasWaterConsumptionFragment.portfolioId = this.portfolioId;
                    gasWaterConsumptionFragment.dateOfInterest = this.dateOfInterest;
                    gasWaterConsumptionFragment.siteRefNo = this.siteRefNo;
                    gasWaterConsumptionFragment.DefaultName = "WATER & GAS";
                    var gasWaterTransaction = FragmentManager.BeginTransaction();
                    gasWaterTransaction.Add(item.ContainerId, gasWaterConsumptionFragment, "GAS");
                    (this.Activity.Application as MyApplication).WidgetList.Add("GAS");
                    gasWaterTransaction.Commit();
                    (this.Activity.Application as MyApplication).WidgetNo++;

                    WidgetTrack myContainer = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (myContainer != null)
                        myContainer.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetName.ToUpper() == "STARTRACK")
                {
                    // Same instance selection as eco track, for the name STARTRACK. Every star
                    // track fragment shares the tag "STARTRACK".
                    var starTrackInstanceList = widgetSetupList.Where(p => p.widgetName.ToUpper().Trim() == "STARTRACK").ToList().OrderBy(p => p.WidgetSetupID).ToList();
                    if (StarTrackInstanceCount > 0)
                    {
                        StarTrackFragment starTrackFragment = new StarTrackFragment();
                        starTrackFragment.portfolioId = this.portfolioId;
                        starTrackFragment.dateOfInterest = this.dateOfInterest;
                        starTrackFragment.siteRefNo = this.siteRefNo;
                        starTrackFragment.widgetSetUpId = starTrackInstanceList[StarTrackCountIncrement].WidgetSetupID;
                        starTrackFragment.DefaultName = starTrackInstanceList[StarTrackCountIncrement].WidgetTitle;
                        var widgetTransaction = FragmentManager.BeginTransaction();
                        widgetTransaction.Add(item.ContainerId, starTrackFragment, "STARTRACK");
                        (this.Activity.Application as MyApplication).WidgetList.Add("STARTRACK");
                        widgetTransaction.Commit();
                        StarTrackCountIncrement++;
                        StarTrackInstanceCount--;
                        ((MyApplication)this.Activity.Application).WidgetNo++;
                    }
                    else
                    {
                        StarTrackFragment starTrackFragment = new StarTrackFragment();
                        starTrackFragment.portfolioId = this.portfolioId;
                        starTrackFragment.dateOfInterest = this.dateOfInterest;
                        starTrackFragment.siteRefNo = this.siteRefNo;
                        starTrackFragment.widgetSetUpId = 0;
                        starTrackFragment.DefaultName = "STAR TRACK";
                        var widgetTransaction = FragmentManager.BeginTransaction();
                        widgetTransaction.Add(item.ContainerId, starTrackFragment, "STARTRACK");
                        (this.Activity.Application as MyApplication).WidgetList.Add("STARTRACK");
                        widgetTransaction.Commit();
                        ((MyApplication)this.Activity.Application).WidgetNo++;
                    }

                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetId == 14)
                {
                    // Eco alerts widget. It also receives the host's login id. OnResume finds it
                    // by the tag "ECOALERTS" and reloads it.
                    EcoAlertsFragment ecoAlertsFragment = new EcoAlertsFragment();
                    ecoAlertsFragment.portfolioId = this.portfolioId;
                    ecoAlertsFragment.dateOfInterest = this.dateOfInterest;
                    ecoAlertsFragment.siteRefNo = this.siteRefNo;
                    ecoAlertsFragment.loginId = ((HomeActivity)this.Activity).loginId;
                    ecoAlertsFragment.DefaultName = "ECO ALERTS";

                    var ecoAlertWidgetTransaction = FragmentManager.BeginTransaction();
                    ecoAlertWidgetTransaction.Add(item.ContainerId, ecoAlertsFragment, "ECOALERTS");
                    (this.Activity.Application as MyApplication).WidgetList.Add("ECOALERTS");
                    ecoAlertWidgetTransaction.Commit();
                    ((MyApplication)this.Activity.Application).WidgetNo++;

                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetId == 15)
                {
                    // Eco savings widget, tagged "ECOSAVINGS".
                    EcoSavingsFragment ecoSavingsFragment = new EcoSavingsFragment();
                    ecoSavingsFragment.portfolioId = this.portfolioId;
                    ecoSavingsFragment.dateOfInterest = this.dateOfInterest;
                    ecoSavingsFragment.siteRefNo = this.siteRefNo;
                    ecoSavingsFragment.DefaultName = "ECO SAVINGS";

                    var ecosavingsTransaction = FragmentManager.BeginTransaction();
                    ecosavingsTransaction.Add(item.ContainerId, ecoSavingsFragment, "ECOSAVINGS");
                    (this.Activity.Application as MyApplication).WidgetList.Add("ECOSAVINGS");
                    ecosavingsTransaction.Commit();
                    ((MyApplication)this.Activity.Application).WidgetNo++;

                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }
                else if (item.WidgetId == 16)
                {
                    // The Renneren summary is tagged "HELIOSSUMMARY". OnResume reloads it under
                    // that tag after an acknowledged alert.
                    RennerenSummaryFragment helioAlertSummaryFragment = new RennerenSummaryFragment();
                    helioAlertSummaryFragment.portfolioId = this.portfolioId;
                    helioAlertSummaryFragment.dateOfInterest = this.dateOfInterest;
                    helioAlertSummaryFragment.siteRefNo = this.siteRefNo;
                    helioAlertSummaryFragment.DefaultName = "RENNEREN SSUMMARY";

                    var helioAlertWidgetTransaction = FragmentManager.BeginTransaction();
                    helioAlertWidgetTransaction.Add(item.ContainerId, helioAlertSummaryFragment, "HELIOSSUMMARY");
                    (this.Activity.Application as MyApplication).WidgetList.Add("HELIOSSUMMARY");
                    helioAlertWidgetTransaction.Commit();
                    ((MyApplication)this.Activity.Application).WidgetNo++;

                    WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                    if (container != null)
                        container.IsOccupied = true;
                    if (maxPosition < item.Position)
                        maxPosition = item.Position;
                }

                else
                {
                                  
                    // Only a row with a null or empty name, or with widget id 0, gets an explicit
                    // blank here. Any other unrecognised widget adds nothing, and its frame stays
                    // free, so the loop after this one gives it a blank with tag "0".
                    if (string.IsNullOrEmpty(item.WidgetName) || item.WidgetId == 0)
                    {
                        BlankFragment blank = new BlankFragment();
                        var blankTransaction = FragmentManager.BeginTransaction();
                        blankTransaction.Add(item.ContainerId, blank);
                        blankTransaction.Commit();
                        ((MyApplication)this.Activity.Application).WidgetNo++;

                        WidgetTrack container = containers.Where(c => c.ContainerId == item.ContainerId).FirstOrDefault();
                        if (container != null)
                            container.IsOccupied = true;
                        if (maxPosition < item.Position)
                            maxPosition = item.Position;
                    }
                }

                // Makes the frame draggable and a drop target, and tags it with the numeric widget
                // id. OnDrag reads the part of that tag before any hyphen, which for a number is
                // the whole value. A frame that is not found throws here and the exception is
                // swallowed, so that row's frame gets no listeners.
                try
                {
                    View v = mainLayout.FindViewById<FrameLayout>(item.ContainerId);
                    v.SetOnLongClickListener(this);
                    v.SetOnDragListener(this);
                    v.Tag = item.WidgetId;
                }
                catch (System.Exception)
                {

                }
            }

            // Frames no row claimed get a blank fragment tagged "0". These frames receive no
            // long-click or drag listener in this method, and WidgetNo is not incremented for
            // them.
            foreach (var blankItem in containers.Where(m => m.IsOccupied == false))
            {
                BlankFragment blank = new BlankFragment();
                var blankTransaction = FragmentManager.BeginTransaction();
                blankTransaction.Add(blankItem.ContainerId, blank, "0");
                blankTransaction.Commit();
            }

            // Row 8 is hidden when no placed widget has an order number above 4. For example,
            // widgets at orders 1, 2 and 4 hide it, while a widget at order 5 shows it.
            if (maxPosition <= 4)
            {
                view.FindViewById<LinearLayout>(Resource.Id.layoutWidget8).Visibility = ViewStates.Gone;
            }
            else
            {
                view.FindViewById<LinearLayout>(Resource.Id.layoutWidget8).Visibility = ViewStates.Visible;
            }

            // Raises the scroll view above its siblings and returns it to the top once all widgets
            // are added.
            mainScrollView.BringToFront();
            mainScrollView.ScrollTo(0, 0);
        }

        /// <summary>
        /// Consumes the alert left on the application object, presumably by an alert screen. A
        /// non-empty comment is sent with UpdateAlert and the current local time when the alert is
        /// either unacknowledged or acknowledged without comment. The alert widgets are then
        /// reloaded, and the alert is cleared so the next resume does nothing.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();

            var alert = (this.Activity.Application as MyApplication).Alert;

            if (alert != null)
            {
                if (alert.IsAcknowledged == false && !string.IsNullOrEmpty(alert.AcknowledgeComment))
                {
                    // Convert.ToInt32 throws if the alert id is not numeric. Because this method
                    // is async void, that exception is not returned to any caller.
                    var response = await (this.Activity.Application as MyApplication).
                        WidgetViewModel.UpdateAlert(Convert.ToInt32(alert.AlertID), false, alert.AcknowledgeComment,
                        ((HomeActivity)this.Activity).loginId, DateTime.Now);
                }

                if (alert.IsAcknowledgedWithoutCommnet == true && !string.IsNullOrEmpty(alert.AcknowledgeComment))
                {
                    var response = await (this.Activity.Application as MyApplication).
                        WidgetViewModel.UpdateAlert(Convert.ToInt32(alert.AlertID), false, alert.AcknowledgeComment,
                        ((HomeActivity)this.Activity).loginId, DateTime.Now);
                }

                // The alerts widget is reloaded whenever an alert was pending. The Renneren summary
                // is reloaded only when the alert was acknowledged.
                var fragment = FragmentManager.FindFragmentByTag("ECOALERTS");

                if (fragment != null)
                {
                    ((EcoAlertsFragment)fragment).LoadEcoALerts();
                }
                if (alert.IsAcknowledged == true)
                {
                    var fragmentRennerenSummary = FragmentManager.FindFragmentByTag("HELIOSSUMMARY");

                    if (fragmentRennerenSummary != null)
                    {
                        ((RennerenSummaryFragment)fragmentRennerenSummary).LoadEcoALerts();
                    }
                }


                (this.Activity.Application as MyApplication).Alert = null;
            }
        }

        /// <summary>
        /// Converts setup rows into Widget entries, mapping order numbers 1 to 8 onto frameWidget1
        /// to frameWidget8. Any other order number leaves the container id at 0, for example 9
        /// gives 0. Input order is kept. A null list throws when the foreach starts.
        /// </summary>
        private List<Widget> GetListOfWidgets(IList<usp_EDGE4_GetWidgetSetupListForSiteOrPortfolioForDisplay_Result> newObjWidgets)
        {
            List<Widget> widgets = new List<Widget>();

            foreach (var item in newObjWidgets)
            {
                var ContainerID = 0;

                switch (item.orderID)
                {
                    case 1:
                        ContainerID = Resource.Id.frameWidget1;
                        break;
                    case 2:
                        ContainerID = Resource.Id.frameWidget2;
                        break;
                    case 3:
                        ContainerID = Resource.Id.frameWidget3;
                        break;
                    case 4:
                        ContainerID = Resource.Id.frameWidget4;
                        break;
                    case 5:
                        ContainerID = Resource.Id.frameWidget5;
                        break;
                    case 6:
                        ContainerID = Resource.Id.frameWidget6;
                        break;
                    case 7:
                        ContainerID = Resource.Id.frameWidget7;
                        break;
                    case 8:
                        ContainerID = Resource.Id.frameWidget8;
                        break;

                }

                // Argument order is name, position, container id and widget id. The position is
                // the raw order number that feeds maxPosition.
                widgets.Add(new Widget(item.widgetName, item.orderID, ContainerID, item.widgetID));
            }

            return widgets;
        }

        /// <summary>
        /// A setup row reduced to what placement needs: the name and id used to choose the
        /// fragment, the frame, and the order number.
        /// </summary>
        private class Widget
        {
            public string WidgetName { get; set; }
            public int Position { get; set; }
            public int ContainerId { get; set; }
            public int WidgetId { get; set; }
            public Widget(string widget, int position, int containerId, int widgetId)
            {
                this.WidgetName = widget;
                this.Position = position;
                this.ContainerId = containerId;
                this.WidgetId = widgetId;
            }
        }

        /// <summary>
        /// State of one frame during a build. IsOccupied turns true once a fragment has been placed
        /// in that frame.
        /// </summary>
        public class WidgetTrack
        {
            public int ContainerId { get; set; }
            public bool IsOccupied { get; set; }
        }

        /// <summary>
        /// Sends the new comma-separated order of widget ids for the user, portfolio and site to
        /// the server. The caller does not wait for it, and the response is not read.
        /// </summary>
        private async void UpdateUserGridPosition(int loginId, int portfolioId, string siteRefNo, string widgetIdList)
        {
            WebApiCall objWebApiCall = new WebApiCall();
            var response = await objWebApiCall.RearrangeAndInsertUpdateWidgetOrderForPortfolioAndSiteForUser(portfolioId, widgetIdList, siteRefNo, loginId);
        }

        /// <summary>
        /// Dashboard scroll view. It is set in OnCreateView and used by GenerateWidgets and Run.
        /// </summary>
        public ObservableScrollView mainScrollView;
        private int mScrollDistance;

        /// <summary>
        /// Runs on every scroll change, but only once the application reports a portfolio or site
        /// as loaded. It closes any open tooltip on the pie, eco track, electricity, water and gas,
        /// and MARS charts, finding each chart by the tag GenerateWidgets gave it. Every exception
        /// is swallowed, including one raised when Activity is already null.
        /// </summary>
        public void OnScrollChanged(ObservableScrollView scrollView)
        {
            try
            {

                if ((this.Activity.Application as MyApplication).IsPortfolioLoad == true ||
                    (this.Activity.Application as MyApplication).IsSiteLoaded == true)
                {
                    //PieChartFragment
                    var pieChartFragment = this.FragmentManager.FindFragmentByTag("PIE");
                    if (pieChartFragment != null)
                    {
                        var fragPieChart = (PieChartFragment)pieChartFragment;
                        if (fragPieChart != null && fragPieChart.tooltipBehavior != null)
                        {
                            fragPieChart.tooltipBehavior.Close();
                        }
                    }
                    // Rebuilds the sorted instance list only to know how many indexed ECOTRACK
                    // tags to try. With three instances it checks ECOTRACK0, ECOTRACK1 and
                    // ECOTRACK2.
                    var ecoTrackInstanceList = widgetSetupList.Where(p => p.widgetName.ToUpper().Trim() == "ECOTRACK").ToList().OrderBy(p => p.WidgetSetupID).ToList();

                    for (int i = 0; i < ecoTrackInstanceList.Count; i++)
                    {
                        var ecoTrackFragment = this.FragmentManager.FindFragmentByTag("ECOTRACK" + i);
                        if (ecoTrackFragment != null)
                        {
                            var fragEcoTrackChart = (EcoTrackFragment)ecoTrackFragment;
                            if (fragEcoTrackChart != null && fragEcoTrackChart.tooltipBehaviorLineEcoTrack != null)
                            {
                                fragEcoTrackChart.tooltipBehaviorLineEcoTrack.Close();
                            }
                        }
                    }
                    //ElectricityConsumptionFragment
                    var electricityConsumptionFragment = this.FragmentManager.FindFragmentByTag("ELECTRICITY");
                    if (electricityConsumptionFragment != null)
                    {
                        var fragElectricity = (ElectricityConsumptionFragment)electricityConsumptionFragment;
                        if (fragElectricity != null && fragElectricity.tooltipBehaviorElectricity != null)
                        {
                            fragElectricity.tooltipBehaviorElectricity.Close();
                        }
                    }
                    var gasFragment = this.FragmentManager.FindFragmentByTag("GAS");
                    if (gasFragment != null)
                    {
                        var fragGasWaterConsumtion = (GasWaterConsumtionFragment)gasFragment;
                        if (fragGasWaterConsumtion != null && fragGasWaterConsumtion.tooltipBehaviorGas != null)
                        {
                            fragGasWaterConsumtion.tooltipBehaviorGas.Close();
                        }
                        if (fragGasWaterConsumtion != null && fragGasWaterConsumtion.tooltipBehaviorWater != null)
                        {
                            fragGasWaterConsumtion.tooltipBehaviorWater.Close();
                        }
                    }
                    var marsFragment = this.FragmentManager.FindFragmentByTag("MARS");
                    if (marsFragment != null)
                    {
                        var fragMarsChart = (MarsSummaryFragment)marsFragment;
                        if (fragMarsChart != null && fragMarsChart.tooltipBehaviorMars != null)
                        {
                            fragMarsChart.tooltipBehaviorMars.Close();
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Starts a drag from a widget frame with an empty plain-text clip. The frame itself is
        /// passed as local state so that OnDrag can tell which frame was lifted. The non-null clip
        /// is what the drop handler checks for.
        /// </summary>
        public bool OnLongClick(View v)
        {
            ClipData data = ClipData.NewPlainText("", "");
            View.DragShadowBuilder shadowBuilder = new View.DragShadowBuilder(v);
            v.StartDrag(data, shadowBuilder, v, 0);
            return true;
        }

        /// <summary>
        /// Returning true for every action, and in particular for Started, keeps each frame
        /// receiving the drag's later events, including Drop. On a drop onto a different frame, the
        /// two frames trade places in their parent layouts. The order is then read back from
        /// containers 1 to 8 and sent to the server.
        /// </summary>
        public bool OnDrag(View v, DragEvent e)
        {
            switch (e.Action)
            {
                case DragAction.Drop:
                    if (e.ClipData != null)
                    {
                        // Ids are compared as strings, and dropping a frame back onto itself
                        // changes nothing.
                        if (((View)e.LocalState).Id.ToString() != v.Id.ToString())
                        {
                            var targetView = (FrameLayout)v;
                            var sourceView = (View)e.LocalState;

                            // A target whose tag reads "0", meaning a frame holding widget id 0,
                            // refuses the drop. The drop is still reported as handled.
                            if (targetView != null && targetView.Tag != null && targetView.Tag.ToString().Split('-')[0] == "0")
                            {
                                return true;
                            }

                            // Each frame sits inside its own container layout. Removing both
                            // frames and adding each to the other's container swaps their
                            // positions, while every frame keeps its id, tag, listeners and child
                            // fragment.
                            var sourceGridLayout = (ViewGroup)sourceView.Parent;
                            var targetGridLayout = (ViewGroup)targetView.Parent;

                            // The ancestor two levels above the target's container. The lookups
                            // below search it for containerWidget1 to containerWidget8.
                            var targetParent = (RelativeLayout)targetGridLayout.Parent.Parent;
                            var parent = (LinearLayout)targetGridLayout.Parent;

                            sourceGridLayout.RemoveView(sourceView);
                            targetGridLayout.RemoveView(targetView);

                            targetGridLayout.AddView(sourceView);
                            sourceGridLayout.AddView(targetView);

                            // Gets one entry per container, in container order. The entry is the
                            // widget id from the tag of the container's first child, or 0 when
                            // that child is missing, untagged or tagged "0". For example, after
                            // swapping widgets 3 and 9 in containers 1 and 2, with widget 5 in
                            // container 3 and blanks elsewhere, the text is ",9,3,5,0,0,0,0,0".
                            string widgetList = "";

                            // Containers 1 to 8 are handled by the same block repeated eight
                            // times. Each block appends exactly one entry, so the result always
                            // has eight ids.
                            var containerLayout1 = (LinearLayout)targetParent.FindViewById(Resource.Id.containerWidget1);
                            if (containerLayout1 != null)
                            {
                                var frameItem1 = (FrameLayout)containerLayout1.GetChildAt(0);

                                if (frameItem1 != null)
                                {
                                    if (frameItem1.Tag != null && frameItem1.Tag.ToString().Split('-')[0] != "0")
                                        widgetList = widgetList + "," + frameItem1.Tag.ToString().Split('-')[0];
                                    else
                                        widgetList = widgetList + "," + 0;
                                }
                                else
                                {
                                    widgetList = widgetList + "," + 0;
                                }
                            }
                            else
                            {
                                widgetList = widgetList + "," + 0;
                            }

                            var containerLayout2 = (LinearLayout)targetParent.FindViewById(Resource.Id.containerWidget2);
                            if (containerLayout2 != null)
                            {
                                var frameItem2 = (FrameLayout)containerLayout2.GetChildAt(0);

                                if (frameItem2 != null)
                                {
                                    if (frameItem2.Tag != null && frameItem2.Tag.ToString().Split('-')[0] != "0")
                                        widgetList = widgetList + "," + frameItem2.Tag.ToString().Split('-')[0];
                                    else
                                        widgetList = widgetList + "," + 0;
                                }
                                else
                                {
                                    widgetList = widgetList + "," + 0;

                                }
                            }
                            else
                            {
                                widgetList = widgetList + "," + 0;
                            }

                            var containerLayout3 = (LinearLayout)targetParent.FindViewById(Resource.Id.containerWidget3);
                            if (containerLayout3 != null)
                            {
                                var frameItem3 = (FrameLayout)containerLayout3.GetChildAt(0);

                                if (frameItem3 != null)
                                {
                                    if (frameItem3.Tag != null && frameItem3.Tag.ToString().Split('-')[0] != "0")
                                        widgetList = widgetList + "," + frameItem3.Tag.ToString().Split('-')[0];
                                    else
                                        widgetList = widgetList + "," + 0;
                                }
                                else
                                {
                                    widgetList = widgetList + "," + 0;
                                }
                            }
                            else
                            {
                                widgetList = widgetList + "," + 0;
                            }

                            var containerLayout4 = (LinearLayout)targetParent.FindViewById(Resource.Id.containerWidget4);
                            if (containerLayout4 != null)
                            {
                                var frameItem4 = (FrameLayout)containerLayout4.GetChildAt(0);

                                if (frameItem4 != null)
                                {
                                    if (frameItem4.Tag != null && frameItem4.Tag.ToString().Split('-')[0] != "0")
                                        widgetList = widgetList + "," + frameItem4.Tag.ToString().Split('-')[0];
                                    else
                                        widgetList = widgetList + "," + 0;
                                }
                                else
                                {
                                    widgetList = widgetList + "," + 0;
                                }
                            }
                            else
                            {
                                widgetList = widgetList + "," + 0;
                            }

                            var containerLayout5 = (LinearLayout)targetParent.FindViewById(Resource.Id.containerWidget5);
                            if (containerLayout5 != null)
                            {
                                var frameItem5 = (FrameLayout)containerLayout5.GetChildAt(0);

                                if (frameItem5 != null)
                                {
                                    if (frameItem5.Tag != null && frameItem5.Tag.ToString().Split('-')[0] != "0")
                                        widgetList = widgetList + "," + frameItem5.Tag.ToString().Split('-')[0];
                                    else
                                        widgetList = widgetList + "," + 0;
                                }
                                else
                                {
                                    widgetList = widgetList + "," + 0;
                                }
                            }
                            else
                            {
                                widgetList = widgetList + "," + 0;
                            }

                            var containerLayout6 = (LinearLayout)targetParent.FindViewById(Resource.Id.containerWidget6);
                            if (containerLayout6 != null)
                            {
                                var frameItem6 = (FrameLayout)containerLayout6.GetChildAt(0);

                                if (frameItem6 != null)
                                {
                                    if (frameItem6.Tag != null && frameItem6.Tag.ToString().Split('-')[0] != "0")
                                        widgetList = widgetList + "," + frameItem6.Tag.ToString().Split('-')[0];
                                    else
                                        widgetList = widgetList + "," + 0;
                                }
                                else
                                {
                                    widgetList = widgetList + "," + 0;
                                }
                            }
                            else
                            {
                                widgetList = widgetList + "," + 0;
                            }

                            var containerLayout7 = (LinearLayout)targetParent.FindViewById(Resource.Id.containerWidget7);
                            if (containerLayout7 != null)
                            {
                                var frameItem7 = (FrameLayout)containerLayout7.GetChildAt(0);

                                if (frameItem7 != null)
                                {
                                    if (frameItem7.Tag != null && frameItem7.Tag.ToString().Split('-')[0] != "0")
                                        widgetList = widgetList + "," + frameItem7.Tag.ToString().Split('-')[0];
                                    else
                                        widgetList = widgetList + "," + 0;
                                }
                                else
                                {
                                    widgetList = widgetList + "," + 0;
                                }
                            }
                            else
                            {
                                widgetList = widgetList + "," + 0;
                            }

                            var containerLayout8 = (LinearLayout)targetParent.FindViewById(Resource.Id.containerWidget8);
                            if (containerLayout8 != null)
                            {
                                var frameItem8 = (FrameLayout)containerLayout8.GetChildAt(0);

                                if (frameItem8 != null)
                                {
                                    if (frameItem8.Tag != null && frameItem8.Tag.ToString().Split('-')[0] != "0")
                                        widgetList = widgetList + "," + frameItem8.Tag.ToString().Split('-')[0];
                                    else
                                        widgetList = widgetList + "," + 0;
                                }
                                else
                                {
                                    widgetList = widgetList + "," + 0;
                                }
                            }
                            else
                            {
                                widgetList = widgetList + "," + 0;
                            }
                            // Always true here, because eight entries were appended. Substring
                            // from index 1 drops the leading comma, turning ",9,3,5,0,0,0,0,0"
                            // into "9,3,5,0,0,0,0,0".
                            if (widgetList.Length > 0)
                            {
                                widgetList = widgetList.Substring(1, widgetList.Length - 1);
                            }

                            // The portfolio id comes from the host HomeActivity rather than from
                            // this fragment, and Int32.Parse throws if it is not numeric. The site
                            // reference comes from this fragment.
                            UpdateUserGridPosition(((HomeActivity)this.Activity).loginId, Int32.Parse(((HomeActivity)this.Activity).portfolioId), siteRefNo, widgetList);
                        }
                        // A completed swap, a self-drop and a refused drop all report the drop as
                        // handled.
                        return true;
                    }
                    // A drop without clip data is also reported as handled, without moving
                    // anything.
                    return true;

                // Accepting Started is what registers this frame as a target for the rest of the
                // drag.
                case DragAction.Started:
                    return true;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Scrolls the dashboard to its top. It runs once, 20 ms after OnCreateView posts this
        /// fragment to the scroll view.
        /// </summary>
        public void Run()
        {
            mainScrollView.FullScroll(FocusSearchDirection.Up);
        }
    }
}
