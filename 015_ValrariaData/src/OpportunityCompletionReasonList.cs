using System;

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for OpportunityCompletionReasonList.
    /// </summary>
    [System.Serializable]
    public class OpportunityCompletionReasonList : System.Collections.CollectionBase, IDisposable
    {
    	#region "InList Objects"
        
        #endregion
        
    	public OpportunityCompletionReasonList() {}

        private void Finalise()
        {
        }
    
        public int Add(OpportunityCompletionReason pOpportunityCompletionReason)
        {
            return List.Add(pOpportunityCompletionReason);
        }
    
        public void Remove(int iIndex)
        {
            // Check to see if there is an item at the supplied index.
            if (iIndex > Count - 1 || iIndex < 0)
            {
                // Any index outside 0 to Count - 1, including every index on an empty list, throws
                // OverflowException.
                throw new System.OverflowException("The index to be removed is out of range.");
            }
            else
            {
                List.RemoveAt(iIndex);
            }
        }
    	
    	public void Insert(int index, OpportunityCompletionReason value)
        {
            List.Insert(index, value);
        }
        
        public void SetItem(int index, OpportunityCompletionReason value)
        {
            List[index] = value;
        }    
        
        /// <summary>
        /// Linear search by exact, ordinal-sensitive string comparison of each reason's key text;
        /// the first match wins, and a miss throws MxFindObjectException rather than returning
        /// null.
        /// </summary>
        public OpportunityCompletionReason GetItem(string sKey)
        {
        	//FIND WHERE THE TAG IS LOCATED IN THE LIST
        	for (int iComp=0; iComp < List.Count; iComp++)
           {
           	// CALL PROPERTY
        		OpportunityCompletionReason oCompletionReason = List[iComp] as OpportunityCompletionReason;
        		// GET KEY  - COMPONENTS COULD HAVE SAME VALUES BUT IF KEY IS THE SAME THEN THEY ARE THE SAME IN MAX
              if (0 == oCompletionReason.m_key.ToString().CompareTo(sKey))	// WE FOUND THE ONE
              {	
           		return oCompletionReason;
              }//IF
           }//FOR
           
           //RETURN NOT FOUND
           throw (new MxFindObjectException(sKey));
        }    
        
        public OpportunityCompletionReason this[string sKey] 
        {
        	get 
        	{
        		// CALL FUNCTION
        		return(GetItem(sKey));
        	}
        }
    
        public OpportunityCompletionReason this[int index] 
        {
            get 
            {
                // The "as" cast yields null rather than throwing if an entry of another type was
                // stored.
                return List[index] as OpportunityCompletionReason ;
            }
            set 
            {
                List[index] = value; 
            }
        }

    	#region "IDisposable Interface"
        /// <summary>
        /// Dispose the object
        /// </summary>
        /// <param name="disposing">See the .NET documentation on the Dispose Pattern</param>
        protected virtual void Dispose(bool disposing)
        {
            // This class has no base class to call Dispose on and uses the 
            // default implementation of the CollectionBase.
            if (disposing)
            {
                // Finalise is empty, so the contained reasons are not disposed here.
                Finalise();
            }
        }
    
        public void Dispose()
        {			
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    	#endregion

    }//CLASS
}
