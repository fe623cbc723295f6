/*
 * Defines the library item kinds and the abstract base for library items, whose named fields all
 * sit in FieldList and whose identity is a file id plus a file number. Reset creates the fields
 * once, clears them on later calls, then has SetKey rebuild m_key as a file-object key from that
 * pair. ResetKey, MakeKeyStr and __MakeIFolderObj write and read the same two-part format.
 * __UpdateFrom9_ILibrary loads an ILibrary record, turning user ids into user keys, and
 * __SaveTo9_ILibrary writes the fields back, turning the owner key into an owner id and private
 * flag.
 */
using System;
using BridaTix;
using MaConfigLib;

namespace Valraria.Data
{
	// The kinds of library item (the Item_Type column of the server's library table), as the
	// dashboard generator (008) numbers them too: e-mail attachments are 0, campaign message
	// bodies 1 and message body templates 3.
	public enum LibraryItemType
	{
		Attachment = 0,
		Template = 1,
		Attachment_In_Library = 2,
		Template_In_Library = 3,
		Temporary_Attachment = 4,
		KeyIndicator_Metric_Template = 5,
		KeyIndicator_DashBoard_Template = 6,
		Template_CS_Notify_Customer = 7,
		Template_CS_Notify_User = 8,
		KeyIndicator_Indicator_Template = 9,
	}

	/// <summary>
	/// Summary description for Library.
	/// </summary>
	public abstract class Library : MxAbObject
	{
		// public member variables
		public MxString Name;
		public MxString Extension;
		public MxString Description;
		public MxString Owner;
		public MxInteger Status;
		public MxInteger Size;

		// internal member variables
		internal String m_sID;
		internal int m_sNumber;
		/// <summary>
		/// Item kind as LibraryItemType numbers it; it is written to Item_Type on save and set by
		/// subclasses.
		/// </summary>
		internal int m_itemType;
		internal MxString m_mxsCreator;
		internal MxString m_mxsLastModifier;
		internal MxDateTime m_mxdCreationDate;
		internal MxDateTime m_mxdLastModificationDate;

		/*----------------------------------------------------------------------
		' Function    : IsEmptyKey
		' Input       : A-LibraryItem-Key
		' Output      : bool -success or fail
		----------------------------------------------------------------------*/
		public static bool IsEmptyKey(String key)
		{
			bool bEmpty = false;

			if (null == key || 0 == key.Length)
			{
				bEmpty = true;
			}
			else
			{
				// A non-empty key still counts as empty when its first value, the file id in
				// SetKey's format, is missing.
				MxKey mxkItemKey = new MxKey(key);
				bEmpty = String.IsNullOrEmpty(mxkItemKey.Value1);
			}

			return bEmpty;
		}


		#region public methods
		/// <summary>
		/// Reset is virtual, so this call reaches a subclass override before that subclass's
		/// constructor body has run, and the overrides create their fields on demand. On failure
		/// the object is disposed and the exception rethrown.
		/// </summary>
		public Library()
		{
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

		/// <summary>
		/// Each field is created and added to FieldList on the first call only. Later calls clear
		/// the value, so FieldList never holds duplicates however often Reset runs.
		/// </summary>
		public virtual void Reset()
		{
			m_sID = null;
			m_sNumber = 0;

			if (null == Name)
			{                
                Name = new MxString(Dictionaries.Names.ProntoFileName, populateFieldLabels ? Dictionaries.Names.ProntoFileNameLabel : "", 0, (int)0x0103, true);
				FieldList.Add(Name);
			}
			else
				Name.m_sValue = "";

			if (null == Extension)
			{
                Extension = new MxString(Dictionaries.Names.ExtensionProntoFile, populateFieldLabels ? Dictionaries.Names.ProntoFileNameLabel : "", 0, 32, true);
				FieldList.Add(Extension);
			}
			else
				Extension.m_sValue = "";

			if (null == Description)
			{
                Description = new MxString(Dictionaries.Names.DescriptionFilterFile, populateFieldLabels ? Dictionaries.Names.ProntoFileNameLabel : "", 0, 255, true);
				FieldList.Add(Description);
			}
			else
				Description.m_sValue = "";

			if (null == Status)
			{
                Status = new MxInteger(Dictionaries.Names.ProntoFileStatus, populateFieldLabels ? Dictionaries.Names.ProntoFileNameLabel : "", 0, 9999, true);
				FieldList.Add(Status);
			}
			else
				Status.m_iValue = 0;

			if (null == Size)
			{
                Size = new MxInteger(Dictionaries.Names.ProntoFileSize, populateFieldLabels ? Dictionaries.Names.ProntoFileNameLabel : "", 0, Int32.MaxValue, true);
				FieldList.Add(Size);
			}
			else
				Size.m_iValue = 0;

			if (null == Owner)
			{
                Owner = new MxString(Dictionaries.Names.OwnerFile, populateFieldLabels ? Dictionaries.Names.ProntoFileNameLabel : "", 0, 512, true);
				FieldList.Add(Owner);
			}
			else
				Owner.m_sValue = "";

			if (null == m_mxsCreator)
			{
				m_mxsCreator = new MxString(Dictionaries.Names.CreatedByFile, populateFieldLabels ? Dictionaries.Names.ProntoFileNameLabel : "", 0, 512, true);
				FieldList.Add(m_mxsCreator);
			}
			else
				m_mxsCreator.m_sValue = "";

			if (null == m_mxsLastModifier)
			{
				m_mxsLastModifier = new MxString(Dictionaries.Names.ModifiedByFile, populateFieldLabels ? Dictionaries.Names.ProntoFileNameLabel : "", 0, 512, true);
				FieldList.Add(m_mxsLastModifier);
			}
			else
				m_mxsLastModifier.m_sValue = "";

			if (null == m_mxdCreationDate)
			{
                m_mxdCreationDate = new MxDateTime(Dictionaries.Names.DateCreatedFile, populateFieldLabels ? Dictionaries.Names.ProntoFileNameLabel : "", false, false);
				FieldList.Add(m_mxdCreationDate);
			}
			else
				m_mxdCreationDate.ValueNoCheck = "";

			if (null == m_mxdLastModificationDate)
			{
				m_mxdLastModificationDate = new MxDateTime(Dictionaries.Names.DateModifiedFile, populateFieldLabels ? Dictionaries.Names.ProntoFileNameLabel : "", false, false);
				FieldList.Add(m_mxdLastModificationDate);
			}
			else
				m_mxdLastModificationDate.ValueNoCheck = "";

			Status.m_iValue = 0;
			Size.m_iValue = 0;
			// Owner is marked as taking a user or group key and tied to the owner option list, and
			// these settings are applied again on every call.
			Owner.m_bMustBeUserOrGroupKey = true;
			Owner.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
			Owner.m_bOptionListExclusive = true;

			// For an item that does not override SetKey, the key then has an empty file id and
			// number 0.
			SetKey();
		}

		/// <summary>
		/// Takes Value1 as the file id and Value2 as the file number, the order SetKey writes. A
		/// null Value2 gives 0, because Convert.ToInt32 maps a null string to 0.
		/// </summary>
		public override void ResetKey(string keyStr)
		{
			MxKey mxkKey = new MxKey(keyStr);
			m_sID = mxkKey.Value1;
			m_sNumber = Convert.ToInt32(mxkKey.Value2);
			SetKey();
		}

		/// <summary>
		/// A plain cast: any m_itemType value comes through, even one with no named enum member.
		/// </summary>
		public virtual LibraryItemType ItemType
		{
			get {return (LibraryItemType)m_itemType;}
		}
		#endregion

		#region internal methods
		/// <summary>
		/// For example, file id F12 and number 3 give F12, the delimiter, then 3, under the file
		/// object name.
		/// </summary>
		internal virtual void SetKey()
		{
			m_key.ObjectName = Dictionaries.Objects.File;
			int objId = m_sNumber;
			m_key.Value = m_sID + MxKey.MULTIPLE_KEY_DELIMITER + objId;
		}

		/*----------------------------------------------------------------------
		' Function    : MakeKeyStr
		' Inputs      : User Id, User Number
		' Outputs     : a-Key-string
		----------------------------------------------------------------------*/
		internal static string MakeKeyStr(String userId, int userNumber)
		{
			MxKey mxkKey = new MxKey();

			mxkKey.ObjectName = Dictionaries.Objects.File;
			int objId = userNumber;
			mxkKey.Value = userId + MxKey.MULTIPLE_KEY_DELIMITER + objId;

			return mxkKey.ToString();
		}

		/*----------------------------------------------------------------------
		' Function    : __MakeIFolderObj
		' Updates     : ip-ILibrary
		' Outputs     : none
		----------------------------------------------------------------------*/
		internal void __MakeIFolderObj(ref ILibrary ip)
		{
			__MakeIFolderObj(ref ip, m_key.ToString());
		}

		/*----------------------------------------------------------------------
		' Function    : __MakeIFolderObj
		' Updates     : rip-ILibrary
		' Input       : Key of File
		' Outputs     : none
		----------------------------------------------------------------------*/
		internal static void __MakeIFolderObj(ref ILibrary rip, string userKeyStr)
		{
			// Rejects keys not made for the file object, then copies Value1 and Value2 into
			// Item_Id and Item_Number; nothing else in rip changes.
			MxKey mxkKey = new MxKey(userKeyStr);
			if (false == mxkKey.IsForObject(Dictionaries.Objects.File))
				throw new MxKeyTypeException(userKeyStr);

			rip.Item_Id = mxkKey.Value1;
			rip.Item_Number = Convert.ToInt32(mxkKey.Value2);
		}

		/// <summary>
		/// Loads every Library field from the record. The owner is cleared when Private is 0 and
		/// otherwise converted from Owner_Id to a user key; creator and modifier ids are converted
		/// the same way. Dates go through ValueNoCheck, and SetKey last makes m_key match the
		/// loaded id and number.
		/// </summary>
		internal virtual bool __UpdateFrom9_ILibrary(ILibrary rocLibrary)
		{
			m_sID = rocLibrary.Item_Id;

			m_sNumber = rocLibrary.Item_Number;

			Name.m_sValue = rocLibrary.Name;

			Extension.m_sValue = rocLibrary.Extension;

			Description.m_sValue = rocLibrary.Description;

			Size.m_iValue = rocLibrary.Size;

			Status.m_iValue = rocLibrary.Status;

			if (0 == rocLibrary.Private)
			{
				Owner.m_sValue = "";
			}
			else
			{
				string sOwner = User.GetUserKeyFromId(rocLibrary.Owner_Id);
				Owner.m_sValue = sOwner;
			}

			string sCreator = User.GetUserKeyFromId(rocLibrary.Creator_Id);
			m_mxsCreator.m_sValue = sCreator;

			string sLastModifier = User.GetUserKeyFromId(rocLibrary.Modified_By_Id);
			m_mxsLastModifier.m_sValue = sLastModifier;

			m_mxdCreationDate.ValueNoCheck = rocLibrary.Create_Date;

			m_mxdLastModificationDate.ValueNoCheck = rocLibrary.Last_Modify_Date;

			SetKey();

			return true;
		}

		/// <summary>
		/// Without bAlsoAddIfNoChildObject, an item with no id and number 0 is skipped with false;
		/// otherwise Item_Id is written directly, outside the change check. With it, Item_Id is not
		/// written at all. Other fields are written only when FieldPublicEqual returns true;
		/// creator, modifier and dates are never written back.
		/// </summary>
		internal virtual bool __SaveTo9_ILibrary(ILibrary rocLibrary, bool bAlsoAddIfNoChildObject, ref bool bIsChanged)
		{
			bIsChanged = false;

			if (!bAlsoAddIfNoChildObject)
			{
				if (null == m_sID && 0 == m_sNumber)
					return false;

				rocLibrary.Item_Id = m_sID;
			}

			if (FieldPublicEqual(rocLibrary.Item_Number, m_sNumber, ref bIsChanged))
			{
				rocLibrary.Item_Number = m_sNumber;
			}

			string sName = Name.m_sValue;
			if (FieldPublicEqual(rocLibrary.Name, sName, ref bIsChanged))
			{
				rocLibrary.Name = Name.m_sValue;
			}

			string sExt = Extension.m_sValue;
			if (FieldPublicEqual(rocLibrary.Extension, sExt, ref bIsChanged))
			{
				rocLibrary.Extension = Extension.m_sValue;
			}

			string sDes = Description.m_sValue;
			if (FieldPublicEqual(rocLibrary.Description, sDes, ref bIsChanged))
			{
				rocLibrary.Description = Description.m_sValue;
			}

			int iSize = Size.m_iValue;
			if (FieldPublicEqual(rocLibrary.Size, iSize, ref bIsChanged))
			{
				rocLibrary.Size = Size.m_iValue;
			}

			if (FieldPublicEqual(rocLibrary.Item_Type, m_itemType, ref bIsChanged))
			{
				rocLibrary.Item_Type = m_itemType;
			}

			int iStatus = Status.m_iValue;
			if (FieldPublicEqual(rocLibrary.Status, iStatus, ref bIsChanged))
			{
				rocLibrary.Status = Status.m_iValue;
			}
			// A non-empty owner key marks a private item, with Private 1 and the converted
			// Owner_Id. An empty owner sets only Private to 0 and leaves Owner_Id as it is.
			string sOwner = Owner.m_sValue;
			if (0 != sOwner.Length)
			{
				string convertOwnerId = User.GetUserIdFromKey(Owner.m_sValue);
				if (FieldPublicEqual(rocLibrary.Private, 1, ref bIsChanged))
				{
					rocLibrary.Private = 1;
				}
				if (FieldPublicEqual(rocLibrary.Owner_Id, convertOwnerId, ref bIsChanged))
				{
					rocLibrary.Owner_Id = convertOwnerId;
				}
			}
			else
			{
				if (FieldPublicEqual(rocLibrary.Private, 0, ref bIsChanged))
				{
					rocLibrary.Private = 0;
				}
			}

			return true;
		}

		/// <summary>
		/// Copies content fields only: spaces in the name become underscores, so My report becomes
		/// My_report. The file number is copied, but m_sID, creator, modifier and dates are not,
		/// and m_key is not rebuilt here.
		/// </summary>
		internal virtual void CopyFrom(Library rmxEmailAttachment)
		{
			Name.m_sValue = rmxEmailAttachment.Name.m_sValue.Replace(' ', '_');
			Extension.m_sValue = rmxEmailAttachment.Extension.m_sValue;
			Description.m_sValue = rmxEmailAttachment.Description.m_sValue;
			Size.m_iValue = rmxEmailAttachment.Size.m_iValue;
			Owner.m_sValue = rmxEmailAttachment.Owner.m_sValue;
			Status.m_iValue = rmxEmailAttachment.Status.m_iValue;
			
			m_sNumber = rmxEmailAttachment.m_sNumber;
		}
		#endregion
	}	// end of Library class
}
