/*
 * Lets the user pick a month and year, starting from the month in `dateOfInterest`. The year
 * spinner offers the current year and the five years before it. The month spinner uses the
 * months_array resource and is matched by month name. Save converts the chosen name to a two-digit
 * month and builds a "yyyy-MM-01" date. It rejects dates after today and otherwise passes the date
 * on to the host and a new fragment. Cancel only dismisses the dialog.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;

using System.Collections.Generic;
using Android.Support.V4.App;
using TorreRa.Helpers;


namespace EDGE4App.Droid
{
    /// <summary>
    /// Dialog for choosing a month and year. On save it replaces the Home page with a
    /// performance fragment for the first day of that month.
    /// </summary>
    public class MonthPickerFragment : Android.Support.V4.App.DialogFragment
    {

        /// <summary>
        /// Expected as "year-month-..." with a two-digit month. For example, "2023-04-15"
        /// preselects 2023 and April.
        /// </summary>
        public string dateOfInterest { get; set; }
        /// <summary>
        /// Together with `siteRefNo` and `IsRenneren`, this is handed unchanged to the new
        /// performance fragment on save.
        /// </summary>
        public string portfolioId = string.Empty;
        public string siteRefNo = string.Empty;

        /// <summary>
        /// Backs the year adapter. GetYearList appends to this field and returns it.
        /// </summary>
        List<string> yearList = new List<string>();
        public bool IsRenneren;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            DateTime currentDate = DateTime.Now.Date;
            var context = Android.App.Application.Context;
            // The dialog's title is set before the content view is inflated.
            Dialog.SetTitle("Select Period");
            
            AppPreferences AppPrefs = new AppPreferences(context);

            var view = inflater.Inflate(Resource.Layout.monthandyear, container, false);
            TextView txtErrMsg = (TextView)view.FindViewById(Resource.Id.txtErrorMessage);
            Spinner monthSpinner = view.FindViewById<Spinner>(Resource.Id.monthSpinner);
            monthSpinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(monthSpinner_ItemSelected);
            var monthAdapter = ArrayAdapter.CreateFromResource(Activity, Resource.Array.months_array, Android.Resource.Layout.SimpleSpinnerItem);
            monthAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            monthSpinner.Adapter = monthAdapter;

            Spinner yearSpinner = view.FindViewById<Spinner>(Resource.Id.yearSpinner);
            yearSpinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(yearSpinner_ItemSelected);
            var yearAdapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleSpinnerItem, GetYearList());
            yearSpinner.Adapter = yearAdapter;
            
            // Throws if the date contains no '-' at all.
            string[] listDate = dateOfInterest.Split('-');
            string year = listDate[0].ToString();
            string month = listDate[1].ToString();

                      
            // A year outside the six-year window gives position -1.
            int yearPosition = yearAdapter.GetPosition(year);
            yearSpinner.SetSelection(yearPosition);

            // The month part must be two digits for GetMonthName to match it. Anything else falls
            // back to January.
            int monthPosition = monthAdapter.GetPosition(GetMonthName(month.ToString()));
            monthSpinner.SetSelection(monthPosition);

            view.FindViewById<Button>(Resource.Id.btnSave).Click += (object sender, EventArgs args) =>
            {
                // The spinners are read only here. Their ItemSelected handlers do nothing with the
                // selection.
                var selectedMonth = monthSpinner.SelectedItem.ToString();
                var selectedYear = yearSpinner.SelectedItem.ToString();
                var newSelectedMonth = "";
                // The names must match the months_array entries exactly. "March" becomes "03".
                switch (selectedMonth)
                {
                    case "January":
                        newSelectedMonth = "01";
                        break;
                    case "February":
                        newSelectedMonth = "02";
                        break;
                    case "March":
                        newSelectedMonth = "03";
                        break;
                    case "April":
                        newSelectedMonth = "04";
                        break;
                    case "May":
                        newSelectedMonth = "05";
                        break;
                    case "June":
                        newSelectedMonth = "06";
                        break;
                    case "July":
                        newSelectedMonth = "07";
                        break;
                    case "August":
                        newSelectedMonth = "08";
                        break;
                    case "September":
                        newSelectedMonth = "09";
                        break;
                    case "October":
                        newSelectedMonth = "10";
                        break;
                    case "November":
                        newSelectedMonth = "11";
                        break;
                    case "December":
                        newSelectedMonth = "12";
                        break;
                    default:
                        var date = DateTime.Now;
                        newSelectedMonth = Convert.ToString(date.Month - 1);
                        break;

                }

                // Builds the first day of the chosen month. For example, April 2023 becomes
                // "2023-04-01".
                dateOfInterest = selectedYear.ToString() + "-" + newSelectedMonth + "-01";
                // The comparison is with today's date, so the current month is accepted, because
                // its first day is not after today. Any later month is rejected and the dialog
                // stays open with a red message.
                if (Convert.ToDateTime(dateOfInterest) > currentDate)
                {
                    txtErrMsg.Text = "Future month cannot be selected";
                    txtErrMsg.Visibility = ViewStates.Visible;
                    txtErrMsg.SetTextColor(Android.Graphics.Color.Red);
                }
                else
                {
                    // The host must be a HomeActivity, because its date and progress dialog are
                    // updated directly. The progress dialog is shown only if it is not already
                    // showing.
                    Dialog.Dismiss();
                    txtErrMsg.Visibility = ViewStates.Gone;
                    (Activity as HomeActivity).dateOfInterest = dateOfInterest;
                    if (!(Activity as HomeActivity).progressDialog.IsShowing)
                        (Activity as HomeActivity).progressDialog.Show();
                    // The new fragment takes over loading the page for the chosen date.
                    PortfolioPerformanceMainFragment performanceFragment = new PortfolioPerformanceMainFragment();
                    performanceFragment.portfolioId = portfolioId;
                    performanceFragment.dateOfInterest = dateOfInterest;
                    performanceFragment.siteRefNo = siteRefNo;
                    performanceFragment.IsRenneren = IsRenneren;
                    // A new fragment receives the chosen date, portfolio, site and mode, then
                    // replaces the page in frameLayoutpagesFragholder.
                    Android.Support.V4.App.FragmentTransaction trans = FragmentManager.BeginTransaction();
                    trans.Detach(performanceFragment);
                    trans.Replace(Resource.Id.frameLayoutpagesFragholder,performanceFragment);
                    trans.Attach(performanceFragment);
                    trans.Commit();

                }
            };
            view.FindViewById<Button>(Resource.Id.btnCancel).Click += (object sender, EventArgs args) =>
            {
                Dialog.Dismiss();

            };
            return view;
        }

        /// <summary>
        /// Casts the sender but does not use it. The month is read at save time instead.
        /// </summary>
        void monthSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;         

        }

        /// <summary>
        /// Casts the sender but does not use it. The year is read at save time instead.
        /// </summary>
        void yearSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;         

        }

        public List<string> GetYearList()
        {
            // Gives six years in ascending order, from five years back up to the current year. For
            // a current year Y, that is Y-5 through Y.
            var year = DateTime.Now.Year - 5;
            
            for(int i=0;i<6;i++)
            {
                yearList.Add(year.ToString());
                year++;
            }
            return yearList;
        }

        /// <summary>
        /// Only the two-digit strings "01" to "12" are recognised. Input such as "4" or "" returns
        /// "January".
        /// </summary>
        public string GetMonthName(string number)
        {
            string ReturnMonthName;
            switch (number)
            {

                case "01":
                    ReturnMonthName = "January";
                    break;
                case "02":
                    ReturnMonthName = "February";
                    break;
                case "03":
                    ReturnMonthName = "March";
                    break;
                case "04":
                    ReturnMonthName = "April";
                    break;
                case "05":
                    ReturnMonthName = "May";
                    break;
                case "06":
                    ReturnMonthName = "June";
                    break;
                case "07":
                    ReturnMonthName = "July";
                    break;
                case "08":
                    ReturnMonthName = "August";
                    break;
                case "09":
                    ReturnMonthName = "September";
                    break;
                case "10":
                    ReturnMonthName = "October";
                    break;
                case "11":
                    ReturnMonthName = "November";
                    break;
                case "12":
                    ReturnMonthName = "December";
                    break;
                default:
                    ReturnMonthName = "January";
                    break;
            }
            return ReturnMonthName;

        }

    }

}
