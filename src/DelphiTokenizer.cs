/*
 * Splits a Delphi source string into tokens on demand. NextToken and NextSymbol move pos forward
 * past whitespace and comments and leave the token kind, its identifier text and its start and end
 * offsets in fields read through properties. Words from the keyword table come back as
 * one-character codes, other identifiers as tkid, numbers as their first character, string
 * literals as '\'', and any other character as itself. Running out of text yields
 * tkimplementation, so a loop that stops at implementation also stops at the end. Token, Directive
 * and SkipTo all work on the current token, which is '\0' until the first call.
 */
namespace Elrevia.Delphi {
	using System;
	using System.IO;
	using System.Collections;

	// Reads the tokens of a piece of Delphi source: the text of a snippet member or a snippet statement.
	// The end of the text is read as the word implementation, which ends an interface part.
	internal class DelphiTokenizer {
		/// <summary>
		/// Token kinds are control characters, so they never equal punctuation tokens such as ';'
		/// or '(', which come back as themselves.
		/// </summary>
		public const char tkid = '\u0001';
		public const char tkimplementation = '\u0002';
		public const char tkuses = '\u0003';
		public const char tkprocedure = '\u0004';
		public const char tkfunction = '\u0005';
		public const char tkclass = '\u0006';
		public const char tkproperty = '\u0007';
		public const char tkprivate = '\u0008';
		public const char tkpublic = '\u000E';
		public const char tkpublished = '\u000F';
		public const char tkprotected = '\u0010';
		public const char tkstrict = '\u0011';
		public const char tkvar = '\u0012';
		public const char tkconst = '\u0013';

		public enum Directives {
			pdNone,
			pdForward,
			pdAbstract,
			pdOverload,
			pdVirtual,
			pdOverride,
			pdReintroduce,
			pdStatic
		}

		/// <summary>
		/// Both tables ignore case. Directive words are not keywords, so they arrive as tkid and
		/// are told apart only through Directive.
		/// </summary>
		private static readonly Hashtable keywords = CreateKeywords();
		private static readonly Hashtable directives = CreateDirectives();

		private string text;
		private TextWriter output;
		/// <summary>
		/// pos is the index of the next unread character. tokenIdent is null for every token that
		/// is not a word.
		/// </summary>
		private int pos;
		private char token;
		private int tokenStart;
		private int tokenEnd;
		private string tokenIdent;

		/// <summary>
		/// Without a writer, NextSymbol skips comments silently, just as NextToken does.
		/// </summary>
		public DelphiTokenizer(string text) : this(text, null) {
		}

		public DelphiTokenizer(string text, TextWriter output) {
			this.text = text;
			this.output = output;
		}

		private static Hashtable CreateKeywords() {
			Hashtable words = new Hashtable(StringComparer.OrdinalIgnoreCase);
			words["implementation"] = tkimplementation;
			words["uses"] = tkuses;
			words["procedure"] = tkprocedure;
			words["function"] = tkfunction;
			words["class"] = tkclass;
			words["property"] = tkproperty;
			words["private"] = tkprivate;
			words["public"] = tkpublic;
			words["published"] = tkpublished;
			words["protected"] = tkprotected;
			words["strict"] = tkstrict;
			words["var"] = tkvar;
			words["const"] = tkconst;
			return words;
		}

		private static Hashtable CreateDirectives() {
			Hashtable words = new Hashtable(StringComparer.OrdinalIgnoreCase);
			words["forward"] = Directives.pdForward;
			words["abstract"] = Directives.pdAbstract;
			words["overload"] = Directives.pdOverload;
			words["virtual"] = Directives.pdVirtual;
			words["override"] = Directives.pdOverride;
			words["reintroduce"] = Directives.pdReintroduce;
			words["static"] = Directives.pdStatic;
			return words;
		}

		public char Token {
			get { return token; }
		}

		public string TokenIdent {
			get { return tokenIdent; }
		}

		public int TokenStart {
			get { return tokenStart; }
		}

		public int TokenEnd {
			get { return tokenEnd; }
		}

		public Directives Directive {
			get {
				if (token == tkid && directives.Contains(tokenIdent)) {
					return (Directives)directives[tokenIdent];
				}
				return Directives.pdNone;
			}
		}

		public char NextToken() {
			return Next(null);
		}

		// Like NextToken, and writes each comment it skips, as a line, to the output.
		public char NextSymbol() {
			return Next(output);
		}

		/// <summary>
		/// Moves forward until the target appears outside brackets, or until the end of the text.
		/// SkipTo(';') over "(a; b);" stops at the last ';'. Nothing moves if the current token
		/// already matches, and an unmatched ')' at depth 0 is ignored.
		/// </summary>
		public void SkipTo(char target) {
			int depth = 0;
			while (token != tkimplementation && (depth > 0 || token != target)) {
				if (token == '(' || token == '[') {
					depth++;
				} else if ((token == ')' || token == ']') && depth > 0) {
					depth--;
				}
				NextToken();
			}
		}

		/// <summary>
		/// start and end are TokenStart and TokenEnd offsets; end is exclusive.
		/// </summary>
		public string GetText(int start, int end) {
			return text.Substring(start, end - start);
		}

		private char Next(TextWriter comments) {
			SkipBlanksAndComments(comments);
			tokenStart = pos;
			tokenIdent = null;
			if (pos >= text.Length) {
				token = tkimplementation;
			} else {
				char c = text[pos];
				// The '&' is kept inside the word, so "&class" is a single tkid token and not
				// tkclass.
				if (Char.IsLetter(c) || c == '_' || c == '&') {
					pos++;
					while (pos < text.Length && (Char.IsLetterOrDigit(text[pos]) || text[pos] == '_')) {
						pos++;
					}
					tokenIdent = text.Substring(tokenStart, pos - tokenStart);
					token = keywords.Contains(tokenIdent) ? (char)keywords[tokenIdent] : tkid;
				} else if (Char.IsDigit(c) || c == '$') {
					pos++;
					while (pos < text.Length && (Char.IsLetterOrDigit(text[pos]) ||
						text[pos] == '.' && pos + 1 < text.Length && Char.IsDigit(text[pos + 1]))) {
						pos++;
					}
					token = c;
				} else if (c == '\'' || c == '#') {
					// A string literal: quoted parts, with '' inside, and #n characters, one token.
					while (pos < text.Length && (text[pos] == '\'' || text[pos] == '#')) {
						if (text[pos] == '\'') {
							int close = text.IndexOf('\'', pos + 1);
							// A doubled quote is a quote inside the literal, so the search
							// continues past it. An unterminated literal runs to the end of the
							// text.
							while (close >= 0 && close + 1 < text.Length && text[close + 1] == '\'') {
								close = text.IndexOf('\'', close + 2);
							}
							pos = close < 0 ? text.Length : close + 1;
						} else {
							pos++;
							// Letters are allowed after '#', so hex codes such as #$0D stay in the
							// literal.
							while (pos < text.Length && (Char.IsLetterOrDigit(text[pos]) || text[pos] == '$')) {
								pos++;
							}
						}
					}
					token = '\'';
				} else {
					pos++;
					token = c;
				}
			}
			tokenEnd = pos;
			return token;
		}

		/// <summary>
		/// A '//' comment ends before its newline. An unterminated '{' or '(*' consumes the rest of
		/// the text. Each comment skipped is written out with its trailing whitespace trimmed.
		/// </summary>
		private void SkipBlanksAndComments(TextWriter comments) {
			while (pos < text.Length) {
				int end;
				if (Char.IsWhiteSpace(text[pos])) {
					pos++;
					continue;
				} else if (String.CompareOrdinal(text, pos, "//", 0, 2) == 0) {
					end = text.IndexOf('\n', pos);
					end = end < 0 ? text.Length : end;
				} else if (text[pos] == '{') {
					end = text.IndexOf('}', pos);
					end = end < 0 ? text.Length : end + 1;
				} else if (String.CompareOrdinal(text, pos, "(*", 0, 2) == 0) {
					end = text.IndexOf("*)", pos + 2);
					end = end < 0 ? text.Length : end + 2;
				} else {
					return;
				}
				if (comments != null) {
					comments.WriteLine(text.Substring(pos, end - pos).TrimEnd());
				}
				pos = end;
			}
		}
	}
}
