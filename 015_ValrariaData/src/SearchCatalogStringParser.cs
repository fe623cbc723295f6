/*
 * Turns a parsed search string into a flat list of SearchCatalogNativeRecord entries instead of
 * writing to an access object. Each Do* override resolves its field to an element id and a style
 * value, then appends one record through AddToNativeRecordList; sub-filter openings and closings
 * become marker records. Plain fields are resolved through searchCatalogAccess with objectType,
 * while UDF keys carry their id and style inside the key itself. For objectType 6 or 10, UDF
 * records whose element is flagged numeric in the detail definitions get record type 8 instead of
 * 1. searchCatalogAccess and objectType must be set before plain-field filters run.
 */
using System;
using System.Runtime.ExceptionServices;
using BridaTix;

namespace Valraria.Data
{
    public class SearchCatalogStringParser : MxSearchString
    {
        protected ISearchCatalog maAccessObj;
        /// <summary>
        /// Created lazily by AddToNativeRecordList, so it stays null until the first filter record
        /// is added.
        /// </summary>
        public SearchCatalogNativeRecordList nativeRecords;
        public SearchCatalogAccess searchCatalogAccess;
        /// <summary>
        /// Passed to searchCatalogAccess when resolving plain fields; the values 6 and 10 also turn
        /// on the numeric-element check for UDF filters.
        /// </summary>
        public int objectType;

        /// <summary>
        /// If InitString throws, bConstructed stays false, so the finally block runs
        /// base.Dispose(true) and the exception still propagates.
        /// </summary>
        public SearchCatalogStringParser(IMaHost pMaHost, string sLoginString, string s)
        {
            bool bConstructed = false;
            try
            {
                maHost = pMaHost;
                loginString = sLoginString;
                InitString(s);
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Builds a parser from an empty search string, with no host or login assigned.
        /// </summary>
        public SearchCatalogStringParser()
        {
            bool bConstructed = false;
            try
            {
                InitString("");
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Stores the access object before SetFiltersGeneric runs. The overrides in this class
        /// write to nativeRecords rather than to that object.
        /// </summary>
        public void SetFilters(ref ISearchCatalog pMaAccessObj)
        {
            maAccessObj = pMaAccessObj;
            SetFiltersGeneric();
        }

        protected override void DoStartFilter(int iType)
        {
            // Type 1 opens with a type-3 marker record and every other value with a type-4 marker;
            // DoEndFilter closes with type 5. Markers carry no element, code or values, and always
            // use style 887.
            switch (iType)
            {
                case 1:
                    string sSearch = "";
                    AddToNativeRecordList(3, 0, 0, 0, 887, sSearch, sSearch, sSearch, sSearch);
                    break;

                default:
                    sSearch = "";
                    AddToNativeRecordList(4, 0, 0, 0, 887, sSearch, sSearch, sSearch, sSearch);
                    break;
            }
        }

        protected override void DoEndFilter()
        {
            string sSearch = "";
            AddToNativeRecordList(5, 0, 0, 0, 887, sSearch, sSearch, sSearch, sSearch);
        }

        protected override void DoLikeFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            // The style comes from the resolved element id via GetWhatFromType, not from the field
            // text.
            int iMaAccessId = searchCatalogAccess.GetMaAccessInfo(sFriendlyField, objectType);
            int iWhatType = GetWhatFromType(iMaAccessId);
            // Only one trailing star is dropped before the remaining stars become % wildcards, so
            // "a*b*" becomes "a*b" and then "a%b".
            if (sSearch.EndsWith("*"))
                sSearch = sSearch.Substring(0, sSearch.Length - 1);

            // Friendly fields starting with $ produce type-7 records; all others produce type 6.
            if (sFriendlyField.StartsWith("$"))
            {
                string sSearch1 = "";
                AddToNativeRecordList(7, iMaAccessId, 0, bNeg ? 1 : 0, iWhatType, sSearch.Replace("*", "%"), sSearch1, sSearch1, sSearch1);
            }
            else
            {
                string sSearch1 = "";
                AddToNativeRecordList(6, iMaAccessId, 0, bNeg ? 1 : 0, iWhatType, sSearch.Replace("*", "%"), sSearch1, sSearch1, sSearch1);
            }
        }

        /// <summary>
        /// Works like DoEqualFilterUDF, except that the value has its trailing star trimmed and its
        /// remaining stars turned into % wildcards.
        /// </summary>
        protected override void DoLikeFilterUDF(string sFieldKey, string sSearch, bool bNeg)
        {
            string sValue = sSearch;
            int codeId = 0;
            int iMaAccessId = 0;
            int iMaAccessWhat = 0;
            // If the key is not a UDF or UDFCode key, both outputs keep their initial 0.
            GetMaAccessInfoFromUDF(sFieldKey, ref iMaAccessId, ref iMaAccessWhat);
            // A style of 3 or less, including the 0 left by an unrecognised key, means the search
            // text is tried as a code id: "42" gives codeId 42 and an empty value, while "abc"
            // leaves codeId 0 and keeps the text as the value.
            if (3 >= iMaAccessWhat)
            {
                try
                {
                    codeId = int.Parse(sSearch);
                    sValue = "";
                }
                catch (Exception)
                {
                    codeId = 0;
                }
            }

            // The trailing star is stripped only after the code parse, so "12*" fails int.Parse
            // and ends up as the text value "12".
            if (sValue.EndsWith("*"))
                sValue = sValue.Substring(0, sValue.Length - 1);

            // Record type 8 is used only for object types 6 and 10 whose element is numeric; every
            // other case gets type 1. IsNumericId runs a fresh detail-definitions lookup on each
            // call.
            switch (objectType)
            {
                case 6:
                case 10:
                    if (IsNumericId(iMaAccessId))
                    {
                        string sSearch1 = "";
                        AddToNativeRecordList(8, iMaAccessId, codeId, bNeg ? 1 : 0, iMaAccessWhat, sValue.Replace("*", "%"), sSearch1, sSearch1, sSearch1);
                        break;
                    }

                    string sSearch2 = "";
                    AddToNativeRecordList(1, iMaAccessId, codeId, bNeg ? 1 : 0, iMaAccessWhat, sValue.Replace("*", "%"), sSearch2, sSearch2, sSearch2);
                    break;
                default:
                    string sSearch3 = "";
                    AddToNativeRecordList(1, iMaAccessId, codeId, bNeg ? 1 : 0, iMaAccessWhat, sValue.Replace("*", "%"), sSearch3, sSearch3, sSearch3);
                    break;
            }
        }

        protected override void DoEqualFilterUDF(string sFieldKey, string sSearch, bool bNeg)
        {
            string sValue = sSearch;
            int codeId = 0;
            int iMaAccessId = 0;
            int iMaAccessWhat = 0;
            GetMaAccessInfoFromUDF(sFieldKey, ref iMaAccessId, ref iMaAccessWhat);
            if (3 >= iMaAccessWhat)
            {
                try
                {
                    codeId = int.Parse(sSearch);
                    sValue = "";
                }
                catch (Exception)
                {
                    codeId = 0;
                }
            }

            // Unlike the like form, the value goes in unchanged, with no star trimming or wildcard
            // replacement.
            switch (objectType)
            {
                case 6:
                case 10:
                    if (IsNumericId(iMaAccessId))
                    {
                        string sSearch1 = "";
                        AddToNativeRecordList(8, iMaAccessId, codeId, bNeg ? 1 : 0, iMaAccessWhat, sValue, sSearch1, sSearch1, sSearch1);
                        break;
                    }

                    string sSearch2 = "";
                    AddToNativeRecordList(1, iMaAccessId, codeId, bNeg ? 1 : 0, iMaAccessWhat, sValue, sSearch2, sSearch2, sSearch2);
                    break;
                default:
                    string sSearch3 = "";
                    AddToNativeRecordList(1, iMaAccessId, codeId, bNeg ? 1 : 0, iMaAccessWhat, sValue, sSearch3, sSearch3, sSearch3);
                    break;
            }
        }

        protected override void DoRangeFilterUDF(string sFieldKey, string sMin, string sMax, bool bNeg)
        {
            string sMinBound = sMin;
            string sMaxBound = sMax;
            int iMaAccessId = 0;
            int iMaAccessWhat = 0;
            GetMaAccessInfoFromUDF(sFieldKey, ref iMaAccessId, ref iMaAccessWhat);
            string sEmpty = "";
            string sMinAgeBound = sEmpty;
            string sMaxAgeBound = sEmpty;
            // Bits 8 to 12 of the style decide where the bounds go. When they equal 6, for example
            // with style 1536 (6 << 8), the bounds move into the age slots and the value slots are
            // blanked.
            if ((byte) (iMaAccessWhat >> 8 & 31) == 6)
            {
                sMinAgeBound = sMin;
                sMaxAgeBound = sMax;
                sMinBound = sEmpty;
                sMaxBound = sEmpty;
            }

            switch (objectType)
            {
                case 6:
                case 10:
                    if (IsNumericId(iMaAccessId))
                    {
                        // These locals only name the AddToNativeRecordList arguments; the call
                        // matches the type-1 branch apart from record type 8.
                        int iType = 8;
                        int iElementId = iMaAccessId;
                        int whatId = iMaAccessWhat;
                        int iUnknown = bNeg ? 1 : 0;
                        string sMinValue = sMinBound;
                        string sMaxValue = sMaxBound;
                        string sMinAge = sMinAgeBound;
                        string sMaxAge = sMaxAgeBound;
                        AddToNativeRecordList(iType, iElementId, 0, iUnknown, whatId, sMinValue, sMaxValue, sMinAge, sMaxAge);
                        break;
                    }

                    AddToNativeRecordList(1, iMaAccessId, 0, bNeg ? 1 : 0, iMaAccessWhat, sMinBound, sMaxBound, sMinAgeBound, sMaxAgeBound);
                    break;
                default:
                    AddToNativeRecordList(1, iMaAccessId, 0, bNeg ? 1 : 0, iMaAccessWhat, sMinBound, sMaxBound, sMinAgeBound, sMaxAgeBound);
                    break;
            }
        }

        protected override void DoAgeRangeFilterUDF(string sFieldKey, string sSearch, string sDateMin, string sDateMax, bool bNeg)
        {
            int iMaAccessId = 0;
            int iMaAccessWhat = 0;
            GetMaAccessInfoFromUDF(sFieldKey, ref iMaAccessId, ref iMaAccessWhat);
            // The date bounds fill the start and end values, the search text becomes
            // StartValueAge, and EndValueAge is left empty.
            switch (objectType)
            {
                case 6:
                case 10:
                    if (IsNumericId(iMaAccessId))
                    {
                        AddToNativeRecordList(8, iMaAccessId, 0, bNeg ? 1 : 0, iMaAccessWhat, sDateMin, sDateMax, sSearch, "");
                        break;
                    }

                    AddToNativeRecordList(1, iMaAccessId, 0, bNeg ? 1 : 0, iMaAccessWhat, sDateMin, sDateMax, sSearch, "");
                    break;
                default:
                    AddToNativeRecordList(1, iMaAccessId, 0, bNeg ? 1 : 0, iMaAccessWhat, sDateMin, sDateMax, sSearch, "");
                    break;
            }
        }

        protected override void DoRangeFilter(string sFriendlyField, string sField, string sMin, string sMax, bool bNeg)
        {
            // Uses the same resolution and $ split as DoLikeFilter, with the bounds passed
            // unchanged and both age slots empty.
            int iMaAccessId = searchCatalogAccess.GetMaAccessInfo(sFriendlyField, objectType);
            int iWhatType = GetWhatFromType(iMaAccessId);
            if (sFriendlyField.StartsWith("$"))
            {
                string sMaxAge = "";
                AddToNativeRecordList(7, iMaAccessId, 0, bNeg ? 1 : 0, iWhatType, sMin, sMax, sMaxAge, sMaxAge);
            }
            else
            {
                string sMaxAge = "";
                AddToNativeRecordList(6, iMaAccessId, 0, bNeg ? 1 : 0, iWhatType, sMin, sMax, sMaxAge, sMaxAge);
            }
        }

        protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
        {
            // Every field is accepted as written, and no field info is returned.
            fldInfo = null;
            return sField;
        }

        /// <summary>
        /// Returns true only when a detail definition with this type id, table 1 and enum type Num
        /// is found; any exception during the lookup is swallowed and yields false.
        /// </summary>
        private bool IsNumericId(int iMaAccessId)
        {
            bool bIsNumeric = false;
            // A new detail-definitions object is created through the host on every call.
            IDetailDefs idBdetailDefs = maHost.CreateObject("BridaTix.DB_DetailDefs", loginString) as IDetailDefs;
            try
            {
                idBdetailDefs.Clear();
                idBdetailDefs.Type_Id = iMaAccessId;
                idBdetailDefs.Table_Id = 1;
                idBdetailDefs.SetEnumValue("@Details\\Element\\Enum\\Enum_Type", "Num");
                if (idBdetailDefs.Select(0))
                {
                    bIsNumeric = true;
                    // EndSelect is called only after a successful Select.
                    idBdetailDefs.EndSelect();
                }
                idBdetailDefs.Clear();
            }
            catch (Exception)
            {
            }

            // Runs whether or not the lookup threw, since the catch block is empty.
            ReleaseComObject(idBdetailDefs);

            return bIsNumeric;
        }

        private void AddToNativeRecordList(int iType, int iElementId, int iCodeId, int iUnknown, int iWhatId, string sMinValue, string sMaxValue, string sMinAge, string sMaxAge)
        {
            if (nativeRecords == null)
                nativeRecords = new SearchCatalogNativeRecordList();
            var searchCatalogNativeRecord = new SearchCatalogNativeRecord();
            searchCatalogNativeRecord.Type = iType;
            searchCatalogNativeRecord.TypeId = iElementId;
            searchCatalogNativeRecord.CodeId = iCodeId;
            // NotFlag is 1 for a negated filter and 0 otherwise, the same as for every other
            // record.
            searchCatalogNativeRecord.NotFlag = iUnknown;
            // The no-value code is checked first, case-insensitively, so it takes priority over
            // the element-6843 rule; it is written to both start and end values.
            if (string.Compare(sMinValue, NoValueAssignedCode, true) == 0)
            {
                searchCatalogNativeRecord.StartValue = NoValueAssignedCode;
                searchCatalogNativeRecord.EndValue = NoValueAssignedCode;
            }
            else if (iElementId == 6843)
            {
                int parsedCodeId;
                if (int.TryParse(sMinValue, out parsedCodeId))
                    searchCatalogNativeRecord.CodeId = parsedCodeId;
                searchCatalogNativeRecord.EndValue = string.Empty;
                searchCatalogNativeRecord.StartValue = string.Empty;
            }
            else
            {
                searchCatalogNativeRecord.StartValue = sMinValue;
                searchCatalogNativeRecord.EndValue = sMaxValue;
            }

            searchCatalogNativeRecord.StartValueAge = sMinAge;
            searchCatalogNativeRecord.EndValueAge = sMaxAge;
            // StyleId takes the resolved style, and CatalogId is set to 0 for every record built
            // here.
            searchCatalogNativeRecord.StyleId = iWhatId;
            searchCatalogNativeRecord.CatalogId = 0;
            nativeRecords.Add(searchCatalogNativeRecord);
        }

        private void GetMaAccessInfoFromUDF(string sKey, ref int iMaAccessId, ref int iMaAccessWhat)
        {
            var mxKey = new MxKey(sKey);
            // Value1 of the key is the element id and Value2 the style; each one that fails to
            // parse becomes 0 on its own.
            if (mxKey.IsForObject("UDF") || mxKey.IsForObject("UDFCode"))
            {
                try
                {
                    iMaAccessId = int.Parse(mxKey.Value1);
                }
                catch (Exception)
                {
                    iMaAccessId = 0;
                }

                try
                {
                    iMaAccessWhat = int.Parse(mxKey.Value2);
                }
                catch (Exception)
                {
                    iMaAccessWhat = 0;
                }
            }
        }

        /// <summary>
        /// Maps an element id to a fixed style value for non-UDF fields, and ids not listed get
        /// 1023. Element 6843 maps to 0 and is also special-cased in AddToNativeRecordList.
        /// </summary>
        private int GetWhatFromType(int iMaAccessType)
        {
            int iWhat;
            switch (iMaAccessType)
            {
                case 6665:
                case 6669:
                case 6670:
                case 6758:
                case 6768:
                case 6769:
                case 6824:
                case 6829:
                case 6847:
                case 6848:
                    iWhat = 514;
                    break;
                case 29:
                case 32:
                case 33:
                case 35:
                case 37:
                case 332:
                case 334:
                case 340:
                case 342:
                case 344:
                case 6668:
                case 6679:
                case 6682:
                case 6744:
                case 6751:
                case 6764:
                case 6766:
                case 6767:
                case 6827:
                case 6838:
                case 6841:
                    iWhat = 808;
                    break;
                case 8272:
                case 8273:
                case 8274:
                case 8276:
                case 8277:
                    iWhat = 887;
                    break;
                case 6696:
                case 8278:
                    iWhat = 512;
                    break;
                case 6821:
                    iWhat = 879;
                    break;
                case 6822:
                case 6831:
                case 6832:
                case 6836:
                    iWhat = 849;
                    break;
                case 6826:
                case 6843:
                    iWhat = 0;
                    break;
                case 6835:
                case 6842:
                    iWhat = 1022;
                    break;
                case 30:
                case 31:
                case 335:
                case 336:
                case 6666:
                case 6671:
                case 6674:
                case 6675:
                case 6678:
                case 6680:
                case 6745:
                case 6750:
                case 6763:
                case 6765:
                case 6825:
                case 6830:
                case 6833:
                case 6834:
                case 6837:
                case 6839:
                case 6846:
                case 8271:
                case 8275:
                    iWhat = 256;
                    break;
                default:
                    iWhat = 1023;
                    break;
            }

            return iWhat;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Both branches pass the disposing flag to the base unchanged.
            if (disposing)
                base.Dispose(true);
            else
                base.Dispose(false);
        }

        /// <summary>
        /// Overridden to return false for this parser.
        /// </summary>
        protected override bool IsParsingSearchConstant => false;
    }
}
