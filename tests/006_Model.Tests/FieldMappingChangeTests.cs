using System.Collections.Generic;
using Xunit;

namespace Valraria.Model.Tests
{
    /// <summary>How the slots of a field mapping are sorted into rows to add, change and delete before a write.</summary>
    public class FieldMappingChangeTests
    {
        [Fact]
        public void NewMapping_SlotWithoutARowIsSkipped()
        {
            var filled = new FieldMapping2(null) { Row = new FieldMappingWriter.MappingRow(7, 1, "Company", "Firm") };
            var slots = new Dictionary<int, FieldMapping2> { { 0, new FieldMapping2(null) }, { 1, filled } };
            List<FieldMappingWriter.MappingRow> add = null, mod = null, del = null;

            FieldMapping2.ClassifyRows(ref add, ref mod, ref del, null, slots);

            Assert.Equal(new[] { filled.Row }, add);
            Assert.Null(mod);
            Assert.Null(del);
        }
    }
}
