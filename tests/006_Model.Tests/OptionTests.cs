/*
 * Reads the options that the field-option access returns for a case-priority field and expects the
 * Low, Medium and High values in that order.
 */
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using Xunit;

namespace Valraria.Model.Tests
{
    /// <summary>The option lists that the field-option access answers without SQL Server.</summary>
    public class OptionTests : OnContext
    {
        [Fact]
        public void FieldOptions_CasePriorityOffersEachPriorityInOrder()
        {
            var priority = new CasePrioritySchema(Context, new FieldCode("Priority"));

            using (var options = Context.CreateAccess<IFieldOptionAccess>())
            {
                // Only each option's Value is kept; order matters, because the array is compared
                // element by element with the enum values cast to int.
                var values = options.Read(priority, null, null).Select(v => v.Value).ToArray();

                Assert.Equal(new[] { (int)CasePrioritySchema.Priority.Low, (int)CasePrioritySchema.Priority.Medium, (int)CasePrioritySchema.Priority.High }, values);
            }
        }
    }
}
