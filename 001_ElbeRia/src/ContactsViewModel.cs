/*
 * Passes through the SearchContacts collection of the shared FBContactsProvider instance for the
 * view to bind to.
 */
using System.Collections.ObjectModel;
using ElbeRia.Models;
using ElbeRia.Helpers;

public sealed class ContactsViewModel
{
    public ContactsViewModel()
    {            
    }
    public ObservableCollection<FBContact> GetSearchContacts()
    {
       return Singletons.Instance<FBContactsProvider>().SearchContacts;
    }
}
