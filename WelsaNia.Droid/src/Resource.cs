#pragma warning disable 1591

namespace WelsaNia.Droid
{
	
	
	public partial class Resource
	{
		
		public partial class Styleable
		{
			
			/// <summary>
			/// The private constructors keep these constant holders from being instantiated.
			/// </summary>
			private Styleable()
			{
			}
		}
		
		public partial class Transition
		{
			
			// aapt resource value: 0x7f0f0000
			public const int lb_browse_enter_transition = 2132017152;
			
			// aapt resource value: 0x7f0f0001
			public const int lb_browse_entrance_transition = 2132017153;
			
			// aapt resource value: 0x7f0f0002
			public const int lb_browse_headers_in = 2132017154;
			
			// aapt resource value: 0x7f0f0003
			public const int lb_browse_headers_out = 2132017155;
			
			// aapt resource value: 0x7f0f0004
			public const int lb_browse_return_transition = 2132017156;
			
			// aapt resource value: 0x7f0f0005
			public const int lb_details_enter_transition = 2132017157;
			
			// aapt resource value: 0x7f0f0006
			public const int lb_details_return_transition = 2132017158;
			
			// aapt resource value: 0x7f0f0007
			public const int lb_enter_transition = 2132017159;
			
			// aapt resource value: 0x7f0f0008
			public const int lb_guidedstep_activity_enter = 2132017160;
			
			// aapt resource value: 0x7f0f0009
			public const int lb_guidedstep_activity_enter_bottom = 2132017161;
			
			// aapt resource value: 0x7f0f000a
			public const int lb_return_transition = 2132017162;
			
			// aapt resource value: 0x7f0f000b
			public const int lb_shared_element_enter_transition = 2132017163;
			
			// aapt resource value: 0x7f0f000c
			public const int lb_shared_element_return_transition = 2132017164;
			
			// aapt resource value: 0x7f0f000d
			public const int lb_title_in = 2132017165;
			
			// aapt resource value: 0x7f0f000e
			public const int lb_title_out = 2132017166;
			
			// aapt resource value: 0x7f0f000f
			public const int lb_vertical_grid_enter_transition = 2132017167;
			
			// aapt resource value: 0x7f0f0010
			public const int lb_vertical_grid_entrance_transition = 2132017168;
			
			// aapt resource value: 0x7f0f0011
			public const int lb_vertical_grid_return_transition = 2132017169;
			
			/// <summary>
			/// IDs use aapt's 0xPPTTEEEE layout: 0x7f is the app package, 0x0f this type, then the
			/// entry index. So 0x7f0f0000 is 2132017152.
			/// </summary>
			static Transition()
			{
				// Const fields are inlined at compile time, so reading them does not run this
				// static constructor.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Transition()
			{
			}
		}
		
		public partial class Xml
		{
			
			// aapt resource value: 0x7f130000
			public const int file_paths = 2132082688;
			
			// aapt resource value: 0x7f130001
			public const int image_share_filepaths = 2132082689;
			
			// aapt resource value: 0x7f130002
			public const int standalone_badge = 2132082690;
			
			// aapt resource value: 0x7f130003
			public const int standalone_badge_gravity_bottom_end = 2132082691;
			
			// aapt resource value: 0x7f130004
			public const int standalone_badge_gravity_bottom_start = 2132082692;
			
			// aapt resource value: 0x7f130005
			public const int standalone_badge_gravity_top_start = 2132082693;
			
			// aapt resource value: 0x7f130006
			public const int standalone_badge_offset = 2132082694;
			
			// aapt resource value: 0x7f130007
			public const int xamarin_essentials_fileprovider_file_paths = 2132082695;
			
			static Xml()
			{
				// Same ID update as in Transition; it too runs only on first non-const access.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml()
			{
			}
		}
	}
}
#pragma warning restore 1591
