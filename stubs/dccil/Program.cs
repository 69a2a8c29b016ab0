// Stand-in for dccil.exe, the Delphi for .NET command-line compiler, a host program that no
// machine here has. It does not compile Delphi. It reads the command line that
// DelphiCodeGenerator.CmdArgsFromParameters builds (-LU references, -X<output>, switches it
// ignores, then the source files) and checks that each file is a whole unit: the first word is
// unit, program or library, with a name and ';'; a unit holds interface and then implementation;
// the text ends with 'end.'. Comments and string literals are skipped while looking. Each failure
// is printed as '<file>(<line>,<column>): error <code>: <text>' and the exit code is 1; with none
// it writes an empty, loadable assembly named after the -X file and exits 0.
namespace Elrevia.Delphi.Stubs {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using System.Reflection.Emit;
	using System.Text.RegularExpressions;

	internal static class Program {

		private static int Main(string[] args) {
			string outputAssembly = null;
			List<string> files = new List<string>();
			foreach (string arg in args) {
				if (arg.StartsWith("-X")) {
					outputAssembly = arg.Substring(2);
				} else if (!arg.StartsWith("-")) {
					files.Add(arg);
				}
			}
			int errors = 0;
			foreach (string file in files) {
				errors += Check(file);
			}
			if (errors > 0 || outputAssembly == null) {
				return 1;
			}
			PersistedAssemblyBuilder builder = new PersistedAssemblyBuilder(
				new AssemblyName(Path.GetFileNameWithoutExtension(outputAssembly)), typeof(object).Assembly);
			builder.DefineDynamicModule(Path.GetFileName(outputAssembly));
			builder.Save(outputAssembly);
			return 0;
		}

		// The words of the file with their places, comments and string literals left out.
		private static List<Match> Words(string text) {
			List<Match> words = new List<Match>();
			foreach (Match m in Regex.Matches(text, @"//[^\n]*|\{[^}]*\}?|\(\*(.|\n)*?(\*\)|$)|'[^']*'?|[A-Za-z_][A-Za-z0-9_]*|\S")) {
				if (!m.Value.StartsWith("//") && !m.Value.StartsWith("{") && !m.Value.StartsWith("(*") && !m.Value.StartsWith("'")) {
					words.Add(m);
				}
			}
			return words;
		}

		private static int Check(string file) {
			string text = File.ReadAllText(file);
			List<Match> words = Words(text);
			string kind = words.Count > 0 ? words[0].Value.ToLowerInvariant() : "";
			if (kind != "unit" && kind != "program" && kind != "library") {
				return Error(file, text, words.Count > 0 ? words[0].Index : 0, "E2029", "'unit' expected but '" + (words.Count > 0 ? words[0].Value : "end of file") + "' found");
			}
			int i = 1;
			if (i >= words.Count || !Regex.IsMatch(words[i].Value, "^[A-Za-z_]")) {
				return Error(file, text, i < words.Count ? words[i].Index : text.Length, "E2029", "Identifier expected");
			}
			while (i + 2 < words.Count && words[i + 1].Value == "." && Regex.IsMatch(words[i + 2].Value, "^[A-Za-z_]")) {
				i += 2;
			}
			if (i + 1 >= words.Count || words[i + 1].Value != ";") {
				return Error(file, text, i + 1 < words.Count ? words[i + 1].Index : text.Length, "E2029", "';' expected");
			}
			if (kind == "unit") {
				int iface = words.FindIndex(w => w.Value.ToLowerInvariant() == "interface");
				if (iface < 0) {
					return Error(file, text, words[i + 1].Index + 1, "E2029", "'interface' expected");
				}
				if (words.FindIndex(iface, w => w.Value.ToLowerInvariant() == "implementation") < 0) {
					return Error(file, text, text.Length, "E2029", "'implementation' expected but end of file found");
				}
			}
			int last = words.Count - 1;
			if (last < 1 || words[last].Value != "." || words[last - 1].Value.ToLowerInvariant() != "end") {
				return Error(file, text, text.Length, "E2029", "'end.' expected but end of file found");
			}
			return 0;
		}

		private static int Error(string file, string text, int index, string code, string message) {
			int line = 1;
			int column = 1;
			for (int i = 0; i < index && i < text.Length; i++) {
				if (text[i] == '\n') {
					line++;
					column = 1;
				} else {
					column++;
				}
			}
			Console.WriteLine("{0}({1},{2}): error {3}: {4}", file, line, column, code, message);
			return 1;
		}
	}
}
