/*
 * Checks line wrapping, with Dom.Generate given a column width of 30 or 10. The first test wraps
 * one long call; the second generates a whole unit and checks that no wrap marks are left over
 * while a bar inside a string literal survives.
 */
namespace Elrevia.Delphi.Tests {
	using System;
	using System.CodeDom;
	using Xunit;

	// Long lines break at the generator's marks; the options set the column.
	public class WrappingTests {

		[Fact]
		public void BreaksALongCallAfterACommaOntoAnIndentedLine() {
			CodeMethodInvokeExpression call = new CodeMethodInvokeExpression(null, "Paint");
			for (int i = 0; i < 6; i++) {
				call.Parameters.Add(new CodeVariableReferenceExpression("Argument" + i));
			}
			// At width 30 the line breaks after the comma following Argument2, keeping the
			// trailing space, and the continuation is indented four spaces.
			string text = Dom.Generate((g, w, o) => g.GenerateCodeFromStatement(new CodeExpressionStatement(call), w, o), 30);
			Assert.Equal("Paint(Argument0, Argument1, Argument2, " + Environment.NewLine +
				"    Argument3, Argument4, Argument5)", text);
		}

		[Fact]
		public void LeavesNoMarksInAUnitAndKeepsABarInALiteral() {
			CodeTypeDeclaration circle;
			CodeNamespace ns = Dom.Shapes(out circle);
			CodeMemberMethod label = new CodeMemberMethod();
			label.Name = "Caption";
			label.ReturnType = new CodeTypeReference(typeof(string));
			label.Statements.Add(new CodeMethodReturnStatement(new CodePrimitiveExpression("a|b")));
			circle.Members.Add(label);
			string unit = Dom.Generate(Dom.Unit(ns), 10);
			Assert.Contains("Result := 'a|b';", unit);
			// Only one bar is left, the one from the literal.
			Assert.Equal(1, unit.Split('|').Length - 1);
			// At width 10 the property declaration breaks right after "Radius:".
			Assert.Contains("property Radius:" + Environment.NewLine, unit);
		}
	}
}
