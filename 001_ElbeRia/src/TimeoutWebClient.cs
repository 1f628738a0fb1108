/*
 * WebClient that gives each request it creates a timeout in milliseconds and applies the security
 * protocol, proxy and Expect100Continue settings from the shared FBSettings singleton. The default
 * constructor uses 60000 ms, one minute.
 */
using System;
using System.Net;
using ElbeRia.Helpers;
using ElbeRia.Models;

internal sealed class TimeoutWebClient : WebClient
{
    private int _timeout;

    public TimeoutWebClient() : this(60000)
    {
    }

    public TimeoutWebClient(int timeout)
    {
        SetTimeout(timeout);
    }

    public int GetTimeout()
    {
        return _timeout;
    }

    public void SetTimeout(int timeout)
    {
        _timeout = timeout;
    }

    protected override WebRequest GetWebRequest(Uri address)
    {
        var settings = Singletons.Instance<FBSettings>();
        // ServicePointManager.SecurityProtocol is process-wide, so this assignment affects every
        // later connection in the application, not only this client.
        ServicePointManager.SecurityProtocol = settings.HttpsSecurityProtocol;
        var wr = base.GetWebRequest(address);

        wr.Proxy = CreateProxy(settings.ProxyMode, settings.ProxyUrl, settings.ProxyUserName, settings.ProxyPassword);
        // The flag is set on the ServicePoint, which is shared per host, so it also applies to
        // other requests to that host.
        if (wr is HttpWebRequest)
            (wr as HttpWebRequest).ServicePoint.Expect100Continue = settings.SendExpect100Continue;
        // The timeout is read each time a request is built, so SetTimeout takes effect on the next
        // request.
        if (wr != null)
            wr.Timeout = GetTimeout();

        return wr;
    }

    /// <summary>
    /// Returns null for other modes and for any failure, and a request with a null Proxy goes out
    /// without a proxy.
    /// </summary>
    public static IWebProxy CreateProxy(FBSettings.ProxyUsage proxyMode, string proxyUrl, string proxyUsername, string proxyPassword)
    {
        try
        {
            switch (proxyMode)
            {
                case FBSettings.ProxyUsage.SystemProxy:
                    return WebRequest.GetSystemWebProxy();
                case FBSettings.ProxyUsage.CustomProxy:

                    Uri proxyUri = null;
                    try
                    {
                        proxyUri = new Uri(proxyUrl);
                    }
                    catch
                    {
                        // An unparsable custom URL gives null instead of throwing.
                        return null;
                    }

                    // A blank user name becomes the literal "null" and a blank password an empty
                    // string.
                    return new WebProxy(proxyUri)
                    {
                        Credentials = new NetworkCredential(String.IsNullOrWhiteSpace(proxyUsername) ? "null" : proxyUsername, 
                                                            String.IsNullOrWhiteSpace(proxyPassword) ? String.Empty : proxyPassword)
                    };
                default:
                    return null;
            }
        }
        catch (Exception exception)
        {
            ErrorHandler.WriteError(exception);
            return null;
        }
    }
}
