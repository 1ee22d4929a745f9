/*
 * Builds the settings dialog. It sizes the inflated layout to most of the visible window, sets the
 * title and starts LoadSettingsData, which fetches SettingsModel groups through the app's
 * WidgetViewModel and fills the ExpandableListView with a SettingsAdapter. Because the load is
 * async void, SettingsDialog returns before the data arrives. LoadSettingsData reads the static
 * fields set here, so SettingsDialog must run first.
 */
using System;
using System.Collections.Generic;
using TorreRa.ViewModels;
using TorreRa.Models;
using Android.App;
using Android.Support.V4.App;
using Android.Widget;
using System.Linq;
using Android.Views;
using Android.Graphics;

namespace EDGE4App.Droid.Helpers
{
    public class SettingsDialogControl
    {
        static AlertDialog SimpleFieldEdit;
        static WidgetViewModel widgetViewModel;
        static List<SettingsModel> data;
        static FragmentActivity Context;
        static ExpandableListView listView;

        public static AlertDialog SettingsDialog(FragmentActivity context, string Title, string portfolioId, string siteId, int loginId)
        {
            Rect displayFrame = new Rect();

            var window = context.Window;
            Context = context;
            window.DecorView.GetWindowVisibleDisplayFrame(displayFrame);


            // Assumes the Application object is a MyApplication; otherwise the as-cast gives null
            // and this line throws.
            widgetViewModel = (Context.Application as MyApplication).WidgetViewModel;
            AlertDialog.Builder builder = new AlertDialog.Builder(context, AlertDialog.ThemeHoloLight);
            View view = context.LayoutInflater.Inflate(Resource.Layout.SettingsFragmentLayout, null);
            // The minimum height is 90% of the visible frame; e.g. a 1000 px tall frame gives 900
            // px.
            view.SetMinimumHeight((int)( displayFrame.Height()*0.9f));
            view.FindViewById<TextView>(Resource.Id.txtInformationMsg).Text = Title;
            listView = view.FindViewById<ExpandableListView>(Resource.Id.expandableListView);
            // An empty or null portfolioId becomes 0. Any other text goes through int.Parse, which
            // throws FormatException on non-numeric text before the load starts.
            LoadSettingsData(string.IsNullOrEmpty(portfolioId) ? 0 : int.Parse(portfolioId), siteId, loginId);
            builder.SetView(view);
            SimpleFieldEdit = builder.Create();

            return SimpleFieldEdit;
        }

        public async static void LoadSettingsData(int portfolioId, string siteId, int loginId)
        {
            try
            {
                List<SettingsModel> settingList = await widgetViewModel.GetSettings(portfolioId, siteId, loginId);
                data = settingList.ToList<SettingsModel>();
                if (data != null)
                {
                    listView.SetAdapter(new SettingsAdapter(Context, data));
                    // Opens the first group; an empty list makes ExpandGroup(0) throw, and the
                    // catch below shows the error message.
                    listView.ExpandGroup(0);
                }
            }
            catch(Exception)
            {
                // Any failure during loading, including one from GetSettings, is reported only as
                // a long toast; the dialog is not closed.
                Toast.MakeText(Context, Context.GetText(Resource.String.ErrorMessage), ToastLength.Long).Show();
            }

        }
    }
}
