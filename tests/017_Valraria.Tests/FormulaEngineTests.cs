/*
 * Tests the UDF formula engine against the MaHost server. Each test seeds ma.DetailDefs with three
 * fields on data machine 1: Score (numeric), Double Score (numeric) and Label (text).
 * UdfCalculation parses and validates formulas, and UpdateFormula stores a postfix program in
 * FormulaTbl. LoadFormula and recalculation work from that stored row. FormulaProgram rebuilds a
 * program from the stored postfix text or an expression tree and evaluates it against a
 * ContactTarget's values. FormulaParser is also tested on its own with hand-built token lists.
 */
using System.Collections.Generic;
using System.Linq;
using BridaTix.Server;
using Valraria.SharedUtilities.Calculation;
using Xunit;
using ErrorConstant = Valraria.SharedUtilities.Calculation.UdfCalculation.ErrorConstant;

namespace Valraria.SharedUtilities.Tests
{
    /// <summary>The UDF formula engine against the BridaTix server stand-in.</summary>
    public class FormulaEngineTests
    {
        /// <summary>
        /// The same user id is used for the login and for every engine call that takes a user.
        /// </summary>
        private const string User = "ADMIN";

        // The engine caches per database, so each test works in its own one.
        private static MaHost Host(string database, out string login)
        {
            // The login is derived from the database name, so each test's database gets its own
            // login.
            login = "login-" + database;
            MaHost host = new MaHost();
            host.AddLogin(login, User, database, "SRV");
            Table defs = host.Table("ma.DetailDefs");
            // Style 512 is numeric, 768 text; client type 1 is a contact field.
            defs.Add(new { Data_Machine_Id = 1, Sequence_Number = 1, Type_Id = 101, Table_Id = 1, Client_Type = 1, Style_Id = 512, Description = "Score", Priv = 0, Owner_Id = "", Code_Id = 0 });
            // Double Score is data machine 1, sequence 2, which is where the tests store their
            // numeric formulas.
            defs.Add(new { Data_Machine_Id = 1, Sequence_Number = 2, Type_Id = 102, Table_Id = 1, Client_Type = 1, Style_Id = 512, Description = "Double Score", Priv = 0, Owner_Id = "", Code_Id = 0 });
            // Label is the text field, sequence 3. It is used for the type-mismatch case and for
            // the text constant test.
            defs.Add(new { Data_Machine_Id = 1, Sequence_Number = 3, Type_Id = 103, Table_Id = 1, Client_Type = 1, Style_Id = 768, Description = "Label", Priv = 0, Owner_Id = "", Code_Id = 0 });
            return host;
        }

        [Fact]
        public void ParsesStoresRecalculatesAndAnswersDependencies()
        {
            string login;
            MaHost host = Host("FormulaJob", out login);
            UdfCalculation udf = new UdfCalculation();

            // Returns a uint error code. NO_ERROR means [Score] was found and its numeric type
            // fits the numeric return type.
            Assert.Equal((uint)ErrorConstant.NO_ERROR, udf.ParseFormula("[Score] * 2", TableID.AB_TABLE, ReturnType.TYPE_NUMERIC, login, host, User));

            // Store it on "Double Score", then read it back as it was written.
            Assert.Equal((uint)ErrorConstant.NO_ERROR, udf.UpdateFormula("[Score] * 2", 1, 2, login, host, User));
            // Single shows that one row was written, and its Formula_Postfix is used again below.
            Dictionary<string, object> stored = host.Table("FormulaTbl").Rows.Single();
            // Ref_Sequence_Number is 2, the sequence number passed to UpdateFormula along with
            // data machine 1.
            Assert.Equal(2, stored["Ref_Sequence_Number"]);
            string text = null;
            // Returns true and fills the text through ref when a stored formula exists.
            Assert.True(udf.LoadFormula(ref text, 1, 2, login, host));
            Assert.Equal("[Score] * 2", text);

            // Recalculation runs the stored program and reports progress through the callback.
            List<int> progress = new List<int>();
            // The progress delegate wraps progress.Add, so every reported value ends up in the
            // list.
            Assert.True(udf.RecalculateFormulaCallbackNET(1, 2, login, host, 0, new UdfCalculation.ProgressCallback(progress.Add)));
            Assert.NotEmpty(progress);

            // The stored program depends on "Score" (1/1) alone and doubles it.
            FormulaProgram program = new FormulaProgram((string)stored["Formula_Postfix"], 1, 2, TableID.AB_TABLE);
            List<FormulaProgram.ColumnInstruction> columns, details;
            // Column references and detail-field references come out as separate lists. Score is a
            // detail field, so the column list is empty.
            program.SplitReferences(out columns, out details);
            Assert.Empty(columns);
            FormulaProgram.ColumnInstruction score = details.Single();
            // The two offsets are Score's data machine id and its sequence number.
            Assert.Equal(new uint[] { 1, 1 }, new[] { score.FirstOffset, score.SecondOffset });
            ContactFieldSync.ContactTarget record = new ContactFieldSync.ContactTarget("C1", 0);
            record.ValueList = new List<object>();
            record.Values = new List<object> { 21.0 };
            // The target's Values hold the referenced detail values in order, so 21.0 is read for
            // Score and doubled to 42.0.
            Assert.Equal(42.0, program.Evaluate(record));
        }

        [Fact]
        public void RejectsFormulasThatDoNotFit()
        {
            string login;
            MaHost host = Host("FormulaRules", out login);
            UdfCalculation udf = new UdfCalculation();

            // An unknown field name, an unclosed bracket and a numeric result for a string field
            // each have their own code.
            Assert.Equal((uint)ErrorConstant.ERROR_FIELD_NOT_RECOGNIZED, udf.ParseFormula("[Nothing] * 2", TableID.AB_TABLE, ReturnType.TYPE_NUMERIC, login, host, User));
            Assert.Equal((uint)ErrorConstant.ERROR_UNMATCHED_FIELDBRACE, udf.ParseFormula("[Score * 2", TableID.AB_TABLE, ReturnType.TYPE_NUMERIC, login, host, User));
            Assert.Equal((uint)ErrorConstant.ERROR_EXPRESSION_DOES_NOT_MATCH_UDF_TYPE, udf.ParseFormula("[Score] * 2", TableID.AB_TABLE, ReturnType.TYPE_STRING, login, host, User));
            // A mandatory formula must be a condition, so plain arithmetic is refused.
            Assert.Equal((uint)ErrorConstant.ERROR_EXPRESSION_NOT_CONDITION_TYPE, udf.ParseMandatoryFormula("[Score] * 2", TableID.AB_TABLE, login, host, User));

            // A numeric formula on a text field, or on a field that doesn't exist, is not stored.
            Assert.Equal((uint)ErrorConstant.ERROR_EXPRESSION_DOES_NOT_MATCH_UDF_TYPE, udf.UpdateFormula("[Score] * 2", 1, 3, login, host, User));
            // Sequence 9 is not among the seeded fields, so its target is not recognized.
            Assert.Equal((uint)ErrorConstant.ERROR_FIELD_NOT_RECOGNIZED, udf.UpdateFormula("[Score] * 2", 1, 9, login, host, User));
            // Neither rejected UpdateFormula call wrote a row.
            Assert.Empty(host.Table("FormulaTbl").Rows);
        }

        [Fact]
        public void AnEmptyFormulaRemovesTheStoredOne()
        {
            string login;
            MaHost host = Host("FormulaRemove", out login);
            UdfCalculation udf = new UdfCalculation();
            Assert.Equal((uint)ErrorConstant.NO_ERROR, udf.UpdateFormula("[Score] + 1", 1, 2, login, host, User));
            Assert.Single(host.Table("FormulaTbl").Rows);

            // A formula of only spaces counts as empty and deletes the stored row instead of
            // storing anything.
            Assert.Equal((uint)ErrorConstant.NO_ERROR, udf.UpdateFormula("  ", 1, 2, login, host, User));
            Assert.Empty(host.Table("FormulaTbl").Rows);
            string text = null;
            // With nothing stored, LoadFormula returns false and sets the text to "" instead of
            // leaving it null.
            Assert.False(udf.LoadFormula(ref text, 1, 2, login, host));
            Assert.Equal("", text);
        }

        [Fact]
        public void AFunctionNameWithoutArgumentsIsAParseError()
        {
            string login;
            MaHost host = Host("FormulaTrailing", out login);
            FormulaParser parser = new FormulaParser(login, host);
            // One function of each argument form, as the formula's last token.
            foreach (TokenType function in new[] { TokenType.FUNCT_IF, TokenType.FUNCT_LEN, TokenType.FUNCT_ROUND })
            {
                ErrorConstant error = ErrorConstant.NO_ERROR;
                // The token range is 0 to 1, so the function name is the only token. Without a
                // following parenthesis the tree is null and the error is set through ref.
                Assert.Null(parser.BuildExpressionTree(new List<Token> { new Token(function) }, 0, 1, ref error));
                Assert.Equal(ErrorConstant.ERROR_LPAREN_EXPECTED, error);
            }
        }

        [Fact]
        public void TextConstantsKeepCharactersOutsideTheBasicPlane()
        {
            string login;
            MaHost host = Host("FormulaEmoji", out login);
            // The string constant contains a character outside the basic plane. It is stored on
            // the text field Label (1, 3) and evaluated back unchanged.
            Assert.Equal((uint)ErrorConstant.NO_ERROR, new UdfCalculation().UpdateFormula("\"a\U0001F600\"", 1, 3, login, host, User));
            FormulaProgram program = new FormulaProgram((string)host.Table("FormulaTbl").Rows.Single()["Formula_Postfix"], 1, 3, TableID.AB_TABLE);
            ContactFieldSync.ContactTarget record = new ContactFieldSync.ContactTarget("C1", 0);
            record.ValueList = new List<object>();
            record.Values = new List<object>();
            Assert.Equal("a\U0001F600", program.Evaluate(record));
        }

        [Fact]
        public void SubstitutingAnEmptySearchTextGivesNoValue()
        {
            string login;
            MaHost host = Host("FormulaSubstitute", out login);
            FormulaParser parser = new FormulaParser(login, host);
            // SUBSTITUTE("abc", "", "x")
            List<Token> tokens = new List<Token> { new Token(TokenType.FUNCT_SUBSTITUTE), new Token(TokenType.SEP_LPAREN), new Token(TokenType.CONST_STR, "abc"),
                new Token(TokenType.SEP_COMMA), new Token(TokenType.CONST_STR, ""), new Token(TokenType.SEP_COMMA), new Token(TokenType.CONST_STR, "x"), new Token(TokenType.SEP_RPAREN) };
            ErrorConstant error = ErrorConstant.NO_ERROR;
            // The program is built straight from the parsed tree, without anything stored in
            // FormulaTbl.
            FormulaProgram program = new FormulaProgram(parser.BuildExpressionTree(tokens, 0, tokens.Count, ref error), TableID.AB_TABLE);
            Assert.Equal(ErrorConstant.NO_ERROR, error);
            ContactFieldSync.ContactTarget record = new ContactFieldSync.ContactTarget("C1", 0);
            record.ValueList = new List<object>();
            record.Values = new List<object>();
            // Substituting an empty search text gives null, not the original string.
            Assert.Null(program.Evaluate(record));
        }
    }
}
