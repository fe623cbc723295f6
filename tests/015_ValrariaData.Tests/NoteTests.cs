/*
 * Tests of notes, a user-defined date field, owner-filtered documents and custom child rows, each
 * through a master access object against the shared in-memory tables. The note test inserts two
 * notes for the same client and checks that their keys differ before deleting one by its key. The
 * date test creates a field setup, builds an empty date field from the setup's definition, inserts
 * a value for an entry key and then updates it to empty. The remaining two seed rows directly and
 * check what a search or a copy leaves.
 */
using System.Linq;
using Valraria.Data;
using Xunit;

namespace Valraria.Data.Tests
{
    /// <summary>Notes of one entry, kept apart by their keys.</summary>
    public class NoteTests : OnServer
    {
        [Fact]
        public void Note_EachNoteOfAnEntryHasItsOwnKeyAndIsDeletedByIt()
        {
            NoteAccess access = Master.CreateNoteAccess(Login);
            Note called = new Note(), wrote = new Note();
            called.ClientId.Value = wrote.ClientId.Value = "NOTES1";
            called.Text.Value = "Called about the invoice";
            wrote.Text.Value = "Wrote back";
            access.Insert(called);
            access.Insert(wrote);
            // The keys must differ, or the delete by key below could reach both notes.
            Assert.NotEqual(called.Key, wrote.Key);

            access.Delete(called.Key);
            // Only the second note's text may remain for the client.
            Assert.Equal(new object[] { "Wrote back" }, Table("Notes").Rows.Where(r => Equals(r["Client_Id"], "NOTES1")).Select(r => r["Text"]));
        }

        [Fact]
        public void Udf_ADateIsClearedByAnUpdate()
        {
            UdfAccess access = Master.CreateUdfAccess(Login);
            UdfSetupDate due = new UdfSetupDate(UdfSetupFor.AbEntry);
            due.Name.Value = "Due";
            due.Company.Value = true;
            // The setup must be inserted first, as its TypeId is only then used to build the
            // definition key below.
            access.UdfSetupInsert(due);
            // The definition key is the new setup's type id followed by @0, and
            // NewEmptyField(true) gives the field as an MxDateTime.
            MxDateTime date = (MxDateTime)access.ReadUdfDefinition(new MxKey { ObjectName = MxClass.sxMxcDetDef, Value = due.TypeId.Value + "@0" }.ToString()).NewEmptyField(true);
            string entryKey = new MxKey { ObjectName = AbEntry.KeyName, Value = "DATES1@0" }.ToString();
            date.DateValue = "2026-03-10";
            access.Insert(date, entryKey);

            date.DateValue = "";
            access.Update(date, entryKey);
            // An empty date must be stored as an empty DateCol, and the one-element check also
            // rules out a second row added by the update.
            Assert.Equal(new object[] { "" }, Table("Detail").Rows.Where(r => Equals(r["Client_Id"], "DATES1")).Select(r => r["DateCol"]));
        }

        [Fact]
        public void Document_AnOwnerSearchFindsOnlyThatOwnersPrivateDocuments()
        {
            // Two private letters of table 5 with different owners; the search below must return
            // only the first.
            Table("Letters").Add(new { Record_Id = 4301, Table_Id = 5, Owner_Id = "OWNER43", Private = 1, Description = "Own draft" });
            Table("Letters").Add(new { Record_Id = 4302, Table_Id = 5, Owner_Id = "OTHER43", Private = 1, Description = "Another's draft" });

            DocumentList found = Master.CreateDocumentAccess(Login).ReadList(MxSearchString.MakeEQ(ar.coe(52534), User.MakeKey("OWNER43")));
            Assert.Equal(new[] { "Own draft" }, found.Cast<Document>().Select(d => d.Description.m_sValue));
        }

        [Fact]
        public void AbEntry_CustomChildrenAreCopiedToTheTargetEntry()
        {
            Table("CustomChild").Add(new { Client_Id = "CHILDS1", Client_Number = 0, Custom_Id = "K1", Custom_Number = 1, Name = "Visit", Record_Id = 7 });
            Master.CreateAbEntryAccess(Login).CopyCustomChildren(new MxKey { ObjectName = "CONTACT", Value = "CHILDS1@0" }.ToString(), new MxKey { ObjectName = "CONTACT", Value = "CHILDS2@0" }.ToString(), false);
            // The copied row is matched by the target client id and the child's name.
            Assert.Contains(Table("CustomChild").Rows, r => Equals(r["Client_Id"], "CHILDS2") && Equals(r["Name"], "Visit"));
        }
    }
}
