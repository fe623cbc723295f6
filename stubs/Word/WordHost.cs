// Stand-in for the Word host (Microsoft.Office.Interop.Word); this is not the real program. A plain in-process Word
// that lets the add-in run: documents are DocumentFormat.OpenXml trees, opened from and saved to .docx files, with
// a selection (an insertion point), fields, custom properties, tables, envelopes and a comma-separated mail merge.
// Word's own dialogs (mailing label, envelope) answer as if OK was pressed with the first choice; PrintOut writes
// the document's text to a file in PrintFolder instead of a printer. Switching the active document deactivates the old
// window and activates the new (WindowDeactivate/WindowActivate); Product sets the version that ProductCode() reports.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Core;
using W = DocumentFormat.OpenXml.Wordprocessing;
using CP = DocumentFormat.OpenXml.CustomProperties;
using VT = DocumentFormat.OpenXml.VariantTypes;

namespace Microsoft.Office.Interop.Word
{
    public class ApplicationClass : Application
    {
        internal readonly DocumentsClass Docs;
        private int m_Printed;

        public ApplicationClass()
        {
            Docs = new DocumentsClass(this);
            CommandBars = new CommandBarsClass();
            Dialogs = new DialogsClass(this);
            WordBasic = new WordBasicClass(this);
            ScreenUpdating = true;
            ActivePrinter = "";
            Product = "{00000000-0000-0000-0000-000000000000}";
            UserAddress = "";
            PrintFolder = Path.GetTempPath();
        }

        public Document ActiveDocument { get { return Docs.Active; } }
        public string ActivePrinter { get; set; }
        public CommandBars CommandBars { get; private set; }
        public Dialogs Dialogs { get; private set; }
        public Documents Documents { get { return Docs; } }
        public bool ScreenUpdating { get; set; }
        public string UserAddress { get; set; }
        public object WordBasic { get; private set; }

        /// <summary>Where PrintOut writes the printed text (stand-in only).</summary>
        public string PrintFolder { get; set; }

        /// <summary>
        /// What ProductCode() answers (stand-in only): the add-in reads the first digit of its fourth part, 1 for Word
        /// 2003 (toolbar, no ribbon). The default is a newer Word.
        /// </summary>
        public string Product { get; set; }

        /// <summary>
        /// ProductCode gives back whatever Product holds in this stub, while Word reports the code
        /// of the product that is actually installed.
        /// </summary>
        public string ProductCode()
        {
            return Product;
        }

        public event ApplicationEvents4_WindowActivateEventHandler WindowActivate;
        public event ApplicationEvents4_WindowDeactivateEventHandler WindowDeactivate;

        /// <summary>The window of one document gives way to another's (either may be none).</summary>
        internal void SwitchWindow(DocumentClass from, DocumentClass to)
        {
            if (from != null && WindowDeactivate != null)
                WindowDeactivate(from, from.ActiveWindow);
            if (to != null && WindowActivate != null)
                WindowActivate(to, to.ActiveWindow);
        }

        internal string NextPrintFile(string name)
        {
            Directory.CreateDirectory(PrintFolder);
            return Path.Combine(PrintFolder, Path.GetFileNameWithoutExtension(name) + "-" + (++m_Printed) + ".txt");
        }
    }

    public class DocumentsClass : Documents
    {
        private readonly ApplicationClass m_App;
        internal readonly List<DocumentClass> Items = new List<DocumentClass>();
        private DocumentClass m_Active;
        private int m_Count;

        /// <summary>The document whose window is active; a change deactivates the old window and activates the new.</summary>
        internal DocumentClass Active
        {
            get { return m_Active; }
            set
            {
                DocumentClass old = m_Active;
                m_Active = value;
                if (old != value)
                    m_App.SwitchWindow(old, value);
            }
        }

        internal DocumentsClass(ApplicationClass app) { m_App = app; }

        public int Count { get { return Items.Count; } }

        /// <summary>
        /// When no open document has a matching name, this stub returns null. Word instead raises
        /// an error that the requested member of the collection does not exist.
        /// </summary>
        public Document this[object Index]
        {
            get { return Index is string ? Items.Find(d => d.Name == (string)Index || d.FullName == (string)Index) : Items[Convert.ToInt32(Index) - 1]; }
        }

        public IEnumerator GetEnumerator() { return Items.ToArray().GetEnumerator(); }

        internal DocumentClass Add(DocumentClass doc)
        {
            Items.Add(doc);
            Active = doc;
            return doc;
        }

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            // Template, NewTemplate, DocumentType and Visible are ignored here, so every new
            // document starts as a single empty paragraph. Word bases the new document on the
            // given template.
            return Add(new DocumentClass(m_App, null, "Document" + (++m_Count)));
        }

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string path = Path.GetFullPath((string)FileName);
            DocumentClass open = Items.Find(d => d.FullName == path);
            if (open != null)
            {
                Active = open;
                return open;
            }
            if (!File.Exists(path))
                throw new COMException("Sorry, we couldn't find your file: " + path);
            return Add(new DocumentClass(m_App, path, null));
        }

        internal void Remove(DocumentClass doc)
        {
            Items.Remove(doc);
            if (Active == doc)
                Active = Items.LastOrDefault();
        }
    }

    public class DocumentClass : Document
    {
        internal readonly ApplicationClass App;
        internal W.Document Xml;
        internal readonly DocumentPropertiesClass Props = new DocumentPropertiesClass();
        internal readonly SelectionClass Sel;
        private string m_Path;
        private readonly string m_Name;
        private readonly WindowClass m_Window;
        private readonly EnvelopeClass m_Envelope;
        private readonly MailMergeClass m_MailMerge;
        private readonly PageSetupClass m_PageSetup = new PageSetupClass();

        /// <summary>A new empty document (path null), or the .docx file at path.</summary>
        public DocumentClass(ApplicationClass app, string path, string name)
        {
            App = app;
            m_Name = name;
            if (path == null)
            {
                Xml = new W.Document(new W.Body(new W.Paragraph()));
            }
            else
            {
                using (WordprocessingDocument pkg = WordprocessingDocument.Open(path, false))
                {
                    Xml = (W.Document)pkg.MainDocumentPart.Document.CloneNode(true);
                    if (pkg.CustomFilePropertiesPart != null && pkg.CustomFilePropertiesPart.Properties != null)
                        foreach (CP.CustomDocumentProperty p in pkg.CustomFilePropertiesPart.Properties.Elements<CP.CustomDocumentProperty>())
                            Props.Add(p.Name, false, MsoDocProperties.msoPropertyTypeString, p.InnerText);
                }
                m_Path = path;
            }
            if (Body.Elements<W.Paragraph>().FirstOrDefault() == null)
                Body.AppendChild(new W.Paragraph());
            W.Paragraph first = Body.Descendants<W.Paragraph>().First();
            Sel = new SelectionClass(this, first, Dom.MinIndex(first));
            m_Window = new WindowClass(Sel);
            m_Envelope = new EnvelopeClass(this);
            m_MailMerge = new MailMergeClass(this);
            Saved = true;
        }

        internal W.Body Body { get { return Xml.Body; } }

        internal void Touch() { Saved = false; }

        public void Activate() { App.Docs.Active = this; }
        public Window ActiveWindow { get { return m_Window; } }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            // This stub saves only when SaveChanges is the bool true. Word also accepts
            // WdSaveOptions values, and prompts when the argument is missing and there are unsaved
            // changes. A document that has never been saved is closed without saving here, where
            // Word would ask for a file name.
            if (SaveChanges is bool && (bool)SaveChanges && m_Path != null)
                Write(m_Path);
            App.Docs.Remove(this);
        }

        public bool InPrintPreview { get; private set; }
        public void ClosePrintPreview() { InPrintPreview = false; }
        public void PrintPreview() { InPrintPreview = true; }
        public object CustomDocumentProperties { get { return Props; } }
        public Envelope Envelope { get { return m_Envelope; } }
        public Fields Fields { get { return new FieldsClass(this); } }
        public string FullName { get { return m_Path ?? m_Name; } }
        public MailMerge MailMerge { get { return m_MailMerge; } }
        public string Name { get { return m_Path != null ? Path.GetFileName(m_Path) : m_Name; } }
        public PageSetup PageSetup { get { return m_PageSetup; } }
        public Paragraphs Paragraphs { get { return new ParagraphsClass(this); } }
        public Tables Tables { get { return new TablesClass(this); } }
        public Words Words { get { return new WordsClass(this); } }
        public bool Saved { get; set; }
        /// <summary>
        /// The empty body leaves the document as it is, whereas Word removes the document's
        /// protection.
        /// </summary>
        public void Unprotect(ref object Password) { }

        /// <summary>The document's text, paragraphs ending in a line break.</summary>
        public string Text
        {
            get
            {
                // A paragraph that only ends a section shows as a section break.
                return string.Concat(Body.Descendants<W.Paragraph>().Select(p => p.ParagraphProperties != null
                    && p.ParagraphProperties.SectionProperties != null && !p.Elements<W.Run>().Any() ? "\f" : Dom.Text(p) + "\r\n"));
            }
        }

        public void PrintOut(ref object Background, ref object Append, ref object Range, ref object OutputFileName, ref object From,
            ref object To, ref object Item, ref object Copies, ref object Pages, ref object PageType, ref object PrintToFile,
            ref object Collate, ref object ActivePrinterMacGX, ref object ManualDuplexPrint, ref object PrintZoomColumn,
            ref object PrintZoomRow, ref object PrintZoomPaperWidth, ref object PrintZoomPaperHeight)
        {
            // Every argument other than OutputFileName is ignored here, including Copies, Range
            // and PrintToFile. Only the plain text is written, with no layout.
            string file = OutputFileName as string ?? App.NextPrintFile(Name);
            File.WriteAllText(file, Text);
        }

        public void Save()
        {
            if (m_Path == null)
                throw new COMException("The document has not been saved yet: use SaveAs.");
            Write(m_Path);
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            string path = FileName as string ?? FullName;
            // Word adds the format's extension to a name that has none.
            if (Path.GetExtension(path).Length == 0)
                path += ".docx";
            // FileFormat is ignored and a .docx package is always written, even under another
            // extension. Word saves in the requested format.
            Write(Path.GetFullPath(path));
        }

        private void Write(string path)
        {
            using (WordprocessingDocument pkg = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                pkg.AddMainDocumentPart().Document = (W.Document)Xml.CloneNode(true);
                if (Props.Count > 0)
                {
                    CustomFilePropertiesPart part = pkg.AddCustomFilePropertiesPart();
                    part.Properties = new CP.Properties();
                    int id = 2;
                    foreach (DocumentProperty p in Props)
                        part.Properties.AppendChild(new CP.CustomDocumentProperty(new VT.VTLPWSTR(Convert.ToString(p.Value)))
                        {
                            // The format id of user-defined properties, as the file format defines it.
                            FormatId = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}",
                            PropertyId = id++,
                            Name = p.Name
                        });
                }
            }
            m_Path = path;
            Saved = true;
        }

        /// <summary>Word's mailing-label dialog, answered OK with a 3 by 10 sheet: the label table, the insertion point in its first label.</summary>
        internal void InsertLabelTable()
        {
            W.Table table = new W.Table(new W.TableProperties(), new W.TableGrid());
            for (int c = 0; c < 3; c++)
                table.TableGrid.AppendChild(new W.GridColumn { Width = "3780" });
            for (int r = 0; r < 10; r++)
            {
                W.TableRow row = new W.TableRow(new W.TableRowProperties(new W.TableRowHeight { Val = 1440 }));
                for (int c = 0; c < 3; c++)
                    row.AppendChild(new W.TableCell(new W.TableCellProperties(new W.TableCellWidth { Width = "3780" }), new W.Paragraph()));
                table.AppendChild(row);
            }
            Body.InsertAt(table, 0);
            W.Paragraph p = table.Descendants<W.Paragraph>().First();
            Sel.P = p;
            Sel.Index = Dom.MinIndex(p);
            Touch();
        }
    }

    /// <summary>Helpers on the OpenXml tree.</summary>
    internal static class Dom
    {
        internal static int MinIndex(W.Paragraph p)
        {
            return p.GetFirstChild<W.ParagraphProperties>() != null ? 1 : 0;
        }

        internal static void InsertAt(W.Paragraph p, int index, OpenXmlElement e)
        {
            if (index >= p.ChildElements.Count)
                p.AppendChild(e);
            else
                p.InsertAt(e, index);
        }

        internal static W.Run TextRun(string text)
        {
            return new W.Run(new W.Text(text ?? "") { Space = SpaceProcessingModeValues.Preserve });
        }

        internal static W.Run Mark(W.FieldCharValues type)
        {
            return new W.Run(new W.FieldChar { FieldCharType = type });
        }

        internal static W.FieldCharValues? MarkOf(OpenXmlElement e)
        {
            W.FieldChar fc = e == null ? null : e.GetFirstChild<W.FieldChar>();
            return fc != null && fc.FieldCharType != null ? fc.FieldCharType.Value : (W.FieldCharValues?)null;
        }

        /// <summary>The text shown: field results without their codes.</summary>
        internal static string Text(OpenXmlElement p)
        {
            StringBuilder sb = new StringBuilder();
            int inCode = 0;
            foreach (OpenXmlElement e in p.Descendants())
            {
                W.FieldChar fc = e as W.FieldChar;
                W.FieldCharValues? m = fc != null && fc.FieldCharType != null ? fc.FieldCharType.Value : (W.FieldCharValues?)null;
                if (m == W.FieldCharValues.Begin) inCode++;
                else if (m == W.FieldCharValues.Separate) inCode--;
                else if (e is W.Text && inCode == 0) sb.Append(((W.Text)e).Text);
                else if (e is W.TabChar && inCode == 0) sb.Append('\t');
            }
            return sb.ToString();
        }

        /// <summary>The runs of the field that begins at begin: its code text, result runs and end mark.</summary>
        internal static string FieldParts(W.Run begin, out List<W.Run> result, out W.Run separate, out W.Run end)
        {
            string code = "";
            result = new List<W.Run>();
            separate = end = null;
            for (OpenXmlElement e = begin.NextSibling(); e != null; e = e.NextSibling())
            {
                W.FieldCharValues? m = MarkOf(e);
                if (m == W.FieldCharValues.Separate) separate = (W.Run)e;
                else if (m == W.FieldCharValues.End) { end = (W.Run)e; break; }
                else if (separate == null) code += string.Concat(e.Elements<W.FieldCode>().Select(c => c.Text));
                else if (e is W.Run) result.Add((W.Run)e);
            }
            return code;
        }

        /// <summary>Paragraphs holding the lines of text, with the first one's paragraph properties.</summary>
        internal static List<W.Paragraph> Lines(string text, W.ParagraphProperties props)
        {
            List<W.Paragraph> list = new List<W.Paragraph>();
            foreach (string line in (text ?? "").Replace("\r\n", "\r").Replace('\n', '\r').Split('\r'))
            {
                W.Paragraph p = new W.Paragraph();
                if (props != null)
                {
                    W.ParagraphProperties pp = (W.ParagraphProperties)props.CloneNode(true);
                    pp.RemoveAllChildren<W.SectionProperties>();
                    p.AppendChild(pp);
                }
                if (line.Length > 0)
                    p.AppendChild(TextRun(line));
                list.Add(p);
            }
            return list;
        }

        internal static W.Paragraph SectionBreak(WdBreakType type)
        {
            return new W.Paragraph(new W.ParagraphProperties(new W.SectionProperties(new W.SectionType
            {
                Val = type == WdBreakType.wdSectionBreakContinuous ? W.SectionMarkValues.Continuous : W.SectionMarkValues.NextPage
            })));
        }
    }

    /// <summary>
    /// A range: either an insertion point (a paragraph and a child index) or a list of elements (paragraphs, a cell,
    /// a table, a field's code runs) that it shares with its owner.
    /// </summary>
    public class RangeClass : Range
    {
        internal readonly DocumentClass Doc;
        internal W.Paragraph P;
        internal int Index;
        internal readonly List<OpenXmlElement> Els;
        private int m_After = -1;
        private WdParagraphAlignment m_Alignment;

        internal RangeClass(DocumentClass doc, W.Paragraph p, int index) { Doc = doc; P = p; Index = index; }
        internal RangeClass(DocumentClass doc, List<OpenXmlElement> els) { Doc = doc; Els = els; }
        internal RangeClass(DocumentClass doc, OpenXmlElement el) : this(doc, new List<OpenXmlElement> { el }) { }

        internal List<W.Paragraph> Paragraphs()
        {
            if (Els == null)
                return new List<W.Paragraph> { P };
            return Els.SelectMany(e => e is W.Paragraph ? new[] { (W.Paragraph)e } : e.Descendants<W.Paragraph>()).ToList();
        }

        public string Text
        {
            get
            {
                if (Els == null)
                    return "";
                if (Els.All(e => e is W.Run))
                    return string.Concat(Els.Select(e => string.Concat(e.Elements<W.FieldCode>().Select(c => c.Text)) + Dom.Text(e)));
                return string.Join("\r", Paragraphs().Select(Dom.Text));
            }
            set
            {
                Doc.Touch();
                if (Els == null)
                {
                    Dom.InsertAt(P, Index, Dom.TextRun(value));
                    m_After = Index + 1;
                    End = Start + (value ?? "").Length;
                    return;
                }
                List<W.Paragraph> old = Paragraphs();
                List<W.Paragraph> lines = Dom.Lines(value, old[0].ParagraphProperties);
                foreach (W.Paragraph p in lines)
                    old[0].InsertBeforeSelf(p);
                foreach (W.Paragraph p in old)
                    p.Remove();
                if (Els.All(e => e is W.Paragraph))
                {
                    Els.Clear();
                    Els.AddRange(lines);
                }
            }
        }

        /// <summary>
        /// Start and End are plain stored numbers in this stub. Setting them neither moves nor
        /// resizes the range, unlike Word, where they are character positions in the document.
        /// </summary>
        public int Start { get; set; }

        private int m_End;
        public int End
        {
            get { return m_End; }
            set { m_End = value; }
        }

        public Font Font { get { return new FontClass(this); } }
        public ParagraphFormat ParagraphFormat { get { return new ParagraphFormatClass(this); } }

        internal WdParagraphAlignment Alignment { get { return m_Alignment; } set { m_Alignment = value; } }

        public Rows Rows
        {
            get
            {
                W.Table t = Els != null ? Els[0] as W.Table ?? Els[0].Ancestors<W.Table>().FirstOrDefault() : P.Ancestors<W.Table>().FirstOrDefault();
                return t == null ? null : new RowsClass(t);
            }
        }

        /// <summary>Puts the insertion point here: after the inserted text of a collapsed range, else at the range's end.</summary>
        public void Select()
        {
            if (Els == null)
            {
                Doc.Sel.P = P;
                Doc.Sel.Index = Start >= End && m_After >= 0 ? m_After : Index;
            }
            else
            {
                W.Paragraph last = Paragraphs().Last();
                Doc.Sel.P = last;
                Doc.Sel.Index = last.ChildElements.Count;
            }
        }

        public void InsertBreak(ref object Type)
        {
            W.Paragraph at = Els == null ? P : Paragraphs().First();
            at.InsertBeforeSelf(Dom.SectionBreak(Type is WdBreakType ? (WdBreakType)Type : WdBreakType.wdSectionBreakNextPage));
            Doc.Touch();
        }
    }

    public class FontClass : Font
    {
        private readonly RangeClass m_Range;
        internal FontClass(RangeClass range) { m_Range = range; }

        /// <summary>The size in points of the range's first run (11 when none is set).</summary>
        public float Size
        {
            get
            {
                W.FontSize sz = m_Range.Paragraphs().SelectMany(p => p.Descendants<W.FontSize>()).FirstOrDefault();
                return sz == null ? 11f : float.Parse(sz.Val.Value) / 2;
            }
            set
            {
                string half = ((int)(value * 2)).ToString();
                foreach (W.Paragraph p in m_Range.Paragraphs())
                {
                    if (p.ParagraphProperties == null)
                        p.PrependChild(new W.ParagraphProperties());
                    if (p.ParagraphProperties.ParagraphMarkRunProperties == null)
                        p.ParagraphProperties.AppendChild(new W.ParagraphMarkRunProperties());
                    p.ParagraphProperties.ParagraphMarkRunProperties.RemoveAllChildren<W.FontSize>();
                    p.ParagraphProperties.ParagraphMarkRunProperties.AppendChild(new W.FontSize { Val = half });
                    foreach (W.Run r in p.Elements<W.Run>())
                    {
                        if (r.RunProperties == null)
                            r.PrependChild(new W.RunProperties());
                        r.RunProperties.FontSize = new W.FontSize { Val = half };
                    }
                }
                m_Range.Doc.Touch();
            }
        }
    }

    public class ParagraphFormatClass : ParagraphFormat
    {
        private readonly RangeClass m_Range;
        internal ParagraphFormatClass(RangeClass range) { m_Range = range; }
        /// <summary>
        /// The alignment is kept only on this RangeClass object, and each Range property returns a
        /// new object, so the document's paragraphs never change. Word applies the alignment to the
        /// paragraphs.
        /// </summary>
        public WdParagraphAlignment Alignment { get { return m_Range.Alignment; } set { m_Range.Alignment = value; } }
    }

    public class SelectionClass : Selection
    {
        private readonly DocumentClass m_Doc;
        internal W.Paragraph P;
        internal int Index;

        internal SelectionClass(DocumentClass doc, W.Paragraph p, int index) { m_Doc = doc; P = p; Index = index; }

        public Range Range { get { return new RangeClass(m_Doc, P, Index); } }
        public Characters Characters { get { return new CharactersClass(m_Doc, P); } }

        /// <summary>An insertion point selects no text.</summary>
        public string Text
        {
            get { return ""; }
            set { TypeText(value); }
        }

        public void TypeText(string Text)
        {
            Dom.InsertAt(P, Index++, Dom.TextRun(Text));
            m_Doc.Touch();
        }

        /// <summary>Splits the paragraph at the insertion point; the insertion point moves to the new paragraph.</summary>
        public void TypeParagraph()
        {
            W.Paragraph np = Dom.Lines("", P.ParagraphProperties)[0];
            foreach (OpenXmlElement e in P.ChildElements.Skip(Index).ToList())
            {
                e.Remove();
                np.AppendChild(e);
            }
            P.InsertAfterSelf(np);
            P = np;
            Index = Dom.MinIndex(np);
            m_Doc.Touch();
        }
    }

    public class CharactersClass : Characters
    {
        private readonly DocumentClass m_Doc;
        private readonly W.Paragraph m_P;
        internal CharactersClass(DocumentClass doc, W.Paragraph p) { m_Doc = doc; m_P = p; }
        public int Count { get { return Dom.Text(m_P).Length; } }
        public Range Last { get { return new RangeClass(m_Doc, new List<OpenXmlElement> { m_P.Elements<W.Run>().LastOrDefault() ?? (OpenXmlElement)m_P }); } }
    }

    public class WordsClass : Words
    {
        private readonly DocumentClass m_Doc;
        internal WordsClass(DocumentClass doc) { m_Doc = doc; }
        public int Count { get { return m_Doc.Text.Split(new[] { ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries).Length; } }
        public Range First
        {
            get
            {
                W.Paragraph p = m_Doc.Body.Descendants<W.Paragraph>().First();
                return new RangeClass(m_Doc, p, Dom.MinIndex(p));
            }
        }
    }

    public class WindowClass : Window
    {
        private readonly ViewClass m_View = new ViewClass();
        internal WindowClass(SelectionClass sel) { Selection = sel; }
        public Selection Selection { get; private set; }
        public View View { get { return m_View; } }
    }

    public class ViewClass : View
    {
        public bool MailMergeDataView { get; set; }
        public bool ShowTextBoundaries { get; set; }
        public bool TableGridlines { get; set; }
    }

    public class PageSetupClass : PageSetup
    {
        public WdOrientation Orientation { get; set; }
    }

    public class ParagraphsClass : Paragraphs
    {
        private readonly DocumentClass m_Doc;
        internal ParagraphsClass(DocumentClass doc) { m_Doc = doc; }
        public int Count { get { return m_Doc.Body.Descendants<W.Paragraph>().Count(); } }
        public Paragraph this[int Index] { get { return new ParagraphClass(new RangeClass(m_Doc, m_Doc.Body.Descendants<W.Paragraph>().ElementAt(Index - 1))); } }
    }

    public class ParagraphClass : Paragraph
    {
        internal ParagraphClass(Range range) { Range = range; }
        public Range Range { get; private set; }
    }

    public class FieldsClass : Fields
    {
        private readonly DocumentClass m_Doc;
        internal FieldsClass(DocumentClass doc) { m_Doc = doc; }

        internal IEnumerable<W.Run> Begins()
        {
            return m_Doc.Body.Descendants<W.Run>().Where(r => Dom.MarkOf(r) == W.FieldCharValues.Begin);
        }

        public int Count { get { return Begins().Count(); } }

        /// <summary>Inserts the field at the range; a field put at the insertion point leaves it after the field.</summary>
        public Field Add(Range Range, ref object Type, ref object Text, ref object PreserveFormatting)
        {
            RangeClass at = (RangeClass)Range;
            W.Paragraph p = at.Els == null ? at.P : at.Paragraphs().Last();
            int index = at.Els == null ? at.Index : p.ChildElements.Count;
            // Any field type other than wdFieldMergeField becomes a DOCPROPERTY field here,
            // whereas Word inserts the field type that was asked for.
            string keyword = Type is WdFieldType && (WdFieldType)Type == WdFieldType.wdFieldMergeField ? "MERGEFIELD" : "DOCPROPERTY";
            bool preserve = !(PreserveFormatting is bool) || (bool)PreserveFormatting;
            string code = " " + keyword + " " + Text + " " + (preserve ? "\\* MERGEFORMAT " : "");
            W.Run begin = Dom.Mark(W.FieldCharValues.Begin);
            OpenXmlElement[] runs = { begin, new W.Run(new W.FieldCode(code) { Space = SpaceProcessingModeValues.Preserve }),
                Dom.Mark(W.FieldCharValues.Separate), Dom.TextRun("\u00AB" + Text + "\u00BB"), Dom.Mark(W.FieldCharValues.End) };
            for (int i = 0; i < runs.Length; i++)
                Dom.InsertAt(p, index + i, runs[i]);
            if (m_Doc.Sel.P == p && m_Doc.Sel.Index == index)
                m_Doc.Sel.Index += runs.Length;
            m_Doc.Touch();
            FieldClass field = new FieldClass(m_Doc, begin);
            if (keyword == "DOCPROPERTY")
                field.Update();
            return field;
        }
    }

    public class FieldClass : Field
    {
        private readonly DocumentClass m_Doc;
        private readonly W.Run m_Begin;
        internal FieldClass(DocumentClass doc, W.Run begin) { m_Doc = doc; m_Begin = begin; }

        public Range Code
        {
            get
            {
                List<OpenXmlElement> runs = new List<OpenXmlElement>();
                for (OpenXmlElement e = m_Begin.NextSibling(); e != null && Dom.MarkOf(e) == null; e = e.NextSibling())
                    runs.Add(e);
                return new RangeClass(m_Doc, runs);
            }
        }

        public Range Result
        {
            get
            {
                List<W.Run> result; W.Run sep, end;
                Dom.FieldParts(m_Begin, out result, out sep, out end);
                return new RangeClass(m_Doc, result.Cast<OpenXmlElement>().ToList());
            }
        }

        public int Index { get { return new FieldsClass(m_Doc).Begins().ToList().IndexOf(m_Begin) + 1; } }

        /// <summary>A DOCPROPERTY field shows the value of its property.</summary>
        public bool Update()
        {
            List<W.Run> result; W.Run sep, end;
            string[] code = Dom.FieldParts(m_Begin, out result, out sep, out end).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Only DOCPROPERTY fields are updated in this stub, and false comes back for every
            // other kind. Word updates any field.
            if (code.Length < 2 || code[0] != "DOCPROPERTY" || result.Count == 0)
                return false;
            string value;
            try
            {
                value = Convert.ToString(m_Doc.Props[code[1].Trim('"')].Value);
            }
            catch (ArgumentException)
            {
                value = "Error! Unknown document property name.";
            }
            result[0].RemoveAllChildren<W.Text>();
            result[0].AppendChild(new W.Text(value) { Space = SpaceProcessingModeValues.Preserve });
            foreach (W.Run r in result.Skip(1))
                r.Remove();
            return true;
        }
    }

    public class TablesClass : Tables
    {
        private readonly DocumentClass m_Doc;
        internal TablesClass(DocumentClass doc) { m_Doc = doc; }
        public int Count { get { return m_Doc.Body.Descendants<W.Table>().Count(); } }
        public Table this[int Index] { get { return new TableClass(m_Doc, m_Doc.Body.Descendants<W.Table>().ElementAt(Index - 1)); } }
    }

    public class TableClass : Table
    {
        private readonly DocumentClass m_Doc;
        private readonly W.Table m_Table;
        internal TableClass(DocumentClass doc, W.Table table) { m_Doc = doc; m_Table = table; }

        public Cell Cell(int Row, int Column)
        {
            return new CellClass(new RangeClass(m_Doc, m_Table.Elements<W.TableRow>().ElementAt(Row - 1).Elements<W.TableCell>().ElementAt(Column - 1)));
        }

        public Columns Columns { get { return new ColumnsClass(m_Table); } }
        public Rows Rows { get { return new RowsClass(m_Table); } }
        public Range Range { get { return new RangeClass(m_Doc, m_Table); } }

        /// <summary>The cells' top margin in points, kept in the table's properties.</summary>
        public float TopPadding
        {
            get
            {
                W.TopMargin top = m_Table.Descendants<W.TopMargin>().FirstOrDefault();
                return top == null ? 0 : float.Parse(top.Width.Value) / 20;
            }
            set
            {
                W.TableProperties props = m_Table.GetFirstChild<W.TableProperties>() ?? m_Table.PrependChild(new W.TableProperties());
                props.TableCellMarginDefault = new W.TableCellMarginDefault(new W.TopMargin { Width = ((int)(value * 20)).ToString(), Type = W.TableWidthUnitValues.Dxa });
            }
        }
    }

    public class CellClass : Cell
    {
        internal CellClass(Range range) { Range = range; }
        public Range Range { get; private set; }
    }

    public class ColumnsClass : Columns
    {
        private readonly W.Table m_Table;
        internal ColumnsClass(W.Table table) { m_Table = table; }
        public int Count { get { return m_Table.Descendants<W.GridColumn>().Count(); } }
        public Column this[int Index] { get { return new ColumnClass(m_Table.Descendants<W.GridColumn>().ElementAt(Index - 1)); } }
    }

    public class ColumnClass : Column
    {
        private readonly W.GridColumn m_Col;
        internal ColumnClass(W.GridColumn col) { m_Col = col; }
        public float Width
        {
            get { return float.Parse(m_Col.Width.Value) / 20; }
            set { m_Col.Width = ((int)(value * 20)).ToString(); }
        }
    }

    public class RowsClass : Rows
    {
        private readonly W.Table m_Table;
        internal RowsClass(W.Table table) { m_Table = table; }
        public int Count { get { return m_Table.Elements<W.TableRow>().Count(); } }
        public Row this[int Index] { get { return new RowClass(m_Table.Elements<W.TableRow>().ElementAt(Index - 1)); } }
        /// <summary>
        /// The value is only stored here and the table is not realigned, unlike Word.
        /// </summary>
        public WdRowAlignment Alignment { get; set; }

        /// <summary>Adds an empty row like the last one at the table's end.</summary>
        public Row Add(ref object BeforeRow)
        {
            // BeforeRow is ignored, so the row always goes at the end of the table. Word inserts
            // it before the given row when one is passed.
            W.TableRow row = (W.TableRow)m_Table.Elements<W.TableRow>().Last().CloneNode(true);
            foreach (W.TableCell cell in row.Elements<W.TableCell>())
            {
                cell.RemoveAllChildren<W.Paragraph>();
                cell.AppendChild(new W.Paragraph());
            }
            m_Table.AppendChild(row);
            return new RowClass(row);
        }
    }

    public class RowClass : Row
    {
        private readonly W.TableRow m_Row;
        internal RowClass(W.TableRow row) { m_Row = row; }

        public float Height
        {
            get
            {
                W.TableRowHeight h = m_Row.Descendants<W.TableRowHeight>().FirstOrDefault();
                return h == null || h.Val == null ? 0 : h.Val.Value / 20f;
            }
            set
            {
                W.TableRowProperties props = m_Row.TableRowProperties ?? m_Row.PrependChild(new W.TableRowProperties());
                props.RemoveAllChildren<W.TableRowHeight>();
                props.AppendChild(new W.TableRowHeight { Val = (uint)(value * 20) });
            }
        }
    }

    public class DialogsClass : Dialogs
    {
        private readonly ApplicationClass m_App;
        internal DialogsClass(ApplicationClass app) { m_App = app; }
        public Dialog this[WdWordDialog Index] { get { return new DialogClass(m_App, Index); } }
    }

    /// <summary>One of Word's own dialogs; it answers OK (-1) with its first choice.</summary>
    public class DialogClass : Dialog
    {
        private readonly ApplicationClass m_App;
        private readonly WdWordDialog m_Which;
        internal DialogClass(ApplicationClass app, WdWordDialog which) { m_App = app; m_Which = which; }

        public int Show(ref object TimeOut)
        {
            // No dialog is shown and the caller cannot cancel. Every dialog that is not the
            // mailing-label dialog is treated as the envelope options. Word displays the dialog
            // and returns the button pressed, for example 0 for Cancel.
            DocumentClass doc = m_App.Docs.Active;
            if (m_Which == WdWordDialog.wdDialogMailingLabel)
                doc.InsertLabelTable();
            else
                ((EnvelopeClass)doc.Envelope).Options();
            return -1;
        }
    }

    /// <summary>Word's late-bound WordBasic object: the one command the add-in calls.</summary>
    public class WordBasicClass
    {
        private readonly ApplicationClass m_App;
        internal WordBasicClass(ApplicationClass app) { m_App = app; }

        /// <summary>Copies the first label's content into every other label of the active document.</summary>
        public void MailMergePropagateLabel()
        {
            W.Table table = m_App.Docs.Active.Body.Descendants<W.Table>().First();
            List<W.TableCell> cells = table.Descendants<W.TableCell>().ToList();
            foreach (W.TableCell cell in cells.Skip(1))
            {
                cell.RemoveAllChildren<W.Paragraph>();
                foreach (W.Paragraph p in cells[0].Elements<W.Paragraph>())
                    cell.AppendChild(p.CloneNode(true));
            }
        }
    }

    public class EnvelopeClass : Envelope
    {
        private readonly DocumentClass m_Doc;
        private readonly List<OpenXmlElement> m_Address = new List<OpenXmlElement>();
        private readonly List<OpenXmlElement> m_Return = new List<OpenXmlElement>();
        private bool m_Ready;
        private float m_Left, m_Top;

        internal EnvelopeClass(DocumentClass doc) { m_Doc = doc; }

        public Range Address { get { return new RangeClass(m_Doc, m_Address); } }
        public Range ReturnAddress { get { return new RangeClass(m_Doc, m_Return); } }

        /// <summary>Unset until the envelope options have been chosen.</summary>
        public float AddressFromLeft
        {
            get { if (!m_Ready) throw new COMException("The envelope is not set up."); return m_Left; }
            set { m_Left = value; }
        }

        public float AddressFromTop
        {
            get { if (!m_Ready) throw new COMException("The envelope is not set up."); return m_Top; }
            set { m_Top = value; }
        }

        /// <summary>The envelope options, answered OK with a size 10 envelope.</summary>
        public void Options()
        {
            m_Ready = true;
            m_Left = 288;
            m_Top = 130;
        }

        /// <summary>Puts an envelope (return address, address, section break) at the document's start.</summary>
        public void Insert(ref object ExtractAddress, ref object Address, ref object AutoText, ref object OmitReturnAddress,
            ref object ReturnAddress, ref object ReturnAutoText, ref object PrintBarCode, ref object PrintFIMA, ref object Size,
            ref object Height, ref object Width, ref object FeedSource, ref object AddressFromLeft, ref object AddressFromTop,
            ref object ReturnAddressFromLeft, ref object ReturnAddressFromTop, ref object DefaultFaceUp, ref object DefaultOrientation,
            ref object PrintEPostage, ref object Vertical, ref object RecipientNamefromLeft, ref object RecipientNamefromTop,
            ref object RecipientPostalfromLeft, ref object RecipientPostalfromTop, ref object SenderNamefromLeft,
            ref object SenderNamefromTop, ref object SenderPostalfromLeft, ref object SenderPostalfromTop)
        {
            // Of all the arguments, only Address and ReturnAddress are used here. Size, the
            // positions and OmitReturnAddress are ignored, so a return address is always inserted,
            // whereas Word honours these options.
            if (!m_Ready)
                Options();
            W.Paragraph first = m_Doc.Body.Descendants<W.Paragraph>().First();
            m_Return.Clear();
            m_Return.AddRange(Dom.Lines(ReturnAddress as string, null));
            m_Address.Clear();
            m_Address.AddRange(Dom.Lines(Address as string, null));
            foreach (OpenXmlElement p in m_Return.Concat(m_Address))
                first.InsertBeforeSelf(p);
            first.InsertBeforeSelf(Dom.SectionBreak(WdBreakType.wdSectionBreakNextPage));
            m_Doc.Touch();
        }
    }

    /// <summary>A mail merge from a comma-separated data file whose first line names the fields.</summary>
    public class MailMergeClass : MailMerge
    {
        private readonly DocumentClass m_Doc;
        private List<string> m_Header = new List<string>();
        private readonly List<List<string>> m_Records = new List<List<string>>();
        private int m_Merged;

        internal MailMergeClass(DocumentClass doc) { m_Doc = doc; }

        public WdMailMergeDestination Destination { get; set; }
        public WdMailMergeMainDocType MainDocumentType { get; set; }
        public bool SuppressBlankLines { get; set; }

        public void OpenDataSource(string Name, ref object Format, ref object ConfirmConversions, ref object ReadOnly,
            ref object LinkToSource, ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate,
            ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Connection,
            ref object SQLStatement, ref object SQLStatement1, ref object OpenExclusive, ref object SubType)
        {
            m_Records.Clear();
            string[] lines = File.ReadAllText(Name).Replace("\r\n", "\n").Split('\n');
            m_Header = ParseLine(lines[0]);
            foreach (string line in lines.Skip(1).Take(lines.Length - 2))
                m_Records.Add(ParseLine(line));
        }

        internal static List<string> ParseLine(string line)
        {
            List<string> values = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
                else if (c == '"') quoted = !quoted;
                else if (c == ',' && !quoted) { values.Add(sb.ToString()); sb.Clear(); }
                else sb.Append(c);
            }
            values.Add(sb.ToString());
            return values;
        }

        /// <summary>Merges every record into a new document, which becomes the active one.</summary>
        public void Execute(ref object Pause)
        {
            // Destination is ignored, and the result is always a new document, even when Word
            // would send the merge to the printer or by email.
            string kind = MainDocumentType == WdMailMergeMainDocType.wdMailingLabels ? "Labels"
                : MainDocumentType == WdMailMergeMainDocType.wdEnvelopes ? "Envelopes" : "Letters";
            DocumentClass result = new DocumentClass(m_Doc.App, null, kind + (++m_Merged));
            W.Body body = result.Body;
            body.RemoveAllChildren();
            W.Table main = m_Doc.Body.Descendants<W.Table>().FirstOrDefault();
            if (main != null)
            {
                List<W.TableCell> templates = main.Descendants<W.TableCell>().ToList();
                W.Table table = (W.Table)main.CloneNode(true);
                foreach (W.TableCell cell in table.Descendants<W.TableCell>())
                {
                    cell.RemoveAllChildren<W.Paragraph>();
                    cell.AppendChild(new W.Paragraph());
                }
                body.AppendChild(table);
                object missing = Type.Missing;
                TableClass tc = new TableClass(result, table);
                int cols = tc.Columns.Count;
                for (int k = 0; k < m_Records.Count; k++)
                {
                    while (k / cols >= tc.Rows.Count)
                        tc.Rows.Add(ref missing);
                    W.TableCell cell = table.Elements<W.TableRow>().ElementAt(k / cols).Elements<W.TableCell>().ElementAt(k % cols);
                    cell.RemoveAllChildren<W.Paragraph>();
                    foreach (W.Paragraph p in templates[k % templates.Count].Elements<W.Paragraph>())
                    {
                        W.Paragraph merged = Merge(p, m_Records[k]);
                        if (merged != null)
                            cell.AppendChild(merged);
                    }
                    if (!cell.Elements<W.Paragraph>().Any())
                        cell.AppendChild(new W.Paragraph());
                }
            }
            else
            {
                for (int k = 0; k < m_Records.Count; k++)
                {
                    if (k > 0)
                        body.AppendChild(Dom.SectionBreak(WdBreakType.wdSectionBreakNextPage));
                    foreach (OpenXmlElement e in m_Doc.Body.ChildElements.Where(e => !(e is W.SectionProperties)))
                    {
                        OpenXmlElement merged = e is W.Paragraph ? Merge((W.Paragraph)e, m_Records[k]) : e.CloneNode(true);
                        if (merged != null)
                            body.AppendChild(merged);
                    }
                }
            }
            if (!body.Elements<W.Paragraph>().Any())
                body.AppendChild(new W.Paragraph());
            m_Doc.App.Docs.Add(result);
        }

        /// <summary>A copy of the paragraph with each MERGEFIELD replaced by the record's value; null for a line left blank.</summary>
        private W.Paragraph Merge(W.Paragraph p, List<string> record)
        {
            W.Paragraph copy = (W.Paragraph)p.CloneNode(true);
            bool hadField = false;
            foreach (W.Run begin in copy.Elements<W.Run>().Where(r => Dom.MarkOf(r) == W.FieldCharValues.Begin).ToList())
            {
                List<W.Run> result; W.Run sep, end;
                string[] code = Dom.FieldParts(begin, out result, out sep, out end).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (end == null || code.Length < 2 || code[0] != "MERGEFIELD")
                    continue;
                int col = m_Header.IndexOf(code[1]);
                string value = col >= 0 && col < record.Count ? record[col] : "";
                hadField = true;
                OpenXmlElement e = begin;
                while (e != end)
                {
                    OpenXmlElement next = e.NextSibling();
                    e.Remove();
                    e = next;
                }
                end.InsertBeforeSelf(Dom.TextRun(value));
                end.Remove();
            }
            if (hadField && SuppressBlankLines && Dom.Text(copy).Trim().Length == 0)
                return null;
            return copy;
        }
    }
}
