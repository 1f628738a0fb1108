using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ElbeRia.Core;
using ElbeRia.Core.Upload;
using ElbeRia.Data;
using ElbeRia.Helpers;
using ElbeRia.Integration;
using ElbeRia.Models;
using ElbeRia.Notifications;
using ElbeRia.Properties;
using ElbeRia.Stubs;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace ElbeRia.Tests
{
	/// <summary>
	/// The program's store in a temp folder, the handler and mail stand-ins on loopback, and the
	/// settings pointed at them. The engine's singletons are shared, so these tests run one by one.
	/// </summary>
	public class EngineFixture : IDisposable
	{
		/// <summary>
		/// A fresh folder per fixture, deleted in Dispose.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "elberia-tests-" + Guid.NewGuid().ToString("N"));
		public readonly HandlerServer Server = new HandlerServer();
		public readonly SmtpSink Sink = new SmtpSink();

		public EngineFixture()
		{
			// Mono takes the application data folders from these.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
			// Both variables are set before the first settings access below, so the program's
			// files land under Folder.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "data"));
			Server.Start();
			Sink.Start();
			// Tests that switch the handler address must set it back to this URL.
			Settings.Default["HttpHandler"] = Server.BaseUrl;
			var settings = Singletons.Instance<FBSettings>();
			settings.FileTransferHttps = false;
			settings.ProxyMode = FBSettings.ProxyUsage.Disabled;
			// Mail goes to the sink's port; tests that point elsewhere restore this value.
			settings.ServerHost = "127.0.0.1:" + Sink.Port;
			settings.SmtpSendFrom = "sender@example.com";
			settings.FirstName = "Sam";
			settings.SurName = "Sender";
		}

		/// <summary>
		/// Binding port 0 makes the system choose a free port, which is then released; with no
		/// listener left there, tests use it as an unreachable endpoint.
		/// </summary>
		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>
		/// Polls every 50 ms until the deadline (30 s by default); the final check evaluates the
		/// condition once more, so a condition met right at the deadline still passes.
		/// </summary>
		public static void WaitFor(Func<bool> condition, int ms = 30000)
		{
			var end = DateTime.Now.AddMilliseconds(ms);
			while (!condition() && DateTime.Now < end)
				Thread.Sleep(50);
			Assert.True(condition(), "timed out");
		}

		public UploadItem Share(string subject, List<string> recipients, params UploadFile[] files)
		{
			var item = new UploadItem { Subject = subject, MessageBody = "See the files.", Recipients = recipients };
			foreach (var file in files)
				item.AddFileToUpload(file);
			Singletons.Instance<UploadQueue>().AddItem(item);
			// Returns on success or failure alike, leaving callers to check the status.
			WaitFor(() => item.OverallStatus == ItemUploadStatus.Completed || item.OverallStatus == ItemUploadStatus.Error);
			return item;
		}

		public UploadFile NewFile(string relativePath, byte[] content, string folderName = "")
		{
			// relativePath may contain subfolders, as in "1/a.txt", which are created under
			// Folder/files.
			var path = Path.Combine(Folder, "files", relativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, content);
			return new UploadFile { LocalFileName = path, FolderName = folderName };
		}

		public void Dispose()
		{
			Singletons.Instance<UploadQueue>().Stop();
			Server.Stop();
			Sink.Stop();
			try
			{
				Directory.Delete(Folder, true);
			}
			catch (IOException)
			{
			}
		}
	}

	/// <summary>
	/// Binds EngineFixture to the "Engine" collection used by both test classes.
	/// </summary>
	[CollectionDefinition("Engine")]
	public class EngineCollection : ICollectionFixture<EngineFixture>
	{
	}

	[Collection("Engine")]
	public class ShareTests
	{
		readonly EngineFixture env;

		public ShareTests(EngineFixture env)
		{
			this.env = env;
		}

		[Fact]
		public void ShareUploadsTheZipAndMailsTheLinkToEachRecipient()
		{
			// Two files share the name a.txt from different folders, and a third carries the
			// folder name "photos".
			var item = env.Share("Holiday", new List<string> { "ann@example.com", "bob@example.com" },
				env.NewFile("1/a.txt", new byte[] { 1, 2, 3 }),
				env.NewFile("2/a.txt", new byte[] { 4, 5 }),
				env.NewFile("photos/b.txt", new byte[] { 6 }, "photos"));

			Assert.Equal(ItemUploadStatus.Completed, item.Status);
			var stored = env.Server.GetFile(item.UploadInfo.UploadId);
			Assert.True(stored.IsComplete);
			using (var zip = new ZipFile(new MemoryStream(stored.Data)))
				Assert.Equal(new[] { "a.txt", "a(1).txt", "Files/b.txt" }, zip.Cast<ZipEntry>().Select(e => e.Name).ToArray());
			// Downloading the item's link must return exactly the bytes the server stored.
			Assert.Equal(stored.Data, new WebClient().DownloadData(item.RemoteFileUrl));

			foreach (var recipient in item.Recipients)
			{
				// Exactly one mail per recipient, each holding the link and both file names.
				var mail = Assert.Single(env.Sink.Messages, m => m.Recipients.Any(r => r.Contains(recipient)));
				Assert.Contains(item.RemoteFileUrl.AbsoluteUri, mail.Body);
				Assert.Contains("a.txt", mail.Body);
				Assert.Contains("b.txt", mail.Body);
			}
		}

		[Fact]
		public void WithoutMailServerTheUploadCompletesAndANotificationTellsOfTheMail()
		{
			var settings = Singletons.Instance<FBSettings>();
			var serverHost = settings.ServerHost;
			// Nothing listens on this port, so sending the mail fails.
			settings.ServerHost = "127.0.0.1:" + EngineFixture.FreePort();
			try
			{
				var item = env.Share("No mail", new List<string> { "carl@example.com" }, env.NewFile("c.txt", new byte[] { 7 }));

				// Status records the mail failure, while OverallStatus still reports the upload as
				// done.
				Assert.Equal(ItemUploadStatus.ErrorSendingEmail, item.Status);
				Assert.Equal(ItemUploadStatus.Completed, item.OverallStatus);
				Assert.True(env.Server.GetFile(item.UploadInfo.UploadId).IsComplete);
				Assert.Contains(NotificationService.Instance.Notifications, n => n.Visible && n.Title == "Upload status");
			}
			finally
			{
				settings.ServerHost = serverHost;
			}
		}

		[Fact]
		public void StoppedMidUploadTheItemCompletesWholeAfterResume()
		{
			// 3 MiB of seeded random bytes, so the upload takes long enough to be stopped part
			// way.
			var content = new byte[3 * 1024 * 1024];
			new Random(1).NextBytes(content);
			var queue = Singletons.Instance<UploadQueue>();
			var item = new UploadItem { Subject = "Big", Recipients = new List<string> { "dan@example.com" } };
			item.AddFileToUpload(env.NewFile("big.bin", content));

			queue.AddItem(item);
			// Waits until the server holds some bytes of this upload before stopping the queue.
			EngineFixture.WaitFor(() => item.Status == ItemUploadStatus.Uploading && item.UploadInfo != null
				&& env.Server.GetFile(item.UploadInfo.UploadId) != null && env.Server.GetFile(item.UploadInfo.UploadId).Length > 0);
			queue.Stop();
			Assert.NotEqual(ItemUploadStatus.Completed, item.OverallStatus);

			// After resuming, the unpacked entry must match the original byte for byte.
			queue.Resume();
			EngineFixture.WaitFor(() => item.OverallStatus == ItemUploadStatus.Completed);
			var stored = env.Server.GetFile(item.UploadInfo.UploadId);
			Assert.True(stored.IsComplete);
			using (var zip = new ZipFile(new MemoryStream(stored.Data)))
			using (var entry = zip.GetInputStream(zip.GetEntry("big.bin")))
			{
				var unpacked = new MemoryStream();
				entry.CopyTo(unpacked);
				Assert.Equal(content, unpacked.ToArray());
			}
		}

		[Fact]
		public void RequestFilesGivesAShortLinkToTheRequestPage()
		{
			var integration = new OutlookIntegration();
			var link = integration.RequestFiles("Send me the report", "sender@example.com", new List<string> { "eve+reports@example.com" });

			var page = new WebClient().DownloadString(link);
			// The link must be a short link on the handler under "u/".
			Assert.StartsWith(env.Server.BaseUrl + "u/", link);
			Assert.Contains("<span id=\"requestby\">sender@example.com</span>", page);
			Assert.Contains("<span id=\"requestto\">eve+reports@example.com</span>", page);
			Assert.Contains("Send me the report", page);
			// An empty recipient list yields no link.
			Assert.Null(integration.RequestFiles("Nobody", "sender@example.com", new List<string>()));
		}
	}
}
