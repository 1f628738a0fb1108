using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace ElbeRia.Helpers.Collections
{
    /// <summary>
    /// Observable collection that may be changed from any thread: a change is passed to each
    /// listener owned by a dispatcher (a window's view of the list) on that dispatcher's thread.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        public ObservableCollectionEx() : base()
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handlers = CollectionChanged;
            if (handlers == null)
                return;

            using (BlockReentrancy())
            {
                foreach (NotifyCollectionChangedEventHandler handler in handlers.GetInvocationList())
                {
                    // Invoke waits for the listener, so the list does not change again before it
                    // has seen this change.
                    var owner = handler.Target as DispatcherObject;
                    if (owner != null && !owner.CheckAccess())
                        owner.Dispatcher.Invoke(DispatcherPriority.DataBind, handler, this, e);
                    else
                        handler(this, e);
                }
            }
        }
    }
}
