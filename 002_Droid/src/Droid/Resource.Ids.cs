// Resource ids of 002_Droid/Resources that the code uses, as aapt would generate them (second part of Resource.Designer.cs)
#pragma warning disable 1591
namespace FieldServiceApp.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			// aapt resource value: 0x7F080000
			public const int android_dialog_alert = 2131230720;

			// aapt resource value: 0x7F080001
			public const int Logo = 2131230721;

			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Drawable()
			{
			}
		}

		public partial class Id
		{
			// aapt resource value: 0x7F090000
			public const int navigationbar_container = 2131296256;

			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Id()
			{
			}
		}

		public partial class Style
		{
			// aapt resource value: 0x7F0A0000
			public const int MyTheme = 2131361792;
		}
	}
}
#pragma warning restore 1591
