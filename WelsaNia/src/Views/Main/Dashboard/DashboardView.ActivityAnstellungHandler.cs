/*
 * Handles a tap on an employment entry in the dashboard. It ignores the tap while work is pending,
 * collapses the list, and copies the entry's title, subtitle and icon into the view model's
 * Anstellung. It then raises a change for SelectedAnstellung and loads the full record by ID on
 * the main thread. Errors go to the app's exception handler, and the loading flag is cleared at
 * the end.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using WelsaNia.Controls;
using WelsaNia.Resources;
using SPMobile.ViewModels.Main.Dashboard;
using NorbeRio;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Main.Dashboard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DashboardView : ContentView
	{
		/// <summary>
		/// Defaults to true.
		/// </summary>
		public static readonly BindableProperty IsBusinessCaseCarouselViewProperty =
			BindableProperty.Create(nameof(IsBusinessCaseCarouselView), typeof(bool), typeof(DashboardView), true);

		/// <summary>
		/// Defaults to false and binds two-way, so changes made by the view flow back to the bound
		/// source.
		/// </summary>
		public static readonly BindableProperty IsBusinessCaseViewChangeableProperty =
			BindableProperty.Create(nameof(IsBusinessCaseViewChangeable), typeof(bool), typeof(DashboardView), false, BindingMode.TwoWay);


		private async void ActivityAnstellung_OnClicked(object sender, EventArgs e)
		{
			// Re-entry guard: taps while busy or mid-load are dropped.
			if (ViewModel.IsBusy || AnstellungIsLoading) return;
			if (!(sender is SPContent container) || !(container.BindingContext is Anstellung anstellung)) return;
			AnstellungIsLoading = true;
			AnstellungenView.Expanded = false;
			var anstID = anstellung.AnstID;
			// The load runs on the main thread and this await completes when LoadAnstellung finishes;
			// AnstellungIsLoading marks completion.
			await MainThread.InvokeOnMainThreadAsync(async () =>
			{
				try
				{
					// Display fields are set before loading, so the header shows the selection
					// right away.
					ViewModel.Anstellung.Titel = anstellung.Titel;
					ViewModel.Anstellung.Subtitel = anstellung.Subtitel;
					ViewModel.Anstellung.Icon = anstellung.Icon;
					OnPropertyChanged(nameof(SelectedAnstellung));
					await ViewModel.LoadAnstellung(anstID, true);
				}
				catch (Exception exception)
				{
					await App.Current.HandleException(exception);
				}
				// Reached after a success or a handled exception, which unblocks later taps.
				AnstellungIsLoading = false;
			});
		}
	}
}
