#pragma warning disable 1591

namespace WelsaNia.Droid
{
	// Ids of the resources in Resources/ that the code, the attributes and the manifest name.
	public partial class Resource
	{
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7f080000
			public const int ic_notification = 2131230720;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public partial class Mipmap
		{
			
			// aapt resource value: 0x7f0d0000
			public const int icon = 2131558400;
			
			static Mipmap()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap()
			{
			}
		}
		
		public partial class Style
		{
			
			// aapt resource value: 0x7f130000
			public const int MainTheme = 2131951616;
			
			// aapt resource value: 0x7f130001
			public const int splashscreen = 2131951617;
		}
	}
}
#pragma warning restore 1591
