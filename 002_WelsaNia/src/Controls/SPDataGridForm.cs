using Newtonsoft.Json;
using SPMobile.Globals;
using SPMobile.Models;
using WelsaNia.Resources;
using WelsaNia.Services;
using WelsaNia.Views;
using WelsaNia.Views.MainView.Main;
using SPMobile.WebServices;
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
