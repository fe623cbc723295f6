/*
 * Keeps an alphanumeric user-defined field's settings and packs them into one Style_Id integer:
 * maximum characters in the low byte, URL style in bit 13 (8192), and encryption as the range from
 * 33536 upward. Every constructor calls Reset first. Reset builds the MxInteger, MxBitMaster and
 * MxBoolean objects once, adds all but the two masters to the base FieldList, and on later calls
 * only zeroes and re-defaults them. SetFromUdfDefTable decodes a row after LoadBase, and
 * SaveToUdfDefTable picks one of four Style_Id bases after SaveBase. Dispose runs an empty hook
 * and then always reaches the base Dispose.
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
    public class UdfSetupAlphanumeric : UdfSetup
    {
        #region Properties
        /// <summary>
        /// Saved as the low byte of Style_Id, so a value above 255 would run into the flag bits
        /// when added to a base, while loading reads back only the low byte.
        /// </summary>
        public MxInteger MaximumCharacters; //used when saving - bits and style
        /// <summary>
        /// Encrypted is created over this master, which is passed by ref with 0x1; Style_Id is
        /// decoded into and encoded from the master's 0 or 1, not from the Boolean.
        /// </summary>
        internal MxBitMaster EncryptedMaster;
        /// <summary>
        /// Same pairing for UrlStyle; loading sets it from bit 13 of Style_Id.
        /// </summary>
        internal MxBitMaster UrlStyleMaster;
        public MxBoolean Encrypted;
        public MxBoolean UrlStyle;

        #endregion Properties
        #region Constructors
        public UdfSetupAlphanumeric()
            : base()
        {
            // If Reset throws, the base is disposed before the exception is rethrown, so a
            // half-built instance is not left undisposed.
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

        public UdfSetupAlphanumeric(UdfSetupFor udfSetupFor)
            : base()
        {
            try
            {
                Reset();
                // Assigned after Reset, so this value wins over whatever ResetBase leaves in
                // ClientType.
                int iClientType = GetClientTypeForSetup(udfSetupFor);
                this.ClientType.m_iValue =iClientType;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public UdfSetupAlphanumeric(UdfSetupAlphanumeric udfSetupAlphanumeric)
            : base()
        {
            try
            {
                // Reset first creates every field object, so the lines below only overwrite
                // values; the two Boolean flags are not copied themselves but come across through
                // the masters they were built on.
                Reset();
                CloneBaseProperties(udfSetupAlphanumeric);
                this.EncryptedMaster.m_iValue = udfSetupAlphanumeric.EncryptedMaster.m_iValue;
                this.UrlStyleMaster.m_iValue = udfSetupAlphanumeric.UrlStyleMaster.m_iValue;
                this.MaximumCharacters.m_iValue = udfSetupAlphanumeric.MaximumCharacters.m_iValue;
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
                // Each field is created and added to FieldList only on the first Reset; later
                // calls reuse the same objects and zero them, so FieldList never gets the same
                // field twice.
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
                // The master must exist before the next block passes it by ref into the Encrypted
                // constructor; swapping the two blocks would hand that constructor a null master.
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
                    UrlStyle = (temp = new MxBoolean(UDefs.get_UDF_URLSTYLE(), populateFieldLabels ? StringResources.LABEL_URL : "", ref UrlStyleMaster, 0x1, false, true));
                    FieldList.Add(temp);
                }
                else
                    temp.master.m_iValue = 0;
            }
            this.Encrypted.ValueNoCheck = false;
            this.UrlStyle.ValueNoCheck = false;
            // The else branch above zeroes MaximumCharacters, so this line is what leaves 29 after
            // every Reset, the first call included.
            this.MaximumCharacters.m_iValue = 29;//guarantee default setting when resetting.
        }
        internal override bool SetFromUdfDefTable(IUDFDefsTbl udfDefRow)
        {
            // LoadBase runs first and its result is what this method returns; the decoding below
            // does not change it.
            bool rc = LoadBase(udfDefRow);

            // Encryption is judged by range, not by testing a bit: the encrypted bases (33536,
            // 41728) plus a length of 0 to 255 stay at or above 33536, and the unencrypted ones
            // top out at 8960 + 255 = 9215.
            if (udfDefRow.Style_Id >= 33536)
            {
                this.EncryptedMaster.m_iValue = 1;
            }
            else
            {
                this.EncryptedMaster.m_iValue = 0;
            }
            // Bit 13 is 8192, the gap between 768 and 8960 and between 33536 and 41728. Example:
            // 8960 + 29 = 8989, and 8989 >> 13 = 1.
            this.UrlStyleMaster.m_iValue = (udfDefRow.Style_Id >> 13) & 1;
            // The Int16 cast can make the value negative once Style_Id is 32768 or more, but &
            // 0xFF still keeps the low byte. Example: 41728 + 29 = 41757 gives 29.
            this.MaximumCharacters.m_iValue = (int)((Int16)udfDefRow.Style_Id & 0xFF);

            return rc;
        }


        internal override bool SaveToUdfDefTable(IUDFDefsTbl udfDefRow, bool bSaving, ref bool bChanged)
        {
            // SaveBase runs first, and its result is returned from every branch below, whichever
            // Style_Id is chosen.
            bool rc = SaveBase(udfDefRow, bSaving, ref bChanged);

            int iEncryptedMaster = 0;
            int iUrlStyle = 0;

            iEncryptedMaster = this.EncryptedMaster.m_iValue;
            iUrlStyle = this.UrlStyleMaster.m_iValue;

            // The two masters choose one of four bases: 768, plus 8192 for URL style and 32768 for
            // encryption. The length is added to that base. Style_Id is written only when
            // FieldPublicEqual returns true, and bChanged goes through that call by ref.
            if (iEncryptedMaster == 0)
            {
                if (iUrlStyle == 0)
                {//plain field
                    if (FieldPublicEqual(udfDefRow.Style_Id, this.MaximumCharacters.m_iValue + 768, ref bChanged))
                    {
                        udfDefRow.Style_Id = MaximumCharacters.m_iValue + 768;
                    }
                    return rc;
                }

                //url style
                if (FieldPublicEqual(udfDefRow.Style_Id, this.MaximumCharacters.m_iValue + 8960, ref bChanged))
                {
                    udfDefRow.Style_Id = MaximumCharacters.m_iValue + 8960;
                }
                return rc;
            }

            //encrypted
            if (iUrlStyle == 0)
            {
                if (FieldPublicEqual(udfDefRow.Style_Id, this.MaximumCharacters.m_iValue + 33536, ref bChanged))
                {
                    udfDefRow.Style_Id = MaximumCharacters.m_iValue + 33536;
                }
                return rc;
            }

            //encrypted url style
            if (FieldPublicEqual(udfDefRow.Style_Id, this.MaximumCharacters.m_iValue + 41728, ref bChanged))
            {
                udfDefRow.Style_Id = MaximumCharacters.m_iValue + 41728;
            }
            return rc;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing)
        {
            // The hook runs only on the disposing path; the finally makes sure base.Dispose(true)
            // still runs if the hook throws, and the finalizer path goes straight to the base.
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
