// Stand-in for the Word interop library (Microsoft.Office.Interop.Word); this is not the real library. The COM
// interfaces and enumerations the Word add-in calls, declared as it calls them: [ComImport], so callers may omit
// `ref` and trailing [Optional] arguments. Their plain in-process implementation is in WordHost.cs.
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Enumerations, event delegates and COM interfaces shaped like Word's object model, each
    /// declaring only the members the add-in uses. Application leads to the active Document, to
    /// Documents, and to Dialogs. From a Document, Window, Range, Table, Field, MailMerge and
    /// Envelope members lead to the objects that edit text, tables, fields and merges. Application
    /// and Document carry CoClass attributes naming ApplicationClass and DocumentClass, so the C#
    /// compiler turns `new Application()` and `new Document()` into constructions of those classes.
    /// </summary>
    public enum WdBreakType { wdSectionBreakNextPage = 2, wdSectionBreakContinuous = 3 }
    /// <summary>
    /// The numbers here are not Word's own, where wdFieldMergeField is 59 and wdFieldDocProperty is
    /// 85. Code that passes or stores these values as plain integers sees different numbers than it
    /// would against real Word.
    /// </summary>
    public enum WdFieldType { wdFieldMergeField = 1, wdFieldDocProperty = 2 }
    public enum WdMailMergeDestination { wdSendToNewDocument = 0, wdSendToPrinter = 1 }
    public enum WdMailMergeMainDocType { wdNotAMergeDocument = -1, wdFormLetters = 0, wdMailingLabels = 1, wdEnvelopes = 2 }
    public enum WdOrientation { wdOrientPortrait = 0, wdOrientLandscape = 1 }
    public enum WdParagraphAlignment { wdAlignParagraphLeft = 0, wdAlignParagraphCenter = 1, wdAlignParagraphRight = 2 }
    public enum WdRowAlignment { wdAlignRowLeft = 0, wdAlignRowCenter = 1, wdAlignRowRight = 2 }
    public enum WdSaveFormat { wdFormatDocumentDefault = 16 }
    public enum WdWordDialog { wdDialogMailingLabel = 1, wdDialogToolsCreateEnvelope = 2 }

    /// <summary>
    /// These GUIDs are not the interface IDs Word registers, which for _Application is
    /// 00020970-0000-0000-C000-000000000046. So these interfaces cannot bind to a running Word
    /// process through COM, only to the in-process classes named by CoClass.
    /// </summary>
    [ComImport, Guid("bed607c9-d942-40a6-854a-c9c117edda39")]
    public interface _Application
    {
        Document ActiveDocument { get; }
        string ActivePrinter { get; set; }
        CommandBars CommandBars { get; }
        Dialogs Dialogs { get; }
        Documents Documents { get; }
        string ProductCode();
        bool ScreenUpdating { get; set; }
        string UserAddress { get; set; }
        object WordBasic { get; }
    }

    public delegate void ApplicationEvents4_WindowActivateEventHandler(Document Doc, Window Wn);
    public delegate void ApplicationEvents4_WindowDeactivateEventHandler(Document Doc, Window Wn);

    [ComImport, Guid("cec6be06-bc1d-4422-8107-5dbf597770fc")]
    public interface ApplicationEvents4_Event
    {
        event ApplicationEvents4_WindowActivateEventHandler WindowActivate;
        event ApplicationEvents4_WindowDeactivateEventHandler WindowDeactivate;
    }

    [ComImport, Guid("472cdc29-c2c6-41c5-b47e-1cde7539dbc3"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application, ApplicationEvents4_Event { }

    [ComImport, Guid("9e006a7c-9e83-44f9-8a18-63f496b7a33b")]
    public interface Documents : IEnumerable
    {
        int Count { get; }
        Document this[object Index] { get; }
        Document Add([Optional] ref object Template, [Optional] ref object NewTemplate, [Optional] ref object DocumentType, [Optional] ref object Visible);
        Document Open([Optional] ref object FileName, [Optional] ref object ConfirmConversions, [Optional] ref object ReadOnly,
            [Optional] ref object AddToRecentFiles, [Optional] ref object PasswordDocument, [Optional] ref object PasswordTemplate,
            [Optional] ref object Revert, [Optional] ref object WritePasswordDocument, [Optional] ref object WritePasswordTemplate,
            [Optional] ref object Format, [Optional] ref object Encoding, [Optional] ref object Visible, [Optional] ref object OpenAndRepair,
            [Optional] ref object DocumentDirection, [Optional] ref object NoEncodingDialog, [Optional] ref object XMLTransform);
    }

    [ComImport, Guid("77506902-bb7e-4242-81a6-49953a939b4f")]
    public interface _Document
    {
        void Activate();
        Window ActiveWindow { get; }
        void Close([Optional] ref object SaveChanges, [Optional] ref object OriginalFormat, [Optional] ref object RouteDocument);
        void ClosePrintPreview();
        void PrintPreview();
        object CustomDocumentProperties { get; }
        Envelope Envelope { get; }
        Fields Fields { get; }
        string FullName { get; }
        MailMerge MailMerge { get; }
        string Name { get; }
        PageSetup PageSetup { get; }
        Paragraphs Paragraphs { get; }
        void PrintOut([Optional] ref object Background, [Optional] ref object Append, [Optional] ref object Range,
            [Optional] ref object OutputFileName, [Optional] ref object From, [Optional] ref object To, [Optional] ref object Item,
            [Optional] ref object Copies, [Optional] ref object Pages, [Optional] ref object PageType, [Optional] ref object PrintToFile,
            [Optional] ref object Collate, [Optional] ref object ActivePrinterMacGX, [Optional] ref object ManualDuplexPrint,
            [Optional] ref object PrintZoomColumn, [Optional] ref object PrintZoomRow, [Optional] ref object PrintZoomPaperWidth,
            [Optional] ref object PrintZoomPaperHeight);
        void Save();
        void SaveAs([Optional] ref object FileName, [Optional] ref object FileFormat, [Optional] ref object LockComments,
            [Optional] ref object Password, [Optional] ref object AddToRecentFiles, [Optional] ref object WritePassword,
            [Optional] ref object ReadOnlyRecommended, [Optional] ref object EmbedTrueTypeFonts, [Optional] ref object SaveNativePictureFormat,
            [Optional] ref object SaveFormsData, [Optional] ref object SaveAsAOCELetter, [Optional] ref object Encoding,
            [Optional] ref object InsertLineBreaks, [Optional] ref object AllowSubstitutions, [Optional] ref object LineEnding,
            [Optional] ref object AddBiDiMarks);
        bool Saved { get; set; }
        Tables Tables { get; }
        void Unprotect([Optional] ref object Password);
        Words Words { get; }
    }

    [ComImport, Guid("bfb4ccab-628e-495c-91ef-4bf731680627"), CoClass(typeof(DocumentClass))]
    public interface Document : _Document { }

    [ComImport, Guid("85f9bccb-b906-4fa4-b72b-bd0a8110f338")]
    public interface Window
    {
        Selection Selection { get; }
        View View { get; }
    }

    [ComImport, Guid("5e9c2ffb-107e-406e-be3d-cb70f99d1211")]
    public interface View
    {
        bool MailMergeDataView { get; set; }
        bool ShowTextBoundaries { get; set; }
        bool TableGridlines { get; set; }
    }

    [ComImport, Guid("0fa719ac-a2d7-485c-82e2-72be370f58f3")]
    public interface Selection
    {
        Characters Characters { get; }
        Range Range { get; }
        string Text { get; set; }
        void TypeParagraph();
        void TypeText(string Text);
    }

    [ComImport, Guid("80a5ae60-6165-44be-b5bd-e2d27c7f9bca")]
    public interface Characters
    {
        int Count { get; }
        Range Last { get; }
    }

    [ComImport, Guid("92a2e613-a373-4656-9bed-ea26cf0f2dae")]
    public interface Words
    {
        int Count { get; }
        Range First { get; }
    }

    [ComImport, Guid("a6186319-9b96-4c96-95d4-f6412c0b7f93")]
    public interface Range
    {
        string Text { get; set; }
        int Start { get; set; }
        int End { get; set; }
        Font Font { get; }
        ParagraphFormat ParagraphFormat { get; }
        Rows Rows { get; }
        void Select();
        void InsertBreak([Optional] ref object Type);
    }

    [ComImport, Guid("0583548a-1764-4b09-b673-52dc8bc27dbb")]
    public interface Font
    {
        float Size { get; set; }
    }

    [ComImport, Guid("fce76f5c-e519-41b9-b1e6-5d469011d230")]
    public interface ParagraphFormat
    {
        WdParagraphAlignment Alignment { get; set; }
    }

    [ComImport, Guid("10506fe4-e5e1-4572-9b33-db0c1354eddb")]
    public interface Paragraphs
    {
        int Count { get; }
        Paragraph this[int Index] { get; }
    }

    [ComImport, Guid("d2d64e42-42c6-4971-bf3d-0cef2a8b58fa")]
    public interface Paragraph
    {
        Range Range { get; }
    }

    [ComImport, Guid("dd147ded-9c97-4af9-a191-2dc417dabc93")]
    public interface Fields
    {
        int Count { get; }
        Field Add(Range Range, [Optional] ref object Type, [Optional] ref object Text, [Optional] ref object PreserveFormatting);
    }

    [ComImport, Guid("2e1f131c-cf0a-4b34-ae30-af51c48344c7")]
    public interface Field
    {
        Range Code { get; }
        Range Result { get; }
        int Index { get; }
        bool Update();
    }

    [ComImport, Guid("242a81d4-4914-42db-b5a0-eb791745a53e")]
    public interface Tables
    {
        int Count { get; }
        Table this[int Index] { get; }
    }

    [ComImport, Guid("f3fbb001-5771-4146-9f84-6d6b14502f79")]
    public interface Table
    {
        Cell Cell(int Row, int Column);
        Columns Columns { get; }
        Rows Rows { get; }
        Range Range { get; }
        float TopPadding { get; set; }
    }

    [ComImport, Guid("85ae4983-280b-497f-bfb9-f2352714a19d")]
    public interface Cell
    {
        Range Range { get; }
    }

    [ComImport, Guid("559d22a4-01f6-45d9-b05b-29b625f30c8b")]
    public interface Columns
    {
        int Count { get; }
        Column this[int Index] { get; }
    }

    [ComImport, Guid("3e0e31d8-b6b5-408f-9c88-0f474184cf7d")]
    public interface Column
    {
        float Width { get; set; }
    }

    [ComImport, Guid("35252721-8a16-4a46-b83c-08f4432e6dc7")]
    public interface Rows
    {
        int Count { get; }
        Row this[int Index] { get; }
        Row Add([Optional] ref object BeforeRow);
        WdRowAlignment Alignment { get; set; }
    }

    [ComImport, Guid("727d636b-6cb1-4aeb-a167-48500ff6ae1c")]
    public interface Row
    {
        float Height { get; set; }
    }

    [ComImport, Guid("fbd2afc6-94e8-42f2-911f-dc98b598a774")]
    public interface Dialogs
    {
        Dialog this[WdWordDialog Index] { get; }
    }

    [ComImport, Guid("fbd5f8cf-adca-4391-8ef8-9e4fecd38d18")]
    public interface Dialog
    {
        int Show([Optional] ref object TimeOut);
    }

    [ComImport, Guid("eca28cbe-d976-4d30-bc79-4c500ab4a936")]
    public interface Envelope
    {
        Range Address { get; }
        Range ReturnAddress { get; }
        float AddressFromLeft { get; set; }
        float AddressFromTop { get; set; }
        void Insert([Optional] ref object ExtractAddress, [Optional] ref object Address, [Optional] ref object AutoText,
            [Optional] ref object OmitReturnAddress, [Optional] ref object ReturnAddress, [Optional] ref object ReturnAutoText,
            [Optional] ref object PrintBarCode, [Optional] ref object PrintFIMA, [Optional] ref object Size, [Optional] ref object Height,
            [Optional] ref object Width, [Optional] ref object FeedSource, [Optional] ref object AddressFromLeft,
            [Optional] ref object AddressFromTop, [Optional] ref object ReturnAddressFromLeft, [Optional] ref object ReturnAddressFromTop,
            [Optional] ref object DefaultFaceUp, [Optional] ref object DefaultOrientation, [Optional] ref object PrintEPostage,
            [Optional] ref object Vertical, [Optional] ref object RecipientNamefromLeft, [Optional] ref object RecipientNamefromTop,
            [Optional] ref object RecipientPostalfromLeft, [Optional] ref object RecipientPostalfromTop,
            [Optional] ref object SenderNamefromLeft, [Optional] ref object SenderNamefromTop, [Optional] ref object SenderPostalfromLeft,
            [Optional] ref object SenderPostalfromTop);
        void Options();
    }

    [ComImport, Guid("93de75c9-ccbe-400c-b41d-e3df6befeb29")]
    public interface MailMerge
    {
        WdMailMergeDestination Destination { get; set; }
        WdMailMergeMainDocType MainDocumentType { get; set; }
        bool SuppressBlankLines { get; set; }
        void OpenDataSource(string Name, [Optional] ref object Format, [Optional] ref object ConfirmConversions,
            [Optional] ref object ReadOnly, [Optional] ref object LinkToSource, [Optional] ref object AddToRecentFiles,
            [Optional] ref object PasswordDocument, [Optional] ref object PasswordTemplate, [Optional] ref object Revert,
            [Optional] ref object WritePasswordDocument, [Optional] ref object WritePasswordTemplate, [Optional] ref object Connection,
            [Optional] ref object SQLStatement, [Optional] ref object SQLStatement1, [Optional] ref object OpenExclusive,
            [Optional] ref object SubType);
        void Execute([Optional] ref object Pause);
    }

    [ComImport, Guid("61d35fb8-f39d-4531-a446-8b5e1064259d")]
    public interface PageSetup
    {
        WdOrientation Orientation { get; set; }
    }
}
