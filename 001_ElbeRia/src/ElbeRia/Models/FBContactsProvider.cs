/*
 * Gathers contacts from Outlook's global address list and the default contacts folder into
 * AllContacts, matched by email without regard to case, and keeps SearchContacts as the subset
 * shown for SearchText. LoadContacts merges both sources, saves the provider through Singletons
 * and filters again. FilterContacts also runs whenever a PropertyChanged event names SearchText.
 * SearchText is a plain auto-property, so assigning it raises nothing by itself; the filter
 * updates only when that event is raised or FilterContacts is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using ElbeRia.Core;
using ElbeRia.Helpers;
using Microsoft.Office.Interop.Outlook;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace ElbeRia.Models
{
    [XmlType("FBContactsProvider")]
    [Singleton("FBContactsProvider.xml")]


    public class FBContactsProvider : NotifyObject
    {
        /// <summary>
        /// Rebuilt from AllContacts on each filter and kept out of the XML, so only AllContacts is
        /// persisted.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<FBContact> SearchContacts = new ObservableCollection<FBContact>();
        public List<FBContact> AllContacts = new List<FBContact>();

        
        #region SearchText
        [XmlIgnore]
        public string SearchText { get; set; }
        #endregion

        

        public FBContactsProvider()
        {
            PropertyChanged += FBContactsProvider_PropertyChanged;
        }

        private void FBContactsProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SearchText"))
                FilterContacts();
        }

        public void FilterContacts()
        {
            SearchContacts.Clear();
           // Keeps contacts whose ToString text contains SearchText, ignoring case, and a null or
           // empty SearchText keeps them all; for example 'SALES' matches a contact whose Name or
           // Email contains 'sales'.
           AllContacts.FindAll(x => string.IsNullOrEmpty(SearchText) || x.ToString().ToLower().Contains(SearchText.ToString().ToLower()))
                .ForEach(x => SearchContacts.Add(x));
            NotifyPropertyChanged("SearchContacts");
        }

        public void LoadContacts()
        {
            try
            {

                var app = new Application();

                var galContacts = EnumerateGAL(app);
                galContacts.ForEach(x => AddToContactsList(x));

                Microsoft.Office.Interop.Outlook.MAPIFolder contactsFolder = app.Session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderContacts);
                Items contactsItems = contactsFolder.Items;
                // Outlook item collections are 1-based, hence i + 1.
                for (int i = 0; i < contactsItems.Count; i++)
                {
                    ContactItem contact = (ContactItem)contactsItems[i + 1];
                    if (contact.Email1AddressType == "SMTP")
                        AddToContactsList(new FBContact() { Name = contact.FullName, Email = contact.Email1Address });
                }

                // Skipped when any Outlook call throws; FilterContacts below still runs on
                // whatever was merged.
                Singletons.SaveSingleton<FBContactsProvider>();
            }
            catch (System.Exception e)
            {
                ErrorHandler.WriteError(e, false, false);
                ErrorHandler.ShowMessage("Error Occured during fetching Outlook contacts.");
            }
            FilterContacts();
        }

       

        public void AddToContactsList(FBContact contact)
        {
            // The email match ignores case. A duplicate keeps its list position but takes the new
            // Name, and because personal contacts are added after the address list, their names
            // win.
            var existingContact = AllContacts.Find(x => x.Email.ToLower().Equals(contact.Email.ToLower()));
            if (existingContact == null)
                AllContacts.Add(contact);
            else
                existingContact.Name = contact.Name;
        }

        private List<FBContact> EnumerateGAL(Application app)
        {
            List<FBContact> res = new List<FBContact>();
            AddressList gal = app.Session.GetGlobalAddressList();
            if (gal != null)
            {
                for (int i = 1; i <= gal.AddressEntries.Count; i++)
                {
                    AddressEntry addressItem = gal.AddressEntries[i];

                    // Users and remote users come through their ExchangeUser and distribution
                    // lists through their own object; other entry types are skipped.
                    if (addressItem.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry ||
                        addressItem.AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                    {
                        ExchangeUser exchangeUser = addressItem.GetExchangeUser();
                        res.Add(new FBContact() { Name = exchangeUser.Name, Email = exchangeUser.PrimarySmtpAddress });
                    }
                    if (addressItem.AddressEntryUserType ==
                        OlAddressEntryUserType.olExchangeDistributionListAddressEntry)
                    {
                        ExchangeDistributionList dlItem = addressItem.GetExchangeDistributionList();
                        res.Add(new FBContact() { Name = dlItem.Name, Email = dlItem.PrimarySmtpAddress });
                    }
                }
            }
            return res;
        }
    }
}
