/*
 * Tests of the data layer's rights, key field lists, leads, currencies, team members, field
 * definitions, opportunity strategies and users, each run through an access object from the
 * inherited AddressBookMaster. Each test first seeds rows into the in-memory server's tables
 * through the inherited Table helper. It then calls one access method, some of them private and
 * reached by reflection. Last, it reads the server table or the returned object back. The tables
 * belong to the one static server, so each test filters rows by the ids and numbers it seeded.
 */
using System.Linq;
using System.Reflection;
using Valraria.Data;
using Xunit;

namespace Valraria.Data.Tests
{
    /// <summary>Rights, key field lists and lead keys, with one entry, none, or a nonzero number.</summary>
    public class ListAndRightsTests : OnServer
    {
        /// <summary>
        /// Update gets one owner with full access and one with read access, and must store a row
        /// for each.
        /// </summary>
        [Fact]
        public void EntityRights_AnUpdateWithOneOwnerInEachListStoresBoth()
        {
            EntityRights rights = new EntityRights(EntityTypes.Opportunity, 7, 4101);
            rights.AddSingleFullAccessUser("JDOE");
            rights.AddSingleReadAccessUser("ANN");
            Master.CreateEntityRightsAccess(Login).Update(rights);

            // Each stored row is flattened to "owner=rights" and sorted, so the check holds
            // whatever order Update writes the rows in.
            var stored = Table("RowLevelRights").Rows.Where(r => Equals(r["Master_Sequence_Number"], 4101))
                .Select(r => r["Owner_Id"] + "=" + r["Rights"]).OrderBy(s => s);
            Assert.Equal(new[] { "ANN=2", "JDOE=1" }, stored);
        }

        [Fact]
        public void AbEntryAccess_AnEntryOfSeveralManagersIsOpenToTheGivenUserAmongThem()
        {
            Table("Account").Add(new { Client_Id = "AM4105", Contact_Number = 0, Assigned_To = MxMa.USER_NAME_SYSTEM, Data_Machine_Id = 1, Sequence_Number = 4105 });
            // The rights row ties the checked user to the account through the account's data
            // machine id and sequence number.
            Table("RowLevelRights").Add(new { Master_Table_Id = 1001, Master_Data_Machine_Id = 1, Master_Sequence_Number = 4105, Owner_Id = "JDOE" });
            Individual entry = new Individual();
            entry.ClientId.Value = "AM4105";
            entry.BuildKey();
            entry.AccountManager.m_sValue = User.MakeKey(StringLookup.GetString(25254));
            User admin = new User(), manager = new User();
            admin.UserId.Value = "ADMIN";
            // Each user's key is rebuilt from its id after the id is set, before the user is used.
            admin.UpdateKey();
            manager.UserId.Value = "JDOE";
            manager.UpdateKey();
            AbEntryAccess access = Master.CreateAbEntryAccess(Login);
            // The session's user is ADMIN; JDOE, one of the entry's managers, is the user checked.
            access.SetCurrentUser(admin);

            // CanUserAccessEntry is not public, so it is reached by reflection; Invoke wraps
            // anything it throws in TargetInvocationException.
            MethodInfo check = typeof(AbEntryAccess).GetMethod("CanUserAccessEntry", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool)check.Invoke(access, new object[] { manager, entry }));
        }

        [Fact]
        public void KeyFieldList_DeletingAListWithNoAssignmentRowLeavesOtherListsAlone()
        {
            // This row belongs to list 4102, while the delete below names list 4103, which has no
            // assignment row of its own.
            Table("Favorites").Add(new { Type_Id = 4102, Data_Type = 1, Related_To = 1, Process_Id = 0 });
            Master.CreateUdfAccess(Login).DeleteKeyFieldList(new MxKey { ObjectName = "KeyFieldList", Value = "4103" }.ToString());

            // Exactly one 4102 row must remain, so the delete must not reach the rows of any other
            // list.
            Assert.Single(Table("Favorites").Rows.Where(r => Equals(r["Type_Id"], 4102)));
        }

        [Fact]
        public void Lead_ReadBackIsFoundByItsIdAndNumber()
        {
            Table("Lead").Add(new { Lead_Id = "LD4104", Lead_Number = 3, Last_Name = "Moss" });
            LeadList leads = Master.CreateLeadAccess(Login).ReadList();

            // The key is rebuilt from the lead's id and number, so GetItem finds the lead only if
            // ReadList keys its items the same way.
            Assert.Equal("LD4104", leads.GetItem(Lead.ToLeadKey("LD4104", 3)).LeadId.Value);
        }

        [Fact]
        public void CurrencyAccess_AnUpdateStoresTheModifierAsAUserId()
        {
            Table("Currency").Add(new { Record_Id = 5101, Currency_Id = "XAU", Name = "Gold", Modified_By_Id = "ADMIN" });
            CurrencyAccess access = Master.CreateCurrencyAccess(Login);
            // The currency is picked by its short name, which must hold the seeded Currency_Id.
            Currency gold = access.ReadList().Cast<Currency>().Single(c => c.ShortName.m_sValue == "XAU");
            gold.Name.m_sValue = "Gold bullion";
            access.Update(gold);

            // After the update, Modified_By_Id must still hold the plain id ADMIN.
            Assert.Equal("ADMIN", Table("Currency").Rows.Single(r => Equals(r["Record_Id"], 5101))["Modified_By_Id"]);
        }

        [Fact]
        public void CurrencyAccess_AnUpdateWithoutARateKeepsTheCurrentRate()
        {
            Table("Currency").Add(new { Record_Id = 5102, Currency_Id = "XAG", Name = "Silver", Modified_By_Id = "ADMIN" });
            CurrencyAccess access = Master.CreateCurrencyAccess(Login);
            Currency silver = access.ReadList().Cast<Currency>().Single(c => c.ShortName.m_sValue == "XAG");
            // Update with a rate leaves 2.5 as the object's current rate; the later Update without
            // a rate must not change it.
            access.Update(silver, 2.5);
            silver.Name.m_sValue = "Silver bullion";
            access.Update(silver);

            Assert.Equal(2.5, silver.CurrentRate.m_dValue);
        }

        [Fact]
        public void TeamMemberList_AMemberMadeForATeamAndUserIsFoundByItsKey()
        {
            // The team key is built from 4106 and 1; the member's key is expected to be that team
            // key, the key delimiter and the user id.
            string team = Team.BuildKey(4106, 1);
            TeamMemberList members = new TeamMemberList();
            members.Add(new TeamMember(team, User.MakeKey("JDOE")));

            Assert.NotNull(members.GetItem(new MxKey { ObjectName = "TeamMemberRow", Value = team + MxKey.DELIM + "JDOE" }.ToString()));
        }

        [Fact]
        public void UdfAccess_ServiceItemDefinitionsReadAfterTheProblemOnesAreTheirOwn()
        {
            foreach (int type in new[] { 4107, 4108 })
            {
                // Both definitions share table 1; the enum table mask makes 4107 a service item
                // and 4108 a problem.
                Table("DetailDefs").Add(new { Table_Id = 1, Type_Id = type, sxM_IF_ENUM_TYPE = type, Style_Id = 256, sxM_IF_SO_TYPE = "2", Priv = 0, ReadPriv = 0,
                    sxM_IF_ENUM_TABLE = type == 4107 ? UdfAccess.IT_MASK_SERVICEITEM : UdfAccess.IT_MASK_PROBLEM });
            }
            UdfAccess access = Master.CreateUdfAccess(Login);
            // The problem list is read first, so the service-item read below comes after it and
            // must still hold its own 4107 definition.
            access.ReadUdfDefinitionList(new MxKey { ObjectName = MxClass.sxMxcProblem, Value = "1" }.ToString(), false);

            UdfDefinitionList items = access.ReadUdfDefinitionList(new MxKey { ObjectName = MxClass.sxMxcServiceItem, Value = "1" }.ToString(), false);
            Assert.Contains(items.Cast<UdfDefinition>(), d => d.m_iTypeId == 4107);
        }

        [Fact]
        public void OpportunityAccess_AStrategyUpdateRemovesOnlyTheStandingRowsOfDroppedRoles()
        {
            // Two standing rows for roles 11 and 12; the strategy below keeps only role 11.
            foreach (int id in new[] { 11, 12 })
                Table("OppLink").Add(new { Opp_Id = "OPP5301", Opp_Type = 0, Type = 3, Step_Id = id });
            OpportunityStrategy strategy = new OpportunityStrategy();
            OpportunityRole role = new OpportunityRole();
            role.OpportunityRoleId.m_iValue = 11;
            strategy.Roles.Add(role);
            strategy.SuccessFactors.Add(new OpportunitySuccessFactor());

            // UpdateDBStrategy is not public, so it is called by reflection with the opportunity
            // id and the strategy.
            typeof(OpportunityAccess).GetMethod("UpdateDBStrategy", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Master.CreateOpportunityAccess(Login), new object[] { "OPP5301", strategy });
            // Exactly one row may remain for the opportunity: the one for role 11.
            Assert.Equal(new object[] { 11 }, Table("OppLink").Rows.Where(r => Equals(r["Opp_Id"], "OPP5301")).Select(r => r["Step_Id"]));
        }

        [Fact]
        public void UserAccess_AnUpdateKeepsTheStoredLoginBits()
        {
            // Disabled is seeded as 224, and the update of the user read back must write that
            // value unchanged.
            Table("Users").Add(new { User_Id = "WANDA", Disabled = 224, Max_UD_Rights = new short[] { 0 } });
            Table("UserDetails").Add(new { User_Id = "WANDA" });
            UserAccess access = Master.CreateUserAccess(Login);
            access.Update(access.GetUser(User.MakeKey("WANDA")));

            Assert.Equal(224, System.Convert.ToInt32(Table("Users").Rows.Single(r => Equals(r["User_Id"], "WANDA"))["Disabled"]));
        }

        [Fact]
        public void UserAccess_TheContactGridLayoutIsReadIntoTheContactGrid()
        {
            // Max_UD_Rights is given as a one-element array, as in every Users row these tests
            // seed.
            Table("Users").Add(new { User_Id = "CORA", Contact_Col_Code = "12", Max_UD_Rights = new short[] { 0 } });

            Assert.Equal("12", Master.CreateUserAccess(Login).GetUser(User.MakeKey("CORA")).DefaultColumnSetups.ContactGrid.Value);
        }
    }
}
