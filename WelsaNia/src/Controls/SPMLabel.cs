/*
 * Label that shows either one icon glyph or text with a small set of inline tags (link, a, br,
 * report, businesscase) turned into spans. Setting Icon to anything but None replaces the
 * formatted text with a single glyph span. While Icon is None, setting Text parses the string into
 * spans: plain runs, line breaks, and underlined tappable spans for tags. Spans take their
 * TextColor, FontSize, FontAttributes and FontFamily from the label through bindings, so later
 * style changes reach text that has already been built. The label's font family is recomputed
 * whenever FontAttributes or IsTitle changes.
 */
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms;
using WelsaNia.Fonts;
using System;

// custom label class to show and include material design icons, and allow for span formatting like HTML
namespace WelsaNia.Controls
{
    public class SPMLabel : Label
    {
        static List<string> supportedTags = new List<string>() { "link", "a", "br", "report", "businesscase" };

        /// <summary>
        /// True when the text has "&lt;" directly followed by a supported tag name. For example,
        /// "see &lt;link id=3&gt;x&lt;/link&gt;" is true, and so is "&lt;brown" because it contains
        /// "&lt;br".
        /// </summary>
        public static bool HasActionText(string text) => !string.IsNullOrEmpty(text) && supportedTags.Any(x => text.Contains("<" + x));

        public string Name { get; set; }
        // initializer with the icon to show
        public SPMLabel( IconFontCode icon ) : base()
        {
            // Icon is assigned before the PropertyChanged handler is attached. The glyph span
            // chooses its own font family, but this constructor does not set the label's
            // FontFamily until FontAttributes or IsTitle changes.
            FontSize = WelsaNia.Resources.Constants.Current.FontSize_Normal;
            Icon = icon;
            this.SetDynamicResource( TextColorProperty, "TextColorDark" );
            PropertyChanged += (object o, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == nameof(FontAttributes) || e.PropertyName == nameof(IsTitle))
                {
                    FontFamily = WelsaNia.Fonts.Font.GetFontFamily(Icon, IsTitle, FontAttributes == FontAttributes.Bold);
                }
            };

        }

        // create empty label with icon empty, can be set later on
        public SPMLabel( )
        {
            FontSize = WelsaNia.Resources.Constants.Current.FontSize_Normal;
            this.SetDynamicResource( TextColorProperty, "TextColorDark" );
            // Icon is still None here, so the family is the plain text font for the current title
            // and bold settings.
            FontFamily = WelsaNia.Fonts.Font.GetFontFamily(Icon, IsTitle, FontAttributes == FontAttributes.Bold);
            PropertyChanged += (object o, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == nameof(FontAttributes) || e.PropertyName == nameof(IsTitle))
                {
                    FontFamily = WelsaNia.Fonts.Font.GetFontFamily(Icon, IsTitle, FontAttributes == FontAttributes.Bold);
                }
            };
        }

        /// <summary>
        /// Walks the string one character at a time, collecting plain text in sNormal and flushing
        /// it as a span before each tag or line break. Text with no supported tag becomes one span.
        /// </summary>
        private void SetFormattedText( string sText ) 
        {
            FormattedText = new FormattedString();
            if (!string.IsNullOrEmpty(sText) && supportedTags.Any(x => sText.Contains("<"+x))) 
            {
                // Resets VerticalOptions to the framework default whenever tagged text is parsed.
                VerticalOptions = (LayoutOptions)View.VerticalOptionsProperty.DefaultValue;
                string sNormal = string.Empty;
                for (int i = 0; i < sText.Length; i++) 
                {
                    try
                    {
                        char c = sText[i];
                        if (c == '<') 
                        {
                            // For example, "Hi<br>there": at '<' the index moves onto '>' and the
                            // loop's increment skips it. "Hi" and a newline are added as spans,
                            // then "there" is flushed at the last character.
                            if (sText.Length >= i + 4 && sText.Substring( i, 4 ) == "<br>") 
                            {
                                i += 3;
                                AddSpan(sNormal);
                                AddSpan(Environment.NewLine);
                                sNormal = string.Empty;
                                continue;
                            }

                            // Text before the '<' becomes its own span, even when no supported tag
                            // follows.
                            AddSpan( sNormal );
                            sNormal = string.Empty;
                            string sTag = string.Empty;
                            foreach (string sTagItem in supportedTags)
                            {
                                try
                                {
                                    // Tags are tried in list order. A Substring that would run
                                    // past the end throws; that throw is caught so the next tag is
                                    // tried.
                                    if (sText.Substring(i + 1, sTagItem.Length) == sTagItem)
                                    {
                                        sTag = sTagItem;
                                        break;
                                    }
                                }
                                catch (Exception ) { }
                            }
                            if (!string.IsNullOrEmpty(sTag)) 
                            {
                                // get attributes
                                string sArgs = string.Empty;
                                // Starts just after the tag name and gathers everything up to the
                                // next '>' as the attribute string.
                                int iArg = i + sTag.Length + 1;
                                while (sText[iArg] != '>') 
                                {
                                    sArgs += sText[iArg].ToString();
                                    iArg++;
                                }

                                Dictionary<string, string> tagAttributes = new Dictionary<string, string>();
                                // Attributes are split on spaces and then on '=', and surrounding
                                // double quotes are removed. For example, ` id="5"` yields id=5.
                                // Entries without '=' or with a repeated key throw and are
                                // skipped.
                                foreach (var arg in sArgs.Split(' ')) 
                                {
                                    try
                                    {
                                        if (!string.IsNullOrEmpty(arg))
                                        {
                                            string[] sAttr = arg.Split('=');
                                            if (sAttr[1].StartsWith("\"") && sAttr[1].EndsWith("\""))
                                                tagAttributes.Add(sAttr[0], sAttr[1].Substring(1, sAttr[1].Length - 2));
                                            else
                                                tagAttributes.Add(sAttr[0], sAttr[1]);
                                        }
                                    }
                                    catch (Exception ) { }
                                }

                                // move index over attributes
                                i = iArg + 1;

                                // get text to display in tag
                                string sTagText = string.Empty;
                                // With `<link id="5">Help</link>`, i starts at 'H' and stops at
                                // '<' of "</link>", so sTagText is "Help". Adding the name length
                                // plus 2 lands on the closing '>', which the loop increment then
                                // passes.
                                while ($"{sText[i]}{sText[i + 1]}" != "</") 
                                {
                                    sTagText += sText[i].ToString();
                                    i++;
                                }
                                // jump over tag
                                i += sTag.Length+2;

                                AddSpan( sTagText, sTag, tagAttributes );
                                sTag = string.Empty;
                                continue;
                            }

                            
                        }
                        // Reached for ordinary characters and for a '<' that starts no supported
                        // tag, so such a '<' stays visible as text.
                        sNormal += c.ToString();
                        if (i == sText.Length - 1) 
                        {
                            AddSpan( sNormal );
                            sNormal = string.Empty;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is reported to App Center Crashes. The spans built so far are
                        // dropped and the raw string is added as one span.
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        FormattedText = new FormattedString();
                        AddSpan(sText);
                    }
                    
                }
            }
            else 
            {
                AddSpan( sText );
            }
        }

        private void AddSpan( string text, string tag = null, Dictionary<string,string> tagAttributes = null ) 
        {
            // Under tail truncation every "\n" becomes a space, so a `<br>` break
            // (Environment.NewLine) shows as a space in that mode.
            if (text != null && text.Contains( "\n" ) && LineBreakMode == LineBreakMode.TailTruncation) 
            {
                text = text.Replace("\n", " ");
            }

            // BindingContext is the label itself. The FontFamily binding added below replaces this
            // initial family with the label's FontFamily.
            var span = new Span()
            {
                BindingContext = this,
                Text = text,
                TextColor = TextColor,
                FontSize = FontSize,
                FontFamily = WelsaNia.Fonts.Font.GetFontFamily(IconFontCode.None, IsTitle, FontAttributes == FontAttributes.Bold),
            };
            span.SetBinding(Span.TextColorProperty, new Binding(nameof(TextColor)));
            span.SetBinding(Span.FontSizeProperty, new Binding(nameof(FontSize)));
            span.SetBinding(Span.FontAttributesProperty, new Binding(nameof(FontAttributes)) );
            span.SetBinding(Span.FontFamilyProperty, new Binding(nameof(FontFamily)) );
            span.SetBinding(Span.TextDecorationsProperty, new Binding(nameof(TextDecorations)) );
            // A tag span gets a fixed underline instead of the bound decorations. The label stops
            // being input-transparent so taps reach the recognizer. Only link, report and
            // businesscase tags have tap actions.
            if (!string.IsNullOrEmpty(tag)) 
            {
                InputTransparent = false;
                span.RemoveBinding(Span.TextDecorationsProperty);
                span.TextDecorations = TextDecorations.Underline;
                TapGestureRecognizer tgr = new TapGestureRecognizer();
                tgr.Tapped += async (object ob, EventArgs ev) =>
                {
                    if (tag == "link" && tagAttributes.ContainsKey("id")) 
                    {
                        // The id attribute must parse as an int. The resource is loaded in the
                        // current language.
                        Tools.SPiResources.LoadResource(int.Parse(tagAttributes["id"]), WelsaNia.Resources.Constants.Current.Language);
                    }
                    else if (tag == "report" && tagAttributes.ContainsKey("name")) 
                    {
                        // Looks up the report by exact name in the current employment on the
                        // dashboard view. A missing employment or report list gives null, and then
                        // nothing happens.
                        var report = ViewModel.ViewModelLocator.Current.DashboardView.Anstellung?.ReportForms?.FirstOrDefault( x => x.Name == tagAttributes["name"] );
                        if (report != null) 
                        {
                            // A loading dialog covers the report load and is hidden once
                            // LoadReport completes.
                            Acr.UserDialogs.UserDialogs.Instance.ShowLoading(Locales.StringLocator.Current.T("Andere.Mobile.Dialog.Warten"), Acr.UserDialogs.MaskType.Clear);
                            await ViewModel.ViewModelLocator.Current.DashboardView.LoadReport( report );
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                        }
                    }
                    else if (tag == "businesscase" && tagAttributes.ContainsKey("name"))
                    {
                        var bCase = ViewModel.ViewModelLocator.Current.DashboardView.Anstellung?.BusinessCases?.FirstOrDefault(x => x.Name == tagAttributes["name"]);
                        if (bCase != null)
                        {
                            var page = new Views.Shared.BusinessCasePage();
                            // The modal page is pushed first and then initialized with the
                            // employment id and the business case name.
                            await App.Current.PushModal(page, true);
                            await page.Initialize(ViewModel.ViewModelLocator.Current.DashboardView.Anstellung.AnstID, bCase.Name);
                           
                        }
                    }
                };
                span.GestureRecognizers.Add(tgr);
            }

            FormattedText.Spans.Add( span );
        }

        // set and get functions to bind icon value to manage text setting and span creation
        private static void IconPropertyChanged( BindableObject bindable, object oldValue, object newValue ) {
            var label = bindable as SPMLabel;
            // None clears FormattedText completely, including any spans built earlier from Text.
            if (((IconFontCode) newValue) == IconFontCode.None) {
                label.FormattedText = null;
                return;
            }
            var sIconFontFamily = WelsaNia.Fonts.Font.GetFontFamily( (IconFontCode)newValue, label.IsTitle, label.FontAttributes == FontAttributes.Bold );
            // The glyph span binds colour, size and attributes to the label but keeps the icon
            // font family set here.
            Span FontAwesome = new Span()
            {
                BindingContext = label,
                Text = WelsaNia.Fonts.Font.GetFontIconCode( (IconFontCode)newValue ),
                FontFamily = sIconFontFamily,
                FontSize = label.FontSize
            };
            FontAwesome.SetBinding(Span.TextColorProperty, new Binding(nameof(TextColor)));
            FontAwesome.SetBinding(Span.FontSizeProperty, new Binding(nameof(FontSize)));
            FontAwesome.SetBinding(Span.FontAttributesProperty, new Binding(nameof(FontAttributes)) );

            // A new FormattedString replaces any earlier content, so an icon label shows only the
            // glyph.
            label.FormattedText = new FormattedString();
            label.FormattedText.Spans.Add(FontAwesome);
        }

        /// <summary>
        /// The default binding mode is TwoWay, so a binding on Icon also writes changes back to its
        /// source.
        /// </summary>
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create( propertyName: "Icon", returnType: typeof(IconFontCode), declaringType: typeof(SPMLabel), defaultValue: IconFontCode.None, defaultBindingMode: BindingMode.TwoWay, propertyChanged: IconPropertyChanged );

        public IconFontCode Icon {
            get { return (IconFontCode)GetValue( IconProperty ); }
            set { SetValue( IconProperty, value ); }
        }

        // set text explicitly on this label instead of the formatted text. Formatted text with icon and only text would look and behave weird so two labels are needed instead of one with formatted text
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create( propertyName: "Text", returnType: typeof(string), declaringType: typeof(SPMLabel), defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: TextPropertyChanged );

        /// <summary>
        /// Text is parsed into spans only while Icon is None. With an icon set, a new Text value is
        /// stored but does not change what is shown.
        /// </summary>
        private static void TextPropertyChanged( BindableObject bindable, object oldValue, object newValue ) 
        {

            var label = bindable as SPMLabel;
            if (label.Icon == IconFontCode.None) {
                // A non-string value arrives here as null and produces a single empty span.
                label.SetFormattedText(newValue as string);
            }
        }

        public string Text {
            get { return (string)GetValue( TextProperty ); }
            set { SetValue( TextProperty, value ); }
        }

        // value to show, can be string but also structs, enums, ints, etc.
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create("Value", typeof(object), typeof(SPMLabel), null, BindingMode.OneWay);

        public object Value {
            get { return GetValue( ValueProperty ); }
            set { SetValue( ValueProperty, value ); }
        }

        /// <summary>
        /// Changing IsTitle triggers the constructor's handler, which recomputes the label's
        /// FontFamily.
        /// </summary>
        public static readonly BindableProperty IsTitleProperty =
            BindableProperty.Create("IsTitle", typeof(bool), typeof(SPMLabel), false, BindingMode.OneWay );
        public bool IsTitle {
            get { return (bool)GetValue( IsTitleProperty ); }
            set { SetValue( IsTitleProperty, value ); }
        }

        public bool ClickableLinks { get; set; }
        public bool AllowHTML { get; set; } = true;
    }
}
