/*
 * Exercises the QuaneTec client library against the service that StandIn runs. The tests cover
 * sign-in and token renewal, reading schemas, note create, read, update and delete, query
 * evaluation in memory, and document upload and download. Each test that needs the service opens
 * its own StandIn in a using block, and builds schemas through s.Schema from a factory lambda and
 * an entity name. The key and builder tests need no service.
 */
using System;
using System.IO;
using System.Linq;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;
using Xunit;

namespace QuaneTec.Client.Tests
{
    /// <summary> The jobs of the client library, each through its own classes against the data service stand-in. </summary>
    public class ClientTests
    {
        /// <summary>
        /// NewNote builds an unsaved note with Text and Priority set. Create later gives it a key.
        /// </summary>
        static Note NewNote(NoteSchema sch, string text, int priority)
        {
            var note = new Note(sch);
            note.Property<MxString>("Text").Value = text;
            note.Property<MxInteger>("Priority").Value = priority;
            return note;
        }

        [Fact]
        public void SignIn_AfterAnExpiredTokenTheClientSignsInAgainOnce()
        {
            using (var s = new StandIn())
            {
                var notes = new NoteAccess(s.Client, s.Schema((e, c) => new NoteSchema(e, c), "Note"));
                var old = s.Client.Token;
                // ExpireTokens makes the service reject the token the client still holds.
                s.Service.Store.ExpireTokens();
                Assert.False(s.Client.ValidateToken(old));

                // The read must succeed anyway. The client, signed in with credentials, signs in
                // again and holds a new token that the service accepts.
                Assert.NotNull(notes.Read(new Scope("Key"), (Clause)null));
                Assert.NotEqual(old, s.Client.Token);
                Assert.True(s.Client.ValidateToken(s.Client.Token));
            }
        }

        [Fact]
        public void SignIn_WrongPasswordOrDatabaseIsRefused()
        {
            using (var s = new StandIn())
            {
                // A second client on a fresh MxEnvironment. Failed sign-ins must leave Token null,
                // while ValidateVersion still returns true.
                var other = QuaneTecClient.Create(new MxEnvironment(), s.Service.ServiceUrl);
                Assert.False(other.Authenticate("Demo", "ADMIN", "wrong"));
                Assert.False(other.Authenticate("Nowhere", "ADMIN", "admin"));
                Assert.Null(other.Token);
                Assert.True(other.ValidateVersion());
            }
        }

        [Fact]
        public void SignIn_WithAGivenTokenAnExpiredSessionIsNotRenewed()
        {
            using (var s = new StandIn())
            {
                var other = QuaneTecClient.Create(s.Env, s.Service.ServiceUrl);
                // This client signs in with an existing token only, passing true. Once tokens
                // expire, its read must throw InvalidProgramException rather than renew.
                Assert.True(other.Authenticate(s.Client.Token, true));
                var notes = new NoteAccess(other, s.Schema((e, c) => new NoteSchema(e, c), "Note"));
                s.Service.Store.ExpireTokens();
                Assert.Throws<InvalidProgramException>(() => notes.Read(new Scope("Key"), (Clause)null));
            }
        }

        [Fact]
        public void ReadSchema_BuildsTypedFieldsFromTheServiceEntries()
        {
            using (var s = new StandIn())
            {
                var sch = s.Schema((e, c) => new NoteSchema(e, c), "Note");
                MxSchema text, date, key;
                Assert.True(sch.TryGetProperty("Text", out text));
                // Text's MaxLength comes from the service entry as 255. Date and Key map to their
                // typed schemas, and Company must not be found.
                Assert.Equal(255, ((MxStringSchema)text).MaxLength);
                Assert.True(sch.TryGetProperty("Date", out date));
                Assert.IsType<MxDateTimeSchema>(date);
                Assert.True(sch.TryGetProperty("Key", out key));
                Assert.IsType<MxInt32KeySchema>(key);
                Assert.False(sch.TryGetProperty("Company", out text));
            }
        }

        [Fact]
        public void NoteAccess_CreateReadUpdateDelete()
        {
            using (var s = new StandIn())
            {
                var sch = s.Schema((e, c) => new NoteSchema(e, c), "Note");
                var notes = new NoteAccess(s.Client, sch);
                var scope = new Scope("Key", "Text", "Priority", "Date");

                var note = NewNote(sch, "Call back", 2);
                // ParseIso reads the trailing Z as UTC, so the read-back value is compared with a
                // UTC DateTime.
                Assert.True(note.Property<MxDateTime>("Date").ParseIso("2026-03-01T09:30:00Z"));
                // Create returns 0 on success and fills in the note's key.
                Assert.Equal(0, notes.Create(note));
                Assert.True(note.Key.HasValue);
                // A new NoteKey built from the id, so Read finds the note by key value.
                var key = new NoteKey(note.Key.Id);

                var read = notes.Read(scope, key);
                Assert.Equal("Call back", read.Property<MxString>("Text").Value);
                Assert.Equal(2, read.Property<MxInteger>("Priority").Value);
                Assert.Equal(new DateTime(2026, 3, 1, 9, 30, 0, DateTimeKind.Utc), read.Property<MxDateTime>("Date").Value);

                read.Property<MxString>("Text").Value = "Called";
                Assert.Equal(0, notes.Update(read));
                Assert.Equal("Called", notes.Read(scope, key).Property<MxString>("Text").Value);

                Assert.Equal(0, notes.Delete(read));
                // After Delete, Read gives null and Update returns a nonzero code.
                Assert.Null(notes.Read(scope, key));
                Assert.NotEqual(0, notes.Update(read));
            }
        }

        [Fact]
        public void QueryEvaluator_SelectsTheRecordsTheQueryMatches()
        {
            using (var s = new StandIn())
            {
                var sch = s.Schema((e, c) => new NoteSchema(e, c), "Note");
                var notes = new NoteAccess(s.Client, sch);
                foreach (var n in new[] { NewNote(sch, "Invoice sent", 1), NewNote(sch, "invoice overdue", 3), NewNote(sch, "Meeting", 3) })
                    Assert.Equal(0, notes.Create(n));
                // Traced over the three notes: "Meeting" fails the LIKE, "Invoice sent" has
                // priority 1 and fails $GE 2, so only "invoice overdue" at priority 3 matches.
                var query = new LogicalClause("$AND", new MxStringClause("Text", "$LIKE", "%invoice%"), new MxIntegerClause("Priority", "$GE", 2));
                var scope = new Scope("Key", "Text", "Priority");

                // The evaluator filters notes already read from the service, in memory on the
                // client.
                var evaluator = new QueryEvaluator<Note>("ADMIN");
                var all = notes.Read(scope, (Clause)null).ToList();
                Assert.Equal(3, all.Count);
                Assert.Equal(new[] { "invoice overdue" }, all.Where(n => evaluator.Evaluate(query, n)).Select(n => n.Property<MxString>("Text").Value));
            }
        }

        [Fact]
        public void QueryEvaluator_RejectsAnOperatorTheFieldDoesNotTake()
        {
            using (var s = new StandIn())
            {
                var note = NewNote(s.Schema((e, c) => new NoteSchema(e, c), "Note"), "x", 1);
                var evaluator = new QueryEvaluator<Note>("ADMIN");
                // A string field must refuse $GT, and an integer $EQ clause given two values must
                // be refused. Both throw QueryEvaluatorFieldQueryException.
                Assert.Throws<QueryEvaluatorFieldQueryException>(() => evaluator.Evaluate(new MxStringClause("Text", "$GT", "a"), note));
                Assert.Throws<QueryEvaluatorFieldQueryException>(() => evaluator.Evaluate(new MxIntegerClause("Priority", "$EQ", 1, 2), note));
            }
        }

        [Fact]
        public void Builder_RefusesAFieldThatHasNoClauseType()
        {
            var env = new MxEnvironment();
            var sch = new NoteSchema(env, new FieldCode("/Note"));
            sch.AddProperty("Size", c => new MxLongSchema(env, c));
            // Size is an MxLongSchema field, and Builder's EQ on it must throw
            // QueryEvaluatorFieldlessQueryException.
            Assert.Throws<QueryEvaluatorFieldlessQueryException>(() => new Builder(sch).EQ("Size", 5L));
        }

        [Fact]
        public void DocumentAccess_UploadThenDownloadTheFile()
        {
            using (var s = new StandIn())
            {
                var sch = s.Schema((e, c) => new DocumentSchema(e, c), "Document");
                var docs = new DocumentAccess(s.Client, sch, new DocumentTransformer(sch));
                var doc = new Document(sch);
                doc.Property<MxString>("Name").Value = "minutes.txt";
                Assert.Equal(0, docs.Create(doc));

                // The content includes 0 and 250, so the bytes have to come back exactly as
                // uploaded.
                var content = new byte[] { 1, 2, 3, 250, 0, 42 };
                Assert.True(docs.SaveData(doc, new MemoryStream(content), "minutes.txt"));
                // The record is read with downloadUrl in scope before ReadData copies the file
                // into got.
                var read = docs.Read(new Scope("Key", "Name", "downloadUrl"), doc.Key);
                var got = new MemoryStream();
                Assert.True(docs.ReadData(read, got));
                Assert.Equal(content, got.ToArray());

                Assert.Equal(0, docs.Delete(read));
                // Once the document is deleted, SaveData on it returns false.
                Assert.False(docs.SaveData(doc, new MemoryStream(content), "minutes.txt"));
            }
        }

        [Fact]
        public void Keys_ParseOnlyTheirOwnObjectsPackedKeys()
        {
            var note = new NoteKey(7);
            var parsed = new NoteKey();
            // A NoteKey's packed Value parses back to an equal key with the same Id. A
            // DocumentKey's value, free text and Assign(0) are all refused.
            Assert.True(parsed.TryParse(note.Value));
            Assert.Equal(7, parsed.Id);
            Assert.Equal(note, parsed);
            Assert.False(new NoteKey().TryParse(new DocumentKey(7).Value));
            Assert.False(new NoteKey().TryParse("not a key!"));
            Assert.False(new NoteKey().Assign(0));
        }
    

        [Fact]
        public void DocumentAccess_UploadsFromAStreamThatIsNotAMemoryStream()
        {
            using (var s = new StandIn())
            {
                var sch = s.Schema((e, c) => new DocumentSchema(e, c), "Document");
                var docs = new DocumentAccess(s.Client, sch, new DocumentTransformer(sch));
                var doc = new Document(sch);
                doc.Property<MxString>("Name").Value = "a.txt";
                Assert.Equal(0, docs.Create(doc));
                var content = new byte[] { 7, 8, 9 };
                // A BufferedStream over a MemoryStream is not itself a MemoryStream, so SaveData
                // must read from a general stream.
                Assert.True(docs.SaveData(doc, new BufferedStream(new MemoryStream(content)), "a.txt"));
                var got = new MemoryStream();
                Assert.True(docs.ReadData(docs.Read(new Scope("Key", "Name", "downloadUrl"), doc.Key), got));
                Assert.Equal(content, got.ToArray());
            }
        }

        [Fact]
        public void Keys_ParseTheValuesTheyPack()
        {
            var setting = new ConfigurationSettingKey(5);
            Assert.True(new ConfigurationSettingKey().TryParse(setting.Value));
            // The ProductKey packs "P1", 2 and 9, and parsing its Value must give RecordId 9.
            var product = new ProductKey("P1", 2, 9);
            var parsed = new ProductKey();
            Assert.True(parsed.TryParse(product.Value));
            Assert.Equal(9, parsed.RecordId);
        }
    }
}
