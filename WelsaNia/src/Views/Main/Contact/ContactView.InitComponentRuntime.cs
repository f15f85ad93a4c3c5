/*
 * Builds ContactView's visual content at runtime by loading the XAML associated with its type into
 * this instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Contact {
  ///<summary>XAML Class</summary>
  [XamlCompilation (XamlCompilationOptions.Compile)]
  [global::Xamarin.Forms.Xaml.XamlFilePathAttribute ("Views\\Main\\Contact\\ContactView.xaml")]
  public partial class ContactView : global::Xamarin.Forms.ContentView {
    private void __InitComponentRuntime () {
      // The type argument selects which XAML to load, and the parsed elements and property values
      // are applied onto this existing object.
      Extensions.LoadFromXaml (this, typeof(global::WelsaNia.Views.Main.Contact.ContactView));
    }
  }
}
