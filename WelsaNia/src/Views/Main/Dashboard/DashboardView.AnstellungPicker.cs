/*
 * Loads the dashboard's XAML layout on construction, and when the employment control is clicked,
 * opens a fresh selection page modally with animation.
 */
using SPiBaseDesktopEntities.BaseClasses;
using WelsaNia.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Dashboard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DashboardView
	{
		#region PROPERTIES



		#endregion

		#region CONSTRUCTORS

		public DashboardView()
		{
			this.InitializeComponent();
		}

		#endregion

		#region METHODEN

		private void Anstellung_Clicked(object sender, EventArgs e)
		{
			MultipleAnstellungenAuswahl page = new MultipleAnstellungenAuswahl();

			// The push is not awaited, so the handler returns before the modal page has appeared.
			Navigation.PushModalAsync(page, true);
		}
		
		#endregion
	}
}
