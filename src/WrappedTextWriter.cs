namespace Elrevia.Delphi {
	using System.IO;
	using System.Text;
	using System.CodeDom.Compiler;

	// Writes through to the inner writer, and breaks a line that has grown longer than the wrap
	// length at the next wrap character. The wrap character itself is never written.
	internal class WrappedTextWriter : TextWriter {
		private TextWriter writer;
		private char wrapChar;
		private int wrapLength;
		private bool indentNextLines;
		private int column;
		private IndentedTextWriter indentedWriter;

		public WrappedTextWriter(TextWriter writer, char wrapChar, int wrapLength, bool indentNextLines) {
			this.writer = writer;
			this.wrapChar = wrapChar;
			this.wrapLength = wrapLength;
			this.indentNextLines = indentNextLines;
		}

		public IndentedTextWriter IndentedWriter {
			get { return indentedWriter; }
			set { indentedWriter = value; }
		}

		public char WrapChar {
			get { return wrapChar; }
			set { wrapChar = value; }
		}

		public override Encoding Encoding {
			get { return writer.Encoding; }
		}

		public override void Write(char value) {
			// A wrap character of '\0' turns wrapping off, and '\0' is then written like any other
			// character.
			if (wrapChar != '\0' && value == wrapChar) {
				// The column counts characters since the last '\n', so a line can run past the
				// wrap length until the next wrap character. IndentedWriter must be set before a
				// wrap falls due.
				if (column > wrapLength) {
					// The indented writer starts the new line and writes its indentation back through this writer.
					int indent = indentedWriter.Indent;
					indentedWriter.WriteLine();
					if (indentNextLines) {
						indentedWriter.Indent = indent + 1;
					}
					// Writing nothing makes the indented writer emit its indentation now, while
					// the raised indent is in force, before it is restored.
					indentedWriter.Write("");
					indentedWriter.Indent = indent;
				}
				return;
			}
			writer.Write(value);
			if (value == '\n') {
				column = 0;
			} else {
				column++;
			}
		}
	}
}
