/*
 * Checks rules the model's value types keep, each on an object created from its schema under
 * OnContext's shared context. The rules cover ordering keys, parsing with range and culture
 * checks, text that parses back to the same value, display values, name and code mappings, and
 * predicates built from key clauses. Several tests set or parse a value and then read it back, so
 * they cover both directions of a conversion.
 */
using System.Linq;
using Valraria.Model;
using Xunit;

namespace Valraria.Model.Tests
{
    /// <summary>The rules the model's value types apply before anything is written.</summary>
    public class ValueTests : OnContext
    {
        [Fact]
        public void Currency_SortValuesPutDebtsFirstLargestDebtFirst()
        {
            var schema = new CurrencySchema(Context, new FieldCode("Amount"));
            var amounts = new[] { 50.0, -5.0, 5.0, -500.0 }.Select(v =>
            {
                var c = schema.CreateObject<Currency>();
                c.Value = v;
                c.CurrencyCode = "USD";
                return c;
            });

            // SortValue is compared as text in ordinal order, so its keys alone must give -500,
            // -5, 5, 50. Plain number text would not do this, since "-5" is a prefix of "-500" and
            // would sort before it.
            var sorted = amounts.OrderBy(c => c.SortValue, System.StringComparer.Ordinal).Select(c => c.Value);

            Assert.Equal(new[] { -500.0, -5.0, 5.0, 50.0 }, sorted);
        }

        [Fact]
        public void AddressGeoLocation_OutOfRangeCoordinatesAreRefusedAndTheOldValueKept()
        {
            var location = new GeoLocationSchema(Context, new FieldCode("GL")).CreateObject<GeoLocation>();

            // A space after the comma is accepted, but the stored display text has no space.
            Assert.True(location.TryParse("51.5, -0.25"));
            // Latitude 91 is outside ±90 and longitude -180.5 is outside ±180. Both parses fail
            // and the earlier value stays.
            Assert.False(location.TryParse("91,0"));
            Assert.False(location.TryParse("10,-180.5"));
            Assert.Equal("51.5,-0.25", location.DisplayValue);
        }

        [Fact]
        public void AddressGeoLocation_CommaDecimalCultureReadsItsOwnTextBack()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE the comma is the decimal separator, yet it also separates the two
            // coordinates. The parsed value and its display text must keep the point so the text
            // reads back unchanged.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var location = new GeoLocationSchema(Context, new FieldCode("GL")).CreateObject<GeoLocation>();

                Assert.True(location.TryParse("51.5,-0.25"));
                Assert.True(location.TryParse(location.DisplayValue));
                Assert.Equal("51.5,-0.25", location.DisplayValue);
            }
            finally
            {
                // Restoring the culture in finally keeps a failed assertion from leaving de-DE on
                // this thread for the tests that follow.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EmailAddress_NameComesBeforeTheAddressAndParsesBack()
        {
            var email = new EmailAddressSchema(Context, new FieldCode("Email")).CreateObject<EmailAddressField>();
            email.Address = "ann@example.com";
            email.DisplayName = "Ann Lee";

            // The name comes first and the address goes in angle brackets. Parsing that text must
            // give back both parts unchanged.
            Assert.Equal("Ann Lee <ann@example.com>", email.GetValue());
            Assert.True(email.ParseValue(email.GetValue()));
            Assert.Equal(new[] { "ann@example.com", "Ann Lee" }, new[] { email.Address, email.DisplayName });
        }

        [Fact]
        public void Folder_DisplayValueIsItsName()
        {
            var folder = new FolderSchema(Context, new FieldCode("Folder")).CreateObject<IFolderObject>();
            // The folder's display value must be whatever string sits in
            // FolderSchema.NameProperty.
            folder.Property<IStringValue>(FolderSchema.NameProperty).Value = "Key accounts";

            Assert.Equal("Key accounts", folder.DisplayValue);
        }

        [Fact]
        public void ClientType_SalesOrderNameMapsBackToOrder()
        {
            // Single requires ClientType2Entity to give exactly one name for Order, and
            // Entity2ClientType must map that name back to Order.
            Assert.Equal(ClientType.Order, Misc.Entity2ClientType(Misc.ClientType2Entity(ClientType.Order).Single()));
        }

        [Fact]
        public void FieldCode_AbsoluteCodeWithTwoAncestorsGivesItsSubProperty()
        {
            // With the code "/A/B/C", the part of "/A/B/C/Sub" after the code's own path and a
            // slash is "Sub".
            Assert.Equal("Sub", new FieldCode("/A/B/C").ParseSubProperty("/A/B/C/Sub"));
        }

        [Fact]
        public void Boolean_TwoFalseNamedItemsMakeItemZeroTrue()
        {
            // Both items have names starting "False", and ResolveTrueIndex must then give index 0.
            var items = new System.Collections.Generic.List<Access.UdfDefinitionRecord> { new Access.UdfDefinitionRecord { Name = "False A" }, new Access.UdfDefinitionRecord { Name = "False B" } };

            Assert.Equal(0, new BooleanSchema(Context, new FieldCode("Flag")).ResolveTrueIndex(items));
        }

        [Fact]
        public void LeadStatus_DisplayValueIsTheStatusText()
        {
            var status = new LeadStatusSchema(Context, new FieldCode("LeadStatus")).CreateObject<LeadStatus>();
            status.Status = LeadStatusSchema.Status.Converted;
            // Status is set as well, but DisplayValue must equal the text in the "RW" property.
            status.Property<IStringValue>("RW").Value = "Converted";

            Assert.Equal("Converted", status.DisplayValue);
        }

        [Fact]
        public void TextFunction_OverAFormattedNumberGivesASchema()
        {
            // The inner format step first, as parsing orders them.
            var fx = new MxFunction(Context, "Length");
            fx.Funclets.Add(new MxFunction.FormatFunclet("@FORMATN"));
            fx.Funclets.Add(new MxFunction.TextFunclet(MxFunction.TextFunclet.SupportedVerbs[0]));

            // CreateSchema starts from Amount's NumericSchema. With the first supported text verb
            // applied last, the result must be an IntegerSchema.
            Assert.IsType<IntegerSchema>(fx.CreateSchema(Context, new FieldCode("Amount"), new NumericSchema(Context, new FieldCode("Amount"))));
        }

        /// <summary>
        /// Keyed is the type the filter predicate reads, through its FolderKey field Key.
        /// </summary>
        public class Keyed { public FolderKey Key; }

        [Fact]
        public void Int32KeyClause_NotEqualLeavesOutTheGivenKey()
        {
            var schema = new MxInt32KeySchema(Context, new FieldCode("FolderKey"), null);
            // The "<>" clause against key 5 becomes a predicate over Keyed, so id 5 must give
            // false and id 6 true.
            var predicate = new Query.ExpressionFilter<Keyed>().GetPredicate(new Query.MxInt32KeyClause("<>", schema, new FolderKey(5)));

            Assert.Equal(new[] { false, true }, new[] { 5, 6 }.Select(id => predicate(new Keyed { Key = new FolderKey(id) })));
        }

        [Fact]
        public void SalesStage_DisplayValueIsItsNumber()
        {
            // Setting the numeric property under code "6124" to 3 must make DisplayValue the text
            // "3".
            var stage = new SalesStageSchema(Context, new FieldCode("SalesStage")).CreateObject<ISalesStageObject>();
            ((IMultiValue)stage).Property<INumeric>("6124").Value = 3;

            Assert.Equal("3", stage.DisplayValue);
        }
    }
}
