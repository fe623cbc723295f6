/*
 * Checks several jobs of the object model through the Context of the OnContext base. It covers how
 * CreateAccess turns an access interface, or an explicit name, into a concrete class, and that
 * case rights follow a login user's privilege columns. It also checks that $TODAY resolves against
 * Context.DateTimeContext, and that folder access validates before it writes. Table(...) reads
 * stored rows back, so the folder tests can compare the UDFDefsTbl row count before and after
 * create and delete.
 */
using System;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using static Valraria.Model.MetadataSchema;
using Xunit;

namespace Valraria.Model.Tests
{
    /// <summary>One test per job of the object model that runs here, through AccessContext and what it registers.</summary>
    public class JobTests : OnContext
    {
        [Fact]
        public void Registry_InterfaceNameBuildsItsDefaultClass()
        {
            using (var notes = Context.CreateAccess<INoteAccess>())
            using (var folders = Context.CreateAccess<IFolderAccess>())
            {
                // The expected class names fix the default registration for each interface, so
                // renaming either class fails this check.
                Assert.Equal("NoteAccess4", notes.GetType().Name);
                Assert.Equal("UdfSetupFolderAccess", folders.GetType().Name);
            }
        }

        [Fact]
        public void Registry_UnknownKeyIsRefused()
        {
            // An fname that matches no registration throws MxException rather than falling back to
            // the interface's default class.
            Assert.Throws<MxException>(() => Context.CreateAccess<INoteAccess>(fname: "NoSuchAccess"));
        }

        [Fact]
        public void Rights_CaseRightsFollowTheLoginUsersPrivileges()
        {
            // The CLERK row is added only when it is absent, so running this again against the
            // same Users table does not duplicate it.
            if (!Table("Users").Rows.Any(r => Equals(r["User_Id"], "CLERK")))
                Table("Users").Add(new { User_Id = "CLERK", User_DisplayName = "Clerk", Rights_CustomerService = 1, Max_UD_Rights = new short[] { 0 } });
            // The Guid suffix makes each login token unique, so every run registers a new login
            // instead of reusing one.
            string login = "CRMDB;user=CLERK;" + Guid.NewGuid().ToString("N");
            BridaTix.MaHostClass.Server.AddLogin(login, "CLERK", "CRMDB", "localhost");
            var security = new ValrariaDataSecurityContext(login, "Tests", "CRMDB", "CLERK");

            // With Rights_CustomerService = 1 the case handler grants read and refuses create,
            // which is what the two assertions expect.
            Assert.True(security.CaseHandler.CanRead());
            Assert.False(security.CaseHandler.CanCreate());
        }

        [Fact]
        public void DateExpression_TodaySpansTheContextsDay()
        {
            var evaluator = new DateTimeEvaluator(new DateTimeSchema(Context.DateTimeContext, Context, new FieldCode("DateApp")), null);
            DateTime from, to;

            // $TODAY gives a range from midnight to 23:59:59 of the day held by the context's
            // DateTimeContext, not the machine clock's day.
            Assert.True(evaluator.GetDateTimeRange(out from, out to, "$TODAY"));
            Assert.Equal(new DateTime(2026, 3, 10), from);
            Assert.Equal(new DateTime(2026, 3, 10, 23, 59, 59), to);
        }

        [Fact]
        public void UdfFolder_WithoutAppliesToIsRefusedBeforeTheWrite()
        {
            var folder = new FolderSchema(Context, new FieldCode("Folder")).CreateObject<IFolderObject>();
            folder.Property<IStringValue>(FolderSchema.NameProperty).Value = "Regional managers";
            // The count is taken before the attempt so the last assertion can show that no row was
            // written.
            int rows = Table("UDFDefsTbl").Rows.Count;

            using (var access = Context.CreateAccess<IFolderAccess>())
                Assert.StartsWith("Cannot create ", Assert.Throws<ObjectValidationException>(() => access.Create(folder)).Message);
            Assert.Equal(rows, Table("UDFDefsTbl").Rows.Count);
        }

        [Fact]
        public void UdfFolder_CreatedGetsTheKeyOfItsRowAndIsDeletedByIt()
        {
            var folder = new FolderSchema(Context, new FieldCode("Folder")).CreateObject<IFolderObject>();
            folder.Property<IStringValue>(FolderSchema.NameProperty).Value = "Key accounts";
            // Adding aeAll to AppliesTo lets this folder pass the validation that the previous
            // test trips.
            folder.Property<AppliesToEnumSchema.AppliesToEnum>(FolderSchema.AppliesToProperty).Add(AppliesToEnumSchema.aeAll);

            int rows = Table("UDFDefsTbl").Rows.Count;

            using (var access = Context.CreateAccess<IFolderAccess>())
            {
                Assert.True(access.Create(folder));
                var row = Table("UDFDefsTbl").Rows.Last();
                // Count and key are compared together: exactly one row was added, and the folder's
                // Key.Id equals that last row's Type_Id.
                Assert.Equal(new object[] { rows + 1, folder.Key.Id }, new[] { Table("UDFDefsTbl").Rows.Count, row["Type_Id"] });

                // Delete finds the row through that key, and the count back at its start value
                // shows that exactly one row went.
                Assert.True(access.Delete(folder));
                Assert.Equal(rows, Table("UDFDefsTbl").Rows.Count);
            }
        }
    }
}
