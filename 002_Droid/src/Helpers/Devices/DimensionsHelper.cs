using Android.Graphics;
using AView = Android.Views.View;

namespace FieldServiceApp.Droid.Helpers.Devices
{
	/// <summary>
	/// Gives custom renderers the size of their native view and draws a border around it.
	/// </summary>
	public static class DimensionsHelper
	{
		public interface IDimensionRenderer
		{
			DimensionProvider DimensionProvider { get; set; }
			AView View { get; }
		}

		/// <summary>
		/// Reads the current size of the native view it was made for.
		/// </summary>
		public class DimensionProvider
		{
			readonly AView _view;

			public DimensionProvider(AView view)
			{
				_view = view;
			}

			/// <summary>
			/// Width and Height are read live from the view, so they reflect the layout at draw
			/// time and are 0 before the first layout pass.
			/// </summary>
			public int Width => _view.Width;

			public int Height => _view.Height;
		}

		/// <summary>
		/// Renderers must call this before DrawBorder, which draws nothing while the provider is
		/// null.
		/// </summary>
		public static void SetDimensionProvider(IDimensionRenderer renderer, AView view)
		{
			renderer.DimensionProvider = new DimensionProvider(view);
		}

		public static void DrawBorder(Canvas canvas, IDimensionRenderer renderer, int argb)
		{
			var provider = renderer.DimensionProvider;
			if (provider == null) return;
			// The colour is a packed ARGB int, so alpha comes from the top byte.
			var paint = new Paint { Color = new Color(argb), StrokeWidth = 2 };
			paint.SetStyle(Paint.Style.Stroke);
			canvas.DrawRect(0, 0, provider.Width, provider.Height, paint);
		}
	}
}
