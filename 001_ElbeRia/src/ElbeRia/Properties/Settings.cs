namespace ElbeRia.Properties
{
	/// <summary>
	/// Designer-generated; edits here are lost when the settings file is regenerated.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
	internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
	{
		public Settings()
		{
		}

		private static Settings defaultInstance = (Settings)global::System.Configuration.SettingsBase.Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		/// <summary>
		/// Base URL of the upload handler; paths are appended directly, so it ends with "/".
		/// </summary>
		[global::System.Configuration.ApplicationScopedSetting]
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.Configuration.DefaultSettingValue("http://localhost:8080/")]
		public string HttpHandler
		{
			get { return (string)this["HttpHandler"]; }
		}

		/// <summary>
		/// Timeout of the handler's web requests in milliseconds.
		/// </summary>
		[global::System.Configuration.ApplicationScopedSetting]
		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.Configuration.DefaultSettingValue("60000")]
		public int HandlerWebTimout
		{
			get { return (int)this["HandlerWebTimout"]; }
		}
	}
}
