// Stand-in for Aspose.Words (paid, can't be had here); this is not the real library. The document's nodes, each a
// view of one DocumentFormat.OpenXml element: paragraphs, runs, field marks, shapes and drawings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public enum NodeType { Any = 0, Document = 1, Paragraph = 8, Run = 21, FieldStart = 22, FieldSeparator = 23, FieldEnd = 24, Shape = 18, DrawingML = 19, Other = 99 }

    public class Node
    {
        internal Document Doc;
        internal OpenXmlElement Element;

        internal Node(Document doc, OpenXmlElement element)
        {
            Doc = doc;
            Element = element;
        }

        internal static NodeType TypeOf(OpenXmlElement e)
        {
            if (e is W.Paragraph) return NodeType.Paragraph;
            if (e is W.Run)
            {
                W.FieldChar fc = e.GetFirstChild<W.FieldChar>();
                if (fc != null && fc.FieldCharType != null)
                {
                    if (fc.FieldCharType.Value == W.FieldCharValues.Begin) return NodeType.FieldStart;
                    if (fc.FieldCharType.Value == W.FieldCharValues.Separate) return NodeType.FieldSeparator;
                    return NodeType.FieldEnd;
                }
                if (e.GetFirstChild<W.Drawing>() != null) return NodeType.DrawingML;
                if (e.GetFirstChild<W.Picture>() != null) return NodeType.Shape;
                return NodeType.Run;
            }
            return NodeType.Other;
        }

        internal static Node Wrap(Document doc, OpenXmlElement e)
        {
            if (e == null) return null;
            switch (TypeOf(e))
            {
                case NodeType.Paragraph: return new Paragraph(doc, e);
                case NodeType.Run: return new Run(doc, e);
                case NodeType.FieldStart: return new Fields.FieldStart(doc, e);
                case NodeType.FieldSeparator: return new Fields.FieldSeparator(doc, e);
                case NodeType.FieldEnd: return new Fields.FieldEnd(doc, e);
                // Tables, rows, cells and any other element come back as a plain Node of type
                // Other, while Aspose.Words gives each of these a node class and type of its own.
                default: return new Node(doc, e);
            }
        }

        public virtual NodeType NodeType { get { return TypeOf(Element); } }

        public Node NextSibling { get { return Wrap(Doc, Element.NextSibling()); } }

        public Node PreviousSibling { get { return Wrap(Doc, Element.PreviousSibling()); } }

        public void Remove()
        {
            Element.Remove();
        }

        public virtual string ToString(SaveFormat format)
        {
            StringBuilder sb = new StringBuilder();
            // The format is not read: every format gives the paragraphs' plain text, each ended by
            // a carriage return and line feed, while Aspose.Words renders the text in the format
            // asked.
            IEnumerable<W.Paragraph> paras = Element is W.Paragraph ? new[] { (W.Paragraph)Element } : Element.Descendants<W.Paragraph>();
            foreach (W.Paragraph p in paras)
                sb.Append(ParagraphText(p)).Append("\r\n");
            return sb.ToString();
        }

        /// <summary>The paragraph's text as shown: field results without their codes.</summary>
        internal static string ParagraphText(W.Paragraph p)
        {
            StringBuilder sb = new StringBuilder();
            Stack<bool> inCode = new Stack<bool>();
            foreach (OpenXmlElement e in p.Descendants())
            {
                W.FieldChar fc = e as W.FieldChar;
                if (fc != null && fc.FieldCharType != null)
                {
                    if (fc.FieldCharType.Value == W.FieldCharValues.Begin) inCode.Push(true);
                    else if (fc.FieldCharType.Value == W.FieldCharValues.Separate) { if (inCode.Count > 0) { inCode.Pop(); inCode.Push(false); } }
                    else if (inCode.Count > 0) inCode.Pop();
                }
                else if (e is W.Text && (inCode.Count == 0 || !inCode.Peek()))
                    sb.Append(((W.Text)e).Text);
                else if (e is W.TabChar && (inCode.Count == 0 || !inCode.Peek()))
                    sb.Append('\t');
            }
            return sb.ToString();
        }
    }

    public class CompositeNode : Node
    {
        internal CompositeNode(Document doc, OpenXmlElement element) : base(doc, element) { }

        public NodeCollection GetChildNodes(NodeType nodeType, bool isDeep)
        {
            // A document's element is its body, so its direct children here are paragraphs and
            // tables, while in Aspose.Words a document's children are sections and a shallow
            // search for paragraphs finds none.
            IEnumerable<OpenXmlElement> all = isDeep ? Element.Descendants() : Element.ChildElements;
            return new NodeCollection(all.Where(e => nodeType == NodeType.Any || TypeOf(e) == nodeType).Select(e => Wrap(Doc, e)).ToList());
        }
    }

    public class NodeCollection : IEnumerable
    {
        protected readonly List<Node> Items;

        internal NodeCollection(List<Node> items) { Items = items; }

        public int Count { get { return Items.Count; } }

        public Node this[int index] { get { return Items[index]; } }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class RunCollection : NodeCollection
    {
        internal RunCollection(List<Node> items) : base(items) { }

        public new Run this[int index] { get { return (Run)Items[index]; } }
    }

    public class Range
    {
        private readonly OpenXmlElement m_Element;

        internal Range(OpenXmlElement element) { m_Element = element; }

        public Fields.FieldCollection Fields
        {
            get
            {
                // Only the number of fields is kept, complex and simple ones together, while the
                // Aspose.Words collection also gives each field.
                int n = m_Element.Descendants<W.FieldChar>().Count(f => f.FieldCharType != null && f.FieldCharType.Value == W.FieldCharValues.Begin)
                    + m_Element.Descendants<W.SimpleField>().Count();
                return new Fields.FieldCollection(n);
            }
        }
    }

    public class Paragraph : CompositeNode
    {
        internal Paragraph(Document doc, OpenXmlElement element) : base(doc, element) { }

        public RunCollection Runs
        {
            get { return new RunCollection(Element.ChildElements.Where(e => TypeOf(e) == NodeType.Run).Select(e => Wrap(Doc, e)).ToList()); }
        }

        public Range Range { get { return new Range(Element); } }
    }

    public class Run : Node
    {
        internal Run(Document doc, OpenXmlElement element) : base(doc, element) { }

        /// <summary>The run's text; in a field's code, the code.</summary>
        public string Text
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (OpenXmlElement e in Element.ChildElements)
                {
                    if (e is W.Text) sb.Append(((W.Text)e).Text);
                    else if (e is W.FieldCode) sb.Append(((W.FieldCode)e).Text);
                    else if (e is W.TabChar) sb.Append('\t');
                }
                return sb.ToString();
            }
            set
            {
                bool code = Element.GetFirstChild<W.FieldCode>() != null;
                foreach (OpenXmlElement e in Element.ChildElements.Where(e => e is W.Text || e is W.FieldCode || e is W.TabChar || e is W.Break).ToList())
                    e.Remove();
                if (code)
                    Element.AppendChild(new W.FieldCode(value ?? "") { Space = SpaceProcessingModeValues.Preserve });
                else
                    Element.AppendChild(new W.Text(value ?? "") { Space = SpaceProcessingModeValues.Preserve });
            }
        }
    }
}

namespace Aspose.Words.Fields
{
    public enum FieldType { FieldNone = 0, FieldDocProperty = 85, FieldMergeField = 59, FieldOther = 1000 }

    public class FieldStart : Node
    {
        internal FieldStart(Document doc, OpenXmlElement element) : base(doc, element) { }

        /// <summary>The field's type, read from the first word of its code.</summary>
        public FieldType FieldType
        {
            get
            {
                string code = "";
                for (OpenXmlElement e = Element.NextSibling(); e != null && Node.TypeOf(e) == NodeType.Run; e = e.NextSibling())
                    code += string.Concat(e.Elements<W.FieldCode>().Select(c => c.Text));
                // Every code but these two gives FieldOther, while Aspose.Words has a value of its
                // own for most field types.
                string word = code.Trim().Split(' ')[0].ToUpperInvariant();
                if (word == "DOCPROPERTY") return FieldType.FieldDocProperty;
                if (word == "MERGEFIELD") return FieldType.FieldMergeField;
                return word.Length == 0 ? FieldType.FieldNone : FieldType.FieldOther;
            }
        }
    }

    public class FieldSeparator : Node
    {
        internal FieldSeparator(Document doc, OpenXmlElement element) : base(doc, element) { }
    }

    public class FieldEnd : Node
    {
        internal FieldEnd(Document doc, OpenXmlElement element) : base(doc, element) { }
    }

    public class FieldCollection
    {
        internal FieldCollection(int count) { Count = count; }
        public int Count { get; private set; }
    }
}

namespace Aspose.Words.Properties
{
    public class DocumentProperty
    {
        internal DocumentProperty(string name, object value) { Name = name; Value = value; }
        public string Name { get; private set; }
        public object Value { get; set; }
    }

    public class CustomDocumentProperties : IEnumerable
    {
        private readonly List<DocumentProperty> m_Items = new List<DocumentProperty>();

        public int Count { get { return m_Items.Count; } }

        /// <summary>The property of that name (names compare without case), or null.</summary>
        public DocumentProperty this[string name]
        {
            get { return m_Items.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public DocumentProperty Add(string name, object value)
        {
            DocumentProperty p = new DocumentProperty(name, value);
            m_Items.Add(p);
            return p;
        }

        public IEnumerator GetEnumerator() { return m_Items.ToArray().GetEnumerator(); }
    }
}
