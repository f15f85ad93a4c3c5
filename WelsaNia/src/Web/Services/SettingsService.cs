/*
 * Drives the server's settings editors and their step-by-step wizards through the shared
 * WebClient. GetSettingsEditors lists the editors, and StartWizard opens a wizard for a settings
 * type. The returned WizardEditorBase is then moved forward or back with GetNextWizardStep and
 * GetPreviousWizardStep. Both need the same settingsType and the wizard's Guid, so they only make
 * sense after StartWizard has produced a wizard.
 */
using NorbeRio;
using WelsaNia.Extensions;
using WelsaNia.Resources;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using NorbeRio.Identity;
using System.Collections.Generic;
using NorbeRio.Identity.Settings;
using NorbeRio.Internal.Wizard;

namespace WelsaNia.Web.Services
{
	public class SettingsService
	{
		private readonly WebClient _webClient;
		private string _settingsControllerPath => "/api/Settings";

		public SettingsService(WebClient webclient)
		{
			_webClient = webclient;
		}

		public async Task<IEnumerable<SettingsEditor>> GetSettingsEditors(CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_settingsControllerPath}/editors";
			return await _webClient.GetAsync<IEnumerable<SettingsEditor>>(requestUri, cancellationToken);
		}

		public async Task<WizardEditorBase> StartWizard(string settingsType, CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_settingsControllerPath}/{settingsType}/startwizard";
			// Starting a wizard sends no body; settingsType in the path alone selects which wizard
			// is opened.
			return await _webClient.PostAsync<WizardEditorBase>(requestUri, (HttpContent)null, cancellationToken);
		}

		public async Task<WizardEditorBase> GetNextWizardStep(string settingsType, Guid wizardId, DataForm input, CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_settingsControllerPath}/{settingsType}/{wizardId}/next";
			// Only the forward step posts the current form values, serialized by GetPostContent;
			// going back sends none.
			return await _webClient.PostAsync<WizardEditorBase>(requestUri, input.GetPostContent(true, true), cancellationToken);
		}

		public async Task<WizardEditorBase> GetPreviousWizardStep(string settingsType, Guid wizardId, CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_settingsControllerPath}/{settingsType}/{wizardId}/back";
			return await _webClient.PostAsync<WizardEditorBase>(requestUri, (HttpContent)null, cancellationToken);
		}
	}
}
