using Newtonsoft.Json;
using WelsaNia.Resources;
using WelsaNia.Services;
using WelsaNia.Views;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Controls
{
	public partial class SPDataGridForm : ContentView
	{
	}
}
