/*
 * Saves and loads favorite lists using two classes. FavoriteListAccess2 checks arguments and
 * permissions. It passes revision 2 keys, and creates whose integer property equals 19, to an
 * inner FavoriteListAccess3, and handles revision 1 itself under a lock and inside one
 * transaction. For create and update it drives a FavoriteListSaver, which holds three things and
 * writes each with its own lazily created editor: the main row as an object array, a description
 * link row and a favorite key record. The saver needs a fixed call order: on create InitializeNew,
 * BuildFieldMap, ReadFromObject, Save; on update BuildFieldMap, LoadExisting, SnapshotState,
 * ReadFromObject, SaveWithOptions.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// Holds one list's pending state between load and save. The value arrays, snapshot and description
/// row belong to the instance, so one saver serves one list inside one transaction and is then
/// disposed.
/// </summary>
internal class FavoriteListSaver : MxDisposable
{
	#region Properties
	private FavoriteListSchema schema;
	private FavoriteListKey key;
	private Func<CustomFieldEditor> crudCreator;
	protected RecordLinkTable descriptionCrudCache;
	protected Func<RecordLinkTable> descriptionCrudFactory;
	protected RecordLinkTable.RecordLinkRow descriptionData;
	protected RecordLinkTable.RecordLinkRow descriptionSnapshot;
	/// <summary>
	/// True only when LoadExisting found a stored description row; SaveDescription inserts whenever
	/// it is false.
	/// </summary>
	private bool descriptionLoaded;
	protected KeyFieldEditor favoritesCrudCache;
	protected Func<KeyFieldEditor> favoritesCrudFactory;
	protected KeyFieldEditor.KeyFieldRecord favoriteData;
	public CustomFieldEditor crudCache;
	/// <summary>
	/// Current column values of the main row, indexed by column ordinal. This stays null until
	/// InitializeNew or BuildFieldMap allocates it, and HasData tests exactly this.
	/// </summary>
	protected object[] currentValues;
	/// <summary>
	/// Copy of currentValues taken by SnapshotState; while it is still null, SaveInternal inserts
	/// instead of updating.
	/// </summary>
	protected object[] originalValues;
	protected MxEntityKeyEnum2 entityKey;
	/// <summary>
	/// Set from the stored row in LoadExisting and overwritten by ReadFromObject when the object
	/// supplies the related-type field; passed to the favorite editor when key fields are saved.
	/// </summary>
	protected int relatedEntityType;
	protected int entityId;
	protected int relatedId;
	public FavoriteListSchema Schema
	{
		get
		{
			return schema;
		}
		protected set
		{
			schema = value;
		}
	}

	public FavoriteListKey Key
	{
		get
		{
			return key;
		}
		protected set
		{
			key = value;
		}
	}

	/// <summary>
	/// Created once from Creator on first access, so Creator must be assigned before any method
	/// that touches Crud runs; ResetState clears this same instance rather than replacing it.
	/// </summary>
	public CustomFieldEditor Crud
	{
		get
		{
			return crudCache ?? (crudCache = Creator());
		}
	}

	public Func<CustomFieldEditor> Creator
	{
		get
		{
			return crudCreator;
		}
		set
		{
			crudCreator = value;
		}
	}

	public bool HasData
	{
		get
		{
			return currentValues != null;
		}
	}

	/// <summary>
	/// Becomes true once CreateDescriptionField or LoadExisting assigns a row; BuildFieldMap only
	/// reaches CreateDescriptionField when the scope includes a description field.
	/// </summary>
	public bool HasDescriptionData
	{
		get
		{
			return descriptionData != default(RecordLinkTable.RecordLinkRow);
		}
	}

	/// <summary>
	/// Set only by ReadFromObject when the mapped fields include the entity key field, so favorite
	/// key records are saved only in that case.
	/// </summary>
	public bool HasFavoriteData
	{
		get
		{
			return favoriteData != default(KeyFieldEditor.KeyFieldRecord);
		}
	}
	#endregion
	#region Fields
	/// <summary>
	/// Maps each schema field in scope to the binding that reads and writes its value;
	/// Dictionary.Add throws on a duplicate field, so BuildFieldMap runs once per saver.
	/// </summary>
	protected Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding> fieldValueMap = new Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding>(32);
	#endregion
	#region Constructors
	/// <summary>
	/// Keeps only the factories; the editors themselves are created on first use through
	/// FavoritesDataCrud and DescriptionCrud.
	/// </summary>
	public FavoriteListSaver(FavoriteListSchema tableSchema, Func<KeyFieldEditor> favoritesDataCrudCreator, Func<RecordLinkTable> descriptionCrudCreator)
	{
		Schema = tableSchema;
		favoritesCrudFactory = favoritesDataCrudCreator;
		descriptionCrudFactory = descriptionCrudCreator;
	}
	#endregion
	#region Functions
	/// <summary>
	/// Returns the saver to an empty state without releasing editors; currentValues, originalValues
	/// and fieldValueMap are left as they are.
	/// </summary>
	public void ResetState()
	{
		Crud.Clear();

		( Key)?.Clear();

		descriptionData = default(RecordLinkTable.RecordLinkRow);

		descriptionSnapshot = default(RecordLinkTable.RecordLinkRow);

		descriptionLoaded = false;

		favoriteData = default(KeyFieldEditor.KeyFieldRecord);
	}

	/// <summary>
	/// Array.Clone makes a shallow copy, so later SetValue calls change only currentValues and
	/// SaveInternal can compare the two arrays to find changed columns. It must run after
	/// LoadExisting and before ReadFromObject.
	/// </summary>
	public void SnapshotState()
	{
		if(HasData)
		{
			originalValues = (object[])currentValues.Clone();
		}
		if(HasDescriptionData)
		{
			descriptionSnapshot = descriptionData.Clone();
		}
	}

	/// <summary>
	/// Properties the schema does not know, or for which CreateField returns null, are skipped. The
	/// value array is sized to the editor's column count only when no earlier call, such as
	/// InitializeNew, already created it.
	/// </summary>
	public void BuildFieldMap(IScope scope)
	{
		foreach(string property in scope.GetScope())
		{
			MxFieldSchema field;

			field = Schema[property];
			if(field == null) continue;

			var ob = CreateField(field, scope.GetPropertyScope(property));
			if(ob == null) continue;

			fieldValueMap.Add(field, ob);
		}

		if(currentValues == null) currentValues = new object[Crud.GetCount()];
	}

	public void InitializeNew(SqlTransaction mtran)
	{
		// The creation time comes from the DateTimeContext of the schema's date field.
		var nowdate = ((DateTimeSchema)Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;
		// Reserves a main id and a description id in the given transaction; Convert.ToInt32 throws
		// OverflowException if either does not fit in an int.
		AccessBase.AllocateDefaultIdRange(mtran, 86, out long id, out long descid);
		entityId = Convert.ToInt32(id);
		relatedId = Convert.ToInt32(descid);
		
		// The list key is derived from the description id; Convert.ToUInt32 throws
		// OverflowException for a negative id.
		int intid = Convert.ToInt32(AccessBase.MakeTimestampWithSuffix(Convert.ToUInt32(descid)));

		// Replaces any earlier array before the columns are filled, so the store callbacks below
		// write into a fresh record.
		currentValues = (object[])new CustomFieldEditor.CustomFieldRecord();
		
		Crud.OnBeforeBuild(true);

		// Each call finds or adds its column and hands the value to a store callback, which puts
		// it into currentValues at that column's index. The flag columns start at 0 and the text
		// column at an empty string.
		SecureRecordBase.DataColumn.SetLongColumn(id,Crud.FindOrAddField(StringTableLoader.GetString(33732)),StoreIdValue);
		SecureRecordBase.DataColumn.SetLongColumn(descid,Crud.FindOrAddField(StringTableLoader.GetString(33748)),StoreDescriptionIdValue);
		SecureRecordBase.DataColumn.SetIntColumn(intid,Crud.FindOrAddField(StringTableLoader.GetString(47860)),StoreKeyValue);
		SecureRecordBase.DataColumn.SetDateTimeColumn(nowdate,Crud.FindOrAddField(StringTableLoader.GetString(34478)),StoreDateValue);
		SecureRecordBase.DataColumn.SetStringColumn(Crud.Context .CurrentUserId,Crud.FindOrAddField(StringTableLoader.GetString(33485)),StoreUserValue);
		SecureRecordBase.DataColumn.SetIntColumn(0,Crud.FindOrAddField(StringTableLoader.GetString(107507)),StoreFirstFlagValue);
		SecureRecordBase.DataColumn.SetIntColumn(0,Crud.FindOrAddField(StringTableLoader.GetString(107397)),StoreSecondFlagValue);
		SecureRecordBase.DataColumn.SetIntColumn(0,Crud.FindOrAddField(StringTableLoader.GetString(82741)),StoreThirdFlagValue);
		SecureRecordBase.DataColumn.SetStringColumn(string.Empty,Crud.FindOrAddField(StringTableLoader.GetString(107402)),StoreTextValue);
		SecureRecordBase.DataColumn.SetIntColumn(0,Crud.FindOrAddField(StringTableLoader.GetString(107423)),StoreFourthFlagValue);

		// The key is created from the key schema and given the derived int id; Create copies it
		// onto the object after Commit.
		Key = ((KeySchema)Schema[StringTableLoader.GetString(16533)]).CreateObject<FavoriteListKey>();

		Key.Assign(intid);
	}

	/// <summary>
	/// BuildFieldMap must run first; without it currentValues and descriptionData are null, both
	/// reads are skipped and the result is true. The result is false only when the main row query
	/// reads no row.
	/// </summary>
	public bool LoadExisting(FavoriteListKey key, SqlConnection conn, SqlTransaction trans)
	{
		Key = key;

		if(HasData)
		{
			using(var cmd = new SqlCommand(string.Empty, conn, trans))
			{
				Crud.UseCommand(cmd);
				// Top = 1 limits the select to at most one row.
				var opt = new ReadOption(0){Top = 1};

				var criteria = Crud.ToSqlWithOption(new MxInt32KeyClause(StringTableLoader.GetString(18245), (KeySchema)Schema[StringTableLoader.GetString(16533)], key), opt);

				var sbuf = new StringBuilder(1024);
				Crud.AppendSelectWithOptions(sbuf,opt);
				Crud.AppendTableHeader(sbuf);
				Crud.AppendBlock2(sbuf, criteria);

				cmd.CommandText = sbuf.ToString();
				var rec = false;
				using(var ret = cmd.ExecuteReader())
				{
					if(ret.HasRows && ret.Read())
					{
						// GetValues fills currentValues in result column order, and
						// FindFieldByName ordinals then index into it to pick out the two ids and
						// the related type.
						ret.GetValues(currentValues);

						entityId = SecureRecordBase.DataColumn.ToInt32Value(currentValues[Crud.FindFieldByName(StringTableLoader.GetString(33732), true).Ordinal], default(int?));

						relatedId = SecureRecordBase.DataColumn.ToInt32Value(currentValues[Crud.FindFieldByName(StringTableLoader.GetString(33748), true).Ordinal], default(int?));

						relatedEntityType = FavoriteListSchema.RelatedToEntityType(SecureRecordBase.DataColumn.ToInt32Value(currentValues[Crud.FindFieldByName(StringTableLoader.GetString(107436), true).Ordinal], default(int?)));

						rec = true;
					}
				}
				if(!rec) return false;
			}
		}

		if(HasDescriptionData)
		{
			using(var cmd = new SqlCommand(string.Empty, conn, trans))
			{
				// The filter is built from a format string with three column names and their
				// values: the entity id, the related id and the constant 1.
				var criteria = string.Format(StringTableLoader.GetString(107447),DescriptionCrud.FindOrAddField(StringTableLoader.GetString(98864)).Name,entityId,DescriptionCrud.FindOrAddField(StringTableLoader.GetString(98759)).Name,relatedId,DescriptionCrud.FindOrAddField(StringTableLoader.GetString(33808)).Name,1);

				DescriptionCrud.UseCommand(cmd);

				var dset = DescriptionCrud.FindRows(criteria, string.Empty).ToList();
				descriptionLoaded = dset.Count() != 0;
				// When no description row exists yet, a fresh one is created with the ids just
				// read. descriptionLoaded stays false, so SaveDescription will insert it.
				if(dset.Count() == 0)
				{
					descriptionData = new RecordLinkTable.RecordLinkRow(1,entityId,relatedId);
				}
				else
				{
					descriptionData = dset.First();
				}
			}
		}
		
		return true;
	}

	/// <summary>
	/// Copies each mapped property from the object through its binding. The field with the first
	/// checked code is skipped. The entity key field is kept for SaveFavoriteData instead of being
	/// written to the row. The related-type field is both recorded and written. Always returns
	/// true.
	/// </summary>
	public bool ReadFromObject(IFavoriteListObject entity)
	{
		foreach(var kp in fieldValueMap)
		{
			var schema = kp.Key ;

			if(schema.Code.Equals(StringTableLoader.GetString(16879)))
			{
				continue;
			}

			if(schema.Code.Equals(StringTableLoader.GetString(29955)))
			{
				entityKey = entity.Property<MxEntityKeyEnum2 >(StringTableLoader.GetString(29955));
				// Key must already be set by InitializeNew or LoadExisting, otherwise Key.Id
				// throws a NullReferenceException.
				favoriteData = new KeyFieldEditor.KeyFieldRecord(Key.Id);
				continue;
			}

			if(schema.Code.Equals(StringTableLoader.GetString(31988)))
			{
				relatedEntityType = entity.Property<IIntegerValue >(StringTableLoader.GetString(31988)).Value;
			}

			var val = kp.Value;

			// WriteValue passes the object's property value to the binding, whose setter stores it
			// either in currentValues or in the description row.
			val.WriteValue(entity[val.ID]);
		}
		return true;
	}

	/// <summary>
	/// Used by Create with deleteNotExists true, which makes SaveFavoriteData call only
	/// SaveKeyField.
	/// </summary>
	public bool Save(SqlTransaction mtran, bool deleteNotExists)
	{
		return SaveInternal(mtran, deleteNotExists, false,false);
	}

	public bool SaveWithOptions(SqlTransaction mtran, bool appendToList, bool removeFromList)
	{
		return SaveInternal(mtran, false, appendToList, removeFromList);
	}

	/// <summary>
	/// Writes the main row, then the favorite key record, then the description row, each only when
	/// it holds data. Always returns true; failures surface as exceptions from the commands.
	/// </summary>
	public bool SaveInternal(SqlTransaction mtran, bool deleteNotExists, bool appendToList, bool removeFromList)
	{
		if(HasData)
		{
			using(var updater = new SqlCommand(string.Empty,mtran.Connection, mtran))
			{
				// With no snapshot the row is new: an insert of all current values, with one extra
				// column found or added by name passed alongside.
				if(originalValues == default(object[]))
				{
					Crud.UseCommand(updater);
					var tempForInsert = new List<SecureRecordBase.DataColumn>();
					var sbuf = new StringBuilder(1024);
					tempForInsert.Add(Crud.FindOrAddField(StringTableLoader.GetString(46830)));
					Crud.AppendColumnsAndValues(sbuf, currentValues, tempForInsert);

					updater.CommandText = sbuf.ToString();
					var rid = Convert.ToInt32(updater.ExecuteScalar());
				}
				else
				{
					Crud.UseCommand(updater);
					var sbuf = new StringBuilder(1024);
					if(currentValues == default(object[])) currentValues = (object[])new CustomFieldEditor.CustomFieldRecord();
					if(originalValues == default(object[])) originalValues = (object[])new CustomFieldEditor.CustomFieldRecord();
					var criteria = Crud.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245),(KeySchema)Schema[StringTableLoader.GetString(16533)], Key));
					// Only columns whose current value differs from the snapshot are written; when
					// none differ, no statement runs.
					if(Crud.TryAppendChangedColumns(sbuf, currentValues, originalValues, default))
					{
						Crud.AppendTableHeader(sbuf);
						Crud.AppendBlock2(sbuf, criteria);

						updater.CommandText = sbuf.ToString();
						updater.ExecuteNonQuery();
					}
				}
			}
		}

		if(HasFavoriteData)
		{
			SaveFavoriteData(mtran, deleteNotExists, appendToList, removeFromList);
		}

		if(HasDescriptionData)
		{
			SaveDescription(mtran);
		}
		return true;
	}

	public void SaveDescription(SqlTransaction mtran)
	{
		using(var descCmd = new SqlCommand(string.Empty,mtran.Connection, mtran))
		{
			var dcr = DescriptionCrud;

			dcr.UseCommand(descCmd);

			// A missing snapshot, or a description row that was not found on load, is treated as
			// "no description row yet" and inserts. Otherwise the row is updated only when the
			// description value differs.
			if(descriptionSnapshot == null || !descriptionLoaded)
			{
				DescriptionCrud.BuildInsert();
				DescriptionCrud.Insert(descriptionData);
			}
			else if(descriptionData.Description != descriptionSnapshot.Description)
			{
				DescriptionCrud.BuildUpdate();
				DescriptionCrud.Update5(descriptionData);
			}
		}
	}

	/// <summary>
	/// Created on first use from the factory given to the constructor and reused for the saver's
	/// lifetime.
	/// </summary>
	public RecordLinkTable DescriptionCrud
	{
		get { return descriptionCrudCache ?? (descriptionCrudCache = descriptionCrudFactory()); }
	}
	
	/// <summary>
	/// With an entity key: removeFromList true runs only the entity key query and returns. With all
	/// flags false it runs the name query and then SaveKeyField. With Create's deleteNotExists true
	/// it skips the name query and calls only SaveKeyField. Without an entity key, the name query
	/// runs only when all three flags are false.
	/// </summary>
	public void SaveFavoriteData(SqlTransaction mtran, bool deleteNotExists, bool appendToList, bool removeFromList)
	{
		using(var favCmd = new SqlCommand(string.Empty,mtran.Connection, mtran))
		{
			var favCrud = FavoritesDataCrud;

			favCrud.UseCommand(favCmd);

			if(entityKey.HasValue)
			{
				if(removeFromList)
				{
					FavoritesDataCrud.BuildEntityKeyQuery(entityKey, relatedEntityType);
					FavoritesDataCrud.InsertKeyFieldAndExecute(favoriteData);
					return;
				}

				if(!appendToList && !deleteNotExists)
				{
					FavoritesDataCrud.BuildNameQuery();
					FavoritesDataCrud.InsertKeyFieldAndExecute(favoriteData);
				}
				FavoritesDataCrud.SaveKeyField(relatedEntityType,entityKey,favoriteData,mtran);
			}
			else if(!removeFromList && !appendToList && !deleteNotExists)
			{
				FavoritesDataCrud.BuildNameQuery();
				FavoritesDataCrud.InsertKeyFieldAndExecute(favoriteData);
			}
		}
	}

	public KeyFieldEditor FavoritesDataCrud
	{
		get { return favoritesCrudCache ?? (favoritesCrudCache = favoritesCrudFactory()); }
	}

	/// <summary>
	/// Starts a description row tagged with the current entityId and relatedId; during an update
	/// both are still 0 here, and LoadExisting replaces the row later.
	/// </summary>
	internal SecureRecordBase.ColumnBinding CreateDescriptionField(StringSchema sb, IScope sd)
	{
		descriptionData = new RecordLinkTable.RecordLinkRow(1,entityId,relatedId);

		var bb = DescriptionCrud.GetOrAddField(StringTableLoader.GetString(52229),true);
		
		// This accessor reads and writes descriptionData rather than currentValues.
		return new SqlClauseBuilder.StringAccessor(sb.Code.ID,bb)
		{
			Getter = GetDescription,
			Setter = SetDescription,
		};
	}

	/// <summary>
	/// Fields whose code passes the description test get a description binding; all others get a
	/// binding from the editor whose getter and setter use currentValues at the field index.
	/// </summary>
	internal SecureRecordBase.ColumnBinding CreateField(MxFieldSchema sb, IScope sc)
	{
		SecureRecordBase.ColumnBinding cb;
		
		switch(sb.Code)
		{
			case var bb when bb.Any(StringTableLoader.GetString(18395)):
			{
				return CreateDescriptionField((StringSchema)sb, sc);
			}

			default:
			{
				cb = Crud.ResolveFieldType(sb, sc);
				break;
			}
		}
		
		cb.SetGetter(GetValue);
		cb.SetSetter (SetValue);

		return cb;
	}

	/// <summary>
	/// The store callbacks used by InitializeNew each write into currentValues at the column index
	/// they are given.
	/// </summary>
	private void StoreIdValue(int field, object val)
	{
		currentValues[field] = val;
	}

	private void StoreDescriptionIdValue(int field, object val)
	{
		currentValues[field] = val;
	}

	private void StoreKeyValue(int field, object val)
	{
		currentValues[field] = val;
	}

	private void StoreDateValue(int field, object val)
	{
		currentValues[field] = val;
	}

	private void StoreUserValue(int field, object val)
	{
		currentValues[field] = val;
	}

	private void StoreFirstFlagValue(int field, object val)
	{
		currentValues[field] = val;
	}

	private void StoreSecondFlagValue(int field, object val)
	{
		currentValues[field] = val;
	}

	private void StoreThirdFlagValue(int field, object val)
	{
		currentValues[field] = val;
	}

	private void StoreTextValue(int field, object val)
	{
		currentValues[field] = val;
	}

	private void StoreFourthFlagValue(int field, object val)
	{
		currentValues[field] = val;
	}

	private object GetDescription(int fieldIndex)
	{
		// Returns the database null value until a description row exists.
		return descriptionData == default(RecordLinkTable.RecordLinkRow) ? SecureRecordBase.DbNullValue : descriptionData.Description;
	}

	private void SetDescription(int fieldIndex, object val)
	{
		// Throws NullReferenceException if no description row was created first.
		descriptionData.Description = val;
	}

	private object GetValue(int fieldIndex)
	{
		return currentValues[fieldIndex];
	}

	private void SetValue(int fieldIndex, object val)
	{
		currentValues[fieldIndex] = val;
	}
	#endregion
}

/// <summary>
/// Serves revision 1 keys directly and forwards revision 2 keys to an inner FavoriteListAccess3
/// built on the same context.
/// </summary>
internal class FavoriteListAccess2 : FavoriteListAccessBase, IFavoriteListAccess, IAccess, IDisposable
{
	#region Fields
	private FavoriteListAccess3 revisionTwoAccess;
	#endregion
	#region Constructors
	public FavoriteListAccess2(IAccessContext mc, Action<IFavoriteListAccess> setup = null)
		: base(mc)
	{
		setup?.Invoke(this);
		// The same setup delegate runs on this instance and again inside the inner access.
		revisionTwoAccess = new FavoriteListAccess3(mc, setup);
	}
	#endregion
	#region Functions
	/// <summary>
	/// Creates a favorite list in the database.
	/// </summary>
	/// <param name="o">Object to save to the database.</param>
	/// <param name="scope">Save or not save the property, based on this scope</param>
	/// <returns>
	///   <see langword="true"/> once the specified data was
	///   created in the database.
	/// </returns>
	/// <exception cref="MxAccessDeniedException">The user does not have create permission.</exception>
	public bool Create(IFavoriteListObject o, IScope scope)
	{
		switch (o)
		{
			case null:
			{
				throw new ObjectNotFoundException(StringTableLoader.GetString(107359), ErrorCode.InvalidParameter);
			}
			
			default:
			{
				// A missing security handler is treated the same as a denied permission.
				if(SecurityHandler == null || !SecurityHandler.CanCreate())
				{
					throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);
				}

				switch(o)
				{
					// Objects whose integer property equals 19 are created by the inner access,
					// before any lock or transaction is taken here.
					case var r when r.TryGetProperty<IIntegerValue >(StringTableLoader.GetString(31988), out var st) && st.Value == 19:
					{
						return revisionTwoAccess.Create(o, scope);
					}

					default: break;
				}

				// The saver runs under a lock keyed by this type's full name and inside one
				// transaction; the object's key is assigned only after Commit, so a failure leaves
				// the object without a key from this call.
				using (new AccessBase.ProcessLock(Connection, GetType().FullName))
				{
					using (var mtran = Connection.BeginTransaction())
					{
						using (var opr = new FavoriteListSaver(o.Schema,CreateFavoritesCrud,CreateDescriptionCrud) { Creator = CreateCrud })
						{
							opr.InitializeNew(mtran);
							opr.BuildFieldMap(scope);
							opr.ReadFromObject(o);
							opr.Save(mtran, true);
							mtran.Commit();
							o.Key.Assign(opr.Key);
						}
					}
				}
				
				return true;
			}
		}
	}

	/// <summary>
	/// Retrieves a favorite list based on a previously established key.
	/// </summary>
	/// <param name="o">Object used to store the list data.</param>
	/// <param name="key">Key to be used to retrieve the data.</param>
	/// <param name="scope">Read or not read the property, based on this scope</param>
	/// <returns>A value indicating whether the read was successful and
	/// returned data.</returns>
	public ErrorCode Read(IFavoriteListObject o, IScope scope, FavoriteListKey key)
	{
		// Revision 1 is read here with a single select; revision 2 is delegated; any other
		// revision throws.
		switch(key.Revision)
		{
			case 1:
			{
				using(var cmd = Connection.CreateCommand())
				{
					var sbuf = new StringBuilder(1024);
					var opr = new FavoriteListFilterBuilder(Context,cmd,StringTableLoader.GetString(22377));

					opr.OnBeforeBuild(true);
					FieldBindings = opr.BuildMultiValueProperties(o.Schema,scope);
					var criteria = opr.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245),o.Schema[StringTableLoader.GetString(16533)] as KeySchema,key));

					opr.AppendSelect(sbuf);
					opr.AppendTableHeader(sbuf);
					opr.AppendBlock2(sbuf,criteria);

					cmd.CommandText = sbuf.ToString();

					using (var reader = cmd.ExecuteReader())
					{
						switch(reader)
						{
							// Only the first row is used; no row gives ObjectNotFound rather than
							// an exception.
							case var r when (r.HasRows && r.Read()):
							{
								FillFromRecord(o, reader, scope);
								return ErrorCode.Ok;
							}

							default: break;
						}
					}
				}
				return ErrorCode.ObjectNotFound;
			}
			
			case 2:
			{
				return revisionTwoAccess.Read(o, scope, key);
			}

			default:
			{
				throw new InvalidKeyException(o.Schema, default);
			}
		}
	}

	/// <summary>
	/// Updates data on an existing favorite list.
	/// </summary>
	/// <param name="o">Object to be updated.</param>
	/// <param name="scope">Update or not update the property, based on this scope</param>
	/// <returns>
	///   <see langword="true"/> once the update has been handled.
	/// </returns>
	/// <exception cref="MxAccessDeniedException">The user does not have update permission.</exception>
	/// <exception cref="InvalidKeyException">No key value has been set on the object.</exception>
	public bool Update(IFavoriteListObject o, IScope scope, bool bAppendToList, bool bRemoveFromList)
	{
		switch(o)
		{
			case null:
			{
				throw new ObjectNotFoundException(StringTableLoader.GetString(107359), ErrorCode.InvalidParameter);
			}

			default:
			{
				switch(o.Key.HasValue)
				{
					case false:
					{
						throw new InvalidKeyException(o.Schema, default);
					}

					default: break;
				}

				if(SecurityHandler == null || !SecurityHandler.CanUpdate())
				{
					throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);
				}

				// Revision 2 is forwarded before any lock is taken; revision 1 falls through to
				// the second switch.
				switch (o.Key.Revision)
				{
					case 2:
					{
						return revisionTwoAccess.Update(o, scope, bAppendToList, bRemoveFromList);
					}

					default: break;
				}

				switch (o.Key.Revision)
				{
					case 1:
					{
						using (new AccessBase.ProcessLock(Connection, GetType().FullName))
						{
							using (var mtran = Connection.BeginTransaction())
							{
								// Uses the ForUpdate factories, so this saver gets editors of its
								// own.
								var u = new FavoriteListSaver(o.Schema,CreateFavoritesCrudForUpdate,CreateDescriptionCrudForUpdate) { Creator = CreateCrudForUpdate };
								
								using (var opr = u)
								{
									u.BuildFieldMap(scope);

									// When LoadExisting finds no row, nothing is written, the
									// transaction is disposed without Commit, and the method still
									// returns true.
									switch(u.LoadExisting(o.Key, mtran.Connection, mtran))
									{
										case true:
										{
											// The snapshot must come before ReadFromObject so the
											// compare in SaveInternal treats the stored values as
											// the originals.
											u.SnapshotState();
											u.ReadFromObject(o);
											u.SaveWithOptions(mtran, bAppendToList, bRemoveFromList);
											mtran.Commit();
											break;
										}
									}
								}
							}
						}
						return true;
					}

					default:
					{
						throw new InvalidKeyException(o.Schema, default);
					}
				}
			}
		}
	}

	/// <summary>
	/// Deletes an existing favorite list from the database.
	/// </summary>
	/// <param name="o">Object to be deleted.</param>
	/// <exception cref="MxAccessDeniedException">The user does not have update permission.</exception>
	/// <exception cref="InvalidKeyException">No key value has been set on the object.</exception>
	public void Delete(IFavoriteListObject o)
	{
		switch(o)
		{
			case null:
			{
				throw new ObjectNotFoundException(StringTableLoader.GetString(107359), ErrorCode.InvalidParameter);
			}

			default:
			{
				switch(o.Key.HasValue)
				{
					case false:
					{
						throw new InvalidKeyException(o.Schema, default);
					}

					default: break;
				}

				if(SecurityHandler == null || !SecurityHandler.CanUpdate())
				{
					throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);
				}

				switch (o.Key.Revision)
				{
					case 1:
					{
						// The whole delete is one statement composed by the filter builder and run
						// in a transaction under the same type-named lock.
						using (new AccessBase.ProcessLock(Connection, GetType().FullName))
						{
							using (var mtran = Connection.BeginTransaction())
							{
								using (var reader = new SqlCommand(string.Empty, Connection, mtran))
								{
									var sbuf = new StringBuilder(1024);
									var opr = new FavoriteListFilterBuilder(Context, reader, StringTableLoader.GetString(22377));

									opr.AppendListKey(sbuf, o);
									opr.AppendAlias(sbuf);
									opr.AppendTableHeader(sbuf);
									opr.AppendBlock2(sbuf, opr.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245),o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key)));
									opr.AppendListId(sbuf, o);

									reader.CommandText = sbuf.ToString();
									reader.ExecuteNonQuery();

									mtran.Commit();
								}
							}
						}
						return;
					}

					case 2:
					{
						revisionTwoAccess.Delete(o);
						return;
					}

					default:
					{
						throw new InvalidKeyException(o.Schema, default);
					}
				}
			}
		}
	}

	/// <summary>
	/// The inner access is disposed only on an explicit dispose, before the base class releases its
	/// own resources.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		switch(disposing)
		{
			case true:
			{
				revisionTwoAccess.Dispose();
				break;
			}

			default: break;
		}
		base.Dispose(disposing);
	}
	
	/// <summary>
	/// Each factory call makes a new editor on the shared context; a saver calls each factory at
	/// most once through its lazy property.
	/// </summary>
	private KeyFieldEditor CreateFavoritesCrud()
	{
		return new KeyFieldEditor(Context);
	}

	private RecordLinkTable CreateDescriptionCrud()
	{
		return new RecordLinkTable(Context);
	}

	private CustomFieldEditor CreateCrud()
	{
		return new CustomFieldEditor(Context);
	}

	private KeyFieldEditor CreateFavoritesCrudForUpdate()
	{
		return new KeyFieldEditor(Context);
	}
	
	private RecordLinkTable CreateDescriptionCrudForUpdate()
	{
		return new RecordLinkTable(Context);
	}

	private CustomFieldEditor CreateCrudForUpdate()
	{
		return new CustomFieldEditor(Context);
	}
	#endregion
}
