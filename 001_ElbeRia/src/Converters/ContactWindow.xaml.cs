namespace Converters
{
    using ElbeRia.Helpers;

    /// <summary>
    /// Interaction logic for ContactWindow.xaml
    /// </summary>
    public sealed partial class ContactWindow : System.Windows.Window
    {
        public ContactWindow(ElbeRia.Models.FBContact contact)
        {
            InitializeComponent();

            // The window edits a clone, so Cancel leaves the passed contact unchanged.
            this.DataContext = ObjectCopier.Clone<ElbeRia.Models.FBContact>(contact);
        }

        /// <summary>
        /// Adds the contact to the contacts list when an email address is given.
        /// </summary>
        void SaveButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ElbeRia.Models.FBContact contact = (ElbeRia.Models.FBContact)this.DataContext;
            // A null, empty or whitespace address blocks saving and keeps the window open.
            if (string.IsNullOrWhiteSpace(contact.Email))
            {
                System.Windows.MessageBox.Show(StringResolver.GetString(-71977382));
                return;
            }
            // The edited clone is added, not the contact passed to the constructor.
            Singletons.Instance<ElbeRia.Models.FBContactsProvider>().AddToContactsList(contact);
            Close();
        }

        /// <summary>
        /// CloseWindow command upon clicking.
        /// </summary>
        void CloseWindow_Executed(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
    }
}
