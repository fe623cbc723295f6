/*
 * Checks that access classes refuse a create or delete when the user's privilege columns lack the
 * needed bit. ContextAs builds a context for the user row the lambda gives. Each test then expects
 * MxAccessDeniedException and, where it is checked, its ErrorCode. Product setup and address
 * access get the user's Security through SetSecurity first; campaign, lead and user access are
 * used without it.
 */
using System;
using Valraria.Model;
using Valraria.Model.Access;
using Xunit;

namespace Valraria.Model.Tests
{
    /// <summary>The privilege checks the access classes make before they take a lock or open SQL Server.</summary>
    public class RightsTests : OnContext
    {
        [Fact]
        public void Campaign_CreateIsRefusedToAReadOnlyCampaignUser()
        {
            // Rights_Campaigns bit 1 is read, bit 2 insert.
            var reader = ContextAs("CMPREAD", () => new { User_Id = "CMPREAD", User_DisplayName = "Campaign reader", Rights_Campaigns = 1, Max_UD_Rights = new short[] { 0 } });
            var campaign = new CampaignSchema(reader, new FieldCode("Campaign")).CreateObject<ICampaignObject>();

            var access = reader.CreateAccess<ICampaignAccess>();

            // The cast selects the Create overload that takes CampaignAccessOptions for the null
            // argument.
            var e = Assert.Throws<MxAccessDeniedException>(() => access.Create(campaign, (CampaignAccessOptions)null));
            Assert.Equal(ErrorCode.CreateAccessDenied, e.ErrorCode);
        }

        [Fact]
        public void ProductSetup_CreateFollowsTheProductCatalogPrivilege()
        {
            // This user row sets no product catalogue rights column at all, so the create has to
            // be refused.
            var clerk = ContextAs("NOCATALOG", () => new { User_Id = "NOCATALOG", User_DisplayName = "No catalogue", Max_UD_Rights = new short[] { 0 } });
            var setup = new ProductSetupSchema(clerk, new FieldCode("ProductSetup")).CreateObject<IProductSetupObject>();

            using (var access = clerk.CreateAccess<IProductSetupAccess>())
            {
                // The user's Security is handed to the access before Create, so the privilege
                // check runs against this user.
                access.SetSecurity(clerk.Security);
                Assert.Throws<MxAccessDeniedException>(() => access.Create(setup, null));
            }
        }

        [Fact]
        public void Address_NumberZeroIsNotDeletedEvenWithEveryAddressRight()
        {
            // Rights_Client and Rights_Alt_Addr: 1 read, 2 insert, 4 modify, 8 delete.
            var editor = ContextAs("ADDREDIT", () => new { User_Id = "ADDREDIT", User_DisplayName = "Address editor", Rights_Client = 15, Rights_Alt_Addr = 15, Max_UD_Rights = new short[] { 0 } });
            var address = new AddressSchema(editor, new FieldCode("Address")).CreateObject<IAddressObject>();
            // Address number 0 is refused for delete even though both rights columns have every
            // bit set (15 = 1 + 2 + 4 + 8).
            address.ResetKey(new AddressKey("ENTRY1", 0));

            var access = editor.CreateAccess<IAddressAccess>();
            access.SetSecurity(editor.Security);

            var e = Assert.Throws<MxAccessDeniedException>(() => access.Delete(address));
            Assert.Equal(ErrorCode.DeleteAccessDenied, e.ErrorCode);
            address.ResetKey(new AddressKey("ENTRY1", 1));
            // With number 1 the delete may still fail for other reasons, so the assertion only
            // rules out an access denial.
            Assert.IsNotType<MxAccessDeniedException>(Record.Exception(() => access.Delete(address)));
        }
    
        [Fact]
        public void Lead_CreateIsRefusedWithoutTheLeadInsertRight()
        {
            // Rights_Lead = 1 grants read but not the insert bit.
            var clerk = ContextAs("NOLEADS", () => new { User_Id = "NOLEADS", User_DisplayName = "No leads", Rights_Lead = 1, Max_UD_Rights = new short[] { 0 } });
            var lead = new LeadSchema(clerk, new FieldCode("Lead")).CreateObject<ILeadObject>();

            var e = Assert.Throws<MxAccessDeniedException>(() => clerk.CreateAccess<ILeadAccess>().Create(lead, null, null));
            Assert.Equal(ErrorCode.CreateAccessDenied, e.ErrorCode);
        }

        [Fact]
        public void User_CreateIsRefusedBeforeValidationWithoutTheUserInsertRight()
        {
            var clerk = ContextAs("NOUSERS", () => new { User_Id = "NOUSERS", User_DisplayName = "No users", Rights_Users = 1, Max_UD_Rights = new short[] { 0 } });
            var user = new UserSchema(clerk, new FieldCode("User")).CreateObject<IUserObject>();

            // The user object has no fields set, and the expected CreateAccessDenied shows that
            // the refusal comes from the rights check.
            var e = Assert.Throws<MxAccessDeniedException>(() => clerk.CreateAccess<IUserAccess>().Create(user, null));
            Assert.Equal(ErrorCode.CreateAccessDenied, e.ErrorCode);
        }
    }
}
