/*
 * Tests of the basic rules the data layer applies. They cover key parsing and key kinds, duplicate
 * client ids, whether an entry can be modified, date forms and ranges, mandatory fields and the
 * token cache. They also cover value ranges, keys read from ids, campaign team writes, entry
 * reset, recent favorite lists and note categories. Most tests seed rows into the shared in-memory
 * tables, call one access or data object and check its return value, the exception it throws or
 * the fields it sets. Private state such as the token cache is reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Valraria.Data;
using Xunit;

namespace Valraria.Data.Tests
{
    /// <summary>The rules, branches and error paths the jobs rest on.</summary>
    public class RuleTests : OnServer
    {
        [Fact]
        public void Keys_OfEachKindReadBackOnlyAsTheirKind()
        {
            // An address key gives back its client id and number; a text that is no key gives an empty key.
            int number = -1;
            // GetFromKey returns the client id and writes the number into the ref argument, so
            // number changes from -1 to 60001.
            Assert.Equal("C100", Address.GetFromKey(Address.ToAddressKey("C100", 60001), ref number));
            Assert.Equal(60001, number);
            Assert.False(new MxKey("not a key").IsForObject("ADDRESS"));
            // Reading Value1 from a CLIENT key that holds only C100 throws MxFindObjectException
            // instead of returning a value.
            Assert.Throws<MxFindObjectException>(() => new MxKey { ObjectName = "CLIENT", Value = "C100" }.Value1);

            // Each access class takes keys of its own kind only.
            string userKey = User.GetUserKeyFromId("ADMIN");
            // Given an address key, GetUsersFriendlyNameByKey gives an empty string, while the
            // calls below throw MxKeyTypeException for a user key.
            Assert.Equal("", Master.CreateUserAccess(Login).GetUsersFriendlyNameByKey(Address.ToAddressKey("ADMIN", 0)));
            Assert.Throws<MxKeyTypeException>(() => Master.CreateFavoriteListAccess(Login).GetDescription(userKey));
            Assert.Throws<MxKeyTypeException>(() => Master.CreateCSCaseAccess(Login).Delete(userKey));
            Assert.Throws<MxKeyTypeException>(() => Master.CreateOpportunityAccess(Login).IsCompletionReasonActive(userKey));
            Assert.Throws<MxKeyTypeException>(() => new Address(userKey));
        }

        [Fact]
        public void AbEntry_DuplicateClientIdAndManagedEntriesAreGuarded()
        {
            // Both rows are company entries; only the second has an assigned manager.
            Table("Account").Add(new { Client_Id = "BW5", Contact_Number = 0, Record_Type = Resources.EntryType_Company, Name = "Open Ltd" });
            Table("Account").Add(new { Client_Id = "BW6", Contact_Number = 0, Record_Type = Resources.EntryType_Company, Name = "Managed Ltd", Assigned_To = "JDOE" });
            AbEntryAccess access = Master.CreateAbEntryAccess(Login);

            Company duplicate = new Company();
            duplicate.ClientId.Value = "BW5";
            duplicate.CompanyName.Value = "Another Ltd";
            // A second company with an existing client id is refused on Insert with
            // MxDupKeyInsertException.
            Assert.Throws<MxDupKeyInsertException>(() => access.Insert(duplicate));

            // An entry no one manages is open to every user; one managed by another user keeps its manager and territory.
            List<Company> companies = access.ReadList().OfType<Company>().ToList();
            Company open = companies.Single(c => c.ClientId.Value == "BW5"), managed = companies.Single(c => c.ClientId.Value == "BW6");
            // m_bModifiable is read from the entries as ReadList returns them, with no further
            // call.
            Assert.True(open.Territory.m_bModifiable && open.AccountManager.m_bModifiable);
            Assert.False(managed.Territory.m_bModifiable || managed.AccountManager.m_bModifiable);
        }

        [Fact]
        public void Dates_AreReadInTheFormTheyAreWritten()
        {
            MxDateTime date = new MxDateTime("DT", "", true, true);
            date.Value = "2026-12-14 9:30";
            // A time set without seconds reads back with :00 seconds added.
            Assert.Equal("2026-12-14 9:30:00", date.Value);
            Assert.Throws<MxDateTimeIsValidException>(() => date.Value = "1899-12-31 09:00");
            Assert.Throws<MxDateTimeIsValidException>(() => date.Value = "2026-12-14 123:00");

            // A date moved by minutes (lead and end times) reads back as a date.
            date.ValueNoCheck = MxDateTime.AddMinutes("2026-12-14 09:00", -15);
            Assert.Equal("2026-12-14 08:45:00", date.Value);
            // Notes are dated in the mail-merge pattern.
            date.Value = new DateTime(2026, 12, 14, 10, 5, 0).ToString(MxDateTime.MxDateTimePattern);
            Assert.Equal("2026-12-14 10:05:00", date.Value);

            // A task needs its date.
            Task task = new Task();
            task.Text.Value = "No date yet";
            // A task with text but no date fails on Insert with MxMandatoryFieldException.
            Assert.Throws<MxMandatoryFieldException>(() => Master.CreateTaskAccess(Login).Insert(task));
        }

        [Fact]
        public void Token_CacheServesUnexpiredTokensOnly()
        {
            // ms_tokenCache is a private static field.
            FieldInfo cacheField = typeof(MxToken).GetField("ms_tokenCache", BindingFlags.NonPublic | BindingFlags.Static);

            // The cache may still be null if no token has been read, so a new dictionary is put in
            // its place.
            Dictionary<string, TokenCacheEntry> cache = (Dictionary<string, TokenCacheEntry>)cacheField.GetValue(null) ?? new Dictionary<string, TokenCacheEntry>();
            cacheField.SetValue(null, cache);
            // One entry expires five minutes from now and one expired a minute ago; both map to
            // the test's login.
            cache["LIVE0123456789abcdefs"] = new TokenCacheEntry { value = Login, expiration = DateTime.UtcNow.AddMinutes(5) };
            cache["GONE0123456789abcdefs"] = new TokenCacheEntry { value = Login, expiration = DateTime.UtcNow.AddMinutes(-1) };

            // An unexpired cached token gives back the cached login.
            Assert.Equal(Login, MxToken.RemoveCookieWrapper("LIVE0123456789abcdefs"));
            // An expired token is dropped and looked up in the token store again, which can't be reached here.
            Assert.ThrowsAny<Exception>(() => MxToken.RemoveCookieWrapper("GONE0123456789abcdefs"));
            // The expired entry is gone from the cache even though the lookup that followed it
            // threw.
            Assert.False(cache.ContainsKey("GONE0123456789abcdefs"));
        }

        [Fact]
        public void ValuesOutsideTheirRangeAreRefused()
        {
            OpportunityCompletionReason reason = new OpportunityCompletionReason(11);
            // The constructor's 11 is the status id; setting 9 throws
            // MxIntegerCheckValueInRangeException and leaves 11 in place.
            Assert.Throws<MxIntegerCheckValueInRangeException>(() => reason.StatusId.Value = 9);
            Assert.Equal(11, reason.StatusId.Value);

            CampaignReason campaignReason = new CampaignReason();
            // Assert.Throws needs exactly System.Exception, not a subclass; 16 is refused, while
            // 19 is taken and reads back unchanged.
            Assert.Throws<Exception>(() => campaignReason.Type = (CampaignReasonType)16);
            campaignReason.Type = (CampaignReasonType)19;
            Assert.Equal((CampaignReasonType)19, campaignReason.Type);
        }

        [Fact]
        public void AbEntry_KeyReadFromIdsIsOfTheRecordsType()
        {
            // A contact-type account at machine 1 and sequence 4711; the key read from those two
            // ids must be a contact key.
            Table("Account").Add(new { Client_Id = "KI1", Contact_Number = 3, Data_Machine_Id = 1, Sequence_Number = 4711, Record_Type = Resources.EntryType_Contact, Name = "Ann Smith" });

            Assert.True(new MxKey(Master.CreateAbEntryAccess(Login).ReadAbEntryKeyFromIds(1, 4711)).IsForObject(AbEntryAccess.TABLECONTACT));
        }

        [Fact]
        public void Campaign_TeamChangeIsWritten()
        {
            // The data object is created by name through the host; the as cast gives null if the
            // object is not an ICampaignData.
            BridaTix.ICampaignData data = new BridaTix.MaHostClass().CreateObject("Valraria.CampData", Login) as BridaTix.ICampaignData;
            // Team_Id starts at 65535, so reading 7 afterwards shows the write replaced it.
            data.Team_Id = 65535;
            Campaign campaign = new Campaign();
            campaign.Template.m_sValue = AutoCampaignTemplate.ConvertIdToKey(1);
            campaign.Team.Value = new MxKey { ObjectName = "mili", Value = "7" }.ToString();

            bool changed = false;
            // changed is passed by ref; the test does not check it.
            campaign.WriteViaCommand(data, true, ref changed);
            Assert.Equal(7, data.Team_Id);
        }

        [Fact]
        public void AbEntry_AResetEntryKeepsOneOfEachField()
        {
            Company company = new Company();
            int fields = company.FieldList.Count;
            company.Reset();
            // Reset must rebuild the fields in place, so the count is the same before and after.
            Assert.Equal(fields, company.FieldList.Count);
        }

        [Fact]
        public void FavoriteList_TheOneRecentListStoredIsReadBack()
        {
            // A user of its own, so that no other test's recent lists come first.
            string login = "CRMDB;user=FAVU;" + Guid.NewGuid().ToString("N");
            // The new login string is registered for user FAVU before any access uses it.
            BridaTix.MaHostClass.Server.AddLogin(login, "FAVU", "CRMDB", "localhost");
            Table("Users").Add(new { User_Id = "FAVU", Max_UD_Rights = new short[] { 0 } });
            // The config row names list 4201 as the user's last used entry list; the Favorites row
            // below is that list.
            Table("Config").Add(new { TaskCode = "FAVU", KeyCode = "LAST_USED_ENTRY_LIST", SubKeyCode = "", CharValue = "4201" });
            Table("Favorites").Add(new { Type_Id = 4201, Data_Type = 0, Related_To = 0, Private = 0, ReadPriv = 0, Description = "Key accounts" });

            // Single requires that exactly one recent list comes back.
            Assert.Equal(4201, Master.CreateFavoriteListAccess(login).ReadRecentEntryList().Cast<FavoriteList>().Single().m_FavLst_Id.m_iValue);
        }

        [Fact]
        public void Note_OfACaseGetsTheCaseCategories()
        {
            Table("CSCase").Add(new { Case_Id = "CASE52" });
            // The note is filed under the case id as its client id, with number 0.
            Table("Notes").Add(new { Client_Id = "CASE52", Contact_Number = 0, Entity_Type = 0, Text = "Called about the case" });

            // The note is read through an entry key built from the case id and 0; its category
            // option list variable must be 2.
            Note note = Master.CreateNoteAccess(Login).ReadList(MxSearchString.MakeKEY(AbEntry.ToAbEntryKey("CASE52", 0)), 0)[0];
            Assert.Equal(2, note.Category.m_iOptionListVariable);
        }
    }
}
