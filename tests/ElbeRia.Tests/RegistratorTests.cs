using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ElbeRia.Tests
{
	public class RegistratorTests
	{
		static int Run(string args)
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Registrator.exe");
			using (var process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false }))
			{
				process.WaitForExit();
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
	}
}
