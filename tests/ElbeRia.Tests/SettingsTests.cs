/*
 * Tests settings persistence and override files, the connection tester, the pinger's outage
 * events, log rolling and the single-instance signal, all against the shared engine fixture. The
 * singletons outlive each test, so any test that changes settings, the handler address or event
 * subscriptions puts them back in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using ElbeRia.Helpers;
using ElbeRia.Models;
using ElbeRia.Properties;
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
			// The saved file is FBSettings.Debug.xml in the singleton folder; the override sits at
			// the same path with ".glob" appended.
			var file = Path.Combine(Singletons.GetInstanceFileLocation<FBSettings>(), "FBSettings.Debug.xml");
			var overrideFile = file + ".glob";
			settings.SmtpPassword = "secret-password";
			settings.CompanyName = "Own Ltd";
			try
			{
				Singletons.SaveSingleton<FBSettings>();
				var text = File.ReadAllText(file);
				// Neither the password nor the type name appears in the saved file, so the whole
				// document is stored encrypted, not only the password field.
				Assert.DoesNotContain("secret-password", text);
				Assert.DoesNotContain("FBSettings", text);

				var fresh = Reload();
				Assert.Equal("secret-password", fresh.SmtpPassword);
				Assert.Equal(settings.ServerHost, fresh.ServerHost);
				Assert.Equal("Own Ltd", fresh.CompanyName);
				// Without an override file, settings stay editable.
				Assert.True(fresh.AllowSettingsEditing);

				var imposed = new FBSettings { ServerHost = "mail.corp.example:587", CompanyName = "Corp", CompanyUrl = "http://corp.example/", FileTransferHttps = false };
				var writer = new StringWriter();
				new XmlSerializer(typeof(FBSettings)).Serialize(writer, imposed);
				// The override is a serialized FBSettings encrypted with
				// TripleDESCrypt.EncryptString.
				File.WriteAllText(overrideFile, TripleDESCrypt.EncryptString(writer.ToString()));

				var overridden = Reload();
				// "mail.corp.example:587" is split into Host "mail.corp.example" and Port 587.
				Assert.Equal("mail.corp.example", overridden.Host);
				Assert.Equal(587, overridden.Port);
				Assert.Equal("Corp", overridden.CompanyName);
				Assert.Equal("http://corp.example/", overridden.CompanyUrl);
				Assert.False(overridden.AllowSettingsEditing);
				// The override leaves SmtpPassword unset, yet the user's saved password still
				// comes through.
				Assert.Equal("secret-password", overridden.SmtpPassword);
			}
			finally
			{
				File.Delete(overrideFile);
				// Puts the original object back so later tests see their earlier settings.
				Singletons.ReplaceInstance(settings);
			}
		}

		[Fact]
		public void ConnectionTesterFindsThePlainHttpOptionAndLeavesTheHandlerReachable()
		{
			var option = new ConnectionTester.ConnectionTestOption { UseHTTPS = false, TestPostRequest = true, SendExpect100Continue = true };
			// Five calls in a row must each succeed against the same handler.
			for (int i = 0; i < 5; i++)
				Assert.True(ConnectionTester.Instance().TestConnection(option));

			var working = ConnectionTester.Instance().GetWorkingOption();
			Assert.NotNull(working);
			Assert.False(working.UseHTTPS);
		}

		[Fact]
		public void PingerReportsEveryOutageAndEveryReturnOnce()
		{
			int lost = 0, restored = 0;
			Action onLost = () => lost++, onRestored = () => restored++;
			Pinger.Instance.LostConnection += onLost;
			Pinger.Instance.RestoredConnection += onRestored;
			try
			{
				Pinger.Instance.CheckConnection();
				Assert.True(Pinger.Instance.HasConnection);
				for (int outage = 1; outage <= 2; outage++)
				{
					// A port that was just released has nothing listening on it, so the check sees
					// an outage.
					Settings.Default["HttpHandler"] = "http://127.0.0.1:" + EngineFixture.FreePort() + "/";
					Pinger.Instance.CheckConnection();
					Assert.False(Pinger.Instance.HasConnection);
					// LostConnection is awaited by polling, while the restored count is checked
					// straight after CheckConnection returns; each pass expects exactly one more
					// of each event.
					EngineFixture.WaitFor(() => lost == outage);

					Settings.Default["HttpHandler"] = env.Server.BaseUrl;
					Pinger.Instance.CheckConnection();
					Assert.True(Pinger.Instance.HasConnection);
					Assert.Equal(outage, restored);
				}
			}
			finally
			{
				Settings.Default["HttpHandler"] = env.Server.BaseUrl;
				Pinger.Instance.LostConnection -= onLost;
				Pinger.Instance.RestoredConnection -= onRestored;
			}
		}

		[Fact]
		public void TheLogRollsToABackupAtTenMegabytes()
		{
			Logger.InitLog();
			// The single time-stamped trace listener's Name holds the log file path.
			var path = Trace.Listeners.OfType<TextWriterTraceListenerWithTime>().Single().Name;
			var chunk = new string('x', 1024 * 1024);
			// Eleven 1 MiB lines push the log past 10 MiB, so it must roll once before the last
			// line is written.
			for (int i = 0; i < 11; i++)
				Logger.LogInfo(chunk);
			Logger.LogInfo("last line");

			Assert.True(File.Exists(path + ".1"));
			Assert.True(new FileInfo(path).Length < 10 * 1024 * 1024);
			Assert.Contains("last line", File.ReadAllText(path));
		}

		[Fact]
		public void EachLaterStartSignalsTheFirstInstance()
		{
			int signals = 0;
			AppInstanceGuard.Instance().WaitForSignals(() => signals++);
			for (int start = 1; start <= 2; start++)
			{
				AppInstanceGuard.Instance().SignalFirstInstance();
				EngineFixture.WaitFor(() => signals >= start);
				// The pause catches any extra signal, so each start must count exactly once.
				Thread.Sleep(200);
				Assert.Equal(start, signals);
			}
		}
	}
}
