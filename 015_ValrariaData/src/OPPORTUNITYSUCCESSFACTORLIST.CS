using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace Valraria.Data
{
    /// <summary>
    /// <para>The OpportunitySuccessFactorList class represents the Valraria Success Factors available for a sales opportunity.</para>
    /// </summary>
    [Serializable()]
    public class OpportunitySuccessFactorList : CollectionBase, IDisposable
    {
        /// <summary>
        /// <para>Constructor.</para>
        /// </summary>
        public OpportunitySuccessFactorList()
        {
        }
        private void Cleanup()
        {
        }
        /// <summary>
        /// <para>Add a success factor to the list.</para>
        /// </summary>
        /// <param name="pOpportunitySuccessFactor"><para>An <see cref="MaxObject">OpportunitySuccessFactor</see> instance.</para></param>
        public int Add(OpportunitySuccessFactor pOpportunitySuccessFactor)
        {
            return (List.Add(pOpportunitySuccessFactor));
        }
        /// <summary>
        /// <para>Remove the list object at the given index.</para>
        /// </summary>
        /// <param name="iIndex"><para>The index of the element to be removed.</para></param>
        public void Remove(int iIndex)
        {
            if (iIndex < 0 || iIndex > Count - 1)
                throw new System.OverflowException();
            List.RemoveAt(iIndex);
        }
        /// <summary>
        /// <para>Insert opportunity success factor at a given location in the list.</para>
        /// </summary>
        /// <param name="index"><para>The index at which the element is to be inserted.</para></param>
        /// <param name="value"><para>An <see cref="MaxObject">OpportunitySuccessFactor</see> instance to be inserted.</para></param>
        public void Insert(int index, OpportunitySuccessFactor value)
        {
            List.Insert(index, value);
        }
        /// <summary>
        /// <para>Update the element at given index.</para>
        /// </summary>
        /// <param name="index"><para>The index of the element to be updated.</para></param>
        /// <param name="value"><para>An <see cref="MaxObject">OpportunitySuccessFactor</see> instance.</para></param>
        public void SetItem(int index, OpportunitySuccessFactor value)
        {
            List[index] = value;
        }
        /// <summary>
        /// <para>Retrieve the element given its Valraria key.</para>
        /// </summary>
        /// <param name="sKey"><para>The Valraria key.</para></param>
        /// <returns><para>The matched OpportunitySuccessFactor instance.</para></returns>
        public OpportunitySuccessFactor GetItem(string sKey)
        {
            for (int index = 0; index < List.Count; ++index)
            {
                OpportunitySuccessFactor sf = List[index] as OpportunitySuccessFactor;
                if (0 == sf.Key.ToString().CompareTo(sKey))
                    return sf;
            }
            throw new MxFindObjectException(sKey);
        }
        /// <summary>
        /// <para>Retrieve the element given its Valraria key.</para>
        /// </summary>
        /// <param name="sKey"><para>The key of the item to retrieve.</para></param>
        /// <returns><para>The matched instance.</para></returns>
        public OpportunitySuccessFactor this[string sKey]
        {
            get
            {
                for (int index = 0; index < List.Count; ++index)
                {
                    OpportunitySuccessFactor sf = List[index] as OpportunitySuccessFactor;
                    if (0 == sf.Key.ToString().CompareTo(sKey))
                        return sf;
                }
                throw new MxFindObjectException(sKey);
            }
        }
        /// <summary>
        /// <para>Retrieve/update the element at given index.</para>
        /// </summary>
        public OpportunitySuccessFactor this[int index]
        {
            get
            {
                return (List[index] as OpportunitySuccessFactor);
            }
            set
            {
                List[index] = value;
            }
        }
        /// <summary>
        /// <para>Release unmanaged resources.</para>
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Cleanup();
            }
        }
        /// <summary>
        /// <para>Release resources.</para>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
