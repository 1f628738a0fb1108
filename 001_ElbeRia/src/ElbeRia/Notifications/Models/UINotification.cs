/*
 * Carries one notification's texts, image and command controls; the command lists may be changed
 * from any thread, as ObservableCollectionEx passes each change to dispatcher-owned listeners on
 * their own thread.
 */
using System;
using System.Drawing;
using ElbeRia.Helpers.Collections;

namespace ElbeRia.Notifications.Models
{
	/// <summary>
	/// Plain data holder of a notification; the view model raises the change events.
	/// </summary>
	class UINotification : IUINotification
	{
		public Guid Id { get; private set; }
		public string Title { get; set; }
		public string Message { get; set; }
		public Uri ImageUrl { get; set; }
		public Image Image { get; set; }
		public bool UseImageProperty { get; set; }
		public bool Visible { get; set; }
		/// <summary>
		/// Not part of IUINotification; only CommandHyperlinks is reachable through it.
		/// </summary>
		public ObservableCollectionEx<IUINotificationCommandControl> CommandButtons { get; private set; }
		public ObservableCollectionEx<IUINotificationCommandControl> CommandHyperlinks { get; private set; }

		/// <summary>
		/// A fresh Guid is made when no id is given; both lists are created here once.
		/// </summary>
		public UINotification () :
			this (Guid.NewGuid ()) { }

		public UINotification (Guid id)
		{
			Id = id;
			CommandButtons = new ObservableCollectionEx<IUINotificationCommandControl> ();
			CommandHyperlinks = new ObservableCollectionEx<IUINotificationCommandControl> ();
		}
	}
}
