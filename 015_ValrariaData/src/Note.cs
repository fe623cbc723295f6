using System;
using System.Resources;
using System.Runtime.InteropServices;

using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// A note (journal entry) of an address-book entry, opportunity, case or user, one row of the
	/// BridaTix Notes table. Its key is "Note" with the parent's client id, contact number and the
	/// row's sequence number.
	/// </summary>
	[Serializable()]
	public class Note : MxAbObject
	{
		// The journal kinds are stored as numbers; callers cast to and from int.
		public enum JournalType { }

		// The note fields whose labels the option lists show.
		public enum NoteField
		{
			AccountResource, AdminReviewDateResource, ApprovedByResource, Assigned, Author, CreationDateResource,
			ModificationDateResource, ModifiedByResource, Priority, Subject, SupportReviewDateResource,
			TrackingMessageCC, TrackingMessageReceivers
		}

		public MxString ClientId;
		public MxInteger ContactNumber;
		public MxInteger SequenceNumber;
		public MxInteger EntityType;
		public MxInteger Type;
		public MxString TypeName;
		public MxString Category;
		public MxString Creator;
		public MxString Owner;
		public MxString ReadAccess;
		public MxDateTime DateTime;
		public MxString Text;
		public MxInteger Attr;
		public MxInteger Private;

		public Note() : base()
		{
			Reset();
		}

		/// <summary>A new note for the record whose key is given (client id and contact number).</summary>
		public Note(string sParentKey) : base()
		{
			Reset();
			MxKey parent = new MxKey(sParentKey);
			ClientId.m_sValue = parent.Value1;
			int number;
			ContactNumber.m_iValue = int.TryParse(parent.Value2, out number) ? number : 0;
		}

		public override void ResetKey(string key)
		{
			m_key = new MxKey(key);
		}

		public void Reset()
		{
			ClientId = ResetString(ClientId, "Client_Id", 0, 24, true);
			ContactNumber = ResetInteger(ContactNumber, "Contact_Number", 0, int.MaxValue, true);
			SequenceNumber = ResetInteger(SequenceNumber, "Sequence_Number", 0, int.MaxValue, false);
			EntityType = ResetInteger(EntityType, "Entity_Type", 0, 9999, true);
			Type = ResetInteger(Type, "Type", 0, 9999, true);
			TypeName = ResetString(TypeName, "TypeName", 0, 128, false);
			Category = ResetString(Category, "Note_Type", 0, 64, true);
			Creator = ResetString(Creator, "Creator_Id", 0, 64, true);
			Owner = ResetString(Owner, "Owner_Id", 0, 64, true);
			ReadAccess = ResetString(ReadAccess, "ReadOnly_Id", 0, 64, true);
			Text = ResetString(Text, "Text", 0, int.MaxValue, true);
			Attr = ResetInteger(Attr, "NoteFlags", 0, int.MaxValue, true);
			Private = ResetInteger(Private, "Private", 0, 1, true);
			if (DateTime == null)
			{
				DateTime = new MxDateTime("Date", populateFieldLabels ? "Date" : "", true, true);
				FieldList.Add(DateTime);
			}
			else
				DateTime.ValueNoCheck = "";
			m_key = new MxKey();
		}

		private MxString ResetString(MxString field, string name, int min, int max, bool modifiable)
		{
			if (field == null)
			{
				field = new MxString(name, populateFieldLabels ? name : "", min, max, modifiable);
				FieldList.Add(field);
			}
			else
				field.m_sValue = "";
			return field;
		}

		private MxInteger ResetInteger(MxInteger field, string name, int min, int max, bool modifiable)
		{
			if (field == null)
			{
				field = new MxInteger(name, populateFieldLabels ? name : "", min, max, modifiable);
				FieldList.Add(field);
			}
			else
				field.m_iValue = 0;
			return field;
		}

		/// <summary>Reads the current row of the cursor; the key follows the row.</summary>
		internal bool ReadPropertiesFromMAAccess(INotes pNotes)
		{
			ClientId.m_sValue = pNotes.Client_Id;
			ContactNumber.m_iValue = pNotes.Contact_Number;
			SequenceNumber.m_iValue = pNotes.Sequence_Number;
			EntityType.m_iValue = pNotes.Entity_Type;
			Type.m_iValue = pNotes.Type;
			Category.m_sValue = pNotes.Note_Type;
			Creator.m_sValue = pNotes.Creator_Id;
			Owner.m_sValue = pNotes.Owner_Id;
			ReadAccess.m_sValue = pNotes.ReadOnly_Id;
			Text.m_sValue = pNotes.Text;
			Attr.m_iValue = pNotes.NoteFlags;
			Private.m_iValue = pNotes.Private;
			DateTime.ValueNoCheck = (pNotes.Date + " " + pNotes.Time).Trim();
			m_key = new MxKey();
			m_key.ObjectName = Resources.EntityName_Note;
			m_key.Value = ClientId.m_sValue + "@" + ContactNumber.m_iValue + "@" + SequenceNumber.m_iValue;
			return true;
		}

		/// <summary>
		/// Writes the fields into the cursor. An insert sets the parent's keys; an update keeps
		/// the row the cursor stands on. bLastModifyDateUpdated tells the caller to touch the parent.
		/// </summary>
		internal bool FillPropertiesIntoMAAccess(INotes pNotes, [MarshalAs(UnmanagedType.U1)] bool bInsert, ref bool bLastModifyDateUpdated)
		{
			if (bInsert)
			{
				pNotes.Client_Id = ClientId.m_sValue;
				pNotes.Contact_Number = ContactNumber.m_iValue;
				pNotes.Creator_Id = Creator.m_sValue;
			}
			pNotes.Entity_Type = EntityType.m_iValue;
			pNotes.Type = Type.m_iValue;
			pNotes.Note_Type = Category.m_sValue;
			pNotes.Owner_Id = Owner.m_sValue;
			pNotes.ReadOnly_Id = ReadAccess.m_sValue;
			pNotes.Text = Text.m_sValue;
			pNotes.NoteFlags = Attr.m_iValue;
			pNotes.Private = Private.m_iValue;
			pNotes.Date = DateTime.DateValue;
			pNotes.Time = DateTime.TimeValue;
			bLastModifyDateUpdated = true;
			return true;
		}

		/// <summary>Sets the cursor's key fields from a note key.</summary>
		internal static void KeyStrToMAAccessAttrs(ref INotes pNotes, string sKey)
		{
			MxKey key = new MxKey(sKey);
			if (!key.IsForObject(Resources.EntityName_Note))
				throw new MxKeyTypeException(sKey);
			pNotes.Client_Id = key.Value1;
			pNotes.Contact_Number = Convert.ToInt32(key.Value2);
			pNotes.Sequence_Number = Convert.ToInt32(key.Value3);
		}

		/// <summary>The key filter of a note search: the note itself, or all notes of an entry.</summary>
		internal static void SetFilters(ref INotes pNotes, string sKey)
		{
			MxKey key = new MxKey(sKey);
			if (key.IsForObject(Resources.EntityName_Note))
			{
				KeyStrToMAAccessAttrs(ref pNotes, sKey);
				return;
			}
			pNotes.Client_Id = key.Value1;
			int number;
			if (int.TryParse(key.Value2, out number))
				pNotes.Contact_Number = number;
		}

		internal string GetJournalTypeNameStr(JournalType type)
		{
			return type.ToString();
		}

		/// <summary>The label of a note field, as the customized strings or the resources give it.</summary>
		internal string GetFieldLabel(NoteField field)
		{
			return FindLabelString(CustomizedSharedStrings, fieldNamesResource, alternateFieldStringsResourceManager, field.ToString());
		}
	}

	/// <summary>A user's default for new notes of one entry type: the note row plus its font.</summary>
	[Serializable()]
	public class DefaultNote : Note
	{
		internal bool bTextOnly;
		public MxString FontName;
		public MxString FontSize;

		public DefaultNote() : base()
		{
			FontName = new MxString("FONT_NAME", "", 0, 64, true);
			FontSize = new MxString("FONT_SIZE", "", 0, 8, true);
		}
	}
}
