/*
 * Wraps a ProgressReport held by the NotificationViewModel base and exposes its progress fields
 * for binding. The Value, Maximum, Finished and ProgressMessageFormat setters compare the new
 * value against the report's current one through SetProperty, write it into the report only when
 * it differs, then raise change notices. Value, Maximum and ProgressMessageFormat also rebuild the
 * report's ProgressMessage from the format, the value, the maximum and the percentage.
 */
using ElbeRia.Common;

namespace Converters
{
    internal sealed class ProgressBarModel : NotificationViewModel, IProgressItem, INotificationItem
    {
        public ProgressBarModel(ProgressReport notification, NotificationCenter notificationCenter)
            : base(notification, notificationCenter)
        {
        }
        /// <summary>
        /// Casts the base Notification with "as", so it is null if the notification is not a
        /// ProgressReport, and every accessor below then throws.
        /// </summary>
        public ProgressReport ProgressNotification
        {
            get
            {
                return Notification as ProgressReport;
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
                double maximum = ProgressNotification.Maximum;
                // SetProperty runs against a local copy of the report's maximum, so a true result
                // means the value differs and the copy now holds it, and only then is the report
                // updated.
                bool changed = this.SetProperty<double>(ref maximum, value, StringResolver.GetString(-71975855));
                if (changed)
                {
                    // The ProgressLeft setter ignores the number passed and only raises its change
                    // notice, so the getter re-reads the report.
                    ProgressLeft = maximum;
                    ProgressNotification.Maximum = maximum;
                    RaisePropertyChanged(StringResolver.GetString(-71975865));
                    RaisePropertyChanged(StringResolver.GetString(-71975891));
                    string message = string.Empty;
                    // The format takes the value as {0}, the maximum as {1} and the percentage as
                    // {2}; with "{0}/{1}", Value 3 and Maximum 10 the message becomes "3/10".
                    try
                    {
                        message = string.Format(ProgressMessageFormat, Value, value, ProgressPercentage);
                    }
                    catch
                    {
                    }
                    // If formatting throws, for example on a null or malformed format, the
                    // report's message is set to an empty string.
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
                // The same compare-then-copy pattern as Maximum, applied to the report's current
                // value.
                bool changed = this.SetProperty<double>(ref current, value, StringResolver.GetString(-71975914));
                if (changed)
                {
                    ProgressLeft = current;
                    ProgressNotification.Value = current;
                    RaisePropertyChanged(StringResolver.GetString(-71975865));
                    RaisePropertyChanged(StringResolver.GetString(-71975891));
                    string message = string.Empty;
                    try
                    {
                        message = string.Format(ProgressMessageFormat, value, Maximum, ProgressPercentage);
                    }
                    catch
                    {
                    }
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
            private set
            {
                RaisePropertyChanged(StringResolver.GetString(-71975926));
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
                bool finished = ProgressNotification.Finished;
                // Only the report's flag is updated; no other property notices are raised here.
                bool changed = this.SetProperty<bool>(ref finished, value, StringResolver.GetString(-71975691));
                if (changed)
                {
                    ProgressNotification.Finished = finished;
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
                string format = ProgressNotification.ProgressMessageFormat;
                // The format is stored only if it differs, but the steps below run on every
                // assignment.
                bool changed = this.SetProperty<string>(ref format, value, StringResolver.GetString(-71975708));
                if (changed)
                {
                    ProgressNotification.ProgressMessageFormat = format;
                }
                // Raises one of the same notices that the Value and Maximum setters raise.
                RaisePropertyChanged(StringResolver.GetString(-71975865));
                string message = string.Empty;
                try
                {
                    // Formats with the incoming string, so an unchanged format still rewrites
                    // ProgressMessage.
                    message = string.Format(value, Value, Maximum, ProgressPercentage);
                }
                catch
                {
                }
                ProgressNotification.ProgressMessage = message;
            }
        }
        /// <summary>
        /// Read-only here; it changes only through the setters above writing into the report.
        /// </summary>
        public string ProgressMessage
        {
            get
            {
                return ProgressNotification.ProgressMessage;
            }
        }
        /// <summary>
        /// Read from the report as is; this class never computes it.
        /// </summary>
        public double ProgressPercentage
        {
            get
            {
                return ProgressNotification.ProgressPercentage;
            }
        }
    }
}
