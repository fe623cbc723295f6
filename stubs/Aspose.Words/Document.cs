// Stand-in for Aspose.Words (paid, can't be had here); this is not the real library. A Word document loaded from a
// .docx package: the body is kept as a DocumentFormat.OpenXml element tree and written back into a copy of the
// package on Save. Only the members the Word add-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using CP = DocumentFormat.OpenXml.CustomProperties;
using VT = DocumentFormat.OpenXml.VariantTypes;

namespace Aspose.Words
{
    public enum SaveFormat { Unknown = 0, Docx = 20, Text = 70 }

    public enum LoadFormat { Unknown = 0, Doc = 10, Docx = 20, Rtf = 30, Text = 62 }

    /// <summary>Refuses every licence: this stand-in can verify none, so it runs as unlicensed.</summary>
    public class License
    {
        public void SetLicense(string licenseName)
        {
            // Only the path given is tried, and the call then throws even for a valid licence,
            // whereas Aspose.Words also looks beside its assembly and in embedded resources, and
            // accepts a valid licence.
            if (!File.Exists(licenseName))
                throw new FileNotFoundException("Cannot find license '" + licenseName + "'.", licenseName);
            throw new InvalidOperationException("The license is not valid for this product.");
        }
    }

    public class FileFormatInfo
    {
        internal FileFormatInfo(LoadFormat format) { LoadFormat = format; }
        public LoadFormat LoadFormat { get; private set; }
    }

    public static class FileFormatUtil
    {
        /// <summary>Tells the format by the file's signature; the stream's position is put back.</summary>
        public static FileFormatInfo DetectFileFormat(Stream stream)
        {
            long pos = stream.Position;
            byte[] head = new byte[5];
            int n = stream.Read(head, 0, head.Length);
            stream.Position = pos;
            LoadFormat f = LoadFormat.Text;
            // Any ZIP archive counts as Docx, any compound file as Doc and any other non-empty
            // stream as Text, while Aspose.Words looks inside the file and reports Unknown for
            // content it does not recognise.
            if (n >= 4 && head[0] == 'P' && head[1] == 'K' && head[2] == 3 && head[3] == 4) f = LoadFormat.Docx;
            else if (n >= 4 && head[0] == 0xD0 && head[1] == 0xCF && head[2] == 0x11 && head[3] == 0xE0) f = LoadFormat.Doc;
            else if (n >= 5 && Encoding.ASCII.GetString(head, 0, 5) == "{\\rtf") f = LoadFormat.Rtf;
            else if (n == 0) f = LoadFormat.Unknown;
            return new FileFormatInfo(f);
        }

        public static string LoadFormatToExtension(LoadFormat format)
        {
            switch (format)
            {
                case LoadFormat.Doc: return ".doc";
                case LoadFormat.Docx: return ".docx";
                case LoadFormat.Rtf: return ".rtf";
                case LoadFormat.Text: return ".txt";
                default: throw new ArgumentException("Unknown load format.");
            }
        }
    }

    public class SectionCollection
    {
        internal SectionCollection(int count) { Count = count; }
        public int Count { get; private set; }
    }

    public class Document : CompositeNode
    {
        private readonly byte[] m_Package;
        internal readonly W.Document Xml;
        private readonly Properties.CustomDocumentProperties m_Props = new Properties.CustomDocumentProperties();

        public Document(string fileName) : this(File.ReadAllBytes(fileName)) { }

        public Document(Stream stream) : this(ReadAll(stream)) { }

        /// <summary>
        /// Only a .docx package opens here, while Aspose.Words also loads Doc, Rtf and Text files;
        /// those fail when the package is opened.
        /// </summary>
        private Document(byte[] package) : base(null, null)
        {
            m_Package = package;
            using (MemoryStream ms = new MemoryStream(package, false))
            using (WordprocessingDocument pkg = WordprocessingDocument.Open(ms, false))
            {
                Xml = (W.Document)pkg.MainDocumentPart.Document.CloneNode(true);
                // Each custom property is read as its text, so numbers, dates and booleans come
                // back as strings, and ToPackage writes them all as strings, while Aspose.Words
                // keeps their types.
                if (pkg.CustomFilePropertiesPart != null && pkg.CustomFilePropertiesPart.Properties != null)
                    foreach (CP.CustomDocumentProperty p in pkg.CustomFilePropertiesPart.Properties.Elements<CP.CustomDocumentProperty>())
                        m_Props.Add(p.Name, p.InnerText);
            }
            Element = Xml.Body ?? Xml.AppendChild(new W.Body());
            Doc = this;
        }

        private static byte[] ReadAll(Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            return ms.ToArray();
        }

        public override NodeType NodeType { get { return NodeType.Document; } }

        public Properties.CustomDocumentProperties CustomDocumentProperties { get { return m_Props; } }

        public SectionCollection Sections
        {
            get
            {
                int n = Element.Descendants<W.SectionProperties>().Count();
                return new SectionCollection(Math.Max(n, Element.HasChildren ? 1 : 0));
            }
        }

        public Document Clone()
        {
            return new Document(ToPackage());
        }

        public void Save(string fileName)
        {
            // Any name not ending in .txt is written as a .docx package, while Aspose.Words picks
            // the format, such as PDF or HTML, from the extension.
            Save(fileName, fileName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) ? SaveFormat.Text : SaveFormat.Docx);
        }

        public void Save(string fileName, SaveFormat format)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                Save(fs, format);
        }

        public void Save(Stream stream, SaveFormat format)
        {
            byte[] data = format == SaveFormat.Text ? Encoding.UTF8.GetBytes(ToString(SaveFormat.Text)) : ToPackage();
            stream.Write(data, 0, data.Length);
        }

        /// <summary>A copy of the loaded package with this body and these custom properties.</summary>
        private byte[] ToPackage()
        {
            MemoryStream ms = new MemoryStream();
            ms.Write(m_Package, 0, m_Package.Length);
            using (WordprocessingDocument pkg = WordprocessingDocument.Open(ms, true))
            {
                pkg.MainDocumentPart.Document = (W.Document)Xml.CloneNode(true);
                if (pkg.CustomFilePropertiesPart != null)
                    pkg.DeletePart(pkg.CustomFilePropertiesPart);
                if (m_Props.Count > 0)
                {
                    CustomFilePropertiesPart part = pkg.AddCustomFilePropertiesPart();
                    part.Properties = new CP.Properties();
                    int id = 2;
                    foreach (Properties.DocumentProperty p in m_Props)
                        part.Properties.AppendChild(new CP.CustomDocumentProperty(new VT.VTLPWSTR(Convert.ToString(p.Value)))
                        {
                            // The format id of user-defined properties, as the file format defines it.
                            FormatId = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}",
                            PropertyId = id++,
                            Name = p.Name
                        });
                }
            }
            return ms.ToArray();
        }

        /// <summary>Sets the result of every DOCPROPERTY field to the value of the property it names.</summary>
        public void UpdateFields()
        {
            foreach (W.FieldChar begin in Element.Descendants<W.FieldChar>().Where(f => f.FieldCharType != null && f.FieldCharType.Value == W.FieldCharValues.Begin).ToList())
            {
                W.Run beginRun = begin.Parent as W.Run;
                if (beginRun == null)
                    continue;
                string code = "";
                W.Run separate = null, end = null;
                List<W.Run> result = new List<W.Run>();
                for (OpenXmlElement e = beginRun.NextSibling(); e != null; e = e.NextSibling())
                {
                    W.Run r = e as W.Run;
                    if (r == null)
                        continue;
                    NodeType type = Node.TypeOf(r);
                    if (type == NodeType.FieldSeparator) { separate = r; continue; }
                    if (type == NodeType.FieldEnd) { end = r; break; }
                    if (separate == null)
                        code += string.Concat(r.Elements<W.FieldCode>().Select(c => c.Text));
                    else
                        result.Add(r);
                }
                string[] words = code.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (end == null || words.Length < 2 || !words[0].Equals("DOCPROPERTY", StringComparison.OrdinalIgnoreCase))
                    continue;
                Properties.DocumentProperty prop = m_Props[words[1].Trim('"')];
                string value = prop == null ? "Error! Unknown document property name." : Convert.ToString(prop.Value);
                if (separate == null)
                {
                    separate = new W.Run(new W.FieldChar { FieldCharType = W.FieldCharValues.Separate });
                    end.InsertBeforeSelf(separate);
                }
                if (result.Count == 0)
                {
                    W.Run r = new W.Run();
                    end.InsertBeforeSelf(r);
                    result.Add(r);
                }
                for (int i = 0; i < result.Count; i++)
                    new Run(this, result[i]).Text = i == 0 ? value : "";
            }
        }
    }
}
