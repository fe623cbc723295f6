/*
 * Checks that Update throws InvalidKeyException for a notification setup, an import or an import
 * template that was never saved. Each object comes straight from its schema's CreateObject, so it
 * has no saved key, and each access is given Context.Security before the call.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Xunit;

namespace Valraria.Model.Tests
{
    /// <summary>Writes the access classes refuse before they reach SQL Server.</summary>
    public class WriteTests : OnContext
    {
        [Fact]
        public void NotificationSetup_UpdateOfAnUnsavedSetupIsRefused()
        {
            var setup = new NotificationSetupSchema(Context, new FieldCode("NotificationSetup")).CreateObject<INotificationSetupObject>();

            using (var access = Context.CreateAccess<INotificationSetupAccess>())
            {
                access.SetSecurity(Context.Security);
                // The setup was only created in memory, so it has no saved key and Update refuses
                // it.
                Assert.Throws<InvalidKeyException>(() => access.Update(setup, null));
            }
        }

        [Fact]
        public void Import_UpdateOfAnUnsavedImportOrTemplateIsRefused()
        {
            var import = new ImportSchema(Context, new FieldCode("Import")).CreateObject<IImportObject>();
            var template = new ImportTemplateSchema(Context, new FieldCode("ImportTemplate")).CreateObject<IImportTemplateObject>();

            using (var access = Context.CreateAccess<IImportAccess>())
            using (var templates = Context.CreateAccess<IImportTemplateAccess>())
            {
                access.SetSecurity(Context.Security);
                templates.SetSecurity(Context.Security);
                // Both accesses are checked in one test, and the import and the template fail the
                // same way.
                Assert.Throws<InvalidKeyException>(() => access.Update(import, null));
                Assert.Throws<InvalidKeyException>(() => templates.Update(template, null));
            }
        }
    }
}
