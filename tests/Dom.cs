/*
 * Builds the CodeDOM that the tests share and runs the generator over it. Shapes returns namespace
 * Demo.Shapes with TCircle, which holds a Double field, a Grow method, a Radius property with
 * getter and setter, and a nested TCenter class. The out parameter lets tests add members to
 * TCircle. Each Generate overload writes to a StringWriter using DelphiCodeGeneratorOptions with
 * the given wrap location, 78 by default.
 */
namespace Elrevia.Delphi.Tests {
	using System;
	using System.CodeDom;
	using System.CodeDom.Compiler;
	using System.IO;
	using System.Reflection;

	// The CodeDOM that the tests generate: a unit with one class, TCircle.
	internal static class Dom {

		public static CodeNamespace Shapes(out CodeTypeDeclaration circle) {
			CodeNamespace ns = new CodeNamespace("Demo.Shapes");
			circle = new CodeTypeDeclaration("TCircle");
			ns.Types.Add(circle);
			circle.Members.Add(new CodeMemberField(typeof(double), "FRadius"));

			CodeMemberMethod grow = new CodeMemberMethod();
			grow.Name = "Grow";
			grow.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			grow.Parameters.Add(new CodeParameterDeclarationExpression(typeof(double), "factor"));
			grow.Statements.Add(new CodeAssignStatement(Field("FRadius"), new CodeBinaryOperatorExpression(
				Field("FRadius"), CodeBinaryOperatorType.Multiply, new CodeArgumentReferenceExpression("factor"))));
			circle.Members.Add(grow);

			CodeMemberProperty radius = new CodeMemberProperty();
			radius.Name = "Radius";
			radius.Type = new CodeTypeReference(typeof(double));
			radius.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			radius.GetStatements.Add(new CodeMethodReturnStatement(Field("FRadius")));
			// The generated setter takes its value through a parameter named Value, as in
			// "set_Radius(Value: Double)".
			radius.SetStatements.Add(new CodeAssignStatement(Field("FRadius"), new CodePropertySetValueReferenceExpression()));
			circle.Members.Add(radius);

			CodeTypeDeclaration center = new CodeTypeDeclaration("TCenter");
			// The nested class is written under TCircle's public section as "type TCenter =
			// class".
			center.TypeAttributes = TypeAttributes.NestedPublic;
			center.Members.Add(new CodeMemberField(typeof(int), "X"));
			circle.Members.Add(center);
			return ns;
		}

		public static CodeFieldReferenceExpression Field(string name) {
			// A null target leaves the field unqualified, which gives "Result := FRadius;" in
			// get_Radius.
			return new CodeFieldReferenceExpression(null, name);
		}

		public static CodeCompileUnit Unit(CodeNamespace ns) {
			CodeCompileUnit unit = new CodeCompileUnit();
			unit.Namespaces.Add(ns);
			return unit;
		}

		public static string Generate(CodeCompileUnit unit, int wrapLocation = 78) {
			StringWriter w = new StringWriter();
			((ICodeGenerator)new DelphiCodeGenerator()).GenerateCodeFromCompileUnit(unit, w, new DelphiCodeGeneratorOptions(wrapLocation));
			return w.ToString();
		}

		/// <summary>
		/// The callback picks which ICodeGenerator method runs, such as GenerateCodeFromStatement,
		/// on a fresh generator.
		/// </summary>
		public static string Generate(Action<ICodeGenerator, TextWriter, CodeGeneratorOptions> write, int wrapLocation = 78) {
			StringWriter w = new StringWriter();
			write(new DelphiCodeGenerator(), w, new DelphiCodeGeneratorOptions(wrapLocation));
			return w.ToString();
		}
	}
}
