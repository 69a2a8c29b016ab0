/*
 * Holds settings for generating Delphi source: the standard CodeDom options plus a wrap column
 * defaulting to 78, and CreateWriter builds writers from them that append to a caller's
 * StringBuilder.
 */
namespace Elrevia.Delphi {
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Text;
    
    public class DelphiCodeGeneratorOptions : CodeGeneratorOptions {
        private int wrapLocation;

        public DelphiCodeGeneratorOptions() : this(78) {
        }
        
        public DelphiCodeGeneratorOptions(int wrapLocation) {
            this.WrapLocation = wrapLocation;
            this.BlankLinesBetweenMembers = true;
            this.BracingStyle = "C";
            this.IndentString = "  ";
        }

        public IndentedTextWriter CreateWriter(StringBuilder builder, int indent) {
            IndentedTextWriter writer = new IndentedTextWriter(new StringWriter(builder), this.IndentString);
            // Each indent level adds one IndentString, so indent 2 starts lines with four spaces.
            writer.Indent = indent;
            return writer;
        }

        public int WrapLocation {
            get {
                return this.wrapLocation;
            }
            set {
                this.wrapLocation = value;
                // Also stores the value under a string key in the base options, so code that looks
                // options up by name sees the same wrap column.
                base["WrapLocation"] = value;
            }
        }
    }
}
