/*
 * Keeps one table of link rows under key 1 for a machine and sequence number, stamps those rows
 * with that identity, and reads and writes field values on the table's first row. Rows are loaded
 * from SQL through a RecordLinkTable that is created on first use from Creator. Saving compares
 * this record's tables with a previous record's tables and issues deletes, then updates, then
 * inserts, all in the caller's transaction. AddField must run before values are loaded or set, and
 * Creator must be assigned before any database call or Clear.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Valraria.Model;

class MachineRecord :AccessFilter
    {
        private long _dataMachineId;
        private long _seqNumber;

        /// <summary>
        /// Null until AddField runs; the code here only ever uses key 1.
        /// </summary>
        protected Dictionary<int,RowTable> tables;
        protected RecordLinkTable crud;

        #region // Properties

        public long DataMachineId
        {
            get => _dataMachineId;
            internal set => _dataMachineId = value;
        }

        public long SeqNumber
        {
            get => _seqNumber;
            internal set => _seqNumber = value;
        }

        #endregion


        #region // Public methods

        public MachineRecord(IAccessContext context) : base(context)
        {
        }

        /// <summary>
        /// Re-stamps every row already held, so the rows keep the identity that LoadRecords filters
        /// on and that SetValue gives a new row.
        /// </summary>
        public void SetMachineAndSeqNumber(long dataMachineId, long seqNumber)
        {
            DataMachineId = dataMachineId;
            SeqNumber = seqNumber;

            if (tables != null)
            {
                foreach (var entry in tables)
                {
                    if (entry.Value != null)
                    {
                        foreach (var row in entry.Value.Rows)
                        {
                            row.RecMachineId = DataMachineId;
                            row.RecSeqNumber = SeqNumber;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each table is replaced by cloned rows, so edits to the target do not touch this record.
        /// The target must be a MachineRecord, or record is null.
        /// </summary>
        public override void MergeInto(AccessFilter target)
        {
            var record = target as MachineRecord;
            // When this record has no tables, the target's tables are left as they were.
            if (HasData)
            {
                record.tables = new Dictionary<int, RowTable>(1);
                foreach (var entry in tables)
                {
                    var clone = entry.Value.CloneRows();
                    record.tables.Add(entry.Key, clone);
                }
            }
        }

        public override void Clear()
        {
            // Clears the Crud helper and each table's rows, but keeps the dictionary, the machine
            // id and the sequence number.
            Crud.Clear();
            if (tables != null)
            {
                foreach (var entry in tables)
                {
                    entry.Value.Clear2();
                }
            }
        }

        public bool LoadRecords(SqlConnection connection, SqlTransaction transaction, long recMachineId, long recSeqNumber)
        {
            using (var command = new SqlCommand("", connection, transaction))
            {
                Crud.UseCommand(command);
                // The field names come from Crud, and the ids are written into the text as
                // numbers. For machine 7 and sequence 3 the filter reads "<machine field> = 7 AND
                // <seq field> = 3 AND <merge field> = 13". The 13 is the same merge key that
                // SetValue uses when it creates a row.
                var filter = $"{Crud.FindOrAddField("RecMachineId").Name} = {recMachineId} AND {Crud.FindOrAddField("RecSeqNumber").Name} = {recSeqNumber} AND {Crud.FindOrAddField("MergeKey").Name} = 13";
                foreach (var row in Crud.FindRows(filter, string.Empty))
                {
                    // Rows that are found are dropped when no table has been added under key 1.
                    if (!tables.TryGetValue(1, out var table)) continue;
                    table.Rows.Add(row);
                }
            }
            // Returns true whether or not any rows were found.
            return true;
        }

        public bool SaveChanges(SqlTransaction transaction, MachineRecord previous)
        {
            var modified = false;
            using (var command = new SqlCommand("", transaction.Connection, transaction))
            {
                Crud.UseCommand(command);
                List<RecordLinkTable.RecordLinkRow> addedRows = null;
                List<RecordLinkTable.RecordLinkRow> modifiedRows = null;
                List<RecordLinkTable.RecordLinkRow> removedRows = null;

                // Rows pair up by RecordId; a matched pair counts as changed only when Description
                // differs. A null previous gives no prior tables to compare against.
                MergeSetsWith<int, RowTable, RecordLinkTable.RecordLinkRow>(ref addedRows, ref modifiedRows, ref removedRows, tables, previous?.tables, (c, d) => c.RecordId == d.RecordId,
                    (c, d) => c.Description == d.Description);


                // The lists stay null when there is nothing of that kind, so only non-empty change
                // sets run a batch. Deletes run first, then updates, then inserts, and each batch
                // starts with its Build call.
                if (removedRows != null)
                {
                    modified = true;

                    Crud.BuildDelete();
                    foreach (var row in removedRows)
                    {
                        Crud.Delete(row);
                    }
                }
                if (modifiedRows != null)
                {
                    modified = true;

                    Crud.BuildUpdate();
                    foreach (var row in modifiedRows)
                    {
                        Crud.Update5(row);
                    }
                }
                if (addedRows != null)
                {
                    modified = true;

                    Crud.BuildInsert();
                    foreach (var row in addedRows)
                    {
                        Crud.Insert(row);
                    }
                }
            }
            // True when any delete, update or insert was issued.
            return modified;
        }

        #endregion

        /// <summary>
        /// Reads only the first row of table 1. When that table has no rows, it returns the shared
        /// DbNull value instead of throwing.
        /// </summary>
        public object GetValue(int fieldId)
        {
            var hasRows = tables.TryGetValue(1, out var table);
            if (!hasRows || table.Rows.Count == 0)
                return SecureRecordBase.DbNullValue;
            return table.Rows[0][fieldId];
        }

        public void SetValue(int fieldId, object value)
        {
            // The first write creates a single row with merge key 13 and the current identity.
            // Later writes go to that same row.
            if (tables.TryGetValue(1, out var table) && table.Rows.Count == 0)
                table.Rows.Add(RecordLinkTable.CreateRow(13, DataMachineId, SeqNumber));
            table.Rows[0][fieldId] = value;
        }

        /// <summary>
        /// True as soon as AddField has run, even if the table has no rows.
        /// </summary>
        public bool HasData => tables != null;

        public void AddField(MxFieldSchema fieldSchema)
        {
            if (tables == null)
                tables = new Dictionary<int, RowTable>(1);
            // Dictionary.Add throws on a duplicate key, so a second AddField call on the same
            // record fails.
            tables.Add(1, CreateRowTable(fieldSchema));
        }

        internal RowTable CreateRowTable(MxFieldSchema fieldSchema)
        {
            return new RowTable();
        }

        public Func<RecordLinkTable> Creator { get; set; }

        /// <summary>
        /// Calls Creator once on first access and then reuses the result for every later command.
        /// </summary>
        internal RecordLinkTable Crud => crud ?? (crud = Creator());

        internal class RowTable : RowSet<RecordLinkTable.RecordLinkRow>
        {
            public RowTable() : base(16)
            {
            }

            public RowTable(IEnumerable<RecordLinkTable.RecordLinkRow> rows) : base(rows)
            {
            }

            public RowTable CloneRows()
            {
                // Builds a new table from cloned rows, so the two tables share no row objects.
                return new RowTable(Rows.Select(row => row.Clone()));
            }

            /// <summary>
            /// A row matches only when Description is neither DbNull nor an empty string; flag is
            /// always true, so matches just records that test.
            /// </summary>
            public override bool Matches(RecordLinkTable.RecordLinkRow row)
            {
                var flag = true;
                var matches = false;
                if (!DbValueConverter.IsDbNull(row.Description))
                {
                    if (!string.IsNullOrEmpty((string)row.Description))
                    {
                        matches |= flag;
                    }
                }
                return matches;
            }
        }
    }
