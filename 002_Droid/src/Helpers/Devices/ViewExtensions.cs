using Android.Content;
using Android.Graphics.Drawables;
using Android.Views.InputMethods;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace FieldServiceApp.Droid.Helpers.Devices
{
	/// <summary>
	/// Native view helpers used by the renderers.
	/// </summary>
	public static class ViewExtensions
	{
		/// <summary>
		/// Focuses the view and opens the on-screen keyboard on it.
		/// </summary>
		public static void ShowKeyboard(this AView view)
		{
			// Focus first: the keyboard is shown for the focused view. Forced keeps it open until
			// dismissed explicitly.
			view.RequestFocus();
			((InputMethodManager)view.Context.GetSystemService(Context.InputMethodService)).ShowSoftInput(view, ShowFlags.Forced);
		}

		/// <summary>
		/// The native background for a Forms brush: a colour drawable for a solid brush, none otherwise.
		/// </summary>
		public static Drawable ToDrawable(this Brush brush, Context context)
		{
			// A gradient or null brush gives null.
			return brush is SolidColorBrush solid ? new ColorDrawable(solid.Color.ToAndroid()) : null;
		}
	}
}
