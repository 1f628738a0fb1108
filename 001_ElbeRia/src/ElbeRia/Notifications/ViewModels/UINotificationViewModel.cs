/*
 * Wraps a UINotification model for binding. Each settable property copies the model value into a
 * local and lets SetProperty compare it and raise PropertyChanged, then writes back to the model
 * only when the value changed. Visibility is tied to the owning source view model's Notifications
 * list: setting Visible adds this wrapper to it or removes it, and HideCommand just sets Visible
 * to false. UINotificationViewModels is the observable collection type used for that list.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using ElbeRia.Commands;
using ElbeRia.Notifications.Models;
using ElbeRia.Helpers.Collections;

namespace ElbeRia.Notifications.ViewModels
{
	class UINotificationViewModel : INotifyPropertyChanged, IUINotification
	{
		/// <summary>
		/// Backing delegate for PropertyChanged, changed only through the compare-and-swap add and
		/// remove accessors.
		/// </summary>
		private System.ComponentModel.PropertyChangedEventHandler uiPropertyChanged;

		private UINotification uiNotificationModel;
		public UINotification Notification
		{
			get { return uiNotificationModel; }
			private set { uiNotificationModel = value; }
		}

		private UINotificationsSourceViewModel uiSourceVM;
		public UINotificationsSourceViewModel SourceVM
		{
			get { return uiSourceVM; }
			private set { uiSourceVM = value; }
		}

		public Guid Id
		{
			get { return Notification.Id; }
		}

		public string Title
		{
			get { return Notification.Title; }
			set
			{
				var title = Notification.Title;
				// A model property can't be passed by ref, so SetProperty works on a copy; the
				// model is written only when it reports a change, so assigning an equal title
				// raises no event.
				if (SetProperty (ref title, value, "Title"))
					Notification.Title = title;
			}
		}

		public string Message
		{
			get { return Notification.Message; }
			set
			{ 
				var message = Notification.Message;
				if (SetProperty (ref message, value, "Message"))
					Notification.Message = message;
			}
		}

		public Uri ImageUrl
		{
			get { return Notification.ImageUrl; }
			set
			{
				var imageUrl = Notification.ImageUrl;
				if (SetProperty (ref imageUrl, value, "ImageUrl"))
					Notification.ImageUrl = imageUrl;
			}
		}

		public Image Image
		{
			get { return Notification.Image; }
			set
			{
				var image = Notification.Image;
				if (SetProperty (ref image, value, "Image"))
					Notification.Image = image;
			}
		}

		public bool UseImageProperty
		{
			get { return Notification.UseImageProperty; }
			set
			{
				var useImageProperty = Notification.UseImageProperty;
				if (SetProperty (ref useImageProperty, value, "UseImageProperty"))
					Notification.UseImageProperty = useImageProperty;
			}
		}

		public bool Visible
		{
			get { return Notification.Visible; }
			set
			{
				var visible = Notification.Visible;
				// The event fires before the list is updated. The Contains checks keep this
				// wrapper in the list at most once and make removal do nothing when it was never
				// added.
				if (SetProperty (ref visible, value, "Visible"))
				{
					Notification.Visible = visible;
					if (value)
					{
						if (!SourceVM.Notifications.Contains (this))
							SourceVM.Notifications.Add (this);
					}
					else
					{
						if (SourceVM.Notifications.Contains (this))
							SourceVM.Notifications.Remove (this);
					}
				}
			}
		}

		public ObservableCollectionEx<IUINotificationCommandControl> CommandButtons
		{
			get { return Notification.CommandButtons; }
		}
		public ObservableCollectionEx<IUINotificationCommandControl> CommandHyperlinks
		{
			get { return Notification.CommandHyperlinks; }
		}

		private DelegateCommand _hideCommand;
		/// <summary>
		/// Command to hide notification
		/// </summary>
		public DelegateCommand HideCommand
		{
			get { return _hideCommand; }
			private set { _hideCommand = value; }
		}

		/// <summary>
		/// init
		/// </summary>
		/// <param name="notification">underlying data model</param>
		/// <param name="sourceVM">instance of view model, which created this instance</param>
		public UINotificationViewModel (UINotification notification, UINotificationsSourceViewModel sourceVM)
		{
			if (notification == null)
				throw new ArgumentNullException ("notification");
			if (sourceVM == null)
				throw new ArgumentNullException ("sourceVM");

			Notification = notification;
			SourceVM = sourceVM;

			// Hiding goes through the Visible setter, so it raises PropertyChanged and drops this
			// wrapper from SourceVM.Notifications.
			this.HideCommand = new DelegateCommand (() =>
				{
					this.Visible = false;
				}, null);
		}

		#region -- [interface impl] INotifyProeprtyChanged --

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler oldHandler = uiPropertyChanged;
				PropertyChangedEventHandler assumption;
				// Takes a snapshot, combines the new handler onto it, and publishes only if the
				// field still holds the snapshot. If another thread subscribed in between,
				// CompareExchange returns that newer delegate, the loop repeats and combines onto
				// it, and neither handler is lost.
				do
				{
					assumption = oldHandler;
					PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler) System.Delegate.Combine (assumption, value);
					oldHandler = System.Threading.Interlocked.CompareExchange (ref uiPropertyChanged, newHandler, assumption);
				} while (!System.Object.ReferenceEquals (oldHandler, assumption));
			}
			remove
			{
				PropertyChangedEventHandler oldHandler = uiPropertyChanged;
				PropertyChangedEventHandler assumption;
				do
				{
					assumption = oldHandler;
					// Same retry loop for removal; removing a handler that isn't subscribed leaves
					// the delegate unchanged.
					PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler) System.Delegate.Remove (assumption, value);
					oldHandler = System.Threading.Interlocked.CompareExchange (ref uiPropertyChanged, newHandler, assumption);
				} while (!System.Object.ReferenceEquals (oldHandler, assumption));
			}
		}

		public void NotifyPropertyChanged ([System.Runtime.InteropServices.Optional]string name)
		{
			if (uiPropertyChanged != null)
				uiPropertyChanged (this, new PropertyChangedEventArgs (name));
		}

		protected bool SetProperty<T> (ref T field, T value, [System.Runtime.InteropServices.Optional]string name)
		{
			// Default comparer: Uri compares by value, but Image has no value equality, so a
			// different Image object always counts as a change.
			if (System.Collections.Generic.EqualityComparer<T>.Default.Equals (field, value))
				return false;
			else
			{
				field = value;
				NotifyPropertyChanged (name);
				return true;
			}
		}

		#endregion
	}

	class UINotificationViewModels : ObservableCollectionEx<UINotificationViewModel>
	{
		public UINotificationViewModels () : base () { }
	}
}
