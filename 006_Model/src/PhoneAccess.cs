/*
 * Inserts, reads, updates and deletes the phone rows of one lead, keyed by lead id, order number
 * and phone index. All statements run through one PhoneFieldMapper on the SqlCommand passed to the
 * constructor, and each method resets the mapper's parameters before building its SQL so
 * parameters from an earlier call do not carry over. SavePhone is the entry point that chooses an
 * action: it deletes empty phones, inserts missing ones, and for existing ones compares the stored
 * row with the new values so that WritePhoneFields updates only the columns that changed.
 * ReadPhone uses FetchTo to turn a row into a phone object for that comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;

internal class PhoneAccess : AccessBase
{
    /// <summary>
    /// Phone schema used by FetchTo to create objects, and by SavePhone for the index when it is
    /// given a null phone.
    /// </summary>
    protected PhoneSchema Schema;
    protected PhoneFieldMapper PhoneQuery;

    internal PhoneAccess(IAccessContext context, PhoneSchema schema, SqlCommand cmd) : base(context)
    {
        this.Schema = schema;
        PhoneQuery = new PhoneFieldMapper(context, cmd, "Phone");
    }

    #region Create
    /// <summary>
    /// In insert mode every key column and every written field goes into the column list; in update
    /// mode only the scoped fields are assigned and the key columns are used in the WHERE clause.
    /// </summary>
    internal void WritePhoneFields(string leadId, int orderNo, IPhoneField o, IScope scope, bool insertMode)
    {
        if (o == null)
            throw new ArgumentException("Invalid valraria phone object.", "o");
        else if (scope == null)
            throw new ArgumentException("Invalid valraria phone object.", "scope");

        StringBuilder sb = new StringBuilder(1024);
        List<Tuple<SecureRecordBase.DataColumn, string>> cis = new List<Tuple<SecureRecordBase.DataColumn, string>>();

        PhoneQuery.ResetCommandParameters();
        PhoneQuery.ClearColumns();

        SecureRecordBase.DataColumn c_phone_index = PhoneQuery.FindOrAddField(MaIdentifiers.PhoneIndex);
        SecureRecordBase.DataColumn c_contact_id = PhoneQuery.FindOrAddField(MaIdentifiers.ContactID);
        SecureRecordBase.DataColumn c_order_no = PhoneQuery.FindOrAddField(MaIdentifiers.OrderNo);
        SecureRecordBase.DataColumn c_phone_no = PhoneQuery.FindOrAddField(MaIdentifiers.PhoneNo);

        // The key parameters are added in both modes because the update's WHERE clause refers to
        // them as well.
        string c_contact_id_pn = PhoneQuery.AddNamedParameter(MaIdentifiers.ContactID, c_contact_id);
        string c_order_no_pn = PhoneQuery.AddNamedParameter(MaIdentifiers.OrderNo, c_order_no);

        string c_phone_no_pn = PhoneQuery.AddNamedParameter(MaIdentifiers.PhoneNo, c_phone_no);
        string c_phone_index_pn = PhoneQuery.AddNamedParameter(MaIdentifiers.PhoneIndex, c_phone_index);

        PhoneQuery.SetParameterValue(MaIdentifiers.ContactID, SecureRecordBase.DataColumn.BoxStringOrNull(leadId, c_contact_id));
        PhoneQuery.SetParameterValue(MaIdentifiers.OrderNo, SecureRecordBase.DataColumn.BoxIntForColumn(orderNo, c_order_no));

        // The phone-number column gets the schema index of the phone, and the phone-index column
        // gets its entity type as an int.
        PhoneQuery.SetParameterValue(MaIdentifiers.PhoneNo, SecureRecordBase.DataColumn.BoxIntForColumn(o.Schema.Index, c_phone_no));
        PhoneQuery.SetParameterValue(MaIdentifiers.PhoneIndex, SecureRecordBase.DataColumn.BoxIntForColumn((int)o.Schema.EntityType, c_phone_index));

        if (insertMode)
        {
            cis.Add(new Tuple<SecureRecordBase.DataColumn, string>(c_contact_id, c_contact_id_pn));
            cis.Add(new Tuple<SecureRecordBase.DataColumn, string>(c_order_no, c_order_no_pn));
            cis.Add(new Tuple<SecureRecordBase.DataColumn, string>(c_phone_no, c_phone_no_pn));
            cis.Add(new Tuple<SecureRecordBase.DataColumn, string>(c_phone_index, c_phone_index_pn));
        }
        // Scoped field parameters are named by a running counter that starts at the command's
        // parameter count, so if the count is 4 the number gets "4" and its search form gets "5",
        // keeping the names distinct from the key parameters.
        int i = PhoneQuery.Command.Parameters.Count;
        if (scope.Contains(MaIdentifiers.PhoneNumber_Name))
        {
            // The number is written twice: as entered, and in the form from EscapePhoneNumber in
            // the search-number column.
            string phone = ((IMultiValue)o).Property<StringValue>(MaIdentifiers.PhoneNumber_Name).Value;
            SecureRecordBase.DataColumn c_phone_number = PhoneQuery.FindOrAddField(MaIdentifiers.PhoneNumber);
            string c_phone_number_pn = PhoneQuery.AddNamedParameter(string.Format("{0}", i), c_phone_number);

            cis.Add(new Tuple<SecureRecordBase.DataColumn, string>(c_phone_number, c_phone_number_pn));
            PhoneQuery.SetParameterValue(string.Format("{0}", i), SecureRecordBase.DataColumn.BoxStringOrNull(phone, c_phone_number));
            i++;

            SecureRecordBase.DataColumn c_phone_search_number = PhoneQuery.FindOrAddField(MaIdentifiers.PhoneSearchNumber);
            string c_phone_search_number_pn = PhoneQuery.AddNamedParameter(string.Format("{0}", i), c_phone_search_number);

            cis.Add(new Tuple<SecureRecordBase.DataColumn, string>(c_phone_search_number, c_phone_search_number_pn));
            PhoneQuery.SetParameterValue(string.Format("{0}", i), SecureRecordBase.DataColumn.BoxStringOrNull(PhoneFieldMapper.EscapePhoneNumber(phone), c_phone_search_number));
            i++;
        }
        if (scope.Contains(MaIdentifiers.PhoneArea_Name))
        {
            SecureRecordBase.DataColumn c_phone_area = PhoneQuery.FindOrAddField(MaIdentifiers.PhoneArea);
            string c_phone_area_pn = PhoneQuery.AddNamedParameter(string.Format("{0}", i), c_phone_area);

            cis.Add(new Tuple<SecureRecordBase.DataColumn, string>(c_phone_area, c_phone_area_pn));
            PhoneQuery.SetParameterValue(string.Format("{0}", i), SecureRecordBase.DataColumn.BoxStringOrNull(((IMultiValue)o).Property<StringValue>(MaIdentifiers.PhoneArea_Name).Value, c_phone_area));
            i++;
        }
        if (scope.Contains(MaIdentifiers.PhoneExt_Name))
        {
            SecureRecordBase.DataColumn c_phone_ext = PhoneQuery.FindOrAddField(MaIdentifiers.PhoneExt);
            string c_phone_ext_pn = PhoneQuery.AddNamedParameter(string.Format("{0}", i), c_phone_ext);

            cis.Add(new Tuple<SecureRecordBase.DataColumn, string>(c_phone_ext, c_phone_ext_pn));
            PhoneQuery.SetParameterValue(string.Format("{0}", i), SecureRecordBase.DataColumn.BoxStringOrNull(((IMultiValue)o).Property<StringValue>(MaIdentifiers.PhoneExt_Name).Value, c_phone_ext));
            i++;
        }

        // An insert always writes the default flag; a phone whose flag has no value is stored as
        // false.
        if (scope.Contains(MaIdentifiers.PhoneIsDefault_Name) || insertMode)
        {
            SecureRecordBase.DataColumn c_is_default = PhoneQuery.FindOrAddField(MaIdentifiers.PhoneIsDefault);
            string c_is_default_pn = PhoneQuery.AddNamedParameter(string.Format("{0}", i), c_is_default);

            cis.Add(new Tuple<SecureRecordBase.DataColumn, string>(c_is_default, c_is_default_pn));
            PhoneQuery.SetParameterValue(string.Format("{0}", i), SecureRecordBase.ToColumnDbValue(((IMultiValue)o).Property<BooleanFieldValue>(MaIdentifiers.PhoneIsDefault_Name).HasValue ? ((IMultiValue)o).Property<BooleanFieldValue>(MaIdentifiers.PhoneIsDefault_Name).Value : false, c_is_default));
            i++;
        }

        // Inserts emit column/value pairs, while updates emit assignments and then restrict the
        // rows by lead id, order number and phone number.
        if (insertMode)
        {
            PhoneQuery.AppendColumnPairs(sb, cis);
        }
        else
        {
            PhoneQuery.AppendAssignments(sb, cis);
            PhoneQuery.AppendTableHeader(sb);
            PhoneQuery.AppendBlock2(sb,
                string.Format("{0} = {1} AND {2} = {3} AND {4} = {5}",
                        c_contact_id.Name, c_contact_id_pn,
                        c_order_no.Name, c_order_no_pn,
                        c_phone_no.Name, c_phone_no_pn));
        }
        PhoneQuery.Command.CommandText = sb.ToString();
        // ExecuteScalar is used only to run the statement; its result is discarded.
        PhoneQuery.Command.ExecuteScalar();
    }
    #endregion

    #region Read
    /// <summary>
    /// Returns null when no row matches; otherwise only the first row is passed to map, which
    /// builds the result.
    /// </summary>
    public Valraria.Model.IPhoneField ReadPhone(string leadId, int orderNo, int index, Func<System.Data.IDataRecord, IPhoneField> map)
    {
        PhoneQuery.ResetCommandParameters();
        PhoneQuery.ClearColumns();

        StringBuilder sb = new StringBuilder(1024);
        // Only the three key columns are registered here; the columns selected depend on what
        // AppendSelect emits, and FetchTo relies on their order.
        PhoneQuery.OnBeforeBuild(true);

        SecureRecordBase.DataColumn c_contact_id = PhoneQuery.FindOrAddField(MaIdentifiers.ContactID);
        SecureRecordBase.DataColumn c_order_no = PhoneQuery.FindOrAddField(MaIdentifiers.OrderNo);
        SecureRecordBase.DataColumn c_phone_no = PhoneQuery.FindOrAddField(MaIdentifiers.PhoneNo);

        PhoneQuery.AppendSelect(sb);
        PhoneQuery.AppendTableHeader(sb);
        PhoneQuery.AppendBlock2(sb, string.Format("{0} = {1} AND {2} = {3} AND {4} = {5}",
            c_contact_id.Name, PhoneQuery.AddFieldParameter(c_contact_id, SecureRecordBase.DataColumn.BoxStringOrNull(leadId, c_contact_id), null),
            c_order_no.Name, PhoneQuery.AddFieldParameter(c_order_no, SecureRecordBase.DataColumn.BoxIntForColumn(orderNo, c_order_no), null),
            c_phone_no.Name, PhoneQuery.AddFieldParameter(c_phone_no, SecureRecordBase.DataColumn.BoxIntForColumn(index, c_phone_no), null)));

        PhoneQuery.Command.CommandText = sb.ToString();

        using (SqlDataReader r = PhoneQuery.Command.ExecuteReader())
        {
            if (r.HasRows && r.Read())
                return map(r);
        }

        return null;
    }
    #endregion

    #region Save
    /// <summary>
    /// Only a null scope is rejected; a null phone is not an error and is handled as a delete
    /// below.
    /// </summary>
    public void SavePhone(string leadId, int orderNo, IPhoneField o, IScope scope)
    {
        if (scope == null)
            throw new ArgumentException("Invalid valraria phone object.", "scope");

        // A null, valueless or empty phone removes that index's row instead of writing it, so
        // saving a cleared phone deletes it.
        if (o == null || !o.HasValue || o.IsEmpty())
        {
            // A null o takes its index from the phone schema of this access.
            DeletePhoneRecord(leadId, orderNo, o != null ? o.Schema.Index : Schema.Index);
            return;
        }

        // The stored row is read with FetchTo, so the comparison below sees the stored number,
        // area, extension and default flag.
        IPhoneField key = ReadPhone(leadId, orderNo, o.Schema.Index, r => FetchTo(r));
        if (key == null)
        {
            WritePhoneFields(leadId, orderNo, o, scope, true);
            return;
        }

        // An unchanged phone causes no write at all.
        if (key.Equals(o))
            return;

        // scope2 keeps only the fields that are both in the caller's scope and different from the
        // stored values, e.g. a changed extension with the same number gives an update of the
        // extension column alone.
        Scope scope2 = new Scope();
        if (scope.Contains(MaIdentifiers.PhoneNumber_Name) && ((IMultiValue)key).Property<StringValue>(MaIdentifiers.PhoneNumber_Name).Value != ((IMultiValue)o).Property<StringValue>(MaIdentifiers.PhoneNumber_Name).Value)
            scope2.Add(MaIdentifiers.PhoneNumber_Name);
        if (scope.Contains(MaIdentifiers.PhoneArea_Name) && ((IMultiValue)key).Property<StringValue>(MaIdentifiers.PhoneArea_Name).Value != ((IMultiValue)o).Property<StringValue>(MaIdentifiers.PhoneArea_Name).Value)
            scope2.Add(MaIdentifiers.PhoneArea_Name);
        if (scope.Contains(MaIdentifiers.PhoneExt_Name) && ((IMultiValue)key).Property<StringValue>(MaIdentifiers.PhoneExt_Name).Value != ((IMultiValue)o).Property<StringValue>(MaIdentifiers.PhoneExt_Name).Value)
            scope2.Add(MaIdentifiers.PhoneExt_Name);
        if (scope.Contains(MaIdentifiers.PhoneIsDefault_Name) && ((IMultiValue)key).Property<BooleanFieldValue>(MaIdentifiers.PhoneIsDefault_Name).Value != ((IMultiValue)o).Property<BooleanFieldValue>(MaIdentifiers.PhoneIsDefault_Name).Value)
            scope2.Add(MaIdentifiers.PhoneIsDefault_Name);

        // The update runs only if at least one scoped field differs.
        if (scope2.GetScope().Count() > 0)
            WritePhoneFields(leadId, orderNo, o, scope2, false);
    }
    #endregion

    #region Delete
    /// <summary>
    /// With the default index of -1 the phone-number condition is left out, so every phone row of
    /// the lead and order number is deleted.
    /// </summary>
    internal void DeletePhoneRecord(string leadId, int orderNo, int index = -1)
    {
        StringBuilder sb = new StringBuilder(1024);

        PhoneQuery.ResetCommandParameters();

        SecureRecordBase.DataColumn c1 = PhoneQuery.FindOrAddField(MaIdentifiers.ContactID);
        SecureRecordBase.DataColumn c2 = PhoneQuery.FindOrAddField(MaIdentifiers.OrderNo);

        PhoneQuery.AppendAlias(sb);
        PhoneQuery.AppendTableHeader(sb);
        PhoneQuery.AppendSeparator(sb);

        // The condition is wrapped in parentheses and split across lines; each value is bound as a
        // parameter rather than written into the SQL text.
        sb.Append("(").AppendLine();
        sb.AppendFormat("\t{0} = {1}", c1.Name, PhoneQuery.AddFieldParameter(c1, SecureRecordBase.DataColumn.BoxStringOrNull(leadId, c1), null)).AppendLine();
        sb.Append("\tAND ").AppendLine();
        sb.AppendFormat("\t\t{0} = {1}", c2.Name, PhoneQuery.AddFieldParameter(c2, SecureRecordBase.DataColumn.BoxIntForColumn(orderNo, c2), null)).AppendLine();
        if (index != -1)
        {
            SecureRecordBase.DataColumn c4 = PhoneQuery.FindOrAddField(MaIdentifiers.PhoneNo);
            sb.Append("\tAND ").AppendLine();

            sb.AppendFormat("\t\t{0} = {1}", c4.Name, PhoneQuery.AddFieldParameter(c4, SecureRecordBase.DataColumn.BoxIntForColumn(index, c4), null)).AppendLine();
        }
        sb.Append(")").AppendLine();
        PhoneQuery.Command.CommandText = sb.ToString();
        PhoneQuery.Command.ExecuteNonQuery();
    }
    #endregion

    #region FetchTo
    /// <summary>
    /// Columns are read by fixed position, so a change in the SELECT's column order would put wrong
    /// values into these properties; NULL strings come back as null.
    /// </summary>
    private IPhoneField FetchTo(System.Data.IDataRecord r)
    {
        IPhoneField o = Schema.CreateObject<IPhoneField>();
        ((IMultiValue)o).Property<StringValue>(MaIdentifiers.PhoneNumber_Name).Value = SecureRecordBase.DataColumn.ToStringOrDefault(r[4], null);
        ((IMultiValue)o).Property<StringValue>(MaIdentifiers.PhoneArea_Name).Value = SecureRecordBase.DataColumn.ToStringOrDefault(r[6], null);
        ((IMultiValue)o).Property<StringValue>(MaIdentifiers.PhoneExt_Name).Value = SecureRecordBase.DataColumn.ToStringOrDefault(r[7], null);
        ((IMultiValue)o).Property<BooleanFieldValue>(MaIdentifiers.PhoneIsDefault_Name).Value = SecureRecordBase.ToBool(r[8]);
        return o;
    }
    #endregion
}
