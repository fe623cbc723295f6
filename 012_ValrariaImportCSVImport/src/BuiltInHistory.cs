/*
 * Records one import run through the data service, in a fixed order of calls. InitHistory creates
 * the queued Import record, and every later method works on that record, so it must be called
 * first. SetSuccessFavoriteList optionally picks a list for each entity type, SetStarted marks the
 * run as running with its total, and each AddRowToHistory tallies counts and gathers keys from
 * rows that neither failed nor were skipped. UpdateHistory pushes the counts to the service.
 * SetFinished writes the favourite lists, then the CSV log document built from the rows held in
 * memory, then the finished status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;

namespace Valraria.Import.CSVImport
{
    /// <summary>
    /// Keeps the history of one import through the data service: an Import record with its status and row
    /// counts, the keys of the imported records added to the chosen favourite lists, and a log document under
    /// the Import record that repeats the file's rows with the messages of each row.
    /// </summary>
    public class BuiltInHistory : IHistory
    {
        /// <summary>
        /// Values of the Import record's Status field: queued at InitHistory, running at
        /// SetStarted, finished at SetFinished.
        /// </summary>
        public const int STATUS_QUEUED = 0;
        public const int STATUS_RUNNING = 1;
        public const int STATUS_FINISHED = 2;

        QuaneTecClient m_client;
        ImportSchema m_importSchema;
        QuaneTec.Client.Object.Import m_import;
        string m_name;
        ImportRow m_headerRow;
        List<ImportRow> m_rows = new List<ImportRow>();
        /// <summary>
        /// Running tallies that UpdateHistory copies into the record.
        /// </summary>
        int m_processed, m_failed, m_skipped;
        // favourite list id and whether its members are replaced, by entity type (1 address book, 2 opportunity, 5 case)
        Dictionary<int, KeyValuePair<int, bool>> m_favoriteLists = new Dictionary<int, KeyValuePair<int, bool>>();
        /// <summary>
        /// Keys gathered for each entity type; an entry exists only for types given a list through
        /// SetSuccessFavoriteList, and AddFavoriteKey checks this before adding.
        /// </summary>
        Dictionary<int, List<string>> m_favoriteKeys = new Dictionary<int, List<string>>();

        public BuiltInHistory(QuaneTecClient client)
        {
            m_client = client;
            // Built once and reused for every create and update of the Import record.
            m_importSchema = HistorySchemaBuilder.BuildImportSchema(client.Environment);
        }

        public QuaneTec.Client.Object.Import ImportRecord { get { return m_import; } }

        public void InitHistory(string JSONCfg, string Name)
        {
            m_name = Name;
            m_import = new QuaneTec.Client.Object.Import(m_importSchema);
            m_import.Property<MxString>("Name").Value = Name;
            m_import.Property<MxString>("CFG").Value = JSONCfg;
            m_import.Property<MxInteger>("Status").Value = STATUS_QUEUED;
            // Later Updates of the same object depend on this record having been created.
            new ImportAccess(m_client, m_importSchema).Create(m_import);
        }

        public void SetSuccessFavoriteList(int entityType, int id, string option)
        {
            // Any option other than "Replace", in any letter case, means the list's members are
            // appended to.
            m_favoriteLists[entityType] = new KeyValuePair<int, bool>(id, String.Equals(option, "Replace", StringComparison.OrdinalIgnoreCase));
            // Calling again for the same entity type replaces the list id and drops the keys
            // already gathered for it.
            m_favoriteKeys[entityType] = new List<string>();
            // Only the first list assigned is stored on the Import record; lists from later calls
            // still get their members written in SetFinished.
            if (!m_import.HasPropertyValue("FavoriteListKey"))
            {
                m_import.Property<FavoriteListKey>("FavoriteListKey").Assign(id);
            }
        }

        public void SetStarted(int total)
        {
            m_import.Property<MxInteger>("Status").Value = STATUS_RUNNING;
            m_import.Property<MxDateTime>("Start").Value = DateTime.UtcNow;
            m_import.Property<MxInteger>("Total").Value = total;
            UpdateHistory();
        }

        public void AddHeaderRowToHistory(ImportRow r)
        {
            m_headerRow = r;
        }

        public void AddRowToHistory(ImportRow r)
        {
            m_rows.Add(r);
            // Processed is counted apart from the failed/skipped choice below, so a processed row
            // that failed adds to both tallies.
            if (r.bProcessed)
            {
                m_processed++;
            }
            if (r.bFailed)
            {
                m_failed++;
            }
            else if (r.bSkipped)
            {
                m_skipped++;
            }
            else
            {
                // A contact key takes precedence over a company-individual key for the address
                // book list; null or empty keys are dropped by AddFavoriteKey.
                AddFavoriteKey(1, r.AssociatedKeyContact ?? r.AssociatedKeyCompanyIndividual);
                AddFavoriteKey(2, r.AssociatedKeyOpportunity);
                AddFavoriteKey(5, r.AssociatedKeyCase);
            }
        }

        public void UpdateHistory()
        {
            m_import.Property<MxInteger>("Processed").Value = m_processed;
            m_import.Property<MxInteger>("Failed").Value = m_failed;
            m_import.Property<MxInteger>("Skipped").Value = m_skipped;
            new ImportAccess(m_client, m_importSchema).Update(m_import);
        }

        public void SetFinished()
        {
            // Runs before the log and the status change, so the record reports finished only after
            // every list update call has returned.
            foreach (var list in m_favoriteLists)
            {
                var schema = HistorySchemaBuilder.BuildFavoriteListSchema(m_client.Environment);
                var favoriteList = new FavoriteList(schema);
                favoriteList.Key.Assign(list.Value.Key);
                var members = favoriteList.Property<MxEnum<MxEntityKeySchema, MxEntityKey>>("MemberKeys");
                // Starts from an empty member set, so only the keys from this import are sent.
                members.SetNoItems();
                // Distinct stops a record imported by several rows from being added twice.
                foreach (var key in m_favoriteKeys[list.Key].Distinct())
                {
                    members.Add(new MxEntityKey(key));
                }
                // Replace mode turns appending off, so the service replaces the list's members
                // with these keys.
                new FavoriteListAccess(m_client, schema).Update(favoriteList, op => op.AppendMemberKeys = !list.Value.Value);
            }

            SaveLog();
            m_import.Property<MxInteger>("Status").Value = STATUS_FINISHED;
            m_import.Property<MxDateTime>("Finish").Value = DateTime.UtcNow;
            UpdateHistory();
        }

        /// <summary>
        /// The rows with their messages, as a CSV document under the Import record.
        /// </summary>
        void SaveLog()
        {
            var text = new StringBuilder();
            if (m_headerRow != null)
            {
                AppendLine(text, m_headerRow);
            }
            foreach (var row in m_rows)
            {
                AppendLine(text, row);
            }

            var schema = HistorySchemaBuilder.BuildDocumentSchema(m_client.Environment);
            var document = new Document(schema);
            document.Property<MxEntityKey>("ParentKey").Assign(m_import.Key.Value);
            document.Property<MxString>("Name").Value = m_name;
            document.Property<MxString>("Ext").Value = "csv";
            var access = new DocumentAccess(m_client, schema, new DocumentTransformer(schema));
            // The file content is saved only after the document record was created with result 0
            // and got a key, because the data is stored under that key.
            if (access.Create(document) == 0 && document.Key.HasValue)
            {
                access.SaveData(document, new MemoryStream(Encoding.UTF8.GetBytes(text.ToString())), m_name + ".csv");
            }
        }

        void AddFavoriteKey(int entityType, string key)
        {
            if (!String.IsNullOrEmpty(key) && m_favoriteKeys.ContainsKey(entityType))
            {
                m_favoriteKeys[entityType].Add(key);
            }
        }

        static void AppendLine(StringBuilder text, ImportRow row)
        {
            var cells = row.Columns.Select(c => c == null ? "" : Convert.ToString(c)).ToList();
            // The row's messages become one extra last column, joined by spaces.
            cells.Add(String.Join(" ", row.logMessages));
            text.AppendLine(String.Join(",", cells.Select(Quote)));
        }

        static string Quote(string cell)
        {
            // Cells with a comma, quote or line break are quoted with inner quotes doubled, so
            // a"b,c becomes "a""b,c"; other cells are written as they are.
            if (cell.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return cell;
            }
            return "\"" + cell.Replace("\"", "\"\"") + "\"";
        }
    }
}
