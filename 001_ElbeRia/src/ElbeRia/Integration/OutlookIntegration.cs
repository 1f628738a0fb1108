/*
 * Entry points called from the Outlook side to share files or request them. AddUploadItem marks
 * the settings as Outlook-started and reduces the sender to a bare address. It then asks
 * HandlerHelper for an upload file name and id, builds a download link, shortens it, queues the
 * item on the upload window's dispatcher and returns the short link. A helper that yields null
 * ends the call with null, and any exception is logged and also gives null, so callers see only a
 * URL or null.
 */
using System;
using System.Linq;
using System.Windows;
using ElbeRia.Controls;
using ElbeRia.Core;
using ElbeRia.Core.Upload;
using ElbeRia.Data;
using ElbeRia.Exceptions;
using ElbeRia.Helpers;
using ElbeRia.Models;
using ElbeRia.Models.Handler;
using ElbeRia.Models.Messages;
using ElbeRia.Windows;
using System.Collections.Generic;

namespace ElbeRia.Integration
{
	public class OutlookIntegration : IOutlookIntegration
	{
		public string AddUploadItem(string subject, string sender, string recipientsString, List<string> files)
		{
			try
			{
				Singletons.Instance<FBSettings>().StartedWithOutlook = true;
				// The sender argument is stored as the only Outlook account.
				Singletons.Instance<FBSettings>().OutlookAccounts = new List<string>() { sender };
				
				// Done after the account list is stored, so OutlookAccounts keeps the raw sender
				// text.
				sender = EnsureSender(sender);

				// SettingsValidAndDefined reads the StartedWithOutlook flag set above.
				if (!FBSettings.SettingsValidAndDefined)
					throw new FBSettingsNotValidException();

                if (string.IsNullOrEmpty(subject)) subject = "ElbeRia transfer";


				// Recipients are split on ';' with empty entries dropped, so 'a;;b;' gives two
				// entries, while GetDownloadUrl still receives the unsplit string.
				var uploadItem = new UploadItem()
				{
					Subject = subject,
					MessageBody = "",
					Sender = sender,
					Recipients = recipientsString.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList()
				};

				var fileNameResp = HandlerHelper.GetUploadFileName(uploadItem);

				if (fileNameResp == null)
					return null;

				files.ForEach(x => uploadItem.AddFileToUpload(new UploadFile() { LocalFileName = x }));

				var downloadUrl = HandlerHelper.GetDownloadUrl(fileNameResp.FileName, sender, recipientsString, fileNameResp.FileId, subject, true, false);


				if (downloadUrl == null)
					return null;

				var info = new BaseUploadInfo();
				info.UploadId = fileNameResp.FileId;
				uploadItem.UploadInfo = info;

				uploadItem.RemoteFileUrl = HandlerHelper.ShortenUrl(downloadUrl);

				if (uploadItem.RemoteFileUrl == null)
				{
					return null;
				}

				uploadItem.IsOutlookItem = true;

				// Invoke runs the enqueue on the thread owning the upload window and blocks until
				// it finishes.
				UnclosableWindow.Instance<Converters.UploadWindow>().Dispatcher.Invoke(new Action(() => Singletons.Instance<UploadQueue>().AddItem(uploadItem)));

				return uploadItem.RemoteFileUrl.AbsoluteUri;
			}
			catch (Exception ex)
			{
				ErrorHandler.WriteError(ex);
				return null;
			}
		}

		/// <summary>
		/// Returns the Address of sender if the whole string parses as a MailAddress. Otherwise it
		/// returns the Address of the first space-separated token that parses, such as a bare
		/// address after a display name, and otherwise sender unchanged.
		/// </summary>
		private string EnsureSender(string sender)
		{
			try
			{
				System.Net.Mail.MailAddress senderAsEmail = null;

				try
				{
					senderAsEmail = new System.Net.Mail.MailAddress(sender);
				}
				catch { }

				if (senderAsEmail == null)
				{
					var senderParts = sender.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

					foreach (var senderPart in senderParts)
					{
						try { senderAsEmail = new System.Net.Mail.MailAddress(senderPart); }
						catch { }

						if (senderAsEmail != null) return senderAsEmail.Address;
					}

					return sender;
				}

				return senderAsEmail.Address;
			}
			catch (Exception ex)
			{
				ErrorHandler.WriteError(ex);
				return sender;
			}

		}

		public string RequestFiles(string subject, string sender, List<string> requestFrom)
		{
			try
			{
				Singletons.Instance<FBSettings>().StartedWithOutlook = true;

				var message = new RequestFilesMessage();

				if (!string.IsNullOrEmpty(subject))
					message.Subject = subject;


				// Only the first requestFrom entry is used; an empty list throws and is caught,
				// giving null.
				return HandlerHelper.GetRequestFilesUploadUrl(message, requestFrom[0], sender).AbsoluteUri;
			}
			catch (Exception ex)
			{
				ErrorHandler.WriteError(ex, false, false);
				return null;
			}


		}

		public void CheckConnection()
		{
			try
			{
			}
			catch (Exception ex)
			{
				ErrorHandler.WriteError(ex, false, false);
			}
		}

		public void UpdateOutlookAccounts(List<string> accountEmailAddresses)
		{
			try
			{
				Singletons.Instance<FBSettings>().OutlookAccounts = accountEmailAddresses;
			}
			catch (Exception ex)
			{
				ErrorHandler.WriteError(ex, false, false);
			}
		}
	}
}
