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
        /// xUnit builds a new instance for each test, so this resets the static state that earlier
        /// tests may have changed: the dialog handler, the kept message texts and both clients'
        /// current record.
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
            // A module without merge makes ClientIsRunning(true) return false and show one message
            // box, which Crm's Idle handler closes and records; finally restores "ab" so later
            // tests can merge.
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
            // A 300-character field name comes back from GetFieldNameList as a 43-character short
            // name, yet Preview still fills in the value stored under the full name for record 0.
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
            // Record 3 is Eve, with an empty City, so the line holding only the City field is
            // dropped while "Hello Eve" and "Bye" stay.
            Crm.Win.Current = 3;
            DocumentClass doc = Crm.NewDocument("Empty", "Hello ");
            DataManager.Instance.InsertField("C.FirstName", "First Name", true);
            doc.ActiveWindow.Selection.TypeParagraph();
            DataManager.Instance.InsertField("C.City", "City", true);
            doc.ActiveWindow.Selection.TypeParagraph();
            doc.ActiveWindow.Selection.TypeText("Bye");

            Crm.Ribbon.Click("Preview");

            Assert.Equal("Hello Eve\r\nBye\r\n", Crm.Active.Text);
        }

        [Fact]
        public void SavedCredentials_AreEncryptedAndReadBack()
        {
            string saved = TalkToServer.Ecred("p@ss word");

            Assert.NotEqual("p@ss word", saved);
            Assert.Equal("p@ss word", TalkToServer.Dcred(saved));
            // Dcred returns an empty string for input that is not a saved value.
            Assert.Equal("", TalkToServer.Dcred("not a saved value"));
        }

        [Fact]
        public void SavedCredentials_AreNotReadableWithTheFixedKeyAndOldValuesStillRead()
        {
            byte[] key = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };
            byte[] iv = { 0x08, 0x02, 0x06, 0x05, 0x04, 0x03, 0x07, 0x0C };
            string saved = TalkToServer.Ecred("p@ss word");
            string read;
            // A decryption that fails with a CryptographicException counts as unreadable.
            try { read = new TripleDES(key, iv).Decrypt(saved); }
            catch (System.Security.Cryptography.CryptographicException) { read = null; }

            Assert.NotEqual("p@ss word", read);
            Assert.Equal("p@ss word", TalkToServer.Dcred(new TripleDES(key, iv).Encrypt("p@ss word")));
        }
    }
}
