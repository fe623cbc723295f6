/*
 * Checks that EntityRowCache lets a left value or a type value at one index be set, cleared with
 * null and set again, and that reading it back gives the last value.
 */
using Valraria.Model;
using Xunit;

namespace Valraria.Model.Tests
{
    /// <summary>Link values held for an entry before it is saved.</summary>
    public class LinkValueTests : OnContext
    {
        [Fact]
        public void EntityRowCache_LeftValueCanBeSetAgainAfterItWasCleared()
        {
            var links = new EntityRowCache(Context) { Key = new AbEntryKey("X1", 0) };
            // The field is added before any value is set, and index 10 is then used for every set
            // and read.
            links.AddLeftField(null);
            links.SetLeftValue(10, "first");

            // Setting null clears the value, and the following set at the same index must still
            // take effect.
            links.SetLeftValue(10, null);
            links.SetLeftValue(10, "second");

            Assert.Equal("second", links.GetLeftValue(10));
        }

        [Fact]
        public void EntityRowCache_TypeValueCanBeSetAgainAfterItWasCleared()
        {
            var links = new EntityRowCache(Context) { Key = new AbEntryKey("X1", 0) };
            links.AddTypeField(null);
            links.SetTypeValue(10, "first");

            links.SetTypeValue(10, null);
            links.SetTypeValue(10, "second");

            Assert.Equal("second", links.GetTypeValue(10));
        }
    }
}
