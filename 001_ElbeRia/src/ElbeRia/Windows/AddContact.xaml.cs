/*
 * Dialog that edits a contact bound as its data context. Save, when the email is not blank, adds
 * the contact to the shared FBContactsProvider list and closes; Cancel closes without adding.
 */
using System.Windows;
using System.Windows.Controls;
using ElbeRia.Models;
using ElbeRia.Helpers;

namespace ElbeRia.Windows
{
    /// <summary>
    /// Interaction logic for AddContact.xaml
    /// </summary>
    public partial class AddContact : Window
    {
        public AddContact(FBContact contact)
        {
            InitializeComponent();
            DataContext = ObjectCopier.Clone(contact);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var contact = (FBContact)this.DataContext;
            // Email is the only field checked. If it is blank or whitespace, a message is shown
            // and the window stays open.
            if (string.IsNullOrWhiteSpace(contact.Email))
            {
                MessageBox.Show("Please enter email");
            }
            else
            {
                Singletons.Instance<FBContactsProvider>().AddToContactsList(contact);
                Close();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
