using ElbeRia.Core;
using PostSharp.Aspects;
using System;
using System.Collections;
using System.Reflection;

namespace ElbeRia.PostSharp
{
	
	/// <summary>
	/// Custom attribute used to refresh properties after the update of another property
	/// </summary>
	/// <example>
	/// <code>
	/// [NotifyChangedProperty("IsVisible")]
	/// public string Text
	/// {
	///		set{ ...}
	///		get{...}
	///	}
	/// 
	/// [NotifyDependentProperty("Text")]
	/// public bool IsVisible
	/// {
	/// 
	/// }
	/// </code>
	/// 
	/// </example>
	[Serializable]
	public class NotifyDependentProperty : OnMethodBoundaryAspect
	{

		/// <summary>
		/// PropertyName is the property announced afterwards. The property being watched is taken
		/// from the accessor's own name.
		/// </summary>
		public NotifyDependentProperty(string propertyName)
		{
			PropertyName = propertyName;
		}

		public string PropertyName { get; private set; }

		public override void OnEntry(MethodExecutionArgs args)
		{
			// Get the value of the property before it changes
			var propertyName = args.Method.Name.Substring(args.Method.Name.IndexOf("_") + 1);

			if (args.Method.Name.StartsWith("get_"))
			{
				return;
			}

			// Get an instance of the property
			PropertyInfo aux = args.Instance.GetType().GetProperty(propertyName);
			// The old value is read before the setter runs and kept in MethodExecutionTag for
			// OnSuccess.
			args.MethodExecutionTag = aux.GetValue(args.Instance, null);
		}

		public override void OnSuccess(MethodExecutionArgs args)
		{
			var propertyName = args.Method.Name.Substring(args.Method.Name.IndexOf("_") + 1);

			if (args.Method.Name.StartsWith("get_"))
			{
				return;
			}

			// Get an instance of the property
			PropertyInfo aux = args.Instance.GetType().GetProperty(propertyName);

			// Check if the property has changed
			if (args.MethodExecutionTag != aux.GetValue(args.Instance, null) || args.MethodExecutionTag is IEnumerable)
			{
				// Only NotifyObject instances can raise the event; for other types nothing
				// happens.
				if (args.Instance is NotifyObject)
				{
					(args.Instance as NotifyObject).RaisePropertyChanged(PropertyName);
				}
			}
		}
	}

}
