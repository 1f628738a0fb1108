/*
 * Lets the user pick recipients for an UploadItem from the shared FBContactsProvider list. Each
 * row holds a checkbox tagged with its FBContact. Checking or unchecking it adds or removes that
 * contact's email in the item's Recipients, matched case-insensitively. On load, the checkboxes
 * are set from the existing recipients while a flag mutes the handlers. Double-clicking a row
 * toggles its checkbox, which goes through the same handlers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using ElbeRia.Core;
using ElbeRia.Models;
using ElbeRia.Helpers;

namespace ElbeRia.Windows
{
    /// <summary>
    /// Interaction logic for ContactsWindow.xaml
    /// </summary>
    public partial class ContactsWindow : Window
    {
        UploadItem _uploadItem;
        /// <summary>
        /// True only while Window_Loaded runs, so the Checked and Unchecked handlers ignore the
        /// IsChecked values set there.
        /// </summary>
        bool _isInitializing = false;

        public ContactsWindow(UploadItem uploadItem)
        {
            InitializeComponent();
            _uploadItem = uploadItem;

            DataContext = Singletons.Instance<FBContactsProvider>();
            listBox.ItemsSource = Singletons.Instance<FBContactsProvider>().SearchContacts;
            Singletons.Instance<FBContactsProvider>().FilterContacts();
        }

        private void ReloadContacts_Click(object sender, RoutedEventArgs e)
        {
            Singletons.Instance<FBContactsProvider>().LoadContacts();
            this.Activate();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void listBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var lv = sender as ListBox;
            if (lv.SelectedItem == null) return;
            var contact = (FBContact)lv.SelectedItem;
            // The handler toggles the checkbox in the selected row's container rather than editing
            // Recipients itself, so the Checked and Unchecked handlers do the update.
            var lvItem = lv.ItemContainerGenerator.ContainerFromIndex(lv.SelectedIndex) as ListBoxItem;
            var checkbox = FindVisualChild<CheckBox>(lvItem);
            checkbox.IsChecked = !checkbox.IsChecked;
        }

        private void btAddContact_Click(object sender, RoutedEventArgs e)
        {
            var wc = new AddContact(new FBContact());
            wc.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            wc.ShowDialog();
        }

        private void AddContactCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_isInitializing) return;

            var contact = (sender as CheckBox).Tag as FBContact;
            if (_uploadItem.Recipients.Count(x => x.ToLower().Equals(contact.Email.ToLower())) == 0)
            {
                _uploadItem.Recipients.Add(contact.Email);
                _uploadItem.NotifyPropertyChanged("Recipients");
            }
        }

        private void AddContactCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_isInitializing) return;

            var contact = (sender as CheckBox).Tag as FBContact;
            if (_uploadItem.Recipients.Count(x => x.ToLower().Equals(contact.Email.ToLower())) > 0)
            {
                // Only the first case-insensitive match is removed.
                _uploadItem.Recipients.Remove(_uploadItem.Recipients.First(x => x.ToLower().Equals(contact.Email.ToLower())));
                _uploadItem.NotifyPropertyChanged("Recipients");
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree that tests each child before descending into it
        /// and returns the first descendant of type T, or null if there is none.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                    return (T)child;
                else
                {
                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _isInitializing = true;
            // Each row's checkbox is reached through its item container and set to whether its
            // contact's email is already a recipient.
            for (var i = 0; i < listBox.Items.Count; ++i)
            {
                var lvItem = listBox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                var checkbox = FindVisualChild<CheckBox>(lvItem);

                var contact = checkbox.Tag as FBContact;
                checkbox.IsChecked = _uploadItem.Recipients.Any(x => x.ToLower().Equals(contact.Email.ToLower()));
            }
            _isInitializing = false;
        }
    }
}
