/*
 * Sends JSON requests over HTTP with a bearer token and turns the reply into the caller's type,
 * optionally under a loading overlay. MakeApiCall only decides whether to wrap the work in a
 * loading dialog. MakeApiCallPrivate builds the URL, request and body, sends the request and
 * parses the response. Any exception during serialization, sending or parsing goes to
 * ConnectionProblem, which asks the user to retry or quit. A retry re-enters MakeApiCallPrivate
 * recursively, so the call repeats until it succeeds or the user declines, and handled failures
 * yield null instead of throwing.
 */
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Base;
using CalreRel.Core.AppContext;
using CalreRel.Core.Helpers;
using CalreRel.Core.Rest.Interfaces;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace CalreRel.Core.Rest.Implementations
{
    public class RestClient : IRestClient
    {
        private const string errorText = "İnternet bağlantınız yok veya sunucuyla bağlantı kurulamıyor!";

        /// <summary>
        /// Serializes request bodies and deserializes responses, so its JSON format must match the
        /// server's.
        /// </summary>
        private readonly IMvxJsonConverter _jsonConverter;

        public RestClient(IMvxJsonConverter jsonConverter)
        {
            _jsonConverter = jsonConverter;
        }

        /// <summary>
        /// Returns true when the user picks the OK button, which makes the caller retry. On the
        /// cancel button it asks the resolved work context, if there is one, to close the
        /// application and returns false. The exception argument is not read here; callers log it
        /// themselves.
        /// </summary>
        private static async Task<bool> ConnectionProblem(Exception ex)
        {
            ConfirmConfig cfg = new ConfirmConfig
            {
                Title = "Bağlantı Problemi",
                Message = errorText,
                OkText = "Tekrar Kontrol Et",
                CancelText = "Uygulamadan Çık"
            };

            if (await UserDialogs.Instance.ConfirmAsync(cfg))
            {
                return true;
            }

            IWorkContext workContext = Mvx.IoCProvider.Resolve<IWorkContext>();
            workContext?.CloseApplication();

            return false;
        }

        public async Task<TResult> MakeApiCall<TResult>(string url, HttpMethod method, object data = null,
            bool isParam = false, bool showLoading = true, string showLoadingText = "Yükleniyor", bool showConnectionProblem = true) where TResult : class
        {
            if (!showLoading)
            {
                return await MakeApiCallPrivate<TResult>(url, method, data, isParam, showConnectionProblem);
            }
            // The overlay is disposed only when the awaited call has fully finished, so it stays
            // up through any retries and confirm dialogs inside it.
            using (UserDialogs.Instance.Loading(showLoadingText))
            {
                return await MakeApiCallPrivate<TResult>(url, method, data, isParam, showConnectionProblem);
            }
        }

        /// <summary>
        /// Returns the deserialized body for a 200 response with content. For other statuses or an
        /// empty body it returns the response object itself, which is non-null only when TResult is
        /// HttpResponseMessage or one of its bases. Handled failures return null.
        /// </summary>
        private async Task<TResult> MakeApiCallPrivate<TResult>(string url, HttpMethod method, object data = null,
            bool isParam = false, bool showConnectionProblem = true) where TResult : class
        {
            TResult result = default;

            UrlHelper.ToSecureUrl(url);

            IWorkContext workContext = Mvx.IoCProvider.Resolve<IWorkContext>();

            // For non-GET methods the same data is also serialized into the body below.
            if (isParam)
            {
                url += "?" + UrlHelper.ToQueryString(data);
            }

            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // Exceeding 45 seconds makes SendAsync throw, and the catch below treats that
                    // like any other connection failure.
                    httpClient.Timeout = TimeSpan.FromSeconds(45);

                    HttpRequestMessage httpRequest = new HttpRequestMessage
                    {
                        RequestUri = new Uri(url),
                        Method = method,
                    };
                    // Without a work context or a current user, the header value is "Bearer " with
                    // nothing after it.
                    httpRequest.Headers.Add(HttpRequestHeader.Authorization.ToString(), "Bearer " + workContext?.CurrentUser?.AccessToken);

                    using (HttpRequestMessage request = httpRequest)
                    {
                        // GET requests carry no body.
                        if (method != HttpMethod.Get)
                        {
                            try
                            {
                                string jsonString = _jsonConverter.SerializeObject(data);
                                request.Content = new StringContent(jsonString, Encoding.UTF8, "application/json");
                            }
                            catch (Exception ex)
                            {
                                // With dialogs suppressed, the error returns null silently and is
                                // not logged.
                                if (!showConnectionProblem)
                                {
                                    return null;
                                }

                                if (await ConnectionProblem(ex))
                                {
                                    // The retry passes isParam false because url already carries
                                    // the appended query string, which would otherwise be added a
                                    // second time. Every retry shows the dialog again on failure.
                                    return await MakeApiCallPrivate<TResult>(url, method, data, false, true);
                                }

                                Logs.Log(ex);
                                return null;
                            }
                        }

                        HttpResponseMessage response;

                        try
                        {
                            response = await httpClient.SendAsync(request).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            if (!showConnectionProblem)
                            {
                                return null;
                            }

                            if (await ConnectionProblem(ex))
                            {
                                return await MakeApiCallPrivate<TResult>(url, method, data, false, true);
                            }

                            Logs.Log(ex);
                            return null;
                        }

                        // Any status other than 200, including other 2xx codes, skips parsing.
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            return response as TResult;
                        }

                        string resultString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        if (String.IsNullOrEmpty(resultString))
                        {
                            return response as TResult;
                        }

                        try
                        {
                            result = _jsonConverter.DeserializeObject<TResult>(resultString);
                        }
                        catch (Exception ex)
                        {
                            if (!showConnectionProblem)
                            {
                                return null;
                            }

                            // A body that fails to deserialize is handled the same way as a
                            // network failure.
                            if (await ConnectionProblem(ex))
                            {
                                return await MakeApiCallPrivate<TResult>(url, method, data, false, true);
                            }

                            Logs.Log(ex);
                            return null;
                        }

                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers failures outside the inner try blocks, such as a malformed URL rejected
                // by the Uri constructor, with the same null, dialog and retry handling.
                if (!showConnectionProblem)
                {
                    return null;
                }

                if (await ConnectionProblem(ex))
                {
                    return await MakeApiCallPrivate<TResult>(url, method, data, false, true);
                }

                Logs.Log(ex);
                return null;
            }
        }
    }
}
