/*
 * Merges Outlook's global address list and default contacts folder into AllContacts, and keeps
 * SearchContacts as the subset matching SearchText. SearchText carries the NotifyDependentProperty
 * aspect, so assigning it raises PropertyChanged, and OnPropertyChanged then filters again.
 * LoadContacts hands the type to DataStore.Refresh after merging, then rebuilds SearchContacts.
 * Load errors go to ErrorHandler.HandleException and a message box, and the filter still runs
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using ElbeRia.Common.Helpers;
using ElbeRia.Core;
using ElbeRia.Helpers;
using ElbeRia.PostSharp;
using Microsoft.Office.Interop.Outlook;

using Application = Microsoft.Office.Interop.Outlook.Application;

namespace ElbeRia.Models
{
	[XmlType("FBContactsProvider")]
	[Singleton("FBContactsProvider.xml")]
	public class FBContactsProvider : NotifyObject
	{
		#region Fields

		[XmlIgnore]
		public ObservableCollection<FBContact> SearchContacts = new ObservableCollection<FBContact>();

		public List<FBContact> AllContacts = new List<FBContact>();

		private string searchText;

		#endregion

		#region Constructor

		public FBContactsProvider()
		{
			PropertyChanged += OnPropertyChanged;
		}


		/// <summary>
		/// Filters again when the aspect on SearchText raises its change notification.
		/// </summary>
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals("SearchText"))
			{
				FilterContacts();
			}
		}



		#endregion


		#region Methods

		public void FilterContacts()
		{
			SearchContacts.Clear();
			// Case-insensitive substring match on each contact's ToString; a null or empty
			// SearchText keeps every contact.
			AllContacts.FindAll(a => string.IsNullOrEmpty(SearchText) || a.ToString().ToLower().Contains(SearchText.ToString().ToLower()))
				.ForEach(AddToSearchList);

			// Notify all clients that the search results changed
			RaisePropertyChanged("SearchContacts");
		}



		public void LoadContacts()
		{
			try
			{
				Application outlookApp = new Application();
				// Search the default Active Directory and the private contacts
				LoadLDAPContacts(outlookApp).ForEach(AddToContactsList);

				Items outlookContactItems = outlookApp.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts).Items;
				// Outlook collections are 1-based, so item i + 1 is read.
				for (int i = 0; i < outlookContactItems.Count; i++)
				{
					var outlookContactItem = (ContactItem)outlookContactItems[i + 1];
					// Only include SMTP
					if (outlookContactItem.Email1AddressType == "SMTP")
					{
						AddToContactsList(new FBContact { Name = outlookContactItem.FullName, Email = outlookContactItem.Email1Address });
					}

				}
				DataStore.Refresh<FBContactsProvider>();
			}
			catch (System.Exception ex)
			{
				ErrorHandler.HandleException(ex);
				MessageBox.Show("You need to install outlook and have an Mailbox in your Exchange server");
			}
			FilterContacts();
		}



		public void AddToContactsList(FBContact contact)
		{
			// A duplicate email, ignoring case, only overwrites the stored Name, so a private
			// contact's name replaces the address-list name for the same address.
			var listContact = AllContacts.Find(a => a.Email.ToLower().Equals(contact.Email.ToLower()));
			if (listContact == null)
			{
				AllContacts.Add(contact);
			}
			else
			{
				listContact.Name = contact.Name;
			}
		}

		/// <summary>
		/// Reads the global address list from index 1. Exchange users and remote users give their
		/// primary SMTP address via ExchangeUser, distribution lists via ExchangeDistributionList,
		/// and other entries are skipped; a null list yields an empty result.
		/// </summary>
		List<FBContact> LoadLDAPContacts(Application outlookApp)
		{
			var contacts = new List<FBContact>();


			AddressList addressList = outlookApp.Session.GetGlobalAddressList();

			if (addressList != null)
			{
				for (int i = 1; i <= addressList.AddressEntries.Count; i++)
				{
					AddressEntry addressEntry = addressList.AddressEntries[i];

					if (addressEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry ||
						addressEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry)
					{
						ExchangeUser exchangeUser = addressEntry.GetExchangeUser();
						contacts.Add(new FBContact { Name = exchangeUser.Name, Email = exchangeUser.PrimarySmtpAddress });
					}

					if (addressEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeDistributionListAddressEntry)
					{
						ExchangeDistributionList exchangeDistributionList = addressEntry.GetExchangeDistributionList();
						contacts.Add(new FBContact { Name = exchangeDistributionList.Name, Email = exchangeDistributionList.PrimarySmtpAddress });
					}
				}
			}
			return contacts;
		}



		#endregion



		#region Properties

		/// <summary>
		/// After each set, the aspect checks the old value against the new one. Because a non-null
		/// old string counts as IEnumerable, every set except null to null raises PropertyChanged
		/// for SearchText.
		/// </summary>
		[XmlIgnore]
		[NotifyDependentProperty("SearchText")]
		public string SearchText
		{
			get { return searchText; }
			set
			{
				searchText = value;
			}
		}

		private void AddToSearchList(FBContact contact)
		{
			SearchContacts.Add(contact);
		}

		#endregion
	}
}
