/*
 * Holds one opportunity stage as typed fields in the base class's FieldList, and moves it to and
 * from a BridaTix.IOppRating. Reset creates or clears the fields and assigns a new artificial key.
 * PopulateFields loads the name, the From and To rates and the system flag from the store object.
 * PrepareForSave writes changed values back, with Type fixed at 9 and the flag mapped to a
 * sub-type code. SetKey keeps m_key, tagged "OppStage", matching the ID, and ResetKey and
 * PopulateLiveOppStage parse that tag back to a number.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for OpportunityStage.
    /// </summary>
    [System.Serializable]
    public class OpportunityStage : MxAbObject
	{
        #region MEMBERS
        // FIELDS
        internal MxInteger OpportunityStageId;
        public MxString	Name;
        public MxInteger From;
        public MxInteger To;
        public MxInteger Order;
        /// <summary>
        /// Read only through IsOverlapping. This class only ever clears it, in Reset and
        /// PopulateFields, and being internal it can be set by other code in the assembly.
        /// </summary>
        internal bool isOverlapping;
        /// <summary>
        /// Holds the numeric value behind IsSystemStage; it is handed by ref to the MxBoolean and
        /// is not itself added to FieldList.
        /// </summary>
        private MxBitMaster IsSystemStageMaster;
        public MxBoolean IsSystemStage;

        #endregion //MEMBERS

        #region LIFETIME

        public OpportunityStage() 
        {
            // DEFINE FIELDS
            try
            {
                Reset();
            }
            catch //avoid release errors
            {
                // If Reset throws, Dispose(true) releases whatever fields were already built, and
                // the bare throw rethrows the original exception with its stack.
                Dispose(true);
                throw;
            }
        }

		#endregion //LIFETIME

		#region CLEANUP
		private void Finalise() 
		{ 
		}//Finalise

        /// <summary>
        /// base.Dispose sits in a finally block so the field list is still released if Finalise
        /// throws; with disposing false only the base call runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing) 
		{	

            // RELEASES MEMORY 
            if (disposing)
            {
                try
                {
                    //DISPOSE CHILDREN	
                    Finalise();
                }
                finally
                {
                    base.Dispose(disposing);	// WILL DISPOSE FIELDS LIST
                }
            }

            else
            {
                base.Dispose(disposing);	// DISPOSE CONTROLLED OBJECTS AND CHILD DATA OBJECTS
            }
        }
        #endregion
     
        #region METHODS

        /// <summary>
        /// Each field is created and added to FieldList only while it is still null; later calls
        /// reset its value instead, so calling Reset again never registers a field twice. Labels
        /// hold the field name only when populateFieldLabels is set.
        /// </summary>
        public void Reset()
        {
            OpportunityStageId = this.OpportunityStageId;	
            if (this.OpportunityStageId == null)	
            {
                string sLabel;
                if (populateFieldLabels)
                {
                    //Type its label on the data element, its fieldname
                    sLabel = "OpportunityStageId";
                }
                else
                {
                    sLabel = "";
                }
                OpportunityStageId = new MxInteger("ID", sLabel, 1, 1000000000, false);	
                FieldList.Add(OpportunityStageId);	
            }
            else
            {
                OpportunityStageId.m_iValue = 0;
            }
                
            Name = this.Name;	
            if (Name == null)	
            {
                string sLabel;
                if (populateFieldLabels)
                {
                    //Type its label on the data element, its fieldname
                    sLabel = "Name";
                }
                else
                {
                    sLabel = "";
                }
                Name = new MxString("NM", sLabel, 0, 79, true);	
                FieldList.Add(Name);	
            }
            else
            {
                Name.m_sValue = "";	// Initially Empty
            }

            From = this.From;	
            if (From == null)	
            {
                string sLabel;
                if (populateFieldLabels)
                {
                    //Type its label on the data element, its fieldname
                    sLabel = "From";
                }
                else
                {
                    sLabel = "";
                }
                From = new MxInteger("LR", sLabel, 0, 100, true);	
                FieldList.Add(From);	
            }
            else
            {
                From.m_iValue = 0;
            }

            To = this.To;	
            if (To == null)	
            {
                string sLabel;
                if (populateFieldLabels)
                {
                    //Type its label on the data element, its fieldname
                    sLabel = "To";
                }
                else
                {
                    sLabel = "";
                }
                To = new MxInteger("HR", sLabel, 0, 100, true);	
                FieldList.Add(To);	
            }
            else
            {
                To.m_iValue = 0;
            }
            
            IsSystemStageMaster = this.IsSystemStageMaster;	
            if (this.IsSystemStageMaster == null)	
            {
                // The master must exist before IsSystemStage is built, since the MxBoolean
                // constructor below takes it by ref, so this block has to stay ahead of that one.
                IsSystemStageMaster = new MxBitMaster(0);	
            }
            else
            {
                IsSystemStageMaster.m_iValue = 0;
            }
                
            IsSystemStage = this.IsSystemStage;	
            if (this.IsSystemStage == null)	
            {
                string sLabel;
                if (populateFieldLabels)
                {
                    //Type its label on the data element, its fieldname
                    sLabel = "IsSystemStage";
                }
                else
                {
                    sLabel = "";
                }
                IsSystemStage = new MxBoolean("SYS", sLabel, ref IsSystemStageMaster, 1, false, false);	
                FieldList.Add(IsSystemStage);	
            }
            else
            {
                IsSystemStage.master.m_iValue = 0;
            }


            // Name becomes mandatory and the ID receives a fresh artificial key in place of the 0
            // set above; SetKey runs last so m_key carries that new ID.
            Name.m_bMandatory = true; // Set Mandatory.
            
            //SET THE ID TO -1
            OpportunityStageId.m_iValue = MxObject.GetNewArtificialKey();
            
             // IRRELEVANT WHEN ADDING A NEW OBJECT
             isOverlapping = false;
            
            //METHODS
            SetKey();
        }//Reset

        //ASSIGN FIELDS INTERNALLY
        internal bool PopulateFields(BridaTix.IOppRating pObj)
        {
           //ASSIGN ID
            OpportunityStageId.m_iValue = pObj.OppRating_Id;
            Name.m_sValue = pObj.Name;
            From.m_iValue = pObj.Low_Rate;
            To.m_iValue = pObj.High_Rate;
            // Any non-zero Sub_Type_Id sets the flag to 1, so 3 and 5 both load as a system stage,
            // while 0 loads as 0.
            IsSystemStageMaster.m_iValue = ((pObj.Sub_Type_Id != 0) ? 1 : 0);
            
            isOverlapping = false;	// STAGE COLLECTION UPDATES ITS REFERENCE
            SetKey();
            return true;
        }	

        //SAVE OBJECT
        internal virtual bool PrepareForSave(BridaTix.IOppRating pObj, bool bClone, ref bool Dirty)
        {
            //RESET DIRTY
            Dirty = false;    //RESET

            //UPDATE ID OR NEW ID
            if (!bClone) 
            {
                // Outside a clone, an ID of 0 returns false before anything is written, leaving
                // Dirty false. When FieldPublicEqual returns false for the ID pair, Dynamic_Strat
                // and Strat_Type are both set to 0 instead of the ID being written.
                if(OpportunityStageId.m_iValue == 0) return false;
    
                if (FieldPublicEqual(pObj.OppRating_Id, OpportunityStageId.m_iValue, ref Dirty))
                {
                    pObj.OppRating_Id = OpportunityStageId.m_iValue;
                }
                // IF IT IS A NEW STAGE WE INFORM THE SERVER TO DELETE THE TARGET FILE - IF EXISTS	
                else
                {
                    pObj.Dynamic_Strat =  0;
                    pObj.Strat_Type = 0;	// DOES NOT EXIST YET SHOULD NEVER EXIST	
                }
            }

            // A flag of 1 is saved as sub-type 3 and 0 as 0, so a row loaded with Sub_Type_Id 5 is
            // written back as 3 whenever this branch runs.
            if (FieldPublicEqual(pObj.Sub_Type_Id, IsSystemStageMaster.m_iValue, ref Dirty))
            {
                //0 USER DEFINED // 3 System Table
                pObj.Sub_Type_Id = ((IsSystemStageMaster.m_iValue == 1) ? 3 : 0);    // WE DON'T USE OTHER SUBTYPES
            } 

            // OPPORTUNITY STAGE
            if (FieldPublicEqual(pObj.Type, 9, ref Dirty))
            {
                // Type comes from the constant 9 rather than from a field, so every stage saved
                // through this method carries that type.
                pObj.Type = 9;   
            } 

            if (FieldPublicEqual(pObj.Name, Name.m_sValue, ref Dirty))
            {
                pObj.Name = Name.m_sValue;
            } 

            // From and To map to Low_Rate and High_Rate, the same properties PopulateFields reads
            // them from.
            if (FieldPublicEqual(pObj.Low_Rate, From.m_iValue, ref Dirty))
            {
                pObj.Low_Rate = From.m_iValue;
            }
            if (FieldPublicEqual(pObj.High_Rate, To.m_iValue, ref Dirty))
            {
                pObj.High_Rate = To.m_iValue;
            }

            // Past the ID check, every path returns true; no field value blocks the save.
            return true;
        }//PrepareForSave

        //THIS METHOD IS USED TO SET THE KEY VALUE
        internal void SetKey() 
        {
            //CREATE KEY
            m_key.ObjectName = "OppStage";
            // The key value is the ID's string form, which ResetKey and PopulateLiveOppStage turn
            // back into a number with Convert.ToInt32.
            m_key.Value = OpportunityStageId.ToString();
        }//SetKey

        internal void PopulateLiveOppStage(ref BridaTix.IOppRating pObj)
        {
            PopulateLiveOppStage(ref pObj, m_key.ToString());
        }

        // STATIC OPP STAGE FUNCTIONS
        internal static void PopulateLiveOppStage(ref BridaTix.IOppRating pObj, string sKey)
        {
            MxKey m_key = new MxKey(sKey);
            // A key not tagged "OppStage" throws MxKeyTypeException; a parsed value of 0 or less
            // leaves pObj.OppRating_Id untouched, so only positive IDs are written.
            if(m_key.IsForObject("OppStage")) 
            {
                int iTarget = System.Convert.ToInt32(m_key.Value);
                if(iTarget > 0)
                {
                    pObj.OppRating_Id = iTarget;
                }
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
       }//PopulateLiveOppStage

        public override void ResetKey(string sKey)
        {
            MxKey key = new MxKey(sKey);
            // Any tag other than "OppStage" throws MxKeyTypeException before the ID changes; after
            // the ID is stored, SetKey rebuilds m_key so key and ID agree.
            if(key.IsForObject("OppStage"))
            {
                int iId = System.Convert.ToInt32(key.Value);
                this.OpportunityStageId.m_iValue = iId;
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }

            //RE-SET KEY
            SetKey();
        }

        /// <summary>
        /// Returns the first item whose ID equals id, scanning in list order, or null when nothing
        /// matches.
        /// </summary>
        internal static OpportunityStage GetById(OpportunityStageList list, int id)
        {
            foreach(OpportunityStage item in list)
            {
                if (id == item.OpportunityStageId.m_iValue)
                    return item;
            }
            
            return null;
        }

        public bool IsOverlapping
        {
            get { return isOverlapping; }
        }
        #endregion //METHODS	
    }// CLASS
}
