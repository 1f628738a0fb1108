/*
 * Exposes two read-only application-scoped strings, Manufacturer and ProductName, through a shared
 * Default instance; when the configuration supplies no value, each falls back to its
 * DefaultSettingValue.
 */
namespace ElbeRia.OutlookAddin.Properties
{
	[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
	internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		public Settings()
		{
		}

		/// <summary>
		/// The Synchronized wrapper makes access to the shared Default instance thread-safe.
		/// </summary>
		private static Settings defaultInstance = (Settings)global::System.Configuration.SettingsBase.Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		[global::System.Configuration.ApplicationScopedSetting]
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.Configuration.DefaultSettingValue("BrataVia")]
		public string Manufacturer
		{
			// The indexer looks the setting up by name, so the string must match the property's
			// name exactly.
			get { return (string)this["Manufacturer"]; }
		}

		[global::System.Configuration.ApplicationScopedSetting]
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.Configuration.DefaultSettingValue("ElbeRia")]
		public string ProductName
		{
			get { return (string)this["ProductName"]; }
		}
	}
}
