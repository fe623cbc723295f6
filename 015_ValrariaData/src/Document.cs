using System;
using System.Runtime.InteropServices;

using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// A document attached to an address-book entry, opportunity or case: one row of the BridaTix
	/// Letters table. Its key is "Document" with the row's record id.
	/// </summary>
	[Serializable()]
	public class Document : MxAbObject
	{
		internal const string DocumentObjectName = "Document";

		public MxInteger RecordId;
		public MxString ParentClientId;
		public MxInteger ParentContactNumber;
		public MxInteger ParentEntityType;
		public MxString Description;
		public MxString LongDescription;
		public MxDateTime DateTime;
		public MxString Creator;
		public MxString Owner;
		public MxString ReadAccess;
		public MxString Category;
		public MxString DocumentType;
		public MxInteger DocumentBytes;
		public MxInteger IsANote;
		public MxInteger IsAHyperlink;
		public MxString NoteText;
		/// <summary>The kind of document: the row's table (1 note, 3 stored e-mail, 12 hyperlink, ...).</summary>
		public MxInteger Type;

		public Document() : base()
		{
			Reset();
		}

		/// <summary>
		/// A new document for the record whose key is given: its client id, contact number and
		/// entity type (as Note(string sParentKey) takes them).
		/// </summary>
		public Document(string sParentKey) : base()
		{
			Reset();
			MxKey parent = new MxKey(sParentKey);
			ParentClientId.m_sValue = parent.Value1;
			int number;
			ParentContactNumber.m_iValue = int.TryParse(parent.Value2, out number) ? number : 0;
			ParentEntityType.m_iValue = GetEntityTypeFromKey(sParentKey, false);
		}

		public virtual void Reset()
		{
			RecordId = ResetInteger(RecordId, "Record_Id", false);
			ParentClientId = ResetString(ParentClientId, "Client_Id", 24, true);
			ParentContactNumber = ResetInteger(ParentContactNumber, "Contact_Number", true);
			ParentEntityType = ResetInteger(ParentEntityType, "Entity_Type", true);
			Description = ResetString(Description, "Description", 128, true);
			LongDescription = ResetString(LongDescription, "LongDescription", int.MaxValue, true);
			Creator = ResetString(Creator, "Creator_Id", 64, false);
			Owner = ResetString(Owner, "Owner_Id", 64, true);
			ReadAccess = ResetString(ReadAccess, "ReadOnly_Id", 64, true);
			Category = ResetString(Category, "Category", 64, true);
			DocumentType = ResetString(DocumentType, "Ole_Doc_Type", 64, true);
			DocumentBytes = ResetInteger(DocumentBytes, "Doc_Size", false);
			IsANote = ResetInteger(IsANote, "IsANote", false);
			IsAHyperlink = ResetInteger(IsAHyperlink, "IsAHyperlink", false);
			NoteText = ResetString(NoteText, "NoteText", int.MaxValue, true);
			Type = ResetInteger(Type, "Table_Id", false);
			if (DateTime == null)
			{
				DateTime = new MxDateTime("DateCol", populateFieldLabels ? "DateCol" : "", true, true);
				FieldList.Add(DateTime);
			}
			else
				DateTime.ValueNoCheck = "";
		}

		private MxString ResetString(MxString field, string name, int max, bool modifiable)
		{
			if (field == null)
			{
				field = new MxString(name, populateFieldLabels ? name : "", 0, max, modifiable);
				FieldList.Add(field);
			}
			else
				field.m_sValue = "";
			return field;
		}

		private MxInteger ResetInteger(MxInteger field, string name, bool modifiable)
		{
			if (field == null)
			{
				field = new MxInteger(name, populateFieldLabels ? name : "", 0, int.MaxValue, modifiable);
				FieldList.Add(field);
			}
			else
				field.m_iValue = 0;
			return field;
		}

		public override void ResetKey(string sKey)
		{
			MxKey key = new MxKey(sKey);
			if (!key.IsForObject(DocumentObjectName))
				throw new MxKeyTypeException(sKey);
			RecordId.m_iValue = Convert.ToInt32(key.Value);
			BuildKey();
		}

		private void BuildKey()
		{
			m_key.ObjectName = DocumentObjectName;
			m_key.Value = RecordId.ToString();
		}

		/// <summary>
		/// Loads the current row. Owner and ReadAccess stay blank unless the row's Private and
		/// ReadPriv flags are set. A row in table 5 with document type 0 is a note.
		/// </summary>
		internal bool LoadFromLetters(ILetters letters)
		{
			RecordId.m_iValue = letters.Record_Id;
			ParentClientId.m_sValue = letters.Client_Id;
			ParentContactNumber.m_iValue = letters.Contact_Number;
			ParentEntityType.m_iValue = letters.Entity_Type;
			Description.m_sValue = letters.Description;
			DateTime.ValueNoCheck = letters.DateCol;
			Creator.m_sValue = letters.Creator_Id;
			Category.m_sValue = letters.Category;
			DocumentType.m_sValue = letters.Ole_Doc_Type;
			DocumentBytes.m_iValue = letters.Doc_Size;
			Type.m_iValue = letters.Table_Id;
			Owner.m_sValue = 0 == letters.Private ? "" : letters.Owner_Id;
			ReadAccess.m_sValue = 0 == letters.Private || 0 == letters.ReadPriv ? "" : letters.ReadOnly_Id;
			IsANote.m_iValue = (0 == letters.DType && 5 == letters.Table_Id) ? 1 : 0;
			IsAHyperlink.m_iValue = (0 == letters.DType && 12 == letters.Table_Id) ? 1 : 0;
			BuildKey();
			return true;
		}

		/// <summary>
		/// Writes the changed fields into the current row; bChanged tells whether any was. An
		/// update (bInsert false) needs the record id.
		/// </summary>
		internal bool SaveToLetters(ILetters letters, [MarshalAs(UnmanagedType.U1)] bool bInsert, ref bool bChanged)
		{
			bChanged = false;
			if (!bInsert)
			{
				if (0 == RecordId.m_iValue)
					return false;
				if (FieldPublicEqual(letters.Record_Id, RecordId.m_iValue, ref bChanged))
					letters.Record_Id = RecordId.m_iValue;
			}
			if (FieldPublicEqual(letters.Client_Id, ParentClientId.m_sValue, ref bChanged))
				letters.Client_Id = ParentClientId.m_sValue;
			if (FieldPublicEqual(letters.Contact_Number, ParentContactNumber.m_iValue, ref bChanged))
				letters.Contact_Number = ParentContactNumber.m_iValue;
			if (0 < ParentEntityType.m_iValue && FieldPublicEqual(letters.Entity_Type, ParentEntityType.m_iValue, ref bChanged))
				letters.Entity_Type = ParentEntityType.m_iValue;
			if (FieldPublicEqual(letters.Description, Description.m_sValue, ref bChanged))
				letters.Description = Description.m_sValue;
			if (FieldPublicEqual(letters.DateCol, DateTime.Value, ref bChanged))
				letters.DateCol = DateTime.Value;
			if (FieldPublicEqual(letters.Category, Category.m_sValue, ref bChanged))
				letters.Category = Category.m_sValue;
			int iPrivate = 0 == Owner.m_sValue.Length ? 0 : 1;
			int iReadPriv = 0 == iPrivate || 0 == ReadAccess.m_sValue.Length ? 0 : 1;
			if (FieldPublicEqual(letters.Private, iPrivate, ref bChanged))
				letters.Private = iPrivate;
			if (FieldPublicEqual(letters.ReadPriv, iReadPriv, ref bChanged))
				letters.ReadPriv = iReadPriv;
			if (1 == iPrivate && FieldPublicEqual(letters.Owner_Id, Owner.m_sValue, ref bChanged))
				letters.Owner_Id = Owner.m_sValue;
			if (1 == iReadPriv && FieldPublicEqual(letters.ReadOnly_Id, ReadAccess.m_sValue, ref bChanged))
				letters.ReadOnly_Id = ReadAccess.m_sValue;
			return true;
		}

		/// <summary>Filters the cursor to this document's row.</summary>
		internal void SetLettersFilter(ref ILetters letters)
		{
			LocateDocument(ref letters, m_key.ToString());
		}

		/// <summary>Filters the cursor to the row of a document key.</summary>
		internal static void LocateDocument(ref ILetters letters, string sKey)
		{
			MxKey key = new MxKey(sKey);
			if (!key.IsForObject(DocumentObjectName))
				throw new MxKeyTypeException(sKey);
			letters.Record_Id = Convert.ToInt32(key.Value);
		}

		/// <summary>
		/// The key filter of a document search: a document key selects that row, an entry key all
		/// documents of the entry.
		/// </summary>
		internal static void SetKeyFilter(ref ILetters letters, string sKey)
		{
			MxKey key = new MxKey(sKey);
			if (key.IsForObject(DocumentObjectName))
			{
				LocateDocument(ref letters, sKey);
				return;
			}
			letters.Client_Id = key.Value1;
			int number;
			if (int.TryParse(key.Value2, out number))
				letters.Contact_Number = number;
		}
	}
}
