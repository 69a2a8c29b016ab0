/*
 * Renders single CodeDom pieces into a caller-supplied TextWriter using the inherited generator
 * state. These pieces are compile units, type declarations, members, properties, attribute lists
 * and a uses clause. Most entry points share one pattern: when no output writer is active, they
 * wrap w as output, fill in options and set Indent, trailingLF and related flags, generate, then
 * clear output and restore options in a finally block. When output is already set, they write to
 * that writer and w is not used. WritePropertyTo differs: it always installs a new wrapped writer
 * and clears it at the end without a finally block.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.IO;

namespace Elrevia.Delphi
{
  public class InternalDelphiCodeGenerator : DelphiCodeGenerator
  {
    /// <summary>
    /// Only stores the options; later write methods fall back to DefaultOptions when these are
    /// null.
    /// </summary>
    public InternalDelphiCodeGenerator(CodeGeneratorOptions options) {
      this.options = options;
    }

    /// <summary>
    /// Runs the inherited two-argument search over the attributes, using a temporary writer around
    /// w when none is active. In that case options are replaced by DefaultOptions even when
    /// non-null, and indent starts at 1.
    /// </summary>
    public void FindForwardDeclarations(CodeAttributeDeclarationCollection ac, Hashtable typeList, TextWriter w) {
      bool oldTrailingLF = trailingLF; // Restore trailing LF after run
      bool usedTempOutput = false; // Need to be able to use the CodeGenerator class to do work
      CodeGeneratorOptions origOptions = options;
      if (output == null) {
        usedTempOutput = true;
        this.options= DefaultOptions;
        output = GetWrapTextWriter(w, true);
        typeEmitted = true;
        trailingLF = false;
        Indent = 1;
      }
      try {
        FindForwardDeclarations(ac, typeList);
      }
      finally {
        if (usedTempOutput) {
          output = null;
          options = origOptions;
          trailingLF = oldTrailingLF;
        }
      }
    }

    /// <summary>
    /// Same temporary-writer setup as the attribute overload, but visits the member tree through
    /// DomWalker, calling OnFindForwardDeclarations for each node with typeList passed along.
    /// </summary>
    public void FindForwardDeclarations(CodeTypeMember member, Hashtable typeList, TextWriter w) {
      bool oldTrailingLF = trailingLF; // Restore trailing LF after run
      bool usedTempOutput = false; // Need to be able to use the CodeGenerator class to do work
      CodeGeneratorOptions origOptions = options;
      if (output == null) {
        usedTempOutput =true;
        this.options= DefaultOptions;
        output = GetWrapTextWriter(w, true);
        typeEmitted = true;
        trailingLF = false;
        Indent = 1;
      }
      try {
        // Use the CodeDom framework to locate references
        // the writing itself is ignored and directed to a string writer
        DomWalker.WalkDom (member, this.OnFindForwardDeclarations, typeList);
      }
      finally {
        if (usedTempOutput) {
          output = null;
          options = origOptions;
          trailingLF = oldTrailingLF;
        }
      }
    }

    /// <summary>
    /// Writes a whole unit starting at indent 0 with trailingLF on.
    /// </summary>
    public void WriteCodeCompileUnitTo(CodeCompileUnit e, TextWriter w) {
      bool usedTempOutput= false; // Need to be able to use the CodeGenerator needs a non-null writer
      CodeGeneratorOptions origOptions = options;
      if (output == null) {
        usedTempOutput= true;
        if (this.options == null)
          this.options= DefaultOptions;
        this.output = GetWrapTextWriter(w, true);
        this.Indent= 0;
        this.trailingLF=true;
      }
      try {
        if (e is CodeSnippetCompileUnit)
          GenerateSnippetCompileUnit((CodeSnippetCompileUnit) e);
        else 
          GenerateCompileUnit(e);
      }
      finally {
        if (usedTempOutput) {
          this.output = null;
          this.options = origOptions;
        }
      }
    }

    public void WriteTypeDeclarationTo(CodeNamespace ns, CodeTypeDeclaration e, TextWriter w, bool declaration, string parentTypeName) {
      bool usedTempOutput= false; // Need to be able to use the CodeGenerator needs a non-null writer
      // A non-null parent name marks a nested type; its dotted path drives the extra indent below.
      bool isNestedTypeDeclaration= parentTypeName != null;
      CodeGeneratorOptions origOptions = options;
      if (output == null) {
        usedTempOutput= true;
        if (this.options == null)
          this.options = DefaultOptions;
        this.output = GetWrapTextWriter(w, true);
        // A declaration starts at indent 1, plus one per dot in the parent name plus one. For
        // example, parent "Outer.Inner" gives 1 + 1 + 1 = 3. A non-declaration starts at 0.
        if (declaration) {
          Indent=1;
          if (isNestedTypeDeclaration)
            Indent+= CodeGenUtils.CharCount(parentTypeName, '.')+1;
        }
        else
          Indent=0;
        this.trailingLF=false;
        typeEmitted=true;
      }
      try {
        // A blank line precedes a fresh declaration, but not when the node carries "ReplacedNode"
        // user data, which marks it as replacing existing text.
        if (declaration && e.UserData["ReplacedNode"]==null)
          output.WriteLine();
        // Line breaks are requested only for the non-declaration form.
        linebreaksNeeded= !declaration;
        if (isNestedTypeDeclaration) {
          // Cleared before nested generation, unlike the top-level path, which keeps the value set
          // above.
          typeEmitted=false;

          BeginNestedType(declaration);
          if (declaration && e.UserData["ReplacedNode"]==null)
            ForceCurrentAccess(e, true);
          // The finally block guarantees EndNestedType pairs with BeginNestedType even if
          // GenerateType throws.
          try {
            // The declared-type table is recomputed from the namespace on each call and handed to
            // GenerateType.
            Hashtable declaredTypes= CodeGenUtils.FixupTypes(ns);
            GenerateType(e, declaration, parentTypeName, declaredTypes);
          }
          finally {
            EndNestedType(declaration);
          }
        }
        else {
          Hashtable declaredTypes= CodeGenUtils.FixupTypes(ns);
          GenerateType(e, declaration, parentTypeName, declaredTypes);
        }
      }
      finally {
        if (usedTempOutput) {
          this.output = null;
          options = origOptions;
        }
      }
    }

    public void WriteTypeMemberTo(CodeTypeDeclaration c, CodeTypeMember e, TextWriter w, int indent, bool replacement, bool declaration, string parentType, bool emitBody) {
      CodeGeneratorOptions origOptions = options;
      // Access state is saved here because ForceCurrentAccess changes it; it is restored only when
      // this call installed the temporary writer.
      MemberAttributes oldCurrentAccess = currentAccess;
      bool oldCurrentAccesIsPublished= this.currentAccesIsPublished;
      bool usedTempOutput= false; // Need to be able to use the CodeGenerator needs a non-null writer

      // Line breaks are wanted only for a new implementation, not for a declaration or a
      // replacement.
      linebreaksNeeded = !replacement && !declaration;
      if (output == null) {
        usedTempOutput= true;
        if (this.options == null)
          this.options = DefaultOptions;
        this.output = GetWrapTextWriter(w, true);
        this.Indent = indent;
        this.trailingLF=false;
        ForceCurrentAccess(e, false);
      }
      try {
        if (declaration && !replacement)
          output.WriteLine();
        currentType = c;
        // Comments are written before any member kind.
        GenerateCommentStatements(e.Comments);
        // CodeTypeConstructor and CodeConstructor both derive from CodeMemberMethod, so they are
        // tested before the general method case.
        if (e is CodeMemberField)
          GenerateField((CodeMemberField) e);
        else if (e is CodeSnippetTypeMember)
          GenerateSnippetMember((CodeSnippetTypeMember) e, c, declaration);
        else if (e is CodeTypeConstructor)
          GenerateTypeConstructor((CodeTypeConstructor) e, c, declaration, emitBody);
        else if (e is CodeConstructor)
          GenerateConstructor((CodeConstructor)e, c, declaration, c.Name, emitBody);
        else if (e is CodeMemberProperty) {
          CodeMemberProperty memberProperty = (CodeMemberProperty) e;
          // The getter and setter are written with trailing linefeeds, then the property itself
          // without one.
          trailingLF = true;
          GeneratePropertyGetter(memberProperty, declaration, c.Name);
          GeneratePropertySetter(memberProperty, declaration, c.Name);
          trailingLF = false;
          GenerateProperty(memberProperty, declaration, c.Name);
        }
        else if (e is CodeMemberEvent)
          GenerateEvent((CodeMemberEvent)e, c);
        else if (e is CodeMemberMethod)
          GenerateMethod((CodeMemberMethod)e, c, declaration, parentType, emitBody);
        else if (e is CodeTypeDeclaration) {
          typeEmitted = true;
          BeginNestedType(declaration);
          try {
            // Nested types here receive no declared-type table, unlike WriteTypeDeclarationTo.
            GenerateType((CodeTypeDeclaration)e, declaration, parentType, null);
          }
          finally {
            EndNestedType(declaration);
          }
        }
        // Decrements after whichever member kind was written.
        Indent -= 1;
      }
      finally {
        if (usedTempOutput) {
          this.output = null;
          options = origOptions;
          this.currentAccess= oldCurrentAccess;
          this.currentAccesIsPublished= oldCurrentAccesIsPublished;
        }
      }
    }

    /// <summary>
    /// Emits just one part of a property, chosen by genKind. A genKind outside the three cases
    /// writes only the comment statements.
    /// </summary>
    public void WritePropertyTo(CodeTypeDeclaration c, CodeMemberProperty memProp, TextWriter w, int indent, bool replacement, bool declaration, PropertyGenKind genKind, string containerTypeName, bool emitBody) {
      if (this.options == null)
        this.options = DefaultOptions;
      // Unlike the other entry points, this replaces output even if one is active and does not
      // restore options or access state.
      this.output = GetWrapTextWriter(w, true);
      this.Indent = indent;
      this.trailingLF=false;
      this.linebreaksNeeded = !replacement && !declaration;
      ForceCurrentAccess(memProp, false);
      currentType = c;
      currentMember = memProp;
      if (!replacement) {
        if (declaration)
          output.WriteLine();
      }
      GenerateCommentStatements(memProp.Comments);
      switch (genKind) {
        case PropertyGenKind.PropertyAlone:
          GenerateProperty(memProp, declaration, containerTypeName);
          break;
        case PropertyGenKind.PropertyGetter:
          GeneratePropertyGetter(memProp, declaration, containerTypeName, emitBody);
          break;
        case PropertyGenKind.PropertySetter:
          GeneratePropertySetter(memProp, declaration, containerTypeName, emitBody);
          break;
      }
      // Cleared so a later call sees no active writer and installs its own.
      this.output = null;
    }

    /// <summary>
    /// Writes assembly-level attributes with the "assembly: " prefix, passing the current
    /// trailingLF through.
    /// </summary>
    public void WriteAssemblyAttributesTo(CodeAttributeDeclarationCollection attributes, TextWriter w, bool includeNewLine) {
      CodeGeneratorOptions origOptions = options;
      bool usedTempOutput= output == null;
      if (usedTempOutput) {
        if (this.options == null)
          this.options = DefaultOptions;
        this.output = GetWrapTextWriter(w, true);
        this.Indent= 1;
        this.trailingLF=false;
      }
      try {
        // Two blank lines separate the attributes from preceding text.
        if (includeNewLine) {
          output.WriteLine();
          output.WriteLine();
        }
        GenerateAttributes(attributes, "assembly: ", false, trailingLF);
      }
      finally {
        if (usedTempOutput) {
          this.output = null;
          this.options = origOptions;
        }
      }
    }

    /// <summary>
    /// Writes plain attributes with no prefix and no trailing linefeed, at the caller's indent.
    /// </summary>
    public void WriteAttributesTo(CodeAttributeDeclarationCollection attributes, TextWriter w, int indent, bool includeNewLine) {
      CodeGeneratorOptions origOptions = options;
      bool usedTempOutput= output == null;
      if (usedTempOutput) {
        if (this.options == null)
          this.options = DefaultOptions;
        this.output = GetWrapTextWriter(w, true);
        this.Indent= indent;
        this.trailingLF=false;
      }
      try {
        if (includeNewLine)
          output.WriteLine();
        GenerateAttributes(attributes, null, false, false);
      }
      finally {
        if (usedTempOutput) {
          this.output = null;
          this.options = origOptions;
        }
      }
    }

    /// <summary>
    /// Writes a "uses" clause, dropping any entry equal to "System" regardless of case.
    /// </summary>
    public void WriteUsesListTo(ICollection usesList, TextWriter w) {
      bool usedTempOutput= output == null;
      if (usedTempOutput) {
        if (this.options == null)
          this.options = DefaultOptions;
        this.output = GetWrapTextWriter(w, true);
        this.Indent= 0;
      }
      try {
        // The separator starts empty so it lands only between written items. For example,
        // ["System", "Classes", "SysUtils"] yields "Classes" then ", |SysUtils" and then ";". If
        // only "System" is present, ";" follows "uses" directly.
        string sep = "";
        output.WriteLine();
        output.WriteLine("uses");
        // The items are indented one level deeper than the keyword, then the level is restored.
        Indent += 1;
        foreach (string item in usesList) {
          if (String.Compare(item, "System", true) != 0) {
            output.Write(sep + item);
            sep = ", |";
          }
        }
        output.WriteLine(";");
        Indent -= 1;
      }
      finally {
        if (usedTempOutput) {
          this.output = null;
        }
      }
    }

  }

}
