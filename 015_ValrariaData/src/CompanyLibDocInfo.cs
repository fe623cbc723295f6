/*
 * Holds one library document record: owner, read access, creator, category, description, OLE
 * document type, creation and last-access dates and size, on top of the fields kept by
 * CompanyLibInfo. Reset builds each field once, registers it in FieldList, and only clears it on
 * later calls. The Read overloads copy values in from a letter record or a link record and set
 * m_DataType from its table id or icon type. The Insert overloads call the base first, then write
 * each record property only when FieldPublicEqual returns true, passing pRecordDirty through so it
 * can be updated.
 */
using System;
using Valraria.SharedUtilities;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Valraria.Data
{
	/// <summary>
	/// m_DataType, set by the constructors and both Read overloads, drives the type-specific
	/// branches in both Insert overloads.
	/// </summary>
	public class CompanyLibDocInfo : CompanyLibInfo
	{
		public MxString Owner;
		public MxString ReadAccess;
		public MxString Creator;
		public MxString Category;
		public MxString Description;
		public MxString OleDocType;
		public MxDateTime CreationDate;
		public MxDateTime LastAccessDate;
        public MxInteger Size;

		/// <summary>
		/// If the body throws, Dispose(true) runs before the exception is rethrown.
		/// </summary>
		public CompanyLibDocInfo(LibraryDataType docDataType)
		{
			try
			{
				m_DataType = docDataType;
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Same as the other constructor, with the data type fixed to Note.
		/// </summary>
		public CompanyLibDocInfo()
		{
			try
			{
				m_DataType = LibraryDataType.Note;
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// base.Reset runs first so the inherited fields are reset before these. On the first call
		/// each field is created and added to FieldList; later calls clear the existing objects in
		/// place, so FieldList does not gain duplicates. Field labels are fetched only when
		/// populateFieldLabels is set; otherwise an empty label is passed.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			if (this.Owner == null)
			{
				Owner = new MxString(StringTable.Get(25757), (this.populateFieldLabels ? StringTable.Get(121146) : ""), 0, 500, true);
				FieldList.Add(Owner);
			}
			else
			{
				Owner.m_sValue = "";
			}

			if (this.ReadAccess == null)
			{
				ReadAccess = new MxString(StringTable.Get(25683), (this.populateFieldLabels ? StringTable.Get(121035) : ""), 0, 500, true);
				FieldList.Add(ReadAccess);
			}
			else
			{
				this.ReadAccess.m_sValue = "";
			}

			if (this.Creator == null)
			{
				Creator = new MxString(StringTable.Get(25896), (this.populateFieldLabels ? StringTable.Get(121057) : ""), 0, 500, false);
				FieldList.Add(Creator);
			}
			else
			{
				Creator.m_sValue = "";
			}

			if (this.Category == null)
			{
				Category = new MxString(StringTable.Get(5576), (this.populateFieldLabels ? StringTable.Get(121076) : ""), 0, 20, true);
				FieldList.Add(Category);
			}
			else
			{
				Category.m_sValue = "";
			}

			if (this.Description == null)
			{
				Description = new MxString(StringTable.Get(27932), (this.populateFieldLabels ? StringTable.Get(120968) : ""), 0, 256, true);
				FieldList.Add(Description);
			}
			else
			{
				this.Description.m_sValue = "";
			}

			if (this.OleDocType == null)
			{
				OleDocType = new MxString(StringTable.Get(121006), (this.populateFieldLabels ? StringTable.Get(120984) : ""), 0, 40, true);
				FieldList.Add(OleDocType);
			}
			else
			{
				this.OleDocType.m_sValue = "";
			}

			if (this.CreationDate == null)
			{
				CreationDate = new MxDateTime(StringTable.Get(25930), (this.populateFieldLabels ? StringTable.Get(121017) : ""), false, false);
				FieldList.Add(CreationDate);
			}
			else
			{
				// Date fields are cleared through ValueNoCheck with an empty string, not through a
				// value field like the string fields.
				this.CreationDate.ValueNoCheck = "";
			}

			if (this.LastAccessDate == null)
			{
				LastAccessDate = new MxDateTime(StringTable.Get(120939), (this.populateFieldLabels ? StringTable.Get(120913) : ""), false, false);
				FieldList.Add(LastAccessDate);
			}
			else
			{
				this.LastAccessDate.ValueNoCheck = "";
			}

            if (this.Size == null)
            {
                Size = new MxInteger(StringTable.Get(89580), (this.populateFieldLabels ? StringTable.Get(120954) : ""), 0, Int32.MaxValue, true);
                FieldList.Add(Size);
            }
            else
            {
                // Size is cleared to 0, which is also the lower bound passed when it is created.
                this.Size.m_iValue = 0;
            }

            // These option-list settings run on every Reset, after both branches above, so fields
            // that were reused are configured the same way as newly created ones.
            Category.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_DOCUMENTCATEGORY);
			Category.m_bOptionListExclusive = true;
			Category.m_iOptionListVariable = 5;
			Owner.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
			Owner.m_bOptionListExclusive = true;
			ReadAccess.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
			ReadAccess.m_bOptionListExclusive = true;

			// Runs last so the key is rebuilt from the cleared values.
			ResetKeyFromProperties();
		}

		/// <summary>
		/// read a letter in
		/// </summary>
		/// <param name="pLetter">MAU letter to pull data from</param>
		/// <returns>true if successful</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		internal override bool Read(BridaTix.ILetters pLetter)
		{
			bool bRet = base.Read(pLetter);
            // A ReadPriv of 0 means no read-access user, and ReadAccess is left empty. Any other
            // value maps ReadOnly_Id to a user key.
            if (0 == pLetter.ReadPriv)
            {
				ReadAccess.m_sValue = "";
			}
			else
			{
				ReadAccess.m_sValue = User.GetUserKeyFromId(pLetter.ReadOnly_Id);
			}

			Category.m_sValue = pLetter.Category;
            // Size goes through SetCheckedValue, while the string fields are assigned directly.
            Size.SetCheckedValue(pLetter.Doc_Size);
			Description.m_sValue = pLetter.Description;
			OleDocType.m_sValue = pLetter.Ole_Doc_Type;
			
			// A record already typed as an embedded document keeps that type. Any other record
			// takes its type from Table_Id cast to LibraryDataType.
			if (m_DataType != LibraryDataType.EmbededDocument)
			{
				m_DataType = ((LibraryDataType)pLetter.Table_Id);
			}
			return true;
		}

		/// <summary>
		/// read values out of an OLEdocument record.
		/// </summary>
		/// <param name="pOleDoc">MAU OLEdocument object</param>
		/// <returns>true if successful</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		internal override bool Read(BridaTix.IOppLink pOleDoc)
		{
			bool bRet = base.Read(pOleDoc);
			// Client_Id is compared case-insensitively with a string-table entry. A match is read
			// as "no owner" and leaves Owner empty. Insert writes that same entry back when Owner
			// is empty.
			if (string.Compare(pOleDoc.Client_Id, StringTable.Get(25247), true) == 0)
			{
				Owner.m_sValue = "";
			}
			else
			{
				Owner.m_sValue = User.GetUserKeyFromId(pOleDoc.Client_Id);
			}
			Creator.m_sValue = User.GetUserKeyFromId(pOleDoc.Creator_Id);
			CreationDate.ValueNoCheck = pOleDoc.Create_Date;
			// If reading Start_Date throws, the last-access date falls back to the current local
			// time, formatted with the current culture.
			try
			{
				LastAccessDate.ValueNoCheck = pOleDoc.Start_Date;
			}
			catch (Exception)
			{
				LastAccessDate.ValueNoCheck = DateTime.Now.ToString();
			}
			// Icon_Type 4 maps to Note, 2 to EmbededDocument and 16 to Hyperlink. Any other value,
			// such as 8, leaves m_DataType as it was.
			if (pOleDoc.Icon_Type == 4)
			{
				m_DataType = LibraryDataType.Note;
			}
			else
			{
				if (pOleDoc.Icon_Type != 2)
				{
					if (pOleDoc.Icon_Type == 16)
					{
						m_DataType = LibraryDataType.Hyperlink;
					}
				}
				else
				{
					m_DataType = LibraryDataType.EmbededDocument;
				}
			}
			return true;
		}

		/// <summary>
		/// write values into an MAU letter
		/// </summary>
		/// <param name="pLetter">MAU letter object</param>
		/// <param name="bIdIsKey">if the Document ID field is the primary key in the record</param>
		/// <param name="pRecordDirty">set when a value in the record was changed</param>
		/// <returns>true if successful</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		internal override bool Insert(BridaTix.ILetters pLetter, [MarshalAs(UnmanagedType.U1)] bool bIdIsKey, ref bool pRecordDirty)
        {
            bool bRet = base.Insert(pLetter, bIdIsKey, ref pRecordDirty);
            // If the base write fails, nothing below is written and its result is returned.
            if (!bRet)
            {
                return bRet;
            }
            if (FieldPublicEqual(pLetter.Category, Category.m_sValue, ref pRecordDirty))
            {
                pLetter.Category = Category.m_sValue;
            }
            if (FieldPublicEqual(pLetter.Doc_Size, Size.m_iValue, ref pRecordDirty))
            {
                pLetter.Doc_Size = Size.m_iValue;
            }
			if (FieldPublicEqual(pLetter.Description, Description.m_sValue, ref pRecordDirty))
			{
				pLetter.Description = Description.m_sValue;
			}
			// A non-empty Owner sets Private to 1 and Owner_Id to the owner's id, and read access
			// is handled only inside this branch. With no owner, Private and ReadPriv are both set
			// to 0 whatever ReadAccess holds, and Owner_Id is not touched. For example, Owner
			// empty with ReadAccess set still writes ReadPriv 0.
			if (Owner.m_sValue.Length != 0)
			{
				string sOwner = User.GetUserIdFromKey(Owner.m_sValue);
				if (FieldPublicEqual(pLetter.Private, 1, ref pRecordDirty))
				{
					pLetter.Private = 1;
				}
				if (FieldPublicEqual(pLetter.Owner_Id, sOwner, ref pRecordDirty))
				{
					pLetter.Owner_Id = sOwner;
				}
				if (ReadAccess.m_sValue.Length != 0)
				{
					string sReadAccess = User.GetUserIdFromKey(ReadAccess.m_sValue);
					if (FieldPublicEqual(pLetter.ReadPriv, 1, ref pRecordDirty))
					{
						pLetter.ReadPriv = 1;
					}
					if (FieldPublicEqual(pLetter.ReadOnly_Id, sReadAccess, ref pRecordDirty))
					{
						pLetter.ReadOnly_Id = sReadAccess;
					}
				}
				else
				{
					if (FieldPublicEqual(pLetter.ReadPriv, 0, ref pRecordDirty))
					{
						pLetter.ReadPriv = 0;
					}
				}
			}
			else
			{
				if (FieldPublicEqual(pLetter.Private, 0, ref pRecordDirty))
				{
					pLetter.Private = 0;
				}
				if (FieldPublicEqual(pLetter.ReadPriv, 0, ref pRecordDirty))
				{
					pLetter.ReadPriv = 0;
				}
			}
			
			// Notes always get a fixed string-table value as their OLE document type, ignoring the
			// OleDocType field. Every other type writes the field's value.
			if (m_DataType == LibraryDataType.Note)
			{
				if(FieldPublicEqual(pLetter.Ole_Doc_Type, StringTable.Get(81986), ref pRecordDirty))
				{
					pLetter.Ole_Doc_Type = StringTable.Get(81986);
				}
			}
			else
			{
				string sOleDocType = OleDocType.m_sValue;
				if (FieldPublicEqual(pLetter.Ole_Doc_Type, sOleDocType, ref pRecordDirty))
				{
					pLetter.Ole_Doc_Type = OleDocType.m_sValue;
				}
			}

			// Table_Id is written only when the document id is the record's key.
			if (bIdIsKey && (FieldPublicEqual(pLetter.Table_Id, (int)m_DataType, ref pRecordDirty)))
			{
                pLetter.Table_Id = (int)(m_DataType);
            }
			return bRet;
		}

		/// <summary>
		/// write data from a CompanyLibDocInfo object into an OLEDocument object
		/// </summary>
		/// <param name="pOleDoc">MAU record object to write data into</param>
		/// <param name="bIdIsKey">if the Document ID field is the primary key in the record</param>
		/// <param name="pRecordDirty">set when a value in the record was changed</param>
		/// <returns>true if successful</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		internal override bool Insert(BridaTix.IOppLink pOleDoc, [MarshalAs(UnmanagedType.U1)] bool bIdIsKey, ref bool pRecordDirty)
		{
			bool bRet = base.Insert(pOleDoc, bIdIsKey, ref pRecordDirty);
			if (!bRet)
			{
				return bRet;
			}
			// Icon_Type is written only when the id is the key. Note gives 4, Hyperlink gives 16
			// and EmbededDocument gives 8. The enum's default value gives 0, and any other type
			// also gives 8.
			if (bIdIsKey)
			{
				switch (m_DataType)
				{
					case LibraryDataType.Note:
	                    if (FieldPublicEqual(pOleDoc.Icon_Type, 4, ref pRecordDirty))
	                    {
	                        pOleDoc.Icon_Type = 4;
	                    }
						break;
					case LibraryDataType.Hyperlink:
	                    if (FieldPublicEqual(pOleDoc.Icon_Type, 16, ref pRecordDirty))
	                    {
	                        pOleDoc.Icon_Type = 16;
	                    }
						break;
					case LibraryDataType.EmbededDocument:
	                    if (FieldPublicEqual(pOleDoc.Icon_Type, 8, ref pRecordDirty))
	                    {
	                        pOleDoc.Icon_Type = 8;
	                    }
						break;
					default:
						if (m_DataType == default(LibraryDataType))
						{
		                    if (FieldPublicEqual(pOleDoc.Icon_Type, 0, ref pRecordDirty))
		                    {
		                        pOleDoc.Icon_Type = 0;
		                    }
						}
						else
						{
		                    if (FieldPublicEqual(pOleDoc.Icon_Type, 8, ref pRecordDirty))
		                    {
		                        pOleDoc.Icon_Type = 8;
		                    }
						}
						break;
				}
			}
			// An empty or null Owner writes the same string-table entry that Read treats as "no
			// owner".
			if(string.IsNullOrEmpty(Owner.m_sValue))
			{
				if (FieldPublicEqual(pOleDoc.Client_Id, StringTable.Get(25247), ref pRecordDirty))
				{
					pOleDoc.Client_Id = StringTable.Get(25247);
				}
			}
			else
			{
				if (FieldPublicEqual(pOleDoc.Client_Id, User.GetUserIdFromKey(Owner.m_sValue), ref pRecordDirty))
				{
					pOleDoc.Client_Id = User.GetUserIdFromKey(Owner.m_sValue); 
				}
			}
            // Creator is written on every call, converted through GetUserIdFromKey even when it is
            // empty.
            if (FieldPublicEqual(pOleDoc.Creator_Id, User.GetUserIdFromKey(Creator.m_sValue), ref pRecordDirty))
            {
                pOleDoc.Creator_Id = User.GetUserIdFromKey(Creator.m_sValue);
            }

			// When the id is the key, Start_Date is stamped with the current time in
			// MxDateTimePattern using the invariant culture. Read loads Start_Date into
			// LastAccessDate, so this stamp is what that field shows on the next Read.
			if (bIdIsKey && (FieldPublicEqual(pOleDoc.Start_Date, DateTime.Now.ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo), ref pRecordDirty)))
			{
                pOleDoc.Start_Date = DateTime.Now.ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo);
			}

			return bRet;
		}
	}
}
