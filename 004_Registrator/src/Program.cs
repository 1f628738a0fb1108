/*
 * Registers or unregisters the add-in assembly found next to this executable as a COM server,
 * either in-process through RegistrationServices or by running regasm from the .NET 4 framework
 * folder. Main reads the switches, picks one of these two routes and turns the result into an exit
 * code: 0 for success or no action, 1 when the file is missing on the in-process route, 2 when
 * registering fails, 3 when unregistering fails and 255 for any exception.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Registrator
{
	static class Program
	{
		[STAThread]
		static int Main(string[] parameters)
		{
			// The debugger prompt is shown only when none is attached yet, before any other switch
			// is read.
			if(parameters.Contains("/debug"))
			{
				if(!Debugger.IsAttached)
				{
					Debugger.Launch();
				}
			}
			// If both register and unregister switches are given, registering wins because
			// bRegister is tested first.
			bool bRegister = parameters.Contains("/r") ||
				parameters.Contains("/register");
			bool bUnregister = parameters.Contains("/u") ||
				parameters.Contains("/unregister");
			bool bx64 = parameters.Contains("/x64");
			bool bLog = parameters.Contains("/log");
			bool bRegasm = parameters.Contains("/regasm");

			if(!bRegister && !bUnregister) return 0;

			try
			{
				// The add-in is looked up in the folder of the running executable, not in the
				// current working directory.
				string addinDir =
					Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
				string addinPath = Path.Combine(addinDir, "ElbeRia.OutlookAddin.dll");

				if(bRegasm)
				{
					// The /x64 switch selects the Framework64 regasm; without it the 32-bit one is
					// run.
					string regasmPath = GetRegasmPath(bx64);
					string output = null;
					if(bRegister)
					{
						if(!RegisterCOM(regasmPath, addinPath, ref output)) return 2;
					}
					else
					{
						if(!UnRegisterCOM(regasmPath, addinPath, ref output)) return 3;
					}
					if(bLog)
					{
						// With /log the captured regasm output is saved in the temp folder and
						// opened with its associated program.
						string file = Path.Combine(Path.GetTempPath(), "elberia_register.log");
						File.WriteAllText(file, output);
						Process.Start(new ProcessStartInfo(file));
					}
				}
				else
				{
					if(!File.Exists(addinPath)) return 1;
					Assembly assembly = Assembly.LoadFile(addinPath);

					RegistrationServices rs = new RegistrationServices();
					if(bRegister)
					{
						// SetCodeBase records the file path in the registration, so COM can load
						// the assembly from its own folder.
						if(!rs.RegisterAssembly(assembly, AssemblyRegistrationFlags.SetCodeBase))
							return 2;
					}
					else
					{
						if(!rs.UnregisterAssembly(assembly))
							return 3;
					}
				}
			}
			catch(Exception)
			{
				return 255;
			}

			return 0;
		}

		static string GetRegasmPath(bool x64)
		{
			string regasmPath;
			try
			{
				// When WINDIR is unset, Path.Combine throws on the null value and the fixed
				// C:\Windows path below is used instead.
				regasmPath = Path.Combine(Environment.GetEnvironmentVariable("WINDIR"),
					x64 ? @"Microsoft.NET\Framework64\v4.0.30319\regasm.exe" :
					@"Microsoft.NET\Framework\v4.0.30319\regasm.exe");
			}
			catch(Exception)
			{
				regasmPath = x64 ? @"C:\Windows\Microsoft.NET\Framework64\v4.0.30319\regasm.exe" :
					@"C:\Windows\Microsoft.NET\Framework\v4.0.30319\regasm.exe";
			}
			return regasmPath;
		}

		/// <summary>
		/// Runs regasm with /codebase in a hidden window, captures its standard output into output
		/// and returns true only for exit code 0.
		/// </summary>
		static bool RegisterCOM(string regasmPath, string addinPath, ref string output)
		{
			Process process = new Process();
			process.StartInfo = new ProcessStartInfo(regasmPath, "\"" + addinPath + "\" /codebase ");
			process.StartInfo.CreateNoWindow = true;
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.UseShellExecute = false;
			process.Start();
			// The captured text is turned back into bytes with the default ANSI code page and
			// those bytes are decoded as code page 866, so the log is read as 866 text. It is read
			// before waiting, so the tool never blocks on a full output pipe.
			output = Encoding.GetEncoding(866).GetString(Encoding.Default.
				GetBytes(process.StandardOutput.ReadToEnd()));
			process.WaitForExit();
			return (process.ExitCode == 0);
		}

		static bool UnRegisterCOM(string regasmPath, string addinPath, ref string output)
		{
			Process process = new Process();
			// Works like RegisterCOM but passes /u, so regasm removes the registration.
			process.StartInfo = new ProcessStartInfo(regasmPath, "\"" + addinPath + "\" /u ");
			process.StartInfo.CreateNoWindow = true;
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.UseShellExecute = false;
			process.Start();
			output = Encoding.GetEncoding(866).GetString(Encoding.Default.
				GetBytes(process.StandardOutput.ReadToEnd()));
			process.WaitForExit();
			return (process.ExitCode == 0);
		}
	}
}
