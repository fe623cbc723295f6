using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Runtime.ExceptionServices;

namespace Valraria.Data
{
    /// <summary>
    /// <para>The OpportunitySuccessFactor class represents a <c>Success Factor</c> object in Valraria.</para>
    /// </summary>
    [Serializable()]
    public class OpportunitySuccessFactor : MxAbObject
    {
        /// <summary>
        /// <para>Constructor.</para>
        /// </summary>
        public OpportunitySuccessFactor()
        {
            bool bInProgress = false;

            try
            {
                Reset();
                bInProgress = true;
            }
            finally
            {
                if (!bInProgress)    
                {
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// <para>List of standings.</para>
        /// </summary>
        public OpportunityStandingList Standings;
        /// <summary>
        /// <para>Sucess factor ID number.</para>
        /// </summary>
        internal MxInteger OpportunitySuccessFactorId;
        /// <summary>
        /// <para>Unique identifier for the success factor in the Valraria Supplied Strategies Library.</para>
        /// </summary>
        internal MxInteger OriginalLibraryId;
        /// <summary>
        /// <para>Name of the Success factor.</para>
        /// </summary>
        public MxString Name;
        /// <summary>
        /// <para>Success factor description.</para>
        /// </summary>
        public MxString Description;
        /// <summary>
        /// <para>Weight.</para>
        /// </summary>
        public MxInteger Weight;
        /// <summary>
        /// <para>Text to display for score.</para>
        /// </summary>
        public MxString DisplayScore;
        /// <summary>
        /// <para>Special success factor type.</para>
        /// </summary>
        public MxInteger SpecialType;
        /// <summary>
        /// <para>See <see cref="MxAbObject.Reset">MxAbObject.Reset</see>.</para>
        /// </summary>
        public void Reset()
        {
            if (OpportunitySuccessFactorId == null)
            {
                OpportunitySuccessFactorId = new MxInteger(MxdCLiterals.kszObjectId, populateFieldLabels ? MxCLiterals.kszObjectIdDesc : "", 1, 1000000000, false);
                FieldList.Add(OpportunitySuccessFactorId);
            }
            else { OpportunitySuccessFactorId.m_iValue = 0; }
            if (OriginalLibraryId == null)
            {
                OriginalLibraryId = new MxInteger(MxdCLiterals.kszOriginalLibraryId, populateFieldLabels ? MxCLiterals.kszPlatformGenerated : "", 0, 1000000000, false);
                FieldList.Add(OriginalLibraryId);
            }
            else { OriginalLibraryId.m_iValue = 0; }
            if (Name == null)
            {
                Name = new MxString(MxdCLiterals.kszName, populateFieldLabels ? MxCLiterals.kszName + " " + MxCLiterals.kszText : "", 0, 60, true);
                FieldList.Add(Name);
            }
            else { Name.Value = ""; }
            if (Description == null)
            {
                Description = new MxString(MxdCLiterals.kszSuccessFactorDescription, populateFieldLabels ? MxCLiterals.kszSuccessFactorDescriptionDesc : "", 0, 255, true);
                FieldList.Add(Description);
            }
            else { Description.Value = ""; }
            if (Weight == null)
            {
                Weight = new MxInteger(MxdCLiterals.kszWeight, populateFieldLabels ? MxCLiterals.kszWeightDesc : "", 0, 100, true);
                FieldList.Add(Weight);
            }
            else { Weight.Value = 0; }
            if (DisplayScore == null)
            {
                DisplayScore = new MxString(MxdCLiterals.kszDisplayScore, populateFieldLabels ? MxCLiterals.kszDisplayScoreDesc : "", 0, 255, false);
                FieldList.Add(DisplayScore);
            }
            else { DisplayScore.m_sValue = ""; }
            if (SpecialType == null)
            {
                SpecialType = new MxInteger(MxdCLiterals.kszSuccessFactorSpecialType, populateFieldLabels ? MxCLiterals.kszSuccessFactorSpecialTypeDesc : "", 0, 2, false);
                FieldList.Add(SpecialType);
            }
            else { SpecialType.m_iValue = 0; }

            Standings = new OpportunityStandingList();

            Name.InternalMandatory = true;
            DisplayScore.m_sValue = MxCLiterals.kszDefaultDisplayScore;

            int nObjectId = MxObject.GetNewArtificialKey();
            OpportunitySuccessFactorId.m_iValue = nObjectId;

            SaveKey();
        }
        /// <summary>
        /// <para>Populate this object using the values in an <see cref="BridaTix.ISuccessFactor">ISuccessFactor</see> instance.</para>
        /// </summary>
        /// <param name="sf"><para>The instance of ISuccessFactor to be used for population.</para></param>
        /// <returns><para><c>true</c> if successful, <c>false</c> if not.</para></returns>
        internal bool PopulateFromMaxObject(BridaTix.ISuccessFactor sf)
        {
            OpportunitySuccessFactorId.m_iValue = sf.Success_Factor_Id;
            Name.Value = sf.Name;
            Description.Value = sf.Description;
            SpecialType.m_iValue = sf.Sub_Type;
            if (0 == sf.Dynamic_Strat)
                OriginalLibraryId.m_iValue = sf.Success_Factor_Id;
            else
                OriginalLibraryId.m_iValue = sf.Orig_SF_Id;

            SaveKey();

            return true;
        }

        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Cleanup();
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

        /// <summary>
        /// <para>Releases resources used by the <see cref="OpportunitySuccessFactor">OpportunitySuccessFactor</see> object.</para>
        /// </summary>
        internal void Cleanup()
        {
        }

        /// <summary>
        /// <para>Updates values in an <see cref="BridaTix.ISuccessFactor">ISuccessFactor</see> instance using the values in this instance.</para>
        /// </summary>
        /// <param name="sf"><para>The instance of ISuccessFactor to be used for the updates.</para></param>
        /// <param name="bIsNew"><para><c>true</c> if this is a new success factor that has yet to be saved to the Valraria databases,
        /// <c>false</c> if not. If <paramref name="bIsNew"/> is <c>true</c>, the settings of platform-maintained and system-managed 
        /// fields will be set that way instead of being read from this instance.</para></param>
        /// <param name="bDirty"><para>When the method returns, has any field been changed for the current record?</para></param>
        /// <returns><para><c>true</c> if successful, <c>false</c> if not.</para></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        internal virtual bool UpdateMaxObject(BridaTix.ISuccessFactor sf, [MarshalAs(UnmanagedType.U1)] bool bIsNew, ref bool bDirty)
        {
            bDirty = false;
            if (!bIsNew)
            {
                int objectId = (int)(OpportunitySuccessFactorId.Value);
                if (0 == objectId)
                    return false;

                if (FieldPublicEqual(sf.Success_Factor_Id, objectId, ref bDirty))
                    sf.Success_Factor_Id = (int)(OpportunitySuccessFactorId.Value);
            }
            else
            {
                sf.Dynamic_Strat = 1;
                sf.Rec_Type = 0;
                int nOriginalLibraryId = (int)OriginalLibraryId.Value;
                if (0 < nOriginalLibraryId)
                    sf.Orig_SF_Id = nOriginalLibraryId;
            }
            string szValue = Name.Value;
            if (FieldPublicEqual(sf.Name, szValue, ref bDirty))
                sf.Name = Name.Value;
            szValue = Description.Value;
            if (FieldPublicEqual(sf.Description, szValue, ref bDirty))
                sf.Description = Description.Value;
            int nSpecialType = (int)SpecialType.Value;
            if (FieldPublicEqual(sf.Sub_Type, nSpecialType, ref bDirty))
                sf.Sub_Type = (int)SpecialType.Value;

            return true;
        }

        /// <summary>
        /// <para>Recalculates the weightings of a given list of Success Factors.</para>
        /// </summary>
        /// <param name="pList"><para>The <see cref="OpportunitySuccessFactorList">OpportunitySuccessFactorList</see> instance that contains the <see cref="OpportunitySuccessFactor">Success Factors</see>
        /// for which weightings should be recalculated.</para></param>
        /// <param name="pSuccessFactor"><para>An <see cref="OpportunitySuccessFactor">OpportunitySuccessFactor</see> instance that has its weight adjusted.</para></param>
        public static void Reweight(ref OpportunitySuccessFactorList pList, OpportunitySuccessFactor pSuccessFactor)
        {
            int nTotalWeight = 0;
            string szAdjustedName = "";
            int nAdjustedWeight = 0;

            if (null != pSuccessFactor)
            {
                szAdjustedName = pSuccessFactor.Name.Value;
                nAdjustedWeight = (0 != szAdjustedName.Length) ? (int)(pSuccessFactor.Weight.Value) : 0;
            }

            IEnumerator iEnum = pList.GetEnumerator();
            if (iEnum.MoveNext())
            {
                do
                {
                    nTotalWeight += (int)((iEnum.Current as OpportunitySuccessFactor).Weight.Value);
                } while (iEnum.MoveNext());
            }

            if (0 == pList.Count || 100 == nTotalWeight)
                return;

            if (1 == pList.Count)
            {
                pList[0].Weight.Value = 100;
                return;
            }

            int nReweighted = 0;
            iEnum = pList.GetEnumerator();
            double dFactor = (double)(100 - nAdjustedWeight) / (double)(nTotalWeight - nAdjustedWeight);
            if (iEnum.MoveNext())
            {
                do
                {
                    OpportunitySuccessFactor objSF = (iEnum.Current as OpportunitySuccessFactor);

                    if (0 == objSF.Name.Value.CompareTo(szAdjustedName))
                    {
                        MxInteger objWeight = objSF.Weight;
                        if (nAdjustedWeight == objWeight.Value)
                        {
                            objWeight.Value = nAdjustedWeight;
                            nReweighted = nAdjustedWeight + nReweighted;
                            continue;
                        }
                    }
                    int nNewWeight = (int)Math.Floor(((int)(objSF.Weight.Value)) * dFactor);
                    objSF.Weight.Value = nNewWeight;
                    nReweighted = nNewWeight + nReweighted;
                } while (iEnum.MoveNext());

                if (100 <= nReweighted)
                {
                    return;
                }
            }

            IEnumerator iEnum2 = pList.GetEnumerator();
            while (iEnum2.MoveNext())
            {
                OpportunitySuccessFactor objSF = (iEnum2.Current as OpportunitySuccessFactor);
                if (0 == objSF.Name.Value.CompareTo(szAdjustedName) && nAdjustedWeight == objSF.Weight.Value)
                    continue;

                MxInteger objWeight = objSF.Weight;
                objWeight.Value = 100 - nReweighted + (int)(objWeight.Value);
                return;
            }
        }
        /// <summary>
        /// <para>Recalculates the weightings of a given list of Success Factors.</para>
        /// </summary>
        /// <param name="pList"><para>The <see cref="OpportunitySuccessFactorList">OpportunitySuccessFactorList</see> instance that contains the <see cref="OpportunitySuccessFactor">Success Factors</see>
        /// for which weightings should be recalculated.</para></param>
        public static void Reweight(ref OpportunitySuccessFactorList pList)
        {
            OpportunitySuccessFactor objSF = null;
            Reweight(ref pList, objSF);
        }
        /// <summary>
        /// <para>Get the key of the currently selected standing.</para>
        /// </summary>
        /// <returns></returns>
        public string GetSelectedStanding()
        {
            string szSelected = "";
            foreach (OpportunityStanding item in Standings)
            {
                if ((bool)item.Selected.Value)
                {
                    szSelected = item.Key.ToString();
                    break;
                }
            }
            return szSelected;
        }
        /// <summary>
        /// <para>Set the selected standing given its key.</para>
        /// </summary>
        /// <param name="sKey"><para>The key of the <see cref="OpportunityStanding">OpportunityStanding</see> to be set as selected.</para></param>
        public void SetSelectedStanding(string sKey)
        {
            foreach (OpportunityStanding item in Standings)
            {
                item.Selected.ValueNoCheck = (0 == sKey.CompareTo(item.Key.ToString()));
            }
        }
        /// <summary>
        /// <para>Retrieves an opportunity success factor by its Id.</para>
        /// </summary>
        /// <param name="pList"><para>A <see cref="OpportunitySuccessFactorList">OpportunitySuccessFactorList</see>instance to search for the given ID.</para></param>
        /// <param name="iOpportunitySuccessFactorId"><para>The Id value of the requested opportunity success factor.</para></param>
        /// <returns><para>The <see cref="OpportunitySuccessFactor">OpportunitySuccessFactor</see> element with the given ID.</para></returns>
        public static OpportunitySuccessFactor GetOpportunitySuccessFactorById(OpportunitySuccessFactorList pList, int iOpportunitySuccessFactorId)
        {
            foreach (OpportunitySuccessFactor objOpportunitySF in pList)
            {
                if (iOpportunitySuccessFactorId == objOpportunitySF.OpportunitySuccessFactorId.Value)
                    return objOpportunitySF;
            }
            return null;
        }
        internal void SaveKey()
        {
            m_key.ObjectName = MxdCLiterals.kszSuccessFactor;
            m_key.Value = OpportunitySuccessFactorId.ToString();
        }
        internal void GetMxKey(ref BridaTix.ISuccessFactor pISF)
        {
            SetMxKey(ref pISF, m_key.ToString());
        }
        internal static void SetMxKey(ref BridaTix.ISuccessFactor pISF, string sKey)
        {
            MxKey key = new MxKey(sKey);
            if (key.IsForObject(MxdCLiterals.kszSuccessFactor))
            {
                int nKey = Convert.ToInt32(key.Value);
                if (0 < nKey)
                    pISF.Success_Factor_Id = nKey;
            }
            else 
                throw new MxKeyTypeException(sKey); 
        }
        /// <summary>
        /// <para>Reset the object's key attribute.</para>
        /// </summary>
        /// <param name="sKey"><para>The new key.</para></param>
        public override void ResetKey(string sKey)
        {
            MxKey key = new MxKey(sKey);
            if (!key.IsForObject(MxdCLiterals.kszSuccessFactor))
                throw new MxKeyTypeException(sKey);
            int nObjectId = Convert.ToInt32(key.Value);
            OpportunitySuccessFactorId.m_iValue = nObjectId;

            SaveKey();
        }
        /// <summary>
        /// <para>Get the 'score' of the currently selected standing.</para>
        /// </summary>
        /// <returns><para>The score of the selected standing.</para></returns>
        public int GetSelectedStandingScore()
        {
            int nSelectedScore = 0;
            foreach (OpportunityStanding item in Standings)
            {
                bool bSelected = (bool)item.Selected.Value;
                if (bSelected)
                {
                    nSelectedScore = item.Score.Value;
                    break;
                }
            }
            return nSelectedScore;
        }
    }
}
