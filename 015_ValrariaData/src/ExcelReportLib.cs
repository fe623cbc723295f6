/*
 * ExcelReportLib keeps a set of typed field objects in step with one BridaTix.ILetters record.
 * Reset creates each field on its first call and registers it in FieldList, and on later calls it
 * clears the values; both constructors call it first because every field is null until then.
 * ReadRecord copies record values into the fields, and Save copies changed field values back,
 * including the owner and read-access privacy flags. The key text is rebuilt from RecordId by
 * UpdateKey, while SetKey and ResetKey parse a key string and check it belongs to ExcelReportLib
 * before using its id.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using BridaTix;

namespace Valraria.Data
{
	public class ExcelReportLib : MxAbObject
	{
        internal MxString ClientId;
        internal MxInteger ContactNumber;
        /// <summary>
        /// Starts false, but both constructors set it to true; ReadRecord loads the long
        /// description only while it is true.
        /// </summary>
        internal bool LoadLongDescription = false;
        
        public MxInteger RecordId;
		public MxString Owner;
		public MxString ReadAccess;
		public MxString Description;
		public MxDateTime DateTime;
		public MxString Creator;
		public MxString LongDescription;
		public MxInteger DocumentBytes;
		public MxString Category;
		public MxString TemplateType;
		public MxInteger EntityType;
		public MxString Subject;

		/// <summary>
		/// The type string picks the entity: "AbEntry", "CSCase", "Opportunity" and "Campaign" each
		/// set a matching Category and EntityType, and any other string leaves both as Reset left
		/// them.
		/// </summary>
		public ExcelReportLib(string type)
		{
			try
			{
                Reset();

				// ClientId and ContactNumber are set again here after Reset, along with their e
				// flag, before the type check.
				this.ClientId.cp = "";
				((MxField)this.ClientId).e = false;
				this.ContactNumber.ct = 0;
				this.ContactNumber.e = false;
				LoadLongDescription = true;

				if ("AbEntry"==type)
				{
					Category.i = (System.Int32)OPTIONLISTCATEGORY.OPTIONLISTCATEGORY_ADDRESSBOOK;
					EntityType.ct = (System.Int32)OBJTYPE.OBJTYPE_ADDRESSBOOK;
				}
				else if ("CSCase"==type)
				{
					Category.i = (System.Int32)OPTIONLISTCATEGORY.OPTIONLISTCATEGORY_CASE;
					EntityType.ct = (System.Int32)OBJTYPE.OBJTYPE_CASE;		
				}
				else if ("Opportunity"==type)
				{
					Category.i = (System.Int32)OPTIONLISTCATEGORY.OPTIONLISTCATEGORY_OPPORTUNITY;
					EntityType.ct = (System.Int32)OBJTYPE.OBJTYPE_OPPORTUNITY;		
				}
				else if ("Campaign"==type)
				{
					Category.i = (System.Int32)OPTIONLISTCATEGORY.OPTIONLISTCATEGORY_CAMPAIGN;
					EntityType.ct = (System.Int32)OBJTYPE.OBJTYPE_CAMPAIGN;		
				}
			}
			catch
			{
				// A failure while building calls base.Dispose(true) and then rethrows, so the base
				// part is disposed before the exception reaches the caller.
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Constructor: matches all Excel Reports.
		/// </summary>
		public ExcelReportLib()
		{
			try
			{
                Reset();

				this.ClientId.cp = "";
				((MxField)this.ClientId).e = false;
				this.ContactNumber.ct = 0;
				this.ContactNumber.e = false;
				LoadLongDescription = true;
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		private void ReleaseReferences()
		{
		}

		/// <summary>
		/// Reset all local data members.
		/// </summary>
		public void Reset()
		{
			// Local fields
			if(RecordId == null)
			{
				// Each field follows the same pattern: the first call builds it with its name, a
				// key string that is only filled in when dj is true (otherwise empty), two integer
				// arguments and a flag, and then links it back to this object.
				RecordId = new MxInteger("RecordId", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "RECORDID") : "", 
					(System.Int32)(1), 
					(System.Int32)(1000000), false);
				RecordId.j = this;
				// FieldList.Add sits only in the creation branch, so calling Reset again does not
				// add duplicate entries.
				FieldList.Add(RecordId);
			}
			else
				RecordId.ct = (System.Int32)0;
			if(EntityType == null)
			{
				EntityType = new MxInteger("EntityType", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "ENTITYTYPE") : "", 
					(System.Int32)(0), 
					(System.Int32)(99), true);
				EntityType.j = this;
				FieldList.Add(EntityType);
			}
			else
				EntityType.ct = (System.Int32)0;
			if(ClientId == null)
			{
				ClientId = new MxString("ClientId", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "CLIENTID") : "", 
					(System.Int32)(0), 
					(System.Int32)(60), false);
				ClientId.j = this;
				FieldList.Add(ClientId);
			}
			else
				ClientId.cp = "";
			if(ContactNumber == null)
			{
				ContactNumber = new MxInteger("ContactNumber", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "CONTACTNUMBER") : "", 
					(System.Int32)(0), 
					(System.Int32)(59999), false);
				ContactNumber.j = this;
				FieldList.Add(ContactNumber);
			}
			else
				ContactNumber.ct = (System.Int32)0;
			if(Owner == null)
			{
				Owner = new MxString("Owner", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "OWNER") : "", 
					(System.Int32)(0), 
					(System.Int32)(500), true);
				Owner.j = this;
				FieldList.Add(Owner);
			}
			else
				Owner.cp = "";
			if(ReadAccess == null)
			{
				ReadAccess = new MxString("ReadAccess", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "READACCESS") : "", 
					(System.Int32)(0), 
					(System.Int32)(500), true);
				ReadAccess.j = this;
				FieldList.Add(ReadAccess);
			}
			else
				ReadAccess.cp = "";
			if(Description == null)
			{
				Description = new MxString("Description", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "DESCRIPTION") : "", 
					(System.Int32)(0), 
					(System.Int32)(60), true);
				Description.j = this;
				FieldList.Add(Description);
			}
			else
				Description.cp = "";
			if(DateTime == null)
			{
				DateTime = new MxDateTime("DateTime", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "DATETIME") : "", 
					false, true);
				DateTime.j = this;
				FieldList.Add(DateTime);
			}
			else
				DateTime.a("");
			if(Creator == null)
			{
				Creator = new MxString("Creator", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "CREATOR") : "", 
					(System.Int32)(0), 
					(System.Int32)(500), false);
				Creator.j = this;
				FieldList.Add(Creator);
			}
			else
				Creator.cp = "";
			if(LongDescription == null)
			{
				LongDescription = new MxString("LongDescription", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "LONGDESCRIPTION") : "", 
					(System.Int32)(0), 
					(System.Int32)(2047), true);
				LongDescription.j = this;
				FieldList.Add(LongDescription);
			}
			else
				LongDescription.cp = "";
			if(DocumentBytes == null)
			{
				DocumentBytes = new MxInteger("DocumentBytes", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "DOCUMENTBYTES") : "", 
					(System.Int32)(0), 
					(System.Int32)(999999999), false);
				DocumentBytes.j = this;
				FieldList.Add(DocumentBytes);
			}
			else
				DocumentBytes.ct = (System.Int32)0;
			if(Category == null)
			{
				Category = new MxString("Category", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "CATEGORY") : "", 
					(System.Int32)(0), 
					(System.Int32)(60), true);
				Category.j = this;
				FieldList.Add(Category);
			}
			else
				Category.cp = "";
			if(TemplateType == null)
			{
				TemplateType = new MxString("TemplateType", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "TEMPLATETYPE") : "", 
					(System.Int32)(0), 
					(System.Int32)(60), true);
				TemplateType.j = this;
				FieldList.Add(TemplateType);
			}
			else
				TemplateType.cp = "";
			if(Subject == null)
			{
				Subject = new MxString("Subject", 
					dj ? ("FLD_" + "EXCELREPORTLIB" + "_" + "SUBJECT") : "", 
					(System.Int32)(0), 
					(System.Int32)(256), true);
				Subject.j = this;
				FieldList.Add(Subject);
			}
			else
				Subject.cp = "";

			// These settings run on every Reset, not only on creation. Owner and ReadAccess are
			// tied to the owner and read-access option lists, and Category to the
			// document-category list.
			Description.f = true;
			Owner.e = true;
				int ownerListId = Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
				Owner.h = ownerListId;
			Owner.g = true;
			ReadAccess.e = true;
				int readAccessListId = Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
				ReadAccess.h = readAccessListId;
			ReadAccess.g = true;
			Category.a(Convert.ToInt32(OptionListID.OPTIONLIST_DOCUMENTCATEGORY));
			Category.b(true);

			// Rebuilds the key so that it reflects the RecordId just cleared.
			this.UpdateKey();
		}

		/// <summary>
		/// The bool return is marshalled as a single byte.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
        internal bool ReadRecord(BridaTix.ILetters pCombinedPhraseLib)
        {
			object description = null;

            RecordId.ct = pCombinedPhraseLib.Record_Id;
			ClientId.cp = pCombinedPhraseLib.Client_Id;
			ContactNumber.ct = pCombinedPhraseLib.Contact_Number;
			Description.cp = pCombinedPhraseLib.Description;
			DateTime.a(pCombinedPhraseLib.DateCol);

			// Creator keeps the result of User.a on the creator id, not the raw id; Owner and
			// ReadAccess below get theirs the same way.
			Creator.cp = User.a(pCombinedPhraseLib.Creator_Id);
			EntityType.ct = pCombinedPhraseLib.Entity_Type;
			DocumentBytes.ct = pCombinedPhraseLib.Doc_Size;
			Category.cp = pCombinedPhraseLib.Category;
			TemplateType.cp = pCombinedPhraseLib.Ole_Doc_Type;

			// A Private value of 0 clears both Owner and ReadAccess whatever ids the record holds.
			// Otherwise Owner is filled in, and ReadAccess is filled in only when ReadPriv is
			// nonzero. Save reverses this mapping.
			if (0 == pCombinedPhraseLib.Private)
			{
				Owner.cp = "";
				ReadAccess.cp = "";
			}
			else
			{
				Owner.cp = User.a(pCombinedPhraseLib.Owner_Id);
				if (0 == pCombinedPhraseLib.ReadPriv)
				{
					ReadAccess.cp = "";
				}
				else
				{
					ReadAccess.cp = User.a(pCombinedPhraseLib.ReadOnly_Id);
				}
			}
			// Cleared first, so a record with no long description, or a read with
			// LoadLongDescription false, does not keep the previous record's text.
			LongDescription.cp = "";
			if(LoadLongDescription)
			{
				description = new object();
				// Assigned only when GetDescription returns true and gives back a non-null object;
				// in any other case the field stays empty.
				if(pCombinedPhraseLib.GetDescription(out description) && description != null)
				{
					LongDescription.cp = description.ToString();
				}
			}

            this.UpdateKey();

            // Returns true on every path that gets this far.
            return true;
        }

		/// <summary>
		/// Each record property is assigned only when the zf or a call, given the record value, the
		/// field value and bEdited by ref, returns true. bEdited starts false. With bAlways true,
		/// Record_Id is never touched.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
        internal virtual bool Save(BridaTix.ILetters pCombinedPhraseLib, [MarshalAs(UnmanagedType.U1)] bool bAlways, ref bool bEdited)
        {
		string readOnlyId;
		string owner;
		string ownerId;
		int entityType, recordId;
		string templateType, category, description, text;
		int entityTypeValue, recordIdValue, contactNumber;
		string clientId;

			//must have Description
			text = Description.cp;
			if (0 == text.Length)
				Description.yu();
			bEdited = false;
			// When bAlways is false, a RecordId of 0 returns false before any property is written,
			// leaving bEdited false.
			if (!bAlways)
			{
				recordId = RecordId.ct;
				if (0 == recordId)
					return false;
				recordIdValue = recordId;
				if (zf(pCombinedPhraseLib.Record_Id, recordIdValue, ref bEdited))
					pCombinedPhraseLib.Record_Id = RecordId.ct;
			}
			clientId = ClientId.cp;
			if ( this.a(pCombinedPhraseLib.Client_Id, clientId, ref bEdited))
				pCombinedPhraseLib.Client_Id = ClientId.cp;
			contactNumber = ContactNumber.ct;
			if ( zf(pCombinedPhraseLib.Contact_Number, contactNumber, ref bEdited))
				pCombinedPhraseLib.Contact_Number = ContactNumber.ct;
			entityType = EntityType.ct;
			// Only positive values are written, so an EntityType of 0 (its value after Reset)
			// leaves the record's Entity_Type unchanged.
			if (0 < entityType)
			{
				entityTypeValue = entityType;
				if ( zf(pCombinedPhraseLib.Entity_Type, entityTypeValue, ref bEdited))
					pCombinedPhraseLib.Entity_Type = EntityType.ct;
			}
			description = Description.cp;
			if ( this.a(pCombinedPhraseLib.Description, description, ref bEdited))
				pCombinedPhraseLib.Description = Description.cp;
			if ( this.a(pCombinedPhraseLib.DateCol, DateTime.Value, ref bEdited))
				pCombinedPhraseLib.DateCol = DateTime.Value;
			category = Category.cp;
			if ( this.a(pCombinedPhraseLib.Category, category, ref bEdited))
				pCombinedPhraseLib.Category = Category.cp;
			templateType = TemplateType.cp;
			if ( this.a(pCombinedPhraseLib.Ole_Doc_Type, templateType, ref bEdited))
				pCombinedPhraseLib.Ole_Doc_Type = TemplateType.cp;

			//note Owner private fields
			owner = Owner.cp;
			// A non-empty Owner sets Private to 1 and Owner_Id to User.b of the owner text.
			// ReadAccess then sets ReadPriv to 1 with ReadOnly_Id, or sets ReadPriv to 0 when
			// ReadAccess is empty. An empty Owner sets Private and ReadPriv to 0 and leaves
			// Owner_Id and ReadOnly_Id as they were.
			if (0 != owner.Length)
			{
				ownerId = User.b(Owner.cp);
				if ( zf(pCombinedPhraseLib.Private, (System.Int32)(1), ref bEdited))
					pCombinedPhraseLib.Private = (System.Int32)(1);
				if ( this.a(pCombinedPhraseLib.Owner_Id, ownerId, ref bEdited))
					pCombinedPhraseLib.Owner_Id = ownerId;

				text = ReadAccess.cp;
				if (0 != text.Length)
				{
					readOnlyId = User.b(ReadAccess.cp);
					if ( zf(pCombinedPhraseLib.ReadPriv, (System.Int32)(1), ref bEdited))
						pCombinedPhraseLib.ReadPriv = (System.Int32)(1);
					if ( this.a(pCombinedPhraseLib.ReadOnly_Id, readOnlyId, ref bEdited))
						pCombinedPhraseLib.ReadOnly_Id = readOnlyId;
				}
				else
				{
					if(zf(pCombinedPhraseLib.ReadPriv, (System.Int32)(0), ref bEdited))
						pCombinedPhraseLib.ReadPriv = (System.Int32)(0);
				}
			}
			else
			{
				if (zf(pCombinedPhraseLib.Private, (System.Int32)(0), ref bEdited))
					pCombinedPhraseLib.Private = (System.Int32)(0);
				if ( zf(pCombinedPhraseLib.ReadPriv, (System.Int32)(0), ref bEdited))
					pCombinedPhraseLib.ReadPriv = (System.Int32)(0);
			}

			// Returns true whenever the RecordId check above passes or is skipped.
			return true;
        }

		internal void UpdateKey()
		{
			//Set type-based display and exposed Key fields
			((MxObject)this).c.b("ExcelReportLib");
			((MxObject)this).c.a(this.RecordId.ToString());
		}
		/// <summary>
		/// Uses this object's own key text, so after UpdateKey it writes the current RecordId into
		/// Record_Id.
		/// </summary>
		internal void SetKey(ref BridaTix.ILetters pCombinedPhraseLib)
		{
			SetKey(ref pCombinedPhraseLib, ((MxObject)this).c.ToString());
		}
		/// <summary>
		/// The key is checked before anything is written: a key for another type throws
		/// MxKeyTypeException carrying the key text and leaves the record unchanged.
		/// </summary>
		internal static void SetKey(ref BridaTix.ILetters pCombinedPhraseLib, string sKey)
		{
			//Make a key object; validate type.
			MxKey key = new MxKey(sKey);
			if (key.IsForObject("ExcelReportLib"))
			{
				int iMyKey = Convert.ToInt32(key.a());
				pCombinedPhraseLib.Record_Id = iMyKey;
			}
			else
				throw new MxKeyTypeException(sKey);
		}
		/// <summary>
		/// The `as` cast gives null for anything that is not a byte array, and GetString then
		/// throws ArgumentNullException. With the default UTF8Encoding constructor, invalid byte
		/// sequences become replacement characters and do not throw.
		/// </summary>
		internal string DecodeDescription(object pLongDescription)
		{
			byte[] loLongDescription = pLongDescription as byte[];
			UTF8Encoding encoding = new UTF8Encoding();
			return (encoding.GetString(loLongDescription));
		}

		/// <summary>
		/// Takes the record id from the given key.
		/// </summary>
		/// <param name="sKey"></param>
		public override void ResetKey(string sKey)
		{
			//Make a key object; validate type.
			MxKey key = new MxKey(sKey);
			// A key for another type is rejected before RecordId changes; a valid key then sets
			// RecordId and rebuilds the key text so the two stay in step.
			if (!key.IsForObject("ExcelReportLib"))
				throw new MxKeyTypeException(sKey);
			//Update yourself
			int myKey = Convert.ToInt32(key.a());
			RecordId.ct = myKey;
			UpdateKey();
		}

		/// <summary>
		/// Releasing references disconnects from MA (if any). It does not save or revert changes to the database.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]//last resort reduces crashes
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool Disposing)
		{
			// When disposing, ReleaseReferences runs inside try and base.Dispose inside finally,
			// so base disposal still happens if the release throws. When not disposing, only
			// base.Dispose runs.
			if (Disposing)
			{
				try
				{
					ReleaseReferences();
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
			else
			{
				base.Dispose(Disposing);
			}
		}
	}
}
