using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model.Query;

internal class RecordLinkTable : BasicFieldSqlMapper
{
    public RecordLinkTable (Valraria.Model.IAccessContext context) : base (context, null, StringTableLoader.GetString (24716)) {
        this.SearchMode = false; this.OnBeforeBuild (true);
        return;
    }
    
    public IEnumerable <RecordLinkTable.RecordLinkRow>
    FindRows (string firstFilter, string secondFilter)
    {
        SqlDataReader     reader;
        
        StringBuilder     bx = new StringBuilder (512);
        
        this.AppendSelect (bx); this.AppendTableHeader (bx); this.AppendBlock2 (bx, firstFilter); this.AppendBlock (bx, secondFilter);
        
        this.Command.CommandText = bx.ToString ();
        
        reader = this.Command.ExecuteReader ();
        
        try {
            if (reader.HasRows) {
                while (reader.Read ()) {
                    RecordLinkTable.RecordLinkRow row = new RecordLinkTable.RecordLinkRow ();
                    reader.GetValues ((object []) row);
                    yield return row;
                }
            }
        }
        finally {
            if (reader != null) ((IDisposable)reader).Dispose ();
        }
        
        yield break;
    }
    
    public void
    BuildInsert ()
    {
        SecureRecordBase.DataColumn    typeCol, machineIdCol, sequenceCol, descriptionCol;
        

        this.ResetCommandParameters ();
        
        typeCol = this.Columns2 [1]; machineIdCol = this.Columns2 [2]; sequenceCol = this.Columns2 [3]; descriptionCol = this.Columns2 [4];
        
        this.DeclareParameter (StringTableLoader.GetString (111839), typeCol);
        this.DeclareParameter (StringTableLoader.GetString (111844), machineIdCol);
        this.DeclareParameter (StringTableLoader.GetString (111842), sequenceCol);
        this.DeclareParameter (StringTableLoader.GetString (111848), descriptionCol);
        
        this.Command.CommandText = String.Format (StringTableLoader.GetString (111862),
                                                  this.ClauseContext.Name, typeCol.Name, machineIdCol.Name,
                                                  sequenceCol.Name, descriptionCol.Name);
        
        return;
    }
    
    public void
    Insert (RecordLinkTable.RecordLinkRow         row)
    
    {
        this.AddRowParameters (row);
        
        row.RecordId = this.Command.ExecuteScalar ();
        
        return;
    }
    
    public void
    BuildUpdate ()
    {
        SecureRecordBase.DataColumn    typeCol, machineIdCol, sequenceCol, descriptionCol;
        

        this.ResetCommandParameters ();
        
        typeCol = this.Columns2 [1]; machineIdCol = this.Columns2 [2]; sequenceCol = this.Columns2 [3]; descriptionCol = this.Columns2 [4];
        
        this.DeclareParameter (StringTableLoader.GetString (111839), typeCol);
        this.DeclareParameter (StringTableLoader.GetString (111844), machineIdCol);
        this.DeclareParameter (StringTableLoader.GetString (111842), sequenceCol);
        this.DeclareParameter (StringTableLoader.GetString (111848), descriptionCol);
        
        this.Command.CommandText = String.Format (StringTableLoader.GetString (111664),
                                                  this.ClauseContext.ToSqlText (), this.ClauseContext.Alias, typeCol.Name,
                                                  machineIdCol.Name, sequenceCol.Name, descriptionCol.Name);
        
        return;
    }
    
    public void
    Update5 (RecordLinkTable.RecordLinkRow         row)
    
    {
        this.AddRowParameters (row);
        
        this.Command.ExecuteNonQuery ();
        
        return;
    }
    
    public void
    BuildDelete ()
    {
        SecureRecordBase.DataColumn    recordIdCol;
        

        this.ResetCommandParameters ();
        
        recordIdCol = this.Columns2 [0];
        
        this.DeclareParameter (StringTableLoader.GetString (109355), recordIdCol);
        
        this.Command.CommandText = String.Format (StringTableLoader.GetString (109361),
                                                  this.ClauseContext.ToSqlText (), this.ClauseContext.Alias, recordIdCol.Name); 
        
        return;
    }
    
    public void
    Delete (RecordLinkTable.RecordLinkRow         row)
    
    {
        this.AddRecordIdParameter (row);
        
        this.Command.ExecuteNonQuery ();
        
        return;
    }
    
    protected void
    AddRecordIdParameter (RecordLinkTable.RecordLinkRow         row)
    {
        this.SetParameterValue (StringTableLoader.GetString (109355), row.RecordId);
        
        return;
    }
    
    protected void
    AddRowParameters (RecordLinkTable.RecordLinkRow         row)
    {
        this.SetParameterValue (StringTableLoader.GetString (111839), row.RecordType);
        this.SetParameterValue (StringTableLoader.GetString (111844), row.RecMachineId);
        this.SetParameterValue (StringTableLoader.GetString (111842), row.RecSeqNumber);
        this.SetParameterValue (StringTableLoader.GetString (111848), row.Description);

        return;
    }
    
    public static RecordLinkTable.RecordLinkRow 
    CreateRow (
            short    recordType,
            long     machineId,
            long     sequenceNumber
        )
    {
        return (new RecordLinkTable.RecordLinkRow (recordType, machineId, sequenceNumber));
    }

    public class RecordLinkRow
    {
        public object RecordId {
            get { return this.values [0]; }
            set { this.values [0] = value; }
        }

        public object RecordType {
            get { return this.values [1]; }
            set { this.values [1] = value; }
        }

        public object RecMachineId {
            get { return this.values [2]; }
            set { this.values [2] = value; }
        }

        public object RecSeqNumber {
            get { return this.values [3]; }
            set { this.values [3] = value; }
        }

        public object Description {
            get { return this.values [4]; }
            set { this.values [4] = value; }
        }

        public RecordLinkRow ()
        {
            this.values = new object [] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
            return;
        }
        
        public RecordLinkRow (short recordType, long machineId, long sequenceNumber)
        {
            this.values = new object [] { DBNull.Value, recordType, machineId, sequenceNumber, DBNull.Value };
            return;
        }
        
        protected RecordLinkRow (object [] values)
        {
            this.values = values;
            return;
        }
        
        public object
        this [int idx] {
          get {
            return (this.values [idx]);
          }    
          set {
            this.values [idx] = value;
          }
        }

        public static implicit operator object[] (RecordLinkTable.RecordLinkRow r)
        {
            return (r.values);
        }
        
        public RecordLinkTable.RecordLinkRow
        Clone ()
        {
            return (new RecordLinkTable.RecordLinkRow ((object []) this.values.Clone ()));
        }
        
        public void
        ClearValues ()
        {
            int    j;
            
            for (j = 0; j < this.values.Length; j++) {
                this.values [j] = DBNull.Value;
            }
            
            return;
        }

        public override bool 
        Equals (object    obj)
        {
            RecordLinkTable.RecordLinkRow    tmp;
            
            object     bd = this;
            
            if (bd == obj) {
                return (true);
            }
        
            if (obj == null) {
                return (false);
            }
            
            tmp = obj as RecordLinkTable.RecordLinkRow;
            
            if (tmp == null) {
                return (false);
            }
            
            if (this.values.Length != tmp.values.Length) {
                return (false);
            }
                
            return (Enumerable.SequenceEqual (this.values, tmp.values));
        }

        public override int 
        GetHashCode ()
        {
            int           hash;
            object [] vals;
 
            hash = 19;
            vals = this.values;

            for (int cntr = 0; cntr < vals.Length; cntr++) {
                hash = (hash * 31) + vals [cntr].GetHashCode ();
            }
            
            return (hash);
        }

        protected object []    values;
    }
}
