/*
 * Maps attachment field codes to SQL column names and column types, then uses those mappings to
 * insert attachment records one at a time and to read them back into attachment objects. Codes are
 * lowercased and resolved through ResolveColumnName, FormatValue short-circuits some schema codes
 * to the same column names, and CreateField gives each resolved column its SqlDbType and size.
 * Before a statement is built, OnBeforeBuild registers the fields; SaveAttachments and
 * QueryAttachments call it with recreate set, so every mapped column takes part. Each insert fills
 * a 19-slot value array first with fixed defaults, then with values copied out of the attachment's
 * bindings.
 */
using Valraria.Model;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

internal class AttachmentSqlBuilder : SqlClauseBuilder
{
    /// <summary>
    /// Chooses how a schema field is bound. One code becomes a key range over column codes 46884
    /// and 46883, and one gets no binding at all. The payload code gets the binary column, and any
    /// other field falls back to the base rules.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema fs, IScope scope)
    {
        if (fs.Code.Equals((object)StringTableLoader.GetString(16879)))
        {
            return BuildEntityKeyRange<AttachmentKey>((KeySchema)(object)fs, StringTableLoader.GetString(46884), StringTableLoader.GetString(46883));   
        }else if (fs.Code.Equals((object)StringTableLoader.GetString(16875)))
        {
            // Returning null means this builder gives the field no column binding.
            return null;
        }
        else if (fs.Code.Equals((object)StringTableLoader.GetString(109819)))
        {
            return BuildAttachmentColumn();
        }
        else
        {
            return base.ResolveFieldType(fs, scope);
        }
    }

    /// <summary>
    /// Pairs the binary binding with the field that ResolveColumnName maps codes 109752 and 109819
    /// to, so the payload binding and its column name stay aligned.
    /// </summary>
    internal SecureRecordBase.BinaryColumnBinding BuildAttachmentColumn()
    {
        return new SecureRecordBase.BinaryColumnBinding(StringTableLoader.GetString(54810), GetOrAddField(StringTableLoader.GetString(109696), true));
    }

    /// <summary>
    /// The alias defaults when none is given; QueryAttachments passes a different alias for its
    /// inner builder.
    /// </summary>
    public AttachmentSqlBuilder(IAccessContext accessContext, System.Data.SqlClient.SqlCommand command, string databaseAlias = "AMGR_Library") : base(accessContext, command, databaseAlias, StringTableLoader.GetString(17144))
    {
    }

    /// <summary>
    /// Lowercases the code first, so matching ignores case, then tests each alias in turn. Several
    /// pairs of codes map to one column; for example, 46884 and 109711 both give column 109645.
    /// Unknown codes yield null rather than an exception.
    /// </summary>
    protected override string ResolveColumnName(string code)
    {
        string v = ModelHelpers.ToSysLower(code);

        if (v == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);

        if (v == StringTableLoader.GetString(46884) ||
            v == StringTableLoader.GetString(109711)) return StringTableLoader.GetString(109645);

        if (v == StringTableLoader.GetString(46883) ||
            v == StringTableLoader.GetString(109719)) return StringTableLoader.GetString(109653);

        if (v == StringTableLoader.GetString(41054)) return StringTableLoader.GetString(33732);

        if (v == StringTableLoader.GetString(46814)) return StringTableLoader.GetString(33748);

        if (v == StringTableLoader.GetString(109723)) return StringTableLoader.GetString(109657);

        if (v == StringTableLoader.GetString(29187) ||
            v == StringTableLoader.GetString(93354)) return StringTableLoader.GetString(93184);

        if (v == StringTableLoader.GetString(46192) ||
            v == StringTableLoader.GetString(54517)) return StringTableLoader.GetString(33707);

        if (v == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);

        if (v == StringTableLoader.GetString(72709)) return StringTableLoader.GetString(70255);

        if (v == StringTableLoader.GetString(46725)) return StringTableLoader.GetString(33634);

        if (v == StringTableLoader.GetString(46756)) return StringTableLoader.GetString(36174);

        if (v == StringTableLoader.GetString(49812) ||
            v == StringTableLoader.GetString(46097)) return StringTableLoader.GetString(43934);

        if (v == StringTableLoader.GetString(17855) ||
            v == StringTableLoader.GetString(46235)) return StringTableLoader.GetString(46846);

        if (v == StringTableLoader.GetString(36124) ||
            v == StringTableLoader.GetString(109741)) return StringTableLoader.GetString(109667);

        if (v == StringTableLoader.GetString(112468) ||
            v == StringTableLoader.GetString(109745)) return StringTableLoader.GetString(109687);

        if (v == StringTableLoader.GetString(52229) ||
            v == StringTableLoader.GetString(87405)) return StringTableLoader.GetString(87391);

        if (v == StringTableLoader.GetString(109752) ||
            v == StringTableLoader.GetString(109819)) return StringTableLoader.GetString(109696);

        if (v == StringTableLoader.GetString(109639) ||
            v == StringTableLoader.GetString(66151)) return StringTableLoader.GetString(109694);

        return null;
    }

    /// <summary>
    /// Handles a few schema codes directly, returning the same column names that ResolveColumnName
    /// produces. Any other code is resolved from its ID as text, so an unmapped ID gives null.
    /// </summary>
    protected override string FormatValue(MxFieldSchema fs)
    {
        if (fs.Code.Equals((object)StringTableLoader.GetString(17705)))
        {
            return StringTableLoader.GetString(33485);
        }

        if (fs.Code.Equals((object)StringTableLoader.GetString(17713)))
        {
            return StringTableLoader.GetString(33707);
        }

        if (fs.Code.Equals((object)StringTableLoader.GetString(17606)))
        {
            return StringTableLoader.GetString(70255);
        }

        if (fs.Code.Equals((object)StringTableLoader.GetString(17609)))
        {
            return StringTableLoader.GetString(33634);
        }

        if (fs.Code.Equals((object)StringTableLoader.GetString(54801)))
        {
            return StringTableLoader.GetString(46846);
        }

        if (fs.Code.Equals((object)StringTableLoader.GetString(53255)))
        {
            return StringTableLoader.GetString(87391);
        }

        return ResolveColumnName(fs.Code.ID.ToString());
    }

    /// <summary>
    /// The first three codes are always required, and the rest only when recreate is true, as
    /// SaveAttachments and QueryAttachments pass. Every code listed here has an entry in
    /// ResolveColumnName.
    /// </summary>
    public override void OnBeforeBuild(bool recreate=false)
    {
        RequireField(StringTableLoader.GetString(46830));
        RequireField(StringTableLoader.GetString(46884));
        RequireField(StringTableLoader.GetString(46883));

        if (!recreate)
        {
            return;
        }
        RequireField(StringTableLoader.GetString(41054));
        RequireField(StringTableLoader.GetString(46814));
        RequireField(StringTableLoader.GetString(109723));
        RequireField(StringTableLoader.GetString(29187));
        RequireField(StringTableLoader.GetString(46094));
        RequireField(StringTableLoader.GetString(46192));
        RequireField(StringTableLoader.GetString(72709));
        RequireField(StringTableLoader.GetString(46725));
        RequireField(StringTableLoader.GetString(46756));
        RequireField(StringTableLoader.GetString(49812));
        RequireField(StringTableLoader.GetString(17855));
        RequireField(StringTableLoader.GetString(36124));
        RequireField(StringTableLoader.GetString(112468));
        RequireField(StringTableLoader.GetString(52229));
        RequireField(StringTableLoader.GetString(109819));
        RequireField(StringTableLoader.GetString(66151));
    }

    /// <summary>
    /// Gives each column name from ResolveColumnName its SqlDbType, flag and size, with -1 passed
    /// where the type takes no length. A null or empty name, or any name not listed, throws
    /// NotImplementedException with the name in the message.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string code, int i)
    {
        if (string.IsNullOrEmpty(code))
        {
            throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), code));
        }

        if (code == StringTableLoader.GetString(33732) ||
            code == StringTableLoader.GetString(33748))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.Decimal, true, -1);

        if (code == StringTableLoader.GetString(93184) ||
            code == StringTableLoader.GetString(33363) ||
            code == StringTableLoader.GetString(109653) ||
            code == StringTableLoader.GetString(109657) ||
            code == StringTableLoader.GetString(43934) ||
            code == StringTableLoader.GetString(109687))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.Int, false, -1);

        if (code == StringTableLoader.GetString(33485) ||
            code == StringTableLoader.GetString(70255) ||
            code == StringTableLoader.GetString(36174))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.VarChar, true, 12);

        if (code == StringTableLoader.GetString(109645))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.VarChar, false, 24);

        if (code == StringTableLoader.GetString(46846))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.VarChar, true, 260);

        if (code == StringTableLoader.GetString(109667))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.VarChar, true, 32);

        if (code == StringTableLoader.GetString(87391))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.VarChar, true, 256);

        if (code == StringTableLoader.GetString(109694))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.VarChar, true, 255);

        // The payload column is VarBinary with size -1, matching the binary binding built by
        // BuildAttachmentColumn.
        if (code == StringTableLoader.GetString(109696))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.VarBinary, true, -1);

        if (code == StringTableLoader.GetString(33707) ||
            code == StringTableLoader.GetString(33634))
            return new SecureRecordBase.DataColumn(ClauseContext, code, i, SqlDbType.DateTime, false, -1);

        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), code));
    }

    /// <summary>
    /// Inserts each attachment with its own statement, in list order; an empty list executes
    /// nothing. The same command is reused, so its text is replaced on every pass.
    /// </summary>
    public void SaveAttachments(System.Data.SqlClient.SqlTransaction tx, List<IAttachmentObject> attachments,
        IScope scope,
        SqlCommand command, string tablename)
    {
        for (int i = 0;
            i < attachments.Count;
            i++)
        {
            IAttachmentObject attachment = attachments[i];
            // The array is new for each attachment, so no value carries over from the previous
            // row; FillInsertValues does not set slot 0.
            object[] attParms = new object[19];
            List<SecureRecordBase.DataColumn> pList = new List<SecureRecordBase.DataColumn>();
            StringBuilder querySb = new StringBuilder(1024);

            // Runs again for every attachment with recreate true, so the full column set is
            // registered before the bindings are built.
            OnBeforeBuild(true);
            List<SecureRecordBase.ColumnBinding> vss = BuildMultiValueProperties(attachment.Schema, scope);
            // The 1-based position i+1 goes into slot 2, so the first attachment gets 1.
            FillInsertValues(attachment, tx, tablename, i+1, null, attParms);
            // Runs after FillInsertValues so that binding values overwrite any default in the same
            // slot.
            BindAttributeValues(attachment, vss, attParms);
            // The 46830 field is always listed; the two further fields are added only when the
            // attachment lacks the matching code.
            pList.Add(FindOrAddField(StringTableLoader.GetString(46830)));
            if (!attachment.Contains(StringTableLoader.GetString(17713)))
            {
                pList.Add(FindOrAddField(StringTableLoader.GetString(46192)));
            }

            if (!attachment.Contains(StringTableLoader.GetString(17609)))
            {
                pList.Add(FindOrAddField(StringTableLoader.GetString(33634)));
            }

            AppendColumnsAndValues(querySb,attParms,pList);
            
            command.CommandText = querySb.ToString();

            // Executes the insert once per attachment. A DBNull scalar result makes
            // Convert.ToInt32 throw.
            Convert.ToInt32(command.ExecuteScalar());
        }
    }

    /// <summary>
    /// Writes the fixed part of an insert. Slot 1 holds the table name and slot 2 the position,
    /// while slots 3 and 4 hold an id range of 64 allocated inside tx. Slots 7, 9 and 11 get the
    /// current user, slots 8 and 10 a timestamp, and slots 12 to 18 empty or null defaults; slot 0
    /// is not touched.
    /// </summary>
    internal void FillInsertValues(IAttachmentObject attachmentObject, SqlTransaction tx, string tablename, int i, SqlClauseBuilder builder,
        object[] attValues)
    {
        attValues[1] = tablename;
        attValues[2] = i;
        AccessBase.AllocateDefaultIdRange(tx, 64, out long rangeStart, out long rangeEnd);

        attValues[3] = rangeStart;
        attValues[4] = rangeEnd;
        attValues[5] = 4;
        attValues[6] = 0;
        attValues[7] = Context.CurrentUserId;
        // The schema entry for code 17713 must be a DateTimeSchema or the cast throws. Now is read
        // twice, so slots 8 and 10 come from two separate reads.
        attValues[8] = ((DateTimeSchema)attachmentObject.Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;
        attValues[9] = Context.CurrentUserId;
        attValues[10] = ((DateTimeSchema)attachmentObject.Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;
        attValues[11] = Context.CurrentUserId;
        attValues[12] = 0;
        attValues[13] = "";
        attValues[14] = "";
        attValues[15] = 0;
        attValues[16] = "";
        attValues[17] = null;
        attValues[18] = null;
    }

    /// <summary>
    /// Each binding writes through a callback that stores a value at the index the binding chooses,
    /// reading the attachment property that has the binding's ID. The attachment must also be an
    /// IMultiValue or the cast throws.
    /// </summary>
    internal void BindAttributeValues(IAttachmentObject attachment, IEnumerable<SecureRecordBase.ColumnBinding> atts, object[] attValues)
    {
        foreach (SecureRecordBase.ColumnBinding a in atts)
        {
            a.WriteFrom((index, value) => attValues[index] = value, ((IMultiValue)attachment).Property<IValue>(a.ID));
        }
    }
    
    /// <summary>
    /// A null binding list is a no-op; otherwise the record's ordinal indexer serves as the reader.
    /// </summary>
    public void ReadRecordValues(System.Data.IDataRecord record, IEnumerable<SecureRecordBase.ColumnBinding> atts, AttachmentObject target)
    {
        if (atts != null)
        {
            ApplyRecordValues((ordinal) => record[ordinal], atts, target);
        }
    }

    /// <summary>
    /// Reads each binding's columns through the getter into the target property with the same ID,
    /// so the getter must accept the ordinals the bindings were given.
    /// </summary>
    internal void ApplyRecordValues(Func<int,object> readerGetter, IEnumerable<SecureRecordBase.ColumnBinding> atts, AttachmentObject target)
    {
        foreach (SecureRecordBase.ColumnBinding a in atts)
        {
            a.ReadInto(readerGetter, target[a.ID]);
        }
    }
    
    /// <summary>
    /// Creates a second builder with its own alias but the same context and command; its column set
    /// and bindings shape the select, while this instance copies the rows. Returns an empty list,
    /// not null, when no row comes back.
    /// </summary>
    public List<IAttachmentObject> QueryAttachments(IScope scope, AttachmentSchema attachmentSchema, SqlCommand command, string query)
    {
        string sql;

        StringBuilder sb = new StringBuilder(1024);
        
        AttachmentSqlBuilder attachment = new AttachmentSqlBuilder(Context, command, StringTableLoader.GetString(109814));
        attachment.OnBeforeBuild(true);
        List<SecureRecordBase.ColumnBinding> atts = attachment.BuildMultiValueProperties(attachmentSchema, scope);

        sql = string.Format(StringTableLoader.GetString(109572));
        
        // The query text is sent as a parameter value rather than placed into the SQL string.
        command.Parameters.AddWithValue(StringTableLoader.GetString(84867),query);
        
        // The select list, the table header and then the fixed block from sql are appended in that
        // order to form one statement.
        attachment.AppendSelect(sb);
        attachment.AppendTableHeader(sb);
        attachment.AppendBlock2(sb, sql);
        
        command.CommandText = sb.ToString();
        List<IAttachmentObject> list = new List<IAttachmentObject>();
        
        using (SqlDataReader reader = command.ExecuteReader())
        {
            // Each row becomes a new AttachmentObject from the schema, filled through the bindings
            // built above.
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    var a = attachmentSchema.CreateObject<AttachmentObject>();
                    ReadRecordValues(reader,atts,a);
                    list.Add(a);
                }
            }
        }

        return list;
    }
    
    /// <summary>
    /// Defers unchanged to the base clause rendering.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder builder, FieldClause clause)
    {
        base.AppendFieldClause(builder,clause);
    }
}
