/*
 * Checks the internal Delphi generator's writers one at a time: whole units, type declarations,
 * single members, properties, attributes, uses lists and forward-declaration searches. Each call
 * writes into a fresh StringBuilder through Write, and the result is compared with expected Delphi
 * text. The boolean arguments pick between the interface-section declaration and the
 * implementation body. xUnit builds a new instance for each Fact, so the constructor gives every
 * test its own shapes namespace and circle type.
 */
namespace Elrevia.Delphi.Tests {
	using System;
	using System.CodeDom;
	using System.Collections;
	using System.IO;
	using System.Text;
	using Xunit;

	// Parts of a unit, written as a designer asks for them.
	public class InternalGeneratorTests {
		private CodeNamespace ns;
		private CodeTypeDeclaration circle;
		/// <summary>
		/// One generator with default options serves every test; the last test checks that
		/// forward-declaration searches leave a generator's options in effect.
		/// </summary>
		private InternalDelphiCodeGenerator generator = new InternalDelphiCodeGenerator(new DelphiCodeGeneratorOptions());

		public InternalGeneratorTests() {
			// The tests index circle's members by position: 1 is Grow, 2 is the Radius property
			// and 3 is a nested type that writes as TCenter.
			ns = Dom.Shapes(out circle);
		}

		// Through a writer made as a designer makes it.
		private static string Write(Action<TextWriter> write) {
			StringBuilder text = new StringBuilder();
			// The writer comes from a new default options object, separate from the generator's
			// own options.
			write(new DelphiCodeGeneratorOptions().CreateWriter(text, 0));
			return text.ToString();
		}

		[Fact]
		public void WritesAWholeUnitAndASnippetUnit() {
			string unit = Write(w => generator.WriteCodeCompileUnitTo(Dom.Unit(ns), w));
			Assert.Contains("unit Demo.Shapes;", unit);
			Assert.Contains("  TCircle = class", unit);
			Assert.Contains("procedure TCircle.Grow(factor: Double);", unit);
			// A whole unit closes with "end." and one trailing line break.
			Assert.EndsWith("end." + Environment.NewLine, unit);

			string text = "unit Raw;" + Environment.NewLine + "interface" + Environment.NewLine + "implementation" + Environment.NewLine + "end.";
			// A snippet compile unit is copied as written, with only a line break added after it.
			Assert.Equal(text + Environment.NewLine, Write(w => generator.WriteCodeCompileUnitTo(new CodeSnippetCompileUnit(text), w)));
		}

		[Fact]
		public void WritesATypeDeclarationItsImplementationAndANestedType() {
			string declaration = Write(w => generator.WriteTypeDeclarationTo(ns, circle, w, true, null));
			Assert.Contains("  TCircle = class", declaration);
			Assert.Contains("    procedure Grow(factor: Double);", declaration);
			Assert.EndsWith("  end;", declaration);

			// With false the same type yields only method bodies, named TCircle.Member, with no
			// class header.
			string implementation = Write(w => generator.WriteTypeDeclarationTo(ns, circle, w, false, null));
			Assert.Contains("procedure TCircle.Grow(factor: Double);", implementation);
			Assert.Contains("function TCircle.get_Radius: Double;", implementation);
			Assert.DoesNotContain("class", implementation);

			ns = Dom.Shapes(out circle);
			// Naming "TCircle" as the enclosing type indents the nested declaration one level
			// deeper: four spaces for its header and six for its field, against two for TCircle.
			string nested = Write(w => generator.WriteTypeDeclarationTo(ns, (CodeTypeDeclaration)circle.Members[3], w, true, "TCircle"));
			Assert.Contains("    TCenter = class", nested);
			Assert.Contains("      X: Integer;", nested);
		}

		[Fact]
		public void WritesOneMember() {
			string declaration = Write(w => generator.WriteTypeMemberTo(circle, circle.Members[1], w, 2, false, true, "TCircle", false));
			// The member text opens with a line break; TrimStart drops any spaces in front of it
			// so the comparison can be exact.
			Assert.Equal(Environment.NewLine + "    procedure Grow(factor: Double);", declaration.TrimStart(' '));
			// Level 0 and false give the qualified implementation, and the multiplication comes
			// out wrapped in parentheses.
			string implementation = Write(w => generator.WriteTypeMemberTo(circle, circle.Members[1], w, 0, false, false, "TCircle", true));
			Assert.Contains("procedure TCircle.Grow(factor: Double);" + Environment.NewLine + "begin" + Environment.NewLine +
				"  FRadius := (FRadius * factor);" + Environment.NewLine + "end;", implementation);
		}

		[Fact]
		public void WritesAPropertyItsGetterAndItsSetter() {
			CodeMemberProperty radius = (CodeMemberProperty)circle.Members[2];
			// PropertyGenKind picks the property line, the getter or the setter; the accessors are
			// named get_ and set_, and the setter takes Value.
			Assert.EndsWith("    property Radius: Double read get_Radius write set_Radius;",
				Write(w => generator.WritePropertyTo(circle, radius, w, 2, false, true, PropertyGenKind.PropertyAlone, "TCircle", false)));
			Assert.Contains("function TCircle.get_Radius: Double;" + Environment.NewLine + "begin" + Environment.NewLine + "  Result := FRadius;",
				Write(w => generator.WritePropertyTo(circle, radius, w, 0, false, false, PropertyGenKind.PropertyGetter, "TCircle", true)));
			Assert.EndsWith("    procedure set_Radius(Value: Double);",
				Write(w => generator.WritePropertyTo(circle, radius, w, 2, false, true, PropertyGenKind.PropertySetter, "TCircle", false)));
		}

		[Fact]
		public void WritesAssemblyAttributesAndAttributes() {
			CodeAttributeDeclarationCollection attributes = new CodeAttributeDeclarationCollection();
			attributes.Add(new CodeAttributeDeclaration("AssemblyTitle", new CodeAttributeArgument(new CodePrimitiveExpression("Shapes"))));
			attributes.Add(new CodeAttributeDeclaration("System.CLSCompliant", new CodeAttributeArgument(new CodePrimitiveExpression(true))));
			// Assembly attributes get an "assembly:" prefix, string arguments are single-quoted
			// and true prints as True.
			Assert.EndsWith("  [assembly: AssemblyTitle('Shapes')]" + Environment.NewLine + "  [assembly: System.CLSCompliant(True)]",
				Write(w => generator.WriteAssemblyAttributesTo(attributes, w, true)));
			// At level 2 plain attributes are indented four spaces, with no trailing line break
			// after the last one.
			Assert.Equal("    [AssemblyTitle('Shapes')]" + Environment.NewLine + "    [System.CLSCompliant(True)]",
				Write(w => generator.WriteAttributesTo(attributes, w, 2, false)));
		}

		[Fact]
		public void WritesAUsesListWithoutSystem() {
			string uses = Write(w => generator.WriteUsesListTo(new string[] { "System", "System.Drawing", "Demo.Util" }, w));
			// System is dropped, the other names keep their order, and a blank line comes before
			// "uses".
			Assert.Equal(Environment.NewLine + "uses" + Environment.NewLine + "  System.Drawing, Demo.Util;" + Environment.NewLine, uses);
		}

		[Fact]
		public void FindsForwardDeclarationsForNamedTypes() {
			// The table lists types still waiting for a forward declaration, matched without
			// regard to case.
			Hashtable types = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
			types["TSquare"] = new CodeTypeDeclaration("TSquare");
			types["TTriangle"] = new CodeTypeDeclaration("TTriangle");
			// A field whose type is in the table produces "TSquare = class;" and removes that
			// entry, so a second match writes nothing; TTriangle stays.
			string forward = Write(w => generator.FindForwardDeclarations(new CodeMemberField("TSquare", "FNext"), types, w));
			Assert.Equal("TSquare = class;", forward.Trim());
			Assert.False(types.Contains("TSquare"));
			Assert.True(types.Contains("TTriangle"));

			CodeAttributeDeclarationCollection attributes = new CodeAttributeDeclarationCollection();
			attributes.Add(new CodeAttributeDeclaration("TTriangle"));
			// An attribute's type name is matched the same way as a field's type.
			Assert.Equal("TTriangle = class;", Write(w => generator.FindForwardDeclarations(attributes, types, w)).Trim());

			// the searches leave the generator's own options in place
			DelphiCodeGeneratorOptions tabbed = new DelphiCodeGeneratorOptions();
			tabbed.IndentString = "\t";
			InternalDelphiCodeGenerator tabbedGenerator = new InternalDelphiCodeGenerator(tabbed);
			Write(w => tabbedGenerator.FindForwardDeclarations(circle.Members[1], types, w));
			Write(w => tabbedGenerator.FindForwardDeclarations(attributes, types, w));
			// With a tab indent string, level 2 still gives two tabs after both searches.
			Assert.Contains("\t\tprocedure Grow", Write(w => tabbedGenerator.WriteTypeMemberTo(circle, circle.Members[1], w, 2, false, true, "TCircle", false)));
		}
	}
}
