/*
 * Hosts the portfolio performance screen. OnCreate places the semi-circle main fragment first,
 * then picks the background image from IsRenneren. It then fills two containers,
 * graphPortfolioContainer and widgetPortfolioContainer. An empty siteRefNo loads the portfolio
 * graph and a portfolio-level widget fragment and hides the site menu. Any other value loads the
 * site graph and a site-level widget fragment and shows the site menu. All four properties must be
 * set before the fragment is created, and the host must be a HomeActivity.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace EDGE4App.Droid
{
  /// <summary>
  /// Chooses the portfolio or the site layout from siteRefNo, and sets the background from
  /// IsRenneren.
  /// </summary>
  public class PortfolioPerformanceMainFragment : Android.Support.V4.App.Fragment
  {
    public string portfolioId { get; set; }
    public string dateOfInterest { get; set; }
    public string siteRefNo { get; set; }
    public bool IsRenneren { get; set; }

    public override void OnCreate(Bundle savedInstanceState)
    {

      base.OnCreate(savedInstanceState);
      // The same identifiers are copied into every child fragment, so all of them show the same
      // portfolio, date and site.
      PortfolioPerformanceSemiCircleMainFragment fragment = new PortfolioPerformanceSemiCircleMainFragment();
      fragment.portfolioId = portfolioId;
      fragment.dateOfInterest = dateOfInterest;
      fragment.siteRefno = siteRefNo;
      fragment.IsRenneren = IsRenneren;
      var transaction = this.FragmentManager.BeginTransaction();
      // Each child is detached, put in place with Replace and attached again inside one
      // transaction, so any fragment already in that container is swapped out.
      transaction.Detach(fragment);
      transaction.Replace(Resource.Id.semiCircleGraphAndWidgetMainContainer, fragment);
      transaction.Attach(fragment);
      transaction.Commit();

      // This cast throws if the fragment is hosted by any activity other than HomeActivity.
      var activity = (HomeActivity)Activity;

      if (IsRenneren) {
        activity.FindViewById<FrameLayout>(Resource.Id.flBackground).SetBackgroundResource(Resource.Drawable.RennerenBackgroundImage);
        }
      else {
        activity.FindViewById<FrameLayout>(Resource.Id.flBackground).SetBackgroundResource(Resource.Drawable.backgroundImage);
        }
      if (string.IsNullOrEmpty(siteRefNo))
      {
        //if there is no siteRef number then load Portfolio data
        if (activity.siteMenu != null)
          activity.siteMenu.Visibility = Android.Views.ViewStates.Gone;
        // The portfolio graph receives IsRenneren; the site graph below does not.
        PortfolioGraphFragment portfolioFragment = new PortfolioGraphFragment();
        portfolioFragment.portfolioId = portfolioId;
        portfolioFragment.dateOfInterest = dateOfInterest;
        portfolioFragment.IsRenneren = IsRenneren;
        var portfolioTransaction = this.FragmentManager.BeginTransaction();
        portfolioTransaction.Detach(portfolioFragment);
        // The "Portfolio" tag lets this graph be found later by tag through the fragment manager.
        portfolioTransaction.Replace(Resource.Id.graphPortfolioContainer, portfolioFragment, "Portfolio");
        portfolioTransaction.Attach(portfolioFragment);
        portfolioTransaction.Commit();

        WidgetLayoutFragment widgetLayoutFragment = new WidgetLayoutFragment();
        widgetLayoutFragment.portfolioId = portfolioId;
        widgetLayoutFragment.dateOfInterest = dateOfInterest;
        widgetLayoutFragment.siteRefNo = siteRefNo;
        // IsPortfolioLevel is the only setting that differs between the two widget fragments;
        // siteRefNo is passed even though it is empty here.
        widgetLayoutFragment.IsPortfolioLevel = true;
        var portfolioWidgetTransaction = this.FragmentManager.BeginTransaction();
        portfolioWidgetTransaction.Detach(widgetLayoutFragment);
        portfolioWidgetTransaction.Replace(Resource.Id.widgetPortfolioContainer, widgetLayoutFragment);
        portfolioWidgetTransaction.Attach(widgetLayoutFragment);
        portfolioWidgetTransaction.Commit();
      }
      else
      {
        // The button label changes only when the site menu exists. Without it, the site graph and
        // widgets still load.
        if (activity.siteMenu != null)
        {
          activity.siteMenu.Visibility = Android.Views.ViewStates.Visible;
          if (IsRenneren) {
            activity.FindViewById<Button>(Resource.Id.btnMARSReviewAnResolve).Text = "Consumption Graph";
            }
          else {
            activity.FindViewById<Button>(Resource.Id.btnMARSReviewAnResolve).Text = "Review MARS Report";
            }
        }
        SiteGraphFragment siteFragment = new SiteGraphFragment();
        siteFragment.portfolioId = portfolioId;
        siteFragment.dateOfInterest = dateOfInterest;
        siteFragment.siteRefNo = siteRefNo;

        var siteTransaction = this.FragmentManager.BeginTransaction();
        siteTransaction.Detach(siteFragment);
        siteTransaction.Replace(Resource.Id.graphPortfolioContainer, siteFragment);
        siteTransaction.Attach(siteFragment);
        siteTransaction.Commit();

        WidgetLayoutFragment widgetLayoutFragment = new WidgetLayoutFragment();
        widgetLayoutFragment.portfolioId = portfolioId;
        widgetLayoutFragment.dateOfInterest = dateOfInterest;
        widgetLayoutFragment.siteRefNo = siteRefNo;
        widgetLayoutFragment.IsPortfolioLevel = false;
        var siteWidgetTransaction = this.FragmentManager.BeginTransaction();
        siteWidgetTransaction.Detach(widgetLayoutFragment);
        siteWidgetTransaction.Replace(Resource.Id.widgetPortfolioContainer, widgetLayoutFragment);
        siteWidgetTransaction.Attach(widgetLayoutFragment);
        siteWidgetTransaction.Commit();
      }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      View v = inflater.Inflate
          (Resource.Layout.PortfolioPerformanceScreen, container, false);
      return v;
    }

  }
}
