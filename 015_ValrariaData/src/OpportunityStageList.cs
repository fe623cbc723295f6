using System;

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for OpportunityStageList.
    /// </summary>
    [Serializable]
    public class OpportunityStageList : System.Collections.CollectionBase, IDisposable
	{
   	#region "InList Objects"
       
       #endregion
       
   	public OpportunityStageList() {}

       private void Finalise()
       {
       }
   
       public int Add(OpportunityStage pOpportunityStage)
       {
           return List.Add(pOpportunityStage);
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
   	
   	public void Insert(int index, OpportunityStage value)
       {
           List.Insert(index, value);
       }
       
       public void SetItem(int index, OpportunityStage value)
       {
           List[index] = value;
       }    
       
       /// <summary>
       /// Linear search by exact string comparison of each stage's key text; the first match wins,
       /// and a miss throws.
       /// </summary>
       public OpportunityStage GetItem(string sKey)
       {
       	//FIND WHERE THE TAG IS LOCATED IN THE LIST
       	for (int iComp=0; iComp < List.Count; iComp++)
          {
          	// CALL PROPERTY
       		OpportunityStage oComp = List[iComp] as OpportunityStage;
       		// GET KEY  - COMPONENTS COULD HAVE SAME VALUES BUT IF KEY IS THE SAME THEN THEY ARE THE SAME IN MAX
             if (0 == oComp.m_key.ToString().CompareTo(sKey))	// WE FOUND THE ONE
             {	
          		return oComp;
             }//IF
          }//FOR
          
          //RETURN NOT FOUND
          throw (new MxFindObjectException(sKey));
       }    
       
       public OpportunityStage this[string sKey] 
       {
       	get 
       	{
       		// CALL FUNCTION
       		return(GetItem(sKey));
       	}
       }
   
       public OpportunityStage this[int index] 
       {
           get 
           {
               // The "as" cast yields null for entries of another type.
               return List[index] as OpportunityStage ;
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
               // Finalise is empty, so the stages are not disposed with the list.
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
