/*
 * Checks that BuiltInTransformer.TransformRowToLead fails a row whose mapped value does not fit
 * its field in a lead schema with four typed properties. In that case it logs exactly one message,
 * which ends with the reason's resource text formatted with the field and the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using Valraria.Import.CSVImport.JSON;
using Xunit;

namespace Valraria.Import.CSVImport.Tests
{
    public class TransformerTests
    {
        static LeadSchema Schema()
        {
            var env = new MxEnvironment((Compatibility)217);
            var schema = new LeadSchema(env, new FieldCode("/Lead"));
            // A length of 10 lets "Smith" pass, while "Smithsonian-Jones" has 17 characters and
            // fails.
            schema.AddProperty("LastName", code => new MxStringSchema(env, code) { MaxLength = 10 });
            schema.AddProperty("Score", code => new MxIntegerSchema(env, code));
            schema.AddProperty("Since", code => new MxDateTimeSchema(env, code));
            schema.AddProperty("Active", code => new MxBooleanSchema(env, code));
            return schema;
        }

        [Theory]
        [InlineData("Score", "12", null)]
        [InlineData("LastName", "Smithsonian-Jones", "DATATYPE_STRING_LENGTH")]
        [InlineData("Score", "12x", "DATATYPE_NOT_A_NUMBER")]
        [InlineData("Score", "1.5", "DATATYPE_NUMBER_OUT_OF_RANGE")]
        [InlineData("Since", "2024-02-30", "DATATYPE_NOT_A_DATE")]
        [InlineData("Active", "maybe", "DATATYPE_NOT_BOOLEAN")]
        [InlineData("Region", "North", "FAIL_REASON_UNRECOGNIZED_FIELD")]
        public void TransformRow_FailsTheRowOnAValueThatDoesNotFitItsField(string field, string value, string reason)
        {
            // Map columns count from 1: column 1 is "Smith" and column 2 is the value under test.
            var row = new ImportRow { Columns = new List<object> { "Smith", value }, logMessages = new List<string>() };
            var map = new[] { new MapField { Field = "LastName", Column = 1, Options = new FieldOptions() }, new MapField { Field = field, Column = 2, Options = new FieldOptions() } };
            Scope scope;
            var lead = new BuiltInTransformer().TransformRowToLead("@lead", row, Schema(), null, map, new Scope("Key"), out scope);

            Assert.Equal(reason != null, row.bFailed);
            if (reason == null)
                Assert.Equal(12, lead.Property<MxInteger>("Score").Value);
            else
                Assert.EndsWith(String.Format(ImportString.ResourceManager.GetString(reason), field, value), row.logMessages.Single());
        }
    }
}
