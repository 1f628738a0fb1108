/*
 * Routes log lines through System.Diagnostics.Trace to a file. InitLog creates the log folder,
 * opens the log file stream, keeps it in FileStreams and registers a listener that stamps each
 * line with the local time and flushes it. LogInfo and LogError tag the text with the caller's
 * source line, class and method, write it through Trace and flush every kept stream. All three
 * swallow their own exceptions, so logging never throws to its caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace ElbeRia.Helpers
{
	public class TextWriterTraceListenerWithTime : TextWriterTraceListener
	{
		public TextWriterTraceListenerWithTime()
		{
		}

		public TextWriterTraceListenerWithTime(Stream stream)
			: base(stream)
		{
		}

		public TextWriterTraceListenerWithTime(string path)
			: base(path)
		{
		}

		public TextWriterTraceListenerWithTime(TextWriter writer)
			: base(writer)
		{
		}

		public TextWriterTraceListenerWithTime(Stream stream, string name)
			: base(stream, name)
		{
		}

		public TextWriterTraceListenerWithTime(string path, string name)
			: base(path, name)
		{
		}

		public TextWriterTraceListenerWithTime(TextWriter writer, string name)
			: base(writer, name)
		{
		}

		/// <summary>
		/// Only WriteLine gets the time stamp; text sent through Write alone has no prefix.
		/// </summary>
		public override void WriteLine(string message)
		{
			Write(DateTime.Now.ToString());
			Write(" ");
			base.WriteLine(message);
			Flush();
		}
	}

	public class Logger
	{
		/// <summary>
		/// Fixed per-user path under LocalApplicationData\ElbeRia\Logs.
		/// </summary>
		private static readonly string __logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ElbeRia", "Logs", "App.log");
		static List<FileStream> FileStreams = new List<FileStream>();

		public static void LogInfo(string sCustomRecordText)
		{
			try
			{
				StackTrace st = new StackTrace(true);
				// Frame 0 is this method, and frame 1 is the method that called it.
				StackFrame sf = st.GetFrame(1);
				MethodBase methodBase = sf.GetMethod();
				string className = methodBase.ReflectedType.FullName;
				string methodName = methodBase.Name;
				Trace.WriteLine("[" + sf.GetFileLineNumber() + "]" + className + "." + methodName + "() : " + sCustomRecordText);
				FileStreams.ForEach(fs => fs.Flush());
			}
			catch { }
		}

		public static void LogError(string sCustomRecordText)
		{
			try
			{
				StackTrace st = new StackTrace(true);
				// For the call from EmailHelper.SendEmail, the line reads "ERROR:
				// [n]ElbeRia.Helpers.EmailHelper.SendEmail() : text", where n is 0 when no debug
				// symbols are available.
				StackFrame sf = st.GetFrame(1);
				MethodBase methodBase = sf.GetMethod();
				string className = methodBase.ReflectedType.FullName;
				string methodName = methodBase.Name;
				Trace.WriteLine("ERROR: [" + sf.GetFileLineNumber() + "]" + className + "." + methodName + "() : " + sCustomRecordText);
				FileStreams.ForEach(fs => fs.Flush());
			}
			catch { }
		}

		/// <summary>
		/// Before this runs, FileStreams is empty, and log lines reach only the listeners Trace
		/// already has.
		/// </summary>
		public static void InitLog()
		{
			try
			{
				string logDir = Path.GetDirectoryName(__logPath);
				if (!Directory.Exists(logDir))
					Directory.CreateDirectory(logDir);

				FileStreamWithBackup fso = new FileStreamWithBackup(__logPath, 10 * 1024 * 1024, 1, FileMode.Append);
				FileStreams.Add(fso);
				TextWriterTraceListenerWithTime tf = new TextWriterTraceListenerWithTime(fso);
				tf.Name = __logPath;
				Trace.Listeners.Add(tf);
			}
			catch { }
		}
	}
}
