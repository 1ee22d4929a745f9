/*
 * Shows one action alert in a landscape screen with two tabbed pages and lets the user share a
 * snapshot of the alert content as an image. OnCreate reads the login id, portfolio id and an
 * optional JSON alert from the launching Intent, stores the parsed alert on the application object
 * and wires a ViewPager to a tab indicator. The options menu is captured when prepared, so the
 * page-change handler can show the share item on the first page and hide it on the second. Picking
 * that item builds a send Intent around a bitmap of the content layout.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Newtonsoft.Json;
using Android.Webkit;
using EDGE4App.Droid.Helpers;
using Android.OS;
using Android.Support.V4.View;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Android.Graphics;
using Android.Widget;
using Java.IO;
using TorreRa.Models;
using TorreRa.ViewModels;

namespace EDGE4App.Droid
{
    [Activity(Label = "Action Alerts", Theme = "@style/StyledIndicators", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden, ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorLandscape)]
    public class EcoAlertsPopupActivity : BaseActivity
    {
        private WidgetViewModel widgetViewModel;
        public EcoAlertsDataModel alert;
        public int loginId;
        public string portfolioId;
        /// <summary>
        /// Set only by OnPrepareOptionsMenu, so it stays null until the menu has been prepared
        /// once; the page handler checks for that.
        /// </summary>
        IMenu menu;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            ActionBar.SetHomeButtonEnabled(true);
            ActionBar.SetDisplayShowHomeEnabled(false);
            SetContentView(Resource.Layout.EcoAlerts);
            // Any exception from here on is caught and dropped, so the steps after the failing one
            // are skipped and the activity stays open with partial setup.
            try
            {
                loginId = Intent.GetIntExtra("loginId", 0);
                portfolioId = Intent.GetStringExtra("portfolioId");
                // The alert extra is optional; without it, alert stays null and the title keeps
                // the manifest label.
                string json = (Intent.HasExtra("alert")) ? Intent.GetStringExtra("alert") : null;
                if (json != null)
                {
                    ((MyApplication)Application).Alert = alert = JsonConvert.DeserializeObject<EcoAlertsDataModel>(Intent.GetStringExtra("alert"));
                    Title = string.Format("{0} - {1}", alert.SiteName, alert.SetupName);
                }
                widgetViewModel = ((MyApplication)Application).WidgetViewModel;
                EcoAlertsPopupAdapter adapter = new EcoAlertsPopupAdapter(SupportFragmentManager);
                ViewPager pager = FindViewById<ViewPager>(Resource.Id.pager);
                pager.Adapter = adapter;
                TabPageIndicator MIndicator = FindViewById<TabPageIndicator>(Resource.Id.indicator);
                MIndicator.SetViewPager(pager);
                MIndicator.PageSelected += MIndicator_PageSelected;
                // The indicator's first child is taken as the row holding the tab views; each
                // TextView tab in it gets the default typeface in normal style.
                ViewGroup vg = (ViewGroup)MIndicator.GetChildAt(0);
                {
                    int tabsCount = vg.ChildCount;
                    for (int j = 0; j < tabsCount; j++)
                    {
                        View tabViewItem = vg.GetChildAt(j);
                        if (tabViewItem is TextView)
                        {
                            ((TextView)tabViewItem).SetTypeface(Typeface.Default, TypefaceStyle.Normal);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds an ACTION_SEND Intent for an image whose stream is a file Uri from
        /// Utils.CreateBitmapAsync, given this activity, the layoutAlterContent layout and a name.
        /// If that fails, the Intent is still returned, typed but with no stream.
        /// </summary>
        private Intent CreateIntent()
        {
            Intent shareIntent = new Intent(Intent.ActionSend);
            try
            {
                shareIntent.SetType("image/*");
                var uri = Android.Net.Uri.FromFile(new File(Utils.CreateBitmapAsync(this, FindViewById<LinearLayout>(Resource.Id.layoutAlterContent), "EcoAlerts")));
                shareIntent.PutExtra(Intent.ExtraStream, uri);
            }
            catch { }
            return shareIntent;
        }

        private void MIndicator_PageSelected(object sender, PageSelectedEventArgs args)
        {
            // Page 0 shows the share item and page 1 hides it; any other position leaves it as it
            // is.
            if (args.Position == 0)
            {
                if (menu != null)
                    menu.FindItem(Resource.Id.action_edit).SetVisible(true);
            }
            else
            if (args.Position == 1)
            {
                if (menu != null)
                    menu.FindItem(Resource.Id.action_edit).SetVisible(false);
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);
            MenuInflater.Inflate(Resource.Menu.home_widgetpopup_items, menu);
            return true;
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            this.menu = menu;
            return base.OnPrepareOptionsMenu(menu);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    break;
                // The action_edit item shares the snapshot rather than opening an editor.
                case Resource.Id.action_edit:
                    Intent intent = CreateIntent();
                    StartActivity(intent);
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }
            return true;
        }


        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Raised on start and lowered on stop, so the shared counter stays balanced for each
            // start and stop pair.
            s_activitycounter++;
        }
        protected override void OnStop()
        {
            base.OnStop();
            s_activitycounter--;
        }

        private class HyperLinkWebViewClient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {

                view.LoadUrl(url);
                return false;
            }
        }
    }
}
