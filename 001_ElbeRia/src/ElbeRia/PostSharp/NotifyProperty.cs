/*
 * PostSharp boundary aspect that raises change notifications for property setters. OnEntry reads
 * the property's current value before the setter body runs and stores it in MethodExecutionTag.
 * OnSuccess reads the value again after the setter returns, and calls NotifyPropertyChanged when
 * the instance is a NotifyObject. Getter calls return early from both methods.
 */
using System;
using PostSharp.Aspects;
using PostSharp.Extensibility;
using ElbeRia.Core;
using System.Reflection;
using System.Collections;

namespace ElbeRia.PostSharp
{
	[System.Reflection.Obfuscation(Exclude=true)]
	[Serializable]
    public class NotifyProperty : OnMethodBoundaryAspect
	{
        public override void OnEntry(MethodExecutionArgs args)
        {
            // The property name is taken from after the first underscore, so "set_Title" gives
            // "Title".
            string property = args.Method.Name.Substring(args.Method.Name.IndexOf("_") + 1);
            bool isGet = args.Method.Name.StartsWith("get_");
            if (isGet) return;
            PropertyInfo info = args.Instance.GetType().GetProperty(property);
            args.MethodExecutionTag = info.GetValue(args.Instance, null);
        }

        public override void OnSuccess(MethodExecutionArgs args)
        {
            string property = args.Method.Name.Substring(args.Method.Name.IndexOf("_") + 1);

            bool isGet = args.Method.Name.StartsWith("get_");
            if (isGet) return;
            PropertyInfo info = args.Instance.GetType().GetProperty(property);
            // Values are compared as object references. An enumerable old value always raises the
            // notification.
            if ((args.MethodExecutionTag != info.GetValue(args.Instance, null)) || args.MethodExecutionTag is IEnumerable)
            {
                if (args.Instance is NotifyObject)
                {
                    NotifyObject no = args.Instance as NotifyObject;
                    no.NotifyPropertyChanged(property);
                }
            }

        }
	}
}
