// A caller of Elrevia.Delphi: builds a CodeDOM unit, prints it as Delphi and compiles it.
namespace Elrevia.Delphi.Example {
	using System;
	using System.CodeDom;
	using System.CodeDom.Compiler;
	using Elrevia.Delphi;

	internal static class Program {

		private static void Main() {
			CodeNamespace ns = new CodeNamespace("Demo.Shapes");
			ns.Imports.Add(new CodeNamespaceImport("System.Collections"));
			CodeTypeDeclaration circle = new CodeTypeDeclaration("TCircle");
			ns.Types.Add(circle);

			// The only field, holding the state that the property, constructor and method below
			// all read or write by the name FRadius.
			CodeMemberField radius = new CodeMemberField(typeof(double), "FRadius");
			circle.Members.Add(radius);

			CodeMemberProperty property = new CodeMemberProperty();
			property.Name = "Radius";
			property.Type = new CodeTypeReference(typeof(double));
			property.Attributes = MemberAttributes.Public | MemberAttributes.Final;
			property.HasGet = true;
			// No GetStatements are added; the getter is described only by this UserData entry
			// naming the field, and whatever reads it must know the key.
			property.UserData["GetFieldName"] = "FRadius";
			property.SetStatements.Add(new CodeAssignStatement(
				new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "FRadius"),
				new CodePropertySetValueReferenceExpression()));
			circle.Members.Add(property);

			CodeConstructor constructor = new CodeConstructor();
			constructor.Attributes = MemberAttributes.Public;
			// A null target object references FRadius without a receiver, while the setter above
			// names it through this.
			constructor.Statements.Add(new CodeAssignStatement(
				new CodeFieldReferenceExpression(null, "FRadius"), new CodePrimitiveExpression(1.0)));
			circle.Members.Add(constructor);

			CodeMemberMethod area = new CodeMemberMethod();
			area.Name = "Area";
			area.Attributes = MemberAttributes.Public;
			area.ReturnType = new CodeTypeReference(typeof(double));
			area.Statements.Add(new CodeVariableDeclarationStatement(typeof(double), "r",
				new CodeFieldReferenceExpression(null, "FRadius")));
			// The condition has only true statements, so a negative r throws and any other value
			// falls through to the return.
			area.Statements.Add(new CodeConditionStatement(
				new CodeBinaryOperatorExpression(new CodeVariableReferenceExpression("r"),
					CodeBinaryOperatorType.LessThan, new CodePrimitiveExpression(0.0)),
				new CodeThrowExceptionStatement(new CodeObjectCreateExpression("System.ArgumentException",
					new CodePrimitiveExpression("The radius can't be negative")))));
			// Computes PI * (r * r); with the constructor's FRadius of 1.0 this gives PI, and with
			// a radius of 2 about 12.566.
			area.Statements.Add(new CodeMethodReturnStatement(new CodeBinaryOperatorExpression(
				new CodeFieldReferenceExpression(new CodeTypeReferenceExpression("System.Math"), "PI"),
				CodeBinaryOperatorType.Multiply,
				new CodeBinaryOperatorExpression(new CodeVariableReferenceExpression("r"),
					CodeBinaryOperatorType.Multiply, new CodeVariableReferenceExpression("r")))));
			circle.Members.Add(area);

			CodeCompileUnit unit = new CodeCompileUnit();
			unit.Namespaces.Add(ns);

			ICodeGenerator generator = new DelphiCodeGenerator();
			generator.GenerateCodeFromCompileUnit(unit, Console.Out, new DelphiCodeGeneratorOptions());

			ICodeCompiler compiler = new DelphiCodeGenerator();
			CompilerParameters parameters = new CompilerParameters();
			// With GenerateInMemory set, CompiledAssembly is read from the results instead of a
			// path.
			parameters.GenerateInMemory = true;
			CompilerResults results = compiler.CompileAssemblyFromDom(parameters, unit);
			// Warnings are printed too, but HasErrors below ignores them, so a build with only
			// warnings still reports its assembly.
			foreach (CompilerError error in results.Errors) {
				Console.WriteLine(error);
			}
			if (!results.Errors.HasErrors) {
				Console.WriteLine("Compiled: " + results.CompiledAssembly.FullName);
			}
		}
	}
}
