/*
 * Wraps a platform DatePickerDialog in a support-library DialogFragment. The dialog opens on the
 * date given at construction and reports the chosen date to the given listener.
 */
#region

using System;
using Android.App;
using Android.OS;
using Android.Content;

#endregion

namespace EDGE4App.Droid.Helpers
{
    public class DatePickerFragment : Android.Support.V4.App.DialogFragment
    {
        readonly Context _context;
        DateTime _date;
        readonly DatePickerDialog.IOnDateSetListener _listener;
        private bool _hasClear = false;

        /// <summary>
        /// Holds no context, date or listener; OnCreateDialog then takes the host activity as context.
        /// </summary>
        public DatePickerFragment()
        {
        }

        public DatePickerFragment(Context context, DateTime date, DatePickerDialog.IOnDateSetListener listener, bool hasClear = false)
        {
            _context = context;
            _date = date;
            _listener = listener;
            _hasClear = hasClear;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState) 
        { 
            // DatePickerDialog counts months from 0 while DateTime counts from 1, hence Month - 1;
            // a date in March (Month 3) opens with month index 2. A fragment built without
            // arguments opens on DateTime's default date.
            return new DatePickerDialog(_context ?? Activity, _listener, _date.Year, _date.Month - 1, _date.Day); 
        }
    }
}
