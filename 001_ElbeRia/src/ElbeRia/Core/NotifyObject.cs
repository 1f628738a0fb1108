/*
 * Lets subclasses tell subscribers, such as data bindings, that one of their properties changed.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ElbeRia.Core
{
    public class NotifyObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An omitted name arrives as null, which the INotifyPropertyChanged convention reads as
        /// every property changing.
        /// </summary>
        public void NotifyPropertyChanged([Optional]string propertyName)
        {
            // With no subscribers the event is null, so invoking it without this check would
            // throw.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
