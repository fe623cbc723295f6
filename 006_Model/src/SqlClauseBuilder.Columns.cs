/*
 * Builds SQL command text in a caller's StringBuilder and holds the column bindings that move
 * values between result-set ordinals and model values. The Append methods write column lists,
 * parameter or literal value lists, assignment lists and a header plus the builder's Fields, one
 * item after another. Values go into the builder's Command through AddParameter, and the text that
 * method returns goes into the SQL. Fields is managed through GetOrCreateField, AddField and
 * FindField. Each nested binding reads a row through ReadInto(getOrdinal), writes one back through
 * WriteFrom(setOrdinal), and re-points its columns to another source through Remap and
 * owner.ResolveFieldReference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
  /// <summary>
  /// Writes the column names into commandText and the matching parameter texts into a second
  /// builder, then appends that builder after fixed closing and opening strings, so the names and
  /// values come out in the same order. Columns in `columns` are excluded. `values` is indexed by
  /// each column's Ordinal, so it must reach the highest Ordinal of any included column.
  /// </summary>
  internal void AppendColumnsAndValues(System.Text.StringBuilder commandText, object[] values, IEnumerable<DataColumn> columns)
  {
    commandText.AppendFormat(StringTableLoader.GetString(142040), ClauseContext.Name);
    commandText.AppendLine();
    int count = 0;
    // Holds the value half until the name half is closed. The 1024 is only an initial capacity.
    System.Text.StringBuilder constants = new System.Text.StringBuilder(1024);
    commandText.Append(StringTableLoader.GetString(16626));
    constants.Append(StringTableLoader.GetString(16626));

    foreach (DataColumn col in Columns2)
    {

      // This is Enumerable.Contains, so a non-collection `columns` is enumerated again for every
      // column in Columns2.
      if (columns != null && columns.Contains(col))
      {
        continue;
      }
      // Every item after the first is preceded by the string with id 30457. Once 10 items are
      // written, a line break and the line lead-in are added as well. With 12 columns, items 1–10
      // share a line and items 11–12 start a new one.
      if (count > 0)
      {
        commandText.Append(StringTableLoader.GetString(30457));
        constants.Append(StringTableLoader.GetString(30457));
        if (count % 10 == 0)
        {
          commandText.AppendLine().Append(StringTableLoader.GetString(16626));
          constants.AppendLine().Append(StringTableLoader.GetString(16626));
        }
      }

      commandText.Append(col.Name);
      constants.Append(AddParameter(Command, col.DbType, values[col.Ordinal], StringTableLoader.GetString(6337)));
      ++count;
    }
    // When every column was excluded, this throws, and commandText keeps the part already written.
    if (count <= 0)
    {
        throw new MxScopeException();
    }

    commandText.AppendLine(StringTableLoader.GetString(145223));
    commandText.AppendLine(StringTableLoader.GetString(142058));
    commandText.Append(constants);
    commandText.AppendLine(StringTableLoader.GetString(142067));
    commandText.Append(StringTableLoader.GetString(142078));
  }

  /// <summary>
  /// Same layout as AppendColumnsAndValues, but every pair gives its value as ready-made text in
  /// Item2 instead of a parameter, and the name comes from DbName. No column is excluded, and an
  /// empty sequence throws MxScopeException.
  /// </summary>
  internal void AppendColumnPairs(System.Text.StringBuilder commandText, IEnumerable<Tuple<DataColumn, string>> values)
  {
    commandText.AppendFormat(StringTableLoader.GetString(142040), ClauseContext.Name);
    commandText.AppendLine();
    int count = 0;
    System.Text.StringBuilder constants = new System.Text.StringBuilder(1024);
    commandText.Append(StringTableLoader.GetString(16626));
    constants.Append(StringTableLoader.GetString(16626));
    foreach (Tuple<DataColumn, string> v in values)
    {
      if (count > 0)
      {
        commandText.Append(StringTableLoader.GetString(30457));
        constants.Append(StringTableLoader.GetString(30457));
        if (count % 10 == 0)
        {
          commandText.AppendLine().Append(StringTableLoader.GetString(16626));
          constants.AppendLine().Append(StringTableLoader.GetString(16626));
        }
      }

      commandText.Append(v.Item1.DbName);
      constants.Append(v.Item2);
      ++count;
    }
    if (count <= 0)
    {
        throw new MxScopeException();
    }

    commandText.AppendLine(StringTableLoader.GetString(145223));
    commandText.AppendLine(StringTableLoader.GetString(142058));
    commandText.Append(constants);
    commandText.AppendLine(StringTableLoader.GetString(142067));
    commandText.Append(StringTableLoader.GetString(142078));
  }

  internal void AppendColumnPairs(System.Text.StringBuilder commandText, params Tuple<DataColumn, string>[] values)
  {
    // The cast is needed: without it, an array argument binds to this params overload again and
    // recurses forever instead of reaching the IEnumerable version.
    AppendColumnPairs(commandText, (IEnumerable<Tuple<DataColumn, string>>)values);
  }

  /// <summary>
  /// Writes an assignment list for the columns whose value differs from the original, and returns
  /// whether any were written. Any column in `columns`, and any column whose values[index] equals
  /// originalValues[index], is left out. When originalValues is null, every non-excluded column is
  /// written.
  /// </summary>
  internal bool TryAppendChangedColumns(System.Text.StringBuilder commandText, object[] values, object[] originalValues, IEnumerable<DataColumn> columns = null)
  {
    commandText.AppendFormat(StringTableLoader.GetString(141975), ClauseContext.Alias).AppendLine();
    commandText.Append(StringTableLoader.GetString(141979)).AppendLine().Append(StringTableLoader.GetString(16626));
    int count = 0;
    // `index` advances in step with the position in Columns2, including for skipped columns, so
    // values and originalValues are compared by position.
    int index = 0;
    int valuesCount = values.Length;

    foreach (DataColumn col in Columns2)
    {
      // Only the first values.Length columns are considered. With 3 values and 5 columns, columns
      // 4 and 5 are never examined.
      if (valuesCount <= index)
      {
        break;
      }
      if (columns != null && columns.Contains(col))
      {
        ++index;
        continue;
      }

      if (originalValues != null)
      {
        // A null in values at a compared position throws NullReferenceException here, because
        // Equals is called on it.
        if (values[index].Equals(originalValues[index]))
        {
          ++index;
          continue;
        }
      }
      String columnName = col.ToSqlText();

      if (count > 0)
      {
        commandText.Append(StringTableLoader.GetString(30457));
        if (count % 10 == 0)
        {
          commandText.AppendLine().Append(StringTableLoader.GetString(16626));
        }
      }
      // The comparison above indexes by position, while the parameter value here is taken by the
      // column's Ordinal.
      commandText.AppendFormat(StringTableLoader.GetString(93424), columnName, AddParameter(Command, col.DbType, values[col.Ordinal], StringTableLoader.GetString(6337)));

      ++count;
      ++index;
    }

    // When nothing changed, the whole commandText is cleared, including anything the caller wrote
    // before this call, and false is returned.
    if (count <= 0)
    {
      commandText.Clear();
      return false;
    }

    commandText.AppendLine();

    return true;
  }

  /// <summary>
  /// Writes the alias line and an assignment list from ready-made value texts, wrapping after every
  /// 10 items as the other lists do. Unlike TryAppendChangedColumns it never filters or clears, and
  /// an empty sequence still leaves the header and a final line break.
  /// </summary>
  internal void AppendAssignments(System.Text.StringBuilder commandText, IEnumerable<Tuple<DataColumn, string>> values)
  {
    commandText.AppendFormat(StringTableLoader.GetString(141975), ClauseContext.Alias).AppendLine();
    commandText.Append(StringTableLoader.GetString(141979)).AppendLine().Append(StringTableLoader.GetString(16626));
    int count = 0;

    foreach (Tuple<DataColumn, string> v in values)
    {
      String columnName = v.Item1.ToSqlText();

      if (count > 0)
      {
        commandText.Append(StringTableLoader.GetString(30457));
        if (count % 10 == 0)
        {
          commandText.AppendLine().Append(StringTableLoader.GetString(16626));
        }
      }
      commandText.AppendFormat(StringTableLoader.GetString(93424), columnName, v.Item2);
      ++count;
    }

    commandText.AppendLine();
  }

  /// <summary>
  /// The cast selects the IEnumerable overload. Without it, the call would bind to this params
  /// overload again.
  /// </summary>
  internal void AppendAssignments(System.Text.StringBuilder commandText, params Tuple<DataColumn, string>[] values)
  {
    AppendAssignments(commandText, (IEnumerable<Tuple<DataColumn, string>>)values);
  }

  internal void AppendAlias(System.Text.StringBuilder commandText)
  {
    commandText.AppendFormat(StringTableLoader.GetString(141991), ClauseContext.Alias).AppendLine();
  }

  /// <summary>
  /// Always writes the header and table name followed by every entry of Fields.
  /// </summary>
  internal void AppendTableHeader(System.Text.StringBuilder commandText)
  {
    AppendTableName(commandText, false);
  }

  internal void AppendTableName(System.Text.StringBuilder commandText, bool NoDelete)
  {
    AppendSelectList(commandText, StringTableLoader.GetString(16626) + ClauseContext.ToSqlText(), NoDelete);
  }

  /// <summary>
  /// Writes the string with id 141995, then tableName on its own line. When NoDelete is false, each
  /// Fields entry follows on its own line, in list order, with the lead-in.
  /// </summary>
  internal void AppendSelectList(System.Text.StringBuilder commandText, string tableName, bool NoDelete = false)
  {
    commandText.Append(StringTableLoader.GetString(141995)).AppendLine();
    commandText.Append(tableName);
    commandText.AppendLine();
    if (NoDelete)
    {
      return;
    }
    foreach (NamedSource key in Fields)
    {
      commandText.Append(StringTableLoader.GetString(16626));
      commandText.Append(key.ToSqlText()).AppendLine();
    }
  }

  /// <summary>
  /// Looks up a field by exact, case-sensitive name and creates and registers one through `creator`
  /// only when none exists. If the existing field with that name is not a T0, the `as` cast makes
  /// the result null and no new field is created.
  /// </summary>
  internal T0 GetOrCreateField<T0>(String tableName, Func<String, T0> creator) where T0 : NamedSource
  {
    NamedSource col = FindField(tableName);
    if (col == null)
    {
      T0 created = creator(tableName);
      AddField(created);
      col = created;
    }
    return col as T0;
  }

  /// <summary>
  /// Does not check for duplicate names. FindField returns only the first match, so a later field
  /// with the same name is never found.
  /// </summary>
  public void AddField(NamedSource col)
  {
    Fields.Add(col);
  }

  public NamedSource FindField(String tableName)
  {

    return Fields.Find(delegate(NamedSource col)
    { 
      return col.Name == tableName; 
    });
  }

  public void AppendSeparator(System.Text.StringBuilder commandText)
  {
    commandText.AppendLine(StringTableLoader.GetString(142001));
  }

  /// <summary>
  /// Writes nothing for a null or empty comment. Otherwise it writes the same line as
  /// AppendSeparator, followed by the comment.
  /// </summary>
  public void AppendBlock2(System.Text.StringBuilder commandText, string comment)
  {
    if (String.IsNullOrEmpty(comment))
    {
      return;
    }
    commandText.AppendLine(StringTableLoader.GetString(142001));
    commandText.AppendLine(comment);
  }

  /// <summary>
  /// Compares the two dotted numeric versions segment by segment and returns true when curVersion
  /// is equal to or newer than checkVersion. With cur "2.1" and check "2.0", the second segment
  /// gives 0 &lt; 1, so the result is true. With cur "2" and check "2.1", cur runs out of segments,
  /// so the result is false. With cur "2.1.5" and check "2.1", the result is true.
  /// </summary>
  public static bool IsVersionAtMost(String curVersion, String checkVersion)
  {
    String[] checkVersions = checkVersion.Split(new char[] { '.' });
    String[] curVersions = curVersion.Split(new char[] { '.' });
    int count = 0;

    while (count < checkVersions.Length)
    {
      if (count >= curVersions.Length)
      {
        return false;
      }

      // A segment that is not a number makes Convert.ToInt32 throw FormatException.
      int need = Convert.ToInt32(checkVersions[count]);
      int cur = Convert.ToInt32(curVersions[count]);

      if (need > cur)
      {
        return false;
      }
      if (need < cur)
      {
        return true;
      }

      ++count;
    }

    return true;
  }

  internal String GetDefaultText()
  {
    return StringTableLoader.GetString(142008);
  }

  public void ClearColumns()
  {
    Columns2.Clear();
  }

  public void ClearFields()
  {
    Fields.Clear();
  }

  public void ClearLabels()
  {
    Labels.Clear();
  }

  /// <summary>
  /// Maps one geographic value onto two numeric columns, one for latitude and one for longitude.
  /// </summary>
  public class GeoLocationMapping : ColumnBindingBase
  {
    private DataColumn latitudeColumn;

    public DataColumn colLatitude
    {
      get
      {
        return this.latitudeColumn;
      }
      protected set
      {
        this.latitudeColumn = value;
      }
    }

    private DataColumn longitudeColumn;

    public DataColumn colLongitude
    {
      get
      {
        return this.longitudeColumn;
      }
      protected set
      {
        this.longitudeColumn = value;
      }
    }

    public GeoLocationMapping(GeoLocationSchema s, DataColumn col1, DataColumn col2)
      : base(s.Code.ID)
    {
      this.colLatitude = col1;

      this.colLongitude = col2;
    }

    public override void ReadInto(Func<int, object> getOrdinal, IValue value)
    {
      IGeoLocation d = value as IGeoLocation;
      object latitude = getOrdinal(colLatitude.Ordinal);
      object longitude = getOrdinal(colLongitude.Ordinal);

      // If either column is a database null, the whole value is cleared; a half-filled location is
      // never assigned.
      if (DbValueConverter.IsDbNull(latitude) || DbValueConverter.IsDbNull(longitude))
      {
        value.Clear();
      }
      else
      {
        d.Assign(DbValueConverter.ToDoubleValue(latitude), DbValueConverter.ToDoubleValue(longitude));
      }
    }

    public override void WriteFrom(Action<int, object> setOrdinal, IValue value)
    {
      IGeoLocation d = value as IGeoLocation;
      // When the value is empty, both columns receive DbNullValue. Otherwise the Latitude and
      // Longitude properties are read through IMultiValue and written as nullable doubles.
      if (ModelHelpers.HasValue(value))
      {
        setOrdinal(colLatitude.Ordinal, DbValueConverter.FromNullableDouble(((IMultiValue)d).Property<INumeric>("Latitude").Value));
        setOrdinal(colLongitude.Ordinal, DbValueConverter.FromNullableDouble(((IMultiValue)d).Property<INumeric>("Longitude").Value));
        return;
      }
      setOrdinal(colLatitude.Ordinal, DbNullValue);
      setOrdinal(colLongitude.Ordinal, DbNullValue);
    }

    /// <summary>
    /// Both columns are re-resolved against the new source, so the pair always points at the same
    /// source.
    /// </summary>
    public override void Remap(SqlClauseBuilder owner, NamedSource value, Func<String, string>  asConvert = null)
    {
      colLatitude = owner.ResolveFieldReference(value, colLatitude, asConvert);
      colLongitude = owner.ResolveFieldReference(value, colLongitude, asConvert);
    }
  }

  /// <summary>
  /// Binds a string value that is built from an id column and a name column by
  /// CustomSortSchema.Build.
  /// </summary>
  public class CustomSortClause : ColumnBindingBase
  {
    private DataColumn valueColumn;

    public DataColumn ColumnValue
    {
      get
      {
        return this.valueColumn;
      }
      protected set
      {
        this.valueColumn = value;
      }
    }

    private DataColumn nameColumn;

    public DataColumn ColumnName
    {
      get
      {
        return this.nameColumn;
      }
      protected set
      {
        this.nameColumn = value;
      }
    }

    public CustomSortClause(String Uid, 
        DataColumn col1, DataColumn col2)
      : base(Uid)
    {
      this.ColumnValue = col1;

      this.ColumnName = col2;
    }

    public override void ReadInto(Func<int, object> getOrdinal, IValue value)
    {
      IStringValue d = value as IStringValue;
      // A missing id reads as 0 and a missing name as "", so Build always gets both parts.
      Int32 id = DataColumn.ReadInt32(getOrdinal, ColumnValue, 0);
      String name = DataColumn.ReadString(getOrdinal, ColumnName, "");
      d.Value = CustomSortSchema.Build(id, name);
    }

    public override void WriteFrom(Action<int, object> setOrdinal, IValue value)
    {
      IStringValue d = value as IStringValue;
      // Only the id column is written. If the text does not parse, 0 is stored, and an empty value
      // stores DbNullValue.
      if (d.HasValue)
      {
        int id = 0;
        if (CustomSortSchema.Parse(out id, d.Value))
        {
          setOrdinal(ColumnValue.Ordinal, id);
        }
        else
        {
          setOrdinal(ColumnValue.Ordinal, 0);
        }
        return;
      }
      setOrdinal(ColumnValue.Ordinal, DbNullValue);
    }

    public override void Remap(SqlClauseBuilder owner, NamedSource value, Func<String, string>  asConvert = null)
    {
      ColumnValue = owner.ResolveFieldReference(value, ColumnValue, asConvert);
      ColumnName = owner.ResolveFieldReference(value, ColumnName, asConvert);
    }
  }

  //Valraria Model: Email Schema
  internal class EmailClause2 : BindingCollection
  {
    public EmailClause2(EmailSchema s)
      : base(s.Code.ID)
    {
    }
  }

  //Valraria Model: Address Schema
  internal class AddressSchemaMapping : BindingCollection
  {
    public AddressSchemaMapping(AddressSchema s)
      : base(s.Code.ID)
    {
    }
  }

  /// <summary>
  /// Reads a key stored with a fixed Prefix and an optional Suffix around it, and keeps only the
  /// text between them.
  /// </summary>
  public class KeyClause : ColumnBindingBase
  {
    private DataColumn column;

    public DataColumn Column
    {
      get
      {
        return this.column;
      }
      protected set
      {
        this.column = value;
      }
    }

    public String Prefix;
    public String Suffix;

    public KeyClause(KeySchema s, String prefix, String suffix, DataColumn c1)
      : base(s.Code.ID)
    {
      this.Column = c1;
      this.Prefix = prefix;
      this.Suffix = suffix;
    }

    public override void ReadInto(Func<int, object> getOrdinal, IValue value)
    {
      UidKey d = value as UidKey;

      String s = DbValueConverter.ToStringValue(getOrdinal(Column.Ordinal));

      // With Prefix "K-", Suffix "/x" and "K-42/x", begIdx is 2 and the suffix is found at 4, so
      // "42" is assigned. Text without the prefix, or with nothing between prefix and suffix,
      // clears the key.
      if (ModelHelpers.SysString.StartWith(s, Prefix))
      {

        int begIdx = Prefix.Length;
        if (Suffix != null)
        {
          int endIdx = ModelHelpers.SysString.IndexOf(s, Suffix, begIdx);

          // An index that is not past begIdx, such as an immediately following suffix or a failed
          // search, falls through to Clear.
          if (begIdx < endIdx && endIdx < s.Length)
          {
            d.Assign(s.Substring(begIdx, endIdx - begIdx));
            return;
          }
        }
        else
        {
          // Without a Suffix, the rest after the prefix is the key, and it must be non-empty.
          if (begIdx < s.Length)
          {
            d.Assign(s.Substring(begIdx));
            return;
          }
        }
      }
      d.Clear();
    }

    public override void WriteFrom(Action<int, object> setOrdinal, IValue value)
    {

    }


    public override void Remap(SqlClauseBuilder owner, NamedSource value, Func<String, string>  asConvert = null)
    {
      Column = owner.ResolveFieldReference(value, Column, asConvert);
    }
  }

  /// <summary>
  /// Binds a list of entity keys held as two parallel lists: one of ids and one of numbers.
  /// </summary>
  internal class EntityKeyEnumClause<T0> : ColumnBindingBase where T0 : MxEntityKeyBase
  {
    private DataColumn idColumn;

    public DataColumn ColId
    {
      get
      {
        return this.idColumn;
      }
      protected set
      {
        this.idColumn = value;
      }
    }

    private DataColumn numberColumn;

    public DataColumn ColNumber
    {
      get
      {
        return this.numberColumn;
      }
      protected set
      {
        this.numberColumn = value;
      }
    }

    private MxEntityKeyEnum2Schema schema;

    public MxEntityKeyEnum2Schema Schema
    {
      get
      {
        return this.schema;
      }
      protected set
      {
        this.schema = value;
      }
    }

    public EntityKeyEnumClause(MxEntityKeyEnum2Schema s, DataColumn c1, DataColumn c2)
      : base(s.Code.ID)
    {
      this.ColId = c1;

      this.ColNumber = c2;

      this.Schema = s;
    }

    public override void ReadInto(Func<int, object> getOrdinal, IValue value)
    {
      MxEntityKeyEnum2 d = value as MxEntityKeyEnum2;

      AssignKeys(

        getOrdinal(ColId.Ordinal) as List<object>,
        getOrdinal(ColNumber.Ordinal) as List<object>,
          d);
    }

    /// <summary>
    /// Pairs col1[i] with col2[i], so col2 must be non-null and at least as long as col1. Each pair
    /// creates a fresh T0 from Schema.Item, and the key is added only when its Assign returns true.
    /// A null or empty col1 clears d. A non-empty col1 adds to d without clearing it first.
    /// </summary>
    public void AssignKeys(List<object> col1, List<object> col2, MxEntityKeyEnum2 d)
    {
      if (col1 != null)
      {
        if (col1.Count() > 0)
        {
          int count = 0;

          foreach (object s in col1)
          {
            T0 k = Schema.Item.CreateObject<T0>();

            if (k.Assign(s.ToString(), Convert.ToInt32(col2[count])))
            {
              d.Add(k);
            }

            ++count;
          }
        }
        else
        {
          d.Clear();
        }
      }
      else
      {
        d.Clear();
      }
    }

    public override void WriteFrom(Action<int, object> setOrdinal, IValue value)
    {
      MxEntityKeyEnum2 d = value as MxEntityKeyEnum2;
      WriteKeys(setOrdinal, d);
    }

    public void WriteKeys(Action<int, object> setOrdinal, MxEntityKeyEnum2 d)
    {
      // ColId is set to DBNull first, then each key is written through DataColumn.SetStringColumn.
      // The number column is written only when ColNumber is not null.
      if (d.HasValue)
      {
        setOrdinal(ColId.Ordinal, DBNull.Value);

        foreach (MxEntityKey key in d)
        {
          T0 k = (T0)key;

          // A key without a value stops the write with MxValueException, and keys written before
          // it stay written.
          if (!k.HasValue)
          {
            throw new MxValueException(d.Schema, k.Value, ErrorCode.NotSupportedValue);
          }

          DataColumn.SetStringColumn(k.Id, ColId, setOrdinal);
          if (ColNumber != null)
          {
            DataColumn.SetIntColumn(k.Number, ColNumber, setOrdinal);
          }
        }
      }
      else
      {
        // An empty list is stored as DBNull only when the schema allows null; otherwise
        // SqlAccessException is thrown.
        if (d.Schema.Nullable)
        {
          setOrdinal(ColId.Ordinal, DBNull.Value);
          return;
        }
        throw new SqlAccessException(ErrorCode.FieldSetNullInvalidAccess, d.Schema.Code);
      }
    }

    public override void Remap(SqlClauseBuilder owner, NamedSource value, Func<String, string>  asConvert = null)
    {
      ColId = owner.ResolveFieldReference(value, ColId, asConvert);
      ColNumber = owner.ResolveFieldReference(value, ColNumber, asConvert);
    }
  }

  /// <summary>
  /// A binding with no column: reading always clears the value, and writing and remapping do
  /// nothing.
  /// </summary>
  internal class FieldReferenceClause : ColumnBinding
  {
    public FieldReferenceClause(String ID)
      : base(ID)
    {

    }

    public override void ReadInto(Func<int, object> getOrdinal, IValue value)
    {
      value.Clear();
    }

    public override void WriteFrom(Action<int, object> setOrdinal, IValue value)
    {
    }


    public override void Remap(SqlClauseBuilder owner, NamedSource value, Func<String, string>  asConvert = null)
    {

    }
  }

  /// <summary>
  /// A binding collection keyed by the schema's code ID, with no behaviour of its own.
  /// </summary>
  internal class UdfItemSchemaMapping : BindingCollection
  {
    public UdfItemSchemaMapping(UdfItemSchema s)
      : base(s.Code.ID)
    {
    }
  }

  /// <summary>
  /// Reads an integer column and shows it as text through Schema.Value2DisplayValue. A missing
  /// value reads as 0 before conversion.
  /// </summary>
  internal class UdfItemClause2 : ColumnBindingBase
  {
    private UdfItemSchema udfSchema;

    public UdfItemSchema Schema
    {
      get
      {
        return this.udfSchema;
      }
      protected set
      {
        this.udfSchema = value;
      }
    }

    private DataColumn column;

    public DataColumn Column
    {
      get
      {
        return this.column;
      }
      protected set
      {
        this.column = value;
      }
    }

    public UdfItemClause2(String Uid, UdfItemSchema c1, DataColumn c2)
      : base(Uid)
    {
      this.Schema = c1;

      this.Column = c2;
    }

    public override void ReadInto(Func<int, object> getOrdinal, IValue value)
    {
      IStringValue d = value as IStringValue;
      int id = DataColumn.ToInt32Value(getOrdinal(Column.Ordinal), 0);
      d.Value = Schema.Value2DisplayValue(id);
    }

    public override void WriteFrom(Action<int, object> setOrdinal, IValue value)
    {
    }


    public override void Remap(SqlClauseBuilder owner, NamedSource value, Func<String, string>  asConvert = null)
    {
      Column = owner.ResolveFieldReference(value, Column, asConvert);
    }
  }

  /// <summary>
  /// Binds an integer key column and can supply a DefaultValue when writing.
  /// </summary>
  internal class KeyDefaultClause : ColumnBindingBase
  {
    private DataColumn column;

    public DataColumn Column
    {
      get
      {
        return this.column;
      }
      protected set
      {
        this.column = value;
      }
    }

    public System.Nullable<int> DefaultValue { get; set; }

    public KeyDefaultClause(KeySchema s, DataColumn c1)
      : base(s.Code.ID)
    {
      this.Column = c1;
    }


    public override void ReadInto(Func<int, object> getOrdinal, IValue value)
    {
      UdfItemKey d = value as UdfItemKey;
      object i = getOrdinal(this.Column.Ordinal);
      // Both a null and a zero clear the key, so 0 can never be assigned. A stored 7 assigns 7.
      if (!IsNullValue(i))
      {
        int m = DataColumn.ToInt32Value(i, default(int?));
        if (m != 0)
        {
          d.Assign(m);
        }
        else
        {
          d.Clear();
        }
      }
      else
      {
        d.Clear();
      }
    }

    public override void WriteFrom(Action<int, object> setOrdinal, IValue value)
    {
      UdfItemKey d = value as UdfItemKey;
      // Write precedence: the key's own Id first, then DefaultValue, then DbNullValue if the
      // column allows null. If none applies, MxInvalidCastException is thrown.
      if (ModelHelpers.HasValue(d))
      {
        setOrdinal(this.Column.Ordinal, DataColumn.BoxIntForColumn(d.Id, this.Column));
      }
      else if (this.DefaultValue != null)
      {
        setOrdinal(this.Column.Ordinal, DataColumn.BoxIntForColumn(this.DefaultValue.Value, this.Column));
      }
      else
      {
        if (this.Column.AllowNull)
        {
          setOrdinal(this.Column.Ordinal, DbNullValue);
        }
        else
        {
          throw new MxInvalidCastException(d);
        }
      }
    }

    public override void Remap(SqlClauseBuilder owner, NamedSource value, Func<String, string>  asConvert = null)
    {
      Column = owner.ResolveFieldReference(value, Column, asConvert);
    }
  }

  public class RefLongClause : ColumnBindingBase
  {
    private DataColumn column;

    public DataColumn Column
    {
      get
      {
        return this.column;
      }
      protected set
      {
        this.column = value;
      }
    }

    public System.Nullable<Int64> DefaultValue { get; set; }
    private RefLongSchema schema;

    public RefLongSchema Schema
    {
      get
      {
        return this.schema;
      }
      protected set
      {
        this.schema = value;
      }
    }

    public RefLongClause(RefLongSchema s, DataColumn c1
        )
      : base(s.Code.ID)
    {
      this.Schema = s;
      this.Column = c1;
    }

    public override void ReadInto(Func<int, object> getOrdinal, IValue value)
    {
      RefLongField d = value as RefLongField;

      RefLongClause.ReadLong(getOrdinal, Column, DefaultValue, d);
    }

    public override void WriteFrom(Action<int, object> setOrdinal, IValue value)
    {
      RefLongField d = value as RefLongField;
      RefLongClause.WriteLong(d, Column, setOrdinal);
    }

    /// <summary>
    /// Static so the long read can be reused with any column. Only DBNull counts as null; a plain
    /// null from getOrdinal goes to the conversion branch.
    /// </summary>
    public static void ReadLong(Func<int, object> getOrdinal, DataColumn col, System.Nullable<Int64> DefaultValue, RefLongField d)
    {
      object i = getOrdinal(col.Ordinal);
      bool v = DBNull.Value.Equals(i);

      if (!v)
      {
        d.Value = DataColumn.ToInt64Value(i, default(long?));
      }
      else if (d.Schema.Nullable)
      {
        d.Clear();
      }
      else if (DefaultValue != null)
      {
        d.Value = DefaultValue.Value;
      }
      else
      {
        throw new MxInvalidCastException(i, StringTableLoader.GetString(141891), null);
      }
    }

    /// <summary>
    /// Unlike reading, writing has no null or default path: an empty field always throws
    /// MxInvalidCastException.
    /// </summary>
    public static void WriteLong(RefLongField d, DataColumn col, Action<int, object> setOrdinal)
    {
      if (d.HasValue)
      {
        setOrdinal(col.Ordinal, DataColumn.BoxLongForColumn(d.Value, col));
      }
      else
      {
        throw new MxInvalidCastException(d);
      }
    }


    public override void Remap(SqlClauseBuilder owner, NamedSource value, Func<String, string>  asConvert = null)
    {
      Column = owner.ResolveFieldReference(value, Column, asConvert);
    }
  }

  //Valraria Model: Phone Schema
  internal class PhoneClause2 : BindingCollection
  {
    public PhoneClause2(PhoneSchema s)
      : base(s.Code.ID)
    {
    }
  }

  //Valraria Model: Schema String Values which are show as "a,b,c" So you have to spilit them by ","
  public partial class StringEnumClause2 : ColumnBindingBase
  {
    /// <summary>
    /// Set only by the constructor; this part of the class has no setter.
    /// </summary>
    protected DataColumn column;

    public DataColumn Column
    {
      get
      {
        return this.column;
      }
    }

    public StringEnumClause2(StringEnumSchema s, DataColumn column)
      : base(s.Code.ID)
    {
      this.column = column;
    }

    public override void ReadInto(Func<int, object> getOrdinal, IValue value)
    {
      StringEnumField d = value as StringEnumField;
      ReadEnumValues(getOrdinal(Column.Ordinal), d);
    }

    public override void WriteFrom(Action<int, object> setOrdinal, IValue value)
    {
      StringEnumField d = value as StringEnumField;
      WriteStringEnum(setOrdinal, d);
    }

    /// <summary>
    /// Splits the stored text on commas and drops empty entries, so "a,,b" yields the keys "a" and
    /// "b". The keys are added to what the field already holds, without clearing it first. A
    /// non-string value throws InvalidCastException at the cast, and a null value clears the field.
    /// </summary>
    public void ReadEnumValues(object resultSetCol, StringEnumField value)
    {
      if (!IsNullValue(resultSetCol))
      {
        value.AddRange(
            ((String)resultSetCol)
                .Split(
                new char[] { ',' },
                StringSplitOptions.RemoveEmptyEntries)
                .Select(v => new StringItemKey(v))
            );
      }
      else
      {
        value.Clear();
      }
    }
  }
}
