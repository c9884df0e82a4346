using System;
using System.Globalization;
using System.Text;

namespace MyFamily.Shared.Data
{
    /// <summary>Reading of the rich text (RTF) that notes and tasks may be stored in.</summary>
    public static class RtfUtils
    {
        /// <summary>
        /// The plain text of rtf; text that is not RTF comes back as it is. With singleLine, line
        /// breaks become spaces, for one-line places such as list cells.
        /// </summary>
        public static string RtfToText(this string rtf, bool singleLine)
        {
            string text = rtf ?? string.Empty;
            // Only text whose first non-blank characters are {\rtf is parsed; any other input,
            // null included, comes back unchanged apart from the single-line joining.
            if (text.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal))
            {
                text = Parse(text.Trim());
            }

            // Empty pieces are removed, so "a\n\nb" becomes "a b".
            return singleLine ? string.Join(" ", text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries)).Trim() : text;
        }

        // Keeps the text of the document's body: groups of fonts, colours, styles, pictures and "\*" destinations are skipped.
        private static string Parse(string rtf)
        {
            var text = new StringBuilder();
            // Each '{' saves the skipping state of its enclosing group, so a skip set inside a
            // group ends at its matching '}'.
            var skipDepth = new System.Collections.Generic.Stack<bool>();
            bool skipping = false;
            int skipChars = 0;
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{')
                {
                    skipDepth.Push(skipping);
                }
                else if (c == '}')
                {
                    // An unmatched '}', with nothing saved, turns skipping off.
                    skipping = skipDepth.Count > 0 && skipDepth.Pop();
                }
                else if (c == '\\' && i + 1 < rtf.Length)
                {
                    char next = rtf[i + 1];
                    if (next == '\\' || next == '{' || next == '}')
                    {
                        Append(text, next, skipping, ref skipChars);
                        i++;
                    }
                    else if (next == '\'' && i + 3 < rtf.Length)
                    {
                        // The two hex digits after \' are one byte, taken directly as the
                        // character code, so "\'e9" gives é.
                        Append(text, (char)byte.Parse(rtf.Substring(i + 2, 2), NumberStyles.HexNumber), skipping, ref skipChars); // Latin-1
                        i += 3;
                    }
                    else if (next == '*')
                    {
                        skipping = true;
                        i++;
                    }
                    else if (char.IsLetter(next))
                    {
                        int start = i + 1, end = start;
                        while (end < rtf.Length && char.IsLetter(rtf[end])) end++;
                        string word = rtf.Substring(start, end - start);
                        int numStart = end;
                        if (end < rtf.Length && rtf[end] == '-') end++;
                        while (end < rtf.Length && char.IsDigit(rtf[end])) end++;
                        string number = rtf.Substring(numStart, end - numStart);
                        // A single space after a control word only ends it and is not text.
                        if (end < rtf.Length && rtf[end] == ' ') end++;
                        // The loop's increment then lands on end, the first character after the
                        // control word.
                        i = end - 1;
                        switch (word)
                        {
                            case "fonttbl": case "colortbl": case "stylesheet": case "info": case "pict": case "header": case "footer":
                                skipping = true;
                                break;
                            case "par": case "line":
                                Append(text, '\n', skipping, ref skipChars);
                                break;
                            case "tab":
                                Append(text, '\t', skipping, ref skipChars);
                                break;
                            case "u":
                                Append(text, (char)(short)int.Parse(number, CultureInfo.InvariantCulture), skipping, ref skipChars);
                                skipChars = 1; // the stand-in character that follows \uN
                                break;
                        }
                    }
                    else
                    {
                        // Any other control symbol, such as \~, is passed over together with its
                        // one following character.
                        i++;
                    }
                }
                else if (c != '\r' && c != '\n')
                {
                    Append(text, c, skipping, ref skipChars);
                }
            }

            // Drops the break that a closing \par leaves at the end.
            return text.ToString().TrimEnd('\n');
        }

        private static void Append(StringBuilder text, char c, bool skipping, ref int skipChars)
        {
            if (skipping)
            {
                return;
            }

            // Skipping is checked first, so a character dropped inside a skipped group does not
            // use up the count.
            if (skipChars > 0)
            {
                skipChars--;
                return;
            }

            text.Append(c);
        }
    }
}
