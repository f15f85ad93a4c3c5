// Stand-in for Syncfusion.XForms.TabView (assembly Syncfusion.SfTabView.XForms): a tab view whose
// SfTabItems are its content. It draws no header strip: it keeps its items and settings, lays out
// only the selected item, and raises SelectionChanged when SelectedIndex changes. Also holds the
// Syncfusion.SfTabView namespace that DashboardView imports.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    [ContentProperty(nameof(Items))]
    public class SfTabView : Layout<SfTabItem>
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), -1, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SfTabView)bindable).OnSelectedIndexChanged());

        public static readonly BindableProperty VisibleHeaderCountProperty =
            BindableProperty.Create(nameof(VisibleHeaderCount), typeof(int), typeof(SfTabView), -1);

        public static readonly BindableProperty TabHeaderBackgroundColorProperty =
            BindableProperty.Create(nameof(TabHeaderBackgroundColor), typeof(Color), typeof(SfTabView), Color.Default);

        SelectionIndicatorSettings selectionIndicatorSettings;

        public IList<SfTabItem> Items => Children;

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public int VisibleHeaderCount
        {
            get => (int)GetValue(VisibleHeaderCountProperty);
            set => SetValue(VisibleHeaderCountProperty, value);
        }

        public Color TabHeaderBackgroundColor
        {
            get => (Color)GetValue(TabHeaderBackgroundColorProperty);
            set => SetValue(TabHeaderBackgroundColorProperty, value);
        }

        /// <summary>
        /// TabHeaderPosition, ContentTransitionDuration, TabHeight and EnableSwiping are only
        /// stored here and change nothing, while in Syncfusion they place, size, animate and swipe
        /// the tabs.
        /// </summary>
        public TabHeaderPosition TabHeaderPosition { get; set; }
        public double ContentTransitionDuration { get; set; }
        public double TabHeight { get; set; }
        public bool EnableSwiping { get; set; }

        public SelectionIndicatorSettings SelectionIndicatorSettings
        {
            get => selectionIndicatorSettings;
            set
            {
                if (selectionIndicatorSettings != null)
                    selectionIndicatorSettings.Parent = null;
                selectionIndicatorSettings = value;
                if (selectionIndicatorSettings != null)
                    selectionIndicatorSettings.Parent = this;
            }
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
        /// <summary>
        /// Never raised in this stub; the Syncfusion control raises it when a tab header is tapped.
        /// </summary>
        public event EventHandler<TabItemTappedEventArgs> TabItemTapped;

        void OnSelectedIndexChanged()
        {
            InvalidateLayout();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            for (int i = 0; i < Children.Count; i++)
                LayoutChildIntoBoundingRegion(Children[i], i == SelectedIndex ? new Rectangle(x, y, width, height) : new Rectangle(x, y, 0, 0));
        }
    }

    public class SfTabItem : ContentView
    {
        View headerContent;

        public View HeaderContent
        {
            get => headerContent;
            set
            {
                if (headerContent != null)
                    headerContent.Parent = null;
                headerContent = value;
                if (headerContent != null)
                    headerContent.Parent = this;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (headerContent != null)
                SetInheritedBindingContext(headerContent, BindingContext);
        }
    }

    public class SelectionIndicatorSettings : Element
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(SelectionIndicatorSettings), Color.Default);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public SelectionIndicatorPosition Position { get; set; }
        public double AnimationDuration { get; set; }
        public double StrokeThickness { get; set; }
    }

    public enum SelectionIndicatorPosition { Top, Bottom }

    public enum TabHeaderPosition { Top, Bottom }

    public enum TabDisplayMode { Text, ImageWithText }

    /// <summary>
    /// Carries no data in this stub, unlike Syncfusion's, which gives the newly selected index.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
    }

    public class TabItemTappedEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}

namespace Syncfusion.SfTabView
{
    /// <summary>Only the namespace is imported by the app (DashboardView); nothing of it is called.</summary>
    public static class SfTabViewNamespaceStandIn
    {
    }
}
