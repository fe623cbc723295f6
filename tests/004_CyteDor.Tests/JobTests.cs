/*
 * Runs each add-in job end to end against a shared test fixture reached through Crm. Each test
 * picks the Windows or web client, sets up a document and installs an Answering handler that fills
 * in and closes the dialogs the job opens. It then clicks a ribbon control, drives Connect or
 * calls DataManager, and checks the document text, the links and notes, or the records stored on
 * the server. The constructor resets the fixture's handler, messages, current records and
 * selections. Tests that change other shared state (the merge-and-save toggle, the Word product
 * value, the add-in's application) put it back in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyteDor;
using CyteDor.Data;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using Xunit;

namespace CyteDor.Tests
{
    /// <summary>One test a job, each through the ribbon (Connect) or DataManager as Word calls them.</summary>
    public class JobTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one and clears what
        /// an earlier test left in the shared fixture: a do-nothing Answering handler, no recorded
        /// messages, both clients back on record 0 and no selected entries.
        /// </summary>
        public JobTests()
        {
            Crm.Answering = f => { };
            Crm.Messages.Clear();
            Crm.Win.Current = Crm.Web.Current = 0;
            Crm.Win.Selected.Clear();
            Crm.Web.Selected.Clear();
        }

        [Fact]
        public void PickClient_AsksWhenBothRun_AndRemembersTheAnswer()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WIN);
            // Removing the stored LastUsed value makes the add-in ask again instead of reusing an
            // earlier answer.
            Registry.CurrentUser.CreateSubKey("SOFTWARE\\Valraria Software\\WordAddIn").DeleteValue("LastUsed");
            Crm.Answering = f =>
            {
                // Only the last-used prompt is answered; any other form passed to the handler is
                // left alone.
                if (!(f is LastUsedPrompt)) return;
                Crm.Find<RadioButton>(f, "Web Access").Checked = true;
                Crm.Find<Button>(f, "Continue").PerformClick();
            };

            // UseClient chose the Windows client, yet the stored last session reads back as WEB,
            // so what gets remembered is the answer given in the prompt.
            Assert.True(DataManager.Instance.ClientIsRunning(true));
            Assert.Equal(TalkToBrowser.CLIENT.WEB, DataManager.ReadClientLastSession());
        }

        [Fact]
        public void InsertField_TypesTheValueOrLinksTheField()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WIN);
            DocumentClass doc = Crm.NewDocument("Insert", "Dear ");

            Crm.Ribbon.Click("InsertMerge");
            FieldSelectDlg dlg = System.Windows.Forms.Application.OpenForms.OfType<FieldSelectDlg>().Single();
            // With the box unticked, the selected field's current value is typed as plain text,
            // here the current record's first name right after "Dear ".
            Crm.Find<CheckBox>(dlg).Checked = false;
            Crm.Find<ListBox>(dlg).SelectedItem = "First Name";
            Crm.Find<Button>(dlg, "Insert").PerformClick();
            // Ticked, the insert adds a linked field instead, which shows its display name and
            // records C.City in the document's custom properties.
            Crm.Find<CheckBox>(dlg).Checked = true;
            Crm.Find<ListBox>(dlg).SelectedItem = "City";
            Crm.Find<Button>(dlg, "Insert").PerformClick();
            dlg.Close();
            // A field button links as the last insert did.
            Crm.Ribbon.Click("C.LastName");

            Assert.Contains("City", DataManager.Instance.m_arClientFieldsDisp.Cast<string>());
            Assert.Equal("C.City", DataManager.Instance.DisplayNameToFieldName(mxTable.tblClients, "City"));
            // Traced: "Dear " + typed "Ada" + field "City" + field "Last Name" gives the expected
            // start, and only the two linked inserts count as fields, hence the count of 2 below.
            Assert.StartsWith("Dear AdaCityLast Name", doc.Text);
            Assert.Equal("City", ((Microsoft.Office.Core.DocumentProperties)doc.CustomDocumentProperties)["C.City"].Value);
            Assert.Equal(2, doc.Fields.Count);
        }

        [Fact]
        public void LinkDocument_SendsTheSavedDocumentToTheCurrentRecord()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WIN);
            DocumentClass doc = Crm.NewDocument("Minutes", "Minutes");
            // Every dialog the send opens is answered Yes.
            Crm.Answering = f => f.DialogResult = DialogResult.Yes;

            Crm.Ribbon.Click("SendTo");

            // A Links entry joins a record id and the saved document's full path with a bar.
            Assert.Contains("1|" + doc.FullName, Crm.Win.Links);
        }

        /// <summary>
        /// Builds the merge source for the preview, print and save tests: a new document with
        /// "Hello " followed by the C.FirstName field, so merging puts the current record's first
        /// name after the greeting.
        /// </summary>
        private static DocumentClass Letter(string name)
        {
            DocumentClass doc = Crm.NewDocument(name, "Hello ");
            DataManager.Instance.InsertField("C.FirstName", "First Name", true);
            return doc;
        }

        [Fact]
        public void PreviewAndMove_MergeTheCurrentRecord()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WIN);
            Letter("Preview");

            // Preview opens a temporary document, recognised by the MAX_TEMPDOCX_PREVIEW marker in
            // its path, with the field merged from the current record; NextEntry and PrevEntry
            // merge it again for the following and previous record.
            Crm.Ribbon.Click("Preview");
            Assert.Contains(DataManager.MAX_TEMPDOCX_PREVIEW, Crm.Active.FullName);
            Assert.StartsWith("Hello Ada", Crm.Active.Text);
            Crm.Ribbon.Click("NextEntry");
            Assert.StartsWith("Hello Alan", Crm.Active.Text);
            Crm.Ribbon.Click("PrevEntry");
            Assert.StartsWith("Hello Ada", Crm.Active.Text);
            // Crm.Messages staying empty shows that none of the three clicks recorded a message.
            Assert.Empty(Crm.Messages);
        }

        [Fact]
        public void PrintCurrent_PrintsThePreviewOnTheChosenPrinter()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WIN);
            Letter("Print");
            Crm.Ribbon.Click("Preview");
            // Every dialog, the printer choice included, is closed with OK.
            Crm.Answering = f => f.DialogResult = DialogResult.OK;
            // The print folder may not exist before the first print, so a missing folder counts as
            // holding no files; the one file that is new after the click is the printed output.
            string[] before = Directory.Exists(Crm.Word.PrintFolder) ? Directory.GetFiles(Crm.Word.PrintFolder) : new string[0];

            Crm.Ribbon.Click("PrintCurrent");

            Assert.Empty(Crm.Messages);
            string printed = Directory.GetFiles(Crm.Word.PrintFolder).Except(before).Single();
            Assert.StartsWith("Hello Ada", File.ReadAllText(printed));
        }

        [Fact]
        public void PrintCurrent_WithMergeAndSaveTicked_AlsoSavesThePrintedPreviewToTheRecord()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WEB);
            Letter("Reminder");
            Crm.Ribbon.Click("Preview");
            Crm.Answering = f =>
            {
                // Only the save dialog gets a name; every form, this one included, is then closed
                // with OK.
                SaveDocumentDlg d = f as SaveDocumentDlg;
                if (d != null)
                    d.DocName = "Reminder";
                f.DialogResult = DialogResult.OK;
            };

            // The second click in finally undoes this one, so later tests don't print with saving
            // on, even when PrintCurrent throws.
            Crm.Ribbon.Click("MergeAndSave");
            try
            {
                Crm.Ribbon.Click("PrintCurrent");
            }
            finally
            {
                Crm.Ribbon.Click("MergeAndSave");
            }

            ValrariaWebServer.Document saved = Crm.Server.Crm.Documents.Last(d => d.Name == "Reminder");
            // The saved copy is keyed to the current web record alone, and its bytes, read back as
            // text through Aspose.Words, still start with the merged greeting.
            Assert.Equal(new[] { Crm.WebKey(0) }, saved.Keys);
            Assert.StartsWith("Hello Ada", new Aspose.Words.Document(new MemoryStream(saved.Data)).ToString(Aspose.Words.SaveFormat.Text));
        }

        [Fact]
        public void SaveDocument_UploadsTheMergedDocument()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WEB);
            Letter("Offer");
            Crm.Answering = f =>
            {
                SaveDocumentDlg d = f as SaveDocumentDlg;
                // Only the save dialog is answered, with the name the assertions later use to find
                // the upload.
                if (d == null) return;
                d.DocName = "Offer";
                d.DialogResult = DialogResult.OK;
            };

            Crm.Ribbon.Click("SaveDocument");

            ValrariaWebServer.Document saved = Crm.Server.Crm.Documents.Last(d => d.Name == "Offer");
            Assert.Equal(new[] { Crm.WebKey(0) }, saved.Keys);
            // The handler sets neither owner nor category, so these values come from the save job
            // itself.
            Assert.Equal("ADMIN", saved.Owner);
            Assert.Equal("Correspondence", saved.Category);
            Assert.StartsWith("Hello Ada", new Aspose.Words.Document(new MemoryStream(saved.Data)).ToString(Aspose.Words.SaveFormat.Text));
        }

        [Fact]
        public void OpenTemplate_ReplacesTheDocumentWithTheChosenTemplate()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WEB);
            DocumentClass template = Crm.NewDocument("Template", "Template text");
            // The template's bytes are the file of a document made for the purpose, stored under a
            // fresh key from NewKey("TP").
            Crm.Server.Crm.Templates.Add(new ValrariaWebServer.Template { Key = Crm.Server.Crm.NewKey("TP"), Name = "Offer", Description = "An offer",
                FullAccess = "ADMIN", ReadAccess = "Public", Data = File.ReadAllBytes(template.FullName) });
            // A second document becomes active, so the job has an existing document to replace.
            Crm.NewDocument("Busy", "Some text");
            Crm.Answering = f =>
            {
                // The template dialog gets the Offer entry selected from its TemplateData items;
                // every form, whether or not it is that dialog, is closed with OK.
                ListBox list = f is SelectTemplateDlg ? Crm.Find<ListBox>(f) : null;
                if (list != null)
                    list.SelectedItem = list.Items.Cast<TemplateData>().First(t => t.Name == "Offer");
                f.DialogResult = DialogResult.OK;
            };

            Crm.Ribbon.Click("SelectTemplate");

            // The active document is now a temporary copy named with the MAX_TEMPDOCX_TEMPLATE
            // marker and the template name in brackets, and it holds the template's text.
            Assert.StartsWith(DataManager.MAX_TEMPDOCX_TEMPLATE + "[Offer]", Crm.Active.Name);
            Assert.StartsWith("Template text", Crm.Active.Text);
        }

        [Fact]
        public void CreateAndUpdateTemplate_UploadsTheDocumentWithNameAndAccess_ThenReplacesIt()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WEB);
            Crm.NewDocument("Welcome", "Welcome");
            Crm.Answering = f =>
            {
                CreateNewTemplateDlg d = f as CreateNewTemplateDlg;
                if (d == null) return;
                d.TemplateName = "Welcome letter";
                d.DialogResult = DialogResult.OK;
            };

            Crm.Ribbon.Click("CreateTemplate");

            ValrariaWebServer.Template saved = Crm.Server.Crm.Templates.Last(t => t.Name == "Welcome letter");
            // The handler sets only the name, so ADMIN full access and Public read access are what
            // the create job fills in.
            Assert.Equal("ADMIN", saved.FullAccess);
            Assert.Equal("Public", saved.ReadAccess);
            Assert.StartsWith("Welcome", new Aspose.Words.Document(new MemoryStream(saved.Data)).ToString(Aspose.Words.SaveFormat.Text));

            // Typing after the existing text changes the document, so the update shows up in the
            // stored bytes.
            Crm.Active.ActiveWindow.Selection.TypeText(" back");
            Crm.Answering = f =>
            {
                ListBox list = f is SelectTemplateDlg ? Crm.Find<ListBox>(f) : null;
                if (list == null) return;
                // The entry is matched by key rather than name, so the update targets exactly the
                // template just created.
                list.SelectedItem = list.Items.Cast<TemplateData>().Single(t => t.Key == saved.Key);
                f.DialogResult = DialogResult.OK;
            };

            Crm.Ribbon.Click("UpdateTemplate");

            // The same instance as before: the update overwrote the stored template's data rather
            // than adding a second template with that name.
            Assert.Same(saved, Crm.Server.Crm.Templates.Last(t => t.Name == "Welcome letter"));
            Assert.StartsWith("Welcome back", new Aspose.Words.Document(new MemoryStream(saved.Data)).ToString(Aspose.Words.SaveFormat.Text));
        }

        [Fact]
        public void Word2003_RunsTheCommandsFromTheToolbar()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WIN);
            DocumentClass doc = Crm.NewDocument("Toolbar", "Minutes");
            Crm.Answering = f => f.DialogResult = DialogResult.Yes;
            // The add-in is started by hand through its connection callbacks, instead of the
            // ribbon the other tests click.
            Connect addIn = new Connect();
            Array custom = new object[0];
            // Product is swapped for this run only; finally restores it and resets
            // Connect.m_Application to the shared Word object, so later tests don't run with what
            // this connection set.
            Crm.Word.Product = "{00000000-0000-0000-1000-000000000000}";
            try
            {
                addIn.OnConnection(Crm.Word, ext_ConnectMode.ext_cm_Startup, null, ref custom);
                addIn.OnStartupComplete(ref custom);
                // The toolbar's SendTo button must carry a picture; executing it performs the same
                // send as the ribbon test, checked against Links after the finally.
                CommandBarButtonClass send = Crm.Word.CommandBars["Valraria CRM"].Controls.Cast<CommandBarButtonClass>().Single(b => b.Tag == "SendTo");
                Assert.NotNull(send.Picture);
                send.Execute();
                // Disconnecting at host shutdown is expected to remove the command bar, which the
                // last assertion confirms is gone.
                addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            }
            finally
            {
                Crm.Word.Product = "{00000000-0000-0000-0000-000000000000}";
                Connect.m_Application = Crm.Word;
            }

            Assert.Contains("1|" + doc.FullName, Crm.Win.Links);
            Assert.Null(Crm.Word.CommandBars["Valraria CRM"]);
        }

        [Fact]
        public void PrintLabels_MergesTheSelectedEntriesIntoLabels_AndNotesEach()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WIN);
            // Records 1 and 2 are selected, so two labels are built.
            Crm.Win.Selected.AddRange(new[] { "1", "2" });
            Crm.NewDocument("LabelsMain", "");
            Crm.Answering = f =>
            {
                PrintLabelsDlg d = f as PrintLabelsDlg;
                if (d == null) return;
                // Each label gets this fixed first line and the Last Name field as its second
                // line; the log text begins the note written for each entry.
                d.FirstLineText = "Hello";
                d.SecondLineFieldName = "Last Name";
                d.LogText = "Sent";
                d.DialogResult = DialogResult.OK;
            };

            Crm.Ribbon.Click("PrintLabels");

            Assert.StartsWith("Labels", Crm.Active.Name);
            // Traced: each entry yields "Hello", its last name and a blank line, and the text ends
            // with one more empty paragraph; no « chevron may remain, so every field was merged
            // rather than left as a placeholder.
            Assert.StartsWith("Hello\r\nLovelace\r\n\r\nHello\r\nTuring\r\n\r\n\r\n", Crm.Active.Text);
            Assert.DoesNotContain("\u00AB", Crm.Active.Text);
            // The note for entry 2 has type actPrintLabel and joins the log text and the entry's
            // last name with " - ".
            Assert.Contains("actPrintLabel|2|Sent - Turing", Crm.Win.Notes);
        }

        [Fact]
        public void PrintLabels_WithWebAccess_FillsTheSheetFromTheChosenPosition()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WEB);
            Crm.Web.Selected.AddRange(new[] { Crm.WebKey(1), Crm.WebKey(2) });
            Crm.NewDocument("WebLabelsMain", "");
            Crm.Answering = f =>
            {
                // The start-position dialog appears because CustomizeStartPos is ticked below;
                // after answering it, the handler falls through to the cast, which yields null for
                // that form, and returns.
                if (f is LabelStartPosDlg)
                {
                    ((LabelStartPosDlg)f).StartPos = 2;
                    f.DialogResult = DialogResult.OK;
                }
                PrintLabelsDlg d = f as PrintLabelsDlg;
                if (d == null) return;
                d.CustomizeStartPos = true;
                d.DialogResult = DialogResult.OK;
            };

            Crm.Ribbon.Click("PrintLabels");

            // Traced with StartPos 2: cell (1,1) stays empty, and the two selected entries fill
            // cells (1,2) and (1,3) with the name and the city on separate lines.
            Table sheet = Crm.Active.Tables[1];
            Assert.Equal("", sheet.Cell(1, 1).Range.Text);
            Assert.Equal("Alan Turing\rWilmslow", sheet.Cell(1, 2).Range.Text);
            Assert.Equal("Grace Hopper\rArlington", sheet.Cell(1, 3).Range.Text);
            Assert.Empty(Crm.Messages);
        }

        [Fact]
        public void PrintEnvelopes_PutsEachAddressOnAnEnvelope()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WEB);
            Crm.Web.Selected.AddRange(new[] { Crm.WebKey(0), Crm.WebKey(2) });
            Crm.NewDocument("EnvelopesMain", "");
            Crm.Answering = f =>
            {
                PrintEnvelopesDlg d = f as PrintEnvelopesDlg;
                if (d == null) return;
                d.ReturnAddress = "Valraria Inc";
                // AllCapitals upper-cases both the return address and each recipient's name and
                // town.
                d.AllCapitals = true;
                d.LogText = "Sent";
                d.DialogResult = DialogResult.OK;
            };

            Crm.Ribbon.Click("PrintEnvelops");

            Assert.EndsWith(DataManager.MAX_TEMPDOCX_LABEL_ENVELOPE_EXT, Crm.Active.FullName);
            // Traced: each envelope holds the return address, the name and the town, one per line;
            // envelopes are separated by form feeds, three here, and the second one is for
            // WebKey(2).
            Assert.StartsWith("VALRARIA INC\r\nADA LOVELACE\r\nLONDON\r\n\f\f\fVALRARIA INC\r\nGRACE HOPPER\r\nARLINGTON\r\n", Crm.Active.Text);
            // On the web server the note has type LabelPrint, where the Windows client's note uses
            // actPrintLabel.
            Assert.Contains(Crm.Server.Crm.Notes, n => n.Key == Crm.WebKey(2) && n.Type == "LabelPrint" && n.Text == "Sent - Grace Hopper");
        }
    }
}
