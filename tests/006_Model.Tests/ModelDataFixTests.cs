/*
 * Checks several model-layer pieces against the in-memory server that OnContext opens. One test
 * sees what an audit entry's value change does to a list field, and one sees how a connection
 * string is built for a login. Others check that two SQL field builders resolve columns, that a
 * user accessor follows a granted right, and that the email profile searcher reads stored rows
 * within a record limit. Rows a test adds to a server table are not removed afterwards.
 */
using System.Linq;
using Valraria.Model;
using Xunit;

namespace Valraria.Model.Tests
{
    /// <summary>Values that an audit entry puts into an object's fields.</summary>
    public class ModelDataFixTests : OnContext
    {
        [Fact]
        public void AuditEntry_ListFieldTakesOnlyTheAuditedItems()
        {
            // The field starts with item "1" and the audited list holds only "2".
            var field = new StringEnumField(new StringEnumSchema(Context, new FieldCode("Colour")));
            field.Add(new StringItemKey("1"));
            var audited = new MxListEnumBase<string>();
            audited.Add("2");

            // The audited list is the new half of a ValuePair whose old half is null. After Apply
            // the field must hold "2" alone, so the change replaces the items rather than adding
            // to them.
            new ListAuditEntry(Context).Apply(field, audited);

            Assert.Equal(new[] { "2" }, field.Select(k => k.Value).ToArray());
        }

        [Fact]
        public void DatabaseConnection_LoginEndingInSaKeepsSqlAuthentication()
        {
            // The login "lisa" ends in "sa". Parsed with SqlConnectionStringBuilder, the built
            // string must leave IntegratedSecurity false. The second argument joins the address
            // book name and a server and database string with MxKey.JoinEncoded.
            string connection = DatabaseConnection.BuildConnectionString("lisa", MxKey.JoinEncoded("CRMDB", "server=SalesDB;database=CRM"));

            Assert.False(new System.Data.SqlClient.SqlConnectionStringBuilder(connection).IntegratedSecurity);
        }

        [Fact]
        public void AddressSqlBuilder_EveryResolvedColumnHasAType()
        {
            // The builder starts on a new, empty command. FindOrAddField must give a non-null
            // field for each name taken from the string table.
            var builder = new AddressSqlBuilder(Context, new System.Data.SqlClient.SqlCommand());

            Assert.NotNull(builder.FindOrAddField(StringTableLoader.GetString(46126)));
            Assert.NotNull(builder.FindOrAddField(StringTableLoader.GetString(43973)));
        }

        [Fact]
        public void CampaignFieldBuilder_EveryResolvedColumnHasAType()
        {
            // Same check as for the address builder, with two names resolved by the campaign field
            // builder.
            var builder = new CampaignFieldBuilder(Context, new System.Data.SqlClient.SqlCommand());

            Assert.NotNull(builder.FindOrAddField(StringTableLoader.GetString(82715)));
            Assert.NotNull(builder.FindOrAddField(StringTableLoader.GetString(82707)));
        }

        [Fact]
        public void UserAccessor_CanReadWhenTheSecurityHandlerAllowsIt()
        {
            // This user's row sets Rights_Users to 1, and the accessor for that context must
            // report CanRead with null arguments and an empty scope.
            var reader = ContextAs("USERREADER", () => new { User_Id = "USERREADER", User_DisplayName = "User reader", Rights_Users = 1, Max_UD_Rights = new short[] { 0 } });

            using (var access = new UserAccessor(reader, null))
                Assert.True(access.CanRead(null, null, new Scope()));
        }

        [Fact]
        public void EmailProfileSearcher_ReadsAStoredProfile()
        {
            // Reading one stored profile with 0 as the last argument must still return true.
            Table("EmailProfileTbl").Add(new { Email_Address = "stored@example.com", Email_Type = 1 });

            using (var searcher = new Valraria.Model.Access.EmailProfileSearcher(Context))
                Assert.True(searcher.Read(new EmailProfileSchema(Context, new FieldCode("EmailProfile")), new Scope(), null, 0));
        }

        [Fact]
        public void EmailProfileSearcher_ReadsNoMoreThanMaxRecords()
        {
            // Three rows share one address with types 1 to 3, and earlier rows may be in the same
            // table too. With a limit of 2 the searcher must then hold exactly 2.
            for (int type = 1; type <= 3; type++)
                Table("EmailProfileTbl").Add(new { Email_Address = "limit@example.com", Email_Type = type });

            using (var searcher = new Valraria.Model.Access.EmailProfileSearcher(Context))
            {
                searcher.Read(new EmailProfileSchema(Context, new FieldCode("EmailProfile")), new Scope(), null, 2);
                Assert.Equal(2, searcher.Count());
            }
        }

        /// <summary>
        /// ListAuditEntry makes AuditEntry concrete so the test can call ApplyValueChange through
        /// Apply. Its other overrides do nothing, and NextIndex returns 0.
        /// </summary>
        private sealed class ListAuditEntry : AuditEntry
        {
            public ListAuditEntry(IAccessContext context) : base(context) { }

            public void Apply(IValue target, IValue audited)
            {
                ApplyValueChange(target, "Colour", new ValuePair<IValue>(null, audited), true);
            }

            public override void ApplyCreated(Mutable target, IScope scope) { }
            public override void ApplyModified(Mutable target, IScope scope) { }
            public override void Populate(Mutable target, IScope scope) { }
            public override void Populate(IObject target, MxObjectSchema schema, IScope scope) { }
            public override void ReadRecord(global::AuditLogEntry record) { }
            public override int NextIndex(ref int index) { return 0; }
        }
    }
}
