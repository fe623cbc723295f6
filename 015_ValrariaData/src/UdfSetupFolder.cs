/*
 * Holds a folder-type user-defined field with no settings of its own beyond those the base class
 * keeps. Reset, load and save only delegate to ResetBase, LoadBase and SaveBase. Saving also
 * proposes the fixed Style_Id 1024, and ResetKey is overridden to do nothing.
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
    public class UdfSetupFolder : UdfSetup
    {
        #region Properties

        #endregion Properties
        #region Constructors
        public UdfSetupFolder()
            : base()
        {
            // If Reset throws, the base is disposed before the exception is rethrown.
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

        public UdfSetupFolder(UdfSetupFor udfSetupFor)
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
        public UdfSetupFolder(UdfSetupFolder udfSetupFolder)
            : base()
        {
            try
            {
                Reset();
                // Only base properties are copied, because this class declares no fields of its
                // own.
                CloneBaseProperties(udfSetupFolder);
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
        }
        internal override bool SetFromUdfDefTable(IUDFDefsTbl udfDefRow)
        {
            bool rc = LoadBase(udfDefRow);
            return rc;
        }
        internal override bool SaveToUdfDefTable(IUDFDefsTbl udfDefRow, bool bSaving, ref bool bChanged)
        {
            // SaveBase runs first; its result is returned whether or not Style_Id changes.
            bool rc = SaveBase(udfDefRow, bSaving, ref bChanged);

            //setup "style."  ok if no properties have been assigned since these are pure "folder" UDFs
            if (FieldPublicEqual(udfDefRow.Style_Id, 1024, ref bChanged))
            {
                // The constant is written only when FieldPublicEqual returns true, with bChanged
                // passed by ref through that call.
                udfDefRow.Style_Id = 1024;
            }

            return rc;
        }

        /// <summary>
        /// Empty override: calling ResetKey on a folder changes nothing, whatever the base version
        /// would do.
        /// </summary>
        public override void ResetKey(string sKey)
        {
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
