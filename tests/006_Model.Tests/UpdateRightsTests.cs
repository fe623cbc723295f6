/*
 * Checks that the product setup access refuses an update for a user without the product catalogue
 * right and not for one who has the modify bit. Each user gets their own login and context on the
 * in-memory server.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Xunit;

namespace Valraria.Model.Tests
{
    /// <summary>The rights the access classes check before an update is written.</summary>
    public class UpdateRightsTests : OnContext
    {
        [Fact]
        public void ProductSetup_UpdateFollowsTheProductCatalogPrivilege()
        {
            // NOCATALOG's row sets no Rights_ProductCatalog.
            var clerk = ContextAs("NOCATALOG", () => new { User_Id = "NOCATALOG", User_DisplayName = "No catalogue", Max_UD_Rights = new short[] { 0 } });
            var setup = new ProductSetupSchema(clerk, new FieldCode("ProductSetup")).CreateObject<IProductSetupObject>();
            setup.Key.Assign(1, "SETUP1", 0);

            using (var access = clerk.CreateAccess<IProductSetupAccess>())
            {
                // SetSecurity gives the access this user's security before Update checks rights.
                access.SetSecurity(clerk.Security);
                // Update must throw MxAccessDeniedException carrying ErrorCode.UpdateAccessDenied.
                var e = Assert.Throws<MxAccessDeniedException>(() => access.Update(setup, new Scope()));
                Assert.Equal(ErrorCode.UpdateAccessDenied, e.ErrorCode);
            }

            // Rights_ProductCatalog: 1 read, 2 insert, 4 modify, 8 delete.
            var editor = ContextAs("CATALOGEDIT", () => new { User_Id = "CATALOGEDIT", User_DisplayName = "Catalogue editor", Rights_ProductCatalog = 4, Max_UD_Rights = new short[] { 0 } });
            using (var access = editor.CreateAccess<IProductSetupAccess>())
            {
                access.SetSecurity(editor.Security);
                // Only access denial is ruled out here. Any other outcome of Update, thrown or
                // not, passes.
                Assert.IsNotType<MxAccessDeniedException>(Record.Exception(() => access.Update(setup, new Scope())));
            }
        }
    }
}
