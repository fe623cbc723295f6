/*
 * Holds one coloring rule's values as MxInteger fields registered in the base FieldList, plus an
 * object type and a search string. Every constructor first calls Reset to build or zero the
 * fields, and two of them then copy ids from a ColoringRule and take the given colors. A
 * constructor that fails disposes the base before the exception escapes. RecordToNative and
 * IsDirty move values between this object and an IColoringRulesData record in opposite directions.
 * UpdateLocalKey builds a key string from the record id and catalog id, and Key2RecordData and
 * ResetKey parse that key back.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using BridaTix;
namespace Valraria.Data
{
	public class ColoringRuleData : MxAbObject
	{
		private void Dispose_Members ()
		{
		}

		internal MxInteger recordId;
		internal MxInteger catalogId;
		internal MxInteger ruleDataMachineId;
		internal MxInteger ruleSeqId;
		internal int iObjectType;
		internal string strSearchString;
		public MxInteger TextColor;
		public MxInteger BackColor;
		public MxInteger Priority;

		public ColoringRuleData (ColoringRule Rule, int textColor, int backColor, int priority, string searchString) : base()
		{
			// objectCreated becomes true only after the last step, so the finally block disposes
			// the base exactly when some step threw; the exception still propagates.
			bool objectCreated = false;

			try
			{
				// Reset must come first because the MxInteger fields are null until it creates
				// them. It also clears strSearchString, which is why the search string is assigned
				// afterwards.
				Reset ();
				ruleDataMachineId.m_iValue = Rule.RuleDataMachineId;
				ruleSeqId.m_iValue = Rule.RuleSequenceNumber;
				iObjectType = Rule.ObjectType.m_iValue;
				strSearchString = searchString;
				TextColor.SetCheckedValue(textColor);
				BackColor.SetCheckedValue(backColor);
				Priority.SetCheckedValue(priority);
				objectCreated = true;
			}
			finally
			{
				if (!objectCreated)
				{
					base.Dispose (true);
				}
			}

		}

		/// <summary>
		/// Same as the five-argument constructor except that Priority is not set, so it keeps the 0
		/// that Reset gave it.
		/// </summary>
		public ColoringRuleData (ColoringRule Rule, int textColor, int backColor, string searchString) : base()
		{
			bool objectCreated = false;

			try
			{
				Reset ();
				ruleDataMachineId.m_iValue = Rule.RuleDataMachineId;
				ruleSeqId.m_iValue = Rule.RuleSequenceNumber;
				iObjectType = Rule.ObjectType.m_iValue;
				strSearchString = searchString;
				TextColor.SetCheckedValue(textColor);
				BackColor.SetCheckedValue(backColor);
				objectCreated = true;
			}
			finally
			{
				if (!objectCreated)
				{
					base.Dispose (true);
				}
			}

		}

		public ColoringRuleData () : base()
		{
			bool objectCreated = false;

			try
			{
				Reset ();
				objectCreated = true;
			}
			finally
			{
				if (!objectCreated)
				{
					base.Dispose (true);
				}
			}

		}

		/// <summary>
		/// Each field is created and added to FieldList only the first time; later calls just set
		/// its value to 0, so repeated resets never add a field twice. Labels are filled only when
		/// populateFieldLabels is set, and iObjectType is not changed.
		/// </summary>
		public void Reset ()
		{
			string label;
			if (recordId == null)
			{
				if (populateFieldLabels)
				{
					label = "Record Id";
				}
				else
				{
					label = "";
				}
				recordId = new MxInteger ("Record_Id", label, 0, 60, false);
				FieldList.Add (recordId);
			}
			else
			{
				recordId.m_iValue = 0;
			}
			if (catalogId == null)
			{
				if (populateFieldLabels)
				{
					label = "Coloring Rule";
				}
				else
				{
					label = "";
				}
				catalogId = new MxInteger ("Catalog_Id", label, 0, 3, true);
				FieldList.Add (catalogId);
			}
			else
			{
				catalogId.m_iValue = 0;
			}
			if (TextColor == null)
			{
				if (populateFieldLabels)
				{
					label = "Coloring Rule";
				}
				else
				{
					label = "";
				}
				TextColor = new MxInteger ("TextColor", label, 0, 0xFFFFFF, true);
				FieldList.Add (TextColor);
			}
			else
			{
				TextColor.m_iValue = 0;
			}
			if (BackColor == null)
			{
				if (populateFieldLabels)
				{
					label = "Coloring Rule";
				}
				else
				{
					label = "";
				}
				BackColor = new MxInteger ("BackgroundColor", label, 0, 0xFFFFFF, true);
				FieldList.Add (BackColor);
			}
			else
			{
				BackColor.m_iValue = 0;
			}
			if (Priority == null)
			{
				if (populateFieldLabels)
				{
					label = "Priority";
				}
				else
				{
					label = "";
				}
				Priority = new MxInteger ("Priority", label, 0, 0x3E7, true);
				FieldList.Add (Priority);
			}
			else
			{
				Priority.m_iValue = 0;
			}
			if (ruleDataMachineId == null)
			{
				if (populateFieldLabels)
				{
					label = "Rule Data Machine Id";
				}
				else
				{
					label = "";
				}
				ruleDataMachineId = new MxInteger ("Rule_Data_Machine_Id", label, 0, 0x3B9AC9FF, true);
				FieldList.Add (ruleDataMachineId);
			}
			else
			{
				ruleDataMachineId.m_iValue = 0;
			}
			if (ruleSeqId == null)
			{
				if (populateFieldLabels)
				{
					label = "Rule Sequence Number";
				}
				else
				{
					label = "";
				}
				ruleSeqId = new MxInteger ("Rule_Sequence_Number", label, 0, 0x3B9AC9FF, true);
				FieldList.Add (ruleSeqId);
			}
			else
			{
				ruleSeqId.m_iValue = 0;
			}
			strSearchString = string.Empty;
			// The key is built from recordId and catalogId, which were just created or zeroed, so
			// it is rebuilt last.
			UpdateLocalKey ();
		}

		[return: MarshalAs (UnmanagedType.U1)]
		internal bool RecordToNative (BridaTix.IColoringRulesData pDataRecord)
		{
			recordId.m_iValue = pDataRecord.Record_Id;
			catalogId.m_iValue = pDataRecord.Catalog_Id;
			TextColor.m_iValue = pDataRecord.TextColor;
			BackColor.m_iValue = pDataRecord.BackgroundColor;
			Priority.m_iValue = pDataRecord.Priority;
			ruleDataMachineId.m_iValue = pDataRecord.Rule_Data_Machine_Id;
			ruleSeqId.m_iValue = pDataRecord.Rule_Sequence_Number;
			UpdateLocalKey ();
			return true;
		}

		[return: MarshalAs (UnmanagedType.U1)]
		internal virtual bool IsDirty (IColoringRulesData pDataRecord, [MarshalAs (UnmanagedType.U1)] bool recordFieldsOnly, ref bool bIsModified)
		{
			// bIsModified is cleared once here and then passed by ref through every
			// FieldPublicEqual call below.
			bIsModified = false;
			if (!recordFieldsOnly)
			{
				// A zero record id returns false before anything is compared or written. Record_Id
				// itself is compared only when recordFieldsOnly is false.
				if (recordId.m_iValue == 0)
				{
					return false;
				}
				// Whenever FieldPublicEqual returns true, this object's value is written into the
				// record, the reverse of RecordToNative.
				if (FieldPublicEqual (pDataRecord.Record_Id, recordId.m_iValue, ref bIsModified))
				{
					pDataRecord.Record_Id = recordId.m_iValue;
				}
			}
			if (FieldPublicEqual (pDataRecord.Catalog_Id, catalogId.m_iValue, ref bIsModified))
			{
				pDataRecord.Catalog_Id = catalogId.m_iValue;
			}
			if (FieldPublicEqual (pDataRecord.TextColor, TextColor.m_iValue, ref bIsModified))
			{
				pDataRecord.TextColor = TextColor.m_iValue;
			}
			if (FieldPublicEqual (pDataRecord.BackgroundColor, BackColor.m_iValue, ref bIsModified))
			{
				pDataRecord.BackgroundColor = BackColor.m_iValue;
			}
			if (FieldPublicEqual (pDataRecord.Rule_Data_Machine_Id, ruleDataMachineId.m_iValue, ref bIsModified))
			{
				pDataRecord.Rule_Data_Machine_Id = ruleDataMachineId.m_iValue;
			}
			if (FieldPublicEqual (pDataRecord.Rule_Sequence_Number, ruleSeqId.m_iValue, ref bIsModified))
			{
				pDataRecord.Rule_Sequence_Number = ruleSeqId.m_iValue;
			}
			if (FieldPublicEqual (pDataRecord.Priority, Priority.m_iValue, ref bIsModified))
			{
				pDataRecord.Priority = Priority.m_iValue;
			}
			return true;
		}

		internal void UpdateLocalKey ()
		{
			m_key.ObjectName = "ColoringRuleData";
			// The record id and catalog id are joined by ",Type=", the form that Key2RecordData
			// and ResetKey read back as Value1 and Value2.
			m_key.Value = recordId.ToString () + ",Type=" + catalogId.ToString ();
		}
        
		internal void Key2RecordData (ref BridaTix.IColoringRulesData pDataRecord)
		{
			Key2RecordData (ref pDataRecord, m_key.ToString ());
		}

		internal static void Key2RecordData (ref BridaTix.IColoringRulesData pDataRecord, string strKey)
		{
			MxKey key = new MxKey (strKey);
			if (key.IsForObject ("ColoringRuleData"))
			{
				int iRecordId = Convert.ToInt32 (key.Value1);
				int iCatalogId = Convert.ToInt32 (key.Value2);
				// The record changes only if both ids are positive, so record id 5 with catalog id
				// 0 leaves pDataRecord as it was. A key for another object throws
				// MxKeyTypeException.
				if (0 < iRecordId)
				{
					if (0 < iCatalogId)
					{
						pDataRecord.Record_Id = iRecordId;
						pDataRecord.Catalog_Id = iCatalogId;
					}
				}
			}
			else
			{
				throw new MxKeyTypeException (strKey);
			}
		}

		public override void ResetKey (string sKey)
		{
			MxKey key = new MxKey (sKey);
			// The type check runs before any field changes, so a wrong key leaves the object
			// unchanged. Unlike Key2RecordData, zero or negative ids are stored as given.
			if (!key.IsForObject ("ColoringRuleData"))
			{
				throw new MxKeyTypeException (sKey);
			}
			int iRecordId = Convert.ToInt32 (key.Value1);
			recordId.m_iValue = iRecordId;
			int iValue = Convert.ToInt32 (key.Value2);
			catalogId.m_iValue = iValue;
			UpdateLocalKey ();
		}
        
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose ([MarshalAs (UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// base.Dispose(true) sits in finally, so the base is released even if
				// Dispose_Members throws.
				try
				{
					Dispose_Members ();
				}
				finally
				{
					base.Dispose (true);
				}
			}
			else
			{
				base.Dispose (false);
			}
		}
	}
}
