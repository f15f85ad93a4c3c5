/*
 * Client for the server's MessageExchange controller. It loads a post box and validates or sends
 * messages, either as a new subject or as a reply in an existing subject named by subjectId. The
 * two Validate/Send pairs are overloads: one posts to "/validate-new" and "/new", the other to
 * "/subject/{subjectId}/validate-new" and "/subject/{subjectId}/new". Validation posts JSON.
 * Sending uses multipart form data with attached files when the server is newer than
 * SP6_6_2_14192, and otherwise the same JSON body as validation.
 */
using Newtonsoft.Json;
using NorbeRio.MessageExchange;
using WelsaNia.Extensions;
using WelsaNia.Resources;
using WelsaNia.Tools;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WelsaNia.Web.Services
{
    public class MessageExchangeService
    {

        private readonly WebClient _webClient;

        private string _messageExchangeControllerPath => "/api/MessageExchange";

        public MessageExchangeService(WebClient webclient)
        {
            _webClient = webclient;
        }

        public async Task<MessageExchangePostBox> GetPostBox(
            CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _messageExchangeControllerPath + "/postbox";

            return await _webClient.GetAsync<MessageExchangePostBox>(url, cancellationToken);
        }

        public async Task ValidateSendMessage(SendMessageExchange sendMessageExchange, CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _messageExchangeControllerPath + "/validate-new";

            var postContent = new StringContent(JsonConvert.SerializeObject(sendMessageExchange));

            await _webClient.PostAsync(url, postContent, cancellationToken);
        }

        public async Task SendMessage(SendMessageExchange sendMessageExchange, CancellationToken cancellationToken = default)
        {

            string url = Constants.Current.BaseUrl + _messageExchangeControllerPath + "/new";

            // The version check chooses the body format; the URL is the same either way.
            if (await AppVersion.IsNewerSP6VersionAsync(AppVersion.SP6Versions.SP6_6_2_14192))
            {
                var multipartContent = new MultipartFormDataContent();

                // Multipart field names carry their own double quotes, e.g. "\"subject.stid\"",
                // and the three subject ids are sent as their string forms.
                multipartContent.Add(new StringContent($"{sendMessageExchange.Subject.STID}"), "\"subject.stid\"");
                multipartContent.Add(new StringContent($"{sendMessageExchange.Subject.AGID}"), "\"subject.agid\"");
                multipartContent.Add(new StringContent($"{sendMessageExchange.Subject.AnstID}"), "\"subject.anstID\"");

                // Null subject or message text is sent as an empty field rather than left out.
                multipartContent.Add(new StringContent(sendMessageExchange.SubjectText ?? ""), "\"subjectText\"");
                multipartContent.Add(new StringContent(sendMessageExchange.Message.MessageText ?? ""), "\"messageText\"");

                // Each attachment becomes a "files[]" part built from its in-memory bytes, with a
                // MIME type looked up from the file name's extension. Files must be non-null,
                // since foreach reads it directly.
                foreach (var file in sendMessageExchange.Message.Files) 
                {
                    multipartContent.Add(
                        WebClient.CreateFileContent(
                            new System.IO.MemoryStream(file.Contents),
                            "files[]",
                            file.Name,
                            Tools.MimeTypeMapper.GetMimeType(System.IO.Path.GetExtension(file.Name))
                        )
                    );
                }

                await _webClient.PostAsync(url, multipartContent, cancellationToken);
            } else
            {
                // On servers not newer than SP6_6_2_14192 the whole object is posted as one
                // Json.NET string.
                var postContent = new StringContent(JsonConvert.SerializeObject(sendMessageExchange));

                await _webClient.PostAsync(url, postContent, cancellationToken);
            }
        }

        public async Task ValidateSendMessage(int subjectId, SendMessageExchangeDetail sendMessageExchangeDetail, CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _messageExchangeControllerPath + $"/subject/{subjectId}/validate-new";

            var postContent = new StringContent(JsonConvert.SerializeObject(sendMessageExchangeDetail));

            await _webClient.PostAsync(url, postContent, cancellationToken);
        }

        /// <summary>
        /// Reply variant with the same version switch, but the multipart body holds only the
        /// message text and files, since the subject is named in the URL.
        /// </summary>
        public async Task SendMessage(int subjectId, SendMessageExchangeDetail sendMessageExchangeDetail, CancellationToken cancellationToken = default)
        {
            string url = Constants.Current.BaseUrl + _messageExchangeControllerPath + $"/subject/{subjectId}/new";

            if (await AppVersion.IsNewerSP6VersionAsync(AppVersion.SP6Versions.SP6_6_2_14192))
            {
                var multipartContent = new MultipartFormDataContent();

                multipartContent.Add(new StringContent(sendMessageExchangeDetail.MessageText ?? ""), "\"messageText\"");

                foreach (var file in sendMessageExchangeDetail.Files)
                {
                    multipartContent.Add(
                        WebClient.CreateFileContent(
                            new System.IO.MemoryStream(file.Contents),
                            "files[]",
                            file.Name,
                            Tools.MimeTypeMapper.GetMimeType(System.IO.Path.GetExtension(file.Name))
                        )
                    );
                }

                await _webClient.PostAsync(url, multipartContent, cancellationToken);
            }
            else
            {
                var postContent = new StringContent(JsonConvert.SerializeObject(sendMessageExchangeDetail));

                await _webClient.PostAsync(url, postContent, cancellationToken);
            }
        }
    }
}
