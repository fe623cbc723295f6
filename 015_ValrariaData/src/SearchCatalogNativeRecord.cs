/*
 * A flat record of catalog search criteria, plus an ArrayList subclass that holds such records
 * without type checks. Neither class owns resources, and Dispose only suppresses finalization.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Data.OleDb;
using MaxUtil;

namespace Valraria.Data
{
    public class SearchCatalogNativeRecord : IDisposable
    {
        public int CatalogId;
        public int TypeId;
        public int CodeId;
        public int StyleId;
        public int Type;
        public int NotFlag;
        public String StartValue;
        public String EndValue;
        public String StartValueAge;
        public String EndValueAge;
        /// <summary>
        /// Ints start at 0 and strings start empty, so no field is null after construction.
        /// </summary>
        public SearchCatalogNativeRecord()
        {
            CatalogId = 0;
            TypeId = 0;
            CodeId = 0;
            StyleId = 0;
            Type = 0;
            NotFlag = 0;
            StartValue = "";
            EndValue = "";
            StartValueAge = "";
            EndValueAge = ""; 
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Names Item as the default member for late-bound and reflection access, which matches the
    /// indexer ArrayList already has.
    /// </summary>
    [DefaultMember("Item")]
    public class SearchCatalogNativeRecordList : System.Collections.ArrayList, IDisposable
    {
        public SearchCatalogNativeRecordList()
        {            
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
