/*
 * Converts between HTML and plain text with regular expressions. Html2PlainText folds source line
 * breaks into spaces, removes head, script and style blocks and every tag, and turns BR and
 * closing P, DIV, TR and LI tags into newlines. It also decodes a fixed set of entities.
 * PlainText2Html escapes the text and wraps each line in a Span followed by BR. Non-blank lines
 * first go through InsertTags, which wraps web and email addresses in placeholder markers. Both
 * methods return their input unchanged if any step throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Text;
using System.IO;


namespace Valraria.SharedUtilities
{
    [Guid("93D5EEE3-7FC7-4c12-A38B-6C50EE2C7588")]
    public class HtmlUtils : IHtmlUtils
    {
        private static List<TextRange> s_lstRanges = new List<TextRange>();

        public string Html2PlainText(string source)
        {
            try
            {
                string result = source;

                // Source line breaks are parked as a marker and later become single spaces,
                // because in HTML only tags, not raw newlines, break lines.
                result = source.Replace("\r\n", "PLACEHOLDERBREAK");
                result = System.Text.RegularExpressions.Regex.Replace(result, @"\n", "PLACEHOLDERBREAK", RegexOptions.IgnoreCase);

                // Spaces inside tag brackets are removed first so the literal tag patterns below
                // can match; e.g. "< / P >" becomes "</ P >", then "</ P>", then "</P>".
                result = System.Text.RegularExpressions.Regex.Replace(result, @"<\s+", "<", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"\s+>", ">", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"<\s*/\s*", "</", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"<head[^>]*>(.|\n)*?</head>", string.Empty, RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"<script[^>]*>(.|\n)*?</script>", string.Empty, RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"<style[^>]*>(.|\n)*?</style>", string.Empty, RegexOptions.IgnoreCase);

                // The parked source breaks become spaces, and the next step collapses runs of
                // spaces; e.g. "a\n\n  b" ends as "a b".
                result = result.Replace("PLACEHOLDERBREAK", " ");

                result = System.Text.RegularExpressions.Regex.Replace(result, @" {2,}", " ");

                // From here on the marker means a real line break, and it turns into "\n" only
                // after entity decoding.
                result = System.Text.RegularExpressions.Regex.Replace(result, @"<BR\s*/?>", "PLACEHOLDERBREAK", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"</P>", "PLACEHOLDERBREAK", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"</DIV>", "PLACEHOLDERBREAK", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"</TR>", "PLACEHOLDERBREAK", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"</LI>", "PLACEHOLDERBREAK", RegexOptions.IgnoreCase);

                // Removes every remaining tag; the lazy match stops at the first ">", so
                // "<b>x</b>" leaves "x".
                result = System.Text.RegularExpressions.Regex.Replace(result, @"<(.|\n)*?>", string.Empty, RegexOptions.IgnoreCase);

                result = System.Text.RegularExpressions.Regex.Replace(result, @" ", " ", RegexOptions.IgnoreCase);

                result = System.Text.RegularExpressions.Regex.Replace(result, @"&bull;", "*", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&#60;", "<", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&#62;", ">", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&apos;", "'", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&quot;", "\"", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&lt;", "<", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&gt;", ">", RegexOptions.IgnoreCase);
                // Runs after &lt; and &gt;, so "&amp;lt;" becomes "<" rather than staying as
                // "&lt;".
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&amp;", "&", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&copy;", "(c)", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&nbsp;", " ", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&ldquo;", "\"", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&rdquo;", "\"", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&#9;", "\t", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&emsp;", "\t", RegexOptions.IgnoreCase);
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&ndash;", "-", RegexOptions.IgnoreCase);
                // Drops any named entity not decoded above, such as "&eacute;". Numeric references
                // other than &#60;, &#62; and &#9; stay, because \w does not match "#".
                result = System.Text.RegularExpressions.Regex.Replace(result, @"&\w+;", string.Empty, RegexOptions.IgnoreCase);

                result = result.Replace("PLACEHOLDERBREAK", "\n");

                // Trim runs after the markers become newlines, so leading and trailing breaks that
                // came from tags are removed as well.
                result = result.Trim();

                return result;
            }
            catch
            {
                // Any exception returns the input as given, including the one a null source
                // causes.
                return source;
            }
        }

        /// <summary>
        /// Wraps each match of pattern in placeholder markers and returns the new text. ranges
        /// holds spans that this call or an earlier one already wrapped, in positions of the text
        /// being built, and matches that start inside a span are left as they are.
        /// </summary>
        private string ReplaceWithNoRegex(string source, string pattern, string prefix, TextRangeList ranges)
        {
            MatchCollection mc = Regex.Matches(source, pattern, RegexOptions.IgnoreCase);

            string returnVal = "";
            int currentPos = 0;

            foreach (Match m in mc)
            {
                // Source text before currentPos has already been copied into returnVal, so this
                // sum maps the match's source position to its position in the output.
                if (ranges.ContainsIndex(m.Index + returnVal.Length - currentPos))
                    continue;


                string val1 = m.Value;
                string val2 = prefix;

                if (prefix.Length > 0)
                    if(val1.StartsWith(prefix))
                        val2 = "";

                returnVal += source.Substring(currentPos, m.Index - currentPos);
                int wrapStart = returnVal.Length;
                returnVal = returnVal + "****Place Holder**** " + val2 + val1 + "*** End Place Holder ***" + val1 + "*END*";
                int growth = returnVal.Length - wrapStart - m.Length;

                currentPos = m.Index + m.Length;

                // Ranges are in positions of the returned text, so those after this wrap move by
                // its growth.
                foreach (TextRange range in ranges)
                {
                    if (range.start > wrapStart)
                    {
                        range.start += growth;
                        range.end += growth;
                    }
                }
                // The new span covers the whole wrap. Contains also counts its end, so a match
                // starting right after a wrap is skipped too.
                ranges.Add(new TextRange(wrapStart, returnVal.Length));
            }
            returnVal += source.Substring(currentPos);

            return returnVal;
        }

        /// <summary>
        /// Angle brackets and quotes are escaped, tabs become four &amp;nbsp;, and non-breaking
        /// spaces become &amp;nbsp;. Each line is then written as
        /// &lt;Span&gt;line&lt;/Span&gt;&lt;BR&gt;, and "&lt;/P&gt;" follows the last line.
        /// </summary>
        public string PlainText2Html(string text)
        {
            try
            {
                StringBuilder builder = new StringBuilder(text);

                builder.Replace("\r\n", "\n");

                builder.Replace("<", "&lt;");
                builder.Replace(">", "&gt;");
                builder.Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;");
                builder.Replace("\u00A0", "&nbsp;");
                builder.Replace("\"", "&quot;");


                StringWriter sb;

                StringReader sr = new StringReader(builder.ToString());

                // now convert line by line into a new writer
                
                // ps. multi-byte char handling is not done here

                sb = new StringWriter();

                String curLine;

                while (sr.Peek() > -1)
                {
                    curLine = sr.ReadLine();

                    // A whitespace-only line becomes &nbsp; so its Span is not empty; e.g.
                    // "a\n\nb" yields three Spans, and the middle one holds &nbsp;.
                    if (curLine.Trim().Length == 0)
                    {
                        curLine = @"&nbsp;";
                    }

                    else
                    {
                        curLine = InsertTags(curLine);
                    }

                    sb.Write(@"<Span>" + curLine + "</Span><BR>");
                }

                string result = @"";;

                result = result + sb.GetStringBuilder().ToString();

                result = result + @"</P>";

                return result;
            }
            catch (Exception)
            {
                // Any exception, including the one a null text causes, returns the input
                // unchanged.
                return text;
            }

        }

        private string InsertTags(string r)
        {

            // Two spaces become "&nbsp; " so HTML keeps the run; "    " gives "&nbsp; &nbsp; ".
            r = Regex.Replace(r, "  ", "&nbsp; ");

            string urlChars = @"(?:[\w\-\./:?=%#~+;,]|&(?!(?:quot|nbsp|gt|lt);))*";
            string emailChars = @"[\w\-\.]+";
            TextRangeList ranges = new TextRangeList();

            r = ReplaceWithNoRegex(r, @"(http|https|ftp)://" + urlChars, "", ranges);
            r = ReplaceWithNoRegex(r, @"www\." + urlChars, "http://", ranges);
            r = ReplaceWithNoRegex(r, @"ftp\." + urlChars, "ftp://", ranges);
            r = ReplaceWithNoRegex(r, @"[\w\-\.]+@" + emailChars, "mailto:", ranges);

            return r;
        }

        private class TextRange
        {
            public int start;
            public int end;

            public TextRange(int start, int end)
            {
                this.start = start;
                this.end = end;
            }

            public bool Contains(int index)
            {
                return index >= start && index <= end;
            }
        }

        private class TextRangeList : List<TextRange>
        {
            public bool ContainsIndex(int index)
            {
                foreach (TextRange range in this)
                {
                    if (range.Contains(index))
                        return true;
                }

                return false;
            }
        }
    }
}
