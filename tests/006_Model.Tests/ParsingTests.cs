/*
 * Checks texts the model reads back. An unclosed template opener stays plain text, and a task key
 * with a non-numeric id fails TryParse. A numeric clause keeps 1.5 through its XML under a
 * comma-decimal culture, and a weekly generator gives no date past its end.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Valraria.Model;
using Valraria.Model.Query;
using Xunit;

namespace Valraria.Model.Tests
{
    /// <summary>Texts the model reads back: templates, keys, stored conditions and recurring dates.</summary>
    public class ParsingTests : OnContext
    {
        [Fact]
        public void Template_AnUnclosedFieldOpenerStaysAsWritten()
        {
            var parser = new Parser(null);
            parser.Parse("Save {% today");

            // Single() also asserts that the parser turned the whole text into exactly one
            // sequence.
            Assert.Equal("Save {% today", parser.Sequences.Single().Value);
        }

        [Fact]
        public void TaskKey_ANonNumericIdIsRefused()
        {
            // The key text is Base64 of the UTF-8 bytes of "Task", a tab and "abc"; the id part is
            // not a number, so TryParse returns false.
            Assert.False(new TaskKey().TryParse(Convert.ToBase64String(Encoding.UTF8.GetBytes("Task\tabc"))));
        }

        [Fact]
        public void NumericCondition_KeepsItsFractionThroughXmlUnderACommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 1.5 as "1,5", so a culture-dependent format or parse in ToXml or
            // ParseXml would lose the fraction.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var schema = new NumericSchema(Context, new FieldCode("N"));
                var value = schema.CreateObject<Numeric>();
                value.Value = 1.5;
                var clause = new NumericClause("=", schema, value);

                clause.ParseXml(clause.ToXml());

                Assert.Equal(1.5, clause.Value);
            }
            finally
            {
                // Restoring the culture in finally keeps later code on this thread from running
                // under de-DE.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void WeeklyPattern_GivesNoDateAfterTheEnd()
        {
            // Monday 2 to Monday 9 March 2026, every Friday.
            var dates = new RecurringPatternSchema.WeeklyGenerator(new DateTime(2026, 3, 2), new DateTime(2026, 3, 9), 1, DayOfWeek.Friday);

            // Interval 1 over a one-week range contains one Friday, so exactly one date is
            // expected and the end bound adds none.
            Assert.Equal(new[] { new DateTime(2026, 3, 6) }, dates);
        }
    }
}
