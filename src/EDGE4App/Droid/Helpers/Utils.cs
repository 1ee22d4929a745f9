/*
 * Helpers for the Android screens. They save a snapshot of a view as an image in the Downloads
 * folder, read screen size from display metrics, check the network, Play services,
 * notification-listener access and storage permission, format chart axis labels, map month
 * abbreviations to numbers, and coordinate touch between a scroll view and a nested child. Both
 * snapshot methods follow the same steps: build a timestamped path, enable the view's drawing
 * cache, take a bitmap from it, compress the bitmap into the file, then broadcast a media-scan
 * request. No state is shared between calls; each touch helper keeps its state in locals captured
 * by its own handler.
 */
using System;
using System.IO;
using System.Linq;

using Android.App;
using Android.Net;
using Android.Provider;
using Android.Runtime;

using Android.Views;
using Android.Widget;
using Com.Telerik.Widget.Chart.Engine.Axes;

using Android.Graphics;

using Com.Telerik.Android.Common;
using Android.Content;
using Android.Support.V4.App;
using Manifest = Android.Manifest;
using Android.Util;
using Android.Gms.Common;

namespace EDGE4App.Droid.Helpers
{
	/// <summary>
	/// Two members, CreateSaveBitmapAsync and CreateSaveBitmapPermissionAsync, are instance
	/// methods, so only those need an instance of Utils; everything else is static.
	/// </summary>
	public class Utils
	{
		/// <summary>
		/// Saves a snapshot of the view to the public Downloads folder and asks the media scanner
		/// to index it. Any exception is shown as a toast in place of the saved message.
		/// </summary>
		public void CreateSaveBitmapAsync(Activity context, View rootView, string name)
		{
			try
			{
				Java.Util.Date now = new Java.Util.Date();

				// The absolute path of the public Downloads directory is both the folder that may
				// be created below and the base of the image path.
				string folder = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
				// The file name ends in the current date and time, so each call normally
				// gets a new name; a clash within the same second is handled by the delete below.
				string fileName = name + Android.Text.Format.DateFormat.Format("yyyy-MM-dd_HH-mm-ss", now) + ".png";
				string imagePath = System.IO.Path.Combine(folder, fileName);

				if (System.IO.File.Exists(imagePath))
				{
					System.IO.File.Delete(imagePath);
				}

				// The folder is created if it is absent, so the FileStream below has a directory
				// to write into.
				if (!System.IO.Directory.Exists(folder))
				{
					System.IO.Directory.CreateDirectory(folder);
				}

				// The drawing cache must be on before GetDrawingCache returns the rendered view;
				// the bitmap is taken from it before the cache is turned off again.
				rootView.DrawingCacheEnabled = true;

				using (Bitmap bmp = Bitmap.CreateBitmap(rootView.GetDrawingCache(true)))
				{
					rootView.DrawingCacheEnabled = false;

					// FileMode.CreateNew throws if the file already exists, which is why a
					// same-named file is deleted first; any such error reaches the catch and is
					// shown as a toast.
					using (FileStream stream = new FileStream(imagePath, FileMode.CreateNew))
					{
						bmp.Compress(Bitmap.CompressFormat.Jpeg, 95, stream);
					}

					// A scan request for the file's URI is broadcast so the media scanner indexes
					// the new image.
					Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
					var contentUri = Android.Net.Uri.FromFile(new Java.IO.File(imagePath));
					mediaScanIntent.SetData(contentUri);
					context.SendBroadcast(mediaScanIntent);
				}
				// This message is reached only if every step above completed without an exception.
				Android.Widget.Toast.MakeText(context, "Image has been saved to this device", ToastLength.Long).Show();
			}
			catch (Exception ex)
			{
				// The exception is shown and not rethrown, so the caller gets no signal that
				// saving failed.
				Android.Widget.Toast.MakeText(context, ex.Message, ToastLength.Long).Show();
			}
		}



		/// <summary>
		/// Same steps as CreateSaveBitmapAsync, but it shows no saved message and returns the path.
		/// The path is returned even when saving failed, after the failure is shown as a toast, so
		/// the file may not exist.
		/// </summary>
		public static string CreateBitmapAsync(Activity context, View rootView, string name)
		{
			Java.Util.Date now = new Java.Util.Date();

			string folder = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
			string fileName = name + Android.Text.Format.DateFormat.Format("yyyy-MM-dd_HH-mm-ss", now) + ".png";
			// The path is built outside the try, so it can still be returned after a failure
			// inside it.
			string imagePath = System.IO.Path.Combine(folder, fileName);
			try
			{
				if (System.IO.File.Exists(imagePath))
				{
					System.IO.File.Delete(imagePath);
				}

				if (!System.IO.Directory.Exists(folder))
				{
					System.IO.Directory.CreateDirectory(folder);
				}

				rootView.DrawingCacheEnabled = true;

				using (Bitmap bmp = Bitmap.CreateBitmap(rootView.GetDrawingCache(true)))
				{
					rootView.DrawingCacheEnabled = false;

					using (FileStream stream = new FileStream(imagePath, FileMode.CreateNew))
					{
						bmp.Compress(Bitmap.CompressFormat.Jpeg, 95, stream);
					}

					Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
					var contentUri = Android.Net.Uri.FromFile(new Java.IO.File(imagePath));
					mediaScanIntent.SetData(contentUri);
					context.SendBroadcast(mediaScanIntent);
				}
			}
			catch (Exception ex)
			{
				Android.Widget.Toast.MakeText(context, ex.Message, ToastLength.Long).Show();
			}
			return imagePath;
		}

		/// <summary>
		/// Returns the screen diagonal in inches, rounded to one decimal. Each side in pixels is
		/// divided by its dpi to get inches, then Pythagoras is applied. Example: 1080 x 1920 px at
		/// 480 dpi gives 2.25 and 4.0 in; sqrt(5.0625 + 16) ≈ 4.589, times 10 rounds to 46, giving
		/// 4.6.
		/// </summary>
		public static double GetDevice(Activity activity)
		{
			var dm = activity.WindowManager.DefaultDisplay;
			DisplayMetrics metrics = new DisplayMetrics();
			dm.GetMetrics(metrics);
			var width = metrics.WidthPixels;
			var height = metrics.HeightPixels;
			var x = Math.Pow(width / metrics.Xdpi, 2);
			var y = Math.Pow(height / metrics.Ydpi, 2);
			return Math.Round(Math.Sqrt(x + y) * 10) / 10;
		}

		/// <summary>
		/// Returns the display height in density-independent pixels, that is pixels divided by the
		/// density scale; for example, 1920 px at density 3.0 gives 640.
		/// </summary>
		public static float GetHeight(Activity activity)
		{
			Display display = activity.WindowManager.DefaultDisplay;
			DisplayMetrics size = new DisplayMetrics();
			display.GetMetrics(size);
			int width = size.WidthPixels;
			int height = size.HeightPixels;
			float density = size.Density;
			float dpWidth = width / density;
			return height / density;
		}

		/// <summary>
		/// Returns the display width in density-independent pixels; for example, 1080 px at density
		/// 3.0 gives 360.
		/// </summary>
		public static float GetWidth(Activity activity)
		{
			Display display = activity.WindowManager.DefaultDisplay;
			DisplayMetrics size = new DisplayMetrics();
			display.GetMetrics(size);
			int width = size.WidthPixels;
			int height = size.HeightPixels;
			float density = size.Density;
			return width / density;
		}

		/// <summary>
		/// True when any network that ConnectivityManager reports is connected. An empty list gives
		/// false, and any exception during the lookup also gives false instead of propagating.
		/// </summary>
		public static bool IsNetworkAvailable
		{
			get
			{
				try
				{
					return ConnectivityManager.FromContext(global::Android.App.Application.Context).GetAllNetworkInfo().Any(i => i.IsConnected);
				}
				catch
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Axis label formatter for the Telerik chart. It casts the tick to MajorTickModel and
		/// formats its value with no decimals, so 1234.56 becomes "1235". The string is returned
		/// through its implicit conversion to Java.Lang.Object.
		/// </summary>
		public class LabelValueNoDecimalConverter : Java.Lang.Object, IFunction
		{
			public Java.Lang.Object Apply(Java.Lang.Object argument)
			{
				return argument.JavaCast<MajorTickModel>().Value().ToString("0");
			}
		}

		/// <summary>
		/// Same as the converter above but with one decimal, so 1234.56 becomes "1234.6".
		/// </summary>
		public class LabelValue1DecimalConverter : Java.Lang.Object, IFunction
		{
			public Java.Lang.Object Apply(Java.Lang.Object argument)
			{
				return argument.JavaCast<MajorTickModel>().Value().ToString("0.0");
			}
		}

		/// <summary>
		/// Formats with group separators and at most two decimals, following the current culture:
		/// 1234567.891 becomes "1,234,567.89" and 5 becomes "5".
		/// </summary>
		public class LabelValueConverter : Java.Lang.Object, IFunction
		{
			public Java.Lang.Object Apply(Java.Lang.Object argument)
			{

				var val = argument.JavaCast<MajorTickModel>().Value();
				return string.Format("{0:#,###,##0.##}", val);
			}
		}

		/// <summary>
		/// Maps a three-letter month abbreviation in any letter case to a two-digit number, so
		/// "sep" becomes "SEP" and then "09". Any other text returns the single character "0". A
		/// null argument throws from ToUpper.
		/// </summary>
		public static string Month(string sMonth)
		{
			switch (sMonth.ToUpper())
			{
				case "JAN":
					return "01";
				case "FEB":
					return "02";
				case "MAR":
					return "03";
				case "APR":
					return "04";
				case "MAY":
					return "05";
				case "JUN":
					return "06";
				case "JUL":
					return "07";
				case "AUG":
					return "08";
				case "SEP":
					return "09";
				case "OCT":
					return "10";
				case "NOV":
					return "11";
				case "DEC":
					return "12";
				default:
					return "0";
			}
		}

		/// <summary>
		/// Lets a ListView inside a ScrollView scroll by itself. When the list is at its top and
		/// the finger moves down, or at its bottom and the finger moves up, interception is allowed
		/// again so the outer view can take over. The state lives in captured locals, so each call
		/// attaches an independent handler; calling it twice on the same list adds a second
		/// handler.
		/// </summary>
		public static void NestedScroll(ScrollView scroll, ListView listview)
		{
			bool isListTop = false;
			bool isListBottom = false;
			float delta = 0, oldY = 0;

			listview.Touch += (s, e) =>
			{
				switch (e.Event.Action)
				{
					// On touch-down the outer scroll view is asked not to intercept, so the list
					// receives the move events; the start Y is recorded for the first delta.
					case MotionEventActions.Down:
						scroll.RequestDisallowInterceptTouchEvent(true);
						listview.RequestDisallowInterceptTouchEvent(false);
						oldY = e.Event.GetY();
						break;
					case MotionEventActions.Up:
						delta = 0;
						break;
					case MotionEventActions.Move:
						// A positive delta means the finger moved down since the last event; for
						// example, Y 300 followed by Y 320 gives +20.
						delta = e.Event.GetY() - oldY;
						oldY = e.Event.GetY();
						isListTop = false;
						isListBottom = false;
						var first = listview.GetChildAt(0);
						var last = listview.GetChildAt(listview.ChildCount - 1);


						// At the top: the first adapter row is shown flush with the list's top
						// edge while the finger moves down.
						if (first != null && listview.FirstVisiblePosition == 0 && first.Top == 0 && delta > 0)
						{
							isListTop = true;
						}
						// At the bottom: the last adapter row is visible and ends within the
						// list's height while the finger moves up.
						if (last != null && listview.LastVisiblePosition == listview.Count - 1 && last.Bottom <= listview.Height && delta < 0)
						{
							isListBottom = true;
						}

						// At an edge, in the direction of the drag, interception is allowed again
						// so the outer ScrollView can take the gesture.
						if ((isListTop && delta > 0) || (isListBottom && delta < 0))
						{
							scroll.RequestDisallowInterceptTouchEvent(false);
							listview.RequestDisallowInterceptTouchEvent(true);
						}

						break;
				}
				// Leaving Handled false lets the list still process the touch itself.
				e.Handled = false;
			};
		}

		/// <summary>
		/// On touch-down this blocks the outer scroll view from intercepting and records Y; move
		/// events change nothing. Handled stays false, so the table still gets the touch.
		/// </summary>
		public static void NestedScroll(ScrollView scroll, TableLayout childView)
		{
			float delta = 0, oldY = 0;

			childView.Touch += (s, e) =>
			{
				// The direct parent is cast to ScrollView on every touch, so any other parent type
				// throws InvalidCastException.
				var parentView = (ScrollView)childView.Parent;

				switch (e.Event.Action)
				{
					case MotionEventActions.Down:
						scroll.RequestDisallowInterceptTouchEvent(true);
						parentView.RequestDisallowInterceptTouchEvent(false);
						oldY = e.Event.GetY();
						break;
					case MotionEventActions.Up:
						delta = 0;
						break;
					case MotionEventActions.Move:
						break;
				}
				e.Handled = false;
			};
		}

		/// <summary>
		/// The offsets are passed by reference, so the values computed here reach the caller.
		/// The view must have at least three ancestors above it, or the chained Parent calls throw.
		/// </summary>
		public static void SetXYOffset(View v, ref int xOffset, ref int yOffset)
		{
			// GetGlobalVisibleRect fills scrollBounds with the visible part of the third ancestor
			// in window coordinates. It returns false when none of that ancestor is visible, and
			// then both offsets keep the caller's values.
			Android.Graphics.Rect scrollBounds = new Android.Graphics.Rect();

			if (((View)v.Parent.Parent.Parent).GetGlobalVisibleRect(scrollBounds))
			{
				var rv = v.RootView;
				// The root view's center is taken from its right and bottom edges.
				int rvCenterX = rv.Right / 2;
				int rvCenterY = rv.Bottom / 2;

				// This is the center of the visible rectangle; for example, top 200 and bottom 800
				// give 500.
				int visibleCenterX = (scrollBounds.Right - scrollBounds.Left) / 2 + scrollBounds.Left;
				int visibleCenterY = (scrollBounds.Bottom - scrollBounds.Top) / 2 + scrollBounds.Top;

				// Now we can calculate how we need to adjust to center the visible part of the view
				if (visibleCenterY <= rvCenterY)
				{
					// Both branches come to visibleCenterY - rvCenterY; for example, a visible
					// center of 500 and a root center of 960 give -460.
					yOffset = -(rvCenterY - visibleCenterY);
				}
				else
				{
					yOffset = visibleCenterY - rvCenterY;
				}

				// xOffset is set only when the visible center lies left of the root center, and
				// then always to a negative value; otherwise the caller's value is kept.
				if (visibleCenterX < rvCenterX)
				{
					xOffset = visibleCenterX - rvCenterX;
				}
			}
		}

		/// <summary>
		/// Returns true at once when write-storage permission is already granted. Otherwise it
		/// requests the permission with request code 0 and returns false, whether or not a
		/// rationale should be shown. The user's answer arrives later through the activity's
		/// permission-result callback, so the caller must act on that and not on this return value.
		/// </summary>
		public bool CreateSaveBitmapPermissionAsync(Activity context)
		{
			bool promptPermission = false;
			string[] PERMISSIONS_STORAGE =
				{ Manifest.Permission.WriteExternalStorage };

			if (context.ApplicationContext.CheckCallingOrSelfPermission(Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
			{
				return true;
			}
			else if (ActivityCompat.ShouldShowRequestPermissionRationale(context, Manifest.Permission.WriteExternalStorage))
			{
				promptPermission = false;
			}
			context.RequestPermissions(PERMISSIONS_STORAGE, 0);
			return promptPermission;
		}

		/// <summary>
		/// True only when GoogleApiAvailability reports Success; any other result code gives false.
		/// </summary>
		public static bool IsPlayServicesAvailable(Activity context)
		{
			int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context);
			if (resultCode != ConnectionResult.Success)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Reads the secure setting that lists enabled notification listeners and checks whether it
		/// contains this app's package name; a missing setting gives false.
		/// </summary>
		public static bool IsNotificationEnabled(Activity activity)
		{
			string enabledList = Settings.Secure.GetString(activity.ContentResolver, "enabled_notification_listeners");

			if (enabledList != null && enabledList.Contains(activity.PackageName))
				return true;
			else
				return false;
		}

	}
}
