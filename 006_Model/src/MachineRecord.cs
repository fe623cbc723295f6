using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Valraria.Model;

class MachineRecord :AccessFilter
    {
        private long _dataMachineId;
        private long _seqNumber;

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

        public MachineRecord(IAccessContext c) : base(c)
        {
        }

        public void SetMachineAndSeqNumber(long dataMachineId, long seqNumber)
        {
            DataMachineId = dataMachineId;
            SeqNumber = seqNumber;

            // Existing rows are restamped so a later save writes them under the new machine and
            // sequence number.
            if (tables != null)
            {
                foreach (var fi in tables)
                {
                    if (fi.Value != null)
                    {
                        foreach (var ci in fi.Value.Rows)
                        {
                            ci.RecMachineId = DataMachineId;
                            ci.RecSeqNumber = SeqNumber;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each table is replaced by cloned rows, so edits to the target do not touch this record.
        /// The target must be a MachineRecord, or d is null.
        /// </summary>
        public override void MergeInto(AccessFilter c)
        {
            var record = c as MachineRecord;
            var d = record;
            if (HasData)
            {
                d.tables = new Dictionary<int, RowTable>(1);
                foreach (var fi in tables)
                {
                    var clone = fi.Value.CloneRows();
                    d.tables.Add(fi.Key, clone);
                }
            }
        }

        public override void Clear()
        {
            Crud.Clear();
            if (tables != null)
            {
                foreach (var f in tables)
                {
                    f.Value.Clear2();
                }
            }
        }

        public bool LoadRecords(SqlConnection connection, SqlTransaction transaction, long recMachineId, long recSeqNumber)
        {
            using (var command = new SqlCommand("", connection, transaction))
            {
                Crud.UseCommand(command);
                // The ids are longs formatted into the filter text; only the rows with MergeKey 13
                // are loaded, the same key SetValue gives new rows.
                var filter = $"{Crud.FindOrAddField("RecMachineId").Name} = {recMachineId} AND {Crud.FindOrAddField("RecSeqNumber").Name} = {recSeqNumber} AND {Crud.FindOrAddField("MergeKey").Name} = 13";
                foreach (var row in Crud.FindRows(filter, string.Empty))
                {
                    // Rows are read even when table 1 is absent and are then dropped; a null
                    // tables throws here.
                    if (!tables.TryGetValue(1, out var ridata)) continue;
                    ridata.Rows.Add(row);
                }
            }
            return true;
        }

        public bool SaveChanges(SqlTransaction t, MachineRecord b)
        {
            var modified = false;
            using (var command = new SqlCommand("", t.Connection, t))
            {
                Crud.UseCommand(command);
                List<RecordLinkTable.RecordLinkRow> list1 = null;
                List<RecordLinkTable.RecordLinkRow> list2 = null;
                List<RecordLinkTable.RecordLinkRow> list3 = null;

                // Rows pair up by RecordId; a matched pair counts as changed only when Description
                // differs. A null b gives no prior tables to compare against.
                MergeSetsWith<int, RowTable, RecordLinkTable.RecordLinkRow>(ref list1, ref list2, ref list3, tables, b?.tables, (c, d) => c.RecordId == d.RecordId,
                    (c, d) => c.Description == d.Description);


                // Deletes run first, then updates, then inserts; a null list means the merge found
                // nothing of that kind, so a save with no changes returns false.
                if (list3 != null)
                {
                    modified = true;

                    Crud.BuildDelete();
                    foreach (var ia in list3)
                    {
                        Crud.Delete(ia);
                    }
                }
                if (list2 != null)
                {
                    modified = true;

                    Crud.BuildUpdate();
                    foreach (var ic in list2)
                    {
                        Crud.Update5(ic);
                    }
                }
                if (list1 != null)
                {
                    modified = true;

                    Crud.BuildInsert();
                    foreach (var ib in list1)
                    {
                        Crud.Insert(ib);
                    }
                }
            }
            return modified;
        }

        #endregion

        public object GetValue(int fieldId)
        {
            var hasRows = tables.TryGetValue(1, out var ridata);
            // With no table 1 or no rows, callers get the database null marker rather than an
            // exception.
            if (!hasRows || ridata.Rows.Count == 0)
                return SecureRecordBase.DbNullValue;
            return ridata.Rows[0][fieldId];
        }

        public void SetValue(int fieldId, object value)
        {
            // A row is created only when table 1 exists and is empty. If AddField was never
            // called, tables is null and this throws before reaching the indexer.
            if (tables.TryGetValue(1, out var ridata) && ridata.Rows.Count == 0)
                ridata.Rows.Add(RecordLinkTable.CreateRow(13, DataMachineId, SeqNumber));
            // Only the first row of table 1 holds field values; any further rows are never read or
            // written here.
            ridata.Rows[0][fieldId] = value;
        }

        public bool HasData => tables != null;

        public void AddField(MxFieldSchema fieldSchema)
        {
            // Only key 1 is ever used; a second call throws on the duplicate key.
            if (tables == null)
                tables = new Dictionary<int, RowTable>(1);
            tables.Add(1, CreateRowTable(fieldSchema));
        }

        internal RowTable CreateRowTable(MxFieldSchema d)
        {
            return new RowTable();
        }

        public Func<RecordLinkTable> Creator { get; set; }

        /// <summary>
        /// Created on first use from Creator, which must be set before any load, save or Clear.
        /// </summary>
        internal RecordLinkTable Crud => crud ?? (crud = Creator());

        internal class RowTable : RowSet<RecordLinkTable.RecordLinkRow>
        {
            public RowTable() : base(16)
            {
            }

            public RowTable(IEnumerable<RecordLinkTable.RecordLinkRow> c) : base(c)
            {
            }

            public RowTable CloneRows()
            {
                return new RowTable(Rows.Select(d => d.Clone()));
            }

            /// <summary>
            /// A row matches only when Description is neither DbNull nor an empty string; flag is
            /// always true, so flag2 just records that test.
            /// </summary>
            public override bool Matches(RecordLinkTable.RecordLinkRow c)
            {
                var flag = true;
                var flag2 = false;
                var flag3 = DbValueConverter.IsDbNull(c.Description);
                if (!flag3)
                {
                    if (!string.IsNullOrEmpty((string)c.Description))
                    {
                        flag2 |= flag;
                    }
                }
                return flag2;
            }
        }
    }
