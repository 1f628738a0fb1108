/*
 * Builds URLs for a remote HTTP handler whose base address is the HttpHandler value of the shared
 * FBSettings, and calls some of them to get text back. ShortenUrl and GetUploadFileName send
 * requests through WebClientWithTimeout. GetRequestFilesUploadUrl builds a request link and passes
 * it through ShortenUrl. GetDownloadUrl and GetUploadHandlerUrl only compose URIs and send
 * nothing. WebClientWithTimeout applies the settings' security protocol, proxy, Expect100Continue
 * flag and a timeout to every request it makes. The methods that send requests catch WebException,
 * log it, and return null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using ElbeRia.Core;
using ElbeRia.Models.Handler;
using ElbeRia.Models.Messages;
using Newtonsoft.Json;
using System.Net;
using ElbeRia.Models;
using ElbeRia.Properties;
using ElbeRia.Data;

namespace ElbeRia.Helpers
{
    static class HandlerHelper
    {
        /// <summary>
        /// Sends the full URL, escaped, in the url parameter of the handler's "u/" endpoint and
        /// treats the whole response body as the short URI. A network failure gives null. A body
        /// that is not an absolute URI makes new Uri throw UriFormatException, which is not caught
        /// here.
        /// </summary>
        public static Uri ShortenUrl(Uri url)
        {
            try
            {
                FBSettings settings = Singletons.Instance<FBSettings>();

                string shortenUrl = string.Format("{0}u/?url={1}", settings.HttpHandler, Uri.EscapeDataString(url.AbsoluteUri));
                // ServicePointManager.SecurityProtocol is process-wide, so this affects every
                // later request in the process; GetWebRequest sets it again for each request.
                ServicePointManager.SecurityProtocol = settings.HttpsSecurityProtocol;

                using (var webClient = new WebClientWithTimeout(Settings.Default.HandlerWebTimout))
                {
                    var urlString = webClient.DownloadString(shortenUrl);
                    return new Uri(urlString);
                }
            }
            catch (WebException ex)
            {
                ErrorHandler.WriteError(ex);
                return null;
            }


        }

        /// <summary>
        /// Uses the configured SmtpSendFrom address as the requester.
        /// </summary>
        public static Uri GetRequestFilesUploadUrl(BaseMessage message, string to)
        {
            var from = Singletons.Instance<FBSettings>().SmtpSendFrom;
            return GetRequestFilesUploadUrl(message, to, from);
        }

        public static Uri GetRequestFilesUploadUrl(BaseMessage message, string to, string from)
        {
            FBSettings settings = Singletons.Instance<FBSettings>();

            // {3:N} formats a new Guid as 32 hex digits without hyphens, so every call yields a
            // different id. notify is inserted as the bool's text ("True" or "False") without
            // escaping.
            string requestFilesUrl =
                String.Format(
                    string.Concat(settings.HttpHandler, "request/?requestby={0}&requestto={1}&subject={2}&id={3:N}&redirecturl={4}&notify={5}"),
                    Uri.EscapeDataString(from), Uri.EscapeDataString(to),
                    Uri.EscapeDataString(message.Subject), Guid.NewGuid(),
                    Uri.EscapeDataString(Singletons.Instance<FBSettings>().CompanyUrl),
                    settings.NotifyAboutDownloads);

            // The result is null when shortening fails.
            return ShortenUrl(new Uri(requestFilesUrl));
        }

        /// <summary>
        /// Asks genuploadlink.php for the server-side name under which the zip name from
        /// GenerateZipFileName will be stored; uploadPos is always 0 here. The JSON reply is mapped
        /// onto HttpUploadResponse, and a WebException gives null.
        /// </summary>
        public static HttpUploadResponse GetUploadFileName(UploadItem uploadItem)
        {
            try
            {
                FBSettings settings = Singletons.Instance<FBSettings>();

                string desiredFileName = uploadItem.GenerateZipFileName();

                string url = String.Format("{0}genuploadlink.php?filename={1}&uploadPos={2}",
                                           settings.HttpHandler, Uri.EscapeDataString(desiredFileName), 0);

                string uploadResultString = null;
                ServicePointManager.SecurityProtocol = settings.HttpsSecurityProtocol;

                using (var webClient = new WebClientWithTimeout(Settings.Default.HandlerWebTimout))
                {
                    using (Stream stream = webClient.OpenRead(url))
                    {
                        using (var streamReader = new StreamReader(stream))
                        {
                            uploadResultString = streamReader.ReadToEnd();
                        }
                    }
                }

                // Logs the raw reply so a JSON that does not match HttpUploadResponse can be
                // inspected.
                Trace.TraceInformation("Server responce for url \"{0}\":\n{1}", url, uploadResultString);
                return JsonConvert.DeserializeObject<HttpUploadResponse>(uploadResultString);
            }
            catch (WebException ex)
            {
                ErrorHandler.WriteError(ex);
                return null;
            }




        }



        /// <summary>
        /// Composes the getFile.php link without sending it; the flags are sent as "1" or "0", and
        /// uploadId is inserted unescaped.
        /// </summary>
        public static Uri GetDownloadUrl(string zipFileName, string fromEmail, string recipients, string uploadId, string subject, bool notify, bool delete)
        {
            try
            {
                FBSettings settings = Singletons.Instance<FBSettings>();

                string url = String.Format("{0}getFile.php?uploader={1}&filename={2}&recipient={3}&uploadId={4}&notify={5}&delete={6}&subject={7}&companyUrl={8}", settings.HttpHandler, Uri.EscapeDataString(fromEmail), Uri.EscapeDataString(zipFileName), Uri.EscapeDataString(recipients), uploadId, notify ? "1" : "0", delete ? "1" : "0", Uri.EscapeDataString(subject), Uri.EscapeDataString(settings.CompanyUrl));
                return new Uri(url);
            }
            catch (WebException ex)
            {
                ErrorHandler.WriteError(ex);
                return null;
            }

        }

        /// <summary>
        /// Example: serverFileName "a b.zip", position 0, totalLength 100 and no uploadId give
        /// "…handler.php?filename=a%20b.zip&amp;uploadPos=0&amp;totalLength=100". A null
        /// totalLength formats as empty, leaving "totalLength=" with no value. fileid is appended
        /// only for a non-empty uploadId.
        /// </summary>
        public static Uri GetUploadHandlerUrl(string serverFileName, string uploadId = null, long position = 0, long? totalLength = null)
        {
            FBSettings settings = Singletons.Instance<FBSettings>();

            string url = String.Format("{0}handler.php?filename={1}&uploadPos={2}&totalLength={3}", settings.HttpHandler, Uri.EscapeDataString(serverFileName), position, totalLength);
            if (!string.IsNullOrEmpty(uploadId))
            {
                url += String.Format("&fileid={0}", uploadId);
            }
            return new Uri(url);
        }
    }

    class WebClientWithTimeout : WebClient
    {
        /// <summary>
        /// Milliseconds applied to each WebRequest; the parameterless constructor uses 60000.
        /// </summary>
        public int Timeout { get; set; }

        public WebClientWithTimeout()
            : this(60000)
        {
        }

        public WebClientWithTimeout(int timeout)
        {
            this.Timeout = timeout;
        }

        /// <summary>
        /// WebClient calls this for every request it makes, so settings changed between calls take
        /// effect on the next request.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            FBSettings settings = Singletons.Instance<FBSettings>();

            ServicePointManager.SecurityProtocol = settings.HttpsSecurityProtocol;

            WebRequest request = base.GetWebRequest(address);
            // When GetProxy returns null, the request goes out with no proxy.
            request.Proxy = GetProxy(settings.ProxyMode, settings.ProxyUrl, settings.ProxyUserName, settings.ProxyPassword);

            if (request is HttpWebRequest)
            {
                var httpWebRequest = request as HttpWebRequest;
                // Expect100Continue is set on the ServicePoint, which is shared by requests to the
                // same host.
                httpWebRequest.ServicePoint.Expect100Continue = settings.SendExpect100Continue;
            }

            if (request != null)
            {
                request.Timeout = this.Timeout;
            }
            return request;
        }

        /// <summary>
        /// SystemProxy returns the system proxy, and CustomProxy builds a WebProxy whose blank user
        /// name becomes "anonymous" and blank password becomes "". An unparsable address, any other
        /// mode, or any error gives null.
        /// </summary>
        public static IWebProxy GetProxy(FBSettings.ProxyUsage proxyUsage, string proxyAddress, string userName, string password)
        {
            try
            {
                switch (proxyUsage)
                {
                    case FBSettings.ProxyUsage.SystemProxy:
                        return WebRequest.GetSystemWebProxy();

                    case FBSettings.ProxyUsage.CustomProxy:
                        Uri proxyAddressUri = null;
                        try
                        {
                            proxyAddressUri = new Uri(proxyAddress);
                        }
                        catch
                        { return null; }


                        var proxy = new WebProxy(proxyAddressUri)
                        {
                            Credentials = new NetworkCredential(
                                String.IsNullOrWhiteSpace(userName) ? "anonymous" : userName,
                                String.IsNullOrWhiteSpace(password) ? "" : password)
                        };
                        return proxy;

                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.WriteError(ex);
                return null;
            }
        }
    }
}
