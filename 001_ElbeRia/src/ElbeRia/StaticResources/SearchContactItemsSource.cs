/*
 * Exposes the shared FBContactsProvider's SearchContacts collection through an instance property,
 * so an instance of this class can serve as a binding source.
 */
using ElbeRia.Models;
using ElbeRia.Helpers;
using System.Windows;
using ElbeRia.Core;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace ElbeRia.StaticResources
{
    public class SearchContactItemsSource
    {
        public ObservableCollection<FBContact> Contacts
        {
            get
            {                
                return Singletons.Instance<FBContactsProvider>().SearchContacts;
            }
        }
    }
}
