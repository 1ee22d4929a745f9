/*
 * Android fragment that, on creation, puts a PortfolioPerformanceWithSemiGraphFragment into the
 * semiGraph container with this fragment's portfolio id, date and site reference. It then inflates
 * its own layout and shows or hides the graph icon from IsRenneren.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
namespace EDGE4App.Droid
{
	/// <summary>
	/// Hosts the semicircle gauge fragment in Resource.Id.semiGraph and shows the graph icon only
	/// when IsRenneren is true.
	/// </summary>
	public class PortfolioPerformanceSemiCircleMainFragment:Fragment
	{
		public string portfolioId { get; set; }
		public string dateOfInterest { get; set; }
		public string siteRefno = string.Empty;
		public bool IsRenneren { get; set; }
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			PortfolioPerformanceWithSemiGraphFragment fragment = new PortfolioPerformanceWithSemiGraphFragment ();
			// The values are copied when OnCreate runs, so they must be set beforehand; later
			// reassignments on this fragment don't reach the child.
			fragment.portfolioId = portfolioId;
			fragment.dateOfInterest = dateOfInterest;
			fragment.siteRefno = siteRefno;
			FragmentTransaction ft = FragmentManager.BeginTransaction ();
			ft.Replace (Resource.Id.semiGraph, fragment);
			ft.Detach (this).Attach(this).Commit ();
		
			
		}
		public override View OnCreateView (LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate (Resource.Layout.PortfolioWithSemiCircleLayout, container, false);
			if (IsRenneren) {
				view.FindViewById<ImageView>(Resource.Id.graphIcon).Visibility = Android.Views.ViewStates.Visible;
			} else {
				// Invisible still reserves the icon's layout space, unlike Gone.
				view.FindViewById<ImageView>(Resource.Id.graphIcon).Visibility = Android.Views.ViewStates.Invisible;
			}
			return view;
		}
	}
}
