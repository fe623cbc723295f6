/*
 * Evaluates LIKE clauses in memory with QueryEvaluator on the D field of an add-on detail. It
 * checks that % matches any run of characters, that ? matches exactly one, and that case is
 * ignored.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Xunit;

namespace Valraria.Model.Tests
{
    /// <summary>The in-memory evaluation of LIKE clauses on a string field.</summary>
    public class StringLikeEvaluationTests : OnContext
    {
        private bool Like(string value, string pattern)
        {
            var schema = new AddOnDetailSchema(Context, new FieldCode("AddOnDetail"));
            var detail = schema.CreateObject<AddOnDetailObject>();
            ((IMultiValue)detail).Property<IStringValue>("D").Value = value;
            var description = schema["D"];
            // The description field is made queryable with Clause.FieldOperators before a
            // StringClause is built on it.
            description.Queryable = Clause.FieldOperators;

            return new QueryEvaluator<AddOnDetailObject>(Context).Evaluate(new StringClause("like", description, pattern), detail);
        }

        [Fact]
        public void Like_PercentMatchesAnyRunOfCharacters()
        {
            // "annual%" matches "Annual support" despite the capital A, so the comparison ignores
            // case.
            Assert.True(Like("Annual support", "annual%"));
            Assert.False(Like("Monthly support", "annual%"));
        }

        [Fact]
        public void Like_QuestionMarkMatchesOneCharacter()
        {
            Assert.True(Like("Plan A", "plan ?"));
            // ? takes exactly one character: "Plan A" matches, while "Plan AB" has one character
            // too many.
            Assert.False(Like("Plan AB", "plan ?"));
        }
    }
}
