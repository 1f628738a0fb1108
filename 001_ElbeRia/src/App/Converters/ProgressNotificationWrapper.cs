/*
 * Exposes a ProgressState through the IProgressDisplay and IProgressFormatter interfaces, with
 * every getter reading straight from the wrapped notification and every setter writing back to it.
 * The Maximum, Value and ProgressMessageFormat setters copy the current value into a local, let
 * SetProperty decide whether to proceed, store the result, raise change notices for dependent
 * properties and rebuild ProgressMessage from the format. The class keeps no fields of its own.
 */
using ElbeRia.Common;

namespace App.Converters
{
    internal sealed class ProgressNotificationWrapper : NotificationWrapperBase, IProgressDisplay, IProgressFormatter
    {
		public ProgressNotificationWrapper(ProgressState notification, ProgressContext context) : base(notification, context)
        {
        }
        /// <summary>
        /// Typed view of the base Notification that all members below go through; the as cast
        /// yields null if the base holds anything other than a ProgressState.
        /// </summary>
        public ProgressState ProgressNotification
        {
            get
            {
                return Notification as ProgressState;
            }
        }
        public double Maximum
        {
            get
            {
                return ProgressNotification.Maximum;
            }
            set
            {
                double current = ProgressNotification.Maximum;
                // Works on a local copy because the value lives in the notification rather than in
                // a field, and the block runs only when SetProperty returns true.
                if (this.SetProperty(ref current, value, c.en(619987081)))
                {
					// The private setter discards the assigned value and only announces the
					// change; the getter always reads the notification, so it is stored first.
					ProgressNotification.Maximum = current;
					ProgressLeft = current;
                    OnPropertyChanged(c.en(619987127));
                    OnPropertyChanged(c.en(619987117));
                    string message = string.Empty;
                    try
                    {
                        // Placeholders are {0} Value, {1} Maximum and {2} ProgressPercentage, so
                        // the format "{0} of {1}" with Value 3 and Maximum 10 gives "3 of 10"; a
                        // FormatException from a bad format is swallowed and the message stays
                        // empty.
                        message = string.Format(ProgressMessageFormat, Value, value, ProgressPercentage);
                    }
                    catch {}
                    ProgressNotification.ProgressMessage = message;
                }
            }
        }
        public double Value
        {
            get
            {
                return ProgressNotification.Value;
            }
            set
            {
                double current = ProgressNotification.Value;
                if (this.SetProperty(ref current, value, c.en(619987270)))
                {
					// Same order as the Maximum setter: store, announce, then rebuild the message.
					ProgressNotification.Value = current;
					ProgressLeft = current;
                    OnPropertyChanged(c.en(619987127));
                    OnPropertyChanged(c.en(619987117));
                    string message = string.Empty;
                    try
                    {
                        // By this point the new Value is already stored, so the value argument and
                        // the Value property agree.
                        message = string.Format(ProgressMessageFormat, value, Maximum, ProgressPercentage);
                    }
                    catch {}
                    ProgressNotification.ProgressMessage = message;
                }
            }
        }
        public double ProgressLeft
        {
            get
            {
                return ProgressNotification.ProgressLeft;
            }
            // The getter reads the notification, so nothing assigned through this setter is ever
            // kept.
            private set
            {
                OnPropertyChanged(c.en(619987314));
            }
        }
        public bool Finished
        {
            get
            {
                return ProgressNotification.Finished;
            }
            set
            {
                bool current = ProgressNotification.Finished;
                // Unlike Maximum and Value, a change here only stores the flag: it raises no extra
                // notices and leaves the message as it is.
                if (this.SetProperty(ref current, value, c.en(619987301)))
                {
                    ProgressNotification.Finished = current;
                }
            }
        }
        public string ProgressMessageFormat
        {
            get
            {
                return ProgressNotification.ProgressMessageFormat;
            }
            set
            {
                string current = ProgressNotification.ProgressMessageFormat;
                if (this.SetProperty(ref current, value, c.en(619987220)))
                {
                    ProgressNotification.ProgressMessageFormat = current;
                }
                // These steps sit outside the if, so the change notice and the message rebuild run
                // even when SetProperty returns false.
                OnPropertyChanged(c.en(619987127));
                string message = string.Empty;
                try
                {
                    // A null format makes string.Format throw ArgumentNullException, which is
                    // caught and leaves ProgressMessage empty.
                    message = string.Format(value, Value, Maximum, ProgressPercentage);
                }
                catch {}
                ProgressNotification.ProgressMessage = message;
            }
        }
        public string ProgressMessage
        {
            get
            {
                // Within this class it is written only by the rebuild steps in the setters above.
                return ProgressNotification.ProgressMessage;
            }
        }
        public double ProgressPercentage
        {
            get
            {
                // The setters read this after storing the new Value or Maximum, so any
                // recalculation done by the notification shows up in the message.
                return ProgressNotification.ProgressPercentage;
            }
        }
    }
}
