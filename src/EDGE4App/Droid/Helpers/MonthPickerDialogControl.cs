/*
 * Builds a month-and-year picker dialog and turns the user's choice back into a date string.
 * MonthPickerDialogFragment inflates two spinners, fills months from the months_array resource and
 * years from GetYearList, and preselects both from an incoming year-month string. It keeps the
 * spinners in static fields. GetDate later reads those static spinners and writes a Y-MM-01 string
 * into the static dateOfInterest property, so it reflects the dialog built most recently and needs
 * one to have been built first.
 */
using System;
using Android.Content;
using Android.App;
using Android.Widget;
using Android.Views;
using System.Collections.Generic;

namespace EDGE4App.Droid.Helpers
{
    public class MonthPickerDialogControl
    {
        /// <summary>
        /// Static, so only one picker is tracked at a time; each new dialog replaces these
        /// references.
        /// </summary>
        static Spinner monthSpinner;
		static Spinner yearSpinner;
		static AlertDialog SimpleFieldEdit;
		static String date;

        /// <summary>
        /// Shared list, cleared and refilled by every GetYearList call.
        /// </summary>
        static List<string> yearList = new List<string>();

        #region Public Properties
        /// <summary>
        /// Set by GetDate. The parameter of the same name in MonthPickerDialogFragment hides it and
        /// does not write it.
        /// </summary>
        public static string dateOfInterest { get; set; }
        #endregion
        #region Public Functions
        public static AlertDialog MonthPickerDialogFragment(Activity context, string Title, string dateOfInterest, EventHandler<DialogClickEventArgs> callback)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            View view = context.LayoutInflater.Inflate(Resource.Layout.MonthYearPickerLayout, null);

            monthSpinner = view.FindViewById<Spinner>(Resource.Id.spinner_month);
            monthSpinner.ItemSelected += monthSpinner_ItemSelected;
            var monthAdapter = ArrayAdapter.CreateFromResource(context,
                                                              Resource.Array.months_array,
                                                              Android.Resource.Layout.SimpleSpinnerItem);
            monthAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            monthSpinner.Adapter = monthAdapter;

            yearSpinner = view.FindViewById<Spinner>(Resource.Id.spinner_year);
            yearSpinner.ItemSelected += yearSpinner_ItemSelected;
            var yearAdapter = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem, GetYearList());
            yearSpinner.Adapter = yearAdapter;
            // The incoming string must hold at least a year and a month separated by '-', e.g.
            // Y-03-15. With fewer parts, textArr[1] throws IndexOutOfRangeException.
            var textArr = dateOfInterest.Split('-');
            var yearValue = textArr[0].ToString();
            var monthValue = textArr[1].ToString();

            // A year outside the six listed by GetYearList is not found, and GetPosition returns
            // -1.
            var yearPosition = yearAdapter.GetPosition(yearValue);
            yearSpinner.SetSelection(yearPosition);

            // The two-digit month is mapped to its English name. This only finds a position if
            // months_array holds the same names.
            var monthPosition = monthAdapter.GetPosition(GetMonthName(monthValue.ToString()));
            monthSpinner.SetSelection(monthPosition);


            builder.SetView(view);
            SimpleFieldEdit = builder.Create();
            SimpleFieldEdit.SetTitle(Title);
            // Both buttons share one callback, which must tell them apart by the button reported
            // in its DialogClickEventArgs.
            SimpleFieldEdit.SetButton((int)DialogButtonType.Positive, "Ok", callback);
            SimpleFieldEdit.SetButton((int)DialogButtonType.Negative, "Cancel", callback);


            return SimpleFieldEdit;
        }

        public static string GetDate(AlertDialog dialog)
        {
            var month = monthSpinner.SelectedItem.ToString();
			var year =yearSpinner.SelectedItem.ToString();
			var monthyear="";

			// Maps the spinner's English month name to a two-digit month so the result reads
			// Y-MM-01; e.g. March with year Y gives Y-03-01.
			switch(month){
				
				case "January" :
					monthyear = "01";
					break;
				case "February" :
					monthyear = "02";
					break;
				case "March" :
					monthyear = "03";
					break;
				case "April" :
					monthyear = "04";
					break;
				case "May" :
					monthyear = "05";
					break;
				case "June":
					monthyear = "06";
					break;
				case "July" :
					monthyear = "07";
					break;
				case "August" :
					monthyear = "08";
					break;
				case "September" :
					monthyear = "09";
					break;
				case "October" :
					monthyear = "10";
					break;
				case "November" :
					monthyear = "11";
					break;
				case "December" :
					monthyear = "12";
					break;
				default :
					monthyear = Convert.ToString(DateTime.Now.Month-1);
					break;

			}
			dateOfInterest= year+"-"+monthyear+"-01";
			return dateOfInterest;
		
        }

        public static List<string> GetYearList()
        {
            yearList.Clear();
            // Covers the current year and the five before it, oldest first: in year Y the entries
            // are Y-5 through Y. A date further back cannot be preselected.
            var startYear = DateTime.Now.Year - 5;
            for(int i=0;i<6;i++)
            {
                yearList.Add(startYear.ToString());
                startYear = startYear + 1;
            }
            return yearList;
        }

        /// <summary>
        /// Inverse of the switch in GetDate, but only for zero-padded input: "3" or "13" fall to
        /// the default and give January.
        /// </summary>
        public static string GetMonthName(string number)
        {
            string monthname;
            switch (number)
            {
                case "01":
                    monthname = "January";
                    break;
                case "02":
                    monthname = "February";
                    break;
                case "03":
                    monthname = "March";
                    break;
                case "04":
                    monthname = "April";
                    break;
                case "05":
                    monthname = "May";
                    break;
                case "06":
                    monthname = "June";
                    break;
                case "07":
                    monthname = "July";
                    break;
                case "08":
                    monthname = "August";
                    break;
                case "09":
                    monthname = "September";
                    break;
                case "10":
                    monthname = "October";
                    break;
                case "11":
                    monthname = "November";
                    break;
                case "12":
                    monthname = "December";
                    break;
                default:
                    monthname = "January";
                    break;

            }
            return monthname;
        }

        #endregion

        #region Event Handlers
        static void monthSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			Spinner spinner = (Spinner)sender;
		}

		static void yearSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			Spinner spinner = (Spinner)sender;
		}
		#endregion
    }

}
