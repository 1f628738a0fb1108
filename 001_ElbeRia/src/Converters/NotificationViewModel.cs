/*
 * Wraps one UserNotification for display, passing each property through to it and raising
 * PropertyChanged when a setter changes a value. The Visible setter also adds this item to its
 * NotificationCenter's Notifications collection or removes it, so showing or hiding an item
 * changes what the center lists. HideCommand runs ExecuteHide, which hides the item through that
 * same setter. Both references are required at construction and cannot be replaced afterwards.
 */
#pragma warning disable 1591

namespace Converters
{
using System;
using System.Windows;

    /// <summary>
    /// Represents a single notification shown by the notification center.
    /// </summary>
    internal class NotificationViewModel : INotificationItem, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for every display property; the getters and setters below read and write
        /// this object rather than keeping their own copies.
        /// </summary>
        private UserNotification notification;
        
        /// <summary>
        /// The center whose Notifications collection gains or loses this instance when Visible
        /// changes.
        /// </summary>
        private NotificationCenter sourceVM;
        
        private DelegateCommand hideCommand;

        public NotificationViewModel(UserNotification notification, NotificationCenter sourceVM)
        {
            // Both null checks matter because every property getter dereferences Notification
            // without a check, and the Visible setter dereferences SourceVM.
            if (notification == null) {
                throw new System.ArgumentNullException(StringResolver.GetString(-71974992));
            }

            if (sourceVM == null) {
                throw new System.ArgumentNullException(StringResolver.GetString(-71974997));
            }

            Notification = notification;
            SourceVM = sourceVM;

            // The command's action is ExecuteHide, so invoking it has the same effect as assigning
            // false to Visible.
            HideCommand = new DelegateCommand(ExecuteHide, null);
        }

        /// <summary>
        /// Gets or sets the Notification.
        /// </summary>
        public UserNotification Notification
        {
            get
            {
                return this.notification;
            }

            private set
            {
                this.notification = value;
            }
        }

        /// <summary>
        /// Gets or sets the SourceVM.
        /// </summary>
        public NotificationCenter SourceVM
        {
            get
            {
                return this.sourceVM;
            }

            private set
            {
                this.sourceVM = value;
            }
        }

        /// <summary>
        /// Gets the Id from the Notification.
        /// </summary>
        public System.Guid Id
        {
            get
            {
                return Notification.Id;
            }
        }

        /// <summary>
        /// Gets or sets the Title from the Notification.
        /// </summary>
        public string Title
        {
            get
            {
                return Notification.Title;
            }

            set
            {
                // SetProperty needs a ref to a variable, but the value lives on Notification, so
                // it is copied into a local, compared there, and written back only when it
                // changed. For example, if Title is "A", assigning "A" does nothing, while
                // assigning "B" raises the event and then stores "B". The event fires before the
                // write-back, so a handler reading Title during it still sees "A".
                string title = Notification.Title;
                if (SetProperty<string>(ref title, value, StringResolver.GetString(-71975010)))
                {
                    Notification.Title = title;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Message from the Notification.
        /// </summary>
        public string Message
        {
            get
            {
                return Notification.Message;
            }

            set
            {
                string message = Notification.Message;
                if (SetProperty<string>(ref message, value, StringResolver.GetString(-71975022)))
                {
                    Notification.Message = message;
                }
            }
        }

        /// <summary>
        /// Gets or sets the ImageUrl from the Notification.
        /// </summary>
        public System.Uri ImageUrl
        {
            get
            {
                return Notification.ImageUrl;
            }

            set
            {
                System.Uri imageUrl = Notification.ImageUrl;
                if (SetProperty<System.Uri>(ref imageUrl, value, StringResolver.GetString(-71975153)))
                {
                    Notification.ImageUrl = imageUrl;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Image from the Notification.
        /// </summary>
        public System.Drawing.Image Image
        {
            get
            {
                return Notification.Image;
            }

            set
            {
                System.Drawing.Image image = Notification.Image;
                if (SetProperty<System.Drawing.Image>(ref image, value, StringResolver.GetString(-71975040)))
                {
                    Notification.Image = image;
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the UseImageProperty from the Notification.
        /// </summary>
        public bool UseImageProperty
        {
            get
            {
                return Notification.UseImageProperty;
            }

            set
            {
                bool useImageProperty = Notification.UseImageProperty;
                if (SetProperty<bool>(ref useImageProperty, value, StringResolver.GetString(-71975820)))
                {
                    Notification.UseImageProperty = useImageProperty;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Visible from the Notification.
        /// </summary>
        public bool Visible
        {
            get
            {
                return Notification.Visible;
            }

            set
            {
                bool visible = Notification.Visible;
                // Collection membership changes only when the value actually differs, so assigning
                // the current value leaves SourceVM.Notifications alone.
                if (SetProperty<bool>(ref visible, value, StringResolver.GetString(-71975837)))
                {
                    Notification.Visible = visible;
                    if (value)
                    {
                        // The Contains checks keep the item from being added twice or removed when
                        // absent, even if the collection was changed from elsewhere.
                        if (!SourceVM.Notifications.Contains(this))
                            SourceVM.Notifications.Add(this);
                    }
                    else
                        if (SourceVM.Notifications.Contains(this))
                            SourceVM.Notifications.Remove(this);
                }
            }
        }

        /// <summary>
        /// Gets the CommandButtons from the Notification.
        /// </summary>
        public ElbeRia.Helpers.Collections.ObservableCollectionEx<CommandButton> CommandButtons
        {
            get
            {
                // Returns the notification's own collection object; with no setter, no
                // PropertyChanged is raised for this property.
                return Notification.CommandButtons;
            }
        }

        /// <summary>
        /// Gets the CommandHyperlinks from the Notification.
        /// </summary>
        public ElbeRia.Helpers.Collections.ObservableCollectionEx<CommandButton> CommandHyperlinks
        {
            get
            {
                return Notification.CommandHyperlinks;
            }
        }

        /// <summary>
        /// Gets or sets the HideCommand.
        /// </summary>
        public DelegateCommand HideCommand
        {
            get
            {
                return this.hideCommand;
            }

            private set
            {
                this.hideCommand = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public so outside code can raise change events; with no subscribers, nothing happens.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(
                        this,
                    new System.ComponentModel.PropertyChangedEventArgs(propertyName)
                );
        }

        /// <summary>
        /// The comparison uses EqualityComparer&lt;T&gt;.Default, so strings and Uri values are
        /// compared by value. The return value tells the caller whether to copy the new value back
        /// onto Notification.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            // A value equal to the current one returns false without raising an event.
            if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                RaisePropertyChanged(propertyName);
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Executes the hide command.
        /// </summary>
        private void ExecuteHide()
        {
            // Going through the setter rather than Notification.Visible both raises the change
            // event and removes the item from the center's list; if the item is already hidden,
            // nothing happens.
            this.Visible = false;
        }
    }
}
