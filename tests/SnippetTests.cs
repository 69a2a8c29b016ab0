/*
 * Checks how snippet members and snippet statements added to the shapes type come out in a
 * generated unit. A snippet member is split: its header, directives and any leading comment or
 * visibility line go into the class declaration, while the body goes to the implementation under a
 * TCircle-qualified name, without directives such as virtual or overload. Each test builds a fresh
 * unit with UnitWith and looks at the implementation part on its own.
 */
namespace Elrevia.Delphi.Tests {
	using System;
	using System.CodeDom;
	using Xunit;

	// Snippet members and snippet statements, read by the tokenizer.
	public class SnippetTests {
		/// <summary>
		/// Generated lines end with Environment.NewLine, but snippet text keeps its own "\n", so
		/// the assertions mix both.
		/// </summary>
		private static readonly string NL = Environment.NewLine;

		private static string UnitWith(params CodeTypeMember[] members) {
			CodeTypeDeclaration circle;
			CodeNamespace ns = Dom.Shapes(out circle);
			circle.Members.AddRange(members);
			return Dom.Generate(Dom.Unit(ns));
		}

		private static string Implementation(string unit) {
			// Cuts at the first "implementation", so later assertions see only that section and
			// what follows.
			return unit.Substring(unit.IndexOf("implementation"));
		}

		[Fact]
		public void SplitsASnippetMemberBetweenDeclarationAndImplementation() {
			string unit = UnitWith(new CodeSnippetTypeMember(
				"// doubles the radius\nprocedure Grow(factor: Double; times: Integer); virtual;\nvar i: Integer;\nbegin\n  FRadius := FRadius * factor;\nend;\n"),
				new CodeSnippetTypeMember("uses Foo.Bar;\nprocedure Shrink; forward;\n"));
			Assert.Contains("    // doubles the radius" + NL + "    procedure Grow(factor: Double; times: Integer); virtual;" + NL, unit);
			Assert.Contains("    procedure Shrink; forward;", unit);
			// A uses clause in a snippet lands before the type section, not inside the class.
			Assert.Contains("uses Foo.Bar;", unit.Substring(0, unit.IndexOf("type")));
			string implementation = Implementation(unit);
			// The body is copied with its original "\n" separators and without the virtual
			// directive.
			Assert.Contains("procedure TCircle.Grow(factor: Double; times: Integer);\nvar i: Integer;\nbegin\n  FRadius := FRadius * factor;\nend;", implementation);
			Assert.DoesNotContain("virtual", implementation);
			Assert.DoesNotContain("uses", implementation);
		}

		[Fact]
		public void KeepsSemicolonsInLiteralsAndCommentsOfAHeader() {
			string unit = UnitWith(new CodeSnippetTypeMember(
				"strict private\nfunction Join(sep: string = '(;'; count: Integer): string { a; b }; overload;\nbegin\n  Result := 'x;y';\nend;"));
			Assert.Contains("  strict private" + NL + "    function Join(sep: string = '(;'; count: Integer): string { a; b }; overload;" + NL, unit);
			string implementation = Implementation(unit);
			Assert.Contains("function TCircle.Join(sep: string = '(;'; count: Integer): string { a; b };\nbegin\n  Result := 'x;y';", implementation);
			Assert.DoesNotContain("strict", implementation);
		}

		[Fact]
		public void PutsVarSnippetStatementsIntoTheVarSection() {
			CodeMemberMethod draw = new CodeMemberMethod();
			draw.Name = "Draw";
			draw.Statements.Add(new CodeSnippetStatement("var x: Integer;"));
			draw.Statements.Add(new CodeSnippetStatement("x := 2;"));
			string implementation = Implementation(UnitWith(draw));
			string body = implementation.Substring(implementation.IndexOf("procedure TCircle.Draw;"));
			// A snippet statement starting with "var" is moved above begin; the other statement
			// stays in the body.
			Assert.StartsWith("procedure TCircle.Draw;" + NL + "var x: Integer;" + NL + "begin" + NL, body);
			Assert.Contains("  x := 2;" + NL, body);
		}
	}
}
