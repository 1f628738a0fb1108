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
        UploadItem _o_Item;

        public RecipientPickerWindow(UploadItem _o_UploadItem)
        {
            InitializeComponent();
            _o_Item = _o_UploadItem;

            this.DataContext = Singletons.Instance<FBContactsProvider>();
            ContactsListBox.ItemsSource = Singletons.Instance<FBContactsProvider>().SearchContacts;
            Singletons.Instance<FBContactsProvider>().FilterContacts();
        }

        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            Singletons.Instance<FBContactsProvider>().LoadContacts();
            this.Activate();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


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

            _b_internalOp = true;

            for (int i = 0; i < ContactsListBox.Items.Count; i++)
            {
                var _o_ContainerItem = ContactsListBox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;

                var _o_Chk = FindVisualChild<CheckBox>(_o_ContainerItem);

                var _o_Contact = _o_Chk.Tag as FBContact;

                _o_Chk.IsChecked = _o_Item.Recipients.Any(o => o.ToLower().Equals(_o_Contact.Email.ToLower()));



            }

            _b_internalOp = false;
        }

        bool _b_internalOp;

        private void Recipient_Checked(object sender, RoutedEventArgs e)
        {
            if (_b_internalOp)
                return;

            var _o_Control = (sender as CheckBox);
            var _o_Contact = _o_Control.Tag as FBContact;

            if (_o_Item.Recipients.Count(o => o.ToLower().Equals(_o_Contact.Email.ToLower())) == 0)
            {
                _o_Item.Recipients.Add(_o_Contact.Email);
                _o_Item.NotifyPropertyChanged("Recipients");
            }
        }

        private void Recipient_UnChecked(object sender, RoutedEventArgs e)
        {

            if (_b_internalOp)
                return;


            var _o_Control = (sender as CheckBox);
            var _o_Contact = _o_Control.Tag as FBContact;

            if(_o_Item.Recipients.Count(o => o.ToLower().Equals(_o_Contact.Email.ToLower())) > 0)
            {
                _o_Item.Recipients.Remove(_o_Item.Recipients.First(o => o.ToLower().Equals(_o_Contact.Email.ToLower())));
                _o_Item.NotifyPropertyChanged("Recipients");
            }
            
        }

        private void lstContacts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            var _o_List = sender as ListBox;

            if (_o_List.SelectedItem == null)
                return;

            var _o_Contact = (FBContact)_o_List.SelectedItem;

            var _o_ContainerItem = _o_List.ItemContainerGenerator.ContainerFromIndex(_o_List.SelectedIndex) as ListBoxItem;

            var _o_Chk = FindVisualChild<CheckBox>(_o_ContainerItem);

            _o_Chk.IsChecked = !_o_Chk.IsChecked;
        }

        private void New_Click(object sender, RoutedEventArgs e)
        {
            var _o_Window = new ContactWindow(new FBContact())
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            _o_Window.ShowDialog();
            Singletons.Instance<FBContactsProvider>().FilterContacts();
        }
    }
}
