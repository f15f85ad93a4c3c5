/*
 * Builds in code the visual tree for one dashboard card and for each button inside it. A card is
 * an outer padded stack holding a shadowed frame with a titled content section. That section
 * stacks a header form, a form, a grid and a footer form, each shown only when its bound value is
 * not null, and then a list of group buttons. The buttons come from the bound "Children" after
 * DashboardFormConverter regroups them, and FormGroupTemplate draws each one. Both templates need
 * parentValues and root set before LoadDataTemplate runs: static resources are found through that
 * ancestor chain, and clicks go to the root view.
 */
using System;
using WelsaNia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelsaNia.Views.Main.Dashboard {
    public partial class DashboardView : ContentView {
        private sealed partial class DashboardCardTemplate {
            // The chain of ancestors, nearest first, searched for static resources, and the view
            // whose handlers the card calls.
            internal object[] parentValues;
            internal DashboardView root;

            /// <summary>
            /// Creates a new, unshared tree on each call. Objects are made from the outside in, but
            /// children are attached from the inside out at the end, and the outermost stack is
            /// returned.
            /// </summary>
            internal object LoadDataTemplate () {
                var stackLayout3 = new StackLayout ();
                // Each generated card gets its own name scope, so names registered inside one
                // instance cannot collide with those of another card.
                NameScope.SetNameScope (stackLayout3, new NameScope ());
                stackLayout3.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (10));
                stackLayout3.SetValue (StackLayout.SpacingProperty, 0d);

                var frame = new Frame ();
                frame.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (10));
                frame.SetValue (Frame.HasShadowProperty, true);
                frame.SetValue (Frame.CornerRadiusProperty, 3f);

                var stackLayout2 = new StackLayout ();
                stackLayout2.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (0));
                stackLayout2.SetValue (StackLayout.SpacingProperty, 0d);
                stackLayout2.SetValue (View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                stackLayout2.SetValue (View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);

                var sPContent = new SPContent ();
                sPContent.SetBinding (SPContent.HeaderTextProperty, new Binding ("Title"));
                sPContent.SetDynamicResource (SPContent.HeaderTextColorProperty, "TextColorDark");
                sPContent.SetValue (SPContent.HeaderIsTitleProperty, true);
                sPContent.SetValue (SPContent.HeaderSeparatorIsVisibleProperty, true);
                sPContent.SetValue (SPContent.IsHeaderEnabledProperty, false);
                sPContent.SetValue (SPContent.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                sPContent.SetValue (SPContent.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                sPContent.SetValue (SPContent.HeaderContentPaddingProperty, new Thickness (0, 10));
                sPContent.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (0));
                sPContent.SetValue (SPContent.ExpandableProperty, false);

                var stackLayout1 = new StackLayout ();
                stackLayout1.SetValue (View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                stackLayout1.SetValue (View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                stackLayout1.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (0));
                stackLayout1.SetValue (StackLayout.SpacingProperty, 10d);

                var sPDisplayForm = new SPDisplayForm ();
                // The converter is looked up at build time, so a missing IsNotNullBooleanConverter
                // makes the whole card fail with InvalidOperationException. The form is visible
                // exactly when the item's HeaderForm is not null.
                sPDisplayForm.SetBinding (VisualElement.IsVisibleProperty, new Binding ("HeaderForm", converter: (IValueConverter)FindStaticResource ("IsNotNullBooleanConverter")));
                sPDisplayForm.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (0));
                // DataForm is not bound directly: the trigger attaches the HeaderForm binding only
                // while the form is visible. So a null HeaderForm hides the form and never reaches
                // DataForm.
                sPDisplayForm.Triggers.Add (CreateVisibleTrigger (typeof (SPDisplayForm), SPDisplayForm.DataFormProperty, "HeaderForm"));
                stackLayout1.Children.Add (sPDisplayForm);

                var sPDisplayForm1 = new SPDisplayForm ();
                sPDisplayForm1.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Form", converter: (IValueConverter)FindStaticResource ("IsNotNullBooleanConverter")));
                sPDisplayForm1.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (0));
                // Same visibility-gated pattern as the header form, driven by the item's "Form".
                sPDisplayForm1.Triggers.Add (CreateVisibleTrigger (typeof (SPDisplayForm), SPDisplayForm.DataFormProperty, "Form"));
                stackLayout1.Children.Add (sPDisplayForm1);

                var sPDataGridForm = new SPDataGridForm ();
                sPDataGridForm.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Grid", converter: (IValueConverter)FindStaticResource ("IsNotNullBooleanConverter")));
                sPDataGridForm.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (0));
                // The grid uses the same gating, but the trigger targets DataGridProperty instead
                // of DataFormProperty.
                sPDataGridForm.Triggers.Add (CreateVisibleTrigger (typeof (SPDataGridForm), SPDataGridForm.DataGridProperty, "Grid"));
                stackLayout1.Children.Add (sPDataGridForm);

                var sPDisplayForm2 = new SPDisplayForm ();
                sPDisplayForm2.SetBinding (VisualElement.IsVisibleProperty, new Binding ("FooterForm", converter: (IValueConverter)FindStaticResource ("IsNotNullBooleanConverter")));
                sPDisplayForm2.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (0));
                sPDisplayForm2.Triggers.Add (CreateVisibleTrigger (typeof (SPDisplayForm), SPDisplayForm.DataFormProperty, "FooterForm"));
                stackLayout1.Children.Add (sPDisplayForm2);

                var stackLayout = new StackLayout ();
                // Each element produced by DashboardFormConverter from "Children" (with parameter
                // "GroupByButtonTitle") becomes one FormGroupTemplate button. The button binds its
                // header to that element's Key.
                stackLayout.SetBinding (BindableLayout.ItemsSourceProperty, new Binding ("Children", converter: (IValueConverter)FindStaticResource ("DashboardFormConverter"), converterParameter: "GroupByButtonTitle"));
                stackLayout.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (0));
                stackLayout.SetValue (StackLayout.SpacingProperty, 0d);

                var itemTemplate = new FormGroupTemplate ();
                var dataTemplate = new DataTemplate (itemTemplate.LoadDataTemplate);
                // The inner chain is this card's seven new objects, nearest first, followed by the
                // card's own chain. For example, an incoming chain of 2 gives 9 slots. Array.Copy
                // fills slots 7 and 8, and slots 0 to 6 are then set from the DataTemplate outward
                // to stackLayout3.
                var itemParents = new object[parentValues.Length + 7];
                Array.Copy (parentValues, 0, itemParents, 7, parentValues.Length);
                // The DataTemplate is not a VisualElement, so FindStaticResource skips it. It
                // still occupies slot 0.
                itemParents[0] = dataTemplate;
                itemParents[1] = stackLayout;
                itemParents[2] = stackLayout1;
                itemParents[3] = sPContent;
                itemParents[4] = stackLayout2;
                itemParents[5] = frame;
                itemParents[6] = stackLayout3;
                itemTemplate.parentValues = itemParents;
                // The item template subscribes every button to root's click handler, so root has
                // to be assigned here before the DataTemplate is ever invoked.
                itemTemplate.root = root;
                stackLayout.SetValue (BindableLayout.ItemTemplateProperty, dataTemplate);
                stackLayout1.Children.Add (stackLayout);

                // Assembly runs from the inside out: the content column goes into the section, the
                // section into its stack, that stack into the frame, and the frame into the
                // returned outer stack.
                sPContent.SetValue (SPContent.ContentProperty, stackLayout1);
                stackLayout2.Children.Add (sPContent);
                frame.SetValue (ContentView.ContentProperty, stackLayout2);
                stackLayout3.Children.Add (frame);
                return stackLayout3;
            }

            /// <summary>
            /// Makes a trigger that watches the element's own IsVisible and compares it with
            /// "True". While it matches, the setter applies a binding to the given path on the
            /// target property. When it stops matching, the trigger's setter no longer applies, so
            /// the property loses that binding.
            /// </summary>
            private static DataTrigger CreateVisibleTrigger (Type targetType, BindableProperty property, string path) {
                var dataTrigger = new DataTrigger (targetType) {
                    Binding = new Binding ("IsVisible", source: RelativeBindingSource.Self),
                    Value = "True"
                };
                dataTrigger.Setters.Add (new Setter { Property = property, Value = new Binding (path) });
                return dataTrigger;
            }

            /// <summary>
            /// Searches parentValues in order, nearest first, and checks only elements that are
            /// VisualElements, so the nearest definition of a duplicated key wins. Application
            /// resources are the fallback. If both fail, or if there is no current Application, it
            /// throws instead of returning null.
            /// </summary>
            private object FindStaticResource (string key) {
                foreach (var parent in parentValues) {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue (key, out var value))
                        return value;
                }
                var application = Application.Current;
                if (application != null && application.Resources != null && application.Resources.TryGetValue (key, out var applicationValue))
                    return applicationValue;
                throw new InvalidOperationException ($"StaticResource not found for key {key}");
            }
        }

        /// <summary>
        /// One button of a dashboard card: a group of child forms sharing a button title (Key),
        /// which opens them through DashboardForm_Clicked.
        /// </summary>
        private sealed partial class FormGroupTemplate {
            internal object[] parentValues;
            /// <summary>
            /// Must be non-null before LoadDataTemplate runs, because subscribing the click handler
            /// dereferences it.
            /// </summary>
            internal DashboardView root;

            /// <summary>
            /// Builds one button-like section for a single group element and returns it as the
            /// template's root.
            /// </summary>
            internal object LoadDataTemplate () {
                var sPContent = new SPContent ();
                // Gives each generated button its own name scope, as the card template does.
                NameScope.SetNameScope (sPContent, new NameScope ());
                // Value receives the whole group element (path "."), not a single property of it.
                sPContent.SetBinding (SPContent.ValueProperty, new Binding ("."));
                // Every generated button adds its own subscription to the same handler on the
                // owning DashboardView.
                sPContent.Header_Clicked += root.DashboardForm_Clicked;
                sPContent.SetBinding (SPContent.HeaderTextProperty, new Binding ("Key"));
                sPContent.SetDynamicResource (SPContent.HeaderTextColorProperty, "TextColorDark");
                sPContent.SetDynamicResource (SPContent.HeaderIconColorProperty, "PrimaryColor");
                sPContent.SetValue (SPContent.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                // This binding names an explicit source, so the size comes from Constants.Current
                // rather than from the group element that is the binding context.
                sPContent.SetBinding (SPContent.HeaderTextSizeProperty, new Binding ("FontSize_Normal", source: WelsaNia.Resources.Constants.Current));
                sPContent.SetValue (SPContent.HeaderIconProperty, Fonts.IconFontCode.ArrowRight);
                sPContent.SetValue (SPContent.HeaderIconIsVisibleProperty, true);
                sPContent.SetValue (SPContent.HeaderSeparatorIsVisibleProperty, true);
                sPContent.SetDynamicResource (SPContent.HeaderSeparatorColorProperty, "LightSeparatorColor");
                sPContent.SetValue (SPContent.ExpandableProperty, false);
                return sPContent;
            }
        }
    }
}
