/*
 * Adds UDF setups through UdfAccess and reads them back. A formula field's text is checked with
 * VerifyFormula before it is inserted. VerifyFormula can only resolve a bracketed name once a
 * field of that name has been inserted, so the formula test adds Staff first.
 */
using System.Linq;
using Valraria.Data;
using Xunit;

namespace Valraria.Data.Tests
{
    /// <summary>UDF fields as the admin site adds them: stored with their setup and read back; a formula is verified first.</summary>
    public class UdfFormulaTests : OnServer
    {
        [Fact]
        public void Udf_FormulaIsVerifiedStoredAndReadBack()
        {
            UdfAccess access = Master.CreateUdfAccess(Login);
            UdfSetupNumeric staff = new UdfSetupNumeric(UdfSetupFor.AbEntry);
            staff.Name.Value = "Staff";
            staff.Company.Value = true;
            // Staff must be stored before the formula is verified, because a reference is resolved
            // against the setups already stored.
            access.UdfSetupInsert(staff);
            UdfSetupNumericFormula doubled = new UdfSetupNumericFormula(UdfSetupFor.AbEntry);
            doubled.Name.Value = "Desks needed";
            doubled.Company.Value = true;

            doubled.Formula.Value = "[Nobody] * 2";
            // A name that matches no stored field makes VerifyFormula throw this exception type.
            Assert.Throws<MxUdfFormulaRecognizedFieldException>(() => access.VerifyFormula(doubled, new AbEntry()));
            doubled.Formula.Value = "[Staff] * 2";
            // No exception is thrown, and the empty AbEntry is enough for verification.
            access.VerifyFormula(doubled, new AbEntry());
            access.UdfSetupInsert(doubled);

            UdfSetupNumericFormula read = access.ReadAbEntryUdfSetupList("", false).OfType<UdfSetupNumericFormula>().Single(s => s.Name.Value == "Desks needed");
            Assert.Equal("[Staff] * 2", read.Formula.Value);
        }

        [Fact]
        public void Udf_AnOrdinaryFieldReadsBackModifiable()
        {
            UdfAccess access = Master.CreateUdfAccess(Login);
            UdfSetupNumeric staff = new UdfSetupNumeric(UdfSetupFor.AbEntry);
            staff.Name.Value = "Floors";
            staff.Company.Value = true;
            access.UdfSetupInsert(staff);

            // The definition's key Value is the stored field's TypeId followed by "@0".
            UdfDefinition read = access.ReadUdfDefinition(new MxKey { ObjectName = MxClass.sxMxcDetDef, Value = staff.TypeId.Value + "@0" }.ToString());
            Assert.True(read.Modifiable);
        }

        [Fact]
        public void Udf_ACompanyLibraryFieldIsStoredForTheCompanyLibrary()
        {
            UdfSetupNumeric pages = new UdfSetupNumeric(UdfSetupFor.CompanyLibrary);
            pages.Name.Value = "Pages";
            Master.CreateUdfAccess(Login).UdfSetupInsert(pages);

            // The library field is written to DetailDefs with Client_Type 768, which the test
            // checks on the row named Pages.
            Assert.Contains(Table("DetailDefs").Rows, r => r.TryGetValue("Description", out object name) && Equals(name, "Pages") && Equals(r["Client_Type"], 768));
        }
    }
}
