/*
 * Maps CodeDOM names and types onto Delphi text. It covers reserved-word handling for identifiers,
 * turning CodeTypeReference values into Delphi type names, reordering a namespace's types so base
 * types come before the types that derive from them, marking overloaded methods, pruning imports,
 * and turning strings into quoted and #n literal pieces. The reservedWords and messages tables are
 * built once when the class is initialized and are only read afterwards. GetTypeOutput and
 * GetArrayTypeOutput call each other for element types and type arguments. FixupTypeOrder rewrites
 * ns.Types in place, so any later enumeration of the namespace sees the new order.
 */
namespace Elrevia.Delphi {
	using System;
	using System.IO;
	using System.Text;
	using System.Reflection;
	using System.Collections;
	using System.Text.RegularExpressions;
	using System.CodeDom.Compiler;
	using System.CodeDom;

	// Helpers of DelphiCodeGenerator: Delphi identifiers and type names, the order of a
	// namespace's types, imports, string literals and the compiler's command line.
	internal static class CodeGenUtils {

		/// <summary>
		/// The lookup ignores case, so "Begin" and "BEGIN" are both reserved. Since "string" is in
		/// the list, CreateValidIdentifier("string") gives "_string".
		/// </summary>
		private static readonly Hashtable reservedWords = CreateWordTable(
			"and array as asm begin case class const constructor destructor dispinterface div do downto " +
			"else end except exports file finalization finally for function goto if implementation in " +
			"inherited initialization inline interface is label library mod nil not object of or out " +
			"packed procedure program property raise record repeat resourcestring set shl shr string " +
			"then threadvar to try type unit until uses var while with xor");

		private static readonly Hashtable messages = CreateMessages();

		/// <summary>
		/// Only the presence of a key is ever tested, and each value is just true. Splitting on
		/// single spaces relies on exactly one space between words.
		/// </summary>
		private static Hashtable CreateWordTable(string words) {
			Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
			foreach (string word in words.Split(' ')) {
				table[word] = true;
			}
			return table;
		}

		//
		// Identifiers
		//
		public static string CreateEscapedIdentifier(string name) {
			// Each dotted part is escaped on its own. For example, "System.Type" becomes
			// "System.&Type" while "System" stays as it is.
			string[] parts = name.Split('.');
			for (int i = 0; i < parts.Length; i++) {
				if (reservedWords.Contains(parts[i])) {
					parts[i] = "&" + parts[i];
				}
			}
			return String.Join(".", parts);
		}

		public static string CreateNonEscapedIdentifier(string name) {
			// Only one leading '&' is removed, and a name without one is returned unchanged.
			if (name.StartsWith("&")) {
				return name.Substring(1);
			}
			return name;
		}

		/// <summary>
		/// Only the whole name is compared, so a dotted name or one with invalid characters passes
		/// through unchanged; "end" becomes "_end".
		/// </summary>
		public static string CreateValidIdentifier(string name) {
			if (reservedWords.Contains(name)) {
				return "_" + name;
			}
			return name;
		}

		public static bool IsValidIdentifier(string name) {
			// Null, empty and reserved names are rejected before any character is looked at.
			if (name == null || name.Length == 0 || reservedWords.Contains(name)) {
				return false;
			}
			// The first character must be a letter or '_', so "2nd" fails here. The loop below
			// checks that first character again, and Char.IsLetterOrDigit also accepts non-ASCII
			// letters and digits.
			if (!Char.IsLetter(name[0]) && name[0] != '_') {
				return false;
			}
			foreach (char c in name) {
				if (!Char.IsLetterOrDigit(c) && c != '_') {
					return false;
				}
			}
			return true;
		}

		public static void ValidateIdentifier(string name) {
			if (!IsValidIdentifier(name)) {
				throw new ArgumentException("'" + name + "' is not a valid Delphi identifier.", "name");
			}
		}

		//
		// Type names
		//
		public static string GetTypeOutput(CodeTypeReference typeRef) {
			// The UserData entries "EmitType" and then "FullType" win over everything, including
			// array handling. They are cast to string, so a non-string value throws
			// InvalidCastException.
			if (typeRef.UserData["EmitType"] != null) {
				return (string)typeRef.UserData["EmitType"];
			}
			if (typeRef.UserData["FullType"] != null) {
				return (string)typeRef.UserData["FullType"];
			}
			// This check must come before the switch, because an int[] reference keeps BaseType
			// "System.Int32" with ArrayRank 1 and would otherwise come out as plain "Integer".
			if (IsArrayType(typeRef)) {
				return GetArrayTypeOutput(typeRef, false);
			}
			switch (typeRef.BaseType) {
				case "System.Object": return "TObject";
				case "System.String": return "string";
				case "System.Boolean": return "Boolean";
				case "System.Char": return "Char";
				case "System.Byte": return "Byte";
				case "System.SByte": return "ShortInt";
				case "System.Int16": return "SmallInt";
				case "System.UInt16": return "Word";
				case "System.Int32": return "Integer";
				case "System.UInt32": return "LongWord";
				case "System.Int64": return "Int64";
				case "System.UInt64": return "UInt64";
				case "System.Single": return "Single";
				case "System.Double": return "Double";
			}
			StringBuilder sb = new StringBuilder();
			// Generic arity suffixes are stripped and '+' nesting becomes '.'. For example,
			// "Dictionary`2" becomes "Dictionary" and then gets "<string, TObject>" from its
			// mapped arguments, and "System.Environment+SpecialFolder" becomes
			// "System.Environment.SpecialFolder".
			sb.Append(CreateEscapedIdentifier(Regex.Replace(typeRef.BaseType, "`[0-9]+", "").Replace('+', '.')));
			if (typeRef.TypeArguments.Count > 0) {
				sb.Append("<");
				for (int i = 0; i < typeRef.TypeArguments.Count; i++) {
					if (i > 0) {
						sb.Append(", ");
					}
					sb.Append(GetTypeOutput(typeRef.TypeArguments[i]));
				}
				sb.Append(">");
			}
			return sb.ToString();
		}

		public static bool IsArrayType(CodeTypeReference typeRef) {
			return typeRef.ArrayRank > 0;
		}

		public static string GetArrayTypeOutput(CodeTypeReference typeRef, bool typeName) {
			CodeTypeReference element = typeRef.ArrayElementType;
			// Without an explicit element type, the element is rebuilt from BaseType plus the same
			// type arguments.
			if (element == null) {
				element = new CodeTypeReference(typeRef.BaseType);
				element.TypeArguments.AddRange(typeRef.TypeArguments);
			}
			string elementName = GetTypeOutput(element);
			if (typeName) {
				// This names an alias type: int[] gives element "Integer", so "TIntegerArray", and
				// rank 2 gives "TIntegerArray2". Non-word characters are dropped, so an element of
				// "array of string" yields "TarrayofstringArray".
				string name = "T" + Regex.Replace(elementName, "[^A-Za-z0-9_]", "") + "Array";
				if (typeRef.ArrayRank > 1) {
					name += typeRef.ArrayRank;
				}
				return name;
			}
			if (typeRef.ArrayRank > 1) {
				// Rank 2 gives "array[,] of Integer". A jagged string[][] recurses through
				// GetTypeOutput and gives "array of array of string".
				return "array[" + new String(',', typeRef.ArrayRank - 1) + "] of " + elementName;
			}
			return "array of " + elementName;
		}

		public static bool IsStringTypeReference(CodeExpression expression) {
			CodeTypeReferenceExpression typeRef = expression as CodeTypeReferenceExpression;
			// True only for a non-array reference whose BaseType is exactly "System.String".
			return typeRef != null && typeRef.Type.ArrayRank == 0 && typeRef.Type.BaseType == "System.String";
		}

		//
		// The types of a namespace
		//
		public static void FindNestedTypes(CodeTypeDeclaration decl, string prefix, Hashtable table) {
			foreach (CodeTypeMember member in decl.Members) {
				CodeTypeDeclaration nested = member as CodeTypeDeclaration;
				if (nested != null) {
					string name = prefix + "." + nested.Name;
					table[name] = nested;
					FindNestedTypes(nested, name, table);
				}
			}
		}

		public static Hashtable FixupTypes(CodeNamespace ns) {
			// Lookups use current-culture rules and ignore case, so "tcircle" finds TCircle.
			Hashtable types = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
			foreach (CodeTypeDeclaration decl in ns.Types) {
				types[decl.Name] = decl;
				FindNestedTypes(decl, decl.Name, types);
			}
			return types;
		}

		/// <summary>
		/// Delegates come first, in their original order. Every other declaration follows its own
		/// in-namespace base types, depth first. For example, TCircle deriving from a TShape added
		/// later puts TShape before TCircle. The returned table comes from FixupTypes.
		/// </summary>
		public static Hashtable FixupTypeOrder(CodeNamespace ns) {
			Hashtable types = FixupTypes(ns);
			ArrayList ordered = new ArrayList();
			Hashtable visited = new Hashtable();
			foreach (CodeTypeDeclaration decl in ns.Types) {
				if (decl is CodeTypeDelegate) {
					// Marking delegates as visited keeps AddAfterBaseTypes from adding them a
					// second time.
					visited[decl] = true;
					ordered.Add(decl);
				}
			}
			foreach (CodeTypeDeclaration decl in ns.Types) {
				AddAfterBaseTypes(decl, ns.Name + ".", types, visited, ordered);
			}
			// Every declaration is in ordered exactly once, because each one is visited by its own
			// iteration at the latest, so clearing and re-adding loses nothing.
			ns.Types.Clear();
			foreach (CodeTypeDeclaration decl in ordered) {
				ns.Types.Add(decl);
			}
			return types;
		}

		private static void AddAfterBaseTypes(CodeTypeDeclaration decl, string prefix, Hashtable types, Hashtable visited, ArrayList ordered) {
			// The visited check stops both duplicates and endless recursion on a base-type cycle.
			// In a cycle, whichever type is reached first is added after the other.
			if (visited.Contains(decl)) {
				return;
			}
			visited[decl] = true;
			foreach (CodeTypeReference baseType in decl.BaseTypes) {
				string name = baseType.BaseType;
				// The namespace prefix is stripped, ignoring case, so "Demo.Shapes.TShape" is
				// looked up as "TShape".
				if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) {
					name = name.Substring(prefix.Length);
				}
				CodeTypeDeclaration baseDecl = types[name] as CodeTypeDeclaration;
				// Names that still contain a dot, such as nested types or types from other
				// namespaces, are not followed, so only top-level types of this namespace are
				// reordered.
				if (baseDecl != null && name.IndexOf('.') < 0) {
					AddAfterBaseTypes(baseDecl, prefix, types, visited, ordered);
				}
			}
			ordered.Add(decl);
		}

		/// <summary>
		/// First pass: count methods by name, ignoring case. Second pass: flag every member whose
		/// name was counted more than once. "Grow" and "grow" give a count of 2, so both are
		/// marked, and two constructors are counted together under "Create".
		/// </summary>
		public static void CheckForOverloadedMethods(CodeTypeDeclaration type) {
			Hashtable counts = new Hashtable(StringComparer.OrdinalIgnoreCase);
			foreach (CodeTypeMember member in type.Members) {
				string name = OverloadName(member);
				if (name != null) {
					counts[name] = counts.Contains(name) ? (int)counts[name] + 1 : 1;
				}
			}
			foreach (CodeTypeMember member in type.Members) {
				string name = OverloadName(member);
				if (name != null && (int)counts[name] > 1) {
					member.Attributes |= MemberAttributes.Overloaded;
				}
			}
		}

		private static string OverloadName(CodeTypeMember member) {
			// CodeConstructor and CodeTypeConstructor both derive from CodeMemberMethod, so the
			// static constructor is excluded first. Fields and properties give null. A method
			// named Create is counted together with the constructors.
			if (member is CodeTypeConstructor || !(member is CodeMemberMethod)) {
				return null;
			}
			return member is CodeConstructor ? "Create" : member.Name;
		}

		public static bool IsAbstract(CodeTypeDeclaration type) {
			return (type.TypeAttributes & TypeAttributes.Abstract) == TypeAttributes.Abstract;
		}

		public static bool IsAbstract(CodeMemberMethod method) {
			// The scope bits hold one value, not independent flags, so they are masked and
			// compared instead of being tested bit by bit.
			return (method.Attributes & MemberAttributes.ScopeMask) == MemberAttributes.Abstract;
		}

		//
		// Imports
		//
		public static string FixupDelphiUnitNames(string ident) {
			const string delphiRuntime = "Borland.Delphi.";
			// The prefix match is case-sensitive and is removed once: "Borland.Delphi.Vcl.Forms"
			// becomes "Vcl.Forms".
			if (ident.StartsWith(delphiRuntime)) {
				return ident.Substring(delphiRuntime.Length);
			}
			return ident;
		}

		public static void VerifyImports(IDictionary imports, ArrayList declaredTypes) {
			// The keys are copied first so that removing entries does not break the enumeration.
			// An import is dropped when it equals a declared type, or starts with that type
			// followed by '.', ignoring case; for example, "TCircle" removes both "TCircle" and
			// "TCircle.TCenter".
			foreach (string import in new ArrayList(imports.Keys)) {
				foreach (string type in declaredTypes) {
					if (String.Compare(import, type, true) == 0 || import.StartsWith(type + ".", StringComparison.OrdinalIgnoreCase)) {
						imports.Remove(import);
						break;
					}
				}
			}
		}

		//
		// Text and the compiler
		//
		public static void QuoteSnippetString(IndentedTextWriter output, string value, int maxLineLength) {
			StringBuilder piece = new StringBuilder();
			bool quoted = false;
			bool split = false;
			foreach (char c in value) {
				// The length check runs before the next character is appended, so a flushed piece
				// can exceed the limit by a closing quote, a doubled quote or a multi-digit code.
				// With a limit of 20 and 50 'x', the pieces are a quote plus 19 x, again 19 x,
				// then 12 x.
				if (piece.Length >= maxLineLength) {
					if (quoted) {
						piece.Append('\'');
						quoted = false;
					}
					output.Write(piece.ToString());
					output.WriteLine(" +");
					// Continuation lines are indented one level, raised only at the first split
					// and lowered again at the end.
					if (!split) {
						++output.Indent;
						split = true;
					}
					piece.Length = 0;
				}
				// Control characters close any open quote and are written as decimal #n codes, so
				// "It's\r\ndone" becomes 'It''s'#13#10'done'.
				if (Char.IsControl(c)) {
					if (quoted) {
						piece.Append('\'');
						quoted = false;
					}
					piece.Append('#');
					piece.Append((int)c);
				} else {
					if (!quoted) {
						piece.Append('\'');
						quoted = true;
					}
					piece.Append(c == '\'' ? "''" : c.ToString());
				}
			}
			if (quoted) {
				piece.Append('\'');
			}
			// An empty value writes ''. A piece cannot be empty after a flush, because a flush is
			// always followed by appending a character.
			output.Write(piece.Length == 0 ? "''" : piece.ToString());
			if (split) {
				--output.Indent;
			}
		}

		/// <summary>
		/// Each value is wrapped in double quotes and the values are joined with the separator; an
		/// empty array gives an empty string.
		/// </summary>
		public static string JoinStringArray(string[] values, string separator) {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.Length; i++) {
				if (i > 0) {
					sb.Append(separator);
				}
				sb.Append("\"" + values[i] + "\"");
			}
			return sb.ToString();
		}

		public static int CharCount(string s, char c) {
			int count = 0;
			foreach (char x in s) {
				if (x == c) {
					count++;
				}
			}
			return count;
		}

		public static string GetString(string key) {
			// An unknown key gives null, because the Hashtable indexer returns null for missing
			// keys.
			return (string)messages[key];
		}

		private static Hashtable CreateMessages() {
			Hashtable table = new Hashtable();
			table["strCodeGenOutputWriter"] = "The output writer for code generation and the writer supplied don't match and cannot be used.";
			table["strInvalidElementType"] = "Element type {0} is not supported.";
			table["strCompilerNotFound"] = "The Delphi compiler was not found at '{0}'.";
			return table;
		}

		public static string GetRuntimeInstallDirectory() {
			// The trailing separator lets a caller append a file name directly.
			return Path.GetDirectoryName(typeof(CodeGenUtils).Assembly.Location) + Path.DirectorySeparatorChar;
		}
	}
}
