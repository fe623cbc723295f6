using System;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using BridaTix;
using Valraria.SharedUtilities;

namespace Valraria.Data
{   
	/// <summary>
	/// An entry of the user defined field setup table.
	/// </summary>
	[Serializable()]
	public class UdfSetupTableItem : MxAbObject
	{
		#region Fields
		internal MxInteger CodeId;
		internal MxInteger TypeId;
		public MxString Name;
		public MxString AlternateSortValue;
		public MxDateTime CreationDate;
		public MxString Creator;
		public MxString RequestedBy;
		private MxBitMaster IsSystemFieldMaster;
		public MxBoolean IsSystemField;
		private MxBitMaster IsInactiveMaster;
		public MxBoolean IsInactive;
		public MxString Owner;
		public MxString ReadAccess;
		internal MxString AlternateId;
		public MxInteger Default;

		// The Default (Mandatory column) of an item: 1 marks the default item.
		internal enum UdfDefault
		{
			UdfDefaultUnchecked = 0,
			UdfDefaultChecked = 1
		}
		internal MxBitMaster ItemFlagsMaster;
		public MxBoolean ItemFlag1;
		#endregion

        #region Construction and Destruction
		/// <summary>
		/// Default constructor
		/// </summary>
		public UdfSetupTableItem()
		{
			// If Reset throws, the base object is disposed before the exception is rethrown, so
			// the half-built item does not keep its resources.
			try
			{
				Reset();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		private void onAfterDispose()
		{
		}
		#endregion

		#region Public Functions

		/// <summary>
		/// Reset the attributes of the object to their default values.
		/// The fields are created and added to the list when they do not exist yet.
		/// </summary>
		public void Reset()
		{
			if (TypeId == null)
			{
				// Labels are only loaded when populateFieldLabels is set; otherwise the fields get
				// an empty label but still keep their SQL column names.
				if (populateFieldLabels)
				{
					TypeId = new MxInteger(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_TYPE_ID), AppResource.GetString(MxUdfRes.idsFieldLabel_TYPE_ID), 0, 100000, true);
				}
				else
				{
					TypeId = new MxInteger(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_TYPE_ID), "", 0, 100000, true);
				}

				// Each field is added to FieldList only when it is first created, so repeated
				// calls to Reset clear the values without adding duplicates.
				FieldList.Add(TypeId);
			}
			else
			{
				TypeId.m_iValue = 0;
			}

			if (CodeId == null)
			{
				if (populateFieldLabels)
				{
					CodeId = new MxInteger(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_CODE_ID), AppResource.GetString(MxUdfRes.idsFieldLabel_CODE_ID), 0, 100000, true);
				}
				else
				{
					CodeId = new MxInteger(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_CODE_ID),  "", 0, 100000, true);
				}

				FieldList.Add(CodeId);
			}
			else
			{
				CodeId.m_iValue = 0;
			}

			if (Name == null)
			{
				if (populateFieldLabels)
				{
					Name = new MxString(AppResource.GetString(MxRes.idsFieldSqlTableData_NAME), AppResource.GetString(MxUdfRes.idsFieldLabel_NAME), 1, 79, true);
				}
				else
				{
					Name = new MxString(AppResource.GetString(MxRes.idsFieldSqlTableData_NAME), "", 1, 79, true);
				}

				FieldList.Add(Name);
			}
			else
			{
				Name.m_sValue = "";
			}

			if (AlternateSortValue == null)
			{
				if (populateFieldLabels)
				{
					AlternateSortValue = new MxString(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_ALTERNATE_SORT_VALUE), AppResource.GetString(MxUdfRes.idsFieldLabel_ALTERNATE_SORT_VALUE), 1, 500, true);
				}
				else
				{
					AlternateSortValue = new MxString(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_ALTERNATE_SORT_VALUE), "", 1, 500, true);
				}

				FieldList.Add(AlternateSortValue);
			}
			else
			{
				AlternateSortValue.m_sValue = "";
			}

			if (CreationDate == null)
			{
				if (populateFieldLabels)
				{
					CreationDate = new MxDateTime(AppResource.GetString(MxRes.idsFieldSqlTableData_CREATE_DATE), AppResource.GetString(MxRes.idsFieldLabel_CREATE_DATE), false, false);
				}
				else
				{
					CreationDate = new MxDateTime(AppResource.GetString(MxRes.idsFieldSqlTableData_CREATE_DATE), "", false, false);
				}

				FieldList.Add(CreationDate);
			}
			else
			{
				CreationDate.ValueNoCheck = "";
			}

			if (Creator == null)
			{
				if (populateFieldLabels)
				{
					Creator = new MxString(AppResource.GetString(MxRes.idsFieldSqlTableData_CREATOR_ID), AppResource.GetString(MxUdfRes.idsFieldLabel_CREATOR), 0, 500, false);
				}
				else
				{
					Creator = new MxString(AppResource.GetString(MxRes.idsFieldSqlTableData_CREATOR_ID),  "", 0, 500, false);
				}

				FieldList.Add(Creator);
			}
			else
			{
				Creator.m_sValue = "";
			}

			if (RequestedBy == null)
			{
				if (populateFieldLabels)
				{
					RequestedBy = new MxString(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_REQUESTOR_ID), AppResource.GetString(MxUdfRes.idsFieldLabel_REQUESTED_BY), 0, 500, true);
				}
				else
				{
					RequestedBy = new MxString(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_REQUESTOR_ID), "", 0, 500, true);
				}

				FieldList.Add(RequestedBy);
			}
			else
			{
				RequestedBy.m_sValue = "";
			}

			// The bit master has to exist before the MxBoolean that takes it by ref; creating the
			// boolean first would pass a null master.
			if (IsSystemFieldMaster == null)
			{
				IsSystemFieldMaster = new MxBitMaster(0);
			}
			else
			{
				IsSystemFieldMaster.m_iValue = 0;
			}

			if (IsSystemField == null)
			{
				if (populateFieldLabels)
				{
					IsSystemField = new MxBoolean(AppResource.GetString(MxRes.idsFieldSqlTableData_SYSTEM), AppResource.GetString(MxUdfRes.idsFieldLabel_IS_SYSTEM_FIELD), ref IsSystemFieldMaster, 1, false, false);
				}
				else
				{
					IsSystemField = new MxBoolean(AppResource.GetString(MxRes.idsFieldSqlTableData_SYSTEM), "", ref IsSystemFieldMaster, 1, false, false);
				}

				FieldList.Add(IsSystemField);
			}
			else
			{
				// Clearing the master through the boolean resets every flag bit that shares it.
				IsSystemField.master.m_iValue = 0;
			}

			if (IsInactiveMaster == null)
			{
				IsInactiveMaster = new MxBitMaster(0);
			}
			else
			{
				IsInactiveMaster.m_iValue = 0;
			}

			if (IsInactive == null)
			{
				if (populateFieldLabels)
				{
					IsInactive = new MxBoolean(AppResource.GetString(MxRes.idsFieldSqlTableData_INACTIVE), AppResource.GetString(MxUdfRes.idsFieldLabel_IS_INACTIVE), ref IsInactiveMaster, 1, false, true);
				}
				else
				{
					IsInactive = new MxBoolean(AppResource.GetString(MxRes.idsFieldSqlTableData_INACTIVE), "", ref IsInactiveMaster, 1, false, true);
				}

				FieldList.Add(IsInactive);
			}
			else
			{
				IsInactive.master.m_iValue = 0;
			}

			if (Owner == null)
			{
				if (populateFieldLabels)
				{
					Owner = new MxString(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_OWNER_ID), AppResource.GetString(MxUdfRes.idsFieldLabel_OWNER), 0, 500, true);
				}
				else
				{
					Owner = new MxString(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_OWNER_ID), "", 0, 500, true);
				}

				FieldList.Add(Owner);
			}
			else
			{
				Owner.m_sValue = "";
			}

			if (ReadAccess == null)
			{
				if (populateFieldLabels)
				{
					ReadAccess = new MxString(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_READ_PRIV_ID), AppResource.GetString(MxUdfRes.idsFieldLabel_READ_ACCESS), 0, 500, true);
				}
				else
				{
					ReadAccess = new MxString(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_READ_PRIV_ID), "", 0, 500, true);
				}

				FieldList.Add(ReadAccess);
			}
			else
			{
				ReadAccess.m_sValue = "";
			}

			if (AlternateId == null)
			{
				if (populateFieldLabels)
				{
					AlternateId = new MxString(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_DATA_MACHINE_ID), AppResource.GetString(MxUdfRes.idsFieldLabel_ALTERNATE_ID), 0, 500, false);
				}
				else
				{
					AlternateId = new MxString(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_DATA_MACHINE_ID), "", 0, 500, false);
				}

				FieldList.Add(AlternateId);
			}
			else
			{
				AlternateId.m_sValue = "";
			}

			if (Default == null)
			{
				if (populateFieldLabels)
				{
					Default = new MxInteger(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_MANDATORY), AppResource.GetString(MxUdfRes.idsFieldLabel_DEFAULT), 0, 1, true);
				}
				else
				{
					Default = new MxInteger(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_MANDATORY), "", 0, 1, true);
				}

				FieldList.Add(Default);
			}
			else
			{
				Default.m_iValue = 0;
			}

			if (ItemFlagsMaster == null)
			{
				ItemFlagsMaster = new MxBitMaster(0);
			}
			else
			{
				ItemFlagsMaster.m_iValue = 0;
			}

			if (ItemFlag1 == null)
			{
				if (populateFieldLabels)
				{
					ItemFlag1 = new MxBoolean(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_HOTLIST), AppResource.GetString(MxUdfRes.idsFieldLabel_ONE_TOUCH), ref ItemFlagsMaster, 1, false, true);
				}
				else
				{
					ItemFlag1 = new MxBoolean(AppResource.GetString(MxUdfRes.idsFieldSqlTableData_HOTLIST), "", ref ItemFlagsMaster, 1, false, true);
				}

				FieldList.Add(ItemFlag1);
			}
			else
			{
				ItemFlag1.master.m_iValue = 0;
			}

			// These settings are applied again on every Reset, so they hold even on fields that
			// were only cleared.
			Owner.m_bMustBeUserOrGroupKey = true;
			Owner.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
			Owner.m_bOptionListExclusive = true;

			ReadAccess.m_bMustBeUserOrGroupKey = true;
			ReadAccess.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
			ReadAccess.m_bOptionListExclusive = true;

			Creator.m_bMustBeUserOrGroupKey = true;
			Creator.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CREATOR);
			Creator.m_bOptionListExclusive = true;

			RequestedBy.m_bMustBeUserOrGroupKey = true;
			// RequestedBy uses the creator option list, the same one as Creator.
			RequestedBy.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CREATOR);
			RequestedBy.m_bOptionListExclusive = true;

			ResetKey();
		}

		internal bool FillFromTable(BridaTix.IUDFDefsTbl pUDFDefsTbl)
		{
			// TypeId must be set before the name below, because the Ref Name lookup branches on
			// it; CodeId is only read after both ids are in place.
			TypeId.m_iValue = pUDFDefsTbl.Type_Id; // Set the TypeId first as below we use it to decide how to set the Name.
			CodeId.m_iValue = pUDFDefsTbl.Code_Id;

            // If this is a Ref Name, base the Name on the code localization if it exists.
            if (TypeId.m_iValue == 60031)
            {
                // The lookup resources are loaded from this class's assembly, so the localized Ref
                // Names must ship with it; codes 60001 to 60004 take their name from there, and
                // any other code falls back to the stored description.
                ResourceManager lookupResourceManager = new ResourceManager(MxUdfRes.LookupBaseName, this.GetType().Assembly);
                switch (CodeId.m_iValue)
                {
                    case 60001 : Name.m_sValue = MxRefs.RefName(lookupResourceManager, "DefaultWebPage"); break;
                    case 60002 : Name.m_sValue = MxRefs.RefName(lookupResourceManager, "DefaultMailFolder"); break;
                    case 60003 : Name.m_sValue = MxRefs.RefName(lookupResourceManager, "FaxCommand"); break;
                    case 60004 : Name.m_sValue = MxRefs.RefName(lookupResourceManager, "DefaultEMailFolder"); break;
                    default: Name.m_sValue = pUDFDefsTbl.Description; break;
                }                                
            }
            else
            {
                Name.m_sValue = pUDFDefsTbl.Description;
            }

			// The stored custom sort goes through UdfDefinition.BuildSort rather than being
			// copied, so the value held here may differ in form from the column.
			AlternateSortValue.m_sValue = UdfDefinition.getAlternateSortValue(pUDFDefsTbl.CustomSort);
			CreationDate.ValueNoCheck = pUDFDefsTbl.Create_Date;
			// The table stores global user keys, while the fields hold local ids; FillToTable
			// converts them back with GetGlobalKeyFromLocalIdValue.
			Creator.m_sValue = User.GetUserKeyFromId(pUDFDefsTbl.Creator_Id);
			RequestedBy.m_sValue = User.GetUserKeyFromId(pUDFDefsTbl.Requestor_Id);
			// Writing the master value sets IsInactive, which reads bit 1 of this master.
			IsInactiveMaster.m_iValue = pUDFDefsTbl.Inactive;
			// The alternate id joins the machine id and the sequence number with an underscore,
			// e.g. machine 3 and sequence 42 give "3_42". It is only read here, and FillToTable
			// never writes it back.
			AlternateId.m_sValue = Convert.ToString(pUDFDefsTbl.Data_Machine_Id) + "_" + Convert.ToString(pUDFDefsTbl.Sequence_Number);
			Default.m_iValue = pUDFDefsTbl.Mandatory;
			ItemFlagsMaster.m_iValue = pUDFDefsTbl.Hotlist;

			// Phone entries are system entries up to code 17, except codes 9 and 12.
			if (60030 == TypeId.m_iValue)
			{
				// For type 60030 the codes 1 to 17 count as system fields, but 9 and 12 do not,
				// e.g. code 12 gives 0 and code 17 gives 1. Codes of 0 or below also give 1.
				IsSystemFieldMaster.m_iValue = (pUDFDefsTbl.Code_Id <= 17 && pUDFDefsTbl.Code_Id != 12 && pUDFDefsTbl.Code_Id != 9) ? 1 : 0;
			}
			else
			{
				// For every other type, only codes above 57000 are system fields, e.g. 57001 gives
				// 1 and 57000 gives 0.
				IsSystemFieldMaster.m_iValue = pUDFDefsTbl.Code_Id > 57000 ? 1 : 0;
			}

			// When Private is 0 the owner and read ids in the row are ignored, and both fields are
			// cleared.
			if (pUDFDefsTbl.Private == 0)
			{
				Owner.m_sValue = "";
				ReadAccess.m_sValue = "";
			}
			else
			{
				Owner.m_sValue = User.GetUserKeyFromId(pUDFDefsTbl.Owner_Id);
				// Read access is only taken from the row when the entry is private and ReadPriv is
				// set.
				if (pUDFDefsTbl.ReadPriv == 0)
				{
					ReadAccess.m_sValue = "";
				}
				else
				{
					ReadAccess.m_sValue = User.GetUserKeyFromId(pUDFDefsTbl.ReadOnly_Id);
				}
			}

			// The key is rebuilt from the new TypeId and CodeId so that lookups by key match this
			// row.
			ResetKey();

			return true;
		}

		/// <summary>
		/// Copies the attributes of this object to the table.
		/// </summary>
		/// <returns>True if successful False otherwise.</returns>
		internal bool FillToTable(BridaTix.IUDFDefsTbl pUDFDefsTbl, [MarshalAs(UnmanagedType.U1)] bool sqlserver, ref bool madeChanges)
		{
			// local variables
			string sPvtOwnerId;
			string sPvtReadId;
			string sOwnerKey;
			string sReadKey;

			// Table and definition type are only stamped on SQL Server rows; on other back ends
			// the row keeps what it already has.
			if (sqlserver)
			{
				pUDFDefsTbl.Table_Id = 2;
				pUDFDefsTbl.Def_Type = 1;
			}

			// Each column is written only when HasStringChanged or HasIntegerChanged reports a
			// difference, and those calls also raise madeChanges, so unchanged rows can be
			// skipped.
			if (FieldPublicEqual(pUDFDefsTbl.Description, Name.m_sValue, ref madeChanges))
			{
				pUDFDefsTbl.Description = Name.m_sValue;
			}

			if (FieldPublicEqual(pUDFDefsTbl.Create_Date, CreationDate.Value, ref madeChanges))
			{
				pUDFDefsTbl.Create_Date = CreationDate.Value;
			}

			if (FieldPublicEqual(pUDFDefsTbl.Requestor_Id, User.GetUserIdFromKey(RequestedBy.m_sValue), ref madeChanges))
			{
				pUDFDefsTbl.Requestor_Id = User.GetUserIdFromKey(RequestedBy.m_sValue);
			}

			if (FieldPublicEqual(pUDFDefsTbl.Inactive, IsInactiveMaster.m_iValue, ref madeChanges))
			{
				pUDFDefsTbl.Inactive = IsInactiveMaster.m_iValue;
			}

			if (FieldPublicEqual(pUDFDefsTbl.Mandatory, Default.m_iValue, ref madeChanges))
			{
				pUDFDefsTbl.Mandatory = Default.m_iValue;
			}

			if (FieldPublicEqual(pUDFDefsTbl.Hotlist, ItemFlagsMaster.m_iValue, ref madeChanges))
			{
				pUDFDefsTbl.Hotlist = ItemFlagsMaster.m_iValue;
			}

			// Determine the value of the Private flag : 0 : open, 1 : restricted
			sPvtOwnerId = Owner.m_sValue;
			
			// The owner is empty, therefore the UDF is open
			if (0 == sPvtOwnerId.Length)
			{
				if (FieldPublicEqual(pUDFDefsTbl.Private, 0, ref madeChanges))
				{
					pUDFDefsTbl.Private = 0;
				}

				if (FieldPublicEqual(pUDFDefsTbl.ReadPriv, 0, ref madeChanges))
				{
					pUDFDefsTbl.ReadPriv = 0;
				}
			}
			else
			{
				// A non-empty owner makes the entry private, and the owner's local id is stored as
				// a global key.
				sOwnerKey = User.GetUserIdFromKey(Owner.m_sValue);

				if (FieldPublicEqual(pUDFDefsTbl.Private, 1, ref madeChanges))
				{
					pUDFDefsTbl.Private = 1;
				}

				if (FieldPublicEqual(pUDFDefsTbl.Owner_Id, sOwnerKey, ref madeChanges))
				{
					pUDFDefsTbl.Owner_Id = sOwnerKey;
				}

				// see if the read access user is empty
				sPvtReadId = ReadAccess.m_sValue;
				// An empty read access clears ReadPriv but leaves the old ReadOnly_Id in the row.
				// FillFromTable ignores that id while ReadPriv is 0.
				if (0 == sPvtReadId.Length)
				{
					if (FieldPublicEqual(pUDFDefsTbl.ReadPriv, 0, ref madeChanges))
					{
						pUDFDefsTbl.ReadPriv = 0;
					}
				}
				else
				{
					sReadKey = User.GetUserIdFromKey(ReadAccess.m_sValue);

					if (FieldPublicEqual(pUDFDefsTbl.ReadPriv, 1, ref madeChanges))
					{
						pUDFDefsTbl.ReadPriv = 1;
					}

					if (FieldPublicEqual(pUDFDefsTbl.ReadOnly_Id, sReadKey, ref madeChanges))
					{
						pUDFDefsTbl.ReadOnly_Id = sReadKey;
					}
				}
			}

			return true;
		}
		#endregion

		#region Protected Members
		/// <summary>
        /// Creates the Ref Name key for the given type and code.
		/// </summary>
		/// <param name="typeId">The type id of the item.</param>
		/// <param name="codeId">The code id of the item.</param>
		/// <returns>Returns the key.</returns>
        internal static string GetUdfRefNameKey(int typeId, int codeId)
		{
			MxKey pMxKey = new MxKey();
			pMxKey.ObjectName = MxUdfRes.MxRefNameKey;
			// The key value is TypeId, then ".1.", then CodeId, e.g. type 60031 and code 60002
			// give "60031.1.60002". It must match the format built by ResetKey and parsed by
			// SetSearchBy.
			pMxKey.Value = System.Convert.ToString(typeId) + ".1." + System.Convert.ToString(codeId);
			return pMxKey.ToString();
		}

        /// <summary>
        /// Updates the key based on the supplied attributes. TypeId . 1 . CodeId
        /// </summary>
        internal void ResetKey()
        {
            // Ref Name : TypeId.1.CodeId
            m_key.ObjectName = MxUdfRes.MxRefNameKey;
            // This relies on the ToString of the MxInteger fields giving the bare number, so the
            // key matches the format built by GetUdfRefNameKey.
            m_key.Value = this.TypeId.ToString() + ".1." + this.CodeId.ToString();
        }
		
		/// <summary>
		/// Creates a predicate, which can be passed to, for example, a Find or Select method in order to
		/// find or retrieve the item represented by this object. 
		/// </summary>
		/// <param name="pUDFDefsTbl">The UDFDefsTbl on which to set the predicate.</param>
		internal void SetSearchBy(ref BridaTix.IUDFDefsTbl pUDFDefsTbl)
		{
			SetSearchBy(ref pUDFDefsTbl, m_key.ToString());
		}

        /// <summary>
        /// Creates a predicate, which can be passed to, for example, a Find or Select method in order to
        /// find or retrieve the item represented by the key. 
        /// </summary>
        /// <param name="pUDFDefsTbl">The UDFDefsTbl on which to set the predicate.</param>
        /// <param name="sKey">The key to set the predicate from.</param>
        internal static void SetSearchBy(ref IUDFDefsTbl pUDFDefsTbl, string sKey)
        {
            MxKey pMxKey = new MxKey(sKey);

            // A Ref Name key filters on table 2, type and code together. The group and
            // alternate/system keys filter on type only. Any other key type throws.
            if (pMxKey.IsForObject(MxUdfRes.MxRefNameKey))
            {
                // TypeId.1.CodeId
                int iTypeId = System.Convert.ToInt32(pMxKey.Value1);
                int iCodeId = System.Convert.ToInt32(pMxKey.Value2);
                // A type id of 0 or below adds no filter, so the table is left unrestricted.
                if (0 < iTypeId) 
                {
                    pUDFDefsTbl.SubFilterStart(true, false);
                    pUDFDefsTbl.Table_Id = 2;
                    pUDFDefsTbl.Type_Id = iTypeId;
                    pUDFDefsTbl.Code_Id = iCodeId;
                    pUDFDefsTbl.SubFilterEnd();
                }
            }
            else if (pMxKey.IsForObject(MxRes.MxGroupKeyNew))
            {
                int iTypeId = System.Convert.ToInt32(pMxKey.Value);
                if (0 < iTypeId)
                {
					pUDFDefsTbl.Type_Id = iTypeId;
                }
            }
            else if (pMxKey.IsForObject(MxUdfRes.MxUdfAlternateKey) || pMxKey.IsForObject(MxUdfRes.MxUdfSysKey))
            {
                int iFieldNumber = System.Convert.ToInt32(pMxKey.Value1);

                if (0 < iFieldNumber)
                {
                    pUDFDefsTbl.Type_Id = iFieldNumber;
                }
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
        }
		#endregion

		#region Public Properties
		/// <summary>
		/// Allow the code id to be retrieved as an interger value
		/// </summary>
		public int CodeIdValue
		{
			get
			{
				return CodeId.m_iValue;
			}
		}
		#endregion

		#region Implementation Of Interface IDisposable
		/// <summary>
		/// Releases the resources held by the object.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// When disposing, the base is disposed even if the cleanup throws.
			if (disposing)
			{
				try
				{
					onAfterDispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion

        #region Overridden functions

        /// <summary>
        /// Overrides the default <see cref="MxAbObject.ResetKey(string)"/> function.<br />
        /// This clears and resets the Mobject using the supplied key
        /// </summary>
        /// <param name="sKey">A valid MxKey for a Mobject, of type TypeId.1.CodeId
        /// </param>
        /// <exception cref="MxKeyTypeException">
        /// Thrown when the specified key is not  a valid key for a Mobject.<br />
        /// </exception>
        public override void ResetKey(string sKey)
        {
            MxKey pMxKey = new MxKey(sKey);

            // Only Ref Name keys can set this item. Value1 becomes TypeId and Value2 becomes
            // CodeId before the key is rebuilt.
            if (pMxKey.IsForObject(MxUdfRes.MxRefNameKey))
            {
                // TypeId.1.CodeId
                TypeId.m_iValue = System.Convert.ToInt32(pMxKey.Value1);
                CodeId.m_iValue = System.Convert.ToInt32(pMxKey.Value2);
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }

            ResetKey();
        }
        #endregion

        #region Operator Overlods

        /// <summary>
        /// Helper functions for working with Udf Ref Names
        /// </summary>
        public static string ToUdfSetupTableItemKey(int typeId, int codeId)
        {
            return GetUdfRefNameKey(typeId, codeId);
        }

        /// <summary>
        /// An operator overload for the "==" operator that checks options instead of comparing MxKeys
        /// for a UdfSetupTableItem object.
        /// </summary>
        /// <param name="left">The option to compare with the Mobject.</param>
        /// <param name="right">The Mobject to compare with the option.</param>
        /// <returns>True if equal, False if not.(Note: Both must be null to be equal)</returns>
        /// <exception cref="MxKeyTypeException">
        /// Thrown when the right isn't a valid key for a MobjectItem.<br />
        /// </exception>
        public static bool operator ==(UdfSetupTableItem left, Option right)
        {
            // Two nulls are equal. A null on only one side is not equal, and no key is parsed in
            // that case.
            if ((object)left == null)
            {
                return (object)right == null;
            }
            else if ((object)right == null)
            {
                return false;
            }
            else
            {
                // TypeId.1.CodeId
                MxKey pMxKey = new MxKey(left.m_key.ToString());

                if ( pMxKey.IsForObject(MxUdfRes.MxRefNameKey) )
                {
                    // Only the code id part of the key is compared with the option value, using an
                    // ordinal string comparison, so the type id plays no part.
                    return (right.m_sFieldVal.CompareTo(pMxKey.Value2) == 0); // CodeId
                }
                else
                {
					throw new MxKeyTypeException(MxRes.idsMobjectItemRightOptionKey);
                }
            }
        }

        /// <summary>
        /// The counterpart of the "==" operator.
        /// </summary>
        public static bool operator !=(UdfSetupTableItem left, Option right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Compares the code id of this item with the value of the option.
        /// </summary>
        /// <param name="pOption">The option to compare with.</param>
        /// <returns>True if equal, False if not.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CompareWithOption(Option pOption)
        {
            // Unlike ==, this compares with the current CodeId field rather than the key, and it
            // throws if pOption is null.
            return (pOption.m_sFieldVal.CompareTo(System.Convert.ToString(CodeId.m_iValue)) == 0);
        }
        #endregion

	}
}
