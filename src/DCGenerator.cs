namespace Elrevia.Delphi {
	using System;
	using System.IO;
	using System.Text;
	using System.Globalization;
	using System.Reflection;
	using System.Collections;
	using System.Text.RegularExpressions;
	using System.CodeDom.Compiler;
	using System.CodeDom;
	using System.Security.Permissions;

	/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator"]/*' />
	public class DelphiCodeGenerator : ICodeGenerator, ICodeCompiler {

	private const GeneratorSupport LanguageSupport = 
		GeneratorSupport.ArraysOfArrays |
		GeneratorSupport.EntryPointMethod |
		GeneratorSupport.GotoStatements |
		GeneratorSupport.MultidimensionalArrays |
		GeneratorSupport.StaticConstructors |
		GeneratorSupport.TryCatchStatements |
		GeneratorSupport.ReturnTypeAttributes |
		GeneratorSupport.DeclareValueTypes |
		GeneratorSupport.DeclareEnums |
		GeneratorSupport.DeclareDelegates |
		GeneratorSupport.DeclareInterfaces |
		GeneratorSupport.DeclareEvents |
		GeneratorSupport.AssemblyAttributes |
		GeneratorSupport.ParameterAttributes |
		GeneratorSupport.ReferenceParameters |
		GeneratorSupport.ChainedConstructorArguments |
		GeneratorSupport.NestedTypes |
		GeneratorSupport.MultipleInterfaceMembers |
		GeneratorSupport.PublicStaticMembers |
		GeneratorSupport.ComplexExpressions |
		GeneratorSupport.Resources |
		GeneratorSupport.PartialTypes |
		GeneratorSupport.GenericTypeReference |
		GeneratorSupport.GenericTypeDeclaration |
		GeneratorSupport.DeclareIndexerProperties;

		private static Regex outputReg; 
		private static CodeGeneratorOptions defaultOptions;

		protected IndentedTextWriter output;
		protected CodeGeneratorOptions options;

		protected CodeTypeDeclaration currentType;
		protected CodeTypeMember currentMember;
		protected MemberAttributes currentAccess;
		protected bool currentAccesIsPublished;
		private ArrayList arrayTypesGenerated;
		private Stack arrayTypesStack;
		private Stack nestedArrayTypesSave;
		private int typeNestingLevel;

		private Hashtable typeHash = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
		private Hashtable fullTypeHash;

		protected bool typeEmitted;
		protected bool linebreaksNeeded;
		private bool generatingFullUnit;
		private bool expectingSingleStatement;

		protected bool trailingLF = true;
		private CodeStatement lastStatementInMethod;


		protected string CompilerName {
			get { return "dccil.exe"; }
		}

		protected CodeTypeMember CurrentMember {
			get { return currentMember; }
		}

		protected string CurrentMemberName {
			get {
				if (currentMember != null) {
					return currentMember.Name;
				}
				return "<% unknown %>";
			}
		}

		private string CurrentTypeName {
			get {
				if (currentType != null) {
					return currentType.Name;
				}
				return "<% unknown %>";
			}
		}

		protected string FileExtension {
			get { return ".pas"; }
		}

		protected bool IsCurrentClass {
			get { return (currentType != null && !(currentType is CodeTypeDelegate) && currentType.IsClass); }
		}

		protected bool IsCurrentDelegate {
			get { return (currentType is CodeTypeDelegate); }
		}

		protected bool IsCurrentEnum {
			get { return (currentType != null && !(currentType is CodeTypeDelegate) && currentType.IsEnum); }
		}

		protected bool IsCurrentInterface {
			get { return (currentType != null && !(currentType is CodeTypeDelegate) && currentType.IsInterface); }
		}

		protected bool IsCurrentStruct {
			get { return (currentType != null && !(currentType is CodeTypeDelegate) && currentType.IsStruct); }
		}

		protected int Indent {
			get { return output.Indent; }
			set { output.Indent = value; }
		}

		private int MaxLineLength {
			get { 
				CodeGeneratorOptions co = options;

				if(co == null)
					co = DefaultOptions;

				object o = co["WrapLocation"];

				if (o != null) {
					return (int)o;
				}
					return 78;
			}
		}

		protected CodeGeneratorOptions Options {
			get { return options; }
		}

		protected TextWriter Output {
			get { return output; }
		}

		protected CodeGeneratorOptions DefaultOptions {
			get {
				if (defaultOptions == null) {
					defaultOptions = new DelphiCodeGeneratorOptions();
				}
				return defaultOptions;
			}
		}

		//
		// Manage array type declaration stack
		//
		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.PushArrayTypes"]/*' />
		private void PushArrayTypes() {
			if (arrayTypesStack == null)
				arrayTypesStack = new Stack();
			arrayTypesStack.Push(arrayTypesGenerated);
			if (arrayTypesGenerated != null)
				arrayTypesGenerated = (ArrayList)arrayTypesGenerated.Clone();
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.PopArrayTypes"]/*' />
		private void PopArrayTypes() {
			arrayTypesGenerated = (ArrayList)arrayTypesStack.Pop();
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.BeginNestedType"]/*' />
		protected void BeginNestedType(bool declaration) {
			++typeNestingLevel;
			PushArrayTypes();
			if (declaration) {
				if (!typeEmitted) {
					--Indent;
				}
			} else {
				arrayTypesGenerated = (ArrayList)nestedArrayTypesSave.Pop();
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.EndNestedType"]/*' />
		protected void EndNestedType(bool declaration) {
			if (declaration) {
				if (nestedArrayTypesSave == null)
					nestedArrayTypesSave = new Stack();
				nestedArrayTypesSave.Push(arrayTypesGenerated);
			}
			PopArrayTypes();
			--typeNestingLevel;
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.InitOutput"]/*' />
		private bool InitOutput(TextWriter w, CodeGeneratorOptions o) {
			bool reset = false;
			if (output != null && w != output.InnerWriter) {
				throw new InvalidOperationException(CodeGenUtils.GetString("strCodeGenOutputWriter"));
			}

			if( output == null ) {
				reset = true;
				options = o == null ? DefaultOptions : o;
				output = GetWrapTextWriter(w, true);
			}

			return reset;
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.ResetOutput"]/*' />
		private void ResetOutput(bool reset) {
			if (reset) {
				output = null;
				options = null;
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.ForceCurrentAccess"]/*' />
		protected void ForceCurrentAccess(CodeTypeMember member, bool adjustIndent) {
			if (member is CodeTypeDeclaration) {
				TypeAttributes attributes = ((CodeTypeDeclaration)member).TypeAttributes & TypeAttributes.VisibilityMask;

				if (
					attributes == TypeAttributes.Public ||
					attributes == TypeAttributes.NestedPublic
					) {
					currentAccess = MemberAttributes.Public;
				} else {
					currentAccess = MemberAttributes.Private;
				}
			} else {
				currentAccess = member.Attributes & MemberAttributes.AccessMask;
			}
			currentAccesIsPublished  = true;
			if (adjustIndent && !typeEmitted) {
				++Indent;
				typeEmitted = true;
			}
		}

		private void ResolveReferencedAssemblies(CompilerParameters options, CodeCompileUnit e) {
			if (e.ReferencedAssemblies.Count > 0) {
				foreach (string refasm in e.ReferencedAssemblies) {
					if (!options.ReferencedAssemblies.Contains(refasm)) {
						options.ReferencedAssemblies.Add(refasm);
					}
				}
			}
		}
		protected void ProcessCompilerOutputLine(CompilerResults results, string line) {
			if (outputReg == null) {
				outputReg = new Regex("(^([^(]+)(\\(([0-9]+),([0-9]+)\\))?: )?(error|warning) ([A-Z]+[0-9]+): (.*)");
			}

			Match m = outputReg.Match(line);
			if (m.Success) {
				CompilerError error = new CompilerError();

				if (m.Groups[3].Success) {
					error.FileName = m.Groups[2].Value;
					error.Line = int.Parse(m.Groups[4].Value);
					error.Column = int.Parse(m.Groups[5].Value);
				}

				if (String.Compare(m.Groups[6].Value, "warning", true) == 0) {
					error.IsWarning = true;
				}
				error.ErrorNumber = m.Groups[7].Value;
				error.ErrorText = m.Groups[8].Value;
				results.Errors.Add(error);
			}
		}

		protected string CmdArgsFromParameters(CompilerParameters options) {
			StringBuilder sb = new StringBuilder(128);
			foreach(string s in options.ReferencedAssemblies) {
				// Don't add the provider's own dll as a reference.
				if(s.IndexOf("delphiprovider") < 0) {
					sb.Append("\"-LU");
					sb.Append(s);
					sb.Append("\" ");
				}
			}
			sb.Append("\"-X");
			sb.Append(options.OutputAssembly);
			sb.Append("\" ");
			if (options.IncludeDebugInformation) {
				sb.Append("-D:DEBUG -V+ -$O- ");
			} else {
				sb.Append("-V- -$O+ ");
			}

			if (options.WarningLevel >= 0) {
				sb.Append("-W+ ");
			}
			if (options.CompilerOptions != null) {
				sb.Append(options.CompilerOptions + " ");
			}
			return sb.ToString();
		}

		private void FindImplicitsInSnippetMember(CodeSnippetTypeMember e, IDictionary imports) {
			DelphiTokenizer t = new DelphiTokenizer(e.Text);
			t.NextSymbol();
			while (t.Token != DelphiTokenizer.tkimplementation) {
				while (t.Token != DelphiTokenizer.tkuses && t.Token != DelphiTokenizer.tkimplementation) {
					t.NextToken();
				}
				if (t.Token == DelphiTokenizer.tkimplementation) {
					return;
				}
				t.NextToken();
				while (t.Token == DelphiTokenizer.tkid) {
					string ns = t.TokenIdent;
					while (t.NextToken() == '.') {
						if (t.NextToken() != DelphiTokenizer.tkid) {
							break;
						}
						ns += "." + t.TokenIdent;
					}
					if (!imports.Contains(ns)) {
						imports[ns] = false;
					}
					if (t.Token != ',') {
						break;
					}
					t.NextToken();
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GetWrapTextWriter"]/*' />
		protected IndentedTextWriter GetWrapTextWriter(TextWriter w, bool indentNextLines) {
			WrappedTextWriter wrappedWriter = new WrappedTextWriter(w, '|', MaxLineLength, indentNextLines);
			IndentedTextWriter indentWriter = new IndentedTextWriter(wrappedWriter, options.IndentString);
			wrappedWriter.IndentedWriter = indentWriter;
			return indentWriter;
		}

		private void FindTypes(CodeNamespace e) {
			typeHash.Clear();
			foreach (CodeTypeDeclaration ntd in e.Types) {
				typeHash[ntd.Name] = ntd;
			}
		}
		
		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.Supports"]/*' />
		public bool Supports(GeneratorSupport support) {
			return (((support & LanguageSupport)) == support);
		}
		
		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.OnFindForwardDeclarations"]/*' />
		protected void OnFindForwardDeclarations(CodeObject e, Object data) {
			Hashtable types = (Hashtable)data;

	    	if (e is CodeTypeReference) {
				FindForwardDeclarations(((CodeTypeReference)e).BaseType, types);
			} else if (e is CodeVariableReferenceExpression) {
				FindForwardDeclarations(((CodeVariableReferenceExpression)e).VariableName, types);
			}
			if (e is CodeTypeMember) {
				FindForwardDeclarations(((CodeTypeMember)e).CustomAttributes, types);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.FindForwardDeclarations"]/*' />
		protected void FindForwardDeclarations(CodeAttributeDeclarationCollection ac , Hashtable typeList) {
			if (ac != null) {
				foreach (CodeAttributeDeclaration attr in ac)  {
					FindForwardDeclarations(attr.Name, typeList);
					foreach (CodeAttributeArgument arg in attr.Arguments) {
						FindForwardDeclarations(arg.Name, typeList);
						DomWalker.WalkDom(arg.Value, new WalkDomDelegate(OnFindForwardDeclarations), typeList);
					}
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.FindForwardDeclarations1"]/*' />
		protected void FindForwardDeclarations(string typeName, Hashtable typeList) {
			if (typeName.LastIndexOf(".") > 0 && Indent < 2)
				return;
			CodeTypeDeclaration type = typeList[typeName] as CodeTypeDeclaration;

			if (type != null) {
				typeList.Remove(typeName);
				if (type.UserData["ForwardDeclared"] != null || (type.UserData["Generated"] != null && generatingFullUnit))
					return;
				GenerateForwardDeclaration(type);
			}
		}

		private void OnFindImplicitImportsIn(CodeObject e, Object data) {
			IDictionary imports = (IDictionary)data;

	    	if (e is CodeTypeReference) {
				FindImplicitImportsIn(((CodeTypeReference)e).BaseType, imports);
				return;
			} else if (e is CodeVariableReferenceExpression) {
				CodeVariableReferenceExpression v = (CodeVariableReferenceExpression)e;
				FindImplicitImportsIn(v.VariableName, imports);
				return;
			}
			if (e is CodeTypeMember) {
				FindImplicitImportsIn(((CodeTypeMember)e).CustomAttributes, imports);
				if (e is CodeSnippetTypeMember) {
					FindImplicitsInSnippetMember((CodeSnippetTypeMember)e, imports);
					return;
				}
			} else if (e is  CodeTypeDeclaration) {
				FindImplicitImportsIn(((CodeTypeDeclaration)e).CustomAttributes, imports);
			}
		}

		private void FindImplicitImportsIn(string ident, IDictionary imports) {
			int i = ident.LastIndexOf('.');

			if (i >= 0) {
				string fixedIdent = CodeGenUtils.FixupDelphiUnitNames(ident);
				bool wasFixedUp = fixedIdent != ident;

				i = fixedIdent.LastIndexOf('.');
				if (i >= 0) {
					fixedIdent = fixedIdent.Substring(0, i);
					// Don't overwrite an existing entry.
					if (!imports.Contains(fixedIdent)) {
						imports[fixedIdent] = wasFixedUp;
					}
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.FindImplicitImportsIn"]/*' />
		public void FindImplicitImportsIn(CodeAttributeDeclarationCollection ac , IDictionary imports) {
			if (ac != null) {
				foreach (CodeAttributeDeclaration attr in ac)  {
					FindImplicitImportsIn(attr.Name, imports);
					foreach (CodeAttributeArgument arg in attr.Arguments) {
						FindImplicitImportsIn(arg.Name, imports);
						DomWalker.WalkDom(arg.Value, new WalkDomDelegate(OnFindImplicitImportsIn), imports);
					}
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.FindImplicitImportsIn1"]/*' />
		public void FindImplicitImportsIn(CodeTypeMember e, IDictionary imports, ArrayList typeDeclarations) {
			if (e is CodeTypeDeclaration) {
				FindImplicitImportsIn((CodeTypeDeclaration)e, imports, typeDeclarations);
			} else {
				DomWalker.WalkDom(e, new WalkDomDelegate(OnFindImplicitImportsIn), imports);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.FindImplicitImportsIn2"]/*' />
		public void FindImplicitImportsIn(CodeTypeDeclaration e, IDictionary imports, ArrayList typeDeclarations) {
			if (!typeDeclarations.Contains(e.Name)) {
				typeDeclarations.Add(e.Name);
			}
			DomWalker.WalkDom(e, new WalkDomDelegate(OnFindImplicitImportsIn), imports);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.FindImplicitImportsIn3"]/*' />
		public void FindImplicitImportsIn(CodeNamespace e, IDictionary imports) {
			ArrayList declaredTypes = new ArrayList();
			foreach (CodeTypeDeclaration td in e.Types) {
				FindImplicitImportsIn(td, imports, declaredTypes);
			}
			CodeGenUtils.VerifyImports(imports, declaredTypes);
		}
			
		//
		// Output functions
		//
		private void OutputIdentifier(string ident) {
			Output.Write(CodeGenUtils.CreateEscapedIdentifier(ident));
		}

		private void OutputType(CodeTypeReference typeRef) {
			Output.Write(CodeGenUtils.GetTypeOutput(typeRef));
		}

		private void OutputVTableModifier(MemberAttributes attributes, bool constructor) {
			if ((attributes & MemberAttributes.Overloaded) == MemberAttributes.Overloaded) {
				Output.Write(" overload;");
			}

			switch (attributes & MemberAttributes.ScopeMask) {
				case MemberAttributes.Abstract:
					Output.Write(" virtual; abstract;");
					break;
				case MemberAttributes.Override:
					Output.Write(" override;");
					break;
				case MemberAttributes.Final:
					break;
				default:
					MemberAttributes access = attributes & MemberAttributes.AccessMask;
					if (access == MemberAttributes.Family || access == MemberAttributes.Public) {
						if (!constructor &&  (attributes & MemberAttributes.ScopeMask) != MemberAttributes.Static) {
							Output.Write(" virtual;");
						}
					}
					break;
			}

			switch (attributes & MemberAttributes.VTableMask) {
				case MemberAttributes.New:
					Output.Write(" reintroduce;");
					break;
			}
		}

		private void OutputMemberScopeModifier(MemberAttributes attributes) {
			switch (attributes & MemberAttributes.ScopeMask) {
				case MemberAttributes.Static:
					Output.Write("class ");
					break;
			}
		}

		private void OutputCallingConvention(MemberAttributes attributes) {
			switch (attributes & MemberAttributes.ScopeMask) {
				case MemberAttributes.Static:
					Output.Write(" static;");
					break;
			}
		}

		private void OutputFieldScopeModifier(MemberAttributes attributes) {
			switch (attributes & MemberAttributes.ScopeMask) {
				case MemberAttributes.Const:
					--Indent;
					Output.WriteLine("const");
					++Indent;
					break;
				case MemberAttributes.Static:
					--Indent;
					Output.WriteLine("class var");
					++Indent;
					break;
			}
		}

		private bool OutputTypeKeyword() {
			if (!typeEmitted) {
				Output.WriteLine("type");
				++Indent;
				typeEmitted = true;
				return true;
			}
			return false;
		}

		private void OutputLinebreaks() {
			if (linebreaksNeeded) {
				output.WriteLine();
				output.WriteLine();
				linebreaksNeeded = false;
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.OutputDirection"]/*' />
		protected virtual void OutputDirection(FieldDirection dir) {
			switch (dir) {
				case FieldDirection.Out:
					Output.Write("out ");
					break;
				case FieldDirection.Ref:
					Output.Write("var ");
					break;
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.OutputMemberAccessModifier"]/*' />
		protected virtual void OutputMemberAccessModifier(MemberAttributes attributes) {
			if (currentMember != null && currentMember.UserData["published"] != null) {
				if (!currentAccesIsPublished) {
					currentAccesIsPublished = true;
					--Indent;
					Output.WriteLine("published");
					++Indent;
					typeEmitted = false;
				}
			} else {
				currentAccesIsPublished = false;
				MemberAttributes access = attributes & MemberAttributes.AccessMask;

				if (currentAccess != access) {
					currentAccess = access;
					--Indent;
					switch (currentAccess) {
						case MemberAttributes.Assembly:
							Output.WriteLine("private {Assembly}");
							break;
						case MemberAttributes.FamilyOrAssembly:
							Output.WriteLine("protected {FamilyOrAssembly}");
							break;
						case MemberAttributes.Family:
							Output.WriteLine("strict protected");
							break;
						case MemberAttributes.FamilyAndAssembly:
							Output.WriteLine("protected {FamilyAndAssembly}");
							break;
						case MemberAttributes.Private:
							Output.WriteLine("strict private");
							break;
						case MemberAttributes.Public:
							Output.WriteLine("public");
							break;
					}
					++Indent;
					typeEmitted = false;
				}
			}
		}

		private void OutputTypeNamePair(CodeTypeReference typeRef, string name) {
			OutputIdentifier(name);
			Output.Write(": ");
			OutputType(typeRef);
		}

		private void OutputExpressionList(CodeExpressionCollection expressions) {
			bool first = true;
			IEnumerator en = expressions.GetEnumerator();
			++Indent;
			while (en.MoveNext()) {
				if (first) {
					first = false;
				} else {
					output.Write(", |");
				}
				((ICodeGenerator)this).GenerateCodeFromExpression((CodeExpression)en.Current, output.InnerWriter, options);
			}
			--Indent;
		}

		private void OutputOperator(CodeBinaryOperatorType op) {
			switch (op) {
				case CodeBinaryOperatorType.Add:
					Output.Write("+|");
					break;
				case CodeBinaryOperatorType.Subtract:
					Output.Write("-|");
					break;
				case CodeBinaryOperatorType.Multiply:
					Output.Write("*|");
					break;
				case CodeBinaryOperatorType.Divide:
					Output.Write("/|");
					break;
				case CodeBinaryOperatorType.Modulus:
					Output.Write("mod|");
					break;
				case CodeBinaryOperatorType.Assign:
					Output.Write(":=|");
					break;
				case CodeBinaryOperatorType.IdentityInequality:
					Output.Write("<>|");
					break;
				case CodeBinaryOperatorType.IdentityEquality:
					Output.Write("=|");
					break;
				case CodeBinaryOperatorType.ValueEquality:
					Output.Write("=|");
					break;
				case CodeBinaryOperatorType.BitwiseOr:
					Output.Write("or|");
					break;
				case CodeBinaryOperatorType.BitwiseAnd:
					Output.Write("and|");
					break;
				case CodeBinaryOperatorType.BooleanOr:
					Output.Write("or|");
					break;
				case CodeBinaryOperatorType.BooleanAnd:
					Output.Write("and|");
					break;
				case CodeBinaryOperatorType.LessThan:
					Output.Write("<|");
					break;
				case CodeBinaryOperatorType.LessThanOrEqual:
					Output.Write("<=|");
					break;
				case CodeBinaryOperatorType.GreaterThan:
					Output.Write(">|");
					break;
				case CodeBinaryOperatorType.GreaterThanOrEqual:
					Output.Write(">=|");
					break;
			}
		}

		private void OutputParameters(CodeParameterDeclarationExpressionCollection parameters) {
			bool first = true;

			foreach (CodeParameterDeclarationExpression p in parameters) {
				while (typeHash[p.Name] != null) {
					p.Name = "_" + p.Name;
				}

				if (first) {
					first = false;
				} else {
					output.Write(";| ");
				}
				GenerateExpression(p);
			}
		}

		private void OutputPropertyAccessorName(CodeMemberProperty property,  PropertyGenKind kind) {
			string accessorType = "Get";

			if (kind == PropertyGenKind.PropertySetter)
				accessorType = "Set";
			string accessorName = (string)property.UserData[accessorType + "MethodName"];

			if (accessorName == null) {
				accessorName = (string)property.UserData[accessorType + "FieldName"];
			}
			if (accessorName == null) {
				accessorName = accessorType.ToLower() + "_" + CodeGenUtils.CreateNonEscapedIdentifier(property.Name);
			}
			Output.Write(accessorName);
		}

		private void OutputTypeVisibility(CodeTypeDeclaration type) {
			MemberAttributes access;
			switch (type.TypeAttributes & TypeAttributes.VisibilityMask) {
				case TypeAttributes.NotPublic:
				case TypeAttributes.NestedPrivate:
					access = MemberAttributes.Private;
					break;
				case TypeAttributes.NestedFamily:
					access = MemberAttributes.Family;
					break;
				case TypeAttributes.NestedAssembly:
					access = MemberAttributes.Assembly;
					break;
				case TypeAttributes.NestedFamANDAssem:
					access = MemberAttributes.FamilyAndAssembly;
					break;
				case TypeAttributes.VisibilityMask:
					access = MemberAttributes.FamilyOrAssembly;
					break;
				default:
					access = MemberAttributes.Public;
					break;
			}
			OutputMemberAccessModifier(access);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.OutputAttributeArgument"]/*' />
		protected virtual void OutputAttributeArgument(CodeAttributeArgument arg) {
			if (arg.Name != null && arg.Name.Length > 0) {
				OutputIdentifier(arg.Name);
				Output.Write("=");
			}
			((ICodeGenerator)this).GenerateCodeFromExpression(arg.Value, output.InnerWriter, options);
		}

		private void OutputTypeParameterConstraints(CodeTypeParameter typeParam) {
			bool first = true;
			if (typeParam.Constraints.Count > 0) { 
				foreach (CodeTypeReference typeRef in typeParam.Constraints) {
					if (first) {
						Output.Write(": ");
						first = false;
					} else {
						Output.Write(", ");
					}
					OutputType(typeRef);
				}
			}
			if (typeParam.HasConstructorConstraint) {
				if (first) {
					Output.Write(":");
				} else {
					Output.Write(",");
				}
				Output.Write(" constructor");
			}
		}

		private string GenerateTypeParameterList(CodeTypeParameterCollection typeParameters) {
			StringBuilder sb;

			if (typeParameters.Count > 0) {
				sb = new StringBuilder();
				sb.Append("<");
				bool first = true;
				foreach (CodeTypeParameter param in typeParameters) {
					if (first) {
						first = false;
					} else {
						sb.Append(", ");
					}
					sb.Append(param.Name);
				}
				sb.Append(">");
				return sb.ToString();
			}
			return "";
		}

		private void OutputTypeParameters(CodeTypeParameterCollection typeParameters) {
			if (typeParameters.Count > 0) { 
				Output.Write("<");
				bool first = true;
				foreach (CodeTypeParameter param in typeParameters) {
					if (first) {
						first = false;
					} else {
						Output.Write("; ");
					}
					if (param.CustomAttributes.Count > 0) {
						GenerateAttributes(param.CustomAttributes, null, true, trailingLF);
						Output.Write(" ");
					}
					Output.Write(param.Name);
					OutputTypeParameterConstraints(param);
				}
				Output.Write(">");
			}
		}

		//
		// Generate code functions
		//
		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateArrayCreateExpression"]/*' />
		private void GenerateArrayCreateExpression(CodeArrayCreateExpression e) {
			CodeExpressionCollection init = e.Initializers;
			if (init.Count > 0) {
				OutputType(e.CreateType);
				Output.Write(".Create(");
				++Indent;
				OutputExpressionList(init);
				--Indent;
				Output.Write(")");
			} else {
				Output.Write("New(");
				OutputType(e.CreateType);
				Output.Write(", ");
				if (e.SizeExpression != null) {
					GenerateExpression(e.SizeExpression);
				} else {
					Output.Write(e.Size);
				}
				Output.Write(")");
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateBaseReferenceExpression"]/*' />
		private void GenerateBaseReferenceExpression(CodeBaseReferenceExpression e) {
			Output.Write("inherited");
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateCastExpression"]/*' />
		private void GenerateCastExpression(CodeCastExpression e) {
			if (e.Expression != null) {
				if (fullTypeHash != null && fullTypeHash.Count > 0) {
					object name = fullTypeHash[e.TargetType.BaseType];
					if (name != null) {
						e.TargetType.UserData["FullType"] = (string)name;
					}
				}
				if (CodeGenUtils.IsArrayType(e.TargetType)) {
					GenerateExpression(e.Expression);
					Output.Write(" as ");
					OutputType(e.TargetType);
				} else {
					Output.Write("(");
					OutputType(e.TargetType);
					Output.Write("(");
					GenerateExpression(e.Expression);
					Output.Write(")");
					Output.Write(")");
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateDelegateDeclaration"]/*' />
		private void GenerateDelegateDeclaration(CodeTypeDeclaration e) {
			CodeTypeDelegate del = (CodeTypeDelegate) e;

			OutputIdentifier(e.Name);
			Output.Write(" = ");
			bool function = del.ReturnType != null && (
				String.Compare(del.ReturnType.BaseType, "System.Void", true) != 0 &&
				String.Compare(del.ReturnType.BaseType, "void", true) != 0
				);
			if (function) {
				Output.Write("function");
			} else {
				Output.Write("procedure");
			}
			Output.Write("(");
			OutputParameters(del.Parameters);
			Output.Write(")");
			if (function) {
				Output.Write(":| ");
				OutputType(del.ReturnType);
			}
			Output.WriteLine(" of object;");
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateDelegateCreateExpression"]/*' />
		private void GenerateDelegateCreateExpression(CodeDelegateCreateExpression e) {
			if (e.TargetObject != null) {
				GenerateExpression(e.TargetObject);
				Output.Write(".");
			}
			OutputIdentifier(e.MethodName);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateFieldReferenceExpression"]/*' />
		protected void GenerateFieldReferenceExpression(CodeFieldReferenceExpression e) {
			string fieldName = e.FieldName;
			if (e.TargetObject != null) {
				if (CodeGenUtils.IsStringTypeReference(e.TargetObject)) {
					Output.Write("System.String.");
				} else {

					// Find real enum member name
					if (e.TargetObject is CodeTypeReferenceExpression) {
						CodeTypeReferenceExpression tr = (CodeTypeReferenceExpression)e.TargetObject;
						CodeTypeReference ctr = tr.Type;


						if (ctr != null) {
							CodeTypeDeclaration type = typeHash[ctr.BaseType] as CodeTypeDeclaration;

							if (type != null && type.IsEnum) {
								foreach (CodeTypeMember typeMember in type.Members) {
									CodeMemberField fieldMember = typeMember as CodeMemberField;
									if (fieldMember != null) {
										if (fieldName.Equals(fieldMember.Name)) {
											object realName = fieldMember.UserData["RealName"];
											if (realName != null) {
												fieldName = (string)realName;
											}
											break;
										}
									}
								}
							} 
						}
					}

					GenerateExpression(e.TargetObject);
					if (e.TargetObject is CodeBaseReferenceExpression) {
						Output.Write(" ");
					} else {
						Output.Write(".");
					}
				}
			}
			OutputIdentifier(fieldName);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateArgumentReferenceExpression"]/*' />
		private void GenerateArgumentReferenceExpression(CodeArgumentReferenceExpression e) {
			string name = e.ParameterName;

			while (typeHash[name] != null) {
				name = "_" + name;
			}
			OutputIdentifier(name);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateVariableReferenceExpression"]/*' />
		private void GenerateVariableReferenceExpression(CodeVariableReferenceExpression e) {
			if (e.UserData["IsResultReference"] != null) {
				Output.Write("Result");
			} else {
				OutputIdentifier(e.VariableName);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateIndexerExpression"]/*' />
		private void GenerateIndexerExpression(CodeIndexerExpression e) {
			GenerateExpression(e.TargetObject);
			Output.Write("[");
			bool first = true;
			foreach (CodeExpression idx in e.Indices) {
				if (first) {
					first = false;
				} else {
					output.Write(", |");
				}
				GenerateExpression(idx);
			}
			Output.Write("]");
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateArrayIndexerExpression"]/*' />
		private void GenerateArrayIndexerExpression(CodeArrayIndexerExpression e) {
			GenerateExpression(e.TargetObject);
			Output.Write("[");
			bool first = true;
			foreach (CodeExpression idx in e.Indices) {
				if (first) {
					first = false;
				} else {
					output.Write(", |");
				}
				GenerateExpression(idx);
			}
			Output.Write("]");
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateSnippetExpression"]/*' />
		private void GenerateSnippetExpression(CodeSnippetExpression e) {
			Output.Write(e.Value);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateMethodInvokeExpression"]/*' />
		private void GenerateMethodInvokeExpression(CodeMethodInvokeExpression e) {
			GenerateMethodReferenceExpression(e.Method);
			if (e.Parameters.Count > 0) {
				Output.Write("(");
				OutputExpressionList(e.Parameters);
				Output.Write(")");
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateMethodReferenceExpression"]/*' />
		private void GenerateMethodReferenceExpression(CodeMethodReferenceExpression e) {
			if (e.TargetObject != null) {
				if (e.TargetObject is CodeBinaryOperatorExpression) {
					Output.Write("(");
					GenerateExpression(e.TargetObject);
					Output.Write(")");
				} else  if (CodeGenUtils.IsStringTypeReference(e.TargetObject)) {
					Output.Write("System.String");
				} else {
					GenerateExpression(e.TargetObject);
				}
				if (e.TargetObject is CodeBaseReferenceExpression) {
					Output.Write(" ");
				} else {
					Output.Write(".");
				}
			}
			OutputIdentifier(e.MethodName);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateEventReferenceExpression"]/*' />
		private void GenerateEventReferenceExpression(CodeEventReferenceExpression e) {
			if (e.TargetObject != null) {
				GenerateExpression(e.TargetObject);
				Output.Write(".");
			}
			OutputIdentifier(e.EventName);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateDelegateInvokeExpression"]/*' />
		private void GenerateDelegateInvokeExpression(CodeDelegateInvokeExpression e) {
			if (e.TargetObject != null) {
				GenerateExpression(e.TargetObject);
			}
			if (e.Parameters.Count > 0) {
				Output.Write("(");
				OutputExpressionList(e.Parameters);
				Output.Write(")");
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateObjectCreateExpression"]/*' />
		private void GenerateObjectCreateExpression(CodeObjectCreateExpression e) {
			OutputType(e.CreateType);
			if (e.Parameters.Count > 0) {
				Output.Write(".Create(");
				OutputExpressionList(e.Parameters);
				Output.Write(")");
			} else {
				Output.Write(".Create");
			}
		}

		private void GeneratePrimitiveChar(char c) {
			if (char.IsControl(c)) {
				Output.Write('#');
				Output.Write((int)c);
			} else if (c == '\'') {
				Output.Write("''''");
			} else {
				Output.Write('\'');
				Output.Write(c);
				Output.Write('\'');
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GeneratePropertySetValueReferenceExpression"]/*' />
		private void GeneratePropertySetValueReferenceExpression(CodePropertySetValueReferenceExpression e) {
			Output.Write("Value");
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateThisReferenceExpression"]/*' />
		private void GenerateThisReferenceExpression(CodeThisReferenceExpression e) {
			Output.Write("Self");
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateExpressionStatement"]/*' />
		private void GenerateExpressionStatement(CodeExpressionStatement e) {
			GenerateExpression(e.Expression);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateDefaultValueExpression"]/*' />
		private void GenerateDefaultValueExpression(CodeDefaultValueExpression e) {
			OutputType(e.Type);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateIterationStatement"]/*' />
		private void GenerateIterationStatement(CodeIterationStatement e) {
			bool singleStatement = expectingSingleStatement; // the body below clears the flag
			if (singleStatement) {
				Output.WriteLine("begin");
				Indent++;
			}

			if (e.InitStatement != null) {
				GenerateStatement(e.InitStatement);
				Output.WriteLine(";");
			}
			Output.Write("while ");
			if (e.TestExpression != null) {
				GenerateExpression(e.TestExpression);
			} else {
				Output.Write("True");
			}
			Output.WriteLine(" do");
			Output.WriteLine("begin");
			++Indent;
			GenerateStatements(e.Statements, false);
			if (e.IncrementStatement != null) {
				GenerateStatement(e.IncrementStatement);
				Output.WriteLine(";");
			}
			--Indent;
			if (singleStatement) {
				Output.WriteLine("end;");
				--Indent;
			}
			Output.Write("end");
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateThrowExceptionStatement"]/*' />
		private void GenerateThrowExceptionStatement(CodeThrowExceptionStatement e) {
			Output.Write("raise");
			if (e.ToThrow != null) {
				Output.Write(" ");
				GenerateExpression(e.ToThrow);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateComment"]/*' />
		private void GenerateComment(CodeComment e) {
			if (e.Text.IndexOf("\n") == -1) {
				if (e.DocComment) {
					Output.Write("/// ");
				} else {
					Output.Write("// ");
				}
				Output.WriteLine(e.Text);
			} else {
				Output.Write("{ ");
				Output.Write(e.Text.Replace('}', '_'));
				Output.WriteLine(" }");
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateCommentStatement"]/*' />
		protected void GenerateCommentStatement(CodeCommentStatement e) {
			GenerateComment(e.Comment);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateCommentStatements"]/*' />
		protected void GenerateCommentStatements(CodeCommentStatementCollection e) {
			if (e.Count > 0) {
				OutputLinebreaks();
				foreach (CodeCommentStatement comment in e) {
					GenerateCommentStatement(comment);
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateMethodReturnStatement"]/*' />
		private void GenerateMethodReturnStatement(CodeMethodReturnStatement e) {
			if (e.Expression != null) {
				if (expectingSingleStatement) {
					Output.WriteLine("begin");
					Indent++;
				}
				if (e.Expression.UserData["IsResultReference"] == null) {
					Output.Write("Result := ");
					GenerateExpression(e.Expression);
					if (!ReferenceEquals(lastStatementInMethod, e)) {
						Output.WriteLine(";");
					}
				}
			}
			if (!ReferenceEquals(lastStatementInMethod, e) ||
				e.Expression == null && ((CodeMemberMethod)this.currentMember).Statements.Count == 1) {
				Output.Write("Exit");
			}
			if (e.Expression != null && expectingSingleStatement) {
				if (!ReferenceEquals(lastStatementInMethod, e)) {
					Output.WriteLine(";");
				}
				--Indent;
				Output.Write("end");
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateConditionStatement"]/*' />
		private void GenerateConditionStatement(CodeConditionStatement e) {
			Output.Write("if ");
			GenerateExpression(e.Condition);
			Output.WriteLine(" then");
			Indent++;
			GenerateStatements(e.TrueStatements, true);
			Indent--;
			CodeStatementCollection cs = e.FalseStatements;
			if (cs.Count > 0) {
				Output.WriteLine("");
				Output.WriteLine("else");
				Indent++;
				GenerateStatements(cs, true);
				Indent--;
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateTryCatchFinallyStatement"]/*' />
		private void GenerateTryCatchFinallyStatement(CodeTryCatchFinallyStatement e) {
			CodeCatchClauseCollection catches = e.CatchClauses;
			CodeStatementCollection finallys = e.FinallyStatements;

			Output.WriteLine("try");
			Indent++;
			if (catches.Count > 0 && finallys.Count > 0) {
				Output.WriteLine("try");
				Indent++;
			}
			GenerateStatements(e.TryStatements, false);
			--Indent;
			if (catches.Count > 0) {
				Output.WriteLine("except");
				++Indent;
				foreach (CodeCatchClause cc in catches) {
					Output.Write("on ");
					if (cc.LocalName != null && cc.LocalName.Length > 0) {
						OutputIdentifier(cc.LocalName);
						Output.Write(": ");
					}
					OutputType(cc.CatchExceptionType);
					Output.WriteLine(" do");
					++Indent;
					GenerateStatements(cc.Statements, true);
					--Indent;
					Output.WriteLine(";");
				}
				--Indent;
				Output.Write("end");
				if (finallys.Count > 0) {
					--Indent;
				}
			}
			if (finallys.Count > 0) {
				if (catches.Count > 0) {
					Output.WriteLine(";");
				}
				Output.WriteLine("finally");
				++Indent;
				GenerateStatements(finallys, false);
				--Indent;
					Output.Write("end");
			} else if (catches.Count == 0) {
				Output.WriteLine("finally");
				Output.Write("end");
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateAssignStatement"]/*' />
		private void GenerateAssignStatement(CodeAssignStatement e) {
			GenerateExpression(e.Left);
			Output.Write(" := ");
			GenerateExpression(e.Right);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateAttachEventStatement"]/*' />
		private void GenerateAttachEventStatement(CodeAttachEventStatement e) {
			Output.Write("Include(");
			GenerateEventReferenceExpression(e.Event);
			Output.Write(", ");
			GenerateExpression(e.Listener);
			Output.Write(")");
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateRemoveEventStatement"]/*' />
		private void GenerateRemoveEventStatement(CodeRemoveEventStatement e) {
			Output.Write("Exclude(");
			GenerateEventReferenceExpression(e.Event);
			Output.Write(", ");
			GenerateExpression(e.Listener);
			Output.Write(")");
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateSnippetStatement"]/*' />
		private void GenerateSnippetStatement(CodeSnippetStatement e) {
			if (e.UserData["isLocalDecl"] == null || !(bool)e.UserData["isLocalDecl"]) {
				Output.WriteLine(e.Value);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateGotoStatement"]/*' />
		private void GenerateGotoStatement(CodeGotoStatement e) {
			Output.Write("goto ");
			Output.Write(e.Label);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateLabeledStatement"]/*' />
		private void GenerateLabeledStatement(CodeLabeledStatement e) {
			--Indent;
			Output.Write(e.Label);
			Output.WriteLine(":");
			++Indent;
			if (e.Statement != null) {
				GenerateStatement(e.Statement);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateVariableDeclarationStatement"]/*' />
		private void GenerateVariableDeclarationStatement(CodeVariableDeclarationStatement e) {
			if (e.InitExpression != null) {
				OutputIdentifier(e.Name);
				Output.Write(" := ");
				GenerateExpression(e.InitExpression);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateLinePragmaStart"]/*' />
		private void GenerateLinePragmaStart(CodeLinePragma e) {
			// not supported in D#
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateLinePragmaEnd"]/*' />
		private void GenerateLinePragmaEnd(CodeLinePragma e) {
			// not supported in D#
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateChecksumPragma"]/*' />
		private void GenerateChecksumPragma(CodeChecksumPragma checksumPragma) {
			// not supported in D#
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateForwardDeclaration"]/*' />
		protected void GenerateForwardDeclaration(CodeTypeDeclaration typeDecl) {
			string typeName = typeDecl.Name;
			int dotIndex = typeName.LastIndexOf(".");

			if (dotIndex > 0) {
				if (this.Indent < 2)
					return;
				typeName = typeName.Remove(0, dotIndex + 1);
			}
			OutputTypeKeyword();
			if (!trailingLF)
				output.WriteLine();
			if (typeDecl.IsEnum) {
				GenerateType(typeDecl, true, null, null);
			} else {
				OutputIdentifier(typeName);
				if (typeDecl.IsInterface) {
					output.Write(" = interface;");
				} else if (typeDecl.IsStruct) {
					output.Write(" = record;");
				} else {
					output.Write(" = class;");
				}
				if (trailingLF)
					output.WriteLine();
			}
			typeDecl.UserData["ForwardDeclared"] = true;
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateTypeMemberStartAdornments"]/*' />
		protected void GenerateTypeMemberStartAdornments(CodeTypeMember e, bool declaration) {
			if (!declaration) {
				if (e.StartDirectives.Count > 0) {
					GenerateDirectives(e.StartDirectives);
				}
				if (e.Comments.Count > 0 && e is CodeMemberMethod) {
					GenerateCommentStatements(e.Comments);
				}
				if (e.LinePragma != null) {
					GenerateLinePragmaStart(e.LinePragma);
				}
			} else {
				if (e.Comments.Count > 0 && !((e is CodeMemberMethod) || (e is CodeMemberProperty))) {
					GenerateCommentStatements(e.Comments);
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateTypeMemberEndAdornments"]/*' />
		protected void GenerateTypeMemberEndAdornments(CodeTypeMember e, bool declaration) {
			if (!declaration) {
				if (e.LinePragma != null) {
					GenerateLinePragmaEnd(e.LinePragma);
				}
				if (e.EndDirectives.Count > 0) {
					GenerateDirectives(e.EndDirectives);
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateEvent"]/*' />
		protected void GenerateEvent(CodeMemberEvent e, CodeTypeDeclaration c) {
			if (IsCurrentDelegate || IsCurrentEnum)
				return;
			if (e.PrivateImplementationType == null) {
				OutputMemberAccessModifier(e.Attributes);
				
			} else {
				OutputMemberAccessModifier(MemberAttributes.Public);
			}

			GenerateAttributes(e.CustomAttributes);
			string name = e.Name;

			OutputTypeNamePair(e.Type, name);
			Output.Write(";");
			if (trailingLF)
				Output.WriteLine();
		}

		private void GenerateCodeRegionDirective(CodeRegionDirective regionDirective) {
			if (regionDirective.RegionMode==CodeRegionMode.Start) {
				Output.Write("{$REGION ");
				Output.Write(regionDirective.RegionText);
				Output.WriteLine("}");
			} else if (regionDirective.RegionMode==CodeRegionMode.End) {
				Output.WriteLine("{$ENDREGION}");
			}
		}

		private void GenerateDirectives(CodeDirectiveCollection directives) {
			for (int i = 0; i < directives.Count; i++) {
				CodeDirective directive = directives[i];

				if (directive is CodeChecksumPragma) {
					GenerateChecksumPragma((CodeChecksumPragma)directive);
				} else if (directive is CodeRegionDirective) {
					GenerateCodeRegionDirective((CodeRegionDirective)directive);
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateField"]/*' />
		protected void GenerateField(CodeMemberField e) {
			if (IsCurrentDelegate || IsCurrentInterface) 
				return;
			if (IsCurrentEnum) {
				GenerateAttributes(e.CustomAttributes);
				string name = e.Name;
				if (typeHash[name] != null) {
					name = currentType.Name + name;
					while (typeHash[name] != null) {
						name = "_" + name;
					}
				}
				typeHash[name] = e;
				if (name != e.Name) {
					e.UserData["RealName"] = name;
				}
				OutputIdentifier(name);
				if (e.InitExpression != null) {
					Output.Write(" = ");
					GenerateExpression(e.InitExpression);
				}
			} else {
				OutputMemberAccessModifier(e.Attributes);

				if (e.UserData["ReplacedNode"] == null) {
					OutputFieldScopeModifier(e.Attributes);
				}


				GenerateAttributes(e.CustomAttributes);
				string name = e.Name;

				if ((e.Attributes & MemberAttributes.ScopeMask) == MemberAttributes.Const) {
					OutputIdentifier(name);
					if (e.InitExpression != null) {
						Output.Write(" = ");
						GenerateExpression(e.InitExpression);
					}
				} else {
					OutputTypeNamePair(e.Type, name);
				}
				Output.Write(";");
				if (trailingLF)
					Output.WriteLine();
			}
		}

		
		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateSnippetMember"]/*' />
		protected void GenerateSnippetMember(CodeSnippetTypeMember e, CodeTypeDeclaration c, bool declaration) {
			if (declaration) {
				ArrayList ns = new ArrayList();
				DelphiTokenizer t = new DelphiTokenizer(e.Text, Output);

				t.NextSymbol();
				while (t.Token != DelphiTokenizer.tkimplementation) {
					while (t.Token != DelphiTokenizer.tkprocedure && t.Token != DelphiTokenizer.tkfunction &&
						t.Token != DelphiTokenizer.tkclass && t.Token != DelphiTokenizer.tkuses &&
						t.Token != DelphiTokenizer.tkimplementation && t.Token != DelphiTokenizer.tkproperty) {
						bool changedAccess = false;
						int startPos = t.TokenStart;
						switch (t.Token) {
							case DelphiTokenizer.tkprivate:
								OutputMemberAccessModifier(MemberAttributes.Assembly);
								changedAccess = true;
								break;
							case DelphiTokenizer.tkpublic:
								OutputMemberAccessModifier(MemberAttributes.Public);
								changedAccess = true;
								break;
							case DelphiTokenizer.tkpublished:
								OutputMemberAccessModifier(MemberAttributes.Public);
								changedAccess = true;
								break;
							case DelphiTokenizer.tkprotected:
								OutputMemberAccessModifier(MemberAttributes.FamilyOrAssembly);
								changedAccess = true;
								break;
							case DelphiTokenizer.tkstrict:
								t.NextSymbol(); // get the next token
								if (t.Token == DelphiTokenizer.tkprivate) {
									OutputMemberAccessModifier(MemberAttributes.Private);
								} else if (t.Token == DelphiTokenizer.tkprotected) {
									OutputMemberAccessModifier(MemberAttributes.Family);
								}
								changedAccess = true;
								break;
						}
						if (changedAccess) {
							ns.Add(new Position(startPos, t.TokenEnd - startPos, ""));
						}
						t.NextSymbol();
					}
					if (t.Token == DelphiTokenizer.tkimplementation) {
						break;
					}
					if (t.Token == DelphiTokenizer.tkuses) {
						int start = t.TokenStart;
						t.NextToken();

						while (t.Token == DelphiTokenizer.tkid) {
							while (t.NextToken() == '.') {
								if (t.NextToken() != DelphiTokenizer.tkid) {
									break;
								}
							}
							if (t.Token != ',') {
								break;
							}
							t.NextToken();
						}
						if (t.Token == ';') {
							ns.Add(new Position(start, t.TokenEnd - start, ""));
						}
					} else {
						bool bRemainingText = false;

						//
						// Identifier of member
						//
						int memberStart = t.TokenStart;
						int memberEnd = 0;

						// class members other than procedures, functions and properties are skipped
						if (t.Token == DelphiTokenizer.tkclass) {
							t.NextSymbol();
							if (t.Token != DelphiTokenizer.tkprocedure && t.Token != DelphiTokenizer.tkfunction && t.Token != DelphiTokenizer.tkproperty) {
								continue;
							}
						}
						t.NextSymbol();

						ns.Add(new Position(t.TokenStart, 0, c.Name + "."));
						// Skip to member end, where optional directives start
						t.SkipTo(';');
						memberEnd = t.TokenEnd;
						t.NextSymbol();
						// Directives stay in the declaration and are removed from the implementation.
						while (t.Directive != DelphiTokenizer.Directives.pdNone) {
							int oldMemberEnd = memberEnd;
							bRemainingText = bRemainingText || t.Directive == DelphiTokenizer.Directives.pdForward || t.Directive == DelphiTokenizer.Directives.pdAbstract;
							t.SkipTo(';');
							memberEnd = t.TokenEnd;
								ns.Add(new Position(oldMemberEnd, memberEnd - oldMemberEnd, ""));
							t.NextSymbol();
						}

						Output.Write(t.GetText(memberStart, memberEnd));
						Output.WriteLine();
						if (!bRemainingText) {
							t.SkipTo(' ');
							t.SkipTo(DelphiTokenizer.tkimplementation);
							t.SkipTo(';');
							t.NextSymbol();
						}
					}
				}
				e.UserData["ClassNamePositions"] = ns;

			} else {
				if (!IsCurrentInterface) {
					ArrayList ns = (ArrayList)e.UserData["ClassNamePositions"];
					char[] text = e.Text.ToCharArray();
					int curPos = 0;

					OutputLinebreaks();
					if (ns != null) {
						foreach (Position pos in ns) {
							Output.Write(text, curPos, pos.start - curPos);
							Output.Write(pos.insert);
							curPos = pos.start + pos.length;
						}
					}
					Output.Write(text, curPos,  text.Length - curPos);
					linebreaksNeeded = true;
				}
			}
		}
		private class Position {
			public Position(int start, int length, string insert) {
				this.start = start;
				this.length = length;
				this.insert = insert;
			}
			public int start;
			public int length;
			public string insert;
		}

		private delegate void PropertyDelegate(CodeMemberProperty e, bool declaration, string fullTypeName);

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateParameterDeclarationExpression"]/*' />
		private void GenerateParameterDeclarationExpression(CodeParameterDeclarationExpression e) {
			GenerateAttributes(e.CustomAttributes, null, true, true);
			string typeName = e.Type.BaseType;
			if (typeName != null && typeName.EndsWith("&") && e.Direction == FieldDirection.In) {
				e.Direction = FieldDirection.Out;
				e.Type.BaseType = typeName.Substring(0, typeName.Length - 1);
			}
			OutputDirection(e.Direction);
			OutputTypeNamePair(e.Type, e.Name);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateEntryPointMethod"]/*' />
		private void GenerateEntryPointMethod(CodeEntryPointMethod e, CodeTypeDeclaration c, bool declaration) {
			if (declaration) {
				e.Attributes = MemberAttributes.Public | MemberAttributes.Static;
				e.Name = "Main";
			}
			GenerateMethod(e, c, declaration, c.Name, !declaration);
		}

		private void OnGenerateArrayOfReferences(CodeObject o, Object data) {
			if (o is CodeTypeReference) {
				GenerateArrayTypeRef((CodeTypeReference) o);
				return;
			}
			if (o is CodeArrayCreateExpression) {
				GenerateArrayTypeRef((CodeArrayCreateExpression) o);
			}
		}

		private void GenerateArrayOfReferences(CodeTypeMember member) {
			bool oldEmitted = typeEmitted;
			typeEmitted = false;
			PushArrayTypes();
			try {
				DomWalker.WalkDom(member, new WalkDomDelegate(OnGenerateArrayOfReferences), null);
			} finally {
				PopArrayTypes();
				if (typeEmitted) {
					--Indent;
				}
				typeEmitted = oldEmitted;
			}
		}

		private void GenerateArrayTypeRef(CodeTypeReference typeRef) {
			if (CodeGenUtils.IsArrayType(typeRef) && typeRef.UserData["EmitType"] == null) {
				string arraytypeName = CodeGenUtils.GetArrayTypeOutput(typeRef, true);

				if (arrayTypesGenerated == null || !arrayTypesGenerated.Contains(arraytypeName)) {
					if (typeRef.ArrayElementType != null) {
						GenerateArrayTypeRef(typeRef.ArrayElementType);
					}
					OutputTypeKeyword();
					Output.Write(arraytypeName);
					Output.Write(" = ");
					Output.Write(CodeGenUtils.GetTypeOutput(typeRef));
					Output.WriteLine(";");
					if (arrayTypesGenerated == null) {
						arrayTypesGenerated = new ArrayList();
					}
					arrayTypesGenerated.Add(arraytypeName);
				}
				typeRef.UserData["EmitType"] = arraytypeName;
			}
		}

		private void GenerateArrayTypeRef(CodeArrayCreateExpression typeRef) {
			typeRef.CreateType.ArrayRank++;
			try {
				GenerateArrayTypeRef(typeRef.CreateType);
			} finally {
				typeRef.CreateType.ArrayRank--;
			}
		}

		private void GenerateArrayReferences(CodeTypeDeclaration typeDecl) {
			int oldCount = arrayTypesGenerated == null ? 0 :arrayTypesGenerated.Count;
			foreach(CodeTypeMember e  in typeDecl.Members) {
				CodeMemberMethod meth = e as CodeMemberMethod;

				if (meth != null) {
					GenerateArrayTypeRef(meth.ReturnType);
					foreach(CodeParameterDeclarationExpression d in meth.Parameters) {
						GenerateArrayTypeRef(d.Type);
					}
				} else if (e is CodeMemberProperty) {
					GenerateArrayTypeRef(((CodeMemberProperty)e).Type);
				}
				else if (e is CodeMemberField) {
					GenerateArrayTypeRef(((CodeMemberField)e).Type);
				}
				foreach (CodeAttributeDeclaration attr in e.CustomAttributes) {
					foreach (CodeAttributeArgument arg in attr.Arguments) {
						DomWalker.WalkDom(arg.Value, new WalkDomDelegate(OnGenerateArrayOfReferences), null);
					}
				}
			}
			foreach (CodeAttributeDeclaration attr in typeDecl.CustomAttributes) {
				foreach (CodeAttributeArgument arg in attr.Arguments) {
					DomWalker.WalkDom(arg.Value, new WalkDomDelegate(OnGenerateArrayOfReferences), null);
				}
			}
			int newCount = arrayTypesGenerated == null ? 0 :arrayTypesGenerated.Count;
			if (newCount > oldCount && trailingLF) {
				Output.WriteLine();
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateLocalDeclarations"]/*' />
		private void GenerateLocalDeclarations(CodeMemberMethod e) {
			GenerateLocalDeclarations(e.Statements);
		}

		private void GenerateLocalDeclarations(CodeStatementCollection ss) {
			Stack stack = new Stack();
			bool wroteVar = false;

			foreach (CodeStatement st in ss) {
				stack.Push(st);
			}
			while (stack.Count > 0) {
				CodeStatement st = (CodeStatement)stack.Pop();

				if (st is CodeVariableDeclarationStatement) {
					CodeVariableDeclarationStatement v = (CodeVariableDeclarationStatement)st;
					if (v.UserData["IsResultDecl"] == null) {
						if (!wroteVar) {
							Output.WriteLine("var");
							++Indent;
							wroteVar = true;
						}
						OutputIdentifier(v.Name);
						Output.Write(": ");
						OutputType(v.Type);
						Output.WriteLine(";");
					}
				} else if (st is CodeSnippetStatement) {
					CodeSnippetStatement s = (CodeSnippetStatement)st;
					if (s.UserData["isLocalDecl"] == null) {
						DelphiTokenizer t = new DelphiTokenizer(s.Value);

						char r = t.NextSymbol();
						if (r == DelphiTokenizer.tkvar || r == DelphiTokenizer.tkconst) {
							s.UserData["isLocalDecl"] = true;
						} else {
							s.UserData["isLocalDecl"] = false;
						}
					}
					if ((bool)s.UserData["isLocalDecl"]) {
						if (wroteVar) {
							Indent--;
						}
						Output.WriteLine(s.Value);
						wroteVar = false;
					}
				} else if (st is CodeConditionStatement) {
					CodeConditionStatement cond = (CodeConditionStatement)st;

					foreach (CodeStatement ts in cond.TrueStatements) {
						stack.Push(ts);
					}
					foreach (CodeStatement fs in cond.FalseStatements) {
						stack.Push(fs);
					}
				} else if (st is CodeIterationStatement) {
					CodeIterationStatement iter = (CodeIterationStatement)st;

					stack.Push(iter.InitStatement);
					stack.Push(iter.IncrementStatement);
					foreach (CodeStatement s in iter.Statements) {
						stack.Push(s);
					}
				} else if (st is  CodeTryCatchFinallyStatement) {
					CodeTryCatchFinallyStatement tryCatch = (CodeTryCatchFinallyStatement)st;

					foreach (CodeStatement s in tryCatch.TryStatements) {
						stack.Push(s);
					}
					foreach (CodeCatchClause cc in tryCatch.CatchClauses) {
						foreach (CodeStatement s in cc.Statements) {
							stack.Push(s);
						}
					}
					foreach (CodeStatement s in tryCatch.FinallyStatements) {
						stack.Push(s);
					}
				}
			}
			if (wroteVar) {
				Indent--;
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateMethodBody"]/*' />
		protected void GenerateMethodBody(CodeTypeMember e, CodeStatementCollection statements) {
			Output.WriteLine();
			GenerateArrayOfReferences(e);
			GenerateLocalDeclarations(statements);
			Output.WriteLine("begin");
			++Indent;
			if (statements.Count > 0) {
				lastStatementInMethod = statements[statements.Count - 1];
			}
			GenerateStatements(statements, false);
			--Indent;
			Output.Write("end;");
			linebreaksNeeded = true;
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateMethod"]/*' />
		protected void GenerateMethod(CodeMemberMethod e, CodeTypeDeclaration c, bool declaration, string fullTypeName, bool emitBody) {
			if (!IsCurrentClass && !IsCurrentStruct && !IsCurrentInterface) {
				return;
			}
			if (!declaration) { 
				if (c.IsInterface || CodeGenUtils.IsAbstract(e)) {
					return;
				}
			}
			if (declaration) {
				if (!IsCurrentInterface) {
					OutputMemberAccessModifier(e.Attributes);
				}
				GenerateAttributes(e.CustomAttributes);
			}
			OutputLinebreaks();
			bool hasReturn = e.ReturnType != null && (
				String.Compare(e.ReturnType.BaseType, "System.Void", true) != 0 &&
				String.Compare(e.ReturnType.BaseType, "void", true) != 0
				);
			if (hasReturn) {
				if (declaration) {
					GenerateAttributes(e.ReturnTypeCustomAttributes, "result: ", false, true);
				}
			}
			if (!IsCurrentInterface) {
				OutputMemberScopeModifier(e.Attributes);
			}

			if (hasReturn) {
				Output.Write("function ");
			} else {
				Output.Write("procedure ");
			}

			if (!declaration) {
				OutputIdentifier(fullTypeName);
				Output.Write(".");
			}
			if (e.PrivateImplementationType != null) {
				if (declaration) {
					Output.Write(e.PrivateImplementationType.BaseType);
					Output.Write(".");
					OutputIdentifier(e.Name);
					Output.Write(" = ");
					Output.Write(e.PrivateImplementationType.BaseType);
					Output.Write("_");
					OutputIdentifier(e.Name);
					Output.WriteLine(";");

					if (hasReturn) {
						Output.Write("function ");
					} else {
						Output.Write("procedure ");
					}
				}

				Output.Write(e.PrivateImplementationType.BaseType);
				Output.Write("_");
			}
			CodeTypeDeclaration type = typeHash[e.Name] as CodeTypeDeclaration;
			if (type != null && type.IsClass) {
				OutputIdentifier(e.Name + "_");
			} else {
				OutputIdentifier(e.Name);
			}
			if (declaration) {
				OutputTypeParameters(e.TypeParameters);
			} else {
				Output.Write(GenerateTypeParameterList(e.TypeParameters));
			}
			if (e.Parameters.Count > 0) {
				Output.Write("(");
				OutputParameters(e.Parameters);
				Output.Write(")");
			}
			if (hasReturn) {
				Output.Write(": ");
				OutputType(e.ReturnType);
			}
			Output.Write(";");
			if (declaration) {
				OutputVTableModifier(e.Attributes, false);
				OutputCallingConvention(e.Attributes);
				if (trailingLF)
					Output.WriteLine();
			} else if (emitBody && (e.Attributes & MemberAttributes.ScopeMask) != MemberAttributes.Abstract) {
				GenerateMethodBody(e, e.Statements);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GeneratePropertyGetter"]/*' />
		protected void GeneratePropertyGetter(CodeMemberProperty e, bool declaration, string fullTypeName) {
			GeneratePropertyGetter(e, declaration, fullTypeName, true);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GeneratePropertyGetter1"]/*' />
		protected void GeneratePropertyGetter(CodeMemberProperty e, bool declaration, string fullTypeName, bool emitBody) {
			if (!IsCurrentClass && !IsCurrentStruct && !IsCurrentInterface) {
				return;
			}
			if (!e.HasGet || e.UserData["GetFieldName"] != null) {
				return;
			}
			if (!declaration && IsCurrentInterface) {
				return;
			}
			if (declaration && !IsCurrentInterface) {
				OutputMemberAccessModifier(e.Attributes);
			}
			OutputLinebreaks();
			Output.Write("function ");
			if (!declaration) {
				OutputIdentifier(fullTypeName);
				Output.Write(".");
			} 
			OutputPropertyAccessorName(e, PropertyGenKind.PropertyGetter);
			if (e.Parameters.Count > 0) {
				Output.Write("(");
				OutputParameters(e.Parameters);
				Output.Write(")");
			}
			Output.Write(":| ");
			OutputType(e.Type);
			Output.Write(";");
			if (declaration) {
				OutputVTableModifier(e.Attributes, false);
				if (trailingLF)
					Output.WriteLine();
			} else  {
				if (!IsCurrentInterface) {
					if (emitBody) {
						GenerateMethodBody(e, e.GetStatements);
					}
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GeneratePropertySetter"]/*' />
		protected void GeneratePropertySetter(CodeMemberProperty e, bool declaration, string fullTypeName) {
			GeneratePropertySetter(e, declaration, fullTypeName, true);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GeneratePropertySetter1"]/*' />
		protected void GeneratePropertySetter(CodeMemberProperty e, bool declaration, string fullTypeName, bool emitBody) {
			if (!IsCurrentClass && !IsCurrentStruct && !IsCurrentInterface) {
				return;
			}
			if (!e.HasSet || e.UserData["SetFieldName"] != null) {
				return;
			}
			if (!declaration && IsCurrentInterface) {
				return;
			}
			if (declaration && !IsCurrentInterface) {
				OutputMemberAccessModifier(e.Attributes);
			}
			OutputLinebreaks();
			Output.Write("procedure ");
			if (!declaration) {
				OutputIdentifier(fullTypeName);
				Output.Write(".");
			}
			OutputPropertyAccessorName(e, PropertyGenKind.PropertySetter); 
			if (e.Parameters.Count > 0) {
				Output.Write("(");
				OutputParameters(e.Parameters);
				Output.Write("; Value: ");
				OutputType(e.Type);
				Output.Write(");");
			} else {
				Output.Write("(Value: ");
				OutputType(e.Type);
				Output.Write(");");
			}
			if (declaration) {
				OutputVTableModifier(e.Attributes, false);
				if (trailingLF)
					Output.WriteLine();
			} else  {
				if (!IsCurrentInterface) {
					if (emitBody) {
						GenerateMethodBody(e, e.SetStatements);
					}
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateProperty"]/*' />
		protected void GenerateProperty(CodeMemberProperty e, bool declaration, string fullTypeName) {
			if (!declaration) 
				return;
			if (!IsCurrentClass && !IsCurrentStruct && !IsCurrentInterface) {
				return;
			}
			if (!IsCurrentInterface) {
				OutputMemberAccessModifier(e.Attributes);
				OutputMemberScopeModifier(e.Attributes);
			}
			GenerateCommentStatements(e.Comments);
			GenerateAttributes(e.CustomAttributes);
			Output.Write("property ");

			if (e.PrivateImplementationType != null && !IsCurrentInterface) {
				Output.Write(e.PrivateImplementationType.BaseType);
				Output.Write("_");
			}
			OutputIdentifier(e.Name);
			if (e.Parameters.Count > 0) {
				Output.Write("[");
				OutputParameters(e.Parameters);
				Output.Write("]");
			}
			Output.Write(":| ");
			OutputType(e.Type);
			if (e.HasGet) {
				Output.Write(" |read ");
				OutputPropertyAccessorName(e, PropertyGenKind.PropertyGetter);
			}

			if (e.HasSet) {
				Output.Write(" |write ");
				OutputPropertyAccessorName(e, PropertyGenKind.PropertySetter);
			}

			Output.Write(";");
			if (e.Parameters.Count > 0 && String.Compare(e.Name, "Item", true) == 0) {
				Output.Write(" default;");
			}
			if (trailingLF)
				Output.WriteLine();
		}

		private void GeneratePropertyReferenceExpression(CodePropertyReferenceExpression e) {
			if (e.TargetObject != null) {
				if (CodeGenUtils.IsStringTypeReference(e.TargetObject)) {
					Output.Write("System.String.");
				} else {
					GenerateExpression(e.TargetObject);
					if (e.TargetObject is CodeBaseReferenceExpression) {
						Output.Write(" ");
					} else {
						Output.Write(".");
					}
				}
			}
			OutputIdentifier(e.PropertyName);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateConstructor"]/*' />
		protected void GenerateConstructor(CodeConstructor e, CodeTypeDeclaration c, bool declaration, string fullTypeName) {
			GenerateConstructor(e, c, declaration, fullTypeName, true);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateConstructor1"]/*' />
		protected void GenerateConstructor(CodeConstructor e, CodeTypeDeclaration c, bool declaration, string fullTypeName, bool emitBody) {
			if (!IsCurrentClass && !IsCurrentStruct) {
				return;
			}
			if (declaration) {
				OutputMemberAccessModifier(e.Attributes);
				GenerateAttributes(e.CustomAttributes);
			}
			OutputLinebreaks();
			Output.Write("constructor ");
			if (!declaration) {
				OutputIdentifier(fullTypeName);
				Output.Write(".");
			}			
			Output.Write("Create");
			if (e.Parameters.Count > 0) {
				Output.Write("(");
				OutputParameters(e.Parameters);
				Output.Write(")");
			}
			Output.Write(";");
			if (declaration) {
				OutputVTableModifier(e.Attributes, true);
				if (trailingLF)
					Output.WriteLine();
			} else if (emitBody) {
				Output.WriteLine();
				GenerateLocalDeclarations(e);
				Output.WriteLine("begin");
				++Indent;
				CodeExpressionCollection bases = e.BaseConstructorArgs;
				CodeExpressionCollection chains = e.ChainedConstructorArgs;
				if (bases.Count > 0) {
					Output.Write("inherited Create");
					Output.Write("(");
					OutputExpressionList(bases);
					Output.Write(")");
					Output.WriteLine(";");
				} 
				if (chains.Count > 0) {
					Output.Write("Create(");
					OutputExpressionList(chains);
					Output.WriteLine(");");
				}
				if (bases.Count <= 0 && chains.Count <= 0) {
					Output.WriteLine("inherited Create;");
				}
				if (e.Statements.Count > 0) {
					lastStatementInMethod = e.Statements[e.Statements.Count - 1];
				}
				GenerateStatements(e.Statements, false);
				--Indent;
				Output.Write("end;");
				linebreaksNeeded = true;
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateTypeConstructor"]/*' />
		protected void GenerateTypeConstructor(CodeTypeConstructor e, CodeTypeDeclaration t, bool declaration) {
			GenerateTypeConstructor(e, t, declaration, true);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateTypeConstructor1"]/*' />
		protected void GenerateTypeConstructor(CodeTypeConstructor e, CodeTypeDeclaration t, bool declaration, bool emitBody) {
			if (!IsCurrentClass && !IsCurrentStruct) {
				return;
			}
			OutputLinebreaks();
			Output.Write("class constructor ");
			if (!declaration) {
				Output.Write(t.Name);
				Output.Write(".");
			}			
			Output.WriteLine("Create;");
			if (!declaration) {
				if (emitBody) {
					GenerateLocalDeclarations(e);
					Output.WriteLine("begin");
					++Indent;
					foreach (CodeTypeMember member in t.Members) {
						if (member is CodeMemberField) {
							CodeMemberField field = (CodeMemberField)member;

							if ((field.Attributes & MemberAttributes.ScopeMask) == MemberAttributes.Static &&
								field.InitExpression != null) {
								Output.Write(field.Name);
								Output.Write(" := ");
								GenerateExpression(field.InitExpression);
								Output.WriteLine(";");
							}
						}
					}
					GenerateStatements(e.Statements, false);
					--Indent;
					Output.WriteLine("end;");
					if (trailingLF)
						Output.WriteLine();
				}
			}
		}

		private void GenerateTypeStart(CodeTypeDeclaration e) {
			if (!OutputTypeKeyword() && e.UserData["ReplacedNode"] == null && typeNestingLevel == 0) {
				Output.WriteLine();
			}
			GenerateAttributes(e.CustomAttributes);
			if (IsCurrentDelegate) {
				GenerateDelegateDeclaration(e);
				return;
			}
			if (IsCurrentEnum) {
				OutputIdentifier(e.Name);
				Output.Write(" = (");
			} else {
				OutputIdentifier(e.Name);
				OutputTypeParameters(e.TypeParameters);
				Output.Write(" = ");
				if (IsCurrentInterface) {
					Output.Write("interface");
				} else if (IsCurrentStruct) {
					Output.Write("record");
				} else {
					Output.Write("class");
					if (CodeGenUtils.IsAbstract(e)) {
						Output.Write(" abstract ");
					}
					if (e.IsPartial) {
						Output.Write(" {fragment} ");
					}
				}
				bool first = true;
				foreach (CodeTypeReference typeRef in e.BaseTypes) {
					if (first) {
						Output.Write("(");
						first = false;
					} else {
						output.Write(",| ");
					}
					OutputType(typeRef);
				}
				if (!first) {
					Output.WriteLine(")");
				} else {
					Output.WriteLine("");
				}
				++Indent;
			}
		}

		private void GenerateTypeEnd(CodeTypeDeclaration e) {
			if (!IsCurrentDelegate) {
				if (!IsCurrentEnum) {
					--Indent;
					Output.Write("end;");
					if (trailingLF)
						Output.WriteLine();
				} else {
					Output.WriteLine(");");
				}
			}
			if (trailingLF) {
				Output.WriteLine();
			}
			if (e.UserData["RunTimeRequired"] != null) {
				if (!trailingLF) {
					Output.WriteLine();
				}
				GenerateAttributeDeclarationsStart();
				Output.Write("assembly:RuntimeRequired(TypeOf(");
				Output.Write(e.Name);
				Output.Write("))");
				GenerateAttributeDeclarationsEnd();
				if (trailingLF) {
					Output.WriteLine();
					Output.WriteLine();
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateCompileUnitStart"]/*' />
		private void GenerateCompileUnitStart(CodeCompileUnit e) {
			GenerateDirectives(e.StartDirectives);

			Output.WriteLine("//------------------------------------------------------------------------------");
			Output.WriteLine("// <autogenerated>");
			Output.WriteLine("//     This code was generated by a tool.");
			Output.WriteLine("//     Runtime Version: " + Environment.Version.ToString());
			Output.WriteLine("//");
			Output.WriteLine("//     Changes to this file may cause incorrect behavior and will be lost if ");
			Output.WriteLine("//     the code is regenerated.");
			Output.WriteLine("// </autogenerated>");
			Output.WriteLine("//------------------------------------------------------------------------------");
			Output.WriteLine("");
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateCompileUnitEnd"]/*' />
		protected virtual void GenerateCompileUnitEnd(CodeCompileUnit e) {
			GenerateDirectives(e.EndDirectives);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateNamespaceStart"]/*' />
		private void GenerateNamespaceStart(CodeNamespace e) {
			if (e.Name != null && e.Name.Length > 0) {
				Output.Write("unit ");
				OutputIdentifier(e.Name);
				Output.WriteLine(";");
				Output.WriteLine("");
				Output.WriteLine("interface");
				Output.WriteLine("");
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateNamespaceEnd"]/*' />
		private void GenerateNamespaceEnd(CodeNamespace e) {
			if (e.Name != null && e.Name.Length > 0) {
				OutputLinebreaks();
				--Indent;
				Output.WriteLine("end.");
			}
		}
		private void GenerateAttributeDeclarationsStart() {
			Output.Write("|[");
		}

		private void GenerateAttributeDeclarationsEnd() {
			Output.Write("]");
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateAttribute"]/*' />
		private void GenerateAttribute(CodeAttributeDeclaration decl) {
			Output.Write(CodeGenUtils.GetTypeOutput(decl.AttributeType));
			if (decl.Arguments.Count > 0) {
				Output.Write("(");
				bool first = true;
				foreach (CodeAttributeArgument arg in decl.Arguments) {
					if (first) {
						first = false;
					} else {
						Output.Write(", ");
					}
					OutputAttributeArgument(arg);
				}
				Output.Write(")");
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateAttributes1"]/*' />
		protected void GenerateAttributes(CodeAttributeDeclarationCollection attributes) {
			GenerateAttributes(attributes, null, false, true);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateAttributes"]/*' />
		protected void GenerateAttributes(CodeAttributeDeclarationCollection attributes, string prefix, bool inLine, bool newLine) {
			for (int i = 0; i < attributes.Count; i++) {
				CodeAttributeDeclaration attribute = attributes[i];
				GenerateAttributeDeclarationsStart();
				if (prefix != null) {
					Output.Write(prefix);
				}
				string typeName = CodeGenUtils.GetTypeOutput(attribute.AttributeType);
				// override these bad type names 
				if (typeName == "System.ComponentModel.DesignerSerializationVisibility") {
					typeName = typeName + "Attribute";
				}
				Output.Write(typeName);
				if (attribute.Arguments.Count > 0) {
					Output.Write("(");
					bool first = true;
					foreach (CodeAttributeArgument arg in attribute.Arguments) {
						if (first) {
							first = false;
						} else {
							Output.Write(", ");
						}
						OutputAttributeArgument(arg);
					}
					Output.Write(")");
				}
				GenerateAttributeDeclarationsEnd();
				if (inLine) {
					output.Write(" ");
				} else if (newLine || i < attributes.Count - 1) {
					output.WriteLine();
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateMembers"]/*' />
		private void GenerateMembers(CodeTypeDeclaration e, bool declaration, string fullTypeName, Hashtable typeList) {
			MemberAttributes oldCurrAccess = currentAccess;
			bool oldAccesIsPublished = currentAccesIsPublished;
			bool oldTypeEmitted = typeEmitted;
			try {
				currentAccess = 0;
				typeEmitted = false;
				currentAccesIsPublished = false;
				GenerateNestedTypes(e, declaration, fullTypeName);
				// Fields ---------------------------------------------
				if (declaration) {
					currentAccess = 0;
					GenerateFields(e);
					GenerateEvents(e);
					currentAccess = 0;
				}
				// Snippet Members---------------------------------------------
				GenerateSnippetMembers(e, declaration);

				// Constructors ----------------------------------------
				GenerateTypeConstructors(e, declaration);
				GenerateConstructors(e, declaration, fullTypeName);

				GeneratePropertyGetters(e, declaration, fullTypeName);
				GeneratePropertySetters(e, declaration, fullTypeName);
				if (declaration) {
					GenerateProperties(e, fullTypeName);
				}

				// Methods ---------------------------------------------
				GenerateMethods(e, declaration, fullTypeName);
			} finally {
				currentAccess = oldCurrAccess;
				typeEmitted = oldTypeEmitted;
				currentAccesIsPublished = oldAccesIsPublished;
			}

		}
		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateMembersInOrder"]/*' />
		private void GenerateMembersInOrder(CodeTypeDeclaration e, bool declaration, string fullTypeName, Hashtable typeList) {
			MemberAttributes oldCurrAccess = currentAccess;
			bool oldAccesIsPublished = currentAccesIsPublished;
			bool oldTypeEmitted = typeEmitted;
			
			try {
				currentAccess = 0;
				typeEmitted = false;
				currentAccesIsPublished = false;
				
				foreach (CodeTypeMember member in e.Members) {
					currentMember = member;
					GenerateTypeMemberStartAdornments(member, declaration);
					CodeTypeDeclaration oldCurType = currentType;
					if (member is CodeMemberField) {
						if (declaration) {
							GenerateField((CodeMemberField) member);
						}
					} else if (member is CodeSnippetTypeMember) {
						GenerateSnippetMember((CodeSnippetTypeMember) member, e, declaration);
						if (declaration) {
							output.WriteLine();
						}
					} else if (member is CodeTypeConstructor) {
						GenerateTypeConstructor((CodeTypeConstructor) member, e, declaration);
					} else if (member is CodeConstructor) {
						GenerateConstructor((CodeConstructor) member, e, declaration, fullTypeName);
					} else if (member is CodeMemberProperty) {
						CodeMemberProperty property = (CodeMemberProperty) member;
						GeneratePropertyGetter(property, declaration, fullTypeName);
						GeneratePropertySetter(property, declaration, fullTypeName);
						if (declaration) {
							GenerateProperty(property, declaration, fullTypeName);
						}
					} else if (member is CodeMemberEvent) {
						if (declaration) {
							GenerateEvent((CodeMemberEvent) member, e);
						}
					} else if (member is CodeEntryPointMethod) {
						GenerateEntryPointMethod((CodeEntryPointMethod)member, e, declaration);
					} else if (member is CodeMemberMethod) {
						GenerateMethod((CodeMemberMethod) member, e, declaration, fullTypeName, !declaration);
					} else if (member is CodeTypeDeclaration) {
						BeginNestedType(declaration);
						try {
							GenerateType((CodeTypeDeclaration) member, declaration, fullTypeName, typeList);
						} finally {
							EndNestedType(declaration);
						}
					}
					currentType = oldCurType;
					GenerateTypeMemberEndAdornments(member, declaration);
				}
			} finally {
				currentAccess = oldCurrAccess;
				typeEmitted = oldTypeEmitted;
				currentAccesIsPublished = oldAccesIsPublished;
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateType"]/*' />
		protected void GenerateType(CodeTypeDeclaration e, bool declaration, string parentType, Hashtable typeList) {
			if (declaration) {
				if (e.UserData["Generated"] != null)
					return;
				e.UserData["Generated"] = true;
				if (e.UserData["ReplacedNode"] != null) {
					ForceCurrentAccess(e, true);
				}
			}
			CodeTypeDeclaration oldType = currentType;
			currentType = e;
			bool oldLF = trailingLF;
			try {

				string fullTypeName;
				if (parentType == null) {
					fullTypeName = e.Name;
				} else {
					fullTypeName = CodeGenUtils.CreateEscapedIdentifier(parentType) + "." + e.Name;
					if (declaration) {
						bool eit = !typeEmitted;
						if (eit) {
							++Indent;
						}
						OutputTypeVisibility(e);
						if (eit) {
							Indent--;
						}
					}
				}

				trailingLF = true;

				if (declaration) {
					CodeGenUtils.CheckForOverloadedMethods(e);
					if (typeList != null) {
						typeList[fullTypeName] = null;
						if (parentType != null) {
							typeList[parentType] = null;
						}
						if (generatingFullUnit || parentType == null)
							DomWalker.WalkDom(e, new WalkDomDelegate(OnFindForwardDeclarations), typeList);
					}
					GenerateArrayReferences(e);
					GenerateCommentStatements(e.Comments);
					GenerateTypeStart(e);
				}
				if (e.Members.Count > 0) {
					if (!declaration) {
						fullTypeName = fullTypeName + GenerateTypeParameterList(e.TypeParameters);
					}
					if(e.UserData["PreserveOrder"] != null) {
						GenerateMembersInOrder(e, declaration, fullTypeName, typeList);
					} else {
						GenerateMembers(e, declaration, fullTypeName, typeList);
					}
				}
				trailingLF = oldLF;
				if (declaration) {
					GenerateTypeEnd(e);
				}
				GenerateTypeMemberEndAdornments(e, declaration);
			} finally {
				trailingLF = oldLF;
				currentType = oldType;
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateTypeConstructors"]/*' />
		private void GenerateTypeConstructors(CodeTypeDeclaration e, bool declaration) {
			foreach (CodeTypeMember member in e.Members) {
				if (member is CodeTypeConstructor) {
					currentMember = member;
					GenerateTypeMemberStartAdornments(member, declaration);
					CodeTypeConstructor ctor = (CodeTypeConstructor) member;
					GenerateTypeConstructor(ctor, e, declaration);
					GenerateTypeMemberEndAdornments(member, declaration);
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateNamespaces"]/*' />
		private void GenerateNamespaces(CodeCompileUnit e) {
			foreach (CodeNamespace ns in e.Namespaces) {
				((ICodeGenerator)this).GenerateCodeFromNamespace(ns, output.InnerWriter, options);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateTypes"]/*' />
		private void GenerateTypes(CodeNamespace e) {
			Hashtable typeDefns = CodeGenUtils.FixupTypeOrder(e);
			foreach (CodeTypeDeclaration td in e.Types) {
				GenerateType(td, true, null, typeDefns);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateConstructors"]/*' />
		private void GenerateConstructors(CodeTypeDeclaration e, bool declaration, string fullTypeName) {
			foreach (CodeTypeMember member in e.Members) {
				if (member is CodeConstructor) {
					currentMember = member;
					GenerateTypeMemberStartAdornments(member, declaration);
					GenerateConstructor((CodeConstructor) member, e, declaration, fullTypeName);
					GenerateTypeMemberEndAdornments(member, declaration);
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateEvents"]/*' />
		private void GenerateEvents(CodeTypeDeclaration e) {
			foreach (CodeTypeMember member in e.Members) {
				if (member is CodeMemberEvent) {
					currentMember = member;
					GenerateTypeMemberStartAdornments(member, false);
					GenerateEvent((CodeMemberEvent) member, e);
					GenerateTypeMemberEndAdornments(member, false);
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateExpression"]/*' />
		protected void GenerateExpression(CodeExpression e) {
			if (e is CodeArrayCreateExpression) {
				GenerateArrayCreateExpression((CodeArrayCreateExpression)e);
			}
			else if (e is CodeBaseReferenceExpression) {
				GenerateBaseReferenceExpression((CodeBaseReferenceExpression)e);
			}
			else if (e is CodeBinaryOperatorExpression) {
				GenerateBinaryOperatorExpression((CodeBinaryOperatorExpression)e);
			}
			else if (e is CodeCastExpression) {
				GenerateCastExpression((CodeCastExpression)e);
			}
			else if (e is CodeDelegateCreateExpression) {
				GenerateDelegateCreateExpression((CodeDelegateCreateExpression)e);
			}
			else if (e is CodeFieldReferenceExpression) {
				GenerateFieldReferenceExpression((CodeFieldReferenceExpression)e);
			}
			else if (e is CodeArgumentReferenceExpression) {
				GenerateArgumentReferenceExpression((CodeArgumentReferenceExpression)e);
			}
			else if (e is CodeVariableReferenceExpression) {
				GenerateVariableReferenceExpression((CodeVariableReferenceExpression)e);
			}
			else if (e is CodeIndexerExpression) {
				GenerateIndexerExpression((CodeIndexerExpression)e);
			} else if (e is CodeArrayIndexerExpression) {
				GenerateArrayIndexerExpression((CodeArrayIndexerExpression) e);
			}
			else if (e is CodeSnippetExpression) {
				GenerateSnippetExpression((CodeSnippetExpression)e);
			}
			else if (e is CodeMethodInvokeExpression) {
				GenerateMethodInvokeExpression((CodeMethodInvokeExpression)e);
			}
			else if (e is CodeMethodReferenceExpression) {
				GenerateMethodReferenceExpression((CodeMethodReferenceExpression)e);
			}
			else if (e is CodeEventReferenceExpression) {
				GenerateEventReferenceExpression((CodeEventReferenceExpression)e);
			}
			else if (e is CodeDelegateInvokeExpression) {
				GenerateDelegateInvokeExpression((CodeDelegateInvokeExpression)e);
			}
			else if (e is CodeObjectCreateExpression) {
				GenerateObjectCreateExpression((CodeObjectCreateExpression)e);
			}
			else if (e is CodeParameterDeclarationExpression) {
				GenerateParameterDeclarationExpression((CodeParameterDeclarationExpression)e);
			}
			else if (e is CodeDirectionExpression) { 
				GenerateDirectionExpression((CodeDirectionExpression)e);
			}
			else if (e is CodePrimitiveExpression) {
				GeneratePrimitiveExpression((CodePrimitiveExpression)e);
			}
			else if (e is CodePropertyReferenceExpression) {
				GeneratePropertyReferenceExpression((CodePropertyReferenceExpression)e);
			}
			else if (e is CodePropertySetValueReferenceExpression) {
				GeneratePropertySetValueReferenceExpression((CodePropertySetValueReferenceExpression)e);
			}
			else if (e is CodeThisReferenceExpression) {
				GenerateThisReferenceExpression((CodeThisReferenceExpression)e);
			} else if (e is CodeTypeReferenceExpression) {
				GenerateTypeReferenceExpression((CodeTypeReferenceExpression)e);
			} else if (e is CodeTypeOfExpression) {
				GenerateTypeOfExpression((CodeTypeOfExpression) e);
			}
			else if (e is CodeDefaultValueExpression) {
				GenerateDefaultValueExpression((CodeDefaultValueExpression)e);
			}
			else if (e == null) {
				throw new ArgumentNullException("e");
			}
			else {
				throw new ArgumentException(string.Format(CodeGenUtils.GetString("strInvalidElementType"), e.GetType().FullName), "e");
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateFields"]/*' />
		private void GenerateFields(CodeTypeDeclaration e) {
			bool isEnum = IsCurrentEnum;
			if (isEnum) {
				++Indent;
			}
			bool first = true;
			foreach (CodeTypeMember member in e.Members) {
				if (member is CodeMemberField) {
					CodeMemberField field = (CodeMemberField)member;
					currentMember = member;
					if (isEnum) {
						if (!first) {
							output.Write(",| ");
						}
						if (currentMember.Comments != null && currentMember.Comments.Count > 0) {
							output.WriteLine();
						}
					}
					GenerateTypeMemberStartAdornments(member, false);
					GenerateField(field);
					GenerateTypeMemberEndAdornments(member, false);
					first = false;
				}
			}
			if (isEnum) {
				--Indent;
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateSnippetMembers"]/*' />
		private void GenerateSnippetMembers(CodeTypeDeclaration e, bool declaration) {
			foreach (CodeTypeMember m in e.Members) {
				if (m is CodeSnippetTypeMember) {
					currentMember = m;
					GenerateTypeMemberStartAdornments(m, declaration);
					GenerateSnippetMember((CodeSnippetTypeMember)m, e, declaration);
					GenerateTypeMemberEndAdornments(m, declaration);
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateSnippetCompileUnit"]/*' />
		protected virtual void GenerateSnippetCompileUnit(CodeSnippetCompileUnit e) {
			GenerateDirectives(e.StartDirectives);
			if (e.LinePragma != null) {
				GenerateLinePragmaStart(e.LinePragma);
			}
			Output.WriteLine(e.Value);
			if (e.LinePragma != null) {
				GenerateLinePragmaEnd(e.LinePragma);
			}
			GenerateDirectives(e.EndDirectives);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateMethods"]/*' />
		private void GenerateMethods(CodeTypeDeclaration e, bool declaration, string fullTypeName) {
			foreach (CodeTypeMember member in e.Members) {
				if (member is CodeMemberMethod && !(member is CodeTypeConstructor || member is CodeConstructor)) {
					currentMember = member;
					GenerateTypeMemberStartAdornments(member, declaration);
					if (member is CodeEntryPointMethod) {
						GenerateEntryPointMethod((CodeEntryPointMethod)member, e, declaration);
					} else {
						GenerateMethod((CodeMemberMethod) member, e , declaration, fullTypeName, !declaration);
					}
					GenerateTypeMemberEndAdornments(member, declaration);
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateNestedTypes"]/*' />
		private void GenerateNestedTypes(CodeTypeDeclaration e, bool declaration, string parentType) {
			if (fullTypeHash == null) {
				fullTypeHash = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
			}
			Hashtable localTypeDefs = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
			// First find all the nested types
			foreach (CodeTypeMember member in e.Members) {
				CodeTypeDeclaration decl = member as CodeTypeDeclaration;
				if (decl != null) {
					localTypeDefs[decl.Name] = decl;
					if (!fullTypeHash.Contains(decl.Name)) {
						fullTypeHash[decl.Name] = CodeGenUtils.CreateEscapedIdentifier(parentType) + "." + decl.Name;
					}
					CodeGenUtils.FindNestedTypes(decl, decl.Name, localTypeDefs);
				}
			}

			// If nested types are found then write them out.
			if (localTypeDefs.Count > 0) {
				BeginNestedType(declaration);
				try {
					foreach (CodeTypeMember member in e.Members) {
						CodeTypeDeclaration decl = member as CodeTypeDeclaration;
						if (decl != null) {
							GenerateType(decl, declaration, parentType, localTypeDefs); 
						}
					}
				} finally {
					EndNestedType(declaration);
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateCompileUnit"]/*' />
		protected virtual void GenerateCompileUnit(CodeCompileUnit e) {
			GenerateCompileUnitStart(e);
			GenerateNamespaces(e);
			GenerateCompileUnitEnd(e);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateNamespace"]/*' />
		protected virtual void GenerateNamespace(CodeNamespace e) {
			FindTypes(e);

			GenerateCommentStatements(e.Comments);
			GenerateNamespaceStart(e);
			GenerateNamespaceImports(e);
			typeEmitted = false;
			GenerateTypes(e);
			if (typeEmitted) {
				--Indent;
				typeEmitted = false;
			}
			Output.WriteLine("implementation");
			Output.WriteLine();
			if (e.UserData["NoEmitCompilerDirectives"] == null) {
				Output.WriteLine("{$AUTOBOX ON}");
				Output.WriteLine("{$HINTS OFF}");
				Output.WriteLine("{$WARNINGS OFF}");
				Output.WriteLine();
				foreach (CodeTypeDeclaration ctd in e.Types) {
					if (ctd.BaseTypes.Count > 0 && ctd.BaseTypes[0].BaseType == "DataSet") {
						Output.WriteLine();
						Output.Write("[assembly: RuntimeRequired(TypeOf(");
						Output.Write(ctd.Name);
						Output.WriteLine("))]");
					}
				}
			}
			GenerateImplementations(e);
			GenerateNamespaceEnd(e);
			fullTypeHash = null;
			typeEmitted = false;
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateImplementations"]/*' />
		protected void GenerateImplementations(CodeNamespace e) {
			foreach (CodeTypeDeclaration td in e.Types) {
				GenerateType(td, false, null, null);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateNamespaceImports"]/*' />
		protected void GenerateNamespaceImports(CodeNamespace e) {
			Hashtable imports = new Hashtable();

			imports[e.Name] = true;
			foreach (CodeNamespaceImport n in e.Imports) {
				imports[n.Namespace] = true;
			}
			FindImplicitImportsIn(e, imports);
			foreach (CodeNamespaceImport n in e.Imports) {
				imports.Remove(n.Namespace);
			}
			imports.Remove(e.Name);

			ICollection delphiImports = imports.Keys;

			if (e.Imports.Count > 0 || delphiImports.Count > 0) {
				string separator = "";
				StringBuilder sb = new StringBuilder();
				foreach (CodeNamespaceImport n in e.Imports) {
					string s = n.Namespace;

					if (!s.Equals("System")) {
						sb.Append(separator);
						sb.Append(CodeGenUtils.CreateEscapedIdentifier(s));
						separator = ",| ";
					}
				}
				foreach (string s in delphiImports) {
					if (!s.Equals("System")) {
						sb.Append(separator);
						sb.Append(CodeGenUtils.CreateEscapedIdentifier(s));
						separator = ",| ";
					}
				}
				string uses = sb.ToString();

				if (uses != null && !(uses.Equals(""))) {
					Output.Write("uses ");
					Output.Write(uses);
					Output.WriteLine(";");
					Output.WriteLine();
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.IterateProperties"]/*' />
		private void IterateProperties(CodeTypeDeclaration e, bool declaration, PropertyDelegate gen, string fullTypeName) {
			foreach (CodeTypeMember member in e.Members) {
				if (member is CodeMemberProperty) {
					currentMember = member;
					GenerateTypeMemberStartAdornments(member, declaration);
					gen((CodeMemberProperty) member, declaration, fullTypeName);
					GenerateTypeMemberEndAdornments(member, declaration);
				}
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateProperties"]/*' />
		private void GenerateProperties(CodeTypeDeclaration e, string fullTypeName) {
			IterateProperties(e, true, new PropertyDelegate(GenerateProperty), fullTypeName);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GeneratePropertyGetters"]/*' />
		private void GeneratePropertyGetters(CodeTypeDeclaration e, bool declaration, string fullTypeName) {
			IterateProperties(e, declaration, new PropertyDelegate(GeneratePropertyGetter), fullTypeName);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GeneratePropertySetters"]/*' />
		private void GeneratePropertySetters(CodeTypeDeclaration e, bool declaration, string fullTypeName) {
			IterateProperties(e, declaration, new PropertyDelegate(GeneratePropertySetter), fullTypeName);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateStatement"]/*' />
		protected void GenerateStatement(CodeStatement e) {
			if (e.LinePragma != null) {
				GenerateLinePragmaStart(e.LinePragma);
			}
			if (e is CodeCommentStatement) {
				GenerateCommentStatement((CodeCommentStatement)e);
			}
			else if (e is CodeMethodReturnStatement) {
				GenerateMethodReturnStatement((CodeMethodReturnStatement)e);
			}
			else if (e is CodeConditionStatement) {
				GenerateConditionStatement((CodeConditionStatement)e);
			}
			else if (e is CodeTryCatchFinallyStatement) {
				GenerateTryCatchFinallyStatement((CodeTryCatchFinallyStatement)e);
			}
			else if (e is CodeAssignStatement) {
				GenerateAssignStatement((CodeAssignStatement)e);
			}
			else if (e is CodeExpressionStatement) {
				GenerateExpressionStatement((CodeExpressionStatement)e);
			}
			else if (e is CodeIterationStatement) {
				GenerateIterationStatement((CodeIterationStatement)e);
			}
			else if (e is CodeThrowExceptionStatement) {
				GenerateThrowExceptionStatement((CodeThrowExceptionStatement)e);
			}
			else if (e is CodeSnippetStatement) {
				GenerateSnippetStatement((CodeSnippetStatement)e);
			}
			else if (e is CodeVariableDeclarationStatement) {
				GenerateVariableDeclarationStatement((CodeVariableDeclarationStatement)e);
			}
			else if (e is CodeAttachEventStatement) {
				GenerateAttachEventStatement((CodeAttachEventStatement)e);
			}
			else if (e is CodeRemoveEventStatement) {
				GenerateRemoveEventStatement((CodeRemoveEventStatement)e);
			}
			else if (e is CodeGotoStatement) {
				GenerateGotoStatement((CodeGotoStatement)e);
			}
			else if (e is CodeLabeledStatement) {
				GenerateLabeledStatement((CodeLabeledStatement)e);
			}
			else {
				throw new ArgumentException(String.Format(CodeGenUtils.GetString("strInvalidElementType"), e.GetType().FullName), "e");
			}
			if (e.LinePragma != null) {
				GenerateLinePragmaEnd(e.LinePragma);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateStatements"]/*' />
		protected void GenerateStatements(CodeStatementCollection stms, bool expectSingle) {
			if (expectSingle && stms.Count > 1) {
				--Indent;
				Output.WriteLine("begin");
				++Indent;
				expectingSingleStatement = false;
			} else {
				expectingSingleStatement = expectSingle;
			}
			bool notfirst = false;
			string term = ";";
			bool semiNeeded = false;
			foreach (CodeStatement s in stms) {
				if (notfirst) {
					Output.WriteLine(term);
				}
				((ICodeGenerator)this).GenerateCodeFromStatement(s, output.InnerWriter, options);
				notfirst = true;
				if (s is CodeMethodReturnStatement && ((CodeMethodReturnStatement)s).Expression != null &&
					((CodeMethodReturnStatement)s).Expression.UserData["IsResultReference"] != null) {
					term = "";
					notfirst = false;
				} else if (s is CodeCommentStatement || s is CodeLabeledStatement ||
					s is CodeSnippetStatement ||
					(s is CodeVariableDeclarationStatement && ((CodeVariableDeclarationStatement)s).InitExpression == null)) {
					term = "";
					if ((s is CodeCommentStatement) || s is CodeVariableDeclarationStatement) {
						notfirst = false;
					}
				} else {
					term = ";";
					semiNeeded = true;
				}
			}
			if (!expectSingle || stms.Count > 1) {
				if (semiNeeded) {
					if (notfirst)
						Output.WriteLine(term);
				}
			}
			if (expectSingle && stms.Count > 1) {
				--Indent;
				Output.Write("end");
				++Indent;
			}
			expectingSingleStatement = false;
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateBinaryOperatorExpression"]/*' />
		private void GenerateBinaryOperatorExpression(CodeBinaryOperatorExpression e) {
			this.Output.Write("(");
			bool nilTest = (e.Operator == CodeBinaryOperatorType.IdentityInequality ||
				e.Operator == CodeBinaryOperatorType.IdentityEquality) &&
				e.Right is CodePrimitiveExpression && ((CodePrimitiveExpression) e.Right).Value == null &&
				(e.Left is CodeEventReferenceExpression || e.Left is CodeFieldReferenceExpression);

			if (nilTest) {
				if (e.Operator == CodeBinaryOperatorType.IdentityEquality) {
					Output.Write("not ");
				}
				Output.Write("Assigned(");
				GenerateExpression(e.Left);
				Output.Write(")");
			} else {
				if (e.Left != null) {
					GenerateExpression(e.Left);
					Output.Write("| ");
				}
				OutputOperator(e.Operator);
				Output.Write("| ");
				if (e.Right != null) {
					GenerateExpression(e.Right);
				}
			}
			Output.Write(")");
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GenerateDirectionExpression"]/*' />
		private void GenerateDirectionExpression(CodeDirectionExpression e) {
			if (e.Expression != null) {
				GenerateExpression(e.Expression);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.GeneratePrimitiveExpression"]/*' />
		private void GeneratePrimitiveExpression(CodePrimitiveExpression e) {
			if (e.Value == null) {
				Output.Write("nil");
			}
			else if (e.Value is string) {
				WrappedTextWriter wrapped = (WrappedTextWriter)output.InnerWriter;
				char prevWrapChar = wrapped.WrapChar;
				try {
					wrapped.WrapChar = '\0';
					string str = (string)e.Value;
					CodeGenUtils.QuoteSnippetString(output, str, MaxLineLength);
				} finally {
					wrapped.WrapChar = prevWrapChar;
				}
			}
			else if (e.Value is char) {
				GeneratePrimitiveChar((char) e.Value);
			}
			else if (e.Value is byte) {
				Output.Write(((byte) e.Value).ToString(CultureInfo.InvariantCulture));
			}
			else if (e.Value is short) {
				Output.Write(((short) e.Value).ToString(CultureInfo.InvariantCulture));
			}
			else if (e.Value is int) {
				Output.Write(((int) e.Value).ToString(CultureInfo.InvariantCulture));
			}
			else if (e.Value is long) {
				Output.Write(((long) e.Value).ToString(CultureInfo.InvariantCulture));
			}
			else if (e.Value is float) {
				Output.Write(((float)e.Value).ToString(CultureInfo.InvariantCulture));
			}
			else if (e.Value is double) {
				Output.Write(((double) e.Value).ToString(CultureInfo.InvariantCulture));
			}
			else if (e.Value is decimal) {
				Output.Write(((decimal) e.Value).ToString(CultureInfo.InvariantCulture));
			}
			else if (e.Value is bool) {
				if ((bool) e.Value) {
					Output.Write("True");
				}
				else {
					Output.Write("False");
				}
			}
			else if(e.Value is System.SByte) {
				Output.Write(((sbyte) e.Value).ToString(CultureInfo.InvariantCulture));
			}
			else if(e.Value is System.UInt16) {
				Output.Write(((UInt16) e.Value).ToString(CultureInfo.InvariantCulture));
			}
			else if(e.Value is System.UInt64) {
				Output.Write(((UInt64) e.Value).ToString(CultureInfo.InvariantCulture));
			}
			else {
				Output.Write(e.Value.ToString());
			}
		}

		private void GenerateTypeReferenceExpression(CodeTypeReferenceExpression e) {
			OutputType(e.Type);
		}

		private void GenerateTypeOfExpression(CodeTypeOfExpression e) {
			Output.Write("TypeOf(");
			OutputType(e.Type);
			Output.Write(")");
		}


		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.Compile"]/*' />
		internal void Compile(CompilerParameters options, string compilerDirectory, string compilerExe, string arguments, ref string outputFile, ref int nativeReturnValue, string trueArgs) {
			string errorFile = null;
			outputFile = options.TempFiles.AddExtension("out");
			string pathToCompiler = null;

			// Use the compiler executable as given if it exists,
			// otherwise look for it in compilerDirectory.
			if (File.Exists(compilerExe)) {
				pathToCompiler = compilerExe;
			} else {
				pathToCompiler = compilerDirectory + compilerExe;
			}

			if (File.Exists(pathToCompiler)) {
				nativeReturnValue = Executor.ExecWaitWithCapture(options.UserToken, "\"" + pathToCompiler + "\" " + arguments, options.TempFiles, ref outputFile, ref errorFile );
			}
			else {
				throw new InvalidOperationException(String.Format(CodeGenUtils.GetString("strCompilerNotFound"), pathToCompiler));
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.FromDom"]/*' />
		protected virtual CompilerResults FromDom(CompilerParameters options, CodeCompileUnit e) {
			new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();
			CodeCompileUnit[] ea = new CodeCompileUnit[1];
			ea[0] = e;
			return FromDomBatch(options, ea);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.FromFile"]/*' />
		protected virtual CompilerResults FromFile(CompilerParameters options, string fileName) {
			new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();
			Stream fs = null;

			fs = File.OpenRead(fileName);
			fs.Close();
			string[] s = new string[1];
			s[0] = fileName;
			return FromFileBatch(options, s);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.FromSource"]/*' />
		protected virtual CompilerResults FromSource(CompilerParameters options, string source) {
			new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();
			string[] sources = new string[1];
			sources[0] = source;
			return FromSourceBatch(options, sources);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.FromDomBatch"]/*' />
		protected virtual CompilerResults FromDomBatch(CompilerParameters options, CodeCompileUnit[] ea) {
			new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();
			string[] fileNames = new string[ea.Length];
			for (int i = 0; i < ea.Length; i++) {
				ResolveReferencedAssemblies(options, ea[i]);
				fileNames[i] = options.TempFiles.AddExtension(i + FileExtension);
				Stream temp = new FileStream(fileNames[i], FileMode.Create, FileAccess.Write, FileShare.Read);
				try {
					StreamWriter sw = new StreamWriter(temp, Encoding.Default);
					((ICodeGenerator)this).GenerateCodeFromCompileUnit(ea[i], sw, Options);
					sw.Flush();
					sw.Close();
				} finally {
					temp.Close();
				}
			}
			return FromFileBatch(options, fileNames);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.FromFileBatch"]/*' />
		protected virtual CompilerResults FromFileBatch(CompilerParameters options, string[] fileNames) {
			new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();

			string outputFile = null;
			int nativeReturnValue = 0;

			CompilerResults results = new CompilerResults(options.TempFiles);

			if (options.OutputAssembly == null || options.OutputAssembly.Length == 0) {
				string extension = options.GenerateExecutable ? "exe" : "dll";
				options.OutputAssembly = results.TempFiles.AddExtension(extension, !options.GenerateInMemory);
				new FileStream(options.OutputAssembly, FileMode.Create, FileAccess.ReadWrite).Close();
			}

			// debug symbols?
			results.TempFiles.AddExtension("pdb");
	
			string cmdLine =  CmdArgsFromParameters(options) + " -q " + CodeGenUtils.JoinStringArray(fileNames, " ");
			Compile(options, CodeGenUtils.GetRuntimeInstallDirectory(), CompilerName, cmdLine, ref outputFile, ref nativeReturnValue, cmdLine);
			results.NativeCompilerReturnValue = nativeReturnValue;
			if (nativeReturnValue != 0) {
				
				FileStream fs = new FileStream(outputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				try {
					if (fs.Length > 0) {
						StreamReader sr = new StreamReader(fs, Encoding.Default);
						string line;
						do {
							line = sr.ReadLine();
							if (line != null) {
								results.Output.Add(line);
								ProcessCompilerOutputLine(results, line);
							}
						} while (line != null);
					}
				} finally {
					fs.Close();
				}
			}

			if (!results.Errors.HasErrors && options.GenerateInMemory) {
				FileStream fs = new FileStream(options.OutputAssembly, FileMode.Open, FileAccess.Read, FileShare.Read);
				try {
					int read;
					int length = (int)fs.Length;
					byte[] assemblyBytes = new byte[length];
					read = fs.Read(assemblyBytes, 0, length);
					results.CompiledAssembly = Assembly.Load(assemblyBytes);
				} finally {
					fs.Close();
				}
			} else {
				results.PathToAssembly = options.OutputAssembly;
			}
			return results;
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.FromSourceBatch"]/*' />
		protected virtual CompilerResults FromSourceBatch(CompilerParameters options, string[] sources) {
			new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();
			string[] filenames = new string[sources.Length];
			for (int i = 0; i < sources.Length; i++) {
				string fileName = options.TempFiles.AddExtension(i + FileExtension);
				Stream tempStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
				try {
					StreamWriter sw = new StreamWriter(tempStream, Encoding.UTF8);
					sw.Write(sources[i]);
					sw.Flush();
					sw.Close();
				} finally {
					tempStream.Close();
				}
				filenames[i] = fileName;
			}
			return FromFileBatch(options, filenames);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeCompiler.CompileAssemblyFromDom"]/*' />
		CompilerResults ICodeCompiler.CompileAssemblyFromDom(CompilerParameters options, CodeCompileUnit e) {
			if (options == null) {
				throw new ArgumentNullException("options");
			}
			CompilerResults results = null;
			try {
				results = FromDom(options, e);
			} finally {
				options.TempFiles.Delete();
			}
			return results;
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeCompiler.CompileAssemblyFromFile"]/*' />
		CompilerResults ICodeCompiler.CompileAssemblyFromFile(CompilerParameters options, string fileName) {
			if (options == null) {
				throw new ArgumentNullException("options");
			}
			CompilerResults results = null;
			try {
				results = FromFile(options, fileName);
			} finally {
				options.TempFiles.Delete();
			}
			return results;
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeCompiler.CompileAssemblyFromSource"]/*' />
		CompilerResults ICodeCompiler.CompileAssemblyFromSource(CompilerParameters options, string source) {
			if (options == null) {
				throw new ArgumentNullException("options");
			}
			CompilerResults results = null;
			try {
				results = FromSource(options, source);
			} finally {
				options.TempFiles.Delete();
			}
			return results;
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeCompiler.CompileAssemblyFromSourceBatch"]/*' />
		CompilerResults ICodeCompiler.CompileAssemblyFromSourceBatch(CompilerParameters options, string[] sources) {
			if (options == null) {
				throw new ArgumentNullException("options");
			}
			CompilerResults results = null;
			try {
				results = FromSourceBatch(options, sources);
			} finally {
				options.TempFiles.Delete();
			}
			return results;
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeCompiler.CompileAssemblyFromFileBatch"]/*' />
		CompilerResults ICodeCompiler.CompileAssemblyFromFileBatch(CompilerParameters options, string[] fileNames) {
			if (options == null) {
				throw new ArgumentNullException("options");
			}
			CompilerResults results = null;
			try {
				results = FromFileBatch(options, fileNames);
			} finally {
				options.TempFiles.Delete();
			}
			return results;
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeCompiler.CompileAssemblyFromDomBatch"]/*' />
		CompilerResults ICodeCompiler.CompileAssemblyFromDomBatch(CompilerParameters options, CodeCompileUnit[] ea) {
			if (options == null) {
				throw new ArgumentNullException("options");
			}
			CompilerResults results = null;
			try {
				results = FromDomBatch(options, ea);
			} finally {
				options.TempFiles.Delete();
			}
			return results;
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeGenerator.GenerateCodeFromCompileUnit"]/*' />
		void ICodeGenerator.GenerateCodeFromCompileUnit(CodeCompileUnit e, TextWriter w, CodeGeneratorOptions o) {
			bool resetOutput = InitOutput(w, o);
			generatingFullUnit = true;
			try {
				if (e is CodeSnippetCompileUnit) {
					GenerateSnippetCompileUnit((CodeSnippetCompileUnit)e);
				} else {
					GenerateCompileUnit(e);
				}
			} finally {
				generatingFullUnit = false;
				ResetOutput(resetOutput);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeGenerator.GenerateCodeFromExpression"]/*' />
		void ICodeGenerator.GenerateCodeFromExpression(CodeExpression e, TextWriter w, CodeGeneratorOptions o) {
			bool resetOutput = InitOutput(w, o);
			try {
				GenerateExpression(e);
			} finally {
				ResetOutput(resetOutput);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeGenerator.GenerateCodeFromNamespace"]/*' />
		void ICodeGenerator.GenerateCodeFromNamespace(CodeNamespace e, TextWriter w, CodeGeneratorOptions o) {
			bool resetOutput = InitOutput(w, o);
			try {
				GenerateNamespace(e);
			} finally {
				ResetOutput(resetOutput);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeGenerator.GenerateCodeFromStatement"]/*' />
		void ICodeGenerator.GenerateCodeFromStatement(CodeStatement e, TextWriter w, CodeGeneratorOptions o) {
			bool resetOutput = InitOutput(w, o);
			try {
				GenerateStatement(e);
			} finally {
				ResetOutput(resetOutput);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeGenerator.GenerateCodeFromType"]/*' />
		void ICodeGenerator.GenerateCodeFromType(CodeTypeDeclaration e, TextWriter w, CodeGeneratorOptions o) {
			bool resetOutput = InitOutput(w, o);
			try {
				GenerateType(e, true, null, null);
			} finally {
				ResetOutput(resetOutput);
			}
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeGenerator.IsValidIdentifier"]/*' />
		bool ICodeGenerator.IsValidIdentifier(string value) {
			return CodeGenUtils.IsValidIdentifier(value);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeGenerator.ValidateIdentifier"]/*' />
		void ICodeGenerator.ValidateIdentifier(string value) {
			CodeGenUtils.ValidateIdentifier(value);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeGenerator.CreateEscapedIdentifier"]/*' />
		string ICodeGenerator.CreateEscapedIdentifier(string value) {
			return CodeGenUtils.CreateEscapedIdentifier(value);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeGenerator.CreateValidIdentifier"]/*' />
		string ICodeGenerator.CreateValidIdentifier(string value) {
			return CodeGenUtils.CreateValidIdentifier(value);
		}

		/// <include file='doc\DCGenerator.uex' path='docs/doc[@for="DelphiCodeGenerator.System.CodeDom.Compiler.ICodeGenerator.GetTypeOutput"]/*' />
		string ICodeGenerator.GetTypeOutput(CodeTypeReference type) {
			return CodeGenUtils.GetTypeOutput(type);
		}
	}
}
