using System.Linq;
using Valraria.Data;
using Xunit;

namespace Valraria.Data.Tests
{
    /// <summary>Rights and key field lists written with one entry or with none.</summary>
    public class ListAndRightsTests : OnServer
    {
        [Fact]
        public void EntityRights_AnUpdateWithOneOwnerInEachListStoresBoth()
        {
            EntityRights rights = new EntityRights(EntityTypes.Opportunity, 7, 4101);
            rights.AddSingleFullAccessUser("JDOE");
            rights.AddSingleReadAccessUser("ANN");
            Master.CreateEntityRightsAccess(Login).Update(rights);

            var stored = Table("RowLevelRights").Rows.Where(r => Equals(r["Master_Sequence_Number"], 4101))
                .Select(r => r["Owner_Id"] + "=" + r["Rights"]).OrderBy(s => s);
            Assert.Equal(new[] { "ANN=2", "JDOE=1" }, stored);
        }

        [Fact]
        public void KeyFieldList_DeletingAListWithNoAssignmentRowLeavesOtherListsAlone()
        {
            Table("Favorites").Add(new { Type_Id = 4102, Data_Type = 1, Related_To = 1, Process_Id = 0 });
            Master.CreateUdfAccess(Login).DeleteKeyFieldList(new MxKey { ObjectName = "KeyFieldList", Value = "4103" }.ToString());

            Assert.Single(Table("Favorites").Rows.Where(r => Equals(r["Type_Id"], 4102)));
        }
    }
}
