using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ElbeRia.Tests
{
	public class RegistratorTests
	{
		static int Run(string args, string windir = null)
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Registrator.exe");
			var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false };
			if (windir != null)
				start.EnvironmentVariables["WINDIR"] = windir;
			using (var process = Process.Start(start))
			{
				if (!process.WaitForExit(30000))
				{
					process.Kill();
					return -1;
				}
				return process.ExitCode;
			}
		}

		[Fact]
		public void DoesNothingUnaskedAndExitsOneWhereTheAddinIsMissing()
		{
			// Under Mono the main module is mono itself, so the add-in is looked for beside mono.
			Assert.Equal(0, Run(""));
			Assert.Equal(1, Run("/r"));
		}

		[Fact]
		public void RegasmThatWritesMoreThanAPipeHoldsIsReadToItsEnd()
		{
			// A regasm.exe under WINDIR that writes 200,000 characters; Mono starts it by the path
			// with its backslashes read as slashes.
			string windir = Path.Combine(Path.GetTempPath(), "elberia-windir-" + Guid.NewGuid().ToString("N"));
			string regasm = Path.Combine(windir, "Microsoft.NET", "Framework", "v4.0.30319", "regasm.exe");
			Directory.CreateDirectory(Path.GetDirectoryName(regasm));
			File.WriteAllText(regasm, "#!/bin/sh\nhead -c 200000 /dev/zero | tr '\\000' x\n");
			Process.Start("chmod", "+x \"" + regasm + "\"").WaitForExit();
			try
			{
				Assert.Equal(0, Run("/r /regasm", windir));
				Assert.Equal(0, Run("/u /regasm", windir));
			}
			finally
			{
				Directory.Delete(windir, true);
			}
		}
	}
}
