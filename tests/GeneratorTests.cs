/*
 * Checks the Delphi text produced for whole units, namespaces, single types, statements and
 * expressions, as well as the identifier, type-name and Supports answers. Most checks look for
 * substrings, or compare where two substrings appear with Assert.InRange(x, 0, y), which requires
 * x to be found and to come before y.
 */
namespace Elrevia.Delphi.Tests {
	using System;
	using System.CodeDom;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using Xunit;

	// DelphiCodeGenerator as an ICodeGenerator, and the rules under them.
	public class GeneratorTests {
		private ICodeGenerator generator = new DelphiCodeGenerator();

		[Fact]
		public void WritesAWholeUnitWithBaseTypesFirst() {
			CodeTypeDeclaration circle;
			CodeNamespace ns = Dom.Shapes(out circle);
			// TShape is added after TCircle even though TCircle derives from it. Type ordering
			// must therefore move TShape ahead, with the delegate TChanged first, and no "TShape =
			// class;" forward declaration is needed.
			CodeTypeDeclaration shape = new CodeTypeDeclaration("TShape");
			ns.Types.Add(shape);
			circle.BaseTypes.Add("TShape");
			circle.Members.Add(new CodeMemberField(typeof(int[]), "FSides"));
			CodeTypeDeclaration color = new CodeTypeDeclaration("TColor");
			color.IsEnum = true;
			color.Members.Add(new CodeMemberField(typeof(int), "Red"));
			color.Members.Add(new CodeMemberField(typeof(int), "Green"));
			ns.Types.Add(color);
			CodeTypeDelegate changed = new CodeTypeDelegate("TChanged");
			changed.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "name"));
			ns.Types.Add(changed);

			string unit = Dom.Generate(Dom.Unit(ns));
			Assert.StartsWith("//---", unit);
			Assert.Contains("unit Demo.Shapes;" + Environment.NewLine + Environment.NewLine + "interface", unit);
			Assert.InRange(unit.IndexOf("TChanged = procedure(name: string) of object;"), 0, unit.IndexOf("TShape = class"));
			Assert.InRange(unit.IndexOf("TShape = class"), 0, unit.IndexOf("TCircle = class(TShape)"));
			Assert.DoesNotContain("TShape = class;", unit);
			// The int[] field gets an alias type, declared at two-space indent before the
			// four-space field line that uses it.
			Assert.InRange(unit.IndexOf("  TIntegerArray = array of Integer;"), 0, unit.IndexOf("    FSides: TIntegerArray;"));
			Assert.Contains("TColor = (Red, Green);", unit);
			int implementation = unit.IndexOf("implementation");
			Assert.InRange(implementation, 0, unit.IndexOf("procedure TCircle.Grow(factor: Double);" + Environment.NewLine + "begin"));
			Assert.InRange(implementation, 0, unit.IndexOf("procedure TCircle.set_Radius(Value: Double);"));
			Assert.EndsWith("end." + Environment.NewLine, unit);

			// A snippet compile unit is written as given, followed by a newline.
			Assert.Equal("unit Raw; end." + Environment.NewLine, Dom.Generate(new CodeSnippetCompileUnit("unit Raw; end.")));
		}

		[Fact]
		public void WritesANamespace() {
			CodeTypeDeclaration circle;
			CodeNamespace ns = Dom.Shapes(out circle);
			// A namespace on its own is written as a unit without the leading "//---" header.
			string unit = Dom.Generate((g, w, o) => g.GenerateCodeFromNamespace(ns, w, o));
			Assert.StartsWith("unit Demo.Shapes;", unit);
			Assert.Contains("type" + Environment.NewLine + "  TCircle = class", unit);
			Assert.Contains("function TCircle.get_Radius: Double;" + Environment.NewLine + "begin" + Environment.NewLine + "  Result := FRadius;", unit);
			Assert.EndsWith("end." + Environment.NewLine, unit);
		}

		[Fact]
		public void WritesOneType() {
			CodeTypeDeclaration circle;
			Dom.Shapes(out circle);
			// A single type produces only its declaration, with no method bodies, so no "begin"
			// appears. The field, which has default attributes, goes under "strict private".
			string type = Dom.Generate((g, w, o) => g.GenerateCodeFromType(circle, w, o));
			Assert.StartsWith("type" + Environment.NewLine + "  TCircle = class", type);
			Assert.Contains("  strict private" + Environment.NewLine + "    FRadius: Double;", type);
			Assert.Contains("    property Radius: Double read get_Radius write set_Radius;", type);
			Assert.Contains("  public" + Environment.NewLine + "  type" + Environment.NewLine + "    TCenter = class", type);
			Assert.DoesNotContain("begin", type);
		}

		[Fact]
		public void WritesStatements() {
			// A one-statement then-branch has no begin/end. The two-statement else-branch gets a
			// begin block, and the label is written as "again:" at the outer indent.
			CodeConditionStatement condition = new CodeConditionStatement(new CodeVariableReferenceExpression("done"),
				new CodeStatement[] { new CodeAssignStatement(new CodeVariableReferenceExpression("x"), new CodePrimitiveExpression(1)) },
				new CodeStatement[] { new CodeGotoStatement("again"), new CodeLabeledStatement("again") });
			Assert.StartsWith("if done then" + Environment.NewLine + "  x := 1" + Environment.NewLine + "else" + Environment.NewLine +
				"begin" + Environment.NewLine + "  goto again;" + Environment.NewLine + "again:" + Environment.NewLine,
				Dom.Generate((g, w, o) => g.GenerateCodeFromStatement(condition, w, o)));

			// The for loop becomes the init statement, then "while ... do", with the body before
			// the increment inside begin/end. Binary operations are wrapped in parentheses, and
			// attaching an event becomes Include.
			CodeIterationStatement loop = new CodeIterationStatement(
				new CodeAssignStatement(new CodeVariableReferenceExpression("i"), new CodePrimitiveExpression(0)),
				new CodeBinaryOperatorExpression(new CodeVariableReferenceExpression("i"), CodeBinaryOperatorType.LessThan, new CodePrimitiveExpression(3)),
				new CodeAssignStatement(new CodeVariableReferenceExpression("i"), new CodeBinaryOperatorExpression(
					new CodeVariableReferenceExpression("i"), CodeBinaryOperatorType.Add, new CodePrimitiveExpression(1))),
				new CodeAttachEventStatement(new CodeThisReferenceExpression(), "Changed", new CodeVariableReferenceExpression("handler")));
			Assert.Equal("i := 0;" + Environment.NewLine + "while (i < 3) do" + Environment.NewLine + "begin" + Environment.NewLine +
				"  Include(Self.Changed, handler);" + Environment.NewLine + "  i := (i + 1);" + Environment.NewLine + "end",
				Dom.Generate((g, w, o) => g.GenerateCodeFromStatement(loop, w, o)));
			// Inside the if, the loop's "end" gets a ';' and an extra indent level, which is what
			// the ending check looks at.
			CodeConditionStatement guardedLoop = new CodeConditionStatement(new CodeVariableReferenceExpression("ready"), loop);
			Assert.EndsWith("    end;" + Environment.NewLine + "  end", Dom.Generate((g, w, o) => g.GenerateCodeFromStatement(guardedLoop, w, o)));

			// try/catch/finally becomes a try..except nested inside try..finally. A throw without
			// an expression becomes "raise;", and removing an event becomes Exclude.
			CodeTryCatchFinallyStatement guarded = new CodeTryCatchFinallyStatement(
				new CodeStatement[] { new CodeExpressionStatement(new CodeMethodInvokeExpression(null, "Draw")) },
				new CodeCatchClause[] { new CodeCatchClause("E", new CodeTypeReference("System.Exception"), new CodeThrowExceptionStatement()) },
				new CodeStatement[] { new CodeRemoveEventStatement(new CodeThisReferenceExpression(), "Changed", new CodeVariableReferenceExpression("handler")) });
			Assert.Equal("try" + Environment.NewLine + "  try" + Environment.NewLine + "    Draw;" + Environment.NewLine + "  except" + Environment.NewLine +
				"    on E: System.Exception do" + Environment.NewLine + "      raise;" + Environment.NewLine + "  end;" + Environment.NewLine +
				"finally" + Environment.NewLine + "  Exclude(Self.Changed, handler);" + Environment.NewLine + "end",
				Dom.Generate((g, w, o) => g.GenerateCodeFromStatement(guarded, w, o)));

			Assert.Contains("Halt(2);", Dom.Generate((g, w, o) => g.GenerateCodeFromStatement(new CodeSnippetStatement("Halt(2);"), w, o)));
		}

		[Fact]
		public void WritesExpressions() {
			Func<CodeExpression, string> write = e => Dom.Generate((g, w, o) => g.GenerateCodeFromExpression(e, w, o));
			// Strings follow QuoteSnippetString: the quote is doubled and CRLF becomes #13#10. An
			// empty string gives '', and a char '\t' gives #9 because it is a control character.
			Assert.Equal("'It''s'#13#10'done'", write(new CodePrimitiveExpression("It's\r\ndone")));
			Assert.Equal("''", write(new CodePrimitiveExpression("")));
			Assert.Equal("#9", write(new CodePrimitiveExpression('\t')));
			Assert.Equal("1.5", write(new CodePrimitiveExpression(1.5)));
			Assert.Equal("True", write(new CodePrimitiveExpression(true)));
			Assert.Equal("nil", write(new CodePrimitiveExpression(null)));
			Assert.Equal("(TCircle(shape))", write(new CodeCastExpression("TCircle", new CodeVariableReferenceExpression("shape"))));
			Assert.Equal("TCircle.Create(1, 'red')", write(new CodeObjectCreateExpression("TCircle", new CodePrimitiveExpression(1), new CodePrimitiveExpression("red"))));
			Assert.Equal("New(Integer, 5)", write(new CodeArrayCreateExpression(typeof(int), 5)));
			Assert.Equal("list[0]", write(new CodeIndexerExpression(new CodeVariableReferenceExpression("list"), new CodePrimitiveExpression(0))));
			Assert.Equal("TypeOf(string)", write(new CodeTypeOfExpression(typeof(string))));
			Assert.Equal("inherited Paint", write(new CodeMethodInvokeExpression(new CodeBaseReferenceExpression(), "Paint")));
			Assert.Equal("Self.Click", write(new CodeDelegateCreateExpression(new CodeTypeReference("TNotify"), new CodeThisReferenceExpression(), "Click")));
			Assert.Equal("System.String.Empty", write(new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(string)), "Empty")));
		}

		[Fact]
		public void TreatsReservedWordsInIdentifiers() {
			// "Begin" is rejected because reserved words ignore case, and "2nd" because of its
			// leading digit.
			Assert.True(generator.IsValidIdentifier("_Radius2"));
			Assert.False(generator.IsValidIdentifier("Begin"));
			Assert.False(generator.IsValidIdentifier("2nd"));
			Assert.Throws<ArgumentException>(() => generator.ValidateIdentifier("type"));
			generator.ValidateIdentifier("Radius");
			// Escaping puts '&' before each reserved dotted part. The valid form instead prefixes
			// '_' and leaves other names untouched.
			Assert.Equal("&type", generator.CreateEscapedIdentifier("type"));
			Assert.Equal("System.&Type", generator.CreateEscapedIdentifier("System.Type"));
			Assert.Equal("_end", generator.CreateValidIdentifier("end"));
			Assert.Equal("Radius", generator.CreateValidIdentifier("Radius"));
		}

		[Fact]
		public void GivesDelphiTypeNames() {
			Assert.Equal("Integer", generator.GetTypeOutput(new CodeTypeReference(typeof(int))));
			Assert.Equal("TObject", generator.GetTypeOutput(new CodeTypeReference(typeof(object))));
			// Rank 2 gives "array[,]", a jagged array nests, generic arguments are mapped one by
			// one, and a nested type's '+' becomes '.'.
			Assert.Equal("array[,] of Integer", generator.GetTypeOutput(new CodeTypeReference(typeof(int[,]))));
			Assert.Equal("array of array of string", generator.GetTypeOutput(new CodeTypeReference(typeof(string[][]))));
			Assert.Equal("System.Collections.Generic.Dictionary<string, TObject>",
				generator.GetTypeOutput(new CodeTypeReference(typeof(Dictionary<string, object>))));
			Assert.Equal("System.Environment.SpecialFolder", generator.GetTypeOutput(new CodeTypeReference(typeof(Environment.SpecialFolder))));
		}

		[Fact]
		public void AnswersSupports() {
			Assert.True(generator.Supports(GeneratorSupport.GotoStatements));
			Assert.True(generator.Supports(GeneratorSupport.NestedTypes | GeneratorSupport.DeclareEnums));
			Assert.False(generator.Supports(GeneratorSupport.Win32Resources));
			// One unsupported flag in a combination makes the whole answer false.
			Assert.False(generator.Supports(GeneratorSupport.NestedTypes | GeneratorSupport.Win32Resources));
		}

		[Fact]
		public void WritesTheUsesClause() {
			CodeTypeDeclaration circle;
			CodeNamespace ns = Dom.Shapes(out circle);
			// These field types bring in their namespaces. The unit's own namespace and its nested
			// type are left out, the "Borland.Delphi." prefix is stripped, and a bare "System"
			// does not appear.
			ns.Imports.Add(new CodeNamespaceImport("System"));
			ns.Imports.Add(new CodeNamespaceImport("Demo.Util"));
			circle.Members.Add(new CodeMemberField("System.Collections.ArrayList", "FPoints"));
			circle.Members.Add(new CodeMemberField("Demo.Shapes.TCircle", "FNext"));
			circle.Members.Add(new CodeMemberField("TCircle.TCenter", "FCenter"));
			circle.Members.Add(new CodeMemberField("Borland.Delphi.System.TDateTime", "FDrawn"));
			circle.Members.Add(new CodeMemberField("Borland.Vcl.Graphics.TColor", "FColor"));
			circle.Members.Add(new CodeMemberField("Borland.Delphi.Vcl.Forms.TForm", "FForm"));
			string unit = Dom.Generate(Dom.Unit(ns));
			Assert.Contains("uses Demo.Util, ", unit);
			// The uses clause is cut from "uses" up to the first ';' after it.
			string uses = unit.Substring(unit.IndexOf("uses"), unit.IndexOf(";", unit.IndexOf("uses")) - unit.IndexOf("uses"));
			Assert.Contains("System.Collections", uses);
			Assert.Contains("Borland.Vcl.Graphics", uses);
			Assert.Contains("Vcl.Forms", uses);
			Assert.DoesNotContain("Borland.Delphi", uses);
			Assert.DoesNotContain("Demo.Shapes", uses);
			Assert.DoesNotContain("TCircle", uses);
			// Appending ',' lets the check also catch a bare System as the last entry.
			Assert.DoesNotContain("System,", uses + ",");
		}

		[Fact]
		public void MarksOverloadsSplitsLongLiteralsAndEscapesNames() {
			CodeTypeDeclaration circle;
			CodeNamespace ns = Dom.Shapes(out circle);
			CodeMemberMethod grow = new CodeMemberMethod();
			// "grow" differs from "Grow" only in case, so both count as one name and both get
			// overload. The two constructors count together as Create.
			grow.Name = "grow";
			grow.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			circle.Members.Add(grow);
			circle.Members.Add(new CodeConstructor());
			CodeConstructor sized = new CodeConstructor();
			sized.Parameters.Add(new CodeParameterDeclarationExpression(typeof(double), "radius"));
			circle.Members.Add(sized);
			// The field name and the last part of its type are both reserved, giving "&type:
			// System.&Type;".
			CodeMemberField type = new CodeMemberField(typeof(Type), "type");
			circle.Members.Add(type);
			string unit = Dom.Generate(Dom.Unit(ns));
			Assert.Contains("procedure Grow(factor: Double); overload;", unit);
			Assert.Contains("procedure grow; overload;", unit);
			Assert.Contains("constructor Create(radius: Double); overload;", unit);
			Assert.Contains("&type: System.&Type;", unit);

			// With a wrap of 20, each piece is an opening quote plus 19 'x' followed by " +". 50 =
			// 19 + 19 + 12, and the continuation lines are indented two spaces.
			string literal = Dom.Generate((g, w, o) => g.GenerateCodeFromExpression(new CodePrimitiveExpression(new string('x', 50)), w, o), 20);
			Assert.Equal("'xxxxxxxxxxxxxxxxxxx' +" + Environment.NewLine + "  'xxxxxxxxxxxxxxxxxxx' +" + Environment.NewLine + "  'xxxxxxxxxxxx'", literal);
		}
	}
}
