using System.Collections.ObjectModel;
using ElbeRia.Models;
using ElbeRia.Core;

public sealed class ContactsViewModel
{
    public ContactsViewModel()
    {            
    }
    public ObservableCollection<FBContact> GetSearchContacts()
    {
       return DataStore.Get<FBContactsProvider>().SearchContacts;
    }
}
