using System.Collections.Generic;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using WelsaNia.Controls;
using WelsaNia.Locales;
using WelsaNia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelsaNia.Views.Main.Contact
{
	public partial class ContactView : ContentView
	{
		private sealed partial class ContactTemplate
		{
			// The chain of ancestors, nearest first, searched for static resources, and the view
			// whose handlers the card's taps call.
			internal object[] parentValues;
			internal ContactView root;

			internal object LoadDataTemplate()
			{
				var rootLayout = new StackLayout
				{
					Padding = new Thickness(0.0),
					Spacing = 0.0
				};
				NameScope.SetNameScope(rootLayout, new NameScope());

				var contentLayout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(0.0),
					Spacing = 5.0
				};

				var headerLayout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal,
					Spacing = 5.0
				};

				var avatarGrid = new Grid
				{
					Padding = new Thickness(0.0)
				};

				var avatarCircle = new BoxView
				{
					HeightRequest = 70.0,
					WidthRequest = 70.0,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					CornerRadius = new CornerRadius(35.0)
				};
				avatarCircle.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightColor");
				avatarGrid.Children.Add(avatarCircle);

				var avatarText = new SPMLabel();
				avatarText.SetBinding(SPMLabel.TextProperty, new Binding("Title", converter: (IValueConverter)GetStaticResource("AvatarTextConverter")));
				avatarText.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
				avatarText.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
				avatarText.SetValue(Label.FontSizeProperty, 35.0);
				avatarGrid.Children.Add(avatarText);

				var avatarImage = new SvgCachedImage
				{
					InputTransparent = true,
					VerticalOptions = LayoutOptions.Center,
					Aspect = Aspect.AspectFill,
					BackgroundColor = Color.Transparent
				};
				avatarImage.SetBinding(CachedImage.SourceProperty, new Binding("Image", converter: (IValueConverter)GetStaticResource("ImageWebResourceConverter")));
				avatarImage.WidthRequest = 80.0;
				avatarImage.HeightRequest = 80.0;
				avatarGrid.Children.Add(avatarImage);
				headerLayout.Children.Add(avatarGrid);

				var detailsGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					RowSpacing = 1.0
				};
				for (int row = 0; row < 7; row++)
				{
					detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				}

				var titleLabel = new SPMLabel();
				Grid.SetColumn(titleLabel, 0);
				Grid.SetRow(titleLabel, 0);
				titleLabel.SetBinding(SPMLabel.TextProperty, new Binding("Title"));
				titleLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Medium", source: Constants.Current));
				detailsGrid.Children.Add(titleLabel);

				var subtitleLabel = new SPMLabel();
				Grid.SetColumn(subtitleLabel, 0);
				Grid.SetRow(subtitleLabel, 1);
				subtitleLabel.SetBinding(SPMLabel.TextProperty, new Binding("Subtitle"));
				subtitleLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: Constants.Current));
				detailsGrid.Children.Add(subtitleLabel);

				var emailLabel = new SPMLabel();
				Grid.SetColumn(emailLabel, 0);
				Grid.SetRow(emailLabel, 2);
				emailLabel.SetBinding(SPMLabel.TextProperty, new Binding("Email"));
				emailLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
				emailLabel.SetValue(Label.TextDecorationsProperty, TextDecorations.Underline);
				emailLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: Constants.Current));
				var emailTap = new TapGestureRecognizer();
				emailTap.Tapped += root.Mail_Click;
				emailLabel.GestureRecognizers.Add(emailTap);
				detailsGrid.Children.Add(emailLabel);

				var phoneLabel = new SPMLabel();
				Grid.SetColumn(phoneLabel, 0);
				Grid.SetRow(phoneLabel, 3);
				phoneLabel.SetBinding(SPMLabel.TextProperty, new Binding("Phone"));
				phoneLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
				phoneLabel.SetValue(Label.TextDecorationsProperty, TextDecorations.Underline);
				phoneLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Normal", source: Constants.Current));
				var phoneTap = new TapGestureRecognizer();
				phoneTap.Tapped += root.Phone_Click;
				phoneLabel.GestureRecognizers.Add(phoneTap);
				detailsGrid.Children.Add(phoneLabel);

				detailsGrid.Children.Add(CreateLinkLabel(4, "Link1"));
				detailsGrid.Children.Add(CreateLinkLabel(5, "Link2"));
				detailsGrid.Children.Add(CreateLinkLabel(6, "Link3"));

				headerLayout.Children.Add(detailsGrid);
				contentLayout.Children.Add(headerLayout);

				var responsibleLayout = new StackLayout();
				responsibleLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding(
					"BindingContext.PostBox.Contacts",
					converter: (IValueConverter)GetStaticResource("ListCountIsMore"),
					converterParameter: "1",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContactView))));
				responsibleLayout.Padding = new Thickness(0.0);
				responsibleLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
				responsibleLayout.VerticalOptions = LayoutOptions.FillAndExpand;

				var responsibleTitle = new SPMLabel();
				responsibleTitle.SetBinding(SPMLabel.TextProperty, new Binding(
					"Locales",
					converter: (IValueConverter)GetStaticResource("LocalesConverter"),
					converterParameter: "Andere.MessageExchange.Zuständig_für",
					source: StringLocator.Current));
				responsibleTitle.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: Constants.Current));
				responsibleLayout.Children.Add(responsibleTitle);

				var subjectsLayout = new StackLayout();
				subjectsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ResponsibleSubjects", converter: (IValueConverter)GetStaticResource("ListIsEmptyBooleanConverter")));
				subjectsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ResponsibleSubjects"));
				subjectsLayout.Padding = new Thickness(0.0);
				subjectsLayout.Spacing = 2.0;

				var subjectTemplate = new DataTemplate();
				var subjectTemplateLoader = new ResponsibleSubjectTemplate();
				var templateParents = new object[parentValues.Length + 5];
				System.Array.Copy(parentValues, 0, templateParents, 5, parentValues.Length);
				templateParents[0] = subjectTemplate;
				templateParents[1] = subjectsLayout;
				templateParents[2] = responsibleLayout;
				templateParents[3] = contentLayout;
				templateParents[4] = rootLayout;
				subjectTemplateLoader.parentValues = templateParents;
				subjectTemplateLoader.root = root;
				((IDataTemplate)subjectTemplate).LoadTemplate = subjectTemplateLoader.LoadDataTemplate;
				subjectsLayout.SetValue(BindableLayout.ItemTemplateProperty, subjectTemplate);

				responsibleLayout.Children.Add(subjectsLayout);
				contentLayout.Children.Add(responsibleLayout);
				rootLayout.Children.Add(contentLayout);
				return rootLayout;
			}

			private SPMLabel CreateLinkLabel(int row, string linkPath)
			{
				var linkLabel = new SPMLabel();
				Grid.SetColumn(linkLabel, 0);
				Grid.SetRow(linkLabel, row);
				linkLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(linkPath, converter: (IValueConverter)GetStaticResource("IsNotNullBooleanConverter")));
				linkLabel.SetBinding(SPMLabel.ValueProperty, new Binding(linkPath + ".Url"));
				linkLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
				linkLabel.SetValue(Label.TextDecorationsProperty, TextDecorations.Underline);
				linkLabel.SetBinding(SPMLabel.TextProperty, new Binding(linkPath + ".Display"));
				var linkTap = new TapGestureRecognizer();
				linkTap.Tapped += root.Link_Click;
				linkLabel.GestureRecognizers.Add(linkTap);
				return linkLabel;
			}

			private object GetStaticResource(string key)
			{
				object value;
				foreach (object parent in parentValues)
				{
					if (parent is VisualElement element && element.Resources.TryGetValue(key, out value))
						return value;
					if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out value))
						return value;
				}
				if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
					return value;
				throw new KeyNotFoundException("StaticResource not found for key " + key);
			}
		}

		/// <summary>
		/// One row of a contact's responsible subjects: the subject's title and path, small.
		/// </summary>
		private sealed partial class ResponsibleSubjectTemplate
		{
			internal object[] parentValues;
			internal ContactView root;

			internal object LoadDataTemplate()
			{
				var rowLayout = new StackLayout
				{
					Padding = new Thickness(0.0),
					Spacing = 5.0
				};
				NameScope.SetNameScope(rowLayout, new NameScope());

				var textLayout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Spacing = 5.0
				};

				var titleLabel = new SPMLabel();
				titleLabel.SetBinding(SPMLabel.TextProperty, new Binding("Title"));
				titleLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: Constants.Current));
				textLayout.Children.Add(titleLabel);

				var pathLabel = new SPMLabel();
				pathLabel.SetBinding(SPMLabel.TextProperty, new Binding("Path"));
				pathLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize_Micro", source: Constants.Current));
				textLayout.Children.Add(pathLabel);

				rowLayout.Children.Add(textLayout);
				return rowLayout;
			}
		}
	}
}
