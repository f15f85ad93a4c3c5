/*
 * A popup view that shows a title, a message and up to three buttons (yes, no, cancel). Each
 * button is described by an ActionPopupItem. Clicking a button runs that item's Action and then
 * calls Tools.Popup.Dismiss if the item's ClosePopup flag is set. The colors are linked to
 * application resource keys, so they follow theme changes. The cancel property computes a fallback
 * item from the yes and no properties, so changes to either of those also raise change
 * notification for cancel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelsaNia.Controls;
using WelsaNia.Tools;

namespace WelsaNia.Views.Popup
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class DialogPopup : ContentView
  {
    #region Bindable
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(DialogPopup), null, defaultBindingMode: BindingMode.OneWay);

    public string Title
    {
      get => (string)GetValue(TitleProperty);
      set => SetValue(TitleProperty, value);
    }

    public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(DialogPopup), null, defaultBindingMode: BindingMode.OneWay);

    public string Message
    {
      get => (string)GetValue(MessageProperty);
      set => SetValue(MessageProperty, value);
    }

    public static readonly BindableProperty ButtonTextYesProperty = BindableProperty.Create(nameof(ButtonActionItemYes), typeof(ActionPopupItem), typeof(DialogPopup), null, defaultBindingMode: BindingMode.OneWay, propertyChanged: ButtonActionItem_PropertyChanged);
    
    public ActionPopupItem ButtonActionItemYes
    {
      get => (ActionPopupItem)GetValue(ButtonTextYesProperty);
      set => SetValue(ButtonTextYesProperty, value);
    }

    public static readonly BindableProperty ButtonTextNoProperty = BindableProperty.Create(nameof(ButtonActionItemNo), typeof(ActionPopupItem), typeof(DialogPopup), null, defaultBindingMode: BindingMode.OneWay, propertyChanged: ButtonActionItem_PropertyChanged);

    public ActionPopupItem ButtonActionItemNo
    {
      get => (ActionPopupItem)GetValue(ButtonTextNoProperty);
      set => SetValue(ButtonTextNoProperty, value);
    }

    /// <summary>
    /// Both the yes and no properties register this callback. The cancel getter reads them, so
    /// bindings must re-read cancel whenever either one changes. For example, setting yes from null
    /// to an item makes a fallback cancel item go away.
    /// </summary>
    private static void ButtonActionItem_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
      if (bindable is DialogPopup popup)
      {
        popup.OnPropertyChanged(nameof(ButtonActionItemCancel));
      }
    }

    /// <summary>
    /// Unlike yes and no, this property has no callback. Setting it raises only its own change
    /// notification.
    /// </summary>
    public static readonly BindableProperty ButtonTextCancelProperty = BindableProperty.Create(nameof(ButtonActionItemCancel), typeof(ActionPopupItem), typeof(DialogPopup), null, defaultBindingMode: BindingMode.OneWay);
    
    public ActionPopupItem ButtonActionItemCancel
    {
      get
      {
        ActionPopupItem thisCancel = (ActionPopupItem)GetValue(ButtonTextCancelProperty);
        // If yes, no and the stored cancel value are all null, the getter returns a new item built
        // from (null, null, true) on every read. That item is never stored, so each read gives a
        // separate instance. Otherwise the stored value is returned, which may be null.
        return ButtonActionItemYes == null && ButtonActionItemNo == null && thisCancel == null ? new ActionPopupItem(null, null, true) : thisCancel;
      }
      set => SetValue(ButtonTextCancelProperty, value);
    }

    #region HeaderBackgroundColor
    /// <summary>
    /// The new Color() default is replaced during construction by SetDynamicColors, which links
    /// this property to a resource key.
    /// </summary>
    public static readonly BindableProperty HeaderBackgroundColorProperty = BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(DialogPopup), new Color(), defaultBindingMode: BindingMode.OneWay);

    public Color HeaderBackgroundColor
    {
      get => (Color)GetValue(HeaderBackgroundColorProperty);
      set => SetValue(HeaderBackgroundColorProperty, value);
    }
    #endregion


    #region HeaderTextColorProperty
    public static readonly BindableProperty HeaderTextColorProperty = BindableProperty.Create(nameof(HeaderTextColor), typeof(Color), typeof(DialogPopup), new Color(), defaultBindingMode: BindingMode.OneWay);

    public Color HeaderTextColor
    {
      get => (Color)GetValue(HeaderTextColorProperty);
      set => SetValue(HeaderTextColorProperty, value);
    }
    #endregion


    #region ContentBackgroundColorProperty
    public static readonly BindableProperty ContentBackgroundColorProperty = BindableProperty.Create(nameof(ContentBackgroundColor), typeof(Color), typeof(DialogPopup), new Color(), defaultBindingMode: BindingMode.OneWay);

    public Color ContentBackgroundColor
    {
      get => (Color)GetValue(ContentBackgroundColorProperty);
      set => SetValue(ContentBackgroundColorProperty, value);
    }
    #endregion

    #region ContentTextColor
    public static readonly BindableProperty ContentTextColorProperty = BindableProperty.Create(nameof(ContentTextColor), typeof(Color), typeof(DialogPopup), new Color(), defaultBindingMode: BindingMode.OneWay);

    public Color ContentTextColor
    {
      get => (Color)GetValue(ContentTextColorProperty);
      set => SetValue(ContentTextColorProperty, value);
    }
    #endregion
    #endregion

    public DialogPopup()
    {
      InitializeComponent();
      // SetDynamicColors runs in both constructors, so every instance has its colors linked before
      // any other property is set.
      SetDynamicColors();
    }

    public DialogPopup(string titel, string message, ActionPopupItem yes = null, ActionPopupItem no = null, ActionPopupItem cancel = null)
    {
      InitializeComponent();
      SetDynamicColors();
      Title = titel;
      Message = message;
      ButtonActionItemYes = yes;
      ButtonActionItemNo = no;
      // Cancel is assigned last, after yes and no. If all three are null, the stored value is
      // null, but the getter still produces the fallback item.
      ButtonActionItemCancel = cancel;
    }

    /// <summary>
    /// SetDynamicResource links each property to a key in the resource dictionaries. When an entry
    /// changes, the property updates with it. If a key is missing, the property keeps its default
    /// color.
    /// </summary>
    void SetDynamicColors()
    {
      SetDynamicResource(HeaderBackgroundColorProperty, "LightColor");
      SetDynamicResource(HeaderTextColorProperty, "TextColorDark");
      SetDynamicResource(ContentBackgroundColorProperty, "BackgroundColor");
      SetDynamicResource(ContentTextColorProperty, "TextColorDark");
    }

    /// <summary>
    /// The item's Action runs first, while the popup is still shown. The dismiss check comes after
    /// it. A null Action is skipped, but the item itself is dereferenced.
    /// </summary>
    void Yes_Clicked(object sender, EventArgs e)
    {
      ButtonActionItemYes.Action?.Invoke();
      if (ButtonActionItemYes.ClosePopup)
        Tools.Popup.Dismiss();
    }

    void No_Clicked(object sender, EventArgs e)
    {
      ButtonActionItemNo.Action?.Invoke();
      if (ButtonActionItemNo.ClosePopup)
        Tools.Popup.Dismiss();
    }

    /// <summary>
    /// This reads the property through its getter, so it may read the fallback item. Each of these
    /// reads can then return a different new instance.
    /// </summary>
    void Close_Clicked(object sender, EventArgs e)
    {
      ButtonActionItemCancel.Action?.Invoke();
      if (ButtonActionItemCancel.ClosePopup)
        Tools.Popup.Dismiss();
    }
  }
}
