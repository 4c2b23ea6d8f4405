// Stand-in for ArabicSupport for Unity (ArabicSupport.ArabicFixer): Arabic letter shaping and right-to-left visual order.
using System;
using System.Text;

namespace ArabicSupport {
	public static class ArabicFixer {
		// Base letter, its isolated form (Arabic Presentation Forms-B) and how many forms follow it:
		// 1 isolated only; 2 isolated, final; 4 isolated, final, initial, medial.
		static readonly int[,] letters = {
			{ 0x0621, 0xFE80, 1 }, { 0x0622, 0xFE81, 2 }, { 0x0623, 0xFE83, 2 }, { 0x0624, 0xFE85, 2 },
			{ 0x0625, 0xFE87, 2 }, { 0x0626, 0xFE89, 4 }, { 0x0627, 0xFE8D, 2 }, { 0x0628, 0xFE8F, 4 },
			{ 0x0629, 0xFE93, 2 }, { 0x062A, 0xFE95, 4 }, { 0x062B, 0xFE99, 4 }, { 0x062C, 0xFE9D, 4 },
			{ 0x062D, 0xFEA1, 4 }, { 0x062E, 0xFEA5, 4 }, { 0x062F, 0xFEA9, 2 }, { 0x0630, 0xFEAB, 2 },
			{ 0x0631, 0xFEAD, 2 }, { 0x0632, 0xFEAF, 2 }, { 0x0633, 0xFEB1, 4 }, { 0x0634, 0xFEB5, 4 },
			{ 0x0635, 0xFEB9, 4 }, { 0x0636, 0xFEBD, 4 }, { 0x0637, 0xFEC1, 4 }, { 0x0638, 0xFEC5, 4 },
			{ 0x0639, 0xFEC9, 4 }, { 0x063A, 0xFECD, 4 }, { 0x0641, 0xFED1, 4 }, { 0x0642, 0xFED5, 4 },
			{ 0x0643, 0xFED9, 4 }, { 0x0644, 0xFEDD, 4 }, { 0x0645, 0xFEE1, 4 }, { 0x0646, 0xFEE5, 4 },
			{ 0x0647, 0xFEE9, 4 }, { 0x0648, 0xFEED, 2 }, { 0x0649, 0xFEEF, 2 }, { 0x064A, 0xFEF1, 4 },
		};
		const char tatweel = '\u0640';
		const char lam = '\u0644';
		// Alefs that make a ligature after lam, in the order of their ligatures from U+FEF5 (isolated, final).
		const string lamAlefs = "\u0622\u0623\u0625\u0627";

		public static string Fix(string str) {
			string[] lines = str.Split('\n');
			for (int i = 0; i < lines.Length; i++) {
				lines[i] = FixLine(lines[i]);
			}
			return string.Join("\n", lines);
		}

		static string FixLine(string line) {
			bool arabic = false;
			StringBuilder text = new StringBuilder(line.Length);
			foreach (char c in line) {
				// Vowel marks are dropped: every character is drawn in a cell of its own.
				if ((c >= '\u064B' && c <= '\u065F') || c == '\u0670') continue;
				arabic |= IsRightToLeft(c);
				text.Append(c);
			}
			// A line without Arabic keeps its left-to-right order.
			if (!arabic) return line;

			string s = text.ToString();
			StringBuilder shaped = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				int isolated;
				int forms = Forms(c, out isolated);
				if (forms == 0 || c == tatweel) {
					shaped.Append(c);
					continue;
				}
				bool joinPrev = forms >= 2 && i > 0 && Forms(s[i - 1]) == 4;
				if (c == lam && i + 1 < s.Length && lamAlefs.IndexOf(s[i + 1]) >= 0) {
					shaped.Append((char)(0xFEF5 + 2 * lamAlefs.IndexOf(s[i + 1]) + (joinPrev ? 1 : 0)));
					i++;
					continue;
				}
				bool joinNext = forms == 4 && i + 1 < s.Length && Forms(s[i + 1]) >= 2;
				int form = joinPrev ? (joinNext ? 3 : 1) : (joinNext ? 2 : 0);
				shaped.Append((char)(isolated + form));
			}

			// Visual order: right to left, except runs of other letters and digits (with what lies between them).
			s = shaped.ToString();
			StringBuilder visual = new StringBuilder(s.Length);
			for (int i = s.Length - 1; i >= 0; i--) {
				if (IsLeftToRight(s[i])) {
					int start = i;
					for (int j = i - 1; j >= 0 && !IsRightToLeft(s[j]); j--) {
						if (IsLeftToRight(s[j])) start = j;
					}
					visual.Append(s, start, i - start + 1);
					i = start;
				} else {
					visual.Append(Mirror(s[i]));
				}
			}
			return visual.ToString();
		}

		// Number of forms of an Arabic letter (4 for tatweel, which joins both sides), 0 for others.
		static int Forms(char c, out int isolated) {
			for (int i = 0; i < letters.GetLength(0); i++) {
				if (letters[i, 0] == c) {
					isolated = letters[i, 1];
					return letters[i, 2];
				}
			}
			isolated = c;
			return c == tatweel ? 4 : 0;
		}

		static int Forms(char c) {
			int isolated;
			return Forms(c, out isolated);
		}

		static bool IsRightToLeft(char c) {
			bool arabic = (c >= '\u0600' && c <= '\u06FF') || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFC');
			return arabic && !char.IsDigit(c);
		}

		static bool IsLeftToRight(char c) {
			return char.IsLetterOrDigit(c) && !IsRightToLeft(c);
		}

		static char Mirror(char c) {
			int k = "()[]{}<>".IndexOf(c);
			return k < 0 ? c : ")(][}{><"[k];
		}
	}
}
