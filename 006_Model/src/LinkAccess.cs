/*
 * Maps link rows between a SQL table and eleven-slot LinkRecord objects. Each Build method resets
 * the command parameters, declares named parameters for columns taken from Columns2 positions 1 to
 * 10, and sets Command.CommandText from a string-table format. InsertLink, SaveLink and DeleteLink
 * then only fill those parameters from a record and execute, so a matching Build call must come
 * first on the same Command. ReadLinks writes its own command text and streams records whose slots
 * line up with the selected columns by position.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access.Sql;

internal class LinkAccess : LinkColumnMap
{
    /// <summary>
    /// Passes the context, a null second argument and a string-table name to the base, then turns
    /// SearchMode off before RegisterNames runs.
    /// </summary>
    public LinkAccess( IAccessContext c ) : base( c, null, StringTableLoader.GetString( 158943 ) )
    {
        this.SearchMode = false;
        RegisterNames();
    }

    public void BuildSelectCommand()
    {
        // Columns2 positions 1 to 10 line up with LinkRecord slots 1 to 10, Id through
        // Description; slot 0, RecordId, gets no parameter because InsertLink fills it from the
        // command result.
        SecureRecordBase.DataColumn id = Columns2[1];
        SecureRecordBase.DataColumn number = Columns2[2];
        SecureRecordBase.DataColumn leftId = Columns2[3];
        SecureRecordBase.DataColumn leftNumber = Columns2[4];
        SecureRecordBase.DataColumn leftEntityType = Columns2[5];
        SecureRecordBase.DataColumn rightId = Columns2[6];
        SecureRecordBase.DataColumn rightNumber = Columns2[7];
        SecureRecordBase.DataColumn rightEntityType = Columns2[8];
        SecureRecordBase.DataColumn type = Columns2[9];
        SecureRecordBase.DataColumn description = Columns2[10];

        // The string-table keys declared below are the same keys AddKeyParameters,
        // AssignNewLinkKey and AddLinkParameters use to set values, so a key changed here must
        // change there too.
        ResetCommandParameters();
        DeclareParameter( StringTableLoader.GetString( 137601 ), id );
        DeclareParameter( StringTableLoader.GetString( 137615 ), number );
        DeclareParameter( StringTableLoader.GetString( 137621 ), leftId );
        DeclareParameter( StringTableLoader.GetString( 137628 ), leftNumber );
        DeclareParameter( StringTableLoader.GetString( 137627 ), leftEntityType );
        DeclareParameter( StringTableLoader.GetString( 137634 ), rightId );
        DeclareParameter( StringTableLoader.GetString( 137641 ), rightNumber );
        DeclareParameter( StringTableLoader.GetString( 137648 ), rightEntityType );
        DeclareParameter( StringTableLoader.GetString( 136103 ), type );
        DeclareParameter( StringTableLoader.GetString( 137663 ), description );

        // The format receives the table name as {0} and the ten column names as {1} to {10}, in
        // slot order.
        Command.CommandText = string.Format( StringTableLoader.GetString( 136108 ),
            ClauseContext.Name,
            id.Name,
            number.Name,
            leftId.Name,
            leftNumber.Name,
            leftEntityType.Name,
            rightId.Name,
            rightNumber.Name,
            rightEntityType.Name,
            type.Name,
            description.Name
        );
    }

    /// <summary>
    /// Needs a command from BuildSelectCommand or BuildAliasedSelectCommand, since all ten declared
    /// parameters get set; the record's Id and Number are overwritten before anything is sent.
    /// </summary>
    public void InsertLink( LinkRecord record, SqlTransaction tx )
    {
        AssignNewLinkKey( record, tx );
        AddLinkParameters( record );
        // The single value returned by the command lands in slot 0, so the caller reads it through
        // RecordId afterwards.
        record.RecordId = Command.ExecuteScalar();
    }

    /// <summary>
    /// Reads the link rows matching the given filter, in the given order
    /// </summary>
    public IEnumerable<LinkRecord> ReadLinks( string filter, string sort )
    {
        // The text is composed fresh here and replaces whatever a Build method left in
        // Command.CommandText.
        var sql = new StringBuilder( 512 );
        AppendSelect( sql );
        AppendTableHeader( sql );
        AppendBlock2( sql, filter );
        AppendBlock( sql, sort );
        Command.CommandText = sql.ToString();
        // As an iterator, nothing runs until the caller enumerates, and the reader stays open
        // until enumeration ends or the enumerator is disposed.
        using ( SqlDataReader reader = Command.ExecuteReader() )
        {
            if ( reader.HasRows )
            {
                while ( reader.Read() )
                {
                    var record = new LinkRecord();
                    // GetValues copies columns by position into the record's own array through the
                    // implicit conversion, so the query must return RecordId first and Description
                    // eleventh.
                    reader.GetValues( (object[]) record );
                    // A new record per row means yielded records never share an array.
                    yield return record;
                }
            }
        }
    }

    public void BuildAliasedSelectCommand()
    {
        SecureRecordBase.DataColumn id = Columns2[1];
        SecureRecordBase.DataColumn number = Columns2[2];
        SecureRecordBase.DataColumn leftId = Columns2[3];
        SecureRecordBase.DataColumn leftNumber = Columns2[4];
        SecureRecordBase.DataColumn leftEntityType = Columns2[5];
        SecureRecordBase.DataColumn rightId = Columns2[6];
        SecureRecordBase.DataColumn rightNumber = Columns2[7];
        SecureRecordBase.DataColumn rightEntityType = Columns2[8];
        SecureRecordBase.DataColumn type = Columns2[9];
        SecureRecordBase.DataColumn description = Columns2[10];

        ResetCommandParameters();
        DeclareParameter( StringTableLoader.GetString( 137601 ), id );
        DeclareParameter( StringTableLoader.GetString( 137615 ), number );
        DeclareParameter( StringTableLoader.GetString( 137621 ), leftId );
        DeclareParameter( StringTableLoader.GetString( 137628 ), leftNumber );
        DeclareParameter( StringTableLoader.GetString( 137627 ), leftEntityType );
        DeclareParameter( StringTableLoader.GetString( 137634 ), rightId );
        DeclareParameter( StringTableLoader.GetString( 137641 ), rightNumber );
        DeclareParameter( StringTableLoader.GetString( 137648 ), rightEntityType );
        DeclareParameter( StringTableLoader.GetString( 136103 ), type );
        DeclareParameter( StringTableLoader.GetString( 137663 ), description );

        // Unlike BuildSelectCommand, the format receives the clause's SQL text as {0} and its
        // alias as {1}, so the column names shift to {2} to {11}.
        Command.CommandText = string.Format( StringTableLoader.GetString( 135870 ),
            ClauseContext.ToSqlText(),
            ClauseContext.Alias,
            id.Name,
            number.Name,
            leftId.Name,
            leftNumber.Name,
            leftEntityType.Name,
            rightId.Name,
            rightNumber.Name,
            rightEntityType.Name,
            type.Name,
            description.Name
        );
    }

    /// <summary>
    /// Sets the two key parameters and the eight link parameters; RecordId is never sent.
    /// </summary>
    public void SaveLink( LinkRecord record )
    {
        AddKeyParameters( record );
        AddLinkParameters( record );
        Command.ExecuteNonQuery();
    }

    /// <summary>
    /// Declares only the Id and Number parameters; the format takes clause text, alias and the two
    /// key column names as {0} to {3}.
    /// </summary>
    public void BuildLookupCommand()
    {
        SecureRecordBase.DataColumn id = Columns2[1];
        SecureRecordBase.DataColumn number = Columns2[2];

        ResetCommandParameters();
        DeclareParameter( StringTableLoader.GetString( 137601 ), id );
        DeclareParameter( StringTableLoader.GetString( 137615 ), number );

        Command.CommandText = string.Format( StringTableLoader.GetString( 139126 ),
            ClauseContext.ToSqlText(),
            ClauseContext.Alias,
            id.Name,
            number.Name
        );
    }

    /// <summary>
    /// Sets only the two key parameters, the pair BuildLookupCommand declares.
    /// </summary>
    public void DeleteLink( LinkRecord record )
    {
        AddKeyParameters( record );
        Command.ExecuteNonQuery();
    }

    protected void AddKeyParameters( LinkRecord record )
    {
        SetParameterValue( StringTableLoader.GetString( 137601 ), record.Id );
        SetParameterValue( StringTableLoader.GetString( 137615 ), record.Number );
    }

    /// <summary>
    /// Gets a new identifier from AccessBase.SaveFileRecord inside the caller's transaction; Number
    /// is set to 0 each time and both key parameters are set at once.
    /// </summary>
    protected void AssignNewLinkKey( LinkRecord record, SqlTransaction tx )
    {
        string newId = AccessBase.SaveFileRecord( tx, FileNumber.LINK_FILE, StringTableLoader.GetString( 158943 ), StringTableLoader.GetString( 135541 ) );
        record.Id = newId;
        record.Number = 0;
        SetParameterValue( StringTableLoader.GetString( 137601 ), record.Id );
        SetParameterValue( StringTableLoader.GetString( 137615 ), record.Number );
    }

    /// <summary>
    /// Fills every declared parameter except the two keys; an unset Description goes as DBNull.
    /// </summary>
    protected void AddLinkParameters( LinkRecord record )
    {
        SetParameterValue( StringTableLoader.GetString( 137621 ), record.LeftId );
        SetParameterValue( StringTableLoader.GetString( 137628 ), record.LeftNumber );
        SetParameterValue( StringTableLoader.GetString( 137627 ), record.LeftEntityType );
        SetParameterValue( StringTableLoader.GetString( 137634 ), record.RightId );
        SetParameterValue( StringTableLoader.GetString( 137641 ), record.RightNumber );
        SetParameterValue( StringTableLoader.GetString( 137648 ), record.RightEntityType );
        SetParameterValue( StringTableLoader.GetString( 136103 ), record.Type );
        SetParameterValue( StringTableLoader.GetString( 137663 ), record.Description );
    }

    /// <summary>
    /// The short casts keep only the low 16 bits in the default unchecked context, so a type of
    /// 65537 is stored as 1. Id, Number, RecordId and Description stay DBNull.
    /// </summary>
    public static LinkRecord CreateLink( MxEntityKey left, MxEntityKey right, int type )
    {
        return new LinkRecord() { LeftId = left.Id, LeftNumber = left.Number, LeftEntityType = (short) left.EntityType,
        RightId = right.Id, RightNumber = right.Number, RightEntityType = (short) right.EntityType,
        Type = (short) type };
    }

    /// <summary>
    /// Only the left side and the type are filled; all right-side slots stay DBNull.
    /// </summary>
    public static LinkRecord CreateSingleLink( MxEntityKey leftKey, int type )
    {
        return new LinkRecord() { LeftId = leftKey.Id, LeftNumber = leftKey.Number, LeftEntityType = (short) leftKey.EntityType, 
            Type = (short) type };
    }

    /// <summary>
    /// Holds one row as eleven object slots in column order, with DBNull marking an unset value;
    /// each property is a fixed index into that array.
    /// </summary>
    public class LinkRecord
    {
        protected object[] values;

        public object RecordId { get { return values[0]; } set { values[0] = value; } }
        public object Id { get { return values[1]; } set { values[1] = value; } }
        public object Number { get { return values[2]; } set { values[2] = value; } }
        public object LeftId { get { return values[3]; } set { values[3] = value; } }
        public object LeftNumber { get { return values[4]; } set { values[4] = value; } }
        public object LeftEntityType { get { return values[5]; } set { values[5] = value; } }
        public object RightId { get { return values[6]; } set { values[6] = value; } }
        public object RightNumber { get { return values[7]; } set { values[7] = value; } }
        public object RightEntityType { get { return values[8]; } set { values[8] = value; } }
        public object Type { get { return values[9]; } set { values[9] = value; } }
        public object Description { get { return values[10]; } set { values[10] = value; } }

        public LinkRecord()
        {
            values = new object[]
            {
                System.DBNull.Value,
                System.DBNull.Value,
                System.DBNull.Value,
                System.DBNull.Value,
                System.DBNull.Value,
                System.DBNull.Value,
                System.DBNull.Value,
                System.DBNull.Value,
                System.DBNull.Value,
                System.DBNull.Value,
                System.DBNull.Value
            };
        }

        /// <summary>
        /// Keeps the given array itself without copying, which Duplicate relies on after cloning.
        /// </summary>
        protected LinkRecord( object[] values )
        {
            this.values = values;
        }

        public object this[int idx]
        {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        /// <summary>
        /// Hands out the live array, so writes through it, as GetValues does in ReadLinks, change
        /// the record.
        /// </summary>
        public static implicit operator object[] ( LinkRecord r )
        {
            return r.values;
        }

        public static int Combine( short mostSignificantBits, short leastSignificantBits )
        {
            // The ushort casts stop a negative low half from sign-extending over the high half:
            // Combine(1, -1) gives 0x0001FFFF, which is 131071.
            return ( ( ushort )( mostSignificantBits ) ) << 16 | ( ( ushort )leastSignificantBits );
        }

        public static short LowWord( int key )
        {
            // LowWord(131071) masks to 0xFFFF and the cast turns it back into -1, undoing Combine.
            return ( short )( key & 0xFFFF );
        }

        public static short HighWord( int key )
        {
            // HighWord(131071) yields 1; for a negative key the mask drops the extended sign bits,
            // so HighWord(Combine(-1, 0)) still returns -1.
            return ( short )( ( key >> 16 ) & 0xFFFF );
        }

        /// <summary>
        /// Returns the record to the state of a fresh one while keeping the same array.
        /// </summary>
        public void ClearValues()
        {
            for ( var i = 0; i < values.Length; i++ )
            {
                values[i] = DBNull.Value;
            }
        }

        public LinkRecord Duplicate()
        {
            // Array.Clone is shallow, yet later slot assignments on either record do not affect
            // the other.
            return new LinkRecord( (object[]) values.Clone() );
        }

        public override bool Equals( object obj )
        {
            // Compares references, since LinkRecord declares no == operator.
            if ( this == obj )
                return true;
            if ( obj == null )
                return false;
            LinkRecord that = obj as LinkRecord;
            if ( that == null )
                return false;

            if ( this.values.Length != that.values.Length )
                return false;
            // Slots compare with object.Equals, so a boxed short 5 and a boxed int 5 differ, while
            // two DBNull.Value slots match.
            return values.SequenceEqual( that.values );
        }

        public override int GetHashCode()
        {
            const int prime = 31;
            const int seed = 19;
            int hashcode = seed; 
            for (int i = 0; i < values.Length; i++)
            {
                // Starting at 19, each slot multiplies the running value by 31 and adds its hash,
                // with overflow wrapping; equal slot sequences give equal hashes, matching Equals.
                hashcode = hashcode * prime + values[i].GetHashCode();
            }
            return hashcode;
        }
    }
}
