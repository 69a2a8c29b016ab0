// Stand-in for System.CodeDom.Compiler.Executor, compiled into the library in place of the
// package's (warning CS0436). The served System.CodeDom's Executor starts the whole command line
// as one file name and fails on this machine; this one splits off the quoted program path and
// passes the rest as its arguments. Only the member that DelphiCodeGenerator.Compile calls.
namespace System.CodeDom.Compiler {
	using System;
	using System.Diagnostics;
	using System.IO;

	internal static class Executor {

		public static int ExecWaitWithCapture(IntPtr userToken, string cmd, TempFileCollection tempFiles, ref string outputName, ref string errorName) {
			string program = cmd;
			string arguments = "";
			if (cmd.StartsWith("\"")) {
				int end = cmd.IndexOf('"', 1);
				program = cmd.Substring(1, end - 1);
				arguments = cmd.Substring(end + 1).TrimStart();
			}
			if (outputName == null) {
				outputName = tempFiles.AddExtension("out");
			}
			if (errorName == null) {
				errorName = tempFiles.AddExtension("err");
			}
			ProcessStartInfo info = new ProcessStartInfo(program, arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			using (Process process = Process.Start(info)) {
				System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
				File.WriteAllText(outputName, process.StandardOutput.ReadToEnd());
				File.WriteAllText(errorName, error.Result);
				process.WaitForExit();
				return process.ExitCode;
			}
		}
	}
}
