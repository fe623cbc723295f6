using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using Valraria.SharedUtilities;

namespace Valraria.Data
{
	/// <summary>
	/// An OpptunityStanding is another name for a sales stage. It has a name, an 
	/// associated score, and will be displayed to represent how far along in the 
	/// sales cycle an opportunity is.
	///
	/// The values are copied from the Strategies table at Valraria.INI's opportunity 
	/// library default.
	/// </summary>
	[Serializable()] 
	public class OpportunityStanding : MxAbObject
	{
		#region field declarations

		/// <summary>
		/// Holds the Step_Id of the record; Reset gives it a fresh value from MxObject.GetNewArtificialKey(), and it
		/// becomes the value part of the record key.
		/// </summary>
		internal MxInteger OpportunityStandingId;

		// The value of the ab_table column Original_Step_Id, if set to one.
		internal MxInteger OriginalLibraryId;

		// The value of the ab_table column iDummy1, which in this instance is being 
		// used to store how many days a stage is allowed to be on schedule.
		internal MxInteger OnScheduleLimit;

		public MxString Name;

		public MxInteger Score;

		/// <summary>
		/// Backing store shared with Selected, which reads and writes bit 1 of this value rather
		/// than holding its own state.
		/// </summary>
		private MxBitMaster SelectedMaster;

		public MxBoolean Selected;

		/// <summary>
		/// This special type applies to the Lost and Closed stages, which behave a little 
		/// differently that other sales stages. If the value is 1, then this is a Closed 
		/// Won stage. If it's 2, then its a Closed Lost stage. All other stages, it is 0.
		/// </summary>
		public MxInteger SpecialType;

		#endregion

		#region constructors

		/// <summary>
		/// A copy constructor for OpportunityStanding.
		/// </summary>
		public OpportunityStanding(OpportunityStanding pOpportunityStanding)
		{
			// Stays false until construction finishes, so the finally block disposes the base
			// object when any step throws.
			bool bInitialized = false;

			try
			{
				this.Reset();

				int iValue;
				string sValue;

				// Copies the id as well, so the copy ends up with the same record key as the
				// source after UpdateKey runs.
				OpportunityStandingId.m_iValue = pOpportunityStanding.OpportunityStandingId.m_iValue;
				sValue = pOpportunityStanding.Name.m_sValue;
				this.Name.m_sValue = sValue;
				iValue = pOpportunityStanding.Score.m_iValue;
				this.Score.m_iValue = iValue;
				// Copying the master value also copies Selected, since Selected reads its state
				// from this master.
				iValue = pOpportunityStanding.SelectedMaster.m_iValue;
				SelectedMaster.m_iValue = iValue;
				iValue = pOpportunityStanding.OnScheduleLimit.m_iValue;
				OnScheduleLimit.m_iValue = iValue;
				iValue = pOpportunityStanding.SpecialType.m_iValue;
				SpecialType.m_iValue = iValue;

				this.UpdateKey();

				bInitialized = true;
			}

			finally
			{
				if(bInitialized != true)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// The default constructor for OpportunityStanding.
		/// </summary>
		public OpportunityStanding()
		{
			bool bInitialized = false;

			try
			{
				this.Reset();

				//No Debug.WriteLine calls before the Reset call!

				bInitialized = true;
			}

			finally
			{
				if(bInitialized != true)
				{
					base.Dispose(true);
				}
			}
		}
		#endregion

		#region dispose

		/// <summary>
		/// Currently not used, but required.
		/// </summary>
		private void ReleaseResources()
		{
		}
		#endregion

		#region reset and init

		public void Reset() 
		{ 
			// Fields are created and added to FieldList only on the first call; later calls just
			// clear the values, so FieldList never holds duplicates.
			if (OpportunityStandingId == null)
			{
				this.OpportunityStandingId = new MxInteger(ar.coe(69406),
					(this.populateFieldLabels ? ar.coe(69488) : ""), 1, 1000000000, false); 
				this.FieldList.Add(this.OpportunityStandingId); 
			}
			else { this.OpportunityStandingId.m_iValue = 0; }

			if (this.OriginalLibraryId == null)
			{
				this.OriginalLibraryId = new MxInteger(ar.coe(69342), (this.populateFieldLabels ? ar.coe(69428) : ""), 0, 1000000000, false); 
				this.FieldList.Add(this.OriginalLibraryId); 
			}
			else { this.OriginalLibraryId.m_iValue = 0; }

			if (this.Name == null)
			{
				this.Name = new MxString(ar.coe(2801), (this.populateFieldLabels ? ar.coe(69360) : ""), 0, 60, true); 
				this.FieldList.Add(this.Name); 
			}
			else { this.Name.m_sValue = ""; }

			if (this.Score == null)
			{
				this.Score = new MxInteger(ar.coe(69291), (this.populateFieldLabels ? ar.coe(69261) : ""), 0, 100, true); 
				this.FieldList.Add(this.Score); 
			}
			else { this.Score.m_iValue = 0; }

			if (this.SelectedMaster == null)
			{
				this.SelectedMaster = new MxBitMaster(0); 
			}
			else { this.SelectedMaster.m_iValue = 0; }

			if (this.Selected == null)
			{
				// Passed by ref so that Selected and SelectedMaster share one master; on later
				// resets Selected.master is cleared instead of replacing it.
				this.Selected = new MxBoolean(ar.coe(69202), (this.populateFieldLabels ? ar.coe(69297) : ""), ref SelectedMaster, 1, false, true); 
				this.FieldList.Add(this.Selected); 
			}
			else { this.Selected.master.m_iValue = 0; }

			if (this.OnScheduleLimit == null)
			{
				// The range runs from -1000 to 1000, unlike the other integer fields, which are
				// bounded below by 0 or 1.
				this.OnScheduleLimit = new MxInteger(ar.coe(69123), (this.populateFieldLabels ? ar.coe(69211) : ""), -1000, 1000, false); 
				this.FieldList.Add(this.OnScheduleLimit); 
			}
			else { this.OnScheduleLimit.m_iValue = 0; }

			if (this.SpecialType == null)
			{
				this.SpecialType = new MxInteger(ar.coe(69175), (this.populateFieldLabels ? ar.coe(69139) : ""), 0, 2, false); 
				this.FieldList.Add(this.SpecialType); 
			}
			else { this.SpecialType.m_iValue = 0; }

			this.Name.m_bMandatory = true;

			// Even a reset object gets a new id, so its key never matches the record it was
			// cleared from.
			int iKey = MxObject.GetNewArtificialKey();
			this.OpportunityStandingId.m_iValue = iKey;

			#region caching information
			/* Place any initialization in the following function. 
			 */
			this.UpdateKey();
			#endregion  caching information
		}
		/// <summary>
		/// Transfer a record from the access level to the object level.
		/// </summary>
		[return:MarshalAs(UnmanagedType.U1)]
		internal bool ReadFromOMSObject(BridaTix.IOMSObject pOMSObjectForTable)
		{
			BridaTix.IOMSObject pObj = pOMSObjectForTable;
			int iValue;
			string sValue;
			int iKey = pOMSObjectForTable.Step_Id;

			this.OpportunityStandingId.m_iValue = iKey;
			sValue = pObj.Name;
			this.Name.m_sValue = sValue;
			iValue = pObj.Activity_Cnt;
			this.Score.m_iValue = iValue;
			iValue = pObj.iDummy1;
			this.OnScheduleLimit.m_iValue = iValue;
			iValue = pObj.Sub_Type;
			this.SpecialType.m_iValue = iValue;

			// When Dynamic_Strat is 0 the record is the library row itself, so its own Step_Id is
			// the original id; otherwise Orig_Step_Id points back to it.
			if (0 == pObj.Dynamic_Strat)
			{
				iKey = pObj.Step_Id;
				this.OriginalLibraryId.m_iValue = iKey;
			}
			else
			{
				iKey = pObj.Orig_Step_Id;
				this.OriginalLibraryId.m_iValue = iKey;
			}

			this.UpdateKey();

			#region caching information
			/* Place any initialization after the previous function. If caching information here, make
			 * sure to handle the Dynamic_Strat test for the key value.
			 */
			#endregion caching information

			return true;
		}
		#endregion

		#region OMSObject

		/// <summary>
		/// Transfer a record from the object level to the access level.
		/// </summary>
		[return:MarshalAs(UnmanagedType.U1)]
		internal virtual bool WriteToOMSObject(BridaTix.IOMSObject pOMSObject, [MarshalAs(UnmanagedType.U1)] bool bNewValues, ref bool bRecordModified)
		{
			BridaTix.IOMSObject pObj = pOMSObject;
			bRecordModified = false;
			int iValue;
			string sValue;

			// An empty name is handed to checkMandatory() before anything is written; Name is mandatory.
			if (this.Name.m_sValue.Length == 0)
			{
				this.Name.checkMandatory();
			}
			if (false == bNewValues)
			{
				iValue = this.OpportunityStandingId.m_iValue;
				// Updating an existing record needs a nonzero id; with 0 nothing is written and
				// false is returned.
				if (0 == iValue)
				{
					return false;
				}
				int iNewValue = iValue;

				if (this.FieldPublicEqual(pOMSObject.Step_Id, iNewValue, ref bRecordModified))
				{
					pOMSObject.Step_Id = this.OpportunityStandingId.m_iValue;
				}
			}
			else
			{
				// A new record is marked as dynamic, and its Orig_Step_Id keeps this object's id
				// so ReadFromOMSObject can recover OriginalLibraryId.
				pOMSObject.Dynamic_Strat = 1;
				pOMSObject.Rec_Type = 0;

				iValue = this.OpportunityStandingId.m_iValue;
				if(iValue > 0)
				{
					pOMSObject.Orig_Step_Id = iValue;
				}
			}

			sValue = this.Name.m_sValue;
			// Each FieldPublicEqual call compares the stored value with the new one and sets bRecordModified,
			// so a field is assigned only when it changed.
			if (FieldPublicEqual(pObj.Name, sValue, ref bRecordModified)) 
			{
				pObj.Name = this.Name.m_sValue;
			}

			iValue = this.Score.m_iValue;
			if (FieldPublicEqual(pObj.Activity_Cnt, iValue, ref bRecordModified)) 
			{
				pObj.Activity_Cnt = this.Score.m_iValue;
			}

			iValue = this.SpecialType.m_iValue;
			if (FieldPublicEqual(pObj.Sub_Type, iValue, ref bRecordModified)) 
			{
				pObj.Sub_Type = this.SpecialType.m_iValue;
			}

			iValue = this.OnScheduleLimit.m_iValue;
			if (FieldPublicEqual(pObj.iDummy1, iValue, ref bRecordModified)) 
			{
				pObj.iDummy1 = this.OnScheduleLimit.m_iValue;
			}

			return true;
		}
		#endregion

		#region record key

		internal void UpdateKey()
		{
			m_key.ObjectName = ar.coe(69059);
			m_key.Value = this.OpportunityStandingId.ToString();
		}

		/// <summary>
		/// Create an object key from this object's internal value.
		/// </summary>
		internal void ApplyKeyTo(ref BridaTix.IOMSObject pObj)
		{
			OpportunityStanding.ApplyKeyToObject(ref pObj, m_key.ToString());
		}

		/// <summary>
		/// Create an object key from the supplied value; internal use only.
		/// </summary>
		internal static void ApplyKeyToObject(ref BridaTix.IOMSObject pObj, string sKey)
		{
			MxKey oKey = new MxKey(sKey);
			if (oKey.IsForObject(ar.coe(69059)))
			{
				int iKey = System.Convert.ToInt32(oKey.Value);
				// Ids of zero or below are not applied, so Step_Id keeps whatever value it already
				// had.
				if (0 < iKey)
				{
					pObj.Step_Id = iKey;
				}
			}
			else
			{
				throw new MxKeyTypeException(sKey);
			}
		}

		/// <summary>
		/// See if the object's record key is set to the passed in value.
		/// </summary>
		public override void ResetKey(string sKey)
		{
			MxKey key = new MxKey(sKey);
			if (key.IsForObject(ar.coe(69059)))
			{
				int iValue = System.Convert.ToInt32(key.Value);
				OpportunityStandingId.m_iValue = iValue;
			}
			else
			{
				throw new MxKeyTypeException(sKey);
			}

			UpdateKey();
		}
		#endregion

		#region dispose

		/// <summary>
		/// Free resources used.
		/// </summary>
		[HandleProcessCorruptedStateExceptions()]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
		{
			if( bDisposing )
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
		#endregion
	}
}
