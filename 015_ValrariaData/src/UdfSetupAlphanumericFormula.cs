/*
 * Uses the same Style_Id scheme for an alphanumeric formula field. Maximum characters sit in the
 * low byte and URL style in bit 13, encryption covers the range from 49920 upward, and bit 14
 * (16384) is set in all four bases. Reset builds each field on the first call and adds all but the
 * two masters to FieldList, including a Formula string. On later calls it zeroes or empties them.
 * Load and save move between the row's Style_Id and the masters after LoadBase or SaveBase;
 * neither of these two methods reads or writes Formula.
 */
using BridaTix;
using Valraria.SharedUtilities;
using System;
using System.IO.Compression;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;

namespace Valraria.Data
{
    [Serializable]
    public class UdfSetupAlphanumericFormula : UdfSetup
    {
        #region Properties
        /// <summary>
        /// Saved as the low byte of Style_Id; a value above 255 would run into the flag bits once
        /// added to a base.
        /// </summary>
        public MxInteger MaximumCharacters; //used when saving - bits and style
        /// <summary>
        /// Encrypted is created over this master, passed by ref with 0x1; the Style_Id code reads
        /// and writes the master rather than the Boolean.
        /// </summary>
        internal MxBitMaster EncryptedMaster;
        internal MxBitMaster UrlStyleMaster;
        public MxBoolean Encrypted;
        public MxBoolean UrlStyle;
        /// <summary>
        /// Created with 0 and 20000 as constructor arguments and emptied on each later Reset; its
        /// text is not part of Style_Id.
        /// </summary>
        public MxString Formula;

        #endregion Properties
        #region Constructors
        public UdfSetupAlphanumericFormula()
            : base()
        {
            // A throw from Reset disposes the base before rethrowing, so a half-built instance is
            // not left undisposed.
            try
            {
                Reset();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        public UdfSetupAlphanumericFormula(UdfSetupFor udfSetupFor)
            : base()
        {
            try
            {
                Reset();
                // Set after Reset, so it overrides whatever ResetBase leaves in ClientType.
                int iClientType = GetClientTypeForSetup(udfSetupFor);
                this.ClientType.m_iValue = iClientType;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public UdfSetupAlphanumericFormula(UdfSetupAlphanumericFormula udfSetupAlphanumericFormula)
            : base()
        {
            try
            {
                // Reset creates every field object first, so the copy only overwrites values; the
                // flags travel through the two masters.
                Reset();
                CloneBaseProperties(udfSetupAlphanumericFormula);
                this.EncryptedMaster.m_iValue = udfSetupAlphanumericFormula.EncryptedMaster.m_iValue;
                this.UrlStyleMaster.m_iValue = udfSetupAlphanumericFormula.UrlStyleMaster.m_iValue;
                this.MaximumCharacters.m_iValue = udfSetupAlphanumericFormula.MaximumCharacters.m_iValue;
                // Formula is copied as its string value; the other fields copy integer values.
                this.Formula.m_sValue = udfSetupAlphanumericFormula.Formula.m_sValue;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        #endregion Constructors
        #region Methods
        private void SetupGarbageCollectorToImmediatelyFreeProperties()
        {   // override this method when the base doesn't hold reference to a property you need cleaned up for memory implications
            // note: HandleProcessCorruptedStateExceptions is needed for the try/finally to work, when COM / Marshalled objects are handled
        }
        public void Reset()
        {
            ResetBase();
            {
                // Fields are created and added to FieldList only on the first call; later calls
                // reset the same objects, so FieldList gets no duplicates.
                MxInteger tempMaximumCharacters = MaximumCharacters;
                if (tempMaximumCharacters == null)
                {
                    MaximumCharacters = (tempMaximumCharacters = new MxInteger(UDefs.get_UDF_AFLD_SIZE(), populateFieldLabels ? StringResources.LENGTH : "", 1, 255, true));
                    FieldList.Add(tempMaximumCharacters);
                }
                else
                    tempMaximumCharacters.m_iValue = 0;
            }
            {
                // This master has to exist before the Encrypted block passes it by ref.
                MxBitMaster temp = EncryptedMaster;
                if (temp == null)
                    EncryptedMaster = new MxBitMaster(0);
                else
                    temp.m_iValue = 0;
            }
            {
                MxBoolean temp = Encrypted;
                if (temp == null)
                {
                    Encrypted = (temp = new MxBoolean(UDefs.get_UDF_ENCRYPT(), populateFieldLabels ? StringResources.LABEL_ENCRYPTED : "", ref EncryptedMaster, 0x1, false, true));
                    FieldList.Add(temp);
                }
                else
                    temp.master.m_iValue = 0;
            }
            {
                // Likewise, this master has to exist before the UrlStyle block passes it by ref.
                MxBitMaster temp = UrlStyleMaster;
                if (temp == null)
                    UrlStyleMaster = new MxBitMaster(0);
                else
                    temp.m_iValue = 0;
            }
            {
                MxBoolean temp = UrlStyle;
                if (temp == null)
                {
                    UrlStyle = (temp = new MxBoolean(UDefs.get_UDF_URLSTYLE(), populateFieldLabels ? StringResources.LABEL_ALPHANUM_URL_STYLE : "", ref UrlStyleMaster, 0x1, false, true));
                    FieldList.Add(temp);
                }
                else
                    temp.master.m_iValue = 0;
            }
            {
                // Created on the first call; each later Reset sets the text back to an empty
                // string.
                MxString tempFormula = Formula;
                if (tempFormula == null)
                {
                    Formula = (tempFormula = new MxString(UDefs.get_UDF_FORMULA(), populateFieldLabels ? StringResources.LABEL_UDF_FORMULA : "", 0, 20000, true));
                    FieldList.Add(tempFormula);
                }
                else
                    tempFormula.m_sValue = "";
            }
            this.Encrypted.ValueNoCheck = false;
            // Overrides the 0 set in the block above, so every Reset ends with a length of 29.
            this.MaximumCharacters.m_iValue = 29;//guarantee default setting when resetting.
        }
        internal override bool SetFromUdfDefTable(IUDFDefsTbl udfDefRow)
        {
            bool rc = LoadBase(udfDefRow);

            // 49920 is the lowest encrypted base; the unencrypted formula values top out at 25344
            // + 255 = 25599, so a range test separates them.
            if (udfDefRow.Style_Id >= 49920)
            {
                this.EncryptedMaster.m_iValue = 1;
            }
            else
            {
                this.EncryptedMaster.m_iValue = 0;
            }
            // Bit 13 is the 8192 gap between 17152 and 25344 and between 49920 and 58112.
            this.UrlStyleMaster.m_iValue = (udfDefRow.Style_Id >> 13) & 1;
            // Example: 58112 + 40 = 58152. It is at least 49920, so encrypted, and 58152 >> 13 = 7
            // with bit 0 set, so URL style. The Int16 cast goes negative, yet & 0xFF still yields
            // 40.
            this.MaximumCharacters.m_iValue = (int)((Int16)udfDefRow.Style_Id & 0xFF);

            return rc;
        }


        internal override bool SaveToUdfDefTable(IUDFDefsTbl udfDefRow, bool bSaving, ref bool bChanged)
        {
            // The SaveBase result is what every branch below returns.
            bool rc = SaveBase(udfDefRow, bSaving, ref bChanged);

            int iEncryptedMaster = 0;
            int iUrlStyle = 0;

            iEncryptedMaster = this.EncryptedMaster.m_iValue;
            iUrlStyle = this.UrlStyleMaster.m_iValue;

            // Bases: 17152 plain, 25344 adding 8192 for URL style, 49920 adding 32768 for
            // encryption, and 58112 with both. The length is added, and Style_Id is written only
            // when FieldPublicEqual returns true.
            if (iEncryptedMaster == 0)
            {
                if (iUrlStyle == 0)
                {//plain field
                    if (FieldPublicEqual(udfDefRow.Style_Id, this.MaximumCharacters.m_iValue + 17152, ref bChanged))
                    {
                        udfDefRow.Style_Id = MaximumCharacters.m_iValue + 17152;
                    }
                    return rc;
                }

                //url style
                if (FieldPublicEqual(udfDefRow.Style_Id, this.MaximumCharacters.m_iValue + 25344, ref bChanged))
                {
                    udfDefRow.Style_Id = MaximumCharacters.m_iValue + 25344;

                }
                return rc;
            }
            
            //encrypted
            if (iUrlStyle == 0)
            {
                if (FieldPublicEqual(udfDefRow.Style_Id, this.MaximumCharacters.m_iValue + 49920, ref bChanged))
                {
                    udfDefRow.Style_Id = MaximumCharacters.m_iValue + 49920;
                }
                return rc;
            }
            
            //encrypted url style
            if (FieldPublicEqual(udfDefRow.Style_Id, this.MaximumCharacters.m_iValue + 58112, ref bChanged))
            {
                udfDefRow.Style_Id = MaximumCharacters.m_iValue + 58112;
            }

            return rc;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing)
        {
            // The finally keeps base.Dispose(true) running even if the hook throws; the finalizer
            // path calls the base directly.
            if (bDisposing)
            {
                try
                {
                    SetupGarbageCollectorToImmediatelyFreeProperties();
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
        #endregion Methods
    }
}
