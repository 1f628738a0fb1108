/*
 * Finds an HTTP setup under which the configured server answers, by sending one request per
 * candidate option to the handler's /api/files endpoint. GetConnectionOptions builds the ordered
 * candidates, TestConnections runs them in order through TestConnection, and GetWorkingOption
 * returns the first option that succeeded, or null. Each test sets the process-wide
 * ServicePointManager.SecurityProtocol to its option's value, so the value left behind is that of
 * the last option tried. Proxy details come from the FBSettings singleton, and the base URL comes
 * from Settings.Default.HttpHandler.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Net;
using System.IO;

using ElbeRia.Models;
using ElbeRia.Core;
using ElbeRia.Helpers;
using ElbeRia.Properties;

/// <summary>
/// This deals with trying out different settings for
/// HTTP protocol
/// </summary>
public sealed class ConnectionTester
{
    #region Singleton
    private ConnectionTester()
    {
    }

    private static readonly Lazy<ConnectionTester> instance =
        new Lazy<ConnectionTester>(() => { return new ConnectionTester(); }, true);

    public static ConnectionTester Instance()
    {
        return instance.Value;
    }
    #endregion

    #region Fields & Properties

    private string GetHandlerOrSimulatedHandler(bool useHTTPS)
    {
        string url = Settings.Default.HttpHandler;

        if (url.ToLower().StartsWith("https://"))
        {
            url = url.Substring("https://".Length);
        }
        if (url.ToLower().StartsWith("http://"))
        {
            url = url.Substring("http://".Length);
        }

        url = (useHTTPS ? "https://" : "http://") + url;

        return url;
    }

    /// <summary>
    /// Holds one candidate combination of settings. Each setter raises PropertyChanged only when
    /// the value really changes. Equality is the default reference equality, so each object is its
    /// own dictionary key in TestConnections.
    /// </summary>
    public sealed class ConnectionTestOption : INotifyPropertyChanged
    {
        private bool useHTTPS;
        private SecurityProtocolType httpsSecurity;
        private bool sendExpect100Continue;
        private bool testPostRequest;

        public bool UseHTTPS
        {
            get
            {
                return useHTTPS;
            }
            set
            {
                if (value != useHTTPS)
                {
                    useHTTPS = value;
                    OnPropertyChanged("UseHTTPS");
                }
            }
        }
        public SecurityProtocolType HttpsSecurity
        {
            get
            {
                return httpsSecurity;
            }
            set
            {
                if (value != httpsSecurity)
                {
                    httpsSecurity = value;
                    OnPropertyChanged("HttpsSecurity");
                }
            }
        }
        public bool SendExpect100Continue
        {
            get
            {
                return sendExpect100Continue;
            }
            set
            {
                if (value != sendExpect100Continue)
                {
                    sendExpect100Continue = value;
                    OnPropertyChanged("SendExpect100Continue");
                }
            }
        }
        public bool TestPostRequest
        {
            get
            {
                return testPostRequest;
            }
            set
            {
                if (value != testPostRequest)
                {
                    testPostRequest = value;
                    OnPropertyChanged("TestPostRequest");
                }
            }
        }


        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot lead to invoking null.
            var onPropertyChanged = PropertyChanged;
            if (onPropertyChanged != null)
            {
                onPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }
        #endregion

    }

    #endregion

    /// <summary>
    /// Tests the options in list order and records each result. With stopOnSuccess the dictionary
    /// ends at the first success, and later options are never tried. Listing the same option object
    /// twice makes Add throw, because keys compare by reference.
    /// </summary>
    public Dictionary<ConnectionTestOption, bool> TestConnections(List<ConnectionTestOption> testSettings, bool stopOnSuccess)
    {
        Dictionary<ConnectionTestOption, bool> results = new Dictionary<ConnectionTestOption, bool>();

        foreach (ConnectionTestOption settings in testSettings)
        {
            var result = TestConnection(settings);
            results.Add(settings, result);
            if (stopOnSuccess && result)
            {
                return results;
            }
        }
        return results;
    }


    public bool TestConnection(
        ConnectionTestOption settings)
    {
        try
        {
            FBSettings allSettings = Singletons.Instance<FBSettings>();

            // This setting is process-wide and stays in effect after the method returns, so it
            // also applies to other HTTPS requests in the process.
            ServicePointManager.SecurityProtocol = settings.HttpsSecurity;

            HttpWebRequest req = ((HttpWebRequest)(WebRequest.Create(GetHandlerOrSimulatedHandler(settings.UseHTTPS) + "/api/files")));                
            // Seven seconds, in milliseconds. A timeout surfaces as a WebException and so counts
            // as a failure.
            req.Timeout = 7000;

            if (settings.TestPostRequest)
            {
                req.Method = "POST";
            }
            else
            {
                req.Method = "GET";
            }
            req.Proxy = TimeoutWebClient.CreateProxy(allSettings.ProxyMode, allSettings.ProxyUrl, allSettings.ProxyUserName, allSettings.ProxyPassword);
            req.ServicePoint.Expect100Continue = settings.SendExpect100Continue;

            // The body must be written and closed before GetResponse sends the request. The
            // content is a fixed small JSON object that exists only to exercise a POST.
            if (settings.TestPostRequest)
            {
                Stream requestStream = req.GetRequestStream();            
                StreamWriter myStreamWriter = new StreamWriter(requestStream, System.Text.Encoding.UTF8);
                myStreamWriter.Write(@"{ ""test"": ""test"" }");

                myStreamWriter.Close();
                requestStream.Close();
            }

            // The response body is read to the end and discarded. Success means no WebException
            // was thrown, and HttpWebRequest also throws one for error status codes. Exception
            // types other than WebException are not caught here and reach the caller.
            using (WebResponse response = req.GetResponse())
            using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
            {
                streamReader.ReadToEnd();
            }

            return true;
        }
        catch (System.Net.WebException)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the first option whose test passed, or null when none passed or the list is empty.
    /// </summary>
    public ConnectionTestOption GetWorkingOption()
    {
        List<ConnectionTestOption> testList = GetConnectionOptions();
        var results = Instance().TestConnections(testList, true);
        try
        {
            foreach (var result in results)
            {
                if (result.Value == true)
                {
                    return result.Key;
                }
            }
        }
        catch { }
        return null;
    }

    /// <summary>
    /// Candidates in order of preference: TLS 1.0 then TLS 1.2 over HTTPS, each with and without
    /// Expect: 100-continue, and plain HTTP last. The HTTP entries leave HttpsSecurity at the
    /// enum's default value, which TestConnection still assigns to SecurityProtocol.
    /// </summary>
    internal static List<ConnectionTestOption> GetConnectionOptions()
    {
        var testList = new List<ConnectionTestOption>()
        {
            new ConnectionTestOption()
            {
                HttpsSecurity = SecurityProtocolType.Tls,
                SendExpect100Continue = true,
                TestPostRequest = true,
                UseHTTPS = true
            },
            new ConnectionTestOption()
            {
                HttpsSecurity =SecurityProtocolType.Tls,
                SendExpect100Continue = false,
                TestPostRequest = true,
                UseHTTPS = true
            },

            new ConnectionTestOption()
            {
                HttpsSecurity = SecurityProtocolType.Tls12,
                SendExpect100Continue = true,
                TestPostRequest = true,
                UseHTTPS = true
            },
            new ConnectionTestOption()
            {
                HttpsSecurity = SecurityProtocolType.Tls12,
                SendExpect100Continue = false,
                TestPostRequest = true,
                UseHTTPS = true
            },

            new ConnectionTestOption()
            {             
                SendExpect100Continue = true,
                TestPostRequest = true,
                UseHTTPS = false
            },
            new ConnectionTestOption()
            {
                SendExpect100Continue = false,
                TestPostRequest = true,
                UseHTTPS = false
            }
        };

        return testList;
    }

}
