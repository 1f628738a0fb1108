/*
 * Keeps the add-in's attachment settings, a process option and a minimal size, in one lazily
 * created shared instance that is stored as XML in an ElbeRia folder under the roaming application
 * data folder. The first read of Instance builds a Config and calls Reload. Reload deserializes
 * the file into a temporary Config and copies its values across through Apply. Save serializes the
 * current instance back to the file, creating the folder first if needed. Save and Reload both log
 * and swallow any exception, so a missing or unreadable file leaves the defaults in place: Ask
 * (the enum's zero value) and 0.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using ElbeRia.OutlookAddin.Helpers;

namespace ElbeRia.OutlookAddin
{
	public enum ElbeRiaProcessOption
	{
		Ask,
		Never,
		Always,
		AboveX
	}

	[Serializable]
	public class Config
	{
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor; hiding it from the editor steers
		/// callers toward Instance.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Config() { }

		private static readonly string __configFileName = "ElbeRiaAddin.xml";
		private static readonly string __appDataFolderPath = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElbeRia");
		private static readonly string __configFilePath = Path.Combine(__appDataFolderPath, __configFileName);

		/// <summary>
		/// Lazy's default thread-safe mode runs this factory only once, even when several threads
		/// read Instance at the same time.
		/// </summary>
		private static Lazy<Config> __lazy = new Lazy<Config>(() =>
		{
			Config config = new Config();
			Logger.Instance.Log("Loading new config instance");
			config.Reload();

			return config;
		});

		public static Config Instance
		{
			get { return __lazy.Value; }
		}

		public ElbeRiaProcessOption AttachProcessOption { get; set; }

		public int AttachMinimalSize { get; set; }

		public void Save()
		{
			try
			{
				Logger.Instance.Log("Saving config to disk {0}", __configFilePath);
				if (!Directory.Exists(__appDataFolderPath))
				{
					Logger.Instance.Log("ElbeRia folder in app data folder does not exist, creating");
					Directory.CreateDirectory(__appDataFolderPath);
				}

				// FileMode.Create truncates any existing file, so a shorter document leaves no
				// stale tail; FileShare.Read still lets readers open the file during the write.
				using (FileStream stream = new FileStream(__configFilePath, FileMode.Create, FileAccess.Write, FileShare.Read))
				{
					using (var xmlWriter = new XmlTextWriter(stream, Encoding.UTF8))
					{
						xmlWriter.Formatting = Formatting.Indented;
						var serializer = new XmlSerializer(typeof(Config));
						serializer.Serialize(xmlWriter, this);
						xmlWriter.Flush();
					}
				}
				Logger.Instance.Log("Config file has been saved");
			}
			catch (Exception ex)
			{
				Logger.Instance.Log("Error saving app config {0}", ex);
			}
		}

		public void Reload()
		{
			try
			{
				Logger.Instance.Log("Reloading config from disk {0}", __configFilePath);
				// With no file on disk, the current values stay unchanged, so a first run keeps
				// the defaults until Save is called.
				if (!File.Exists(__configFilePath))
				{
					Logger.Instance.Log("Config file could not be loaded, file does not exist");
					return;
				}

				using (FileStream stream = new FileStream(__configFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					using (var xmlReader = new XmlTextReader(stream))
					{
						// A document that contains a DTD makes the reader throw, and the catch
						// below logs it instead of applying anything.
						xmlReader.DtdProcessing = DtdProcessing.Prohibit;
						var serializer = new XmlSerializer(typeof(Config));

						Config loadedConfig = serializer.Deserialize(xmlReader) as Config;
						Apply(loadedConfig);
					}
				}
				Logger.Instance.Log("Config has been reloaded");
			}
			catch (Exception ex)
			{
				Logger.Instance.Log("Error loading app config {0}", ex);
			}
		}

		public void Apply(Config config)
		{
			if (config == null)
				throw new ArgumentNullException("config");
			try
			{
				Logger.Instance.Log("Applying loaded config");

				// Apply copies properties one by one, so a new setting must be added here and in
				// Clone, or it will be lost on reload or copy.
				AttachProcessOption = config.AttachProcessOption;
				AttachMinimalSize = config.AttachMinimalSize;
			}
			catch (Exception ex)
			{
				ErrorHandler.HandleException(ex);
			}
		}

		/// <summary>
		/// The copy is detached from Instance; edits to it reach the shared settings only when
		/// passed back through Apply.
		/// </summary>
		public Config Clone()
		{
			return new Config()
			{
				AttachProcessOption = this.AttachProcessOption,
				AttachMinimalSize = this.AttachMinimalSize,
			};
		}

	}
}
