using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using ElbeRia.Helpers;
using ElbeRia.Models;
using ElbeRia.Properties;
using ElbeRia.Stubs;
using Xunit;

namespace ElbeRia.Tests
{
	[Collection("Engine")]
	public class SettingsTests
	{
		readonly EngineFixture env;

		public SettingsTests(EngineFixture env)
		{
			this.env = env;
		}

		/// <summary>
		/// Drops the cached settings so the next Instance reads the files again.
		/// </summary>
		static FBSettings Reload()
		{
			Singletons.ReplaceInstance<FBSettings>(null);
			return Singletons.Instance<FBSettings>();
		}

		[Fact]
		public void SettingsAreStoredEncryptedAndAnOverrideFileImposesServerAndCompany()
		{
			var settings = Singletons.Instance<FBSettings>();
			var file = Path.Combine(Singletons.GetInstanceFileLocation<FBSettings>(), "FBSettings.Debug.xml");
			var overrideFile = file + ".glob";
			settings.SmtpPassword = "secret-password";
			settings.CompanyName = "Own Ltd";
			try
			{
				Singletons.SaveSingleton<FBSettings>();
				var text = File.ReadAllText(file);
				Assert.DoesNotContain("secret-password", text);
				Assert.DoesNotContain("FBSettings", text);

				var fresh = Reload();
				Assert.NotSame(settings, fresh);
				Assert.Equal("secret-password", fresh.SmtpPassword);
				Assert.Equal(settings.ServerHost, fresh.ServerHost);
				Assert.Equal("Own Ltd", fresh.CompanyName);
				Assert.True(fresh.AllowSettingsEditing);

				var imposed = new FBSettings { ServerHost = "mail.corp.example:587", CompanyName = "Corp", CompanyUrl = "http://corp.example/", FileTransferHttps = false };
				var writer = new StringWriter();
				new XmlSerializer(typeof(FBSettings)).Serialize(writer, imposed);
				File.WriteAllText(overrideFile, TripleDESCrypt.EncryptString(writer.ToString()));

				var overridden = Reload();
				Assert.Equal("mail.corp.example", overridden.Host);
				Assert.Equal(587, overridden.Port);
				Assert.Equal("Corp", overridden.CompanyName);
				Assert.Equal("http://corp.example/", overridden.CompanyUrl);
				Assert.False(overridden.AllowSettingsEditing);
				Assert.Equal("secret-password", overridden.SmtpPassword);
			}
			finally
			{
				File.Delete(overrideFile);
				Singletons.ReplaceInstance(settings);
			}
		}

		/// <summary>
		/// Runs the test against a handler of its own, then points the settings back at the shared one.
		/// </summary>
		void WithOwnHandler(Action<HandlerServer> test)
		{
			var server = new HandlerServer();
			server.Start();
			Settings.Default["HttpHandler"] = server.BaseUrl;
			try
			{
				test(server);
			}
			finally
			{
				server.Stop();
				Settings.Default["HttpHandler"] = env.Server.BaseUrl;
			}
		}

		[Fact]
		public void ConnectionTesterFindsThePlainHttpOption()
		{
			// TestConnection leaves its responses open, which under Mono holds the connections to
			// that handler; hence a handler of its own.
			WithOwnHandler(server =>
			{
				var option = new ConnectionTester.ConnectionTestOption { UseHTTPS = false, TestPostRequest = true, SendExpect100Continue = true };
				Assert.True(ConnectionTester.Instance().TestConnection(option));

				var working = ConnectionTester.Instance().GetWorkingOption();
				Assert.NotNull(working);
				Assert.False(working.UseHTTPS);
			});
		}

		[Fact]
		public void PingerSeesTheHandlerComeAndGo()
		{
			WithOwnHandler(server =>
			{
				Pinger.Instance.CheckConnection();
				Assert.True(Pinger.Instance.HasConnection);
				server.Stop();
				Pinger.Instance.CheckConnection();
				Assert.False(Pinger.Instance.HasConnection);
			});
			Pinger.Instance.CheckConnection();
			Assert.True(Pinger.Instance.HasConnection);
		}

		[Fact]
		public void TheLogRollsToNumberedBackupsAtItsMaximumLength()
		{
			var path = Path.Combine(env.Folder, "roll.log");
			using (var stream = new FileStreamWithBackup(path, 100, 2, FileMode.Append))
			using (var log = new TextWriterTraceListenerWithTime(stream))
			{
				for (int i = 1; i <= 3; i++)
				{
					log.WriteLine("line " + i + new string('x', 80));
					Assert.True(new FileInfo(path).Length < 200);
				}
			}
			Assert.Contains("line 3", File.ReadAllText(path));
			Assert.Contains("line 2", File.ReadAllText(path + ".1"));
			Assert.Contains("line 1", File.ReadAllText(path + ".2"));
		}
	}
}
