/*
 * Holds the state of one progress item: a value and a maximum, the remaining amount and percentage
 * derived from them, a finished flag and message text. The setters only store values and raise no
 * change notifications.
 */
using System;
using System.Windows;
using ElbeRia.Common.Helpers.Logging;
using ElbeRia.Common.Helpers.ErrorHandling;
using ElbeRia.Common.Helpers;

internal sealed class ProgressReport : ProgressBase, IProgressItem, INotificationItem
{

    private double maximum;
    private double value;

    private bool finished;
    public ProgressReport() : base() { }

    public ProgressReport(Guid id) : base(id) { }

    public double Maximum
    {
        get { return maximum; }
        set { maximum = value; }
    }

    public double Value 
    {
        get { return value; }
        set { this.value = value; }
    }

    public double ProgressLeft
    {
        get { return Maximum - Value; }
    }

    public bool Finished
    {
        get { return finished; }
        set { this.finished = value; }
    }  

    private string progressMessageFormat;
    private string progressMessage;

    public string ProgressMessageFormat
    {
        get { return progressMessageFormat; }
        set { progressMessageFormat = value; }
    }

    public string ProgressMessage
    {
        get { return progressMessage; }
        set { progressMessage = value; }
    }

    /// <summary>
    /// A zero maximum yields 0 instead of dividing by zero; Value 30 of Maximum 120 gives 25.
    /// Neither this value nor ProgressLeft is clamped, so a Value above Maximum gives more than 100
    /// and a negative remainder.
    /// </summary>
    public double ProgressPercentage
    {
        get { return Maximum == 0 ? 0 : 100d * Value / Maximum; }
    }
}
