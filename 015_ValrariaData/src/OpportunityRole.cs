using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Collections;

using Valraria.SharedUtilities;

namespace Valraria.Data
{
	/// <summary>
	/// This is named OpportunityRole because it represents a role that will be 
	/// assigned to an opportunity. Each opportunity will have a member of this class
	/// assigned to it for every OpportunityRole object in the client's database.
	/// </summary>
	[Serializable()] 
	public class OpportunityRole : MxAbObject
	{
		#region field declarations

		/// <summary>
		/// This will be an object id value in the ab_link table used to associate an 
		/// opportunity role with a contact.
		/// </summary>
		internal MxInteger OpportunityRoleId;

		/// <summary>
		/// The value of the ab_table column Original_Step_Id, if set to one.
		/// </summary>
		internal MxInteger OriginalLibraryId;

		/// <summary>
		/// This will denote the name of an opportunity role.
		/// </summary>
		public MxString Name;

		/// <summary>
		/// This will denote the description for the Name property.
		/// </summary>
		public MxString Description;

		/// <summary>
		/// The score will be added to an opportunity just like any other score. The role
		/// score is directly correlated to the assigned contact when the opportunity record
		/// is updated.
		/// </summary>
		public MxInteger Weight;

		/// <summary>
		/// How this role will be displayed in the grid.
		/// </summary>
		public MxString DisplayScore;

		/// <summary>
		/// The name cached from the contact this role is currently set to, and that is 
		/// used to populate the opportunity's contact field.
		/// </summary>
		public MxString ContactName;

		/// <summary>
		/// Created empty on every Reset, together with Standings and ContactDescriptions, so any
		/// earlier contents are dropped.
		/// </summary>
		public AbEntryList Contacts;

		/// <summary>
		/// Hashtable to store contact descriptions (memos) with IDs.
		/// </summary>
		public Hashtable ContactDescriptions;

		/// <summary>
		/// The standings that will be used to populate the combobox. Each role object has a list
		/// to hold the corresponds to the values for the active stratgy.
		/// </summary>
		public OpportunityStandingList Standings;

		#endregion

		#region constructors

		/// <summary>
		/// The default constructor for OpportunityRole.
		/// </summary>
		public OpportunityRole() 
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
			if (OpportunityRoleId == null)
			{ 
				OpportunityRoleId = new MxInteger(ar.coe(69117),
					(this.populateFieldLabels ? ar.coe(69079) : ""), 1, 1000000000, false); 
				this.FieldList.Add(OpportunityRoleId); 
			}
			else 
			{ 
				OpportunityRoleId.m_iValue = 0; 
			}

			if (OriginalLibraryId == null)
			{ 
				OriginalLibraryId = new MxInteger(ar.coe(69342), (this.populateFieldLabels ? ar.coe(69007) : ""), 0, 1000000000, false); 
				this.FieldList.Add(this.OriginalLibraryId); 
			}
			else { this.OriginalLibraryId.m_iValue = 0; }

			if (this.Name == null)
			{
				this.Name = new MxString(ar.coe(2801), (this.populateFieldLabels ? ar.coe(69045) : ""), 
					0, 60, true); 
				this.FieldList.Add(this.Name); 
			}
			else { this.Name.m_sValue = ""; }

			if (this.Description == null)
			{
				this.Description = new MxString(ar.coe(27932), 
					(this.populateFieldLabels ? ar.coe(68942) : ""), 0, 255, true); 
				this.FieldList.Add(this.Description); 
			}
			else { this.Description.m_sValue = ""; }

			if (this.Weight == null)
			{
				this.Weight = new MxInteger(ar.coe(68873),
					(this.populateFieldLabels ? ar.coe(68974) : ""), 0, 100, true); 
				this.FieldList.Add(this.Weight); 
			}
			else { this.Weight.m_iValue = 0; }

			if (this.DisplayScore == null)
			{
				this.DisplayScore = new MxString(ar.coe(68913), 
					  (this.populateFieldLabels ? ar.coe(68880) : ""), 0, 255, false); 
				this.FieldList.Add(this.DisplayScore); 
			}
			else { this.DisplayScore.m_sValue = ""; }

			if (this.ContactName == null)
			{
				this.ContactName = new MxString(ar.coe(8975), 
					(this.populateFieldLabels ? ar.coe(68926) : ""), 0, 2000, false); 
				this.FieldList.Add(this.ContactName); 
			}
			else { this.ContactName.m_sValue = ""; }

			this.Standings = new OpportunityStandingList();
			this.Contacts = new AbEntryList();

			this.ContactDescriptions = new Hashtable();

			Name.m_bMandatory = true;
			// The display string starts from a fixed resource value, not from Weight.
			DisplayScore.m_sValue = ar.coe(68830);

			#region caching information
			int iKey = MxObject.GetNewArtificialKey();
			this.OpportunityRoleId.m_iValue = iKey;

			/* Place any initialization in the following function. 
			 */
			this.UpdateKey();
			#endregion  caching information
		}
		#endregion reset and init

		#region OMSObject

		/// <summary>
		/// Transfer a record from the access level to the object level.
		/// </summary>
		[return:MarshalAs(UnmanagedType.U1)]
		internal bool ReadFromOMSObject(BridaTix.IOMSObject pOMSObjectForTable)
		{
			BridaTix.IOMSObject pObj = pOMSObjectForTable;
			string sValue;
			int iKey = pOMSObjectForTable.Step_Id;

			this.OpportunityRoleId.m_iValue = iKey;
			sValue = pObj.Name;
			this.Name.m_sValue = sValue;
			sValue = pObj.Description;
			this.Description.m_sValue = sValue;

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

			if (this.Name.m_sValue.Length == 0)
			{
				this.Name.checkMandatory();
			}
			// Same update-versus-insert split as OpportunityStanding.WriteToOMSObject: an update
			// needs a nonzero id, and an insert records the id as Orig_Step_Id.
			if (false == bNewValues)
			{
				iValue = this.OpportunityRoleId.m_iValue;
				if (0 == iValue)
				{
					return false;
				}
				int iNewValue = iValue;

				if (this.FieldPublicEqual(pOMSObject.Step_Id, iNewValue, ref bRecordModified))
				{
					pOMSObject.Step_Id = this.OpportunityRoleId.m_iValue;
				}   
			}
			else
			{
				pOMSObject.Dynamic_Strat = 1;
				pOMSObject.Rec_Type = 0;
			
				iValue = this.OpportunityRoleId.m_iValue;
				if(iValue > 0)
				{
					pOMSObject.Orig_Step_Id = iValue;
				}
			}

			// The record type is always forced to 4 for roles, which is what separates them from
			// stage rows in the same table.
			if (FieldPublicEqual(pObj.Type, 4, ref bRecordModified))
			{
				pObj.Type = 4;
			}

			sValue = this.Name.m_sValue;
			if (FieldPublicEqual(pObj.Name, sValue, ref bRecordModified)) 
			{
				pObj.Name = this.Name.m_sValue;
			}
			sValue = this.Description.m_sValue;
			if (FieldPublicEqual(pObj.Description, sValue, ref bRecordModified)) 
			{
				pObj.Description = this.Description.m_sValue;
			}

			return true;
		}
		#endregion

		#region internal methods

		/// <summary>
		/// Rebalances the weights in pList so they total 100, leaving the role that matches pRole's
		/// name and weight unchanged. A null pRole, or one with an empty name, scales every role.
		/// </summary>
		public static void Reweight(ref OpportunityRoleList pList, OpportunityRole pRole)
		{
			/* First, if the supplied OpportunityRole has no name, treat its weight as 0.
			 */
			string sName = "";
			int iWeight = 0;
			if(pRole != null)
			{
				sName = pRole.Name.m_sValue;
				iWeight = pRole.Weight.m_iValue;
				// An unnamed role counts as weight 0, so no role is held fixed unless it also has
				// weight 0.
				iWeight = ((sName.Length != 0) ? iWeight : 0);
			}

			/* Next, see if the weights total 100. If not, set a single role to 100, or
			 * crudely reweight the rest.
			 */
			int iTotal = 0;
			foreach(OpportunityRole oRole in pList)
			{
				iTotal += oRole.Weight.m_iValue;
			}
				   
			if((pList.Count != 0) && (100 != iTotal))
			{
				if(1 == pList.Count)
				{
					// A single role simply gets all 100.
					pList[0].Weight.SetCheckedValue(100);
				}
				else
				{
					int iSumOfWeights = 0;
					/* Scale every role other than the supplied one towards a total of 100.
					 */
					double fRatio = (iTotal != iWeight) ? (double)(100 - iWeight) / (double)(iTotal - iWeight) : 0.0;
					foreach(OpportunityRole oRole in pList)
					{
						// A role is held fixed only when both its name and its weight match pRole;
						// another role with the same name and weight is held as well.
						if((0==oRole.Name.m_sValue.CompareTo(sName)) && (iWeight == oRole.Weight.m_iValue))
						{
							oRole.Weight.m_iValue = iWeight;
							iSumOfWeights += iWeight;
						}
						else
						{
							int newWeight = (int)Math.Floor(oRole.Weight.m_iValue * fRatio);
							oRole.Weight.m_iValue = newWeight;
							iSumOfWeights += newWeight;
						}
					}

					// Flooring can only leave the sum at 100 or below, so the shortfall is added
					// to a single role.
					if(iSumOfWeights < 100)
					{
						foreach(OpportunityRole oRole in pList)
						{
							/* Give the remainder to the first role other than the supplied one.
							 */
							if((0==oRole.Name.m_sValue.CompareTo(sName)) && (iWeight == oRole.Weight.m_iValue))
							{
								continue;
							}
							else
							{
								oRole.Weight.m_iValue = 100 - iSumOfWeights + oRole.Weight.m_iValue;
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebalances without holding any role fixed.
		/// </summary>
		public static void Reweight(ref OpportunityRoleList pList)
		{
			OpportunityRole oRole = default(OpportunityRole);
			Reweight(ref pList, oRole);
		}

		/// <summary>
		/// Returns the key of the first selected standing, or an empty string when none is
		/// selected.
		/// </summary>
		public string GetSelectedStanding()
		{
			string	sKey = "";

			foreach(OpportunityStanding oStanding in this.Standings)
			{
				if(oStanding.Selected.Value)
				{
					sKey = oStanding.m_key.ToString();
					break;
				}
			}

			return sKey;
		}

		public void SetSelectedStanding(string sKey)
		{
			foreach(OpportunityStanding oStanding in this.Standings)
			{
				// Selects every standing whose key equals sKey exactly and clears all the others,
				// bypassing validation through ValueNoCheck.
				byte yes = (byte)(0==sKey.CompareTo(oStanding.m_key.ToString())?1:0);
				oStanding.Selected.ValueNoCheck = yes != 0? true : false;
			}
		}

		/// <summary>
		/// Does a linear search and returns null when no role has the id.
		/// </summary>
		public static OpportunityRole GetOpportunityRoleById(OpportunityRoleList pList,
														  int iOpportunityRoleId)
		{
			foreach(OpportunityRole role in pList)
			{
				if(iOpportunityRoleId == role.OpportunityRoleId.m_iValue)
				{
					return role;
				}
			}
			
			return null;
		}
		#endregion internal methods

		#region record key

		internal void UpdateKey()
		{
			m_key.ObjectName = ar.coe(68108);
			m_key.Value = OpportunityRoleId.ToString();
		}

		/// <summary>
		/// Create an object key from this object's internal value.
		/// </summary>
		internal void ApplyKeyTo(ref BridaTix.IOMSObject pObj)
		{
			OpportunityRole.ApplyKeyToObject(ref pObj, m_key.ToString());
		}

		/// <summary>
		/// Create an object key from the supplied value; internal use only.
		/// </summary>
		internal static void ApplyKeyToObject(ref BridaTix.IOMSObject pObj, string sKey)
		{
			MxKey oKey = new MxKey(sKey);
			if (oKey.IsForObject(ar.coe(68108)))
			{
				int iKey = System.Convert.ToInt32(oKey.Value);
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
			if (key.IsForObject(ar.coe(68108)))
			{
				int iValue = System.Convert.ToInt32(key.Value);
				OpportunityRoleId.m_iValue = iValue;
			}
			else
			{
				throw new MxKeyTypeException(sKey);
			}

			UpdateKey();
		}
		#endregion

		#region members of static helper method to grid display

		/// <summary>
		/// Returns the score of the first selected standing, or 0 when none is selected.
		/// </summary>
		internal int GetSelectedScore()
		{
			int iSelectedScore = 0;
			foreach(OpportunityStanding oStanding in this.Standings)
			{
				if(oStanding.Selected.Value)
				{
					iSelectedScore = oStanding.Score.m_iValue;
					break;
				}
			}
            
			return iSelectedScore;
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
