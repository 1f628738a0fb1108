// Stand-in for the Outlook events the add-in and its base-library stand-in subscribe to
// (Application.ItemSend, Inspectors.NewInspector, Inspector.Close). Linked as Compile items into
// 003 and 001. As in an imported type library, each event interface names its source interface
// and an event provider: subscribing advises a sink on the Outlook object's connection point, and
// Outlook calls the sink by the DispIds of the source interface.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Microsoft.Office.Interop.Outlook
{
	public delegate void InspectorsEvents_NewInspectorEventHandler([In][MarshalAs(UnmanagedType.Interface)] Inspector Inspector);

	public delegate void InspectorEvents_10_CloseEventHandler();

	/// <summary>
	/// Declares only ItemSend, unlike Outlook's ApplicationEvents_11, which has many more
	/// application events under the same IID; no sink helper here has a member for their DispIds.
	/// </summary>
	[ComImport, Guid("0006302C-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ApplicationEvents_11
	{
		[DispId(61442)]
		void ItemSend([In][MarshalAs(UnmanagedType.IDispatch)] object Item, [In][Out] ref bool Cancel);
	}

	[ComImport, Guid("00063079-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface InspectorsEvents
	{
		[DispId(61441)]
		void NewInspector([In][MarshalAs(UnmanagedType.Interface)] Inspector Inspector);
	}

	/// <summary>
	/// Declares only Close, unlike Outlook's InspectorEvents_10, which also has Activate,
	/// Deactivate and the other inspector window events.
	/// </summary>
	[ComImport, Guid("0006302A-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface InspectorEvents_10
	{
		[DispId(61448)]
		void Close();
	}

	[ComVisible(false), ComEventInterface(typeof(ApplicationEvents_11), typeof(ApplicationEvents_11_EventProvider))]
	public interface ApplicationEvents_11_Event
	{
		event ApplicationEvents_11_ItemSendEventHandler ItemSend;
	}

	[ComVisible(false), ComEventInterface(typeof(InspectorsEvents), typeof(InspectorsEvents_EventProvider))]
	public interface InspectorsEvents_Event
	{
		event InspectorsEvents_NewInspectorEventHandler NewInspector;
	}

	[ComVisible(false), ComEventInterface(typeof(InspectorEvents_10), typeof(InspectorEvents_10_EventProvider))]
	public interface InspectorEvents_10_Event
	{
		event InspectorEvents_10_CloseEventHandler Close;
	}

	[ClassInterface(ClassInterfaceType.None)]
	public sealed class ApplicationEvents_11_SinkHelper : ApplicationEvents_11
	{
		internal ApplicationEvents_11_ItemSendEventHandler Handler;

		public void ItemSend(object Item, ref bool Cancel)
		{
			Handler(Item, ref Cancel);
		}
	}

	[ClassInterface(ClassInterfaceType.None)]
	public sealed class InspectorsEvents_SinkHelper : InspectorsEvents
	{
		internal InspectorsEvents_NewInspectorEventHandler Handler;

		public void NewInspector(Inspector Inspector)
		{
			Handler(Inspector);
		}
	}

	[ClassInterface(ClassInterfaceType.None)]
	public sealed class InspectorEvents_10_SinkHelper : InspectorEvents_10
	{
		internal InspectorEvents_10_CloseEventHandler Handler;

		public void Close()
		{
			Handler();
		}
	}

	internal sealed class ApplicationEvents_11_EventProvider : ConnectionPointEventProvider, ApplicationEvents_11_Event
	{
		public ApplicationEvents_11_EventProvider(object source)
			: base(source, typeof(ApplicationEvents_11).GUID)
		{
		}

		public event ApplicationEvents_11_ItemSendEventHandler ItemSend
		{
			add { Advise(value, new ApplicationEvents_11_SinkHelper { Handler = value }); }
			remove { Unadvise(value); }
		}
	}

	internal sealed class InspectorsEvents_EventProvider : ConnectionPointEventProvider, InspectorsEvents_Event
	{
		public InspectorsEvents_EventProvider(object source)
			: base(source, typeof(InspectorsEvents).GUID)
		{
		}

		public event InspectorsEvents_NewInspectorEventHandler NewInspector
		{
			add { Advise(value, new InspectorsEvents_SinkHelper { Handler = value }); }
			remove { Unadvise(value); }
		}
	}

	internal sealed class InspectorEvents_10_EventProvider : ConnectionPointEventProvider, InspectorEvents_10_Event
	{
		public InspectorEvents_10_EventProvider(object source)
			: base(source, typeof(InspectorEvents_10).GUID)
		{
		}

		public event InspectorEvents_10_CloseEventHandler Close
		{
			add { Advise(value, new InspectorEvents_10_SinkHelper { Handler = value }); }
			remove { Unadvise(value); }
		}
	}

	/// <summary>
	/// One sink per handler: adding advises it on the source's connection point, removing
	/// unadvises the cookie kept for that handler.
	/// </summary>
	internal abstract class ConnectionPointEventProvider
	{
		private readonly IConnectionPointContainer container;
		private readonly Guid sourceInterfaceId;
		private readonly List<KeyValuePair<Delegate, int>> cookies = new List<KeyValuePair<Delegate, int>>();
		private IConnectionPoint connectionPoint;

		protected ConnectionPointEventProvider(object source, Guid sourceInterfaceId)
		{
			container = (IConnectionPointContainer)source;
			this.sourceInterfaceId = sourceInterfaceId;
		}

		protected void Advise(Delegate handler, object sink)
		{
			lock (cookies)
			{
				if (connectionPoint == null)
				{
					Guid iid = sourceInterfaceId;
					container.FindConnectionPoint(ref iid, out connectionPoint);
				}

				int cookie;
				connectionPoint.Advise(sink, out cookie);
				cookies.Add(new KeyValuePair<Delegate, int>(handler, cookie));
			}
		}

		protected void Unadvise(Delegate handler)
		{
			lock (cookies)
			{
				int index = cookies.FindLastIndex(c => c.Key.Equals(handler));
				if (index < 0)
				{
					return;
				}

				connectionPoint.Unadvise(cookies[index].Value);
				cookies.RemoveAt(index);
			}
		}
	}
}
