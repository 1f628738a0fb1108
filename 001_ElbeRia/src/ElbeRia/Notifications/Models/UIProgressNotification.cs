using System;

namespace ElbeRia.Notifications.Models
{
	/// <summary>
	/// Plain data holder; setters raise no change events, so bound views only refresh through the
	/// view model.
	/// </summary>
	class UIProgressNotification : UINotification, IUIProgressNotification, IUINotification
	{
		private double uiMaximum;
		/// <summary>
		/// gets or sets maximum progress value
		/// </summary>
		public double Maximum
		{
			get { return uiMaximum; }
			set { uiMaximum = value; }
		}

		private double uiValue;
		/// <summary>
		/// gets or sets current progress value
		/// </summary>
		public double Value
		{
			get { return uiValue; }
			set { uiValue = value; }
		}

		/// <summary>
		/// amount of progress left - is equal to <code>Maximum - Value</code>
		/// </summary>
		public double ProgressLeft
		{
			// Not clamped; goes negative if Value exceeds Maximum, e.g. Maximum 100, Value 120
			// gives -20.
			get { return Maximum - Value; }
		}

		private bool uiFinished;
		/// <summary>
		/// gets or sets if this progress is finished
		/// </summary>
		public bool Finished
		{
			get { return uiFinished; }
			set { uiFinished = value; }
		}

		private string uiProgressMessageFormat;
		public string ProgressMessageFormat
		{
			get { return uiProgressMessageFormat; }
			set { uiProgressMessageFormat = value; }
		}

		private string uiProgressMessage;
		/// <summary>
		/// text to be shown when progress changes
		/// </summary>
		public string ProgressMessage
		{
			get { return uiProgressMessage; }
			set { uiProgressMessage = value; }
		}

		/// <summary>
		/// progress percentage read only
		/// </summary>
		public double ProgressPercentage
		{
			// No guard on Maximum: zero Maximum gives infinity or NaN. Example: Value 25, Maximum
			// 200 gives 12.5.
			get { return 100.0 * Value / Maximum; }
		}

		public UIProgressNotification () :
			base () { }

		public UIProgressNotification (Guid id) :
			base (id) { }
	}
}
