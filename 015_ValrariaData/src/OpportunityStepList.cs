using System;

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for OpportunityStepList.
    /// </summary>
    [System.Serializable]
    public class OpportunityStepList : System.Collections.CollectionBase, IDisposable
    {
    	#region "InList Objects"
        
        #endregion
        
    	public OpportunityStepList() {}

        private void Finalise()
        {
        }
    
        public int Add(OpportunityStep pOpportunityStep)
        {
            // Returns the zero-based position where the step was stored; null is not rejected
            // here.
            return List.Add(pOpportunityStep);
        }
    
        public void Remove(int iIndex)
        {
            // Check to see if there is an item at the supplied index.
            if (iIndex > Count - 1 || iIndex < 0)
            {
                // Any index outside 0 to Count - 1, including every index on an empty list, throws
                // OverflowException, not the ArgumentOutOfRangeException that List.RemoveAt would
                // raise.
                throw new System.OverflowException("The index to be removed is out of range.");
            }
            else
            {
                List.RemoveAt(iIndex);
            }
        }
    	
    	public void Insert(int index, OpportunityStep value)
        {
            List.Insert(index, value);
        }
        
        public void SetItem(int index, OpportunityStep value)
        {
            List[index] = value;
        }    
        
        /// <summary>
        /// Linear search by exact, ordinal-sensitive string comparison of each step's key text; the
        /// first match wins, so duplicate keys hide later entries.
        /// </summary>
        public OpportunityStep GetItem(string sKey)
        {
        	//FIND WHERE THE TAG IS LOCATED IN THE LIST
        	for (int iComp=0; iComp < List.Count; iComp++)
           {
           	// CALL PROPERTY
        		OpportunityStep oStep = List[iComp] as OpportunityStep;
        		// GET KEY  - COMPONENTS COULD HAVE SAME VALUES BUT IF KEY IS THE SAME THEN THEY ARE THE SAME IN MAX
              if (0 == oStep.m_key.ToString().CompareTo(sKey))	// WE FOUND THE ONE
              { 
           		return oStep;
              }//IF
           }//FOR
           
           //RETURN NOT FOUND
           throw (new MxFindObjectException(sKey));
        }    
        
        public OpportunityStep this[string sKey] 
        {
        	get 
        	{
        		// CALL FUNCTION
        		return(GetItem(sKey));
        	}
        }
    
        public OpportunityStep this[int index] 
        {
            get 
            {
                // The "as" cast yields null rather than throwing if an entry of another type was
                // stored through the untyped list.
                return List[index] as OpportunityStep ;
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
                // Finalise does nothing, so Dispose only suppresses finalisation; the stored steps
                // are not disposed.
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
