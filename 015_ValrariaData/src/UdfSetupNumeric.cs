/*
 * Packs a numeric user-defined field's decimal places and currency-symbol flag into one Style_Id
 * value: decimal places in the low byte on top of 512, plus 8192 when the symbol is shown. Reset
 * creates the fields on the first call and adds DecimalPlaces and DisplayCurrencySymbol to
 * FieldList, with the flag created by ref over CurrencySymbolMaster. SetFromUdfDefTable decodes a
 * row after LoadBase. SaveToUdfDefTable writes one of two encodings after SaveBase.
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
    public class UdfSetupNumeric : UdfSetup
    {
        #region Properties
        /// <summary>
        /// Saved as the low byte of Style_Id, added to base 512 or 8704.
        /// </summary>
        public MxInteger	DecimalPlaces;
        /// <summary>
        /// DisplayCurrencySymbol is created over this master; load and save use the master's 0 or
        /// 1.
        /// </summary>
        internal MxBitMaster CurrencySymbolMaster;
        public MxBoolean DisplayCurrencySymbol;

        #endregion Properties
        #region Constructors
        public UdfSetupNumeric()
            : base()
        {
            // A throw from Reset disposes the base before rethrowing.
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

        public UdfSetupNumeric(UdfSetupFor udfSetupFor)
            : base()
        {
            try
            {
                Reset();
                int iClientType = GetClientTypeForSetup(udfSetupFor);
                this.ClientType.m_iValue = iClientType;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public UdfSetupNumeric(UdfSetupNumeric udfSetupNumeric)
            : base()
        {
            try
            {
                Reset();
                CloneBaseProperties(udfSetupNumeric);
                this.DecimalPlaces.m_iValue = udfSetupNumeric.DecimalPlaces.m_iValue;
                this.CurrencySymbolMaster.m_iValue = udfSetupNumeric.CurrencySymbolMaster.m_iValue;
                // The master's integer and the Boolean's Value are both copied, and the Boolean is
                // written through ValueNoCheck as Reset does.
                this.DisplayCurrencySymbol.ValueNoCheck = udfSetupNumeric.DisplayCurrencySymbol.Value;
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
                // The master must exist before the DisplayCurrencySymbol block passes it by ref.
                MxBitMaster temp = CurrencySymbolMaster;
                if (temp == null)
                    CurrencySymbolMaster = new MxBitMaster(0);
                else
                    temp.m_iValue = 0;
            }
            {
                // Created and added to FieldList only on the first call; later calls zero the same
                // object, and nothing re-defaults it afterwards.
                MxInteger tempDecimalPlaces = DecimalPlaces;
                if (tempDecimalPlaces == null)
                {
                    DecimalPlaces = (tempDecimalPlaces = new MxInteger(UDefs.get_UDF_NFLD_PLACES(), populateFieldLabels ? StringResources.LABEL_DECIMAL : "", 0, 10, true));
                    FieldList.Add(tempDecimalPlaces);
                }
                else
                    tempDecimalPlaces.m_iValue = 0;
            }
            {
                MxBoolean temp = DisplayCurrencySymbol;
                if (temp == null)
                {
                    DisplayCurrencySymbol = (temp = new MxBoolean(UDefs.get_USE_REAL_CURRENCY_SIGN(), populateFieldLabels ? StringResources.LABEL_USE_CURRENCY_SYMBOL : "", ref CurrencySymbolMaster, 0x1, false, true));
                    FieldList.Add(temp);
                }
                else
                    temp.master.m_iValue = 0;
            }
            // Leaves the flag false after every Reset, the first call included.
            this.DisplayCurrencySymbol.ValueNoCheck = false;
        }
        internal override bool SetFromUdfDefTable(IUDFDefsTbl udfDefRow)
        {
            bool rc = LoadBase(udfDefRow);

            // 8704 is the lowest value with the symbol; without it, values run from 512 to 767.
            // Example: 8706 gives a master of 1 and 2 decimal places.
            if (udfDefRow.Style_Id >= 8704)
            {
                this.CurrencySymbolMaster.m_iValue = 1;
            }
            else
            {
                this.CurrencySymbolMaster.m_iValue = 0;
            }
            // 512 and 8704 both have a zero low byte, so masking recovers the decimal places in
            // either case; the Int16 cast leaves the low byte unchanged.
            this.DecimalPlaces.m_iValue = (int)((Int16)udfDefRow.Style_Id & 0xFF);

            return rc;
        }

        internal override bool SaveToUdfDefTable(IUDFDefsTbl udfDefRow, bool bSaving, ref bool bChanged)
        {
            // The SaveBase result is returned from both branches.
            bool rc = SaveBase(udfDefRow, bSaving, ref bChanged);

            int iCurrencySymbolMaster = 0;

            iCurrencySymbolMaster = this.CurrencySymbolMaster.m_iValue;

            // Base 512 without the symbol and 8704 (512 + 8192) with it, plus the decimal places;
            // written only when FieldPublicEqual returns true.
            if (iCurrencySymbolMaster == 0)
            {//no currency symbol
                if (FieldPublicEqual(udfDefRow.Style_Id, this.DecimalPlaces.m_iValue + 512, ref bChanged))
                {
                    udfDefRow.Style_Id = DecimalPlaces.m_iValue + 512;
                }
                return rc;
            }

            //only one option is left
            if (FieldPublicEqual(udfDefRow.Style_Id, this.DecimalPlaces.m_iValue + 8704, ref bChanged))
            {
                udfDefRow.Style_Id = DecimalPlaces.m_iValue + 8704;
            }
            return rc;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing)
        {
            // The finally keeps base.Dispose(true) running if the hook throws; the finalizer path
            // calls the base directly.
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

        #endregion
    }
}
