/*
 * Serves the Outlook add-in's calls. AddUploadItem reserves the server name and the download link
 * up front, then queues the item on the upload window's thread and returns the link. Each
 * operation answers null on failure and passes the exception to ErrorHandler rather than throwing.
 */
using System;
using System.Net.Mail;
using System.Windows.Threading;
using ElbeRia.Common.Helpers;
using ElbeRia.Common.UI.Windows;
using ElbeRia.Core;
using ElbeRia.Core.Factory;
using ElbeRia.Core.Upload;
using ElbeRia.Data;
using ElbeRia.Integration.Factory;
using ElbeRia.Models;
using System.Collections.Generic;
using System.Linq;
using Converters;

namespace ElbeRia.Integration
{
	public class OutlookIntegration : IOutlookIntegration
	{
		public OutlookIntegration()
		{
		}
		public string AddUploadItem(string subject, string sender, string recipientsString, List<string> files)
		{
			try
			{
				// Both settings are written before the validity check, so they stay even when the
				// call fails; the account list gets the sender as received.
				DataStore.Get<FBSettings>().StartedWithOutlook = true;
				DataStore.Get<FBSettings>().OutlookAccounts = new List<string>() { sender };
				sender = GetSenderFromIdentity(sender);

				if (!FBSettings.SettingsValidAndDefined)
				{
					throw new SettingsInvalidException();
				}

				if (String.IsNullOrEmpty(subject))
				{
					subject = "No Subject";
				}
				var item = new UploadItem()
				{
					Subject = subject,
					MessageBody = String.Empty,
					Sender = sender,
					Recipients = recipientsString.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList()
				};

				var response = HttpHandler.UploadFilesViaRest(item);
				if (response == null)
				{
					return null;
				}

				files.ForEach(f => item.AddFileToUpload(new UploadFile() { LocalFileName = f }));
				var uploadUri = HttpHandler.GetUploadCompletedUri(response.FileName, sender, recipientsString, response.FileId,
					subject, true, false);
				if (uploadUri == null)
				{
					return null;
				}
				// With UploadInfo and RemoteFileUrl set, UploadStateService.Upload skips its own
				// reservation and only posts the zip.
				item.UploadInfo = new BaseUploadInfo { UploadId = response.FileId };
				item.RemoteFileUrl = HttpHandler.AddWeblinkByNotifyingServer(uploadUri);
				if (item.RemoteFileUrl == null)
				{
					return null;
				}

				// ItemValidator.EmailCheckResult sends no mails for such an item.
				item.IsOutlookItem = true;

				// Invoke waits, so the link returns only once the item is queued.
				UnclosableWindow.Instance<UploadWindow>().Dispatcher.Invoke((Action)delegate
				{
					DataStore.Get<UploadQueue>().InsertAtTopAndUpload(item);
				});
				return item.RemoteFileUrl.AbsoluteUri;
			}
			catch (Exception ex)
			{
				ErrorHandler.HandleException(ex);
				return null;
			}
		}

		private string GetSenderFromIdentity(string result)
		{
			try
			{
				MailAddress address = null;
				try
				{
					address = new MailAddress(result);
				}
				catch
				{
				}
				if (address == null)
				{
					var results = result.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
					foreach (var s in results)
					{
						try
						{
							address = new MailAddress(s);
						}
						catch
						{
						}
						if (address != null) break;
					}

					return address == null ? result : address.Address;
				}
				return address.Address;
			}
			catch (Exception ex)
			{
				ErrorHandler.HandleException(ex);
				return result;
			}
		}

		public string RequestFiles(string subject, string sender, List<string> requestFrom)
		{
			try
			{
				DataStore.Get<FBSettings>().StartedWithOutlook = true;
				var item = new FileRequestItem();
				if (!String.IsNullOrEmpty(subject))
				{
					item.Subject = subject;
				}
				// Only requestFrom[0] is used; an empty list throws and yields null.
				return HttpHandler.GetFileRequestWeblink(item, requestFrom[0], sender).AbsoluteUri;
			}
			catch (Exception ex)
			{
				ErrorHandler.HandleException(ex);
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
				ErrorHandler.HandleException(ex);
			}
		}

		/// <summary>
		/// Not in the IOutlookIntegration contract, so the pipe doesn't expose it.
		/// </summary>
		public void UpdateOutlookAccounts(List<string> accountEmailAddresses)
		{
			try
			{
				DataStore.Get<FBSettings>().OutlookAccounts = accountEmailAddresses;
			}
			catch (Exception ex)
			{
				ErrorHandler.HandleException(ex);
			}
		}
	}
}
