/*
 * Exercises the Outlook add-in assembly, loaded under an extern alias, through its mail templates,
 * ribbon XML resources, placeholder file naming, COM registration functions and data-size
 * formatting. Each test builds its own objects and shares no state with the others. The
 * registration test writes a real per-user registry key and then expects unregistration to delete
 * it. The placeholder test reaches a method whose parameter is an embedded interop type only by
 * reflection, and passes it a transparent proxy from the nested AttachmentProxy that answers the
 * display-name getter alone.
 */
extern alias addin;

using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml.Linq;
using addin::ElbeRia.OutlookAddin;
using addin::ElbeRia.OutlookAddin.Helpers;
using Microsoft.Win32;
using Xunit;

namespace ElbeRia.Tests
{
	public class AddinTests
	{
		/// <summary>
		/// Shared download link; both template tests expect it verbatim in every rendered body.
		/// </summary>
		const string Link = "http://127.0.0.1/u/abc";

		[Fact]
		public void MailTemplateFillsSenderLinkAndFilesIntoBothBodies()
		{
			var send = new MailTemplate { SenderName = "Ann Lee", SenderAddress = "ann@example.org", DownloadLink = Link, Files = "a.txt (1 kB)\nb.txt (2 kB)" };
			// Building fills TextProcessed and HtmlProcessed, which the checks below read only
			// after this call.
			send.BuildSendFilesEmail();
			foreach (string body in new[] { send.TextProcessed, send.HtmlProcessed })
			{
				foreach (string part in new[] { "Ann Lee", "ann@example.org", Link, "a.txt (1 kB)", "b.txt (2 kB)" })
					Assert.Contains(part, body);
				// A leftover "<<" is taken as a placeholder that was never replaced.
				Assert.DoesNotContain("<<", body);
			}
			Assert.Contains("a.txt (1 kB)\nb.txt (2 kB)", send.TextProcessed);
			// The same file list keeps its newline in the text body, while the HTML body has "<br
			// />" in its place.
			Assert.Contains("a.txt (1 kB)<br />b.txt (2 kB)", send.HtmlProcessed);

			// The request template gets an empty file list and is checked only for the address and
			// the link.
			var request = new MailTemplate { SenderName = "Ann Lee", SenderAddress = "ann@example.org", DownloadLink = Link, Files = string.Empty };
			request.BuildRequestFilesEmail();
			foreach (string body in new[] { request.TextProcessed, request.HtmlProcessed })
			{
				Assert.Contains("ann@example.org", body);
				Assert.Contains(Link, body);
				Assert.DoesNotContain("<<", body);
			}
		}

		[Fact]
		public void RibbonXmlNamesAddinCallbacksLocalizedIdsAndTheFourOptionTags()
		{
			foreach (string ribbon in new[] { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Compose" })
			{
				XDocument xml = XDocument.Parse(Addin.GetResourceText("ElbeRia.OutlookAddin.RibbonCustomization." + ribbon + ".xml"));
				// Attributes are picked by the prefixes "on", "get" and "load", so names such as
				// onAction, getLabel and onLoad all count as callbacks.
				var callbacks = xml.Descendants().Attributes().Where(a => a.Name.LocalName.StartsWith("on") || a.Name.LocalName.StartsWith("get") || a.Name.LocalName.StartsWith("load")).ToList();
				Assert.Contains(callbacks, a => a.Value == "Ribbon_Load");
				foreach (XAttribute callback in callbacks)
					Assert.True(typeof(Addin).GetMethod(callback.Value, BindingFlags.Public | BindingFlags.Instance) != null, callback.Value);
				// Controls with a label callback and no tag need a localized string keyed by their
				// own id; tagged controls are left out here.
				foreach (XElement control in xml.Descendants().Where(e => e.Attribute("getLabel") != null && e.Attribute("tag") == null))
					Assert.False(string.IsNullOrEmpty(LocalStrings.ResourceManager.GetString((string)control.Attribute("id"))), (string)control.Attribute("id"));
				// Screentips are looked up under the id plus "Tip", so an id X needs a string
				// named XTip.
				foreach (XElement control in xml.Descendants().Where(e => e.Attribute("getScreentip") != null))
					Assert.False(string.IsNullOrEmpty(LocalStrings.ResourceManager.GetString((string)control.Attribute("id") + "Tip")), (string)control.Attribute("id"));
				if (ribbon.EndsWith("Compose"))
				{
					var tags = xml.Descendants().Select(e => (string)e.Attribute("tag")).Where(t => t != null).ToList();
					// The compose ribbon must carry exactly these four tags, in this document
					// order.
					Assert.Equal(new[] { "Ask", "Never", "Always", "AboveX" }, tags);
					// Each tag must parse to an ElbeRiaProcessOption and print back unchanged, so
					// tags and enum member names match exactly.
					Assert.All(tags, t => Assert.Equal(t, Enum.Parse(typeof(ElbeRiaProcessOption), t).ToString()));
				}
			}
			// A ribbon name with no embedded resource yields an empty string rather than throwing.
			Assert.Equal(string.Empty, Addin.GetResourceText("ElbeRia.OutlookAddin.RibbonCustomization.Microsoft.Outlook.Contact.xml"));
		}

		[Fact]
		public void InspectorWrapperNamesPlaceholdersApartAndFindsTheirOriginals()
		{
			var wrapper = new InspectorWrapper();
			// The first use of a name keeps it unchanged; a second "a.txt" from another folder
			// must get a different name that still begins with "a" and ends in ".txt".
			string first = wrapper.IncreaseCounterAndGetFilename("/data/a.txt");
			string second = wrapper.IncreaseCounterAndGetFilename("/other/a.txt");
			string third = wrapper.IncreaseCounterAndGetFilename("/data/b.txt");
			Assert.Equal("a.txt", first);
			Assert.Equal(3, new[] { first, second, third }.Distinct().Count());
			Assert.StartsWith("a", second);
			Assert.EndsWith(".txt", second);

			// Only the second placeholder is mapped, so the lookup below finds it and not the
			// first.
			wrapper.OriginalFiles.Add(new OriginalFile { DummyAttachmentName = second, OriginalFilePath = "/other/a.txt" });
			// Attachment is an embedded interop type, which the compiler doesn't show to other assemblies.
			MethodInfo getOriginalFilePath = typeof(InspectorWrapper).GetMethod("GetOriginalFilePath");
			// The proxy is created for the method's own parameter type, which the test cannot name
			// directly.
			Func<string, object> attachment = name => new AttachmentProxy(getOriginalFilePath.GetParameters()[0].ParameterType, name).GetTransparentProxy();
			Assert.Equal("/other/a.txt", getOriginalFilePath.Invoke(wrapper, new[] { attachment(second) }));
			// The first name was issued but never added to OriginalFiles, so the lookup returns
			// null.
			Assert.Null(getOriginalFilePath.Invoke(wrapper, new[] { attachment("a.txt") }));
		}

		[Fact]
		public void ComRegistrationListsTheAddinForOutlookAndUnregistrationRemovesIt()
		{
			const string key = @"Software\Microsoft\Office\Outlook\Addins\ElbeRia.OutlookAddin";
			// Finds the one public method carrying the attribute; Single throws if there is none
			// or more than one.
			Func<Type, MethodInfo> marked = attribute => typeof(Addin).GetMethods().Single(m => m.IsDefined(attribute));
			// Invoked statically with the add-in type, the same argument a COM registration
			// function receives.
			marked(typeof(ComRegisterFunctionAttribute)).Invoke(null, new object[] { typeof(Addin) });
			using (RegistryKey entry = Registry.CurrentUser.OpenSubKey(key))
			{
				Assert.Equal(3, entry.GetValue("LoadBehavior"));
				Assert.Equal("ElbeRia", entry.GetValue("FriendlyName"));
			}
			marked(typeof(ComUnregisterFunctionAttribute)).Invoke(null, new object[] { typeof(Addin) });
			// Unregistration must remove the whole key, not just its values.
			Assert.Null(Registry.CurrentUser.OpenSubKey(key));
		}

		[Fact]
		public void FormatDataSizeScalesByThousand()
		{
			// 1,500,000 bytes is 1500 kB and then 1.5 MB, dividing by 1000 each time; 1000 bytes
			// stays "1000 B", so the unit steps up only above 1000.
			Assert.Equal("1.5 MB", Formatter.FormatDataSize(1500000));
			Assert.Equal("1000 B", Formatter.FormatDataSize(1000));
		}

		class AttachmentProxy : RealProxy
		{
			readonly string displayName;

			public AttachmentProxy(Type attachmentType, string displayName) : base(attachmentType) { this.displayName = displayName; }

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				// The display-name getter returns the stored name; every other call returns null.
				return new ReturnMessage(call.MethodName == "get_DisplayName" ? displayName : null, null, 0, call.LogicalCallContext, call);
			}
		}
	}
}
