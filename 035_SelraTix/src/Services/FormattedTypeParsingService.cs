/*
 * Parses formatted text in which bracketed expressions stand for resolved values, giving either
 * the expanded string or the rows it references. `FillFormattedText` builds a tree: plain
 * characters become letters, and each top-level bracket pair becomes a nested group. That group
 * holds an expression for the bracket's whole inside, followed by the groups the recursion adds
 * for brackets nested within it. `GetText` and `GetRows` then walk this tree, and each expression
 * queries the delegating resolver. Each public call builds a fresh tree.
 */
using System.Collections.Generic;
using System.Linq;

using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.UI.FileEditor;

namespace SelraTix.Services
{
    public class FormattedTypeParsingService : IFormattedTypeParsingService
    {
        private readonly IFormattedExpressionResolver _delegatingFormattedExpressionResolver;



        public FormattedTypeParsingService()
        {
            _delegatingFormattedExpressionResolver = new DelegatingFormattedExpressionResolver();
        }



        /// <summary>
        /// For example, "Hello [ProductName]!" becomes the letters of "Hello ", then the resolved
        /// property value, then "!".
        /// </summary>
        public string Parse(string formattedText)
        {
            FormattedText formattedTextDel = new FormattedText();
            FillFormattedText(formattedTextDel, _delegatingFormattedExpressionResolver, formattedText, false);
            return formattedTextDel.GetText();
        }



        public IEnumerable<MsiDataRow> FindRows(string formattedText)
        {
            FormattedText formattedTextDel = new FormattedText();
            FillFormattedText(formattedTextDel, _delegatingFormattedExpressionResolver, formattedText, false);
            return formattedTextDel.GetRows();
        }



        /// <summary>
        /// When `recursivlyCalled` is true, plain characters are skipped, so inside a bracket only
        /// nested bracket expressions are recorded. Tracing "[A[B]]": the outer group gets an
        /// expression for "A[B]" and a group for "B", its text is "A[B]" resolved, and its rows are
        /// those of "A[B]" and "B".
        /// </summary>
        private void FillFormattedText(FormattedText formattedTextDel, IFormattedExpressionResolver formattedExpressionResolver, string formattedText, bool recursivlyCalled)
        {
            for (int i = 0; i < formattedText.Length; ++i)
            {
                string textAtI = formattedText[i].ToString();
                if ("[".Equals(textAtI))
                {
                    int leftBracketIdx = i;
                    int rightBracketIdx = FindEnclosingBracket(leftBracketIdx, formattedText);
                    // A "[" with no matching "]" is kept as a literal character; for "[[a]" the
                    // first "[" stays as a letter and "a" becomes an expression.
                    if ((leftBracketIdx != -1) && (rightBracketIdx != -1))
                    {
                        // For brackets at indices 6 and 18, the length is 11: exactly the
                        // characters strictly between them.
                        int subStringLength = rightBracketIdx - leftBracketIdx - 1;
                        string subString = formattedText.Substring(leftBracketIdx + 1, subStringLength);

                        FormattedTextExpression formattedTextExpression = new FormattedTextExpression(subString, formattedExpressionResolver);
                        FormattedText formattedTextRecursiv = new FormattedText();
                        formattedTextRecursiv.Elements.Add(formattedTextExpression);
                        formattedTextDel.Elements.Add(formattedTextRecursiv);
                        // The recursion adds nested brackets as further elements, so their rows
                        // are combined with the outer expression's; the text is the outer one's alone.
                        FillFormattedText(formattedTextRecursiv, formattedExpressionResolver, subString, true);
                        // Jumps to the closing bracket; the loop's ++i then resumes just after it,
                        // so the bracket's contents are not scanned again as plain text.
                        i = rightBracketIdx;
                    }
                    else
                    {
                        formattedTextDel.Elements.Add(new FormattedTextLetter(textAtI));
                    }
                }
                else
                {
                    if (!recursivlyCalled)
                    {
                        formattedTextDel.Elements.Add(new FormattedTextLetter(textAtI));
                    }
                }
            }
        }



        /// <summary>
        /// Counts nesting depth to find the "]" that closes the "[" at `leftBracketIdx`, returning
        /// -1 if the text ends first. In "[a[b]c]" starting at 0, the "[" at 2 raises the depth to
        /// 1, the "]" at 4 lowers it to 0, and the "]" at 6 is returned.
        /// </summary>
        private int FindEnclosingBracket(int leftBracketIdx, string formattedValue)
        {
            int subBrackets = 0;
            for (int i = leftBracketIdx + 1; i < formattedValue.Length; ++i)
            {
                string textAtI = formattedValue[i].ToString();
                if ("[".Equals(textAtI))
                {
                    subBrackets++;
                }
                else if ("]".Equals(textAtI))
                {
                    if (subBrackets == 0)
                    {
                        return i;
                    }
                    subBrackets--;
                }
            }
            return -1;
        }



        /// <summary>
        /// A sequence of elements. Its text concatenates elements up to and including the first
        /// expression, while its rows gather rows from every element at every depth.
        /// </summary>
        private class FormattedText : IFormattedTextElement
        {
            public FormattedText()
            {
                Elements = new List<IFormattedTextElement>();
            }



            public List<IFormattedTextElement> Elements { get; set; }



            /// <summary>
            /// Recursing through nested groups flattens their rows into one list, in element order.
            /// </summary>
            public IEnumerable<MsiDataRow> GetRows()
            {
                List<MsiDataRow> rows = new List<MsiDataRow>();
                foreach (IFormattedTextElement element in Elements)
                {
                    rows.AddRange(element.GetRows());
                }
                return rows;
            }



            public string GetText()
            {
                string text = string.Empty;
                foreach (IFormattedTextElement element in Elements)
                {
                    text = text + element.GetText();
                    if (element is FormattedTextExpression)
                    {
                        // Nested brackets after a bracket's own expression add rows, not text.
                        break;
                    }
                }
                return text;
            }
        }



        /// <summary>
        /// A single literal character, which contributes its text and no rows.
        /// </summary>
        private class FormattedTextLetter : IFormattedTextElement
        {
            private readonly string _text;
            public FormattedTextLetter(string text)
            {
                _text = text;
            }



            public IEnumerable<MsiDataRow> GetRows()
            {
                return Enumerable.Empty<MsiDataRow>();
            }



            public string GetText()
            {
                return _text;
            }
        }



        /// <summary>
        /// Holds the raw bracket contents and queries the resolver each time `GetText` or `GetRows`
        /// is called, so results reflect the database at that moment.
        /// </summary>
        private class FormattedTextExpression : IFormattedTextElement
        {
            private readonly string _text;
            private readonly IFormattedExpressionResolver _formattedExpressionResolver;



            public FormattedTextExpression(string text, IFormattedExpressionResolver formattedExpressionResolver)
            {
                _text = text;
                _formattedExpressionResolver = formattedExpressionResolver;
            }



            public string GetText()
            {
                return _formattedExpressionResolver.ResolveText(_text);
            }



            public IEnumerable<MsiDataRow> GetRows()
            {
                List<MsiDataRow> rows = new List<MsiDataRow>();
                // A null row contributes nothing, leaving the list empty.
                MsiDataRow? msiRow = _formattedExpressionResolver.ResolveRow(_text);
                if (msiRow != null)
                {
                    rows.Add(msiRow);
                }
                return rows;
            }
        }



        private interface IFormattedTextElement
        {
            string GetText();
            IEnumerable<MsiDataRow> GetRows();
        }
    }
}
