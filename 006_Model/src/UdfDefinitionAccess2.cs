/*
 * Stores and changes user-defined field definitions and their list items in the database through a
 * shared UdfDefinitionEditor. Create, both Update overloads and Delete reset LastErrorCode, check
 * the caller's privilege, then work under a ProcessLock and one SqlTransaction. They commit only
 * after every write has succeeded, so an early return or an exception rolls the work back when the
 * transaction is disposed. Create and the single-object Update pick one of five style kinds, from
 * the "MK:UDF:TYPE#STYLE" string or from the stored StyleId, then copy shared properties and style
 * attributes onto a row. The dictionary Update matches a definition's code item rows against
 * client string items by appending, removing, modifying or replacing them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using AppliesToEnum = Valraria.Model.MetadataSchema.AppliesToEnumSchema.AppliesToEnum;

/// <summary>
/// Provides data access for all UDF types
/// </summary>
internal class UdfDefinitionAccess2 : AccessBase, IUdfDefinitionAccess2
{
	/// <summary>
	/// Created on first use by the Crud property and disposed in Dispose only if it was created.
	/// Create passes the property value to the Create helpers as a parameter; the other methods
	/// reach it through Crud.
	/// </summary>
	private UdfDefinitionEditor crud;

	/// <summary>
	/// Reset to Unknown2 at the start of Create, Update and Delete and set to Ok on success. Each
	/// failure path sets a specific code before returning false, so callers read it after a false
	/// result.
	/// </summary>
	public ErrorCode LastErrorCode { get; protected set; }
	/// <summary>
	/// The options callback runs last, after the base constructor and the reset of LastErrorCode,
	/// so it can adjust a fully built instance before use.
	/// </summary>
	public UdfDefinitionAccess2 (IAccessContext c, Action<UdfDefinitionAccess2> options = null)
		: base (c)
	{
		LastErrorCode = ErrorCode.Unknown2;
		if (options != null)
			options (this);
	}

	#region Privilege Validation

	/// <summary>
	/// Privilege checks return false and leave a denial code in LastErrorCode instead of throwing,
	/// so callers only need to return false.
	/// </summary>
	internal bool AllowCreate ()
	{
		if (!Context.Security.UdfSetupHandler.CanCreate ())
		{
			LastErrorCode = ErrorCode.CreateAccessDenied;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Unlike the create and delete checks, this one receives the stored row, so the decision can
	/// depend on the record being changed. Both Update overloads pass a row read inside their own
	/// transaction.
	/// </summary>
	internal bool AllowUpdate (UdfDefinitionEditor.UdfDefinitionRow recUdf)
	{
		if (!Context.Security.UdfSetupHandler.CanUpdate (recUdf))
		{
			LastErrorCode = ErrorCode.UpdateAccessDenied;
			return false;
		}
		return true;
	}

	internal bool AllowDelete ()
	{
		if (!Context.Security.UdfSetupHandler.CanDelete ())
		{
			LastErrorCode = ErrorCode.DeleteAccessDenied;
			return false;
		}
		return true;
	}

	#endregion

	#region Create

	/// <summary>
	/// Checks run in a fixed order and stop at the first failure, so LastErrorCode names only the
	/// first problem. A new record needs type, applies-to and name; an existing record needs only a
	/// key value. Example: an existing-record object without a key passes the schema check and then
	/// fails with InvalidKey.
	/// </summary>
	internal bool ValidateMetadata (IMetadataObject udfDefObj, bool isNewTypeRecord = true)
	{
		// validate all base-schema properties
		string validationErrorMessage = null;
		// Runs first so that schema-level problems are reported as InvalidMetadataObject rather
		// than as one of the missing-property codes below.
		if (!udfDefObj.Schema.Validate (udfDefObj, ref validationErrorMessage))
		{
			LastErrorCode = ErrorCode.InvalidMetadataObject;
			return false;
		}

		// Validate additional required properties
		// when creating a new UDF type definition.
		if (isNewTypeRecord)
		{
			// The type must be set and must also be a non-empty string; an empty string fails here
			// with MissingSchemaType.
			if (!udfDefObj.Property2 ("MK:UDF:TYPE").HasValue
				|| string.IsNullOrEmpty (((IMultiValue)udfDefObj).Property<IStringValue> ("MK:UDF:TYPE").Value))
			{
				LastErrorCode = ErrorCode.MissingSchemaType;
				return false;
			}

			if (!udfDefObj.Property2 ("MK:UDF:APPLIESTO").HasValue)
			{
				LastErrorCode = ErrorCode.MissingSchemaAppliesTo;
				return false;
			}

			if (string.IsNullOrEmpty (((IMultiValue)udfDefObj).Property<IStringValue> ("MK:UDF:NAME").Value))
			{
				LastErrorCode = ErrorCode.MissingSchemaName;
				return false;
			}
		}
		else if (!udfDefObj.Key.HasValue)
		{
			LastErrorCode = ErrorCode.InvalidKey;
			return false;
		}

		// ensure appliesTo holds at least one value
		if (udfDefObj.HasProperty ("MK:UDF:APPLIESTO")
			&& ((IMultiValue)udfDefObj).Property<AppliesToEnum> ("MK:UDF:APPLIESTO").Count < 1)
		{
			// Holds for new and existing records alike: an applies-to property that is present but
			// has zero entries is rejected. An absent property on an existing record passes.
			LastErrorCode = ErrorCode.InvalidSchemaAppliesTo;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Each IsStyleKind check compares the data type that UdfDefinitionRecord.GetDataType extracts
	/// from the row's StyleId with a fixed value, 3 here. udfDefObj is not read.
	/// </summary>
	internal bool IsStyleKindThree (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj)
	{
		if (UdfDefinitionRecord.GetDataType (Convert.ToUInt32 (recUdf.StyleId)) != 3)
			return false;
		return true;
	}

	internal bool IsStyleKindTwo (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj)
	{
		if (UdfDefinitionRecord.GetDataType (Convert.ToUInt32 (recUdf.StyleId)) != 2)
			return false;
		return true;
	}

	internal bool IsStyleKindOne (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj)
	{
		if (UdfDefinitionRecord.GetDataType (Convert.ToUInt32 (recUdf.StyleId)) != 1)
			return false;
		return true;
	}

	/// <summary>
	/// Needs data type 3 and the URL flag from HasUrlFlag. Any row that passes here also passes
	/// IsStyleKindThree, which is why the single-object Update tests this kind first.
	/// </summary>
	internal bool IsStyleKindThreeFlagged (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj)
	{
		var UdfType = UdfDefinitionRecord.GetDataType (Convert.ToUInt32 (recUdf.StyleId));
		if ((UdfType != 3)
			|| !UdfDefinitionRecord.HasUrlFlag (Convert.ToUInt32 (recUdf.StyleId)))
			return false;

		return true;
	}

	internal bool IsStyleKindZero (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj)
	{
		if (UdfDefinitionRecord.GetDataType (Convert.ToUInt32 (recUdf.StyleId)) != 0)
			return false;
		return true;
	}

	/// <summary>
	/// Maps the style string to one helper: "text" to kind three, "abs" to kind two, "perc" to kind
	/// one, "money" to kind three flagged and "date" to kind zero. An unmatched string, or a helper
	/// whose filled row has a different data type, leaves created false. The method then returns
	/// InvalidSchemaType before Commit, so nothing is kept.
	/// </summary>
	public bool Create (IMetadataObject o)
	{
		LastErrorCode = ErrorCode.Unknown2;

		if (!AllowCreate ())
			return false;

		if (!ValidateMetadata (o, true))
			return false;

		var recUdf = new UdfDefinitionEditor.UdfDefinitionRow ();
		// ValidateMetadata checks "MK:UDF:TYPE" but not this "#STYLE" property; a value that
		// matches none of the five strings below falls through with created still false.
		string StyleUdfType = ((IMultiValue)o).Property<IStringValue> ("MK:UDF:TYPE#STYLE").Value;
		bool created = false;

		// The lock is keyed on this class's full name. It is taken before the transaction starts
		// and released only after the transaction is disposed, so the insert and the commit both
		// happen under it.
		using (new ProcessLock (Connection, this.GetType ().FullName))
		{
			using (var createUdfTranaction = Connection.BeginTransaction ())
			{
				if (ModelHelpers.SysString.Equals (StyleUdfType, "text"))
					created = CreateStyleKindThree (recUdf, o, Crud, createUdfTranaction);
				else if (ModelHelpers.SysString.Equals (StyleUdfType, "abs"))
					created = CreateStyleKindTwo (recUdf, o, Crud, createUdfTranaction);
				else if (ModelHelpers.SysString.Equals (StyleUdfType, "perc"))
					created = CreateStyleKindOne (recUdf, o, Crud, createUdfTranaction);
				else if (ModelHelpers.SysString.Equals (StyleUdfType, "money"))
					created = CreateStyleKindThreeFlagged (recUdf, o, Crud, createUdfTranaction);
				else if (ModelHelpers.SysString.Equals (StyleUdfType, "date"))
					created = CreateStyleKindZero (recUdf, o, Crud, createUdfTranaction);
				if (!created)
				{
					LastErrorCode = ErrorCode.InvalidSchemaType;
					return false;
				}

				createUdfTranaction.Commit ();
			}
		}

		// The key is built only after Commit, from the ClientType and TypeId the row holds once
		// the insert has run. See BuildRecordKey for its shape.
		o.Key.Assign (BuildRecordKey (recUdf));

		LastErrorCode = ErrorCode.Ok;
		return created;
	}

	/// <summary>
	/// Create a UDF type definition record
	/// </summary>
	/// <param name="transaction">Transaction is not committed by this method</param>
	internal bool CreateStyleKindThree (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj,
									UdfDefinitionEditor crud, SqlTransaction transaction)
	{
		// The command is disposed when this block ends, but the transaction stays open for Create
		// to commit or drop.
		using (var createCommand = new SqlCommand ("", Connection, transaction))
		{
			#region Core crud operations for create on base record

			// Binds crud to this command before the row is filled, so the insert below runs on the
			// caller's connection and transaction.
			crud.UseCommand (createCommand);
			crud.BuildSelectQuery ();
			SaveStyleKindThree (recUdf, udfDefObj, crud, transaction);

			#endregion

			// The kind check runs after the Save step, so it reads StyleId as that step left it.
			// On a mismatch nothing is inserted and false goes back to Create.
			if (!IsStyleKindThree (recUdf, udfDefObj))
				return false;

			#region UDF specific crud operations on create

			crud.ExecuteInsert (recUdf, transaction);

			#endregion
		}
		return true;
	}

	/// <summary>
	/// Create a UDF type definition record
	/// </summary>
	/// <param name="transaction">Transaction is not committed by this method</param>
	internal bool CreateStyleKindTwo (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj,
									UdfDefinitionEditor crud, SqlTransaction transaction)
	{
		using (var createCommand = new SqlCommand ("", Connection, transaction))
		{
			#region Core crud operations for create on base record

			crud.UseCommand (createCommand);
			crud.BuildSelectQuery ();
			SaveStyleKindTwo (recUdf, udfDefObj, crud, transaction);

			#endregion

			// Same order as the kind three helper: fill the row, check the data type, and insert
			// only on a match.
			if (!IsStyleKindTwo (recUdf, udfDefObj))
				return false;

			#region UDF specific crud operations for create

			crud.ExecuteInsert (recUdf, transaction);

			#endregion
		}
		return true;
	}

	/// <summary>
	/// Create a UDF type definition record
	/// </summary>
	/// <param name="transaction">Transaction is not committed by this method</param>
	internal bool CreateStyleKindOne (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj,
									UdfDefinitionEditor crud, SqlTransaction transaction)
	{
		using (var createCommand = new SqlCommand ("", Connection, transaction))
		{
			#region Core crud operations for create on base record

			crud.UseCommand (createCommand);
			crud.BuildSelectQuery ();
			SaveStyleKindOne (recUdf, udfDefObj, crud, transaction);

			#endregion

			// A row whose data type is not 1 after filling is refused here without an insert.
			if (!IsStyleKindOne (recUdf, udfDefObj))
				return false;

			#region UDF specific crud operations for create

			crud.ExecuteInsert (recUdf, transaction);

			#endregion
		}

		return true;
	}

	/// <summary>
	/// Create a UDF type definition record
	/// </summary>
	/// <param name="transaction">Transaction is not committed by this method</param>
	internal bool CreateStyleKindThreeFlagged (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj,
									UdfDefinitionEditor crud, SqlTransaction transaction)
	{
		using (var createCommand = new SqlCommand ("", Connection, transaction))
		{
			#region Core crud operations for create on base record

			crud.UseCommand (createCommand);
			crud.BuildSelectQuery ();
			SaveStyleKindThreeFlagged (recUdf, udfDefObj, crud, transaction);

			#endregion

			// Passes only if the filled row has data type 3 and the URL flag; a row of plain kind
			// three is refused here.
			if (!IsStyleKindThreeFlagged (recUdf, udfDefObj))
				return false;

			#region UDF specific crud operations for create

			crud.ExecuteInsert (recUdf, transaction);

			#endregion
		}
		return true;
	}

	/// <summary>
	/// Create a UDF type definition record
	/// </summary>
	/// <param name="transaction">Transaction is not committed by this method</param>
	internal bool CreateStyleKindZero (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj,
									UdfDefinitionEditor crud, SqlTransaction transaction)
	{
		using (var createCommand = new SqlCommand ("", Connection, transaction))
		{
			#region Core crud operations for create on base record

			crud.UseCommand (createCommand);
			crud.BuildSelectQuery ();
			SaveStyleKindZero (recUdf, udfDefObj, crud, transaction);

			#endregion

			// A row whose data type is not 0 after filling is refused here without an insert.
			if (!IsStyleKindZero (recUdf, udfDefObj))
				return false;

			#region UDF specific crud operations on create

			crud.ExecuteInsert (recUdf, transaction);

			#endregion
		}
		return true;
	}

	/// <summary>
	/// Each Save helper runs in the same order: the editor's style default for the kind, then the
	/// shared properties, then the kind's attribute setter. The setter reads StyleId as the earlier
	/// steps left it and writes it back.
	/// </summary>
	internal void SaveStyleKindThree (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj,
									UdfDefinitionEditor crud, SqlTransaction transaction)
	{
		crud.ApplyCaptionStyle (recUdf, transaction);
		ApplyCommonProperties (recUdf, udfDefObj);
		// The attributes property is read unconditionally here, whereas UpdateStyleKindThree first
		// checks HasProperty.
		ApplyStyleAttributes (recUdf, ((IMultiValue)udfDefObj).Property<Attributes> ("MK:UDF:ATTR"));
	}

	internal void SaveStyleKindTwo (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj,
									UdfDefinitionEditor crud, SqlTransaction transaction)
	{
		crud.ApplyLabelStyle (recUdf, transaction);
		ApplyCommonProperties (recUdf, udfDefObj);
		ApplyStyleLevel (recUdf, ((IMultiValue)udfDefObj).Property<Attributes> ("MK:UDF:ATTR"));
	}

	internal void SaveStyleKindOne (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj,
									UdfDefinitionEditor crud, SqlTransaction transaction)
	{
		crud.ApplyValueStyle (recUdf, transaction);
		ApplyCommonProperties (recUdf, udfDefObj);
		ApplyStyleNone (recUdf, ((IMultiValue)udfDefObj).Property<Attributes> ("MK:UDF:ATTR"));
	}

	/// <summary>
	/// Has no attribute step, so any "MK:UDF:ATTR" values on the object are not applied for this
	/// kind.
	/// </summary>
	internal void SaveStyleKindThreeFlagged (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj,
									UdfDefinitionEditor crud, SqlTransaction transaction)
	{
		crud.ApplyHeaderStyle (recUdf, transaction);
		ApplyCommonProperties (recUdf, udfDefObj);
	}

	internal void SaveStyleKindZero (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj,
									UdfDefinitionEditor crud, SqlTransaction transaction)
	{
		crud.ApplyGroupStyle (recUdf, transaction);
		ApplyCommonProperties (recUdf, udfDefObj);
		ApplyStyleFlag (recUdf, ((IMultiValue)udfDefObj).Property<Attributes> ("MK:UDF:ATTR"));
	}

	#endregion

	#region Read

	/// <summary>
	/// Throws NotSupportedException for any arguments.
	/// </summary>
	public IMetadataObject Read (MetadataSchema schema, IScope scope, MxKey key)
	{
		throw new NotSupportedException ();
	}

	#endregion

	#region Update

	#region StringEnum Items operations

	/// <summary>
	/// Get list of all UDF Type code item records from a particular Entity and UDF Type code
	/// </summary>
	/// <param name="udfTypeCode"></param>
	/// <returns></returns>
	internal IEnumerable<UdfDefinitionEditor.UdfDefinitionRow> QueryRecordsByType (int udfTypeCode, SqlConnection conn, SqlTransaction transaction)
	{
		// Returns every row whose type field equals udfTypeCode, ordered by two further fields.
		// The dictionary Update relies on this order: it treats the first row as the parent and
		// the last row's CodeId as the highest in use.
		using (var readCmd = new SqlCommand ("", conn, transaction))
		{
			#region Core crud operations for read on base record

			Crud.UseCommand (readCmd);

			#endregion

			// The clause templates and field names come from the string table; only the field
			// names and the integer type code are substituted in.
			var WhereClause = string.Format (StringTableLoader.GetString (160337),
									Crud.FindOrAddField (StringTableLoader.GetString (47860)).Name,
									udfTypeCode);

			var OrderByClause = string.Format (StringTableLoader.GetString (192492),
									Crud.FindOrAddField (StringTableLoader.GetString (47823)).Name,
									Crud.FindOrAddField (StringTableLoader.GetString (98920)).Name);


			return Crud.ReadRecords (WhereClause, OrderByClause);
		}
	}

	/// <summary>
	/// add UDF code items records on transaction
	/// </summary>
	/// <param name="transaction"></param>
	protected void InsertRecords (List<UdfDefinitionEditor.UdfDefinitionRow> insertRecords, SqlTransaction transaction)
	{
		// An empty list returns without creating a command. Otherwise one command serves every
		// insert in the list.
		if (insertRecords.Count () > 0)
		{
			using (var batchCommand = new SqlCommand ("", Connection, transaction))
			{
				#region build shared sql command object
				Crud.UseCommand (batchCommand);
				Crud.BuildSelectQuery ();
				#endregion

				foreach (var recItem in insertRecords)
				{
					Crud.ExecuteInsert (recItem, transaction);
				}
			}
		}
	}

	/// <summary>
	/// Every row in items is inserted, including any the caller added beforehand. Code ids continue
	/// from codeId, each new row getting one more than the one before, so a start of 7 with three
	/// client items gives 8, 9 and 10. TypeId and ClientType come from the parent row, so the new
	/// items belong to the same definition.
	/// </summary>
	protected void BuildItemRecords (List<UdfDefinitionEditor.UdfDefinitionRow> items,
											IEnumerable<StringItem2> newUdfItems,
											object typeId,
											object clientType,
											int codeId,
											SqlTransaction transaction)
	{
		foreach (var newItem in newUdfItems)
		{
			var udfRecord = new UdfDefinitionEditor.UdfDefinitionRow ();
			// Defaults go on first, so MapItemToRecord overwrites only the fields the item sets.
			// MapItemToRecord throws when the item has no non-blank value.
			Crud.ApplyDefaultStyle (udfRecord);
			udfRecord.CodeId = ++codeId;
			udfRecord.TypeId = typeId;
			udfRecord.ClientType = clientType;

			MapItemToRecord (newItem, udfRecord);
			items.Add (udfRecord);

		}
		InsertRecords (items, transaction);
	}

	protected void UpdateItemRecords (IEnumerable<UdfDefinitionEditor.UdfDefinitionRow> updateRecords, IEnumerable<StringItem2> newUdfItems, SqlTransaction transaction)
	{
		// Each stored row is paired with the client item whose key text equals the row's CodeId.
		// First throws if none matches, so Update passes only rows whose code ids came from the
		// client keys.
		if (updateRecords.Any ())
		{
			using (var batchCommand = new SqlCommand ("", Connection, transaction))
			{
				var sbUpd = new StringBuilder (1024);

				#region build shared sql command object
				Crud.UseCommand (batchCommand);
				#endregion

				foreach (var recItem in updateRecords)
				{
					// The client values go onto a clone, so the untouched row can serve as the
					// before image for the change comparison.
					var updRecItem = recItem.Clone ();
					sbUpd.Clear ();
					var newItem = newUdfItems.Where (c => c.Key != null && c.Key.Value == recItem.CodeId.ToString ()).First ();
					MapItemToRecord (newItem, updRecItem);
					// Don't bother the storage engine if there's nothing to update really
					if (Crud.TryAppendChangedColumns (sbUpd, (object[])updRecItem, (object[])recItem, null))
					{
						// The statement targets a single row by its RecordId, not by its code id.
						var UpdateWhereClause = string.Format (StringTableLoader.GetString (93424),
														Crud.FindOrAddField (StringTableLoader.GetString (33363)).Name,
														recItem.RecordId);

						Crud.AppendTableHeader (sbUpd);
						Crud.AppendBlock2 (sbUpd, UpdateWhereClause);

						batchCommand.CommandText = sbUpd.ToString ();
						batchCommand.ExecuteNonQuery ();
					}
					// The stored row is also brought up to date, because the replace branch of
					// Update passes these same rows to RefreshItemList afterwards.
					MapItemToRecord (newItem, recItem);
				}
			}
		}
	}

	/// <summary>
	/// Delete the code item records of a UDF type whose code ids are in the list
	/// </summary>
	/// <param name="typeId"></param>
	/// <param name="codeIds"></param>
	/// <param name="transaction"></param>
	protected void DeleteListMemberships (int typeId, List<int> codeIds, SqlTransaction transaction)
	{
		// An empty list skips the statement. The ids are joined with commas into the template next
		// to the type field and value, so [3, 5] becomes "3,5".
		if (codeIds.Count () > 0)
		{
			using (var deleteCommand = new SqlCommand ("", Connection, transaction))
			{
				string sqlDelete = string.Empty;

				#region build shared sql command object
				Crud.UseCommand (deleteCommand);
				#endregion

				sqlDelete = string.Format (StringTableLoader.GetString (192497),
											Crud.FindOrAddField (StringTableLoader.GetString (47860)).Name, typeId,
											Crud.FindOrAddField (StringTableLoader.GetString (98920)).Name, string.Join (",", codeIds));

				Crud.ExecuteScript (sqlDelete);
			}
		}
	}

	/// <summary>
	/// Rebuild the items of a string enum field from code item records
	/// </summary>
	/// <param name="field"></param>
	/// <param name="records"></param>
	protected void RefreshItemList (StringEnumField2 field, IEnumerable<UdfDefinitionEditor.UdfDefinitionRow> records)
	{
		// The field is cleared first, so afterwards it holds exactly the given rows, in their
		// order. The item value and a second string property are both set from Description, and
		// Inactive becomes true for any non-zero value. Requestor and custom sort are copied only
		// when the row holds something other than SecureRecordBase.DbNullValue.
		field.Clear ();
		foreach (var record in records)
		{
			var item = field.Schema.Item.CreateObject<StringItem2> ();
			item.Property<StringItemKey> (StringTableLoader.GetString (16533)).TryParse (record.CodeId.ToString ());
			item.Property<StringValue> ("MK:UDF:ITEM:VALUE").Value = record.Description.ToString ();
			item.Property<StringValue> (StringTableLoader.GetString (16462)).Value = record.Description.ToString ();
			item.Property<BooleanFieldValue> (StringTableLoader.GetString (29691)).Value = Convert.ToInt16 (record.Inactive) != 0;
			item.Property<UidKey> (StringTableLoader.GetString (17705)).Assign (record.CreatorId.ToString ());

			var createDate = item.Property<IDateTimeValue> (StringTableLoader.GetString (17713));
			// CreateDate is turned into text and parsed back as an ISO date using the date-time
			// context of the property's schema.
			createDate.ParseIso (record.CreateDate.ToString (), createDate.Schema.DateTimeContext);

			if (record.RequestorId != SecureRecordBase.DbNullValue)
				item.Property<UidKey> (StringTableLoader.GetString (29687)).Assign (record.RequestorId.ToString ());

			if (record.CustomSort != SecureRecordBase.DbNullValue)
				item.Property<StringValue> (StringTableLoader.GetString (29677)).Value = record.CustomSort.ToString ();

			field.Add (item);
		}
	}

	/// <summary>
	/// Add other fields of 'MK:UDF:ITEM' like description, requestor, customsort etc assuming string item already had valid Code ID 
	/// </summary>
	/// <param name="item"></param>
	/// <param name="record"></param>
	internal void MapItemToRecord (StringItem2 item, UdfDefinitionEditor.UdfDefinitionRow record)
	{
		// A missing or whitespace-only value throws instead of returning false. Inside Update the
		// exception leaves the transaction uncommitted, so it is rolled back on dispose.
		if (!item.HasPropertyValue ("MK:UDF:ITEM:VALUE")
			|| string.IsNullOrWhiteSpace (item.Property<StringValue> ("MK:UDF:ITEM:VALUE").Value))
			throw new MxValidationException (item.Schema, ErrorCode.MissingUDFItemValue);

		// description is "value"
		record.Description = item.Property<StringValue> ("MK:UDF:ITEM:VALUE").Value;

		// add optional attributes IF those are set
		if (item.HasProperty (StringTableLoader.GetString (29677)))
		{
			// A sort property with no value clears the column to DbNullValue; a present value goes
			// through StringEnumSchema2.GetSortValue before it is stored.
			if (item.HasPropertyValue (StringTableLoader.GetString (29677)))
			{
				var nSortValue = StringEnumSchema2.GetSortValue (item.Property<StringValue> (StringTableLoader.GetString (29677)).Value);
				record.CustomSort = nSortValue;
			}
			else
				record.CustomSort = SecureRecordBase.DbNullValue;
		}

		// Requestor and creator are written only when they carry a value, so an unset property
		// leaves the stored id alone. A current-user expression stores the logged-on user's id.
		if (item.HasPropertyValue (StringTableLoader.GetString (29687)))
		{
			InvokeWithUid (item.Property<UidKey> (StringTableLoader.GetString (29687)),
									(requestorId) => record.RequestorId = requestorId);
		}

		if (item.HasPropertyValue (StringTableLoader.GetString (17705)))
		{
			InvokeWithUid (item.Property<UidKey> (StringTableLoader.GetString (17705)),
				(creatorId) => record.CreatorId = creatorId);
		}

		// The create date is applied whenever the property exists; when it has no value,
		// InvokeWithDateTime writes DbNullValue.
		if (item.HasProperty (StringTableLoader.GetString (17713)))
		{
			ApplyCreateDate (item.Property<IDateTimeValue> (StringTableLoader.GetString (17713)), record);
		}

		if (item.HasPropertyValue (StringTableLoader.GetString (29691)))
		{
			record.Inactive = Convert.ToInt16 (item.Property<BooleanFieldValue> (StringTableLoader.GetString (29691)).Value);
		}
	}


	/// <summary>
	/// Handles each definition's code item rows against the client list for that type code, all in
	/// one transaction. A failure on any entry returns before Commit, so entries already handled
	/// are rolled back too. The options are tested in the order append, remove, modify, so only the
	/// first one set applies; with none set, the client list replaces the stored one.
	/// </summary>
	public bool Update (IDictionary<int, StringEnumField2> items, UdfDefinitionAccessOptions options)
	{
		LastErrorCode = ErrorCode.Unknown2;

		using (new ProcessLock (Connection, this.GetType ().FullName))
		{
			using (var transaction = Connection.BeginTransaction ())
			{
				foreach (var item in items)
				{
					#region Get all code items for a UDF Code

					// The dictionary keys are type codes. The rows come back with the parent first
					// and the highest code id last.
					var allBaseRecords = QueryRecordsByType (item.Key, Connection, transaction).ToList ();

					if (allBaseRecords.Count () == 0)
					{
						LastErrorCode = ErrorCode.ObjectNotFound;
						return false;
					}

					#endregion

					#region We track the processing of parent base record as well so we know if UDF is a string / enumstring or object

					var parentRecord = allBaseRecords.FirstOrDefault ();

					// The first row must have TableId 1; otherwise the type counts as not found,
					// the same as an empty result.
					if ((parentRecord == null)
						|| (Convert.ToInt32 (parentRecord.TableId) != 1))
					{
						LastErrorCode = ErrorCode.ObjectNotFound;
						return false;
					}


					if (!AllowUpdate (parentRecord))
						return false;

					#endregion

					#region Examine 1st 'common' item's Code ID's for update Create / Modify / Delete

					// Only rows with TableId 2 are treated as code items. updatedItems holds the
					// client keys as integers and leaves keyless items out; a key that is not
					// numeric makes Convert.ToInt32 throw.
					var allCodeItemRecords = allBaseRecords.Where (rec => Convert.ToInt32 (rec.TableId) == 2).ToList ();
					var updatedItems = item.Value.Where (c => c.Key != null).Select (c => Convert.ToInt32 (c.Key.Value)).ToList ();
					var allCodeItemPositiveNumericIds = allCodeItemRecords.Select (rec => Convert.ToInt32 (rec.CodeId)).ToList ();
					var insertRecords = new List<UdfDefinitionEditor.UdfDefinitionRow> ();

					if (options.AppendToList)
					{
						// if even one Code ID match is found return error since it can't be an insert
						var delRecords = allCodeItemRecords.Where (rec => updatedItems.Exists (c => c == Convert.ToInt32 (rec.CodeId))).ToList ();
						// Appending refuses the whole batch if any client key already exists among
						// the stored code ids.
						if (delRecords.Count () > 0)
						{
							LastErrorCode = ErrorCode.InvalidKey;
							return false;
						}
						// The next code id counts on from the last row of the ordered result.
						// Every client item is inserted with a fresh id, whatever key it carried,
						// and the field is then rebuilt from the inserted rows only, so its keys
						// become the new code ids.
						var maxCodeId = Convert.ToInt32 (allBaseRecords.Last ().CodeId);
						BuildItemRecords (insertRecords, item.Value, parentRecord.TypeId, parentRecord.ClientType, maxCodeId, transaction);
						RefreshItemList (item.Value, insertRecords);
					}
					else if (options.RemoveFromList)
					{
						// Only keys that exist are deleted; unknown client keys are ignored rather
						// than reported.
						var codeIds = allCodeItemPositiveNumericIds.Intersect (updatedItems).ToList ();
						DeleteListMemberships (item.Key, codeIds, transaction);
					}
					else if (options.ModifyList)
					{
						// trying to modify items which are not there is unacceptable so return error
						foreach (var codeId in updatedItems)
						{
							// Modifying requires every client key to exist. One unknown key fails
							// the batch with ObjectNotFound before any row of this entry changes.
							if (!allCodeItemPositiveNumericIds.Contains (codeId))
							{
								LastErrorCode = ErrorCode.ObjectNotFound;
								return false;
							}
						}

						var updateRecordsAtClientItemsOnly = allCodeItemRecords.Where (rec => updatedItems.Exists (c => c == Convert.ToInt32 (rec.CodeId))).ToList ();
						UpdateItemRecords (updateRecordsAtClientItemsOnly, item.Value, transaction);
					}
					else
					{
						// Replace mode updates matched rows, deletes stored code ids missing from
						// the client list, and inserts keyless items plus items with unknown keys.
						// Example: stored ids 1, 2 and 3, and client items keyed 2 and 5 plus one
						// keyless. Row 2 is updated, rows 1 and 3 are deleted, and the other two
						// items are inserted as 4 and 5 in client order.
						var updateRecordsAtClientItemsOnly = allCodeItemRecords.Where (rec => updatedItems.Exists (c => c == Convert.ToInt32 (rec.CodeId))).ToList ();
						UpdateItemRecords (updateRecordsAtClientItemsOnly, item.Value, transaction);

						var codeIds = allCodeItemPositiveNumericIds.Except (updatedItems).ToList ();
						DeleteListMemberships (item.Key, codeIds, transaction);

						// add the rest of items to list
						var maxCodeIdRemaining = Convert.ToInt32 (allBaseRecords.Last ().CodeId);
						var newRecords = updatedItems.Except (allCodeItemPositiveNumericIds).ToList ();
						var newItems = item.Value.Where (rec => rec.Key == null || newRecords.Contains (Convert.ToInt32 (rec.Key.Value)));
						BuildItemRecords (insertRecords, newItems, parentRecord.TypeId, parentRecord.ClientType, maxCodeIdRemaining, transaction);

						var modifyAndAddNewRecords = new List<UdfDefinitionEditor.UdfDefinitionRow> ();
						modifyAndAddNewRecords.AddRange (updateRecordsAtClientItemsOnly);
						modifyAndAddNewRecords.AddRange (insertRecords);

						// The client field is rebuilt from the updated rows followed by the
						// inserted ones, so its keys match what is now stored.
						RefreshItemList (item.Value, modifyAndAddNewRecords);
					}
					#endregion
				}

				transaction.Commit ();
			}
		}

		LastErrorCode = ErrorCode.Ok;
		return true;
	}
	#endregion

	#region UDF 'Placeholder' metadata object Updates

	/// <summary>
	/// Update a UDF record
	/// </summary>
	/// <param name="o"></param>
	/// <returns></returns>
	public bool Update (IMetadataObject o)
	{
		// Updates one definition row, found by the type id decoded from the object's key. The
		// stored kind decides which helper runs. The object's style string must be empty or name
		// that same kind, so the kind cannot change here. Only changed columns are written. When
		// nothing differs, the transaction is left uncommitted and the method returns false with
		// LastErrorCode Ok, which keeps a no-change result apart from a failure.
		LastErrorCode = ErrorCode.Unknown2;

		if (!ValidateMetadata (o, false))
			return false;

		// Write udf definition
		using (new ProcessLock (Connection, this.GetType ().FullName))
		{
			using (var createUdfTranaction = Connection.BeginTransaction ())
			{
				using (var createCommand = new SqlCommand ("", Connection, createUdfTranaction))
				{
					#region build shared sql command object
					Crud.UseCommand (createCommand);
					#endregion

					StringBuilder sbUpd = new StringBuilder (1024);

					#region Get UDF type definition record for the key to be updated
					// This clause selects the row here and later also filters the update
					// statement.
					var sqlUdfTypeIdAndStyle = string.Format (StringTableLoader.GetString (160659),
																Crud.FindOrAddField (StringTableLoader.GetString (47860)).Name,
																UdfDefinitionRecord.Code2TypeId (o.Key.Value),
																Crud.FindOrAddField (StringTableLoader.GetString (47823)).Name);

					var OrderByClause = string.Format (StringTableLoader.GetString (160683),
																Crud.FindOrAddField (StringTableLoader.GetString (47860)).Name,
																Crud.FindOrAddField (StringTableLoader.GetString (47823)).Name,
																Crud.FindOrAddField (StringTableLoader.GetString (98920)).Name);

					// If several rows match, the first in the given order is used.
					var updRecord = Crud.ReadRecords (sqlUdfTypeIdAndStyle, OrderByClause).FirstOrDefault ();

					if (updRecord == null)
					{
						LastErrorCode = ErrorCode.ObjectNotFound;
						return false;
					}

					if (!AllowUpdate (updRecord))
						return false;

					// The helpers write into this clone while updRecord keeps the stored values;
					// the two are compared afterwards to find the changed columns.
					var origRecord = updRecord.Clone ();

					#endregion

					var StyleUdfType = ((IMultiValue)o).Property<IStringValue> ("MK:UDF:TYPE#STYLE").Value;
					bool success = false;
					// The flagged kind is tested before plain kind three because a flagged row
					// also has data type 3. Example: a stored flagged row with style string "text"
					// reaches only this branch, success stays false, and the result is
					// InvalidSchemaType.
					if (IsStyleKindThreeFlagged (updRecord, o))
					{
						if (string.IsNullOrEmpty (StyleUdfType) ||
							ModelHelpers.SysString.Equals (StyleUdfType, "money"))
							success = UpdateStyleKindThreeFlagged (origRecord, o);
					}
					else if (IsStyleKindThree (updRecord, o))
					{
						if (string.IsNullOrEmpty (StyleUdfType) ||
							ModelHelpers.SysString.Equals (StyleUdfType, "text"))
							success = UpdateStyleKindThree (origRecord, o);
					}
					else if (IsStyleKindTwo (updRecord, o))
					{
						if (string.IsNullOrEmpty (StyleUdfType) ||
							ModelHelpers.SysString.Equals (StyleUdfType, "abs"))
							success = UpdateStyleKindTwo (origRecord, o);
					}
					else if (IsStyleKindOne (updRecord, o))
					{
						if (string.IsNullOrEmpty (StyleUdfType) ||
							ModelHelpers.SysString.Equals (StyleUdfType, "perc"))
							success = UpdateStyleKindOne (origRecord, o);
					}
					else if (IsStyleKindZero (updRecord, o))
					{
						if (string.IsNullOrEmpty (StyleUdfType) ||
							ModelHelpers.SysString.Equals (StyleUdfType, "date"))
							success = UpdateStyleKindZero (origRecord, o);
					}
					if (!success)
					{
						LastErrorCode = ErrorCode.InvalidSchemaType;
						return false;
					}

					// The argument order matches UpdateItemRecords: the changed copy first, the
					// stored row second.
					if (Crud.TryAppendChangedColumns (sbUpd, (object[])origRecord, (object[])updRecord, null))
					{
						#region build up sql command object

						Crud.AppendTableHeader (sbUpd);
						Crud.AppendBlock2 (sbUpd, sqlUdfTypeIdAndStyle);

						#endregion

						createCommand.CommandText = sbUpd.ToString ();
						createCommand.ExecuteNonQuery ();
						createUdfTranaction.Commit ();
					}
					else
					{
						LastErrorCode = ErrorCode.Ok;
						return false;
					}
				}
			}
		}

		LastErrorCode = ErrorCode.Ok;
		return true;
	}

	/// <summary>
	/// Update UDF type definition field from a generic object
	/// </summary>
	/// <param name="recUdf"></param>
	/// <param name="udfDefObj"></param>
	internal bool UpdateStyleKindThree (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj)
	{
		ApplyCommonProperties (recUdf, udfDefObj);

		// Unlike the Create path, the attribute setter runs only when the object has the
		// attributes property, so an update that omits it keeps the stored style attributes.
		if (udfDefObj.HasProperty ("MK:UDF:ATTR"))
		{
			ApplyStyleAttributes (recUdf, ((IMultiValue)udfDefObj).Property<Attributes> ("MK:UDF:ATTR"));
		}
		return true;
	}

	/// <summary>
	/// Update UDF type definition field from a generic object
	/// </summary>
	/// <param name="recUdf"></param>
	/// <param name="udfDefObj"></param>
	internal bool UpdateStyleKindTwo (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj)
	{
		ApplyCommonProperties (recUdf, udfDefObj);

		if (udfDefObj.HasProperty ("MK:UDF:ATTR"))
		{
			ApplyStyleLevel (recUdf, ((IMultiValue)udfDefObj).Property<Attributes> ("MK:UDF:ATTR"));
		}
		return true;
	}

	/// <summary>
	/// Update UDF type definition field from a generic object
	/// </summary>
	/// <param name="recUdf"></param>
	/// <param name="udfDefObj"></param>
	internal bool UpdateStyleKindOne (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj)
	{
		ApplyCommonProperties (recUdf, udfDefObj);

		if (udfDefObj.HasProperty ("MK:UDF:ATTR"))
		{
			ApplyStyleNone (recUdf, ((IMultiValue)udfDefObj).Property<Attributes> ("MK:UDF:ATTR"));
		}

		return true;
	}

	/// <summary>
	/// Update UDF type definition field from a generic object
	/// </summary>
	/// <param name="recUdf"></param>
	/// <param name="udfDefObj"></param>
	internal bool UpdateStyleKindThreeFlagged (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj)
	{
		// Only the shared properties apply to this kind; attributes are not read.
		ApplyCommonProperties (recUdf, udfDefObj);

		return true;
	}

	/// <summary>
	/// Update UDF type definition field from a generic object
	/// </summary>
	/// <param name="recUdf"></param>
	/// <param name="udfDefObj"></param>
	internal bool UpdateStyleKindZero (UdfDefinitionEditor.UdfDefinitionRow recUdf, IMetadataObject udfDefObj)
	{
		ApplyCommonProperties (recUdf, udfDefObj);

		// if attrs exist update specific values
		if (udfDefObj.HasProperty ("MK:UDF:ATTR"))
		{
			ApplyStyleFlag (recUdf, ((IMultiValue)udfDefObj).Property<Attributes> ("MK:UDF:ATTR"));
		}
		return true;
	}
	#endregion

	#endregion

	#region Delete

	/// <summary>
	/// Delete a UDF record
	/// </summary>
	/// <param name="o"></param>
	/// <returns></returns>
	public bool Delete (IMetadataObject o)
	{
		// Removes every row whose type field equals the type id decoded from the key. This is the
		// same filter QueryRecordsByType uses, so the parent and its code item rows go in one
		// statement. The affected row count is not read, so a key that matches no rows still
		// returns true.
		LastErrorCode = ErrorCode.Unknown2;

		if (!AllowDelete ())
			return false;

		if (!o.Key.HasValue)
		{
			LastErrorCode = ErrorCode.InvalidKey;
			return false;
		}

		using (new ProcessLock (Connection, this.GetType ().FullName))
		{
			using (var delUdfTranaction = Connection.BeginTransaction ())
			{
				using (var deleteCommand = new SqlCommand ("", Connection, delUdfTranaction))
				{
					var sbDel = new StringBuilder (1024);

					#region build shared sql command object
					Crud.AppendAlias (sbDel);
					Crud.AppendTableHeader (sbDel);
					#endregion

					// The template and field are the same ones QueryRecordsByType uses, filled
					// with the type id instead of a type code argument.
					var UpdateWhereClause = string.Format (StringTableLoader.GetString (160337),
									Crud.FindOrAddField (StringTableLoader.GetString (47860)).Name,
									UdfDefinitionRecord.Code2TypeId (o.Key.Value));

					Crud.AppendBlock2 (sbDel, UpdateWhereClause);

					deleteCommand.CommandText = sbDel.ToString ();
					deleteCommand.ExecuteNonQuery ();
					delUdfTranaction.Commit ();
				}
			}
		}
		LastErrorCode = ErrorCode.Ok;
		return true;
	}
	#endregion

	#region Attribute Mass assignment

	/// <summary>
	/// Fields that are common to Base Record for all UDFs and can be changed
	/// </summary>
	/// <param name="rec"></param>
	/// <param name="udfDefObj"></param>
	internal bool ApplyCommonProperties (UdfDefinitionEditor.UdfDefinitionRow rec, IMetadataObject udfDefObj)
	{
		// Update AppliesTo
		if (udfDefObj.HasProperty ("MK:UDF:APPLIESTO"))
		{
			// Each property is applied only when the object has it, so an update can change just a
			// subset of columns. An applies-to that maps to an invalid client type returns false
			// here and skips every later property.
			if (!ApplyClientType (((IMultiValue)udfDefObj).Property<AppliesToEnum> (StringTableLoader.GetString (57562)), rec))
				return false;
		}

		// Update Name
		if (udfDefObj.HasProperty (StringTableLoader.GetString (17891)))
		{
			rec.Description = ((IMultiValue)udfDefObj).Property<IStringValue> ("MK:UDF:NAME").Value;
		}

		// Update Requestor
		if (udfDefObj.HasProperty (StringTableLoader.GetString (29687)))
		{
			ApplyRequestorId (((IMultiValue)udfDefObj).Property<UidKey> (StringTableLoader.GetString (29687)), rec);
		}

		// Update Access
		if (udfDefObj.HasProperty ("SEC:ACCESS.LEVEL"))
		{
			ApplySecurityAccess (((IMultiValue)udfDefObj).Property<ISecAccess2Lvl> ("SEC:ACCESS.LEVEL"), rec);
		}

		// Update Folder Id
		if (udfDefObj.HasProperty ("CORE:IN.FOLDER"))
		{
			ApplyFolderCode (((IMultiValue)udfDefObj).Property<IFolderObject> ("CORE:IN.FOLDER"), rec);
		}

		// Update Inactive
		if (udfDefObj.HasProperty (StringTableLoader.GetString (29691)))
		{
			// Convert.ToInt16 stores true as 1 and false as 0.
			rec.Inactive = Convert.ToInt16 (((IMultiValue)udfDefObj).Property<IBooleanValue> (StringTableLoader.GetString (57432)).Value);
		}

		// Update CustomSort
		if (udfDefObj.HasProperty (StringTableLoader.GetString (29677)))
		{
			// The sort value is stored negated, so "12" becomes -12, and a non-numeric string
			// makes Convert.ToInt32 throw. A present property with no value clears the column.
			if (((IMultiValue)udfDefObj).Property<IStringValue> (StringTableLoader.GetString (29677)).HasValue)
				rec.CustomSort = -1 * Convert.ToInt32 (((IMultiValue)udfDefObj).Property<IStringValue> (StringTableLoader.GetString (29677)).Value);
			else
				rec.CustomSort = SecureRecordBase.DbNullValue;
		}

		// The creator is applied only when it has a value, while the create date below is applied
		// whenever the property exists and is cleared when it is empty.
		if (((IHasPropertyValue)udfDefObj).HasPropertyValue (StringTableLoader.GetString (17705)))
		{
			ApplyCreatorId (((IMultiValue)udfDefObj).Property<UidKey> (StringTableLoader.GetString (17705)), rec);
		}

		if (udfDefObj.HasProperty (StringTableLoader.GetString (17713)))
		{
			ApplyCreateDate (((IMultiValue)udfDefObj).Property<IDateTimeValue> (StringTableLoader.GetString (17713)), rec);
		}

		return true;
	}
	#endregion

	#region Miscellaneous Setters

	#region Attribute setters

	/// <summary>
	/// Set the destination object's client type from a parsed appliesto property
	/// </summary>
	/// <param name="appliesToEnum"></param>
	/// <param name="recUdf"></param>
	/// <returns></returns>
	internal bool ApplyClientType (AppliesToEnum appliesToEnum, UdfDefinitionEditor.UdfDefinitionRow recUdf)
	{
		// An applies-to that maps to ClientType.Invalid returns false and leaves the row's
		// ClientType unchanged.
		var ClientType = ClientName.ClientName2ClientType (appliesToEnum);
		if (ClientType == global::Valraria.Model.ClientType.Invalid)
			return false;

		recUdf.ClientType = (int)ClientType;
		return true;
	}

	internal bool ApplyFolderCode (IFolderObject folder, UdfDefinitionEditor.UdfDefinitionRow recUdf)
	{
		// The folder's key id is stored in CodeId; a folder without a key leaves the row unchanged
		// and returns false.
		if (folder.Key.HasValue)
		{
			recUdf.CodeId = folder.Key.Id;
			return true;
		}
		return false;
	}

	internal void ApplySecurityAccess (ISecAccess2Lvl access, UdfDefinitionEditor.UdfDefinitionRow recUdf)
	{
		// A public owner list stores Priv 0. Otherwise Priv is 1 and OwnerId comes from the list's
		// first entry.
		if (access.Property2 ("SEC:ACCESS.LEVEL.OWNER").HasValue)
		{
			if (((IMultiValue)access).Property<SecAccessList> ("SEC:ACCESS.LEVEL.OWNER").IsPublic)
			{
				recUdf.Priv = Convert.ToInt16 (0);
			}
			else
			{
				recUdf.Priv = Convert.ToInt16 (1);
				recUdf.OwnerId = ((IMultiValue)access).Property<SecAccessList> ("SEC:ACCESS.LEVEL.OWNER").First ().Uid;
			}
		}

		// a public owner leaves the read-only access as it is
		if (((IMultiValue)access).Property<SecAccessList> ("SEC:ACCESS.LEVEL.OWNER").IsPublic)
			return;

		// Read-only access follows the same pattern with ReadPriv and ReadOnlyId, and is reached
		// only when the owner list is not public.
		if (access.Property2 ("SEC:ACCESS.LEVEL.READONLY").HasValue)
		{
			if (((IMultiValue)access).Property<SecAccessList> ("SEC:ACCESS.LEVEL.READONLY").IsPublic)
			{
				recUdf.ReadPriv = Convert.ToInt16 (0);
			}
			else
			{
				recUdf.ReadPriv = Convert.ToInt16 (1);
				recUdf.ReadOnlyId = ((IMultiValue)access).Property<SecAccessList> ("SEC:ACCESS.LEVEL.READONLY").First ().Uid;
			}
		}
	}

	internal void ApplyRequestorId (UidKey uidRequestorId, UdfDefinitionEditor.UdfDefinitionRow recUdf)
	{
		InvokeWithUid (uidRequestorId, (requestorId) => recUdf.RequestorId = requestorId);
	}

	internal void ApplyCreatorId (UidKey uidCreatorId, UdfDefinitionEditor.UdfDefinitionRow recUdf)
	{
		InvokeWithUid (uidCreatorId, (creatorId) => recUdf.CreatorId = creatorId);
	}

	internal void ApplyCreateDate (IDateTimeValue dtCreateDateProp, UdfDefinitionEditor.UdfDefinitionRow recUdf)
	{
		InvokeWithDateTime (dtCreateDateProp, (createDate) => recUdf.CreateDate = createDate);
	}

	/// <summary>
	/// Parse uid property value and write it to destination
	/// </summary>
	/// <param name="udidRequestorId">Value as uid key</param>
	/// <param name="set">Destination to set the value</param>
	internal void InvokeWithUid (UidKey udidRequestorId, Action<object> set)
	{
		// A set uid stores either the current user's id, for the current-user expression, or the
		// uid itself. An unset one stores DbNullValue, so a present but empty property clears the
		// column.
		if (udidRequestorId.HasValue)
		{
			if (UidKey.IsCurrentUserExpression (udidRequestorId))
			{
				// When it's $me all we want to do is set the value of the USERID field to the current loggedon user's ID
				set (Context.CurrentUserId);
			}
			else
			{
				set (udidRequestorId.Uid);
			}
		}
		else
			set (SecureRecordBase.DbNullValue);
	}

	/// <summary>
	/// Parse datetime property value and write it to destination
	/// </summary>
	/// <param name="dtCreateDateProp">Value as datetime</param>
	/// <param name="set">Destination to set the value to</param>
	internal void InvokeWithDateTime (IDateTimeValue dtCreateDateProp, Action<object> set)
	{
		if (dtCreateDateProp.HasValue)
		{
			// An expression is evaluated through the schema's evaluator. If that fails, control
			// falls through and DbNullValue is written, the same as for no value.
			if (dtCreateDateProp.Expression != null)
			{
				DateTime dt;
				if (dtCreateDateProp.Schema.Evaluator.GetDateTime (out dt, dtCreateDateProp.Expression, 0))
				{
					set (dt);
					return;
				}
			}
			else
			{
				set (dtCreateDateProp.Value);
				return;
			}
		}

		// default to no value if date isn't there
		set (SecureRecordBase.DbNullValue);
	}
	#endregion

	#region Style attribute setters

	/// <summary>
	/// Set UDF specific style attributes
	/// </summary>
	/// <param name="recUdf"></param>
	/// <param name="Attrs"></param>
	public void ApplyStyleAttributes (UdfDefinitionEditor.UdfDefinitionRow recUdf, Attributes Attrs)
	{
		// StyleId is changed on a UInt32 copy and written back once, after all attributes. A
		// "width" value is applied only when ValidateRange accepts it within 1 to 255, and the
		// "phone" key goes to SetEncryptedFlag. Other keys are ignored.
		var StyleId = Convert.ToUInt32 (recUdf.StyleId);

		foreach (var attr in Attrs)
		{
			if (ModelHelpers.SysString.Equals (attr.Key, "width"))
			{
				if (ModelHelpers.ValidateRange ((int)attr.Value, 1, 255, StringTableLoader.GetString (192409)))
					UdfDefinitionRecord.SetMaximumCharacters ((int)attr.Value, ref StyleId);
			}
			else if (ModelHelpers.SysString.Equals (attr.Key, "phone"))
				UdfDefinitionRecord.SetEncryptedFlag ((bool)attr.Value, ref StyleId);
		}
		recUdf.StyleId = StyleId;
	}

	/// <summary>
	/// Set UDF specific style attributes
	/// </summary>
	/// <param name="recUdf"></param>
	/// <param name="Attrs"></param>
	public void ApplyStyleLevel (UdfDefinitionEditor.UdfDefinitionRow recUdf, Attributes Attrs)
	{
		var StyleId = Convert.ToUInt32 (recUdf.StyleId);

		foreach (var attr in Attrs)
		{
			// Only the decimal places key is read. Values are applied only when ValidateRange
			// accepts them within 0 to 10.
			if (ModelHelpers.SysString.Equals (attr.Key, "MK:UDF:NUM#DECIMALPLACES"))
			{
				var decimalPlaces = (int)attr.Value;
				if (ModelHelpers.ValidateRange (decimalPlaces, 0, 10, "Decimal Places (abs)"))
					UdfDefinitionRecord.SetDecimalPlaces (decimalPlaces, ref StyleId);
			}
		}
		recUdf.StyleId = StyleId;
	}

	/// <summary>
	/// Set UDF specific style attributes
	/// </summary>
	/// <param name="recUdf"></param>
	/// <param name="Attrs"></param>
	public void ApplyStyleNone (UdfDefinitionEditor.UdfDefinitionRow recUdf, Attributes Attrs)
	{
		// No attribute is read; StyleId is only rewritten as a UInt32.
		var StyleId = Convert.ToUInt32 (recUdf.StyleId);

		recUdf.StyleId = StyleId;
	}

	/// <summary>
	/// Set UDF specific style attributes
	/// </summary>
	/// <param name="recUdf"></param>
	/// <param name="Attrs"></param>
	public void ApplyStyleFlag (UdfDefinitionEditor.UdfDefinitionRow recUdf, Attributes Attrs)
	{
		var StyleId = Convert.ToUInt32 (recUdf.StyleId);

		foreach (var attr in Attrs)
		{
			// This key goes to SetSingleSelectFlag on the local copy; any other key is ignored.
			if (ModelHelpers.SysString.Equals (attr.Key, "ORMAX:UDF:DATE#EMBEDDEDTIME"))
			{
				UdfDefinitionRecord.SetSingleSelectFlag ((bool)attr.Value, ref StyleId);
			}
		}
		recUdf.StyleId = StyleId;
	}

	/// <summary>
	/// Create a UDF key from a complex record
	/// </summary>
	/// <param name="rec"></param>
	/// <returns></returns>
	internal string BuildRecordKey (UdfDefinitionEditor.UdfDefinitionRow rec)
	{
		// The key is the first entity for the row's client type, a colon, then the code made from
		// TypeId. Example: entity E and code C give "E:C". With no entity for that client type,
		// FirstOrDefault yields null and the part before the colon is empty.
		return string.Format ("{0}:{1}",
			Misc.ClientType2Entity ((ClientType)rec.ClientType).FirstOrDefault (),
			UdfDefinitionRecord.TypeId2Code ((int)rec.TypeId));
	}
	#endregion

	#endregion

	private UdfDefinitionEditor Crud
	{
		get
		{
			// Created on first access with the shared context and then reused; each method binds
			// it to its own command through UseCommand.
			if (crud == null)
				crud = new UdfDefinitionEditor (Context);
			return crud;
		}
	}

	protected override void Dispose (bool disposing)
	{
		// Only an editor that was actually created is disposed; the base class is disposed in
		// either case.
		if (disposing && crud != null)
			crud.Dispose ();
		base.Dispose (disposing);
	}
}
