using System.Collections;
using CyteDor;
using CyteDor.Data;
using Microsoft.Office.Interop.Word;
using Xunit;

namespace CyteDor.Tests
{
    /// <summary>The rules the jobs rest on: which records can merge, long field names, empty values, saved credentials.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Resets the shared Crm state before each test.
        /// </summary>
        public RuleTests()
        {
            Crm.Answering = f => { };
            Crm.Messages.Clear();
            Crm.Win.Current = Crm.Web.Current = 0;
        }

        [Fact]
        public void ClientCheck_RefusesAModuleWithoutMerge()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WIN);
            // The "cal" table refuses merging with one message. It is put back in finally because
            // Crm.Win is shared.
            Crm.Win.Table = "cal";
            try
            {
                Assert.False(DataManager.Instance.ClientIsRunning(true));
                Assert.Single(Crm.Messages);
            }
            finally
            {
                Crm.Win.Table = "ab";
            }
        }

        [Fact]
        public void LongFieldNames_AreShortenedAndMergedUnderTheirFullName()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WIN);
            // "U." plus 300 characters gives 302 characters. The field list hands back a
            // 43-character name, and the merge still finds the value stored under the full name.
            string name = "U." + new string('x', 300);
            Crm.Win.FieldLists["FieldListUser"] = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>
                { new System.Collections.Generic.KeyValuePair<string, string>(name, "Long") };
            Crm.Win.Records[0][name] = "long value";
            Assert.True(DataManager.Instance.ClientIsRunning(false));
            ArrayList names = new ArrayList(), display = new ArrayList();

            Assert.True(DataManager.Instance.GetFieldNameList(mxTable.tblUsers, ref names, ref display));
            string shortName = (string)names[0];
            Assert.Equal(43, shortName.Length);
            Crm.NewDocument("Long", "Value: ");
            DataManager.Instance.InsertField(shortName, "Long", true);
            Crm.Ribbon.Click("Preview");

            Assert.StartsWith("Value: long value", Crm.Active.Text);
        }

        [Fact]
        public void Preview_DropsALineWhoseFieldsAreAllEmpty()
        {
            Crm.UseClient(TalkToBrowser.CLIENT.WIN);
            // In record 3, First Name is Eve and City is empty.
            Crm.Win.Current = 3;
            DocumentClass doc = Crm.NewDocument("Empty", "Hello ");
            DataManager.Instance.InsertField("C.FirstName", "First Name", true);
            doc.ActiveWindow.Selection.TypeParagraph();
            DataManager.Instance.InsertField("C.City", "City", true);
            doc.ActiveWindow.Selection.TypeParagraph();
            doc.ActiveWindow.Selection.TypeText("Bye");

            Crm.Ribbon.Click("Preview");

            // The City line disappears completely, paragraph mark included, while the lines around
            // it stay.
            Assert.Equal("Hello Eve\r\nBye\r\n", Crm.Active.Text);
        }

        [Fact]
        public void SavedCredentials_AreEncryptedAndReadBack()
        {
            string saved = TalkToServer.Ecred("p@ss word");

            Assert.NotEqual("p@ss word", saved);
            Assert.Equal("p@ss word", TalkToServer.Dcred(saved));
            // A value that Dcred cannot read yields "" instead of throwing.
            Assert.Equal("", TalkToServer.Dcred("not a saved value"));
        }
    }
}
