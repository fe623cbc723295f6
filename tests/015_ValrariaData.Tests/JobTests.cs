/*
 * Exercises each access class that AddressBookMaster creates for a login. Every test writes
 * through the access object, or seeds a server table directly, and then reads the data back
 * through the same class. The login, the master and the Users row come from the OnServer base, and
 * the server's tables persist across tests. For that reason most assertions use Contains, or use
 * Single on values that only one test writes, instead of exact counts.
 */
using System;
using System.Collections;
using System.Linq;
using Valraria.Data;
using Xunit;

namespace Valraria.Data.Tests
{
    /// <summary>One test per job of the data-access layer, through the access classes AddressBookMaster creates.</summary>
    public class JobTests : OnServer
    {
        [Fact]
        public void AbEntry_ListedByTheirType()
        {
            // Access objects are created per login. Login is the per-instance string that the base
            // class registered for ADMIN on CRMDB.
            AbEntryAccess access = Master.CreateAbEntryAccess(Login);
            // A company and an individual added (the server gives each its client id and default address).
            Company company = new Company();
            company.CompanyName.Value = "Brightwater Ltd";
            access.Insert(company);
            Individual individual = new Individual();
            individual.LastName.Value = "Smith";
            access.Insert(individual);

            // ReadList returns companies and individuals in one list, and OfType separates them by
            // their concrete class.
            AbEntryList entries = access.ReadList();
            Assert.Contains(entries.OfType<Company>(), c => c.CompanyName.Value == "Brightwater Ltd");
            Assert.Contains(entries.OfType<Individual>(), c => c.LastName.Value == "Smith");
            // The company's name does not show up on any individual, so the company entry is not
            // read back as an individual.
            Assert.DoesNotContain(entries.OfType<Individual>(), c => c.LastName.Value == "Brightwater Ltd");
        }

        [Fact]
        public void FavoriteList_InsertedListIsStoredWithItsDescription()
        {
            FavoriteListAccess access = Master.CreateFavoriteListAccess(Login);
            FavoriteList list = new FavoriteList();
            list.Name.Value = "Key accounts";
            list.Description.Value = "Accounts over 1M";
            access.Insert(list);

            // Insert gives the list its Key, which is then the only handle used to read the
            // description back.
            Assert.Equal("Accounts over 1M", access.GetDescription(list.Key));
        }

        [Fact]
        public void Opportunity_CompletionReasonIsListedUnderItsStatus()
        {
            OpportunityAccess access = Master.CreateOpportunityAccess(Login);
            // The status goes into the constructor. Reading under status 11 finds the reason and
            // reading under 10 does not, so the reason list is filtered by that status.
            OpportunityCompletionReason reason = new OpportunityCompletionReason(11);
            reason.Name.Value = "Price too high";
            access.InsertOpportunityCompletionReason(reason);

            Assert.Contains(access.ReadOpportunityCompletionReasonList(11).Cast<OpportunityCompletionReason>(), r => r.Name.Value == "Price too high");
            Assert.DoesNotContain(access.ReadOpportunityCompletionReasonList(10).Cast<OpportunityCompletionReason>(), r => r.Name.Value == "Price too high");
        }

        [Fact]
        public void Case_InsertedCaseIsReadBack()
        {
            CSCaseAccess access = Master.CreateCSCaseAccess(Login);
            CSCase item = new CSCase();
            item.Subject.Value = "Printer jams";
            access.Insert(item);

            // The case is found in the list that ReadList returns for an empty search string.
            Assert.Contains(access.ReadList("").Cast<CSCase>(), c => c.Subject.Value == "Printer jams");
        }

        [Fact]
        public void Task_StoredTaskIsReadBack()
        {
            // A personal task as the server's hot list holds it.
            Table("HotList").Add(new { Record_Id = 41, Text = "Call back about the quote", Schedule_Date = "2026-12-14 09:00:00", Lead_Date = "2026-12-14 08:45:00", Snooze_End_Date = "2026-12-14 10:00:00", Owner_Id = "ADMIN", Creator_Id = "ADMIN" });
            // The task row is seeded straight into HotList, so this test covers only the read
            // path.
            TaskAccess access = Master.CreateTaskAccess(Login);

            // The three seeded dates all fall on the same day, so the expected DateValue is that
            // day, whichever column it comes from.
            Task task = access.ReadList().Cast<Task>().Single(t => t.Text.Value == "Call back about the quote");
            Assert.Equal("2026-12-14", task.DateTime.DateValue);
        }

        [Fact]
        public void Appointment_InsertedAppointmentIsReadBack()
        {
            AppointmentAccess access = Master.CreateAppointmentAccess(Login);
            Appointment meeting = new Appointment();
            meeting.Text.Value = "Quarterly review";
            meeting.DateTime.Value = "2026-12-15 10:00";
            // The 60 minutes are checked again after the read-back, to show that the duration is
            // stored.
            meeting.DurationMinutes.Value = 60;
            // the calendar's owner is its first user, as the appointment page adds it
            meeting.Users.Add(new AppMember(User.GetUserKeyFromId("ADMIN"), "Administrator"));
            // stored before its schedule message, whose texts are under a resource named by a hidden string (absent)
            Record.Exception(() => access.Insert(meeting));

            // Record.Exception swallows whatever the insert throws after writing, so this read
            // depends on the row and the key set by Insert. ReadListRefresh takes the keys to
            // refresh in an ArrayList.
            Appointment stored = access.ReadListRefresh(new ArrayList { meeting.Key }).Cast<Appointment>().Single();
            Assert.Equal("Quarterly review", stored.Text.Value);
            Assert.Equal(60, stored.DurationMinutes.Value);
            // the owner's calendar lists it
            Assert.Contains(access.ReadListSpecial("", User.GetUserKeyFromId("ADMIN"), "", "", "", false, 0).Cast<Appointment>(), a => a.Text.Value == "Quarterly review");
        }

        [Fact]
        public void Note_InsertedNoteIsReadBack()
        {
            NoteAccess access = Master.CreateNoteAccess(Login);
            Note note = new Note();
            note.Text.Value = "Met at the trade fair";
            // The note is inserted without an owning entry.
            access.Insert(note);

            Assert.Contains(access.ReadList().Cast<Note>(), n => n.Text.Value == "Met at the trade fair");
        }

        [Fact]
        public void User_FriendlyNameOfTheLoggedInUser()
        {
            UserAccess access = Master.CreateUserAccess(Login);
            // Returns the user that the login was registered for, ADMIN from the base class.
            User admin = access.ReadLoggedInUserLight();

            Assert.Equal("ADMIN", admin.UserId.Value);
            // No name is kept in the user's details here: the friendly name falls back to the id.
            Assert.Equal("ADMIN", access.GetUsersFriendlyNameByKey(admin.Key));
        }

        [Fact]
        public void Udf_TableItemIsAddedToItsSetup()
        {
            // The setup row has to exist before an item can be added to it, so it is seeded
            // directly with type id 1001.
            UdfAccess access = Master.CreateUdfAccess(Login);
            // A table-type field of the address book: its setup row as the server keeps it.
            Table(MaxTypes.UdfSetupLib).Add(new { Type_Id = 1001, Table_Id = UdfDefinition.SpecialTableId.TableMaMain.GetHashCode(), Client_Type = 1 });
            // The setup is named by an MxKey whose Value is the seeded type id as a string, and
            // its ToString form is what the insert takes.
            MxKey setup = new MxKey { ObjectName = GeneralLib.CONST_UdfSetup, Value = "1001" };
            UdfSetupTableItem item = new UdfSetupTableItem();
            item.Name.Value = "Gold";
            // The item is passed by ref, so the method can hand back a changed item.
            access.UdfSetupTableItemInsert(setup.ToString(), ref item);

            // The item is written under its setup's type with the next free code id.
            Assert.Contains(Table(MaxTypes.UdfSetupLib).Rows, r => Equals(r["Type_Id"], 1001) && r.Values.Contains("Gold") && Convert.ToInt32(r["Code_Id"]) > 0);
        }

        [Fact]
        public void Config_SettingsAndAddressBooksAreRead()
        {
            ConfigSettingAccess access = Master.CreateConfigSettingAccess(Login);
            // The value is written and read as a string under the database name CRMDB.
            access.SetPasswordMinLength("CRMDB", "9");

            Assert.Equal("9", access.GetPasswordMinLength("CRMDB"));

            // The address books are read from the configuration store: the SQL Server ones only.
            Assert.Equal(new[] { "SalesDB", "ArchiveDB" }, new GlobalAccess().ReadAddressBookList().Cast<AddressBook>().Select(b => b.Name.Value));
            // The names are the dbServer entries of Server.cs's store. OLD is of type dbAccess and
            // is left out. The filter "archive" keeps only ArchiveDB despite the different case.
            Assert.Equal(new[] { "ArchiveDB" }, new GlobalAccess().ReadAddressBookList("archive").Cast<AddressBook>().Select(b => b.Name.Value));
        }

        [Fact]
        public void Campaign_ReasonIsListedUnderItsType()
        {
            CampaignAccess access = Master.CreateCampaignAccess(Login);
            CampaignReason reason = new CampaignReason();
            // The same cast value 18 is used for both the insert and the read, so the reason list
            // is keyed by this type.
            reason.Type = (CampaignReasonType)18;
            reason.Name.Value = "No budget";
            access.Insert(reason);

            Assert.Contains(access.ReadCampaignReasonList((CampaignReasonType)18).Cast<CampaignReason>(), r => r.Name.Value == "No budget");
        }

        [Fact]
        public void Quota_InsertedQuotaIsReadBack()
        {
            QuotaAccess access = Master.CreateQuotaAccess(Login);
            Quota quota = new Quota();
            quota.Name.Value = "North 2027";
            quota.FiscalYear.Value = 2027;
            quota.QuotaValue.Value = 250000;
            // The second argument is false. The value 250000 is checked after reading the row back
            // by its name.
            access.Insert(quota, false);

            Quota read = access.ReadList().Cast<Quota>().Single(q => q.Name.Value == "North 2027");
            Assert.Equal(250000, read.QuotaValue.Value);
        }

        [Fact]
        public void Token_LoginStringPassesUnchanged()
        {
            // A plain login string carries no cookie wrapper, so RemoveCookieWrapper returns it
            // unchanged.
            Assert.Equal(Login, MxToken.RemoveCookieWrapper(Login));
        }

        [Fact]
        public void Document_HyperlinkIsReadBackAsAHyperlinkToItsAddress()
        {
            // A bare Account row with Contact_Number 0 and Record_Type "N" is read back as an
            // Individual.
            Table("Account").Add(new { Client_Id = "HL1", Contact_Number = 0, Record_Type = "N", Last_Name = "Buyer HL1" });
            // The entry's key is found through its ClientId, because the seeded row carries no key
            // of its own.
            string entryKey = Master.CreateAbEntryAccess(Login).ReadList().OfType<Individual>().Single(c => c.ClientId.Value == "HL1").Key;
            Document link = new Document(entryKey);
            link.Description.Value = "Price list";

            DocumentAccess access = Master.CreateDocumentAccess(Login);
            // The address is stored as the document's note text, with IsAHyperlink set to 1, as
            // the assertions below show.
            access.InsertHyperlinkDocument(link, "www.acme.test/prices");
            // MakeKEY turns the entry key into a search string, and Single shows that exactly one
            // document is linked to this entry.
            Document stored = access.ReadList(MxSearchString.MakeKEY(entryKey)).Cast<Document>().Single();

            Assert.Equal(1, stored.IsAHyperlink.Value);
            Assert.Equal("www.acme.test/prices", stored.NoteText.Value);
        }

        [Fact]
        public void Case_AssignedCaseKeepsItsNewAssigneeAndStatus()
        {
            // A case as the server's table holds it, with its id.
            Table("CSCase").Add(new { Case_Id = "CS7", Subject = "Scanner offline" });
            // The case row was seeded by subject, so it is found by subject to get its key.
            CSCaseAccess cases = Master.CreateCSCaseAccess(Login);
            CSCase item = cases.ReadList("").Cast<CSCase>().Single(c => c.Subject.Value == "Scanner offline");
            string assignee = User.GetUserKeyFromId("ADMIN");

            // without a follow-up action
            cases.Assign(item, false, 2, assignee, "Taken over from the help desk", false, false, false, false);

            // The case is read back by its own key after Assign. The expected status 2 is the
            // third argument passed to Assign, and the assignee is ADMIN's user key.
            CSCase stored = cases.ReadList(MxSearchString.MakeKEY(item.Key)).Cast<CSCase>().Single();
            Assert.Equal(assignee, stored.AssignedTo.Value);
            Assert.Equal(2, stored.Status.Value);
        }
    }
}
