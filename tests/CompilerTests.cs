/*
 * Runs DelphiCodeGenerator's compile entry points from start to finish. One test compiles a
 * CodeDOM in memory, one compiles a broken source string and checks the single error parsed back
 * into a CompilerError, and one compiles a file on disk into a named DLL.
 */
namespace Elrevia.Delphi.Tests {
	using System;
	using System.CodeDom;
	using System.CodeDom.Compiler;
	using System.IO;
	using Xunit;

	// DelphiCodeGenerator as an ICodeCompiler, through the dccil.exe stand-in.
	public class CompilerTests {
		private ICodeCompiler compiler = new DelphiCodeGenerator();
		/// <summary>
		/// The "{ end. }" is a comment, so the end check has to skip it and find the real "end."
		/// after it.
		/// </summary>
		private const string Good = "unit Demo.Good;\ninterface\nimplementation\n{ end. } \nend.\n";

		[Fact]
		public void CompilesADomInMemory() {
			CodeTypeDeclaration circle;
			CompilerParameters parameters = new CompilerParameters();
			parameters.GenerateInMemory = true;
			CompilerResults results = compiler.CompileAssemblyFromDomBatch(parameters, new CodeCompileUnit[] { Dom.Unit(Dom.Shapes(out circle)) });
			Assert.Empty(results.Errors);
			Assert.Equal(0, results.NativeCompilerReturnValue);
			Assert.NotNull(results.CompiledAssembly);
		}

		[Fact]
		public void GivesTheErrorsOfABrokenSource() {
			CompilerResults results = compiler.CompileAssemblyFromSource(new CompilerParameters(), "unit Demo.Broken;\ninterface\nimplementation\nbegin\n");
			Assert.Equal(1, results.NativeCompilerReturnValue);
			CompilerError error = (CompilerError)Assert.Single(results.Errors);
			// The source string is compiled from a temporary file whose name ends in ".0.pas";
			// Output holds the raw compiler line that the error was parsed from.
			Assert.EndsWith(".0.pas", error.FileName);
			Assert.Equal(5, error.Line);
			Assert.Equal(1, error.Column);
			Assert.Equal("E2029", error.ErrorNumber);
			Assert.Equal("'end.' expected but end of file found", error.ErrorText);
			Assert.False(error.IsWarning);
			Assert.Contains(error.FileName + "(5,1): error E2029: 'end.' expected but end of file found", results.Output[0]);
		}

		[Fact]
		public void CompilesFilesToAnAssemblyOnDisk() {
			// A Guid name keeps runs from colliding, and the DLL shares its base name with the
			// source, which the assembly-name check below depends on.
			string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pas");
			File.WriteAllText(source, Good);
			CompilerParameters parameters = new CompilerParameters();
			parameters.OutputAssembly = Path.ChangeExtension(source, ".dll");
			try {
				CompilerResults results = compiler.CompileAssemblyFromFileBatch(parameters, new string[] { source });
				Assert.Empty(results.Errors);
				Assert.Equal(parameters.OutputAssembly, results.PathToAssembly);
				Assert.Equal(Path.GetFileNameWithoutExtension(source), System.Reflection.AssemblyName.GetAssemblyName(results.PathToAssembly).Name);
			} finally {
				File.Delete(source);
				File.Delete(parameters.OutputAssembly);
			}
		}
	}
}
