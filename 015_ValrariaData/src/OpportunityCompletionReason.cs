/*
 * Holds one completion reason record as typed fields registered in the base class's FieldList, and
 * moves it to and from a BridaTix.IOMSObject. Reset creates or clears the fields and assigns a new
 * artificial key. PopulateFields loads the record from the store object. PrepareForSave writes
 * changed values back and reports whether the record may be saved. Each path ends in SetKey, which
 * keeps m_key, tagged "OppCompRe", matching the ID field, so the key-parsing helpers and GetById
 * can find the record again.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for OpportunityCompletionReason.
    /// </summary>
    [System.Serializable]
    public class OpportunityCompletionReason : MxAbObject
	{
        #region MEMBERS
        // FIELDS
        internal MxInteger OpportunityCompletionReasonId;
        public MxString Name;
        public MxInteger StatusId;

        #endregion //MEMBERS

        #region LIFETIME

        public OpportunityCompletionReason(int iStatusCode) 
        {
            // DEFINE FIELDS
            try
            {
                Reset();
                // Reset writes 10 into StatusId, so the caller's code must be stored after it;
                // reversing these two lines would lose iStatusCode.
                this.StatusId.m_iValue = iStatusCode;
            }
            catch
            {
                // If Reset throws, the partly built fields are released through Dispose(true), and
                // the bare throw rethrows the original exception with its stack.
                Dispose(true);
                throw;
            }
        }

        public OpportunityCompletionReason() 
        {
            try
            {
                Reset();
            }
            catch //avoid release errors
            {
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
        /// Finalise runs first and base.Dispose sits in a finally block, so the base still releases
        /// the field list even if Finalise throws; with disposing false only the base call runs.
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
        /// just clear its value, so repeated Reset calls never add a field twice. Labels carry the
        /// field name only when populateFieldLabels is set, otherwise they are empty strings.
        /// </summary>
        public void Reset()
        {
            OpportunityCompletionReasonId = this.OpportunityCompletionReasonId;	
            if (this.OpportunityCompletionReasonId == null)	
            {
                string sLabel;
                if (populateFieldLabels)
                {
                    //Type its label on the data element, its fieldname
                    sLabel = "OpportunityCompletionReasonId";
                }
                else
                {
                    sLabel = "";
                }
                OpportunityCompletionReasonId = new MxInteger("ID", sLabel, 1, 1000000000, false);	
                FieldList.Add(OpportunityCompletionReasonId);	
            }
            else
            {
                OpportunityCompletionReasonId.m_iValue = 0;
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

            StatusId = this.StatusId;	
            if (StatusId == null)	
            {
                string sLabel;
                if (populateFieldLabels)
                {
                    //Type its label on the data element, its fieldname
                    sLabel = "StatusId";
                }
                else
                {
                    sLabel = "";
                }
                StatusId = new MxInteger("TP", sLabel, 10, 16, true);	
                FieldList.Add(StatusId);	
            }
            else
            {
                StatusId.m_iValue = 0;
            }

            // Name is marked mandatory, then the ID gets a fresh artificial key and StatusId is
            // set to 10, overriding the 0 cleared above; SetKey comes last so m_key reflects the
            // new ID.
            Name.m_bMandatory = true; // Set Mandatory.
            
            //SET THE ID TO -1
            OpportunityCompletionReasonId.m_iValue = MxObject.GetNewArtificialKey();
            
            this.StatusId.m_iValue = 10;

            //METHODS
            SetKey();
        }//Reset

        //ASSIGN FIELDS INTERNALLY
        internal bool PopulateFields(BridaTix.IOMSObject pObj)
        {
            //ASSIGN ID
            OpportunityCompletionReasonId.m_iValue = pObj.Step_Id;
            Name.m_sValue = pObj.Name;
            StatusId.m_iValue = pObj.Type;

            // Rebuilds m_key from the ID just loaded from Step_Id so key lookups match it; this
            // method returns true on every path.
            SetKey();
            return true;
        }	

        //SAVE OBJECT
        internal virtual bool PrepareForSave(BridaTix.IOMSObject pObj, bool bClone, ref bool Dirty)
        {
            //RESET DIRTY
            Dirty = false;    //RESET

            //UPDATE ID OR NEW ID
            if (!bClone)
            {
                // An ID of 0 is treated as not savable; new records carry a new artificial key instead,
                // and clones skip the ID entirely.
                if(OpportunityCompletionReasonId.m_iValue == 0) return false;
    
                // pObj is written only when FieldPublicEqual returns true for a pair; Dirty,
                // cleared above, is passed by ref so the helper can set it.
                if (FieldPublicEqual(pObj.Step_Id, OpportunityCompletionReasonId.m_iValue, ref Dirty))
                {
                    pObj.Step_Id = OpportunityCompletionReasonId.m_iValue;
                }
            }
             
            if (FieldPublicEqual(pObj.Type, StatusId.m_iValue, ref Dirty))
            {
                pObj.Type = StatusId.m_iValue;
            }

            // A StatusId of 13, 14 or 15 returns false here. With 14, for example, Type and a
            // non-clone ID may already be written to pObj and Dirty set, yet Name is neither
            // copied nor prepared. Any other value, such as 12 or 16, continues to the Name step.
            var stepType = (int)StatusId.m_iValue;
            // we cannot modify/delete supplied step types as database handles it.
            if (12 < stepType && stepType < 16) return false;

            if (FieldPublicEqual(pObj.Name, Name.m_sValue, ref Dirty))
            {
                pObj.Name = Name.m_sValue;
            }
            
            // copy composite fields to MaAccess object
            Name.PrepareForSave();

            return true;
        }//PrepareForSave

        //THIS METHOD IS USED TO SET THE KEY VALUE
        internal void SetKey() 
        {
            //CREATE KEY
            m_key.ObjectName = "OppCompRe";
            m_key.Value = OpportunityCompletionReasonId.ToString();
        }//SetKey

        internal void PopulateLiveOppStep(ref BridaTix.IOMSObject pObj)
        {
            PopulateLiveOppStep(ref pObj, m_key.ToString());
        }

        // STATIC OPP STEP FUNCTIONS
        internal static void PopulateLiveOppStep(ref BridaTix.IOMSObject pObj, string sKey)
        {
            MxKey m_key = new MxKey(sKey);
            // A key not tagged "OppCompRe" throws MxKeyTypeException, and a non-numeric value
            // makes Convert.ToInt32 throw FormatException; a parsed value of 0 or less leaves
            // pObj.Step_Id unchanged.
            if(m_key.IsForObject("OppCompRe")) 
            {
                int iTarget = System.Convert.ToInt32(m_key.Value);
                if(iTarget > 0)
                {
                    pObj.Step_Id = iTarget;
                }
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
       }//PopulateLiveOppStep

        public override void ResetKey(string sKey)
        {
            MxKey key = new MxKey(sKey);
            // Stores the parsed ID only for an "OppCompRe" key, then SetKey rebuilds m_key from it
            // so the key and the ID stay in agreement.
            if(key.IsForObject("OppCompRe"))
            {
                int iId = System.Convert.ToInt32(key.Value);
                this.OpportunityCompletionReasonId.m_iValue = iId;
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }

            //RE-SET KEY
            SetKey();
        }

        /// <summary>
        /// Linear scan returning the first item whose ID equals id, or null when none matches or
        /// the list is empty.
        /// </summary>
        internal static OpportunityCompletionReason GetById(OpportunityCompletionReasonList list, int id)
        {
            foreach(OpportunityCompletionReason item in list)
            {
                if (id == item.OpportunityCompletionReasonId.m_iValue)
                    return item;
            }
            
            return null;
        }

        #endregion //METHODS	
    }// CLASS
}
