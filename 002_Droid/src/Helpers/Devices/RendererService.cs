/*
 * Android renderers exported for custom content pages, the shell tab pages, the picker editor and
 * the signature pad. The page renderers hide the navigationbar_container layout and zero the
 * margins of inner views. The editor renderer opens the keyboard for a PickerEditor whose Focus is
 * true. The signature pad renderer builds the native view from the element's properties and draws
 * a light gray border.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Android.Graphics.PorterDuff;
using FieldServiceApp.Droid.Helpers.Devices;
using FieldServiceApp.Controls;
using FieldServiceApp.Views.Mobile;
using ScrollView = Xamarin.Forms.ScrollView;
using Color = Android.Graphics.Color;
using LinearLayout = Android.Widget.LinearLayout;
using RelativeLayout = Android.Widget.RelativeLayout;
using ViewGroup = Android.Views.ViewGroup;
using TabLayout = Google.Android.Material.Tabs.TabLayout;
using AndroidX.ViewPager.Widget;

[assembly: ExportRenderer(typeof(CustomContentPage), typeof(CustomContentPageRenderer))]
[assembly: ExportRenderer(typeof(NoConnection), typeof(CustomContentPageRenderer))]
[assembly: ExportRenderer(typeof(ActivityInformationTabPage), typeof(ActivityInformationTabPageRenderer))]
[assembly: ExportRenderer(typeof(MenuPageTabPage), typeof(MenuPageTabPageRenderer))]
[assembly: ExportRenderer(typeof(PickerEditor), typeof(FieldServiceApp.Droid.Helpers.Devices.EditorRenderer))]
[assembly: ExportRenderer(typeof(SignaturePad.Forms.SignaturePadView), typeof(SignaturePadRenderer))]
namespace FieldServiceApp.Droid.Helpers.Devices
{
	/// <summary>
	/// Hides the navigation bar container and resets the content margins of the rendered pages.
	/// </summary>
	public class CustomContentPageRenderer : PageRenderer
    {
		protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
		{
			// The base call runs first so that the native view hierarchy searched below exists.
			base.OnElementChanged(e);

            // If either the page or the navigation bar container is missing, nothing is changed.
            if (Element is not Page page || ViewGroup.FindViewById(Resource.Id.navigationbar_container) is not LinearLayout linearLayout) return;
            // The switch matches the runtime class name. A derived renderer named
            // ShellPageRenderer keeps the bar visible, while this class itself takes the default
            // branch.
            switch (GetType().Name)
            {
				case "ShellPageRenderer":
					{
						linearLayout.Visibility = Android.Views.ViewStates.Visible;
					}
					break;
				default:
					{
                        linearLayout.Visibility = Android.Views.ViewStates.Gone;

						// The expected hierarchy is the second child, then its first child with
						// RelativeLayout parameters; any mismatch stops before the margins change.
						if (ViewGroup.GetChildAt(1) is not ViewGroup childView1) return;
						if (childView1.GetChildAt(0) is not ViewGroup childView0) return;
						if (childView0.LayoutParameters is not RelativeLayout.LayoutParams layoutParams2) return;

						layoutParams2.SetMargins(0, 0, 0, 0);
						childView0.RequestLayout();

						// The page's background color and brush are copied onto the renderer after
						// the layout change.
						SetBackgroundColor(page.BackgroundColor.ToAndroid());
						Background      = page.Background.ToDrawable(Context);
					}
					break;
            }
        }
    }

    /// <summary>
    /// Editor whose bindable Focus flag, false by default, hides the inherited Focus method through
    /// new.
    /// </summary>
    public class PickerEditor : Editor
    {
		public static readonly BindableProperty FocusProperty =
				 BindableProperty.Create(nameof(Focus), typeof(bool), typeof(PickerEditor), default(bool));

		public new bool Focus
		{
			get => (bool)GetValue(FocusProperty);
            set => SetValue(FocusProperty, value);
        }
	}

	public class EditorRenderer : Xamarin.Forms.Platform.Android.EditorRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
		{
			base.OnElementChanged(e);
			// The keyboard opens only when the element is a PickerEditor whose Focus is true at
			// the moment the element is set.
			if (e.NewElement is not PickerEditor editor || !editor.Focus) return;
			Control.ShowKeyboard();
		}
	}

    public class ActivityInformationTabPageRenderer : ShellRenderer
    {
		protected override void OnElementChanged(ElementChangedEventArgs<Shell> e)
		{
			base.OnElementChanged(e);
             
            // Both the second child and the navigation bar container must exist. The bar is hidden
            // before the tab checks, so it stays hidden even if no TabLayout is found.
            if (ViewGroup.GetChildAt(1) is not ViewGroup childView1 || ViewGroup.FindViewById(Resource.Id.navigationbar_container) is not LinearLayout linearLayout) return;
			linearLayout.Visibility         = Android.Views.ViewStates.Gone;
			
            if (childView1.GetChildAt(0) is not TabLayout childView0) return;
			// Margins are zeroed on the TabLayout and on its parent, and each one requests a new
			// layout.
			if (childView0.LayoutParameters is not RelativeLayout.LayoutParams layoutParams1 ||
			    childView1.LayoutParameters is not LinearLayout.LayoutParams layoutParams2) return;
			
			layoutParams1.SetMargins(0, 0, 0, 0);
			childView0.RequestLayout();

			layoutParams2.SetMargins(0, 0, 0, 0);
			childView1.RequestLayout();
		}
	}

	public class MenuPageTabPageRenderer : ShellRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Shell> e)
		{
			base.OnElementChanged(e);

            // Unlike the renderer above, this one leaves the navigation bar alone and only clears
            // the parent's margins when its first child is a TabLayout.
            if (ViewGroup.GetChildAt(1) is not ViewGroup childView1) return;
			if (childView1.GetChildAt(0) is not TabLayout) return;
			if (childView1.LayoutParameters is not LinearLayout.LayoutParams layoutParams2) return;
            
			layoutParams2.SetMargins(0, 0, 0, 0);
			childView1.RequestLayout();
		}
	}

	public class SignaturePadRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<SignaturePad.Forms.SignaturePadView, global::SignaturePad.Droid.SignaturePadView>, DimensionsHelper.IDimensionRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<SignaturePad.Forms.SignaturePadView> e)
		{
			base.OnElementChanged(e);
			// On the first call Control is null, so the native view is built below; the fit
			// strategy is set only when a control already exists.
			if (Control != null)
			{
				Control.FitStrategy = SignaturePad.Droid.SignaturePadView.StretchStrategy.Inverse;
				return;
			}
            var signatureView = new global::SignaturePad.Droid.SignaturePadView(Context);
			// With no new element, the colors fall back to the default Color and the stroke width
			// to 5.
			signatureView.BackgroundColor = e.NewElement?.BackgroundColor.ToAndroid() ?? default;
			signatureView.StrokeColor = e.NewElement?.StrokeColor.ToAndroid() ?? default;
			signatureView.StrokeWidth = e.NewElement?.StrokeWidth ?? 5f;
			signatureView.PromptText = e.NewElement?.PromptText;
			// The renderer is registered with DimensionsHelper before the view becomes the native
			// control.
			DimensionsHelper.SetDimensionProvider(this, signatureView);
			SetNativeControl(signatureView);
		}

		protected override void OnDraw(Android.Graphics.Canvas canvas)
		{
			// draw a custom silver border
			DimensionsHelper.DrawBorder(canvas, this, Color.LightGray.ToArgb());
			// The border is drawn first, so the base drawing paints on top of it.
			base.OnDraw(canvas);
		}

		#region IDimensionRenderer implementation
		/// <summary>
		/// Explicit IDimensionRenderer members that expose the provider and this renderer as the
		/// view to DimensionsHelper.
		/// </summary>
		DimensionsHelper.DimensionProvider DimensionsHelper.IDimensionRenderer.DimensionProvider { get; set; }
		Android.Views.View DimensionsHelper.IDimensionRenderer.View => this;
		#endregion
	}
}
