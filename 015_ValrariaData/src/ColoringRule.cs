/*
 * Holds one coloring rule as a set of Mx field objects registered in FieldList, and moves their
 * values to and from an IColoringRules record. Reset creates the fields on first use and clears
 * them on later calls; both constructors run it first, and the parent-key constructor then sets
 * ObjectType from the parent key's object kind. ReadFrom loads a record and turns user ids into
 * user keys, while WriteTo copies values back and reports through its ref flag whether anything
 * differed. The key is rebuilt by UpdateKey after any change to the record id. The static helpers
 * convert between rule keys and record ids and apply a key to a record.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Represents a Valraria Coloring Rule.
	/// </summary>
	public class ColoringRule : MxAbObject
	{
		/// <summary>
		/// Its string form becomes the key value in UpdateKey, so changing it without calling
		/// UpdateKey leaves m_key stale.
		/// </summary>
		internal MxInteger m_recordId;

		/// <summary>
		/// -1 after Reset, otherwise the record's Data_Machine_Id as loaded by ReadFrom.
		/// </summary>
		internal int m_dataMachineId;

		/// <summary>
		/// -1 after Reset, otherwise the record's Sequence_Number as loaded by ReadFrom.
		/// </summary>
		internal int m_sequenceNumber;

		// The stored rule's row id, which its rule data rows point at.
		internal int RuleDataMachineId
		{
			get { return m_dataMachineId; }
		}

		internal int RuleSequenceNumber
		{
			get { return m_sequenceNumber; }
		}

		public MxString Name = null;

		public MxString Creator = null;

		public MxInteger ObjectType = null;

		public MxString Owner = null;

		public MxString ReadAccess = null;

		/// <summary>
		/// Reset neither creates nor registers this field; privacy is read and written through
		/// Owner being empty or not.
		/// </summary>
		public MxBoolean IsPrivate;

		public MxDateTime CreationDate = null;

		public MxString ModifiedBy = null;

		public MxDateTime LastModifyDate = null;

		public ColoringRule(string ParentKey)
		{
			bool bConstructed = false;
			try
			{
				Reset();
				// A null or empty ParentKey leaves ObjectType at the 0 that Reset set.
				if (ParentKey != null && ParentKey.Length > 0)
				{
					try
					{
						MxKey mxKey = new MxKey(ParentKey);
						// The four recognised parent object kinds map to ObjectType 0 through 3,
						// the same mapping the static ApplyKey uses for WindowNumber.
						if (mxKey.IsForObject(ar.coe(19318)))
						{
							ObjectType.m_iValue = 0;
						}
						else if (mxKey.IsForObject(ar.coe(19326)))
						{
							ObjectType.m_iValue = 1;
						}
						else if (mxKey.IsForObject(ar.coe(19219)))
						{
							ObjectType.m_iValue = 2;
						}
						else if (mxKey.IsForObject(ar.coe(5493)))
						{
							ObjectType.m_iValue = 3;
						}
						else
						{
							throw new MxKeyTypeException();
						}
					}
					catch (Exception)
					{
						throw new MxKeyTypeException();
					}
				}
				bConstructed = true;
			}
			finally
			{
				// If Reset or the key check threw, base disposal runs before the exception leaves
				// the constructor.
				if (!bConstructed)
					base.Dispose(true);
			}
		}

		public ColoringRule()
		{
			bool bConstructed = false;
			try
			{
				Reset();
				bConstructed = true;
			}
			finally
			{
				if (!bConstructed)
					base.Dispose(true);
			}
		}

		private void ReleaseManagedResources()
		{
		}

		/// <summary>
		/// ColoringRule reset function.
		/// </summary>
		public void Reset()
		{
			// On the first call each field is created and appended to FieldList; later calls only
			// clear values, so repeated resets do not add the fields again.
			if (m_recordId != null)
			{
				m_recordId.m_iValue = 0;
			}
			else
			{
				// Labels are filled only when populateFieldLabels is set, otherwise they are
				// empty.
				m_recordId = new MxInteger(ar.coe(3054), populateFieldLabels ? ar.coe(122765) : "", 0, 60, false);
				FieldList.Add(m_recordId);
			}
			if (Name != null)
			{
				Name.m_sValue = "";
			}
			else
			{
				Name = new MxString(ar.coe(2801), populateFieldLabels ? ar.coe(122791) : "", 1, 79, true);
				FieldList.Add(Name);
			}
			if (Creator != null)
			{
				Creator.m_sValue = "";
			}
			else
			{
				Creator = new MxString(ar.coe(25896), populateFieldLabels ? ar.coe(122813) : "", 0, 500, false);
				FieldList.Add(Creator);
			}
			if (CreationDate != null)
			{
				CreationDate.ValueNoCheck = "";
			}
			else
			{
				CreationDate = new MxDateTime(ar.coe(25930), populateFieldLabels ? ar.coe(122710) : "", false, false);
				FieldList.Add(CreationDate);
			}
			if (ModifiedBy != null)
			{
				ModifiedBy.m_sValue = "";
			}
			else
			{
				ModifiedBy = new MxString(ar.coe(25826), populateFieldLabels ? ar.coe(122740) : "", 0, 500, false);
				FieldList.Add(ModifiedBy);
			}
			if (LastModifyDate != null)
			{
				LastModifyDate.ValueNoCheck = "";
			}
			else
			{
				LastModifyDate = new MxDateTime(ar.coe(26080), populateFieldLabels ? ar.coe(122640) : "", false, false);
				FieldList.Add(LastModifyDate);
			}
			if (ObjectType != null)
			{
				ObjectType.m_iValue = 0;
			}
			else
			{
				// The 0 and 3 here match the range of values the constructors and ReadFrom paths
				// assign to ObjectType.
				ObjectType = new MxInteger(ar.coe(54035), populateFieldLabels ? ar.coe(122672) : "", 0, 3, true);
				FieldList.Add(ObjectType);
			}
			if (Owner != null)
			{
				Owner.m_sValue = "";
			}
			else
			{
				Owner = new MxString(ar.coe(25757), populateFieldLabels ? ar.coe(122572) : "", 0, 500, true);
				FieldList.Add(Owner);
			}
			if (ReadAccess != null)
			{
				ReadAccess.m_sValue = "";
			}
			else
			{
				ReadAccess = new MxString(ar.coe(25683), populateFieldLabels ? ar.coe(122595) : "", 0, 500, true);
				FieldList.Add(ReadAccess);
			}
			// These restrictions are reapplied on every Reset: both fields must hold user or group
			// keys and are limited to their own option lists.
			Owner.m_bMustBeUserOrGroupKey = true;
			Owner.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
			Owner.m_bOptionListExclusive = true;
			ReadAccess.m_bMustBeUserOrGroupKey = true;
			ReadAccess.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
			ReadAccess.m_bOptionListExclusive = true;
			// -1 marks a rule not yet loaded from a stored record.
			m_dataMachineId = -1;
			m_sequenceNumber = -1;
			ObjectType.m_iValue = 0;
			// Rebuilds the key so it reflects the cleared record id.
			UpdateKey();
		}

		/// <summary>
		/// Always returns true; user ids in the record are turned into user keys.
		/// </summary>
		internal bool ReadFrom(IColoringRules rule)
		{
			m_recordId.m_iValue = rule.Record_Id;
			Name.m_sValue = rule.Name;
			Creator.m_sValue = User.GetUserKeyFromId(rule.Creator_Id);
			CreationDate.ValueNoCheck = rule.Create_Date;
			ModifiedBy.m_sValue = User.GetUserKeyFromId(rule.Modified_By_Id);
			LastModifyDate.ValueNoCheck = rule.Last_Modify_Date;
			ObjectType.m_iValue = rule.WindowNumber;
			// Private 0 empties Owner and ReadAccess; otherwise Owner is set, and ReadAccess only
			// when ReadPriv is nonzero. Example: Private 1, ReadPriv 0 gives an Owner key and an
			// empty ReadAccess.
			if (0 == rule.Private)
			{
				Owner.m_sValue = "";
				ReadAccess.m_sValue = "";
			}
			else
			{
				Owner.m_sValue = User.GetUserKeyFromId(rule.Owner_Id);
				if (0 == rule.ReadPriv)
				{
					ReadAccess.m_sValue = "";
				}
				else
				{
					ReadAccess.m_sValue = User.GetUserKeyFromId(rule.ReadOnly_Id);
				}
			}
			m_dataMachineId = rule.Data_Machine_Id;
			m_sequenceNumber = rule.Sequence_Number;
			// Rebuilds the key from the record id just read.
			UpdateKey();
			return true;
		}

		/// <summary>
		/// Copies fields to the stored rule, writing each value only when FieldPublicEqual reports a
		/// difference and sets changed.
		/// </summary>
		internal virtual bool WriteTo(IColoringRules rule, [MarshalAs(UnmanagedType.U1)] bool isNew, ref bool changed)
		{
			string name = Name.m_sValue;
			// An empty Name is passed to checkMandatory before anything is written.
			if (0 == name.Length)
			{
				Name.checkMandatory();
			}
			// Cleared here so only differences found in this call set it.
			changed = false;
			// An existing rule needs a nonzero record id, else false returns with nothing written;
			// a new rule writes WindowNumber from ObjectType instead and no record id.
			if (!isNew)
			{
				int recordId = m_recordId.m_iValue;
				if (0 == recordId)
				{
					return false;
				}
				if (FieldPublicEqual(rule.Record_Id, recordId, ref changed))
				{
					rule.Record_Id = m_recordId.m_iValue;
				}
			}
			else
			{
				int objectType = ObjectType.m_iValue;
				if (FieldPublicEqual(rule.WindowNumber, objectType, ref changed))
				{
					rule.WindowNumber = ObjectType.m_iValue;
				}
			}
			string sName = Name.m_sValue;
			if (FieldPublicEqual(rule.Name, sName, ref changed))
			{
				rule.Name = Name.m_sValue;
			}
			string sOwner = Owner.m_sValue;
			// A non-empty Owner makes the rule private. Example: Owner set and ReadAccess empty
			// gives Private 1, Owner_Id from the key and ReadPriv 0, with ReadOnly_Id left as it
			// was.
			if (0 != sOwner.Length)
			{
				string sOwnerId = User.GetUserIdFromKey(Owner.m_sValue);
				if (FieldPublicEqual(rule.Private, 1, ref changed))
				{
					rule.Private = 1;
				}
				if (FieldPublicEqual(rule.Owner_Id, sOwnerId, ref changed))
				{
					rule.Owner_Id = sOwnerId;
				}
				string sReadAccess = ReadAccess.m_sValue;
				if (0 != sReadAccess.Length)
				{
					string sReadOnlyId = User.GetUserIdFromKey(ReadAccess.m_sValue);
					if (FieldPublicEqual(rule.ReadPriv, 1, ref changed))
					{
						rule.ReadPriv = 1;
					}
					if (FieldPublicEqual(rule.ReadOnly_Id, sReadOnlyId, ref changed))
					{
						rule.ReadOnly_Id = sReadOnlyId;
					}
				}
				else if (FieldPublicEqual(rule.ReadPriv, 0, ref changed))
				{
					rule.ReadPriv = 0;
				}
			}
			else
			{
				// An empty Owner clears both flags and leaves Owner_Id and ReadOnly_Id untouched.
				if (FieldPublicEqual(rule.Private, 0, ref changed))
				{
					rule.Private = 0;
				}
				if (FieldPublicEqual(rule.ReadPriv, 0, ref changed))
				{
					rule.ReadPriv = 0;
				}
			}
			return true;
		}

		internal void UpdateKey()
		{
			m_key.ObjectName = ar.coe(122623);
			m_key.Value = m_recordId.ToString();
		}

		/// <summary>
		/// Passes this rule's own key, which UpdateKey gives the rule object name, so the record-id
		/// branch is taken.
		/// </summary>
		internal void ApplyKey(ref IColoringRules rule)
		{
			ApplyKey(ref rule, m_key.ToString());
		}

		/// <summary>
		/// Parent-kind keys set WindowNumber 0 through 3; a rule key sets Record_Id; any other kind
		/// throws MxKeyTypeException.
		/// </summary>
		internal static void ApplyKey(ref IColoringRules rule, string key)
		{
			MxKey mxKey = new MxKey(key);
			if (mxKey.IsForObject(ar.coe(19318)))
			{
				rule.WindowNumber = 0;
			}
			else if (mxKey.IsForObject(ar.coe(19326)))
			{
				rule.WindowNumber = 1;
			}
			else if (mxKey.IsForObject(ar.coe(19219)))
			{
				rule.WindowNumber = 2;
			}
			else if (mxKey.IsForObject(ar.coe(5493)))
			{
				rule.WindowNumber = 3;
			}
			else if (mxKey.IsForObject(ar.coe(122623)))
			{
				// Convert.ToInt32 throws on a non-numeric value; 0 or a negative id leaves
				// Record_Id unchanged.
				int recordId = Convert.ToInt32(mxKey.Value);
				if (0 < recordId)
				{
					rule.Record_Id = recordId;
				}
			}
			else
			{
				throw new MxKeyTypeException(key);
			}
		}

		/// <summary>
		/// Non-positive ids give an empty string, e.g. 0 returns "".
		/// </summary>
		public static string ConvertToColoringRuleKey(int iRecordId)
		{
			string result = "";
			if (0 < iRecordId)
			{
				MxKey mxKey = new MxKey();
				mxKey.ObjectName = ar.coe(122623);
				mxKey.Value = Convert.ToString(iRecordId);
				result = mxKey.ToString();
				((IDisposable)mxKey).Dispose();
			}
			return result;
		}

		public static int ConvertToRecordId(string ColoringRuleKey)
		{
			int result = 0;
			// An empty key gives 0; a key of another object kind throws; a non-numeric value also
			// gives 0.
			if (0 < ColoringRuleKey.Length)
			{
				MxKey mxKey = new MxKey(ColoringRuleKey);
				if (!mxKey.IsForObject(ar.coe(122623)))
				{
					throw new MxKeyTypeException(ColoringRuleKey);
				}
				try
				{
					result = int.Parse(mxKey.Value);
				}
				catch (Exception)
				{
					result = 0;
				}
				((IDisposable)mxKey).Dispose();
			}
			return result;
		}

		/// <summary>
		/// Set the key value for this class.
		/// </summary>
		/// <param name="sKey">The key value for this class.</param>
		public override void ResetKey(string sKey)
		{
			// Unlike ConvertToRecordId, a non-numeric value here throws from Convert.ToInt32
			// instead of becoming 0.
			MxKey mxKey = new MxKey(sKey);
			if (!mxKey.IsForObject(ar.coe(122623)))
			{
				throw new MxKeyTypeException(sKey);
			}
			int iRecordId = Convert.ToInt32(mxKey.Value);
			m_recordId.m_iValue = iRecordId;
			UpdateKey();
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Base disposal runs even if ReleaseManagedResources throws.
			if (disposing)
			{
				try
				{
					ReleaseManagedResources();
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
