/*
 * Shows the portfolio performance screen as nested fragments with a Telerik doughnut chart. The
 * outer fragment inflates its layout and adds PortfolioPerformanceWithSemiGraphFragment. That
 * fragment places an inner pie-chart fragment in sPTopFragment and puts one chart view into its
 * own root view. The chart is either a placeholder of two equal slices or a site chart built from
 * category data. LoadSiteSemiCircleData (fetches data) and LoadSiteSemi (takes lists from the
 * caller) both swap the chart held in v for a new one. Both rely on rootView from OnCreateView, so
 * they must run after the view exists.
 */
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Com.Telerik.Widget.Chart.Visualization.PieChart;
using Java.Lang;
using Java.Util;
using Android.Graphics;
using Android.Graphics.Drawables;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using TorreRa.Models;
using System.Linq;
using TorreRa.SemiCircle;

namespace EDGE4App.Droid
{
  public class PortfolioPerformanceFragment : Android.Support.V4.App.Fragment
  {
    public string returnMessage = string.Empty;
    public string URL = string.Empty;

    PortfolioSemiCircleModel newObjSemiCircle;
    public override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      // The child is added into a container of this fragment's own layout, but through the
      // fragment manager rather than the child fragment manager.
      PortfolioPerformanceWithSemiGraphFragment newFragment = new PortfolioPerformanceWithSemiGraphFragment();
      var transaction = this.FragmentManager.BeginTransaction();
      transaction.Add(Resource.Id.semiCircleGraphAndWidgetMainContainer, newFragment);
      transaction.Commit();
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        View v = inflater.Inflate(Resource.Layout.PortfolioPerformanceScreen, container, false);
        return v;
    }
  }

  public class PortfolioPerformanceWithSemiGraphFragment : Android.Support.V4.App.Fragment
  {
    public string returnMessage = string.Empty;
    public string URL = string.Empty;
    View v;
    ViewGroup rootView;
    PortfolioSemiCircleModel newObjSemiCircle;
    public string portfolioId { get; set; }
    public string dateOfInterest { get; set; }
    public string siteRefno = string.Empty;

    List<SemiCircleDataModel> semiCircleDataList { get; set; }
    List<CategoryModel> semiCircleDataListForGraph { get; set; }

    public override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      // The child is created here, so portfolioId, dateOfInterest and siteRefno must be set on
      // this fragment before OnCreate runs, or the child gets nulls or empty strings.
      PortfolioSemiCircleInnerPieChartFragment newFragment = new PortfolioSemiCircleInnerPieChartFragment();
      newFragment.portfolioId = portfolioId;
      newFragment.dateOfInterest = dateOfInterest;
      newFragment.siteRefno = siteRefno;
      var transaction = this.FragmentManager.BeginTransaction();
      transaction.Detach(newFragment);
      transaction.Replace(Resource.Id.sPTopFragment, newFragment);
      transaction.Attach(newFragment);
      transaction.Commit();
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        rootView = (ViewGroup)inflater.Inflate(Resource.Layout.PortfolioPerformanceScreenWithSemiGraph, container, false);

        // On first display semiCircleDataListForGraph is still null, so CreateSiteChart also falls
        // back to the placeholder until a load method supplies data.
        if (string.IsNullOrEmpty(siteRefno))
            v = createChart(); 
        else
            v = CreateSiteChart();

      rootView.AddView(v);
      return rootView;
    }

    /// <summary>
    /// Builds the placeholder ring: two data points of 50 each, coloured in order by the two slice
    /// styles and turned 180 degrees. An inner radius factor of 0.92 leaves only a thin band.
    /// </summary>
    private RadPieChartView createChart()
    {
      var pieChartView = new RadPieChartView (Activity);

      pieChartView.DestroyDrawingCache();
      try
      {
        var series = new DoughnutSeries();
        series.ValueBinding = new ValueBinding();
        series.InnerRadiusFactor = 0.92f;
        series.Data = this.getData();

        var blueHalf = new SliceStyle();
        blueHalf.FillColor = Color.Rgb(6, 94, 168); //Blue Color


        var yellowHalf = new SliceStyle();
        yellowHalf.FillColor = Color.Rgb(249, 184, 46); //Yellow Color

        var sliceStyles = new List<SliceStyle>();

        sliceStyles.Add(blueHalf);
        sliceStyles.Add(yellowHalf);


        series.SliceStyles = sliceStyles;

        pieChartView.Series.Add(series);
        pieChartView.Animate();
        pieChartView.Rotation = 180;

        var backColor = new ColorDrawable();
        backColor.Color = Color.Transparent;

        // ( http://www.telerik.com/help/android/chart-android-pie-visualization-layout-predefineddoughnut.html ) 
      }
      catch (System.Exception ex) { }
      return pieChartView;
    }

    /// <summary>
    /// Looks up the site's display model using the login id and IsRenneren of the host, which must
    /// be a HomeActivity or the cast throws. If data is available, it rebuilds the chart.
    /// </summary>
    public async void LoadSiteSemiCircleData()
    {
      try {

      SemiCircleBL objSemiCircleBL = new SemiCircleBL();
        SemiCircleDisplayModel objSemiCircleDisplayModel = await objSemiCircleBL.ConvertIntoSemiCircleDisplayModel(siteRefno, dateOfInterest, ((HomeActivity)Activity).loginId, ((HomeActivity)Activity).IsRenneren);
      if (objSemiCircleDisplayModel != null)
      {
        if (objSemiCircleDisplayModel.isDataAvailable)
        {
          semiCircleDataList=objSemiCircleDisplayModel.semiCircleDataList.ToList();
          semiCircleDataListForGraph=objSemiCircleDisplayModel.categorySeries.ToList();
          // The old chart is removed before the new one is added, so rootView never holds two
          // charts.
          rootView.RemoveView(v);

          // A site whose values all sum to zero shows the placeholder instead of a site chart.
          if (objSemiCircleDisplayModel.semiCircleDataList.Sum(m => m.Value) == 0)
            v = createChart();
          else
            v = CreateSiteChart();

          rootView.AddView(v);
        }
      }
      }
      catch (System.Exception ex)
      {
        var msgwz = ex.Message;

      }

    }

    /// <summary>
    /// The lists are stored before the chart is rebuilt because CreateSiteChart reads
    /// semiCircleDataListForGraph. A null itemlist leaves the current chart untouched.
    /// </summary>
    public void LoadSiteSemi(List<CategoryModel> itemlist, List<SemiCircleDataModel> data)
    {
      try { 
      if (itemlist != null)
      {
        semiCircleDataListForGraph = itemlist;
        semiCircleDataList = data;
        rootView.RemoveView(v);
        // With zero or one item, the placeholder chart is built when the values sum to zero, the
        // list is empty, or the item has UtilityID 1; any other single item gets the site chart.
        if (data.Count <= 1)
        {
          if (data.Sum(m => m.Value) == 0 || data.Count == 0 || data.Any(p => p.UtilityID == 1))
            v = createChart();
          else
            v = CreateSiteChart();
        }
        else
          v = CreateSiteChart();

        rootView.AddView(v);
      }
      }
      catch (System.Exception ex)
      {
        var msgwz = ex.Message;

      }
    }

    /// <summary>
    /// Slice styles apply in data order: the grey style goes to the leading filler point from
    /// GetSiteData, and each colour from SemiCircleColorList goes to the next category. This chart
    /// is turned 90 degrees rather than 180.
    /// </summary>
    private RadPieChartView CreateSiteChart()
    {
      var pieChartView = new RadPieChartView(Activity);
      try
      {
        if (semiCircleDataListForGraph != null)
        {
          pieChartView.DestroyDrawingCache();
          var series = new DoughnutSeries();
          series.ValueBinding = new ValueBinding();
          series.InnerRadiusFactor = 0.92f;
          series.Data = this.GetSiteData(semiCircleDataListForGraph);

          //No Data
          var noDataAvailable = new SliceStyle();
          noDataAvailable.FillColor = Color.Rgb(87, 86, 91); //Grey Color

          var sliceStyles = new List<SliceStyle>();

          sliceStyles.Add(noDataAvailable);

          foreach (var key in TorreRa.CommonBL.CommonBL.SemiCircleColorList)
          {
            var color = new SliceStyle();
            color.FillColor = Color.ParseColor(key);
            sliceStyles.Add(color);
          }
          series.SliceStyles = sliceStyles;

          pieChartView.Series.Add(series);
          pieChartView.Animate();
          pieChartView.Rotation = 90; //( http://www.telerik.com/help/android/chart-android-pie-visualization-layout-predefineddoughnut.html ) 
        }
        else
        {
          // Without graph data the placeholder chart is returned in place of the new empty view.
          pieChartView = createChart();
        }

        var backColor = new ColorDrawable();
        backColor.Color = Color.Transparent;

      }
      catch (System.Exception ex) { }
      return pieChartView;

    }

    /// <summary>
    /// Returns true at the first item below zero. An empty list gives false.
    /// </summary>
    private bool HasNegativeValue(List<SemiCircleDataModel> semiCircleDataList)
    {
      foreach (var item in semiCircleDataList)
      {
        if (item.Value < 0)
          return true;
      }
      return false;
    }

    private ArrayList getData()
    {
      Java.Util.Random random = new Java.Util.Random();

      ArrayList data = new ArrayList();
      for (int i = 0; i < 2; i++)
      {
        var entity = new DataEntity();
        entity.value = 50;
        data.Add(entity);
      }
      return data;
    }

    /// <summary>
    /// Emits a fixed filler point of 50, then scales every category not named "Empty" so that
    /// together they also total 50. For example, amounts 60 and 40 give a sum of 100 and values 30
    /// and 20. Categories named "Empty" are left out of both the sum and the output.
    /// </summary>
    private ArrayList GetSiteData(IList<CategoryModel> chartSeries)
    {
      Java.Util.Random random = new Java.Util.Random();
      ArrayList data = new ArrayList();

      var entityEmptyData = new DataEntity();
      var sumValue = chartSeries.Where(m => m.Name != "Empty").Sum(m => m.Amount);
      entityEmptyData.value = 50;
      data.Add(entityEmptyData);

      for (int i = 0; i < chartSeries.Count; i++)
      {
        if (chartSeries[i].Name != "Empty")
        {
          var entity = new DataEntity();
          entity.value = (chartSeries[i].Amount * 50) / sumValue;
          data.Add(entity);

        }
      }
      return data;
    }

    public string Title()
    {
      return "Doughnut series";
    }

    public class ValueBinding : DataPointBinding
    {
      /// <summary>
      /// The chart reads each point's value through this binding, so every data item must be a
      /// DataEntity.
      /// </summary>
      public override Java.Lang.Object GetValue(Java.Lang.Object p0)
      {
        return (p0 as DataEntity).value;
      }
    }

    public class DataEntity : Java.Lang.Object
    {
      public double value;
    }
  }



}
