/*
 * Encodes a numeric formula field's decimal places and currency flag into Style_Id as an offset
 * from 16896, or from 25088 when the symbol is shown. The Formula text lives in its own MxString
 * field. Reset creates DecimalPlaces, Formula and DisplayCurrencySymbol on the first call and adds
 * them to FieldList, with the flag created over CurrencySymbolMaster. Unlike the plain numeric
 * class, loading gets decimal places by subtraction rather than by masking the low byte.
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
    public class UdfSetupNumericFormula : UdfSetup
    {
        #region Properties
        /// <summary>
        /// Stored as the offset above the chosen base in Style_Id.
        /// </summary>
        public MxInteger	DecimalPlaces;
        /// <summary>
        /// Not encoded in Style_Id; created with 0 and 20000 as constructor arguments.
        /// </summary>
        public MxString Formula;
        internal MxBitMaster CurrencySymbolMaster;
        public MxBoolean DisplayCurrencySymbol;

        #endregion Properties
        #region Constructors
        public UdfSetupNumericFormula()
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

        public UdfSetupNumericFormula(UdfSetupFor udfSetupFor)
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
        public UdfSetupNumericFormula(UdfSetupNumericFormula udfSetupNumericFormula)
            : base()
        {
            try
            {
                Reset();
                CloneBaseProperties(udfSetupNumericFormula);
                this.DecimalPlaces.m_iValue = udfSetupNumericFormula.DecimalPlaces.m_iValue;
                // Formula is copied as its string, alongside the integer values.
                this.Formula.m_sValue = udfSetupNumericFormula.Formula.m_sValue;
                this.CurrencySymbolMaster.m_iValue = udfSetupNumericFormula.CurrencySymbolMaster.m_iValue;
                this.DisplayCurrencySymbol.ValueNoCheck = udfSetupNumericFormula.DisplayCurrencySymbol.Value;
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
                // Creates the master on the first call, before DisplayCurrencySymbol passes it by
                // ref.
                MxBitMaster temp = CurrencySymbolMaster;
                if (temp == null)
                    CurrencySymbolMaster = new MxBitMaster(0);
                else
                    temp.m_iValue = 0;
            }
            {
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
                // Created on the first call; later resets set its text back to an empty string.
                MxString tempFormula = Formula;
                if (tempFormula == null)
                {
                    Formula = (tempFormula = new MxString(UDefs.get_UDF_FORMULA(), populateFieldLabels ? StringResources.LABEL_UDF_FORMULA : "", 0, 20000, true));
                    FieldList.Add(tempFormula);
                }
                else
                    tempFormula.m_sValue = "";
            }
            {
                // By this point the master already exists, so this block only zeroes it again, and
                // the object passed by ref below is the one from the first block.
                MxBitMaster temp = CurrencySymbolMaster;
                if (temp == null)
                    CurrencySymbolMaster = new MxBitMaster(0);
                else
                    temp.m_iValue = 0;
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
            // Leaves the flag false after every Reset.
            this.DisplayCurrencySymbol.ValueNoCheck = false;
        }
        internal override bool SetFromUdfDefTable(IUDFDefsTbl udfDefRow)
        {
            bool rc = LoadBase(udfDefRow);

            // Example: 25091 is at least 25088, so the symbol is on with 3 decimal places; 16898
            // falls below, giving no symbol and 2.
            if (udfDefRow.Style_Id >= 25088)
            {
                this.CurrencySymbolMaster.m_iValue = 1;
                this.DecimalPlaces.m_iValue = udfDefRow.Style_Id - 25088;
            }
            else
            {
                this.CurrencySymbolMaster.m_iValue = 0;
                // The result is a plain difference, so it is a valid count only when Style_Id was
                // saved in this format; a row below 16896 gives a negative value.
                this.DecimalPlaces.m_iValue = udfDefRow.Style_Id - 16896;
            }

            return rc;
        }

        internal override bool SaveToUdfDefTable(IUDFDefsTbl udfDefRow, bool bSaving, ref bool bChanged)
        {
            // SaveBase runs first; its result is returned from both branches.
            bool rc = SaveBase(udfDefRow, bSaving, ref bChanged);

            int iCurrencySymbolMaster = this.CurrencySymbolMaster.m_iValue;

            // Base 16896 (16384 + 512) without the symbol and 25088 (adding 8192) with it, plus
            // the decimal places; written only when FieldPublicEqual returns true.
            if (iCurrencySymbolMaster == 0)
            {//no currency symbol
                if (FieldPublicEqual(udfDefRow.Style_Id, this.DecimalPlaces.m_iValue + 16896, ref bChanged))
                {
                    udfDefRow.Style_Id = DecimalPlaces.m_iValue + 16896;
                }
                return rc;
            }

            //only on additional option
            if (FieldPublicEqual(udfDefRow.Style_Id, this.DecimalPlaces.m_iValue + 25088, ref bChanged))
            {
                udfDefRow.Style_Id = DecimalPlaces.m_iValue + 25088;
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
        #endregion Methods
    }
}
