/*
 * Applies a callback to every node of a CodeDom tree in pre-order: each overload first hands the
 * node and the caller's data object to the callback, then recurses into the child expressions,
 * statements, members and type references that the node's kind carries. The overload is picked at
 * compile time by the argument's static type, so type references and other plain CodeObject values
 * reach the base overload and are visited without descending. Null children are still passed to
 * the callback, so it must accept null. Node kinds with no branch below are visited as leaves.
 */
using System;
using System.CodeDom;

namespace Elrevia.Delphi
{
	/// <summary>
	/// The same data object is passed unchanged to every callback in one walk, so the callback can
	/// collect results into it.
	/// </summary>
	public delegate void WalkDomDelegate(CodeObject e, object data);
	
	// Walk all the elements of a CodeDom - remember to maintain this as we add new
	// CodeDom elements.

	class DomWalker
	{
		// Expressions
		
		internal static void WalkDom(CodeObject o, WalkDomDelegate walker, object data) 
		{
			// Visits only, with no descent; this overload receives CodeTypeReference values and
			// anything whose static type is CodeObject, so a CodeExpression held in a CodeObject
			// variable would not have its children walked.
			walker(o, data);
		}
 
		internal static void WalkDom(CodeExpression e, WalkDomDelegate walker, object data) 
		{
			// The callback runs before any child and also runs for a null expression, such as an
			// absent size or target, after which no branch matches.
			walker(e, data);
			
			if (e is CodeArrayCreateExpression)
			{
				CodeArrayCreateExpression a = (CodeArrayCreateExpression) e;
				WalkDom(a.CreateType, walker, data);
				foreach(CodeExpression i in a.Initializers)
					WalkDom(i, walker, data);
				WalkDom(a.SizeExpression, walker, data);
			}
			else
			if (e is CodeArrayIndexerExpression)
			{
				CodeArrayIndexerExpression a = (CodeArrayIndexerExpression) e;
				foreach (CodeExpression i in a.Indices)
					WalkDom(i, walker, data);
				WalkDom(a.TargetObject, walker, data);
			}
			else
			if (e is  CodeBinaryOperatorExpression)
			{
				// For a + b the callback sees the binary node, then a, then b.
				CodeBinaryOperatorExpression b = (CodeBinaryOperatorExpression) e;
				WalkDom(b.Left, walker, data);
				WalkDom(b.Right, walker, data);
			}
			else
			if (e is  CodeCastExpression)
			{
				CodeCastExpression c = (CodeCastExpression) e;
				WalkDom(c.Expression, walker, data);
				WalkDom(c.TargetType, walker, data);
			}
			else
			if (e is  CodeDelegateCreateExpression)
			{
				CodeDelegateCreateExpression d = (CodeDelegateCreateExpression) e;
				WalkDom(d.DelegateType, walker, data);
				WalkDom(d.TargetObject, walker, data);
			}
			else
			if (e is  CodeDelegateInvokeExpression)
			{
				CodeDelegateInvokeExpression d = (CodeDelegateInvokeExpression) e;
				foreach(CodeExpression i in d.Parameters)
					WalkDom(i, walker, data);
				WalkDom(d.TargetObject, walker, data);
			}
			else
			if (e is  CodeDirectionExpression)
			{
				CodeDirectionExpression d = (CodeDirectionExpression) e;
				WalkDom(d.Expression, walker, data);
			}
			else
			if (e is  CodeEventReferenceExpression)
			{
				CodeEventReferenceExpression d = (CodeEventReferenceExpression) e;
				WalkDom(d.TargetObject, walker, data);
			}
			else
			if (e is  CodeFieldReferenceExpression)
			{
				CodeFieldReferenceExpression d = (CodeFieldReferenceExpression) e;
				WalkDom(d.TargetObject, walker, data);
			}
			else
			if (e is  CodeIndexerExpression)
			{
				CodeIndexerExpression d = (CodeIndexerExpression) e;
				foreach(CodeExpression i in d.Indices)
					WalkDom(i, walker, data);
				WalkDom(d.TargetObject, walker, data);
			}
			else
			if (e is  CodeMethodInvokeExpression)
			{
				CodeMethodInvokeExpression d = (CodeMethodInvokeExpression) e;
				// Method is a CodeMethodReferenceExpression, so this descends through the
				// expression overload to the method's target object before the arguments are
				// walked.
				WalkDom(d.Method, walker, data);
				foreach(CodeExpression i in d.Parameters)
					WalkDom(i, walker, data);
			}
			else
			if (e is  CodeMethodReferenceExpression)
			{
				CodeMethodReferenceExpression d = (CodeMethodReferenceExpression) e;
				WalkDom(d.TargetObject, walker, data);
			}
			else
			if (e is  CodeObjectCreateExpression)
			{
				CodeObjectCreateExpression d = (CodeObjectCreateExpression) e;
				WalkDom(d.CreateType, walker, data);
				foreach(CodeExpression i in d.Parameters)
					WalkDom(i, walker, data);
			}
			else
			if (e is  CodeParameterDeclarationExpression)
			{
				CodeParameterDeclarationExpression d = (CodeParameterDeclarationExpression) e;
				// The parameter's type is a CodeTypeReference and goes to the base overload, so
				// its type arguments are not walked.
				WalkDom(d.Type, walker, data);
			}
			else
			if (e is  CodePropertyReferenceExpression)
			{
				CodePropertyReferenceExpression d = (CodePropertyReferenceExpression) e;
				WalkDom(d.TargetObject, walker, data);
			}
			else
			if (e is  CodeTypeOfExpression)
			{
				CodeTypeOfExpression d = (CodeTypeOfExpression) e;
				WalkDom(d.Type, walker, data);
			}
			else
			if (e is  CodeTypeReferenceExpression)
			{
				CodeTypeReferenceExpression d = (CodeTypeReferenceExpression) e;
				WalkDom(d.Type, walker, data);
			}
		}

		// Statements

		internal static void WalkDom(CodeStatement e, WalkDomDelegate walker, object data) 
		{
			// Statement kinds without a branch below, such as snippets, are visited but not
			// descended into.
			walker(e, data);

			if (e is  CodeAssignStatement)
			{
				CodeAssignStatement c = (CodeAssignStatement) e;
				WalkDom(c.Left, walker, data);
				WalkDom(c.Right, walker, data);
			}
			else
			if (e is CodeAttachEventStatement)
			{
				CodeAttachEventStatement c = (CodeAttachEventStatement) e;
				WalkDom(c.Event, walker, data);
				WalkDom(c.Listener, walker, data);
			}
			else
			if (e is  CodeConditionStatement)
			{
				CodeConditionStatement c = (CodeConditionStatement) e;
				WalkDom(c.Condition, walker, data);
				foreach (CodeStatement s in c.TrueStatements)
					WalkDom(s, walker, data);
				foreach (CodeStatement s in c.FalseStatements)
					WalkDom(s, walker, data);
			}
			else
			if (e is  CodeExpressionStatement)
			{
				CodeExpressionStatement c = (CodeExpressionStatement) e;
				WalkDom(c.Expression, walker, data);
			}
			else
			if (e is  CodeIterationStatement)
			{
				CodeIterationStatement c = (CodeIterationStatement) e;
				// Children are walked in this fixed order, increment before init and test last,
				// not in source order; a callback that depends on order must allow for it.
				WalkDom(c.IncrementStatement, walker, data);
				WalkDom(c.InitStatement, walker, data);
				foreach (CodeStatement s in c.Statements)
					WalkDom(s, walker, data);
				WalkDom(c.TestExpression, walker, data);
			}
			else
			if (e is  CodeLabeledStatement)
			{
				CodeLabeledStatement c = (CodeLabeledStatement) e;
				WalkDom(c.Statement, walker, data);
			}
			else
			if (e is  CodeMethodReturnStatement)
			{
				CodeMethodReturnStatement c = (CodeMethodReturnStatement) e;
				// A bare return has a null Expression, which still reaches the callback.
				WalkDom(c.Expression, walker, data);
			}
			else
			if (e is  CodeRemoveEventStatement)
			{
				CodeRemoveEventStatement c = (CodeRemoveEventStatement) e;
				WalkDom(c.Event, walker, data);
				WalkDom(c.Listener, walker, data);
			}
			else
			if (e is  CodeThrowExceptionStatement)
			{
				CodeThrowExceptionStatement c = (CodeThrowExceptionStatement) e;
				WalkDom(c.ToThrow, walker, data);
			}
			else
			if (e is  CodeTryCatchFinallyStatement)
			{
				CodeTryCatchFinallyStatement c = (CodeTryCatchFinallyStatement) e;
				// A catch clause is not a CodeObject, so the callback never sees the clause
				// itself, only its exception type and statements.
				foreach (CodeCatchClause cc in c.CatchClauses)
				{
					WalkDom(cc.CatchExceptionType, walker, data);
					foreach (CodeStatement s in cc.Statements)
						WalkDom(s, walker, data);
				}
				foreach (CodeStatement s in c.FinallyStatements)
					WalkDom(s, walker, data);
				// The try body is walked after the catch and finally blocks.
				foreach (CodeStatement s in c.TryStatements)
					WalkDom(s, walker, data);
			}
			else
			if (e is  CodeVariableDeclarationStatement)
			{
				CodeVariableDeclarationStatement c = (CodeVariableDeclarationStatement) e;
				WalkDom(c.InitExpression, walker, data);
				WalkDom(c.Type, walker, data);
			}
			// no else
		}

		// Type Member

		internal static void WalkDom(CodeTypeMember e, WalkDomDelegate walker, object data) 
		{
			// A null member also reaches the callback here, since null is not a
			// CodeTypeDeclaration.
			if (!(e is CodeTypeDeclaration)) // the type declaration's own overload visits it
				walker(e, data);

			if (e is CodeMemberEvent)
			{
				CodeMemberEvent x = (CodeMemberEvent) e;
				foreach(CodeTypeReference tr in x.ImplementationTypes)
					WalkDom(tr, walker, data);
				WalkDom(x.Type, walker, data);
			}
			else
			if (e is CodeMemberField)
			{
				CodeMemberField x = (CodeMemberField) e;
				WalkDom(x.InitExpression, walker, data);
				WalkDom(x.Type, walker, data);
			}
			else
			if (e is  CodeMemberMethod)
			{
				// Constructors and other subclasses of CodeMemberMethod take this branch, so their
				// parameters, return type and body are walked here.
				CodeMemberMethod x = (CodeMemberMethod) e;
				foreach(CodeParameterDeclarationExpression pde in x.Parameters)
					WalkDom(pde, walker, data);
				WalkDom(x.ReturnType, walker, data);
				foreach(CodeStatement s in x.Statements)
					WalkDom(s, walker, data);
				if (x is CodeConstructor)
				{
					CodeConstructor y = (CodeConstructor) x;
					// Only the constructor-specific argument lists are added; the rest of the
					// constructor was walked by the method steps above.
					foreach(CodeExpression ex in y.BaseConstructorArgs)
						WalkDom(ex, walker, data);
					foreach(CodeExpression ex in y.ChainedConstructorArgs)
						WalkDom(ex, walker, data);
				}
			}
			else
			if (e is  CodeMemberProperty)
			{
				CodeMemberProperty x = (CodeMemberProperty) e;
				foreach(CodeStatement s in x.GetStatements)
					WalkDom(s, walker, data);
				foreach(CodeTypeReference r in x.ImplementationTypes)
					WalkDom(r, walker, data);
				foreach(CodeParameterDeclarationExpression pde in x.Parameters)
					WalkDom(pde, walker, data);
				foreach(CodeStatement s in x.SetStatements)
					WalkDom(s, walker, data);
				WalkDom(x.Type, walker, data);
			}
			else
			if (e is  CodeTypeDeclaration)
			{
				CodeTypeDeclaration x = (CodeTypeDeclaration) e;
				// The static type of x makes this bind to the CodeTypeDeclaration overload;
				// binding back to this overload would recurse without end.
				WalkDom(x, walker, data);
			}
			// no else
		}

		// Type Declaration

		internal static void WalkDom(CodeTypeDeclaration typeDecl, WalkDomDelegate walker, object data) 
		{
			// Unlike the other overloads, this one dereferences its argument after the callback,
			// so a null declaration ends in a NullReferenceException.
			walker(typeDecl, data);
			
			// Base types reach the base overload and are visited as single references.
			foreach (CodeTypeReference baseType in typeDecl.BaseTypes)
				WalkDom(baseType, walker, data);

			// Nested type declarations among the members come back here through the member
			// overload, so the walk reaches types at any depth.
			foreach (CodeTypeMember cm in typeDecl.Members)
				WalkDom(cm, walker, data);

			// handle CodeTypeDelegate parameters
			CodeTypeDelegate td = typeDecl as CodeTypeDelegate;
			// A delegate type is also walked through its base types and members above; its
			// parameters are only reached here.
			if (td != null && td.Parameters != null)
				foreach (CodeParameterDeclarationExpression pde in td.Parameters)
					WalkDom(pde, walker, data);
		}
	}
}
