/*
 * Calls the server's notification endpoints through the shared WebClient. One GET lists
 * notifications, and four overloads of MarkNotificationAsRead POST with no body to different
 * routes: one notification by id, all notifications, all of one reference type, or those tied to
 * one resource. Every URI starts from Constants.Current.BaseUrl plus the notification path.
 */
using NorbeRio;
using WelsaNia.Resources;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace WelsaNia.Web.Services
{
	public class NotificationService
	{
		private readonly WebClient _webClient;
		private string _notificationControllerPath => "/api/Notification";

		public NotificationService(WebClient webclient)
		{
			_webClient = webclient;
		}

		public async Task<IEnumerable<Notification>> GetNotifications(CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_notificationControllerPath}";
			return await _webClient.GetAsync<IEnumerable<Notification>>(requestUri, cancellationToken);
		}

		public async Task MarkNotificationAsRead(int notificationId, CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_notificationControllerPath}/read/{notificationId}";
			// The cast gives the null body the HttpContent type; everything the server needs
			// travels in the route.
			await _webClient.PostAsync(requestUri, (HttpContent)null, cancellationToken);
		}

		public async Task MarkNotificationAsRead(CancellationToken cancellationToken = default)
		{
			string requestUri = $"{Constants.Current.BaseUrl}{_notificationControllerPath}/readall";
			await _webClient.PostAsync(requestUri, (HttpContent)null, cancellationToken);
		}

		public async Task MarkNotificationAsRead(Notification.NotificationReferenceType type, CancellationToken cancellationToken = default)
		{
			// The enum is written by name via ToString, so renaming a NotificationReferenceType
			// member changes the URI the server has to match.
			string requestUri = $"{Constants.Current.BaseUrl}{_notificationControllerPath}/readalloftype/" + type.ToString();
			await _webClient.PostAsync(requestUri, (HttpContent)null, cancellationToken);
		}

		public async Task MarkNotificationAsRead(Notification.NotificationReferenceType type, int id, CancellationToken cancellationToken = default)
		{
			// The route carries both the reference type name and the resource id, e.g.
			// /readbyresourceid/{type}/42 for id 42.
			string requestUri = $"{Constants.Current.BaseUrl}{_notificationControllerPath}/readbyresourceid/{type.ToString()}/{id}";
			await _webClient.PostAsync(requestUri, (HttpContent)null, cancellationToken);
		}
	}
}
