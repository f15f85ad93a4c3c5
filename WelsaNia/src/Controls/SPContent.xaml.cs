/*
 * Builds a collapsible section on top of StackLayout: a clickable header with text, an icon, a
 * busy indicator and a separator sits above a content view, and the header toggles whether that
 * content is expanded. Nearly every setting is a bindable property. A few read-only properties are
 * computed from others, and property-changed callbacks raise change notifications for them so
 * bindings pick up the new values. A header click goes through HeaderButton_Clicked, which may
 * flip Expanded and then raises Header_Clicked. Changing Expanded animates the expand icon's
 * rotation. Turning HeaderIsBusy on outside the default-animation mode starts a looping pulse that
 * drives HeaderBusySize and HeaderBusyOpacity.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WelsaNia.Fonts;
using WelsaNia.Resources;

namespace WelsaNia.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SPContent : StackLayout
	{
		/// <summary>
		/// Raised from HeaderButton_Clicked only while IsHeaderEnabled is true, after any automatic
		/// expand toggle, so handlers already see the new Expanded value.
		/// </summary>
		public event EventHandler Header_Clicked;

		public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(object), typeof(SPContent));
		public object Value
		{
			get { return GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		/// <summary>
		/// A separate bindable property with the same name as the inherited member it hides, so
		/// values set through an SPContent reference are stored apart from the base property.
		/// </summary>
		public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create("HorizontalOptions", typeof(LayoutOptions), typeof(SPContent), LayoutOptions.Fill);
		public new LayoutOptions HorizontalOptions
		{
			get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); }
			set { SetValue(HorizontalOptionsProperty, value); }
		}

		public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create("VerticalOptions", typeof(LayoutOptions), typeof(SPContent), LayoutOptions.Fill);
		public new LayoutOptions VerticalOptions
		{
			get { return (LayoutOptions)GetValue(VerticalOptionsProperty); }
			set { SetValue(VerticalOptionsProperty, value); }
		}

		/// <summary>
		/// Holds the body view as a bindable value; the code here only stores it and never adds it
		/// to Children itself.
		/// </summary>
		public static readonly BindableProperty ContentProperty = BindableProperty.Create("Content", typeof(View), typeof(SPContent));
		public new View Content
		{
			get { return (View)GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		public static readonly BindableProperty HeaderContentProperty = BindableProperty.Create("HeaderContent", typeof(View), typeof(SPContent));
		public View HeaderContent
		{
			get { return (View)GetValue(HeaderContentProperty); }
			set { SetValue(HeaderContentProperty, value); }
		}
		/// <summary>
		/// Reads the current measured size of the HeaderButton element, so the value reflects the
		/// last layout pass rather than any bindable setting.
		/// </summary>
		public double HeaderHeight
		{
			get { return HeaderButton.Height; }
		}
		public double HeaderWidth
		{
			get { return HeaderButton.Width; }
		}

		/// <summary>
		/// The callback re-announces IsHeaderVisible because that getter depends on whether
		/// HeaderText is empty.
		/// </summary>
		public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create("HeaderText", typeof(string), typeof(SPContent), null, BindingMode.OneWay, null, HeaderText_PropertyChanged);
		/// <summary>
		/// The cast throws for any other bindable type, so the null-conditional call below only
		/// guards against a null bindable.
		/// </summary>
		private static void HeaderText_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			SPContent spContent = (SPContent)bindable;
			spContent?.OnPropertyChanged(propertyName: nameof(IsHeaderVisible));
		}
		public string HeaderText
		{
			get { return (string)GetValue(HeaderTextProperty); }
			set { SetValue(HeaderTextProperty, value); }
		}

		/// <summary>
		/// Like HeaderText, changing this flag can flip the computed IsHeaderVisible, so it raises
		/// the same notification.
		/// </summary>
		public static readonly BindableProperty HideHeaderWhenHeaderTextIsEmptyProperty = BindableProperty.Create("HideHeaderWhenHeaderTextIsEmpty", typeof(bool), typeof(SPContent), false, BindingMode.OneWay, null, HideHeaderWhenHeaderTextIsEmpty_PropertyChanged);
		private static void HideHeaderWhenHeaderTextIsEmpty_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			SPContent spContent = (SPContent)bindable;
			spContent?.OnPropertyChanged(propertyName: nameof(IsHeaderVisible));
		}
		public bool HideHeaderWhenHeaderTextIsEmpty
		{
			get { return (bool)GetValue(HideHeaderWhenHeaderTextIsEmptyProperty); }
			set { SetValue(HideHeaderWhenHeaderTextIsEmptyProperty, value); }
		}

		public static readonly BindableProperty HeaderIsTitleProperty = BindableProperty.Create("HeaderIsTitle", typeof(bool), typeof(SPContent), false);
		public bool HeaderIsTitle
		{
			get { return (bool)GetValue(HeaderIsTitleProperty); }
			set { SetValue(HeaderIsTitleProperty, value); }
		}

		public static readonly BindableProperty HeaderFontAttributesProperty = BindableProperty.Create("HeaderFontAttributes", typeof(FontAttributes), typeof(SPContent), FontAttributes.None);
		public FontAttributes HeaderFontAttributes
		{
			get { return (FontAttributes)GetValue(HeaderFontAttributesProperty); }
			set { SetValue(HeaderFontAttributesProperty, value); }
		}

		public static readonly BindableProperty HeaderTextColorProperty = BindableProperty.Create("HeaderTextColor", typeof(Color), typeof(SPContent));
		public Color HeaderTextColor
		{
			get { return (Color)GetValue(HeaderTextColorProperty); }
			set { SetValue(HeaderTextColorProperty, value); }
		}

		public static readonly BindableProperty HeaderTextSizeProperty = BindableProperty.Create("HeaderTextSize", typeof(double?), typeof(SPContent));
		public double? HeaderTextSize
		{
			// A stored null falls back to the large font size from Constants.Current, so reading
			// this property does not yield null through this path.
			get { return (double?)GetValue(HeaderTextSizeProperty) ?? Constants.Current.FontSize_Large; }
			set { SetValue(HeaderTextSizeProperty, value); }
		}

		public static readonly BindableProperty IsHeaderVisibleProperty = BindableProperty.Create("IsHeaderVisible", typeof(bool), typeof(SPContent), true);
		public bool IsHeaderVisible
		{
			get
			{
				// The hide rule takes precedence over the stored flag: with the option on and
				// HeaderText null or "", the header reports hidden even if IsHeaderVisible was set
				// to true.
				if (HideHeaderWhenHeaderTextIsEmpty && String.IsNullOrEmpty(HeaderText))
				{
					return false;
				}

				return (bool)GetValue(IsHeaderVisibleProperty);
			}
			set
			{
				SetValue(IsHeaderVisibleProperty, value);
			}
		}

		public static readonly BindableProperty IsHeaderEnabledProperty = BindableProperty.Create("IsHeaderEnabled", typeof(bool), typeof(SPContent), true);
		public bool IsHeaderEnabled
		{
			get { return (bool)GetValue(IsHeaderEnabledProperty); }
			set { SetValue(IsHeaderEnabledProperty, value); }
		}

		public static readonly BindableProperty HeaderAutoExpandProperty = BindableProperty.Create("HeaderAutoExpand", typeof(bool), typeof(SPContent), true);
		public bool HeaderAutoExpand
		{
			get { return (bool)GetValue(HeaderAutoExpandProperty); }
			set { SetValue(HeaderAutoExpandProperty, value); }
		}

		public static readonly BindableProperty HeaderBackgroundColorProperty = BindableProperty.Create("HeaderBackgroundColor", typeof(Color), typeof(SPContent), Color.Transparent);
		public Color HeaderBackgroundColor
		{
			get { return (Color)GetValue(HeaderBackgroundColorProperty); }
			set { SetValue(HeaderBackgroundColorProperty, value); }
		}

		/// <summary>
		/// Default padding of 10 on all sides; the callback refreshes HeaderSeparatorMargin, which
		/// copies the left and right values.
		/// </summary>
		public static readonly BindableProperty HeaderContentPaddingProperty = BindableProperty.Create("HeaderContentPadding", typeof(Thickness), typeof(SPContent), new Thickness(10), BindingMode.OneWay, null, HeaderContentPadding_PropertyChanged);
		private static void HeaderContentPadding_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			SPContent spContent = (SPContent)bindable;
			spContent?.OnPropertyChanged(propertyName: nameof(HeaderSeparatorMargin));
		}
		public Thickness HeaderContentPadding
		{
			get { return (Thickness)GetValue(HeaderContentPaddingProperty); }
			set { SetValue(HeaderContentPaddingProperty, value); }
		}

		public static readonly BindableProperty HeaderIconProperty = BindableProperty.Create("HeaderIcon", typeof(IconFontCode), typeof(SPContent), IconFontCode.None);
		public IconFontCode HeaderIcon
		{
			get { return (IconFontCode)GetValue(HeaderIconProperty); }
			set { SetValue(HeaderIconProperty, value); }
		}

		/// <summary>
		/// IsHeaderBusyAnimationOrIconVisible is re-announced only from this callback, when the
		/// icon visibility changes.
		/// </summary>
		public static readonly BindableProperty HeaderIconIsVisibleProperty = BindableProperty.Create("HeaderIconIsVisible", typeof(bool), typeof(SPContent), false, BindingMode.OneWay, null, HeaderIconIsVisible_Changed);
		private static void HeaderIconIsVisible_Changed(BindableObject bindable, object oldValue, object newValue)
		{
			SPContent spContent = (SPContent)bindable;
			spContent?.OnPropertyChanged(propertyName: nameof(IsHeaderBusyAnimationOrIconVisible));
		}

		public bool HeaderIconIsVisible
		{
			get { return (bool)GetValue(HeaderIconIsVisibleProperty); }
			set { SetValue(HeaderIconIsVisibleProperty, value); }
		}

		public static readonly BindableProperty HeaderIconColorProperty = BindableProperty.Create("HeaderIconColor", typeof(Color), typeof(SPContent));
		public Color HeaderIconColor
		{
			get { return (Color)GetValue(HeaderIconColorProperty); }
			set { SetValue(HeaderIconColorProperty, value); }
		}

		public static readonly BindableProperty HeaderIsBusyProperty = BindableProperty.Create("HeaderIsBusy", typeof(bool), typeof(SPContent), false, BindingMode.OneWay, null, HeaderIsBusy_OnChanged);
		/// <summary>
		/// Runs after the stored value changes, so the derived busy properties read the new
		/// HeaderIsBusy when they are re-announced.
		/// </summary>
		private static void HeaderIsBusy_OnChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is SPContent spContent)
			{
				spContent?.OnPropertyChanged(propertyName: nameof(HeaderIsBusyCircle));
				spContent?.OnPropertyChanged(propertyName: nameof(HeaderIsBusyDefault));
				spContent?.OnPropertyChanged(propertyName: nameof(HeaderIconIsShown));

				// The custom pulse is managed only when the default busy animation is not in use.
				// This branch is also taken whenever HeaderIsBusy becomes false, because
				// HeaderIsBusyDefault is then false too, which lets a running pulse be stopped.
				if (!spContent.HeaderIsBusyDefault)
				{
					bool isBusy = (bool)newValue;

					// Animation vorhanden? Stoppen!
					if (spContent.AnimationIsRunning("HeaderBusyAnimation"))
					{
						// A pulse that is already running keeps looping while busy stays true, so
						// repeated true values never start a second copy.
						if (!isBusy)
						{
							spContent.AbortAnimation("HeaderBusyAnimation");
						}
					}

					// neue Animation Starten.
					else
					{
						// Going not-busy with no pulse running has nothing to stop.
						if (!isBusy)
							return;

						// With a large font size of 20, for example, the size swings from 2 up to
						// 20 and back to 2.
						double Size = Constants.Current.FontSize_Large;

						Animation mainAnimation = new Animation();
						Animation childLineInnerAnimation = new Animation((x) => spContent.HeaderBusyOpacity = x, 0.0d, 0.8d);
						Animation childLineOuterAnimation = new Animation((x) => spContent.HeaderBusySize = x, Size * 0.1d, Size, Easing.Linear);
						Animation childArrowInnerAnimation = new Animation((x) => spContent.HeaderBusyOpacity = x, 0.8f, 0, Easing.Linear);
						Animation childArrowOuterAnimation = new Animation((x) => spContent.HeaderBusySize = x, Size, Size * 0.1d);

						// The first 60% of each cycle (480 ms of 800) fades opacity from 0 to 0.8
						// and grows the size. The last 40% (320 ms) fades back to 0 and shrinks
						// the size again.
						mainAnimation.Add(0.0f, 0.6f, childLineInnerAnimation);
						mainAnimation.Add(0.0f, 0.6f, childLineOuterAnimation);
						mainAnimation.Add(0.6f, 1.0f, childArrowInnerAnimation);
						mainAnimation.Add(0.6f, 1.0f, childArrowOuterAnimation);

						// The repeat callback always returns true, so the pulse loops until it is
						// aborted by name. The finished callback then resets size and opacity to
						// their starting values so the indicator does not freeze mid-pulse.
						mainAnimation.Commit
						(
							owner: spContent,
							name: "HeaderBusyAnimation",
							length: 800u, repeat: () => true, finished: (v, c) =>
							{
								spContent.HeaderBusySize = Size * 0.1d;
								spContent.HeaderBusyOpacity = 0.0d;
							}
						);
					}
				}
			}
		}
		public bool HeaderIsBusy
		{
			get { return (bool)GetValue(HeaderIsBusyProperty); }
			set { SetValue(HeaderIsBusyProperty, value); }
		}

		public static readonly BindableProperty IsHeaderBusyAnimationVisibleProperty = BindableProperty.Create("IsHeaderBusyAnimationVisible", typeof(bool), typeof(SPContent), true);
		/// <summary>
		/// Beim Laden, das Loadingicon überhaupt anzeigen.
		/// </summary>
		public bool IsHeaderBusyAnimationVisible
		{
			get { return (bool)GetValue(IsHeaderBusyAnimationVisibleProperty); }
			set { SetValue(IsHeaderBusyAnimationVisibleProperty, value); }
		}

		public static readonly BindableProperty HeaderDefaultBusyAnimationProperty = BindableProperty.Create("HeaderDefaultBusyAnimation", typeof(bool), typeof(SPContent), true);
		/// <summary>
		/// Beim laden, soll der Standard Ladeanimation verwendet werden?
		/// </summary>
		public bool HeaderDefaultBusyAnimation
		{
			get { return (bool)GetValue(HeaderDefaultBusyAnimationProperty); }
			set { SetValue(HeaderDefaultBusyAnimationProperty, value); }
		}

		/// <summary>
		/// Hides the header icon while busy, so the icon and the busy indicator do not show at the
		/// same time. HeaderIsBusy_OnChanged refreshes it.
		/// </summary>
		public bool HeaderIconIsShown
		{
			get { return HeaderIconIsVisible && !HeaderIsBusy; }
		}

		public bool IsHeaderBusyAnimationOrIconVisible
		{
			get { return IsHeaderBusyAnimationVisible || HeaderIconIsVisible; }
		}

		/// <summary>
		/// True when busy and the custom pulse is selected; HeaderIsBusyDefault below is its
		/// counterpart for the standard animation. Both are re-announced when HeaderIsBusy changes.
		/// </summary>
		public bool HeaderIsBusyCircle
		{
			get { return HeaderIsBusy && !HeaderDefaultBusyAnimation; }
		}

		public bool HeaderIsBusyDefault
		{
			get { return HeaderIsBusy && HeaderDefaultBusyAnimation; }
		}

		/// <summary>
		/// HeaderBusySize and HeaderBusyOpacity are written each frame by the busy pulse animation
		/// and start at 0.
		/// </summary>
		public static readonly BindableProperty HeaderBusySizeProperty = BindableProperty.Create("HeaderBusySize", typeof(double), typeof(SPContent), 0.0d);
		public double HeaderBusySize
		{
			get { return (double)GetValue(HeaderBusySizeProperty); }
			set { SetValue(HeaderBusySizeProperty, value); }
		}

		public static readonly BindableProperty HeaderBusyOpacityProperty = BindableProperty.Create("HeaderBusyOpacity", typeof(double), typeof(SPContent), 0.0d);
		public double HeaderBusyOpacity
		{
			get { return (double)GetValue(HeaderBusyOpacityProperty); }
			set { SetValue(HeaderBusyOpacityProperty, value); }
		}

		public static readonly BindableProperty HeaderSeparatorIsVisibleProperty = BindableProperty.Create("HeaderSeparatorIsVisible", typeof(bool), typeof(SPContent), true);
		public bool HeaderSeparatorIsVisible
		{
			get { return (bool)GetValue(HeaderSeparatorIsVisibleProperty); }
			set { SetValue(HeaderSeparatorIsVisibleProperty, value); }
		}

		public static readonly BindableProperty HeaderSeparatorColorProperty = BindableProperty.Create("HeaderSeparatorColor", typeof(Color), typeof(SPContent));
		public Color HeaderSeparatorColor
		{
			get { return (Color)GetValue(HeaderSeparatorColorProperty); }
			set { SetValue(HeaderSeparatorColorProperty, value); }
		}

		public Thickness HeaderSeparatorMargin
		{
			// Lines the separator up with the header content's horizontal padding only. The
			// default padding of 10 gives a margin of (10, 0, 10, 0).
			get { return new Thickness(left: HeaderContentPadding.Left, top: 0.0d, right: HeaderContentPadding.Right, bottom: 0.0d); }
		}

		public static readonly BindableProperty ExpandableProperty = BindableProperty.Create("Expandable", typeof(bool), typeof(SPContent), true);
		public bool Expandable
		{
			get { return (bool)GetValue(ExpandableProperty); }
			set { SetValue(ExpandableProperty, value); }
		}

		/// <summary>
		/// The default binding mode is TwoWay, so a header-driven toggle flows back to the bound
		/// source. The callback is registered as a property-changing handler, so it runs with the
		/// incoming value before that value is stored.
		/// </summary>
		public static readonly BindableProperty ExpandedProperty = BindableProperty.Create("Expanded", typeof(bool), typeof(SPContent), true, BindingMode.TwoWay, null, null, Expanded_PropertyChanging);
		private static void Expanded_PropertyChanging(BindableObject bindable, object oldValue, object newValue)
		{
			SPContent spContent = (SPContent)bindable;

			if (spContent != null && spContent.ExpandableIconRotationEnabled)
			{
				// Stopping an unfinished rotation first lets a quick second toggle start fresh
				// from the angle the icon has reached.
				if (spContent.AnimationIsRunning("IconRotationAnimation"))
				{
					spContent.AbortAnimation("IconRotationAnimation");
				}

				// Expanded maps to an upright icon (0 degrees) and collapsed maps to -180 degrees.
				var nextValue = (bool)newValue ? 0 : -180;

				// The animation starts from the current rotation, not from the opposite end. For
				// example, reopening at -90 degrees animates from -90 to 0.
				Animation rotationAnimation = new Animation((x) => spContent.ExpandableIconRotation = x, spContent.ExpandableIconRotation, nextValue, Easing.Linear);
				rotationAnimation.Commit(owner: spContent, name: "IconRotationAnimation",
					length: (uint)spContent.ExpandAnimationDuration);
			}
		}
		public bool Expanded
		{
			get { return (bool)GetValue(ExpandedProperty); }
			set
			{
				SetValue(ExpandedProperty, value);
			}
		}

		public static readonly BindableProperty ExpandableIconRotationEnabledProperty = BindableProperty.Create("ExpandableIconRotationEnabled", typeof(bool), typeof(SPContent), true);
		public bool ExpandableIconRotationEnabled
		{
			get { return (bool)GetValue(ExpandableIconRotationEnabledProperty); }
			set { SetValue(ExpandableIconRotationEnabledProperty, value); }
		}

		public static readonly BindableProperty ExpandableIconProperty = BindableProperty.Create("ExpandableIcon", typeof(IconFontCode), typeof(SPContent), IconFontCode.Expanded);
		public IconFontCode ExpandableIcon
		{
			get { return (IconFontCode)GetValue(ExpandableIconProperty); }
			set { SetValue(ExpandableIconProperty, value); }
		}

		public static readonly BindableProperty ExpandableIconRotationProperty = BindableProperty.Create("ExpandableIconRotation", typeof(double), typeof(SPContent));
		public double ExpandableIconRotation
		{
			get { return (double)GetValue(ExpandableIconRotationProperty); }
			set { SetValue(ExpandableIconRotationProperty, value); }
		}

		public static readonly BindableProperty ExpandAnimationDurationProperty = BindableProperty.Create("ExpandAnimationDuration", typeof(double), typeof(SPContent), 400d);
		public double ExpandAnimationDuration
		{
			get { return 0; }
			set { SetValue(ExpandAnimationDurationProperty, value); }
		}

		/// <summary>
		/// InitializeComponent must run first so that HeaderButton and the other XAML elements
		/// exist. The three colors are then linked to dynamic resources keyed by the Constants
		/// member names, so they follow resource changes at runtime instead of holding fixed
		/// values.
		/// </summary>
		public SPContent()
		{
			InitializeComponent();
			SetDynamicResource(HeaderTextColorProperty, nameof(Constants.TextColorDark));
			SetDynamicResource(HeaderIconColorProperty, nameof(Constants.TextColorDark));
			SetDynamicResource(HeaderSeparatorColorProperty, nameof(Constants.DarkSeparatorColor));
		}

		private void HeaderButton_Clicked(object sender, EventArgs e)
		{
			// A disabled header ignores clicks completely: there is no toggle and no event.
			if (IsHeaderEnabled)
			{
				// With HeaderAutoExpand off, the click still raises Header_Clicked, but expanding
				// is left to the handlers. Flipping Expanded here also goes through the
				// property-changing callback, which starts the icon rotation.
				if (HeaderAutoExpand)
				{
					Expanded = !Expanded;
				}

				Header_Clicked?.Invoke(this, e);
			}
		}
	}
}
