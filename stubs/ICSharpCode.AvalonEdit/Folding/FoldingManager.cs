// Stand-in for AvalonEdit's folding (the package is not served here): the manager keeps the
// foldings its strategy computes; the stand-in editor draws no folding margin.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Folding
{
    public class NewFolding
    {
        public NewFolding(int start, int end)
        {
            StartOffset = start;
            EndOffset = end;
        }

        public int StartOffset { get; }

        public int EndOffset { get; }

        public string Name { get; set; }
    }

    public class FoldingManager
    {
        private List<NewFolding> _foldings = new List<NewFolding>();

        private FoldingManager(TextDocument document)
        {
            Document = document;
        }

        public TextDocument Document { get; }

        public static FoldingManager Install(TextArea textArea)
        {
            if (textArea == null)
            {
                throw new ArgumentNullException(nameof(textArea));
            }
            return new FoldingManager(textArea.Document);
        }

        public static void Uninstall(FoldingManager manager)
        {
            if (manager == null)
            {
                throw new ArgumentNullException(nameof(manager));
            }
            manager._foldings.Clear();
        }

        public void UpdateFoldings(IEnumerable<NewFolding> newFoldings, int firstErrorOffset)
        {
            var list = newFoldings.ToList();
            // As in AvalonEdit, foldings after a parse error keep their old state.
            if (firstErrorOffset >= 0)
            {
                list.AddRange(_foldings.Where(f => f.StartOffset >= firstErrorOffset && !list.Any(n => n.StartOffset == f.StartOffset)));
            }
            _foldings = list.OrderBy(f => f.StartOffset).ToList();
        }
    }

    /// <summary>Folds every XML element that spans more than one line.</summary>
    public class XmlFoldingStrategy
    {
        public void UpdateFoldings(FoldingManager manager, TextDocument document)
        {
            var foldings = CreateNewFoldings(document, out int firstErrorOffset);
            manager.UpdateFoldings(foldings, firstErrorOffset);
        }

        public IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset)
        {
            var foldings = new List<NewFolding>();
            var open = new Stack<(int Offset, int Line, string Name)>();
            firstErrorOffset = -1;
            var reader = XmlReader.Create(new System.IO.StringReader(document.Text), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore });
            var info = (IXmlLineInfo)reader;
            try
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                    {
                        // LinePosition points after the '<'.
                        open.Push((document.GetOffset(info.LineNumber, info.LinePosition - 1), info.LineNumber, reader.Name));
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement && open.Count > 0)
                    {
                        var start = open.Pop();
                        if (info.LineNumber > start.Line)
                        {
                            int end = document.GetOffset(info.LineNumber, info.LinePosition + reader.Name.Length + 1);
                            foldings.Add(new NewFolding(start.Offset, end) { Name = "<" + start.Name + ">" });
                        }
                    }
                }
            }
            catch (XmlException ex)
            {
                firstErrorOffset = document.GetOffset(ex.LineNumber, ex.LinePosition);
            }
            return foldings.OrderBy(f => f.StartOffset).ToList();
        }
    }
}
