/*
 * Lets the user tick contacts as recipients of one upload item. The list shows the shared contacts
 * provider's SearchContacts, and each row holds a CheckBox whose Tag is the contact. On load the
 * boxes are set from the item's current recipients. After that, each check or uncheck adds or
 * removes that email in the item's Recipients, matching case-insensitively. Double-clicking a row
 * toggles its box, which goes through the same handlers.
 */
using ElbeRia.Core;
using ElbeRia.Helpers;
using ElbeRia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Converters
{
    /// <summary>
    /// Interaction logic for RecipientPickerWindow.xaml
    /// </summary>
    public partial class RecipientPickerWindow : Window
    {
        /// <summary>
        /// The upload item whose Recipients collection is edited in place.
        /// </summary>
        UploadItem _uploadItem;

        public RecipientPickerWindow(UploadItem uploadItem)
        {
            InitializeComponent();
            _uploadItem = uploadItem;

            this.DataContext = Singletons.Instance<FBContactsProvider>();
            ContactsListBox.ItemsSource = Singletons.Instance<FBContactsProvider>().SearchContacts;
            Singletons.Instance<FBContactsProvider>().FilterContacts();
        }

        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            Singletons.Instance<FBContactsProvider>().LoadContacts();
            // Brings this window back to the front after the reload.
            this.Activate();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// Depth-first search of the visual tree that tests each child before its own subtree,
        /// returning the first match in that order or null when none exists.
        /// </summary>
        private ChildItem FindVisualChild<ChildItem>(DependencyObject obj)
            where ChildItem : DependencyObject
        {
            for (int currentChildIndex = 0; currentChildIndex < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); currentChildIndex++)
            {
                var currentChild = System.Windows.Media.VisualTreeHelper.GetChild(obj, currentChildIndex);

                ChildItem castedControl;

                if (
                    currentChild != null &&
                    (castedControl = currentChild as ChildItem) != null
                )
                    return castedControl;

                var maybeFound = FindVisualChild<ChildItem>(currentChild);

                if (maybeFound != null)
                    return maybeFound;
            }

            return default(ChildItem);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Suppresses the Checked and Unchecked handlers while boxes are set from the existing
            // recipients, so this pass adds or removes no email.
            _isInitializing = true;

            for (int i = 0; i < ContactsListBox.Items.Count; i++)
            {
                var container = ContactsListBox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;

                var checkBox = FindVisualChild<CheckBox>(container);

                var contact = checkBox.Tag as FBContact;

                // A box is ticked when any recipient equals the contact's email, ignoring case.
                checkBox.IsChecked = _uploadItem.Recipients.Any(o => o.ToLower().Equals(contact.Email.ToLower()));



            }

            _isInitializing = false;
        }

        bool _isInitializing;

        private void Recipient_Checked(object sender, RoutedEventArgs e)
        {
            if (_isInitializing)
                return;

            var checkBox = (sender as CheckBox);
            var contact = checkBox.Tag as FBContact;

            // Adds only when no recipient already matches ignoring case, so this window adds no
            // duplicates; because the collection changes in place, the property notification is
            // raised by hand so bindings refresh.
            if (_uploadItem.Recipients.Count(o => o.ToLower().Equals(contact.Email.ToLower())) == 0)
            {
                _uploadItem.Recipients.Add(contact.Email);
                _uploadItem.NotifyPropertyChanged("Recipients");
            }
        }

        private void Recipient_UnChecked(object sender, RoutedEventArgs e)
        {

            if (_isInitializing)
                return;


            var checkBox = (sender as CheckBox);
            var contact = checkBox.Tag as FBContact;

            if(_uploadItem.Recipients.Count(o => o.ToLower().Equals(contact.Email.ToLower())) > 0)
            {
                // Removes the stored string found by the case-insensitive match, because its
                // casing may differ from the contact's email.
                _uploadItem.Recipients.Remove(_uploadItem.Recipients.First(o => o.ToLower().Equals(contact.Email.ToLower())));
                _uploadItem.NotifyPropertyChanged("Recipients");
            }
            
        }

        private void lstContacts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            var list = sender as ListBox;

            if (list.SelectedItem == null)
                return;

            var contact = (FBContact)list.SelectedItem;

            var container = list.ItemContainerGenerator.ContainerFromIndex(list.SelectedIndex) as ListBoxItem;

            var checkBox = FindVisualChild<CheckBox>(container);

            // Toggling IsChecked raises Checked or Unchecked, so the handlers above update the
            // recipients.
            checkBox.IsChecked = !checkBox.IsChecked;
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            var window = new ContactWindow(new FBContact())
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            window.ShowDialog();
            // Re-filters after the modal contact window closes so that the list reflects changes
            // made there.
            Singletons.Instance<FBContactsProvider>().FilterContacts();
        }
    }
}
