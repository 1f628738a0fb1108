/*
 * Holds user, SMTP, company, proxy and transfer settings as one object persisted through XML. Host
 * and Port are kept out of the XML and travel as the combined ServerHost string, while
 * StartedWithOutlook and OutlookAccounts live only in memory. OverrideProperties copies a fixed
 * subset of server and company values from another instance, then reloads contacts. Clone copies
 * the stored settings into a new instance, and the static checks decide whether settings count as
 * defined.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Net;
using ElbeRia.Core;
using ElbeRia.Helpers;
using ElbeRia.Properties;
using System.Collections.Generic;
using System.Xml.Serialization;
using Converters;

namespace ElbeRia.Models
{
	/// <summary>
	/// Stored encrypted in FBSettings.xml. Through IOverrideProperties, another instance can impose server
	/// and company values via OverrideProperties.
	/// </summary>
	[Singleton("FBSettings.xml")]
	[XmlType("FBSettings")]
	[OverrideProperties]
	[CryptoSerializable]
	public class FBSettings : IOverrideProperties, ICloneable
	{
		#region Enums

		/// <summary>
		/// ProxyMode starts as SystemProxy in the constructor.
		/// </summary>
		public enum ProxyUsage
		{
			Disabled,
			SystemProxy,
			CustomProxy,
		}
		#endregion
		#region Fields

		private string host;
		private int port;
		private bool startedWithOutlook;
		private List<string> outlookAccounts;
		private string smtpUser;
		private string smtpPassword;
		private string smtpSendFrom;
		private bool smtpUseSSL;
		private string companyLogo = string.Empty;
		private string firstName;
		private string surname;
		private string companyName;
		private bool notifyAboutDownloads;
		private bool expireAndDeleteAfterFirstDownload;
		private bool openQueueAfterSharing;
		private string companyUrl;
		private bool autoStartup;
		private bool allowSettingsEditing;
		private bool fileTransferHttps;

		private FBSettings.ProxyUsage proxyMode;
		private string proxyUrl;
		private string proxyUserName;
		private string proxyPassword;

		private SecurityProtocolType httpsSecurityProtocol;
		private bool sendExpect100Continue;

		#endregion
		#region Constructor

		/// <summary>
		/// XmlSerializer calls this constructor before applying stored values, so anything absent
		/// from the file keeps these defaults; Port 25 is also the value ServerHost leaves
		/// implicit.
		/// </summary>
		public FBSettings()
		{
			Port = 25;
			NotifyAboutDownloads = true;
			ExpireAndDeleteAfterFirstDownload = false;
			AutoStartup = false;
			FileTransferHttps = true;
			CompanyUrl = "http://www.sharing.example";
			ProxyMode = ProxyUsage.SystemProxy;
			HttpsSecurityProtocol = SecurityProtocolType.Tls;
			SendExpect100Continue = true;
		}

		#endregion
		#region Properties

		public string ServerHost
		{
			// Port 25 is omitted: Host 'mail' with Port 587 gives 'mail:587', with Port 25 just
			// 'mail'.
			get { return Host + (Port != 25 ? ":" + Port : string.Empty); }
			set
			{
				// Splitting on ':' gives the host, then the port. A value with no ':' resets Port
				// to 25, a non-numeric port makes Convert.ToInt32 throw, and parts after the
				// second are ignored; for example 'mail:587' sets Host 'mail' and Port 587.
				var args = value.Split(':');
				if (args.Length == 1)
				{
					Port = 25;
				}
				else
				{
					Port = Convert.ToInt32(args[1]);
				}
				Host = args[0];
			}
		}

		[XmlIgnore]
		public string Host
		{
			get { return host; }
			set { host = value; }
		}

		[XmlIgnore]
		public int Port
		{
			get { return port; }
			set { port = value; }
		}

		/// <summary>
		/// Runtime-only flag set by the Outlook entry points; it makes SettingsValidAndDefined
		/// return true.
		/// </summary>
		[XmlIgnore]
		public bool StartedWithOutlook
		{
			get { return startedWithOutlook; }
			set { startedWithOutlook = value; }
		}
		[XmlIgnore]
		public List<string> OutlookAccounts
		{
			get { return outlookAccounts; }
			set { outlookAccounts = value; }
		}
		public string SmtpUser
		{
			get { return smtpUser; }
			set { smtpUser = value; }
		}
		public string SmtpPassword
		{
			get { return smtpPassword; }
			set { smtpPassword = value; }
		}
		public string SmtpSendFrom
		{
			get { return smtpSendFrom; }
			set { smtpSendFrom = value; }
		}
		public bool SmtpUseSSL
		{
			get { return smtpUseSSL; }
			set { smtpUseSSL = value; }
		}

		public string CompanyLogo
		{
			get { return companyLogo; }
			set
			{
				// The path is kept even if the copy fails; the error is only logged.
				companyLogo = value;
				try
				{
					// check, if File exists an has been choosen
					if (File.Exists(companyLogo))
					{
						// if so, copy File to ElbeRia store directory
						// not to destroy Settings xml when File moves on HDD
						if (!String.IsNullOrWhiteSpace(companyLogo))
						{
							// The copy is always named logo.jpg beside the settings file, whatever
							// the source format, and it runs again on every assignment, including
							// XML load and OverrideProperties.
							File.Copy(companyLogo, Path.Combine(Singletons.GetInstanceFileLocation<FBSettings>(), "logo.jpg"), true);


						}
					}
				}
				catch (Exception ex)
				{
					ErrorHandler.WriteError(ex);
				}


			}
		}

		/// <summary>
		/// Path of the copied logo, or an empty string when no copy exists; it is read-only, so
		/// XmlSerializer does not store it.
		/// </summary>
		public string CompanyLogoLocal
		{
			get
			{
				var filename = Path.Combine(Singletons.GetInstanceFileLocation<FBSettings>(), "logo.jpg");
				if (!File.Exists(filename)) return string.Empty;
				return filename;
			}
		}

		/// <summary>
		/// Marked required for DataAnnotations validation; nothing in this class enforces it.
		/// </summary>
		[Required(ErrorMessage = "Firstname is required field")]
		public string FirstName
		{
			get { return firstName; }
			set { firstName = value; }
		}

		[Required(ErrorMessage = "SurName is required field")]
		public string SurName
		{
			get { return surname; }
			set { surname = value; }
		}

		public string CompanyName
		{
			get { return companyName; }
			set { companyName = value; }
		}

		public bool NotifyAboutDownloads
		{
			get { return notifyAboutDownloads; }
			set { notifyAboutDownloads = value; }
		}

		public bool ExpireAndDeleteAfterFirstDownload
		{
			get { return expireAndDeleteAfterFirstDownload; }
			set { expireAndDeleteAfterFirstDownload = value; }
		}

		public bool OpenQueueAfterSharing
		{
			get { return openQueueAfterSharing; }
			set { openQueueAfterSharing = value; }
		}
		public string CompanyUrl
		{
			get { return companyUrl; }
			set { companyUrl = value; }
		}
		public bool AutoStartup
		{
			get { return autoStartup; }
			set { autoStartup = value; }
		}

		public bool AllowSettingsEditing
		{
			get { return allowSettingsEditing; }
			set { allowSettingsEditing = value; }
		}

		public bool FileTransferHttps
		{
			get { return fileTransferHttps; }
			set { fileTransferHttps = value; }
		}

		public string HttpHandler
		{
			get
			{
				var result = Settings.Default.HttpHandler;
				if (result.ToLower().StartsWith("https://")) result = result.Substring(8);
				if (result.ToLower().StartsWith("http://")) result = result.Substring(7);
				result = (FileTransferHttps ? "https://" : "http://") + result;
				return result;
			}
		}

		/// <summary>
		/// When started from Outlook this is true without any file or password; otherwise the
		/// settings file must exist and SmtpPassword must be non-empty.
		/// </summary>
		public static bool SettingsValidAndDefined
		{
			get
			{
				var settings = Singletons.Instance<FBSettings>();
				if (settings.StartedWithOutlook)
				{
					return true;
				}
				return Singletons.SingletonFileExists<FBSettings>() && !String.IsNullOrEmpty(settings.SmtpPassword);
			}
		}

		/// <summary>
		/// Same file and password test, ignoring the Outlook start.
		/// </summary>
		public static bool SettingsValidAndDefinedNoOutlook
		{
			get
			{
				return Singletons.SingletonFileExists<FBSettings>() && !String.IsNullOrEmpty(Singletons.Instance<FBSettings>().SmtpPassword);
			}
		}

		public FBSettings.ProxyUsage ProxyMode
		{
			get { return proxyMode; }
			set { proxyMode = value; }
		}
		public string ProxyUrl
		{
			get { return proxyUrl; }
			set { proxyUrl = value; }
		}
		public string ProxyUserName
		{
			get { return proxyUserName; }
			set { proxyUserName = value; }
		}
		public string ProxyPassword
		{
			get { return proxyPassword; }
			set { proxyPassword = value; }
		}
		public SecurityProtocolType HttpsSecurityProtocol
		{
			get { return httpsSecurityProtocol; }
			set { httpsSecurityProtocol = value; }
		}
		public bool SendExpect100Continue
		{
			get { return sendExpect100Continue; }
			set { sendExpect100Continue = value; }
		}

		#endregion
		#region ICloneable Members

		public void OverrideProperties(IOverrideProperties otherInstance)
		{
			// Instances of other types are ignored.
			if (otherInstance is FBSettings)
			{
				var fbSettings = (otherInstance as FBSettings);

				SmtpUseSSL = fbSettings.SmtpUseSSL;
				// Copied as the combined string, so Host and Port both follow the other instance.
				ServerHost = fbSettings.ServerHost;

				CompanyName = fbSettings.CompanyName;
				// Assigning through the setter copies the other instance's logo file again if its
				// path exists.
				CompanyLogo = fbSettings.CompanyLogo;

				CompanyUrl = fbSettings.CompanyUrl;

				AllowSettingsEditing = fbSettings.AllowSettingsEditing;

				AutoStartup = fbSettings.AutoStartup;

				FileTransferHttps = fbSettings.FileTransferHttps;

				// Each applied override also reloads Outlook contacts into the contacts singleton.
				Singletons.Instance<FBContactsProvider>().LoadContacts();
			}
		}



		public void HandleNoOverrideInstance()
		{
			AllowSettingsEditing = true;
		}

		/// <summary>
		/// Copies every field except outlookAccounts, which stays null in the clone; companyLogo is
		/// assigned straight to the field, so the setter's file copy does not run.
		/// </summary>
		public object Clone()
		{
			return new FBSettings
			{
				AllowSettingsEditing = this.AllowSettingsEditing,
				AutoStartup = this.AutoStartup,
				companyLogo = this.companyLogo,
				CompanyName = this.CompanyName,
				CompanyUrl = this.CompanyUrl,
				ExpireAndDeleteAfterFirstDownload = this.ExpireAndDeleteAfterFirstDownload,
				FileTransferHttps = this.FileTransferHttps,
				FirstName = this.FirstName,
				Host = this.Host,
				HttpsSecurityProtocol = this.HttpsSecurityProtocol,
				NotifyAboutDownloads = this.NotifyAboutDownloads,
				OpenQueueAfterSharing = this.OpenQueueAfterSharing,
				Port = this.Port,
				ProxyMode = this.ProxyMode,
				ProxyPassword = this.ProxyPassword,
				ProxyUrl = this.ProxyUrl,
				ProxyUserName = this.ProxyUserName,
				SendExpect100Continue = this.SendExpect100Continue,
				SmtpPassword = this.SmtpPassword,
				SmtpSendFrom = this.SmtpSendFrom,
				SmtpUser = this.SmtpUser,
				SmtpUseSSL = this.SmtpUseSSL,
				StartedWithOutlook = this.StartedWithOutlook,
				SurName = this.SurName
			};
		}
		#endregion
	}
}
