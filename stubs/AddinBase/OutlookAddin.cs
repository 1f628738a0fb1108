// Stand-in for the shared Outlook add-in base library that Addin.cs names in its first using:
// one OutlookAddin instance that wraps each compose window (Inspector) Outlook opens and keeps
// the wrapper in WrappedObjects until the window closes. Written from the add-in's calls; linked
// as a Compile item into 003 (ElbeRia.OutlookAddin.csproj).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace Actonica.Outlook.Shared
{
	[ComVisible(false)]
	public class OutlookAddin
	{
		private static readonly OutlookAddin instance = new OutlookAddin();

		private readonly WrappedObjectCollection wrappedObjects = new WrappedObjectCollection();

		/// <summary>
		/// Held so that the NewInspector subscription lives as long as the wrapping.
		/// </summary>
		private Inspectors inspectors;

		private InspectorsEvents_NewInspectorEventHandler newInspectorHandler;

		public static OutlookAddin Instance
		{
			get { return instance; }
		}

		public WrappedObjectCollection WrappedObjects
		{
			get { return wrappedObjects; }
		}

		/// <summary>
		/// From now on each new Inspector gets the wrapper made by wrap, kept until its Close;
		/// onWrappingSuccess is told of each wrapper once it is kept.
		/// </summary>
		public void StartWrapping<T>(Application application, Func<Inspector, T> wrap, Action<T> onWrappingSuccess) where T : class
		{
			if (application == null)
				throw new ArgumentNullException("application");
			if (wrap == null)
				throw new ArgumentNullException("wrap");

			StopWrapping();
			inspectors = application.Inspectors;
			newInspectorHandler = inspector =>
			{
				T wrapper = wrap(inspector);
				InspectorEvents_10_CloseEventHandler closeHandler = null;
				closeHandler = () =>
				{
					inspector.Close -= closeHandler;
					wrappedObjects.Remove(inspector);
				};
				inspector.Close += closeHandler;
				wrappedObjects.Add(inspector, wrapper);
				if (onWrappingSuccess != null)
				{
					onWrappingSuccess(wrapper);
				}
			};
			inspectors.NewInspector += newInspectorHandler;
		}

		/// <summary>
		/// Stops wrapping new Inspectors and forgets the wrappers kept so far.
		/// </summary>
		public void StopWrapping()
		{
			if (inspectors != null)
			{
				inspectors.NewInspector -= newInspectorHandler;
				inspectors = null;
				newInspectorHandler = null;
			}
			wrappedObjects.Clear();
		}
	}

	/// <summary>
	/// The wrappers by their Inspector; an Inspector that has none gives null.
	/// </summary>
	[ComVisible(false)]
	public class WrappedObjectCollection
	{
		private readonly Dictionary<Inspector, object> wrappers = new Dictionary<Inspector, object>();

		public object this[Inspector inspector]
		{
			get
			{
				object wrapper;
				return inspector != null && wrappers.TryGetValue(inspector, out wrapper) ? wrapper : null;
			}
		}

		internal void Add(Inspector inspector, object wrapper)
		{
			wrappers[inspector] = wrapper;
		}

		internal void Remove(Inspector inspector)
		{
			wrappers.Remove(inspector);
		}

		internal void Clear()
		{
			wrappers.Clear();
		}
	}
}
