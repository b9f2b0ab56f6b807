// Stand-in for AvalonEdit's XSHD loader (the package is not served here): reads the definition's
// name from the root SyntaxDefinition element. The colouring rules are not loaded, as the stand-in
// editor does not colour text.
using System;
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            reader.MoveToContent();
            if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "SyntaxDefinition")
            {
                throw new XmlException("Expected a SyntaxDefinition root element, found '" + reader.LocalName + "'.");
            }

            return new XshdHighlightingDefinition(reader.GetAttribute("name"));
        }

        private sealed class XshdHighlightingDefinition : IHighlightingDefinition
        {
            public XshdHighlightingDefinition(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public override string ToString() => Name;
        }
    }
}
