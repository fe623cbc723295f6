using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model.Query;

/// <summary>
/// Maps document rows to SQL: builds the insert command once and then runs it per row, and streams
/// search results as DocumentRow objects.
/// </summary>
internal class DocumentTable : ExtendedFieldSqlMapper
{
    public DocumentTable (Valraria.Model.IAccessContext context) : base (context, null, StringTableLoader.GetString (87461)) {
        this.SearchMode = false; this.OnBeforeBuild (true);
        return;
    }
    
    /// <summary>
    /// Prepares the insert command so that Insert can run it many times. It must run before Insert,
    /// because Insert only sets values on parameters declared here.
    /// </summary>
    public void
    BuildInsert ()
    {
        SecureRecordBase.DataColumn    machineIdCol, sequenceCol, ownerCol, clientCol, contactCol, privateCol, tableCol,
                typeCol, descriptionCol, docSizeCol, dateCol, oleDocTypeCol, dTypeCol, creatorCol, synchFlagsCol,
                entityTypeCol, textCol, categoryCol, readPrivCol, readOnlyIdCol;
        

        // Clears earlier parameters so that a second build does not declare every parameter twice.
        this.ResetCommandParameters ();
        
        // Columns2 positions 1 to 20 match DocumentRow.values positions 1 to 20. Position 0, the
        // record id, is not inserted; the database returns it.
        machineIdCol = this.Columns2 [1]; sequenceCol = this.Columns2 [2]; ownerCol = this.Columns2 [3]; clientCol = this.Columns2 [4];
        contactCol = this.Columns2 [5]; privateCol = this.Columns2 [6]; tableCol = this.Columns2 [7]; typeCol = this.Columns2 [8];
        descriptionCol = this.Columns2 [9]; docSizeCol = this.Columns2 [10]; dateCol = this.Columns2 [11]; oleDocTypeCol = this.Columns2 [12];
        dTypeCol = this.Columns2 [13]; creatorCol = this.Columns2 [14]; synchFlagsCol = this.Columns2 [15]; entityTypeCol = this.Columns2 [16];
        textCol = this.Columns2 [17]; categoryCol = this.Columns2 [18]; readPrivCol = this.Columns2 [19]; readOnlyIdCol = this.Columns2 [20];
        
        // Each parameter name here must be the same string id later passed to SetParameterValue in
        // AssignIdentifiers and AddParameters.
        this.DeclareParameter (StringTableLoader.GetString (87322), machineIdCol);
        this.DeclareParameter (StringTableLoader.GetString (87328), sequenceCol);
        this.DeclareParameter (StringTableLoader.GetString (109240), ownerCol);
        this.DeclareParameter (StringTableLoader.GetString (109126), clientCol);
        this.DeclareParameter (StringTableLoader.GetString (109132), contactCol);
        this.DeclareParameter (StringTableLoader.GetString (109130), privateCol);
        this.DeclareParameter (StringTableLoader.GetString (109136), tableCol);
        this.DeclareParameter (StringTableLoader.GetString (109144), typeCol);
        this.DeclareParameter (StringTableLoader.GetString (87350), descriptionCol);
        this.DeclareParameter (StringTableLoader.GetString (109159), docSizeCol);
        this.DeclareParameter (StringTableLoader.GetString (87355), dateCol);
        this.DeclareParameter (StringTableLoader.GetString (109164), oleDocTypeCol);
        this.DeclareParameter (StringTableLoader.GetString (109162), dTypeCol);
        this.DeclareParameter (StringTableLoader.GetString (87356), creatorCol);
        this.DeclareParameter (StringTableLoader.GetString (109168), synchFlagsCol);
        this.DeclareParameter (StringTableLoader.GetString (109181), entityTypeCol);
        this.DeclareParameter (StringTableLoader.GetString (109178), textCol);
        this.DeclareParameter (StringTableLoader.GetString (109056), categoryCol);
        this.DeclareParameter (StringTableLoader.GetString (109070), readPrivCol);
        this.DeclareParameter (StringTableLoader.GetString (109077), readOnlyIdCol);
        
        // The format string receives 21 arguments: {0} is the table name and {1} to {20} are the
        // column names in Columns2 order. Adding a column means changing the format string, this
        // list and the parameters together.
        this.Command.CommandText = String.Format (StringTableLoader.GetString (109084),
                                                  this.ClauseContext.Name, machineIdCol.Name, sequenceCol.Name, ownerCol.Name,
                                                  clientCol.Name, contactCol.Name, privateCol.Name, tableCol.Name, typeCol.Name,
                                                  descriptionCol.Name, docSizeCol.Name, dateCol.Name, oleDocTypeCol.Name,
                                                  dTypeCol.Name, creatorCol.Name, synchFlagsCol.Name, entityTypeCol.Name,
                                                  textCol.Name, categoryCol.Name, readPrivCol.Name, readOnlyIdCol.Name);
        
        return;
    }
    
    /// <summary>
    /// Gives the row new ids inside the given transaction, inserts it, and stores the value the
    /// command returns as the row's RecordId.
    /// </summary>
    public void
    Insert (
            DocumentTable.DocumentRow                  row,
            System.Data.SqlClient.SqlTransaction    transaction
        )
    
    {
        // Identifiers are assigned first because the TypeId sent with the insert is derived from
        // the sequence number allocated here.
        this.AssignIdentifiers (row, transaction);
        this.AddParameters (row);
        
        this.Command.Transaction = transaction;
        // ExecuteScalar returns the first column of the first result row, or null when there is no
        // row. The boxed value is stored as it comes.
        row.RecordId = this.Command.ExecuteScalar ();
        
        return;
    }
    
    /// <summary>
    /// Runs lazily: the query is built and executed only when enumeration starts, and again for
    /// each new enumeration. The command is shared, so results must be read to the end or disposed
    /// before the table runs another command.
    /// </summary>
    public IEnumerable <DocumentTable.DocumentRow>
    Search (Valraria.Model.Query.Clause  clause)
    
    {
        SqlDataReader     reader;
        

        string            filter = this.ToSqlWithOption (clause, null);
        
        StringBuilder     bx = new StringBuilder (512);
        
        this.AppendSelect (bx); this.AppendTableHeader (bx); this.AppendBlock2 (bx, filter);
        
        this.Command.CommandText = bx.ToString ();
        
        reader = this.Command.ExecuteReader ();
        
        try {
            if (reader.HasRows) {
                while (reader.Read ()) {
                    DocumentTable.DocumentRow row = new DocumentTable.DocumentRow ();
                    // GetValues copies columns into the row array by position, so the select must
                    // return the 21 columns in DocumentRow order, starting with the record id.
                    reader.GetValues ((object []) row);
                    yield return (row);
                }
            }
        }
        finally {
            // Runs when the loop finishes or when the caller disposes the enumerator early, so the
            // reader is closed either way.
            if (reader != null) ((IDisposable)reader).Dispose ();
        }
        
        yield break;
    }
    
    protected void
    AddRecordIdParameter (DocumentTable.DocumentRow    row)
    {
        this.SetParameterValue (StringTableLoader.GetString (87085), row.RecordId);

        return;
    }
    
    /// <summary>
    /// Allocates the machine id and sequence number and derives the TypeId from them.
    /// </summary>
    protected void
    AssignIdentifiers (
            DocumentTable.DocumentRow                  row,
            System.Data.SqlClient.SqlTransaction    transaction
        )
    {
        long     machineId, sequenceNumber;
        

        AccessBase.AllocateDefaultIdRange (transaction, 5, out machineId, out sequenceNumber);
        
        // Convert.ToUInt32 throws OverflowException when the sequence number is negative or above
        // uint.MaxValue.
        row.DataMachineId = machineId; row.SequenceNumber = sequenceNumber; row.TypeId = (AccessBase.MakeTimestampWithSuffix (Convert.ToUInt32 (sequenceNumber)));
        
        this.SetParameterValue (StringTableLoader.GetString (87322), row.DataMachineId);
        this.SetParameterValue (StringTableLoader.GetString (87328), row.SequenceNumber);
        this.SetParameterValue (StringTableLoader.GetString (109144), row.TypeId);
        
        return;
    }
    
    /// <summary>
    /// Sets every insert value except the three set by AssignIdentifiers. DBNull entries are sent
    /// as SQL NULL.
    /// </summary>
    protected void
    AddParameters (DocumentTable.DocumentRow    row)
    {
        this.SetParameterValue (StringTableLoader.GetString (109240), row.OwnerId);
        this.SetParameterValue (StringTableLoader.GetString (109126), row.ClientId);
        this.SetParameterValue (StringTableLoader.GetString (109132), row.ContactNumber);
        this.SetParameterValue (StringTableLoader.GetString (109130), row.Private);
        this.SetParameterValue (StringTableLoader.GetString (109136), row.TableId);
        this.SetParameterValue (StringTableLoader.GetString (87350), row.Description);
        this.SetParameterValue (StringTableLoader.GetString (109159), row.DocSize);
        this.SetParameterValue (StringTableLoader.GetString (87355), row.DateCol);
        this.SetParameterValue (StringTableLoader.GetString (109164), row.OleDocType);
        this.SetParameterValue (StringTableLoader.GetString (109162), row.DType);
        this.SetParameterValue (StringTableLoader.GetString (87356), row.CreatorId);
        this.SetParameterValue (StringTableLoader.GetString (109168), row.SynchFlags);
        this.SetParameterValue (StringTableLoader.GetString (109181), row.EntityType);
        this.SetParameterValue (StringTableLoader.GetString (109178), row.TextCol);
        this.SetParameterValue (StringTableLoader.GetString (109056), row.Category);
        this.SetParameterValue (StringTableLoader.GetString (109070), row.ReadPriv);
        this.SetParameterValue (StringTableLoader.GetString (109077), row.ReadOnlyId);
        
        return;
    }
    
    /// <summary>
    /// The ids are stored boxed as int, while AssignIdentifiers stores them as long.
    /// </summary>
    public static DocumentTable.DocumentRow 
    CreateDocument (
            int    machineId,
            int    sequenceNumber
        )
    {
        return (new DocumentTable.DocumentRow (machineId, sequenceNumber));
    }
    
    /// <summary>
    /// One document record held as a fixed array of 21 values. Each property reads and writes one
    /// position, and unset positions hold DBNull.Value.
    /// </summary>
    public class DocumentRow
    {
        public object RecordId {
            get { return this.values [0]; }
            set { this.values [0] = value; }
        }

        public object DataMachineId {
            get { return this.values [1]; }
            set { this.values [1] = value; }
        }

        public object SequenceNumber {
            get { return this.values [2]; }
            set { this.values [2] = value; }
        }

        public object OwnerId {
            get { return this.values [3]; }
            set { this.values [3] = value; }
        }

        public object ClientId {
            get { return this.values [4]; }
            set { this.values [4] = value; }
        }

        public object ContactNumber {
            get { return this.values [5]; }
            set { this.values [5] = value; }
        }

        public object Private {
            get { return this.values [6]; }
            set { this.values [6] = value; }
        }

        public object TableId {
            get { return this.values [7]; }
            set { this.values [7] = value; }
        }

        public object TypeId {
            get { return this.values [8]; }
            set { this.values [8] = value; }
        }

        public object Description {
            get { return this.values [9]; }
            set { this.values [9] = value; }
        }

        public object DocSize {
            get { return this.values [10]; }
            set { this.values [10] = value; }
        }

        public object DateCol {
            get { return this.values [11]; }
            set { this.values [11] = value; }
        }

        public object OleDocType {
            get { return this.values [12]; }
            set { this.values [12] = value; }
        }

        public object DType {
            get { return this.values [13]; }
            set { this.values [13] = value; }
        }

        public object CreatorId {
            get { return this.values [14]; }
            set { this.values [14] = value; }
        }

        public object SynchFlags {
            get { return this.values [15]; }
            set { this.values [15] = value; }
        }

        public object EntityType {
            get { return this.values [16]; }
            set { this.values [16] = value; }
        }

        public object TextCol {
            get { return this.values [17]; }
            set { this.values [17] = value; }
        }

        public object Category {
            get { return this.values [18]; }
            set { this.values [18] = value; }
        }

        public object ReadPriv {
            get { return this.values [19]; }
            set { this.values [19] = value; }
        }

        public object ReadOnlyId {
            get { return this.values [20]; }
            set { this.values [20] = value; }
        }

        public DocumentRow ()
        {
            this.values = new object [] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
            return;
        }
        
        public DocumentRow (int machineId, int sequenceNumber)
        {
            this.values = new object [] { DBNull.Value, machineId, sequenceNumber, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
            return;
        }
        
        /// <summary>
        /// Keeps the given array without copying it, so the caller and the row share it.
        /// </summary>
        protected DocumentRow (object [] values)
        {
            this.values = values;
            return;
        }

        public int
        FieldCount ()
        {
            return (this.values.Length);
        }
        
        /// <summary>
        /// Accepts positions 0 to 20; any other index throws IndexOutOfRangeException.
        /// </summary>
        public object
        this [int idx] {
          get {
            return (this.values [idx]);
          }    
          set {
            this.values [idx] = value;
          }
        }

        /// <summary>
        /// Returns the row's own array, not a copy, so writes to it change the row. Search relies
        /// on this to fill rows in place.
        /// </summary>
        public static implicit operator object[] (DocumentTable.DocumentRow r)
        {
            return (r.values);
        }
        
        /// <summary>
        /// Copies the array only; reference values inside it are shared by both rows.
        /// </summary>
        public DocumentTable.DocumentRow
        Clone ()
        {
            return (new DocumentTable.DocumentRow ((object []) this.values.Clone ()));
        }
        
        public override bool 
        Equals (object    obj)
        {
            DocumentTable.DocumentRow    tmp;
            
            object     bd = this;
            
            if (bd == obj) {
                return (true);
            }
        
            if (obj == null) {
                return (false);
            }
            
            tmp = obj as DocumentTable.DocumentRow;
            
            if (tmp == null) {
                return (false);
            }
            
            if (this.values.Length != tmp.values.Length) {
                return (false);
            }
                
            // Compares values by position with object.Equals, so a boxed int 5 and a boxed long 5
            // do not match. A row made by CreateDocument therefore differs from one holding the
            // same ids as long.
            return (Enumerable.SequenceEqual (this.values, tmp.values));
        }

        /// <summary>
        /// Equal rows hold values that are Equals position by position, so they produce the same
        /// hash.
        /// </summary>
        public override int 
        GetHashCode ()
        {
            int           hash;
            object [] vals;
 
            hash = 19;
            vals = this.values;

            for (int cntr = 0; cntr < vals.Length; cntr++) {
                // Worked example for two values a and b: hash = (19*31 + h(a))*31 + h(b). Overflow
                // wraps under the default unchecked arithmetic.
                hash = (hash * 31) + vals [cntr].GetHashCode ();
            }
            
            return (hash);
        }

        protected object []    values;
    }
}
