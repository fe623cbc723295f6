using System.Linq;
using Valraria.Data;
using Xunit;

namespace Valraria.Data.Tests
{
    /// <summary>A formula field as the admin site adds one: verified, stored with its setup, read back.</summary>
    public class UdfFormulaTests : OnServer
    {
        [Fact]
        public void Udf_FormulaIsVerifiedStoredAndReadBack()
        {
            UdfAccess access = Master.CreateUdfAccess(Login);
            UdfSetupNumeric staff = new UdfSetupNumeric(UdfSetupFor.AbEntry);
            staff.Name.Value = "Staff";
            staff.Company.Value = true;
            access.UdfSetupInsert(staff);
            UdfSetupNumericFormula doubled = new UdfSetupNumericFormula(UdfSetupFor.AbEntry);
            doubled.Name.Value = "Desks needed";
            doubled.Company.Value = true;

            doubled.Formula.Value = "[Nobody] * 2";
            Assert.Throws<MxUdfFormulaRecognizedFieldException>(() => access.VerifyFormula(doubled, new AbEntry()));
            doubled.Formula.Value = "[Staff] * 2";
            access.VerifyFormula(doubled, new AbEntry());
            access.UdfSetupInsert(doubled);

            UdfSetupNumericFormula read = access.ReadAbEntryUdfSetupList("", false).OfType<UdfSetupNumericFormula>().Single(s => s.Name.Value == "Desks needed");
            Assert.Equal("[Staff] * 2", read.Formula.Value);
        }
    }
}
