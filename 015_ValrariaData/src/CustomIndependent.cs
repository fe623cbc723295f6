/*
 * Holds one custom record as a set of typed field objects and moves it between those fields and a
 * BridaTix.ICustomIndependent record. The constructor runs Reset, which creates every field on
 * first use and registers it in FieldList, or only clears it on later calls. LoadFromRecord fills
 * the fields from a record, and SaveToRecord copies changed values back; both convert between user
 * ids and user keys through User. The object key is built by UpdateObjectKey from CustomId and
 * CustomNumber. It ties the instance to ResetKey, FillRecordFromKey and the static key helpers,
 * and every method here that assigns either field calls UpdateObjectKey afterwards.
 */
using System;
using Valraria;
using ValrariaShared;


namespace Valraria.Data
{
	/// <summary>
	/// The Valraria CustomIndependent class.
	/// </summary>
	//--------------------------------------------------------------------
	public class CustomIndependent : MxAbObject
	//--------------------------------------------------------------------
	{
		/// <summary>
		/// Holds the record's numeric id. SaveToRecord refuses to save while it is 0 unless
		/// bAcceptFieldNull is set. Reset builds it with 1 and 1000000 yet clears an existing one
		/// to 0, so a reset object fails that check.
		/// </summary>
		internal MxInteger RecordId;
		//--------------------------------------------------------------------
		public MxString CustomId;
		/// <summary>
		/// Together with CustomId this forms the object key. LoadFromRecord marks both unmodifiable
		/// once a record is loaded, and ResetKey and FillRecordFromKeyString parse them back out of
		/// a key string.
		/// </summary>
		public MxInteger CustomNumber;
		public MxString Creator;
		public MxDateTime CreationDate;
		/// <summary>
		/// Owner and ReadAccess hold user keys rather than the stored ids. An empty Owner stands
		/// for a non-private record in both LoadFromRecord and SaveToRecord.
		/// </summary>
		public MxString Owner;
		public MxString ReadAccess;
		public MxString ApplicationId;
		public MxString Name;
		public MxString Description;
		/// <summary>
		/// The Text, Number, Date and Currency slots are generic columns copied one to one by
		/// LoadFromRecord and SaveToRecord, with no conversion apart from how dates are read and
		/// written.
		/// </summary>
		public MxString Text1;
		public MxString Text2;
		public MxString Text3;
		public MxString Text4;
		public MxInteger Number1;
		public MxInteger Number2;
		public MxInteger Number3;
		public MxInteger Number4;
		public MxInteger Number5;
		public MxInteger Number6;
		public MxInteger Number7;
		public MxInteger Number8;
		public MxDateTime Date1;
		public MxDateTime Date2;
		public MxDateTime Date3;
		public MxDateTime Date4;
		public MxDouble Currency1;
		public MxDouble Currency2;
		public MxDouble Currency3;
		public MxDouble Currency4;
		/// <summary>
		/// Creator and ModifiedBy are filled from record ids in LoadFromRecord but have no step in
		/// SaveToRecord.
		/// </summary>
		public MxString ModifiedBy;
		public MxDateTime LastModifyDate;
		//--------------------------------------------------------------------
		public CustomIndependent() : base()
		//--------------------------------------------------------------------
		{
			// If Reset throws partway, the base is disposed before the exception is passed on by
			// throw;, which keeps the original stack trace.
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
		//--------------------------------------------------------------------
		private void ReleaseResources()
		//--------------------------------------------------------------------
		{
		}
		//--------------------------------------------------------------------
		public void Reset()
		//--------------------------------------------------------------------
		{
			// Each field follows the same pattern. While the field is still null, as on the first
			// call from the constructor, it is created, given a label only if populateFieldLabels
			// is set, and appended to FieldList; otherwise only its value is cleared. FieldList
			// therefore gets each field once, in the order of these blocks, and repeated Reset
			// calls add no duplicates.
			MxInteger fieldId = RecordId;
			string sLabel;
			MxInteger pInt;
			MxDateTime pDate;
			MxString pString;
			MxDouble pFloat;
			int iListId;
			if (fieldId == null)
			{
				// Skipping the lookup leaves an empty label that the field keeps, since later
				// Reset calls take the else branch and never revisit labels.
				if (populateFieldLabels)
					sLabel = StringLookup.coe(78965);
				else
					sLabel = "";
				RecordId = new MxInteger(StringLookup.coe(3054), sLabel, 1, 1000000, false);
				FieldList.Add(RecordId);
			}
			else
				fieldId.m_iValue = 0;
			pString = CustomId;
			if (pString == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(78868);
				else
					sLabel = "";
				CustomId = new MxString(StringLookup.coe(78899), sLabel, 0, 60, true);
				FieldList.Add(CustomId);
			}
			else
				pString.m_sValue = "";
			pInt = CustomNumber;
			if (pInt == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(78908);
				else
					sLabel = "";
				CustomNumber = new MxInteger(StringLookup.coe(117727), sLabel, 0, 59999, true);
				FieldList.Add(CustomNumber);
			}
			else
				pInt.m_iValue = 0;
			pString = Creator;
			if (pString == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117740);
				else
					sLabel = "";
				Creator = new MxString(StringLookup.coe(25896), sLabel, 0, 500, false);
				FieldList.Add(Creator);
			}
			else
				pString.m_sValue = "";
			pDate = CreationDate;
			if (pDate == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117642);
				else
					sLabel = "";
				CreationDate = new MxDateTime(StringLookup.coe(25930), sLabel, true, true);
				FieldList.Add(CreationDate);
			}
			else
				pDate.ValueNoCheck = "";
			pString = Owner;
			if (pString == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117677);
				else
					sLabel = "";
				Owner = new MxString(StringLookup.coe(25757), sLabel, 0, 500, true);
				FieldList.Add(Owner);
			}
			else
				pString.m_sValue = "";
			pString = ReadAccess;
			if (pString == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117577);
				else
					sLabel = "";
				ReadAccess = new MxString(StringLookup.coe(25683), sLabel, 0, 500, true);
				FieldList.Add(ReadAccess);
			}
			else
				pString.m_sValue = "";
			pString = ApplicationId;
			if (pString == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117610);
				else
					sLabel = "";
				ApplicationId = new MxString(StringLookup.coe(117518), sLabel, 0, 24, true);
				FieldList.Add(ApplicationId);
			}
			else
				pString.m_sValue = "";
			pString = Name;
			if (pString == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117532);
				else
					sLabel = "";
				Name = new MxString(StringLookup.coe(2801), sLabel, 0, 80, true);
				FieldList.Add(Name);
			}
			else
				pString.m_sValue = "";
			pString = Description;
			if (pString == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117559);
				else
					sLabel = "";
				Description = new MxString(StringLookup.coe(27932), sLabel, 0, 1024, true);
				FieldList.Add(Description);
			}
			else
				pString.m_sValue = "";
			pString = Text1;
			if (pString == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117465);
				else
					sLabel = "";
				Text1 = new MxString(StringLookup.coe(117493), sLabel, 0, 255, true);
				FieldList.Add(Text1);
			}
			else
				pString.m_sValue = "";
			pString = Text2;
			if (pString == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117499);
				else
					sLabel = "";
				Text2 = new MxString(StringLookup.coe(117399), sLabel, 0, 255, true);
				FieldList.Add(Text2);
			}
			else
				pString.m_sValue = "";
			pString = Text3;
			if (pString == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117405);
				else
					sLabel = "";
				Text3 = new MxString(StringLookup.coe(117433), sLabel, 0, 255, true);
				FieldList.Add(Text3);
			}
			else
				pString.m_sValue = "";
			pString = Text4;
			if (pString == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117439);
				else
					sLabel = "";
				Text4 = new MxString(StringLookup.coe(117339), sLabel, 0, 255, true);
				FieldList.Add(Text4);
			}
			else
				pString.m_sValue = "";
			pInt = Number1;
			if (pInt == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117345);
				else
					sLabel = "";
				Number1 = new MxInteger(StringLookup.coe(117375), sLabel, -1000000000, 1000000000, true);
				FieldList.Add(Number1);
			}
			else
				pInt.m_iValue = 0;
			pInt = Number2;
			if (pInt == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117255);
				else
					sLabel = "";
				Number2 = new MxInteger(StringLookup.coe(117285), sLabel, -1000000000, 1000000000, true);
				FieldList.Add(Number2);
			}
			else
				pInt.m_iValue = 0;
			pInt = Number3;
			if (pInt == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117293);
				else
					sLabel = "";
				Number3 = new MxInteger(StringLookup.coe(117195), sLabel, -1000000000, 1000000000, true);
				FieldList.Add(Number3);
			}
			else
				pInt.m_iValue = 0;
			pInt = Number4;
			if (pInt == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117203);
				else
					sLabel = "";
				Number4 = new MxInteger(StringLookup.coe(117233), sLabel, -1000000000, 1000000000, true);
				FieldList.Add(Number4);
			}
			else
				pInt.m_iValue = 0;
			pInt = Number5;
			if (pInt == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117241);
				else
					sLabel = "";
				Number5 = new MxInteger(StringLookup.coe(117143), sLabel, -1000000000, 1000000000, true);
				FieldList.Add(Number5);
			}
			else
				pInt.m_iValue = 0;
			pInt = Number6;
			if (pInt == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117151);
				else
					sLabel = "";
				Number6 = new MxInteger(StringLookup.coe(117181), sLabel, -1000000000, 1000000000, true);
				FieldList.Add(Number6);
			}
			else
				pInt.m_iValue = 0;
			pInt = Number7;
			if (pInt == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117061);
				else
					sLabel = "";
				Number7 = new MxInteger(StringLookup.coe(117091), sLabel, -1000000000, 1000000000, true);
				FieldList.Add(Number7);
			}
			else
				pInt.m_iValue = 0;
			pInt = Number8;
			if (pInt == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117099);
				else
					sLabel = "";
				Number8 = new MxInteger(StringLookup.coe(117001), sLabel, -1000000000, 1000000000, true);
				FieldList.Add(Number8);
			}
			else
				pInt.m_iValue = 0;
			pDate = Date1;
			if (pDate == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117009);
				else
					sLabel = "";
				Date1 = new MxDateTime(StringLookup.coe(117037), sLabel, true, true);
				FieldList.Add(Date1);
			}
			else
				pDate.ValueNoCheck = "";
			pDate = Date2;
			if (pDate == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(117043);
				else
					sLabel = "";
				Date2 = new MxDateTime(StringLookup.coe(116943), sLabel, true, true);
				FieldList.Add(Date2);
			}
			else
				pDate.ValueNoCheck = "";
			pDate = Date3;
			if (pDate == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(116949);
				else
					sLabel = "";
				Date3 = new MxDateTime(StringLookup.coe(116977), sLabel, true, true);
				FieldList.Add(Date3);
			}
			else
				pDate.ValueNoCheck = "";
			pDate = Date4;
			if (pDate == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(116983);
				else
					sLabel = "";
				Date4 = new MxDateTime(StringLookup.coe(116883), sLabel, true, true);
				FieldList.Add(Date4);
			}
			else
				pDate.ValueNoCheck = "";
			pFloat = Currency1;
			if (pFloat == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(116889);
				else
					sLabel = "";
				Currency1 = new MxDouble(StringLookup.coe(116921), sLabel, -1000000000.0, 1000000000.0, 8, true);
				FieldList.Add(Currency1);
			}
			else
				pFloat.m_dValue = 0.0;
			pFloat = Currency2;
			if (pFloat == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(116803);
				else
					sLabel = "";
				Currency2 = new MxDouble(StringLookup.coe(116835), sLabel, -1000000000.0, 1000000000.0, 8, true);
				FieldList.Add(Currency2);
			}
			else
				pFloat.m_dValue = 0.0;
			pFloat = Currency3;
			if (pFloat == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(116845);
				else
					sLabel = "";
				Currency3 = new MxDouble(StringLookup.coe(116749), sLabel, -1000000000.0, 1000000000.0, 8, true);
				FieldList.Add(Currency3);
			}
			else
				pFloat.m_dValue = 0.0;
			pFloat = Currency4;
			if (pFloat == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(116759);
				else
					sLabel = "";
				Currency4 = new MxDouble(StringLookup.coe(116791), sLabel, -1000000000.0, 1000000000.0, 8, true);
				FieldList.Add(Currency4);
			}
			else
				pFloat.m_dValue = 0.0;
			// LastModifyDate is created before ModifiedBy, so these two join FieldList in the
			// reverse of their declaration order.
			pDate = LastModifyDate;
			if (pDate == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(118721);
				else
					sLabel = "";
				LastModifyDate = new MxDateTime(StringLookup.coe(26080), sLabel, true, true);
				FieldList.Add(LastModifyDate);
			}
			else
				pDate.ValueNoCheck = "";
			pString = ModifiedBy;
			if (pString == null)
			{
				if (populateFieldLabels)
					sLabel = StringLookup.coe(118758);
				else
					sLabel = "";
				ModifiedBy = new MxString(StringLookup.coe(25826), sLabel, 0, 500, true);
				FieldList.Add(ModifiedBy);
			}
			else
				pString.m_sValue = "";
			// These settings run on every Reset, not only when the fields are created. They depend
			// on Owner, ReadAccess, ModifiedBy and Creator having been created by the blocks
			// above, so moving them earlier would dereference null fields on the first call.
			Owner.m_bMustBeUserOrGroupKey = true;
			iListId = Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
			Owner.m_iOptionListId = iListId;
			Owner.m_bOptionListExclusive = true;
			ReadAccess.m_bMustBeUserOrGroupKey = true;
			iListId = Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
			ReadAccess.m_iOptionListId = iListId;
			ReadAccess.m_bOptionListExclusive = true;
			// ModifiedBy and Creator share the creator option list. Unlike Owner and ReadAccess,
			// they are neither marked exclusive nor limited to user or group keys here.
			iListId = Convert.ToInt32(OptionListID.OPTIONLIST_CREATOR);
			ModifiedBy.m_iOptionListId = iListId;
			iListId = Convert.ToInt32(OptionListID.OPTIONLIST_CREATOR);
			Creator.m_iOptionListId = iListId;
			// The key is rebuilt from the just-cleared CustomId and CustomNumber, so after Reset
			// it no longer matches any earlier record's key.
			UpdateObjectKey();
		}
		//--------------------------------------------------------------------
		internal bool LoadFromRecord(BridaTix.ICustomIndependent pAccessObject)
		//--------------------------------------------------------------------
		{
			// Copies every stored column into the fields by writing their value members directly,
			// apart from the dates, which go through ValueNoCheck. Creator, ModifiedBy, Owner and
			// ReadAccess ids pass through User.GetUserKeyFromId before being stored. The method always returns
			// true.
			string sValue;
			int iValue;
			// Record_Id is copied as it is. A record with id 0 loads without complaint but then
			// fails SaveToRecord unless bAcceptFieldNull is set.
			int iId = pAccessObject.Record_Id;
			RecordId.m_iValue = iId;
			sValue = pAccessObject.Custom_Id;
			CustomId.m_sValue = sValue;
			// Custom_Number goes through Convert.ToInt32, while the Number slots are assigned
			// directly.
			iValue = Convert.ToInt32(pAccessObject.Custom_Number);
			CustomNumber.m_iValue = iValue;
			sValue = User.GetUserKeyFromId(pAccessObject.Creator_Id);
			Creator.m_sValue = sValue;
			CreationDate.ValueNoCheck = pAccessObject.Create_Date;
			sValue = pAccessObject.App_Id;
			ApplicationId.m_sValue = sValue;
			sValue = pAccessObject.Name;
			Name.m_sValue = sValue;
			sValue = pAccessObject.Description;
			Description.m_sValue = sValue;
			sValue = pAccessObject.Text1;
			Text1.m_sValue = sValue;
			sValue = pAccessObject.Text2;
			Text2.m_sValue = sValue;
			sValue = pAccessObject.Text3;
			Text3.m_sValue = sValue;
			sValue = pAccessObject.Text4;
			Text4.m_sValue = sValue;
			iValue = pAccessObject.Number1;
			Number1.m_iValue = iValue;
			iValue = pAccessObject.Number2;
			Number2.m_iValue = iValue;
			iValue = pAccessObject.Number3;
			Number3.m_iValue = iValue;
			iValue = pAccessObject.Number4;
			Number4.m_iValue = iValue;
			iValue = pAccessObject.Number5;
			Number5.m_iValue = iValue;
			iValue = pAccessObject.Number6;
			Number6.m_iValue = iValue;
			iValue = pAccessObject.Number7;
			Number7.m_iValue = iValue;
			iValue = pAccessObject.Number8;
			Number8.m_iValue = iValue;
			Date1.ValueNoCheck = pAccessObject.Date1;
			Date2.ValueNoCheck = pAccessObject.Date2;
			Date3.ValueNoCheck = pAccessObject.Date3;
			Date4.ValueNoCheck = pAccessObject.Date4;
			double dValue = pAccessObject.Currency1;
			Currency1.m_dValue = dValue;
			dValue = pAccessObject.Currency2;
			Currency2.m_dValue = dValue;
			dValue = pAccessObject.Currency3;
			Currency3.m_dValue = dValue;
			dValue = pAccessObject.Currency4;
			Currency4.m_dValue = dValue;
			LastModifyDate.ValueNoCheck = pAccessObject.Last_Modify_Date;
			sValue = User.GetUserKeyFromId(pAccessObject.Modified_By_Id);
			ModifiedBy.m_sValue = sValue;
			// Example: Private 1 with ReadPriv 0 gives an Owner key taken from Owner_Id and an
			// empty ReadAccess. Private 0 empties both, whatever Owner_Id and ReadOnly_Id hold.
			if (0 != pAccessObject.Private)
			{
				sValue = User.GetUserKeyFromId(pAccessObject.Owner_Id);
				Owner.m_sValue = sValue;
				if (0 != pAccessObject.ReadPriv)
				{
					sValue = User.GetUserKeyFromId(pAccessObject.ReadOnly_Id);
					ReadAccess.m_sValue = sValue;
				}
				else
				{
					ReadAccess.m_sValue = "";
				}
			}
			else
			{
				Owner.m_sValue = "";
				ReadAccess.m_sValue = "";
			}
			// From here CustomId and CustomNumber carry m_bModifiable false. UpdateObjectKey then
			// derives m_key from the loaded values, so GetItem and FillRecordFromKey work with
			// this record's key.
			CustomId.m_bModifiable = false;
			CustomNumber.m_bModifiable = false;
			UpdateObjectKey();
			return true;
		}
		//--------------------------------------------------------------------
		internal virtual bool SaveToRecord(BridaTix.ICustomIndependent pAccessObject, bool bAcceptFieldNull, ref bool bModified)
		//--------------------------------------------------------------------
		{
			// bModified starts false and is passed by reference into every FieldPublicEqual call,
			// and each column is written only when that call returns true. The return value is
			// false only when bAcceptFieldNull is false and RecordId is 0, and that early return
			// happens before any column is touched.
			bool bSaved = false;
			bModified = bSaved;
			string sValue;
			int iValue;
			// With bAcceptFieldNull set, Record_Id is neither checked nor written.
			if (!bAcceptFieldNull)
			{
				iValue = RecordId.m_iValue;
				if (0 == iValue)
					return false;
				if (FieldPublicEqual(pAccessObject.Record_Id, iValue, ref bModified))
				{
					pAccessObject.Record_Id = RecordId.m_iValue;
				}
			}
			sValue = CustomId.m_sValue;
			if (FieldPublicEqual(pAccessObject.Custom_Id, sValue, ref bModified))
			{
				pAccessObject.Custom_Id = CustomId.m_sValue;
			}
			iValue = CustomNumber.m_iValue;
			if (FieldPublicEqual(pAccessObject.Custom_Number, iValue, ref bModified))
			{
				pAccessObject.Custom_Number = CustomNumber.m_iValue;
			}
			sValue = ApplicationId.m_sValue;
			if (FieldPublicEqual(pAccessObject.App_Id, sValue, ref bModified))
			{
				pAccessObject.App_Id = ApplicationId.m_sValue;
			}
			sValue = Name.m_sValue;
			if (FieldPublicEqual(pAccessObject.Name, sValue, ref bModified))
			{
				pAccessObject.Name = Name.m_sValue;
			}
			sValue = Description.m_sValue;
			if (FieldPublicEqual(pAccessObject.Description, sValue, ref bModified))
			{
				pAccessObject.Description = Description.m_sValue;
			}
			sValue = Text1.m_sValue;
			if (FieldPublicEqual(pAccessObject.Text1, sValue, ref bModified))
			{
				pAccessObject.Text1 = Text1.m_sValue;
			}
			sValue = Text2.m_sValue;
			if (FieldPublicEqual(pAccessObject.Text2, sValue, ref bModified))
			{
				pAccessObject.Text2 = Text2.m_sValue;
			}
			sValue = Text3.m_sValue;
			if (FieldPublicEqual(pAccessObject.Text3, sValue, ref bModified))
			{
				pAccessObject.Text3 = Text3.m_sValue;
			}
			sValue = Text4.m_sValue;
			if (FieldPublicEqual(pAccessObject.Text4, sValue, ref bModified))
			{
				pAccessObject.Text4 = Text4.m_sValue;
			}
			iValue = Number1.m_iValue;
			if (FieldPublicEqual(pAccessObject.Number1, iValue, ref bModified))
			{
				pAccessObject.Number1 = Number1.m_iValue;
			}
			iValue = Number2.m_iValue;
			if (FieldPublicEqual(pAccessObject.Number2, iValue, ref bModified))
			{
				pAccessObject.Number2 = Number2.m_iValue;
			}
			iValue = Number3.m_iValue;
			if (FieldPublicEqual(pAccessObject.Number3, iValue, ref bModified))
			{
				pAccessObject.Number3 = Number3.m_iValue;
			}
			iValue = Number4.m_iValue;
			if (FieldPublicEqual(pAccessObject.Number4, iValue, ref bModified))
			{
				pAccessObject.Number4 = Number4.m_iValue;
			}
			iValue = Number5.m_iValue;
			if (FieldPublicEqual(pAccessObject.Number5, iValue, ref bModified))
			{
				pAccessObject.Number5 = Number5.m_iValue;
			}
			iValue = Number6.m_iValue;
			if (FieldPublicEqual(pAccessObject.Number6, iValue, ref bModified))
			{
				pAccessObject.Number6 = Number6.m_iValue;
			}
			iValue = Number7.m_iValue;
			if (FieldPublicEqual(pAccessObject.Number7, iValue, ref bModified))
			{
				pAccessObject.Number7 = Number7.m_iValue;
			}
			iValue = Number8.m_iValue;
			if (FieldPublicEqual(pAccessObject.Number8, iValue, ref bModified))
			{
				pAccessObject.Number8 = Number8.m_iValue;
			}
			// Dates are compared and written through Value, while LoadFromRecord sets them through
			// ValueNoCheck.
			if (FieldPublicEqual(pAccessObject.Date1, Date1.Value, ref bModified))
			{
				pAccessObject.Date1 = Date1.Value;
			}
			if (FieldPublicEqual(pAccessObject.Date2, Date2.Value, ref bModified))
			{
				pAccessObject.Date2 = Date2.Value;
			}
			if (FieldPublicEqual(pAccessObject.Date3, Date3.Value, ref bModified))
			{
				pAccessObject.Date3 = Date3.Value;
			}
			if (FieldPublicEqual(pAccessObject.Date4, Date4.Value, ref bModified))
			{
				pAccessObject.Date4 = Date4.Value;
			}
			double dValue = Currency1.m_dValue;
			if (FieldPublicEqual(pAccessObject.Currency1, dValue, ref bModified))
			{
				pAccessObject.Currency1 = Currency1.m_dValue;
			}
			dValue = Currency2.m_dValue;
			if (FieldPublicEqual(pAccessObject.Currency2, dValue, ref bModified))
			{
				pAccessObject.Currency2 = Currency2.m_dValue;
			}
			dValue = Currency3.m_dValue;
			if (FieldPublicEqual(pAccessObject.Currency3, dValue, ref bModified))
			{
				pAccessObject.Currency3 = Currency3.m_dValue;
			}
			dValue = Currency4.m_dValue;
			if (FieldPublicEqual(pAccessObject.Currency4, dValue, ref bModified))
			{
				pAccessObject.Currency4 = Currency4.m_dValue;
			}
			if (FieldPublicEqual(pAccessObject.Last_Modify_Date, LastModifyDate.Value, ref bModified))
			{
				pAccessObject.Last_Modify_Date = LastModifyDate.Value;
			}
			// A non-empty Owner sets Private to 1 and writes the id converted by User.GetUserIdFromKey.
			// ReadAccess is considered only in that case. An empty Owner sets both Private and
			// ReadPriv to 0, and Owner_Id and ReadOnly_Id are left as they were.
			sValue = Owner.m_sValue;
			if (0 != sValue.Length)
			{
				string sOwnerId = User.GetUserIdFromKey(Owner.m_sValue);
				if (FieldPublicEqual(pAccessObject.Private, 1, ref bModified))
				{
					pAccessObject.Private = 1;
				}
				if (FieldPublicEqual(pAccessObject.Owner_Id, sOwnerId, ref bModified))
				{
					pAccessObject.Owner_Id = sOwnerId;
				}
				// Example: a set Owner with an empty ReadAccess writes Private 1 and ReadPriv 0
				// and leaves the old ReadOnly_Id in place. LoadFromRecord then ignores that id,
				// because it reads ReadOnly_Id only when ReadPriv is non-zero.
				sValue = ReadAccess.m_sValue;
				if (0 != sValue.Length)
				{
					string sReadId = User.GetUserIdFromKey(ReadAccess.m_sValue);
					if (FieldPublicEqual(pAccessObject.ReadPriv, 1, ref bModified))
					{
						pAccessObject.ReadPriv = 1;
					}
					if (FieldPublicEqual(pAccessObject.ReadOnly_Id, sReadId, ref bModified))
					{
						pAccessObject.ReadOnly_Id = sReadId;
					}
				}
				else if (FieldPublicEqual(pAccessObject.ReadPriv, 0, ref bModified))
				{
					pAccessObject.ReadPriv = 0;
				}
			}
			else
			{
				if (FieldPublicEqual(pAccessObject.Private, 0, ref bModified))
				{
					pAccessObject.Private = 0;
				}
				if (FieldPublicEqual(pAccessObject.ReadPriv, 0, ref bModified))
				{
					pAccessObject.ReadPriv = 0;
				}
			}
			// Reaching this point always yields true, whether or not any column changed, so
			// callers learn of changes only through bModified.
			return true;
		}
		//--------------------------------------------------------------------
		internal void UpdateObjectKey()
		//--------------------------------------------------------------------
		{
			// m_key.Value joins CustomId and CustomNumber with a fixed separator string. For
			// example, CustomId "A" and CustomNumber 5 give "A", then the separator, then "5".
			// ToCustomIndependentKey sets the same object name and value layout, which is what
			// CustomIndependentList.GetItem compares against.
			m_key.ObjectName = StringLookup.coe(22991);
			m_key.Value = CustomId.ToString() + StringLookup.coe(17518) + CustomNumber.ToString();
		}
		//--------------------------------------------------------------------
		internal void FillRecordFromKey(ref BridaTix.ICustomIndependent pAccessObject)
		//--------------------------------------------------------------------
		{
			// Uses the key as last computed by UpdateObjectKey, so a direct edit to CustomId or
			// CustomNumber made after that call is not reflected.
			FillRecordFromKeyString(ref pAccessObject, m_key.ToString());
		}
		//--------------------------------------------------------------------
		internal static void FillRecordFromKeyString(ref BridaTix.ICustomIndependent pAccessObject, string sKey)
		//--------------------------------------------------------------------
		{
			// A key naming another object type raises MxKeyTypeException before the record is
			// touched.
			MxKey key = new MxKey(sKey);
			bool b = key.IsForObject(StringLookup.coe(22991));
			if (!b)
				throw new MxKeyTypeException(sKey);
			// The two key columns are assigned inside the SubFilterStart and SubFilterEnd pair.
			// The second key part must be numeric text, or Convert.ToInt32 throws before
			// SubFilterEnd is reached.
			pAccessObject.SubFilterStart(true, false);
			pAccessObject.Custom_Id = key.Value1;
			pAccessObject.Custom_Number = Convert.ToInt32(key.Value2);
			pAccessObject.SubFilterEnd();
		}
		//--------------------------------------------------------------------
		public override void ResetKey(string sKey)
		//--------------------------------------------------------------------
		{
			// Only CustomId and CustomNumber change, all other fields keep their values, and the
			// key is then recomputed. A non-numeric second part makes Convert.ToInt32 throw after
			// CustomId has already been replaced.
			MxKey key = new MxKey(sKey);
			bool b = key.IsForObject(StringLookup.coe(22991));
			if (!b)
				throw new MxKeyTypeException(sKey);
			string sValue = key.Value1;
			CustomId.m_sValue = sValue;
			sValue = key.Value2;
			int iValue = Convert.ToInt32(sValue);
			CustomNumber.m_iValue = iValue;
			UpdateObjectKey();
		}
		//--------------------------------------------------------------------
		public static string ToCustomIndependentKey(string customId, int customNumber)
		//--------------------------------------------------------------------
		{
			// Produces the same object name and value layout as UpdateObjectKey, so a lookup key
			// can be built without an instance. A null customId throws at ToString.
			MxKey key = new MxKey();
			key.ObjectName = StringLookup.coe(22991);
			key.Value = customId.ToString() + StringLookup.coe(17518) + Convert.ToString(customNumber);
			return key.ToString();
		}
		//--------------------------------------------------------------------
		public static string GetCustomIdFromKey(string customKey, ref int customNumber)
		//--------------------------------------------------------------------
		{
			// When the key names another object type, customNumber keeps the caller's value and
			// Value1 is still returned. Any exception from parsing or conversion sets customNumber
			// to -1 and returns null.
			MxKey key;
			try
			{
				key = new MxKey(customKey);
				bool bValid = key.IsForObject(StringLookup.coe(22991));
				if (bValid)
				{
					customNumber = Convert.ToInt32(key.Value2);
				}
				return key.Value1;
			}
			catch (Exception)
			{
				customNumber = -1;
				return null;
			}
		}
		//--------------------------------------------------------------------
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		//--------------------------------------------------------------------
		{
			// ReleaseResources has no body, but the finally ensures base.Dispose(true) runs even
			// if it throws. The finalizer path goes straight to base.Dispose(false).
			if (disposing)
			{
				try
				{
					ReleaseResources();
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
	}
}
