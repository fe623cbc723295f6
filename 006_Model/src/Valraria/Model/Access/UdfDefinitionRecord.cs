/*
 * Holds one UDF definition row copied from an IUDFDefsTbl and decodes its packed StyleId into
 * typed properties such as data type, length, flags and duration format. Static helpers build and
 * parse the "$(" code strings (type id, full name, key, tag, item) that UdfDefinitionCache uses as
 * lookup keys, and check type ids against the system set. The internal style helpers read and
 * write fields of the same bit layout the properties decode. SetAccessCodes maps the localized
 * admin-only text back to the privilege flags that FullAccess and ReadAccess read.
 */
using System;
using Valraria.Model.Security;
using BridaTix;

namespace Valraria.Model.Access
{
    public class UdfDefinitionRecord : IUdfDefinitionRecordCache, ISecDescriptor2Lvl, ISecDataDescriptor, ISecDescriptor, IMxCustomCompare
    {
        public long DbMachId;
        public long SeqNo;
        public int TableId;
        public int TypeId;
        public int CodeId;
        public string Tag;
        /// <summary>
        /// StyleId is a packed bit field. Bits 8 to 11 give the data type, the low byte holds a
        /// length or decimal places, and higher and low bits carry type-dependent flags.
        /// </summary>
        public uint StyleId;
        public int ClientType;
        public string Name;
        public short Private;
        public string Owner_Id;
        public short ReadPriv;
        public string ReadOnly_Id;
        public short Mandatory;
        public string RequestedBy;
        public int SortOrder;
        public bool Inactive;
        public string Creator;
        public string CreateDate;
        public string Path;

        public static UdfDefinitionRecord CreateFrom(IUDFDefsTbl d, string path = "")
        {
            // Inactive becomes true for any nonzero column value. Name is taken from Description,
            // and Path defaults to empty, in which case FullName equals Name.
            return new UdfDefinitionRecord()
            {
                DbMachId = (uint)d.Data_Machine_Id,
                SeqNo = (uint)d.Sequence_Number,
                TableId = d.Table_Id,
                TypeId = d.Type_Id,
                CodeId = d.Code_Id,
                Tag = d.Tag,
                StyleId = (uint)d.Style_Id,
                ClientType = d.Client_Type,
                Private = (short)d.Private,
                Owner_Id = d.Owner_Id,
                Creator = d.Creator_Id,
                CreateDate = d.Create_Date,
                ReadPriv = (short)d.ReadPriv,
                ReadOnly_Id = d.ReadOnly_Id,
                Mandatory = (short)d.Mandatory,
                RequestedBy = d.Requestor_Id,
                SortOrder = d.CustomSort,
                Inactive = d.Inactive != 0,
                Name = d.Description,
                Path = path,
            };
        }

        //
        // cache key:
        //
        public string Key
        {
            // StyleId is cast to int, so the key changes whenever the type id or any style bit
            // changes.
            get { return MakeKey(TypeId, (int)StyleId); }
        }

        public string FullName
        {
            // Path "Reports" and Name "Total" give "Reports\Total"; this is the text that NameCode
            // wraps.
            get { return string.IsNullOrEmpty(Path) ? Name : Path + @"\" + Name; }
        }

        //
        // UDF data dtype
        // 
        public int DataType
        {
            // Bits 8 to 11 of StyleId select the data type, which gates most of the properties
            // below.
            get { return GetDataType((uint)StyleId);  }
        }

        //
        // Available for text styles only!!!
        //
        public int MaximumCharacters
        {
            get
            {
                // Only string styles have a limit. URL-flagged ones return a fixed value, and the
                // rest take the low byte of StyleId, so a low byte of 0x50 gives 80. Every other
                // data type yields 0.
                switch (DataType)
                {
                    case (int)TYPEDATA.STRING:

                        if (Url)
                        {
                            return 749;
                        }

                        return GetMaximumCharacters((uint)StyleId);
                }

                return 0;
            }
        }

        //
        // Available for text styles only!!!
        //
        public bool Encrypted
        {
            get { return DataType == (int)TYPEDATA.STRING && HasEncryptedFlag((uint)StyleId); }
        }

        //
        // Available for text styles only!!!
        //
        public bool Url
        {
            get { return DataType == (int)TYPEDATA.STRING && HasUrlFlag((uint)StyleId); }
        }
                
        //
        // Available for numeric styles only!!!
        //
        public int DecimalPlaces
        {
            get
            {
                return DataType == (int)TYPEDATA.NUMERIC 
                    ? GetDecimalPlaces((uint)StyleId) 
                    : 0;
            }
        }

        //
        // Available for numeric styles only!!!
        //
        public bool DisplayCurrencySymbol
        {
            // Bit 0x2000 is read as the currency flag here but as the URL flag for string styles,
            // so its meaning depends on DataType.
            get { return DataType == (int)TYPEDATA.NUMERIC && (0x2000 & (uint)StyleId) == 0x2000; }
        }

        //
        // Available for date styles only!!!
        //
        public bool IgnoreYear
        {
            // HasIgnoreYearFlag reads bit 0x02, the same bit that means Yes/No for lists and
            // minutes for durations.
            get { return DataType == (int)TYPEDATA.TIMESTAMP && HasIgnoreYearFlag((uint)StyleId); }
        }

        //
        // Available for date styles only!!!
        //
        public bool AnnuallyRecurring
        {
            // Bit 0x01 means annually recurring for dates, single-select for lists and hours for
            // durations.
            get { return DataType == (int)TYPEDATA.TIMESTAMP && (0x01 & (uint)StyleId) == 0x01; }
        }

        public bool Duration
        {
            get { return DataType == (int)TYPEDATA.DURATION; }
        }

        public string Format
        {
            get
            {
                switch (DataType)
                {
                    case (int)TYPEDATA.DURATION:
                        {
                            // Bits 0x1, 0x2 and 0x4 mark hours, minutes and seconds.
                            bool hours = (0x01 & (uint)StyleId) == 0x01 ? true : false;
                            bool minutes = (0x02 & (uint)StyleId) == 0x02 ? true : false;
                            bool seconds = (0x04 & (uint)StyleId) == 0x04 ? true : false;
                            
                            // The checks run in this order. Hours with seconds but no minutes
                            // still gives "HH:mm", minutes alone gives null, and seconds without
                            // hours gives "mm:ss".
                            if (hours && minutes && seconds)
                                return "HH:mm:ss";
                            if (hours)
                                return "HH:mm";
                            if (seconds)
                                return "mm:ss";

                            return null;
                        }
                }

                return null;
            }

        }

        public string CalculationMethod
        {
            get
            {
                switch (DataType)
                {
                    case (int)TYPEDATA.DURATION:
                        {
                            // Bit 0x08 selects cumulative, and without it every duration is
                            // averaged. Non-duration types get null.
                            if ((0x08 & (uint)StyleId) == 0x08)
                                return "Cumulative";
                            return "Averaged";
                        }
                }

                return null;
            }
        }

        //
        // Available for list styles only!!!
        //
        public bool SingleSelect
        {
            get { return DataType == (int)TYPEDATA.LIST && (0x01 & (uint)StyleId) == 0x01; }
        }

        //
        // Available for list styles only!!!
        //
        public bool YesNoStyle
        {
            get { return DataType == (int)TYPEDATA.LIST && (0x02 & (uint)StyleId) == 0x02; }
        }

        public bool Formula
        {
            // This is checked without regard to DataType, so any style with bit 0x4000 counts as a
            // formula.
            get { return (0x4000 & (uint)StyleId) == 0x4000; }
        }

        public bool Assignable
        {
            get { return !(Formula || Duration); }
        }

        public bool IsSystemUdf
        {
            get { return IsSystem(TypeId); }
        }

        public bool IsPredefinedUdf
        {
            get 
            {
                // Item rows (TableId 2) are checked with their code id as well. Both overloads
                // return false for every input.
                return TableId == 2 
                            ? IsPredefined(TypeId, CodeId) 
                            : IsPredefined(TypeId);
            }
        }

        //
        // returns a type id code argument
        //
        public string TypeIdCode
        {
            get { return TypeId2Code(TypeId); }
        }

        //
        // returns a fullname code argument
        //
        public string NameCode
        {
            get { return Name2Code(FullName); }
        }

        //
        // returns a key code argument
        //
        public string KeyCode
        {
            get { return Key2Code(Key); }
        }

        //
        // retrns a tag code argument
        //
        public string TagCode
        {
            get { return Tag2Code(Tag); }
        }

        //
        // returns a code constant that identifies an udf item data
        //
        public string ItemCode
        {
            // Only item rows (TableId 2) get a code; for example, CodeId 7 gives "$(2,7)". A null
            // here makes UdfDefinitionCache.Add store the record as a definition rather than as an
            // item.
            get { return TableId == 2 ? string.Format("$({0},{1})", TableId, CodeId) : null; }
        }

        public string FullAccess
        {
            get
            {
                // Private 0 or a system type id shows the localized admin-only text; otherwise the
                // owner id is shown. SetAccessCodes performs the reverse mapping.
                return IsSystem() || Private == 0  ? Localized.UDF_ADMIN_ONLY : Owner_Id;
            }
        }

        public string ReadAccess
        {
            get
            {
                return IsSystem() || ReadPriv == 0 ? Localized.UDF_ADMIN_ONLY : ReadOnly_Id;
            }
        }

        public bool IsSystem()
        {
            return IsSystem(TypeId);
        }

        public static bool IsSystem(int typeId)
        {
            switch (typeId)
            {
                case 58850:
                case 58851:
                case 58852:
                case 58853:
                case 58854:
                case 59900:
                    return true;
            }
            // System ids are the listed values plus every id from 60000 upward.
            return typeId >= 60000;                        
        }

        public static bool IsSystem(FieldCode fc)
        {
            // Only a UdfFieldCode carries a type id. Any other field code, including null, is
            // treated as not system.
            var u = fc as UdfFieldCode;
            if (u != null)
            {
                return IsSystem(u.TypeId);
            }

            return false;
        }

        public static bool IsPredefined(int typeId)
        {            
            return false;
        }

        public static bool IsPredefined(int typeId, int codeId)
        {
            return false;            
        }

        // returns true if a string argument is udf idenitier; else returns false.
        // a udf identifier is any of the three following flavours:
        //  1) $({typeId}, 0)
        //  2) $(f '{fname}') - deprecated
        //  3) $(t '{tag}') - deprecated
        public static bool IsUdfCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }

            // Only the "$(" marker is checked, so any string containing it passes without its form
            // being validated.
            return code.IndexOf("$(") >= 0;
        }

        // returns a type id code argument
        public static string TypeId2Code(int typeId)
        {
            // Type id 42 gives "$(42,0)".
            return string.Format("$({0},0)", typeId);
        }

        // returns a fullname code argument
        public static string Name2Code(string fname)
        {
            // The name is inserted as is, so "A\B" gives "$(f 'A\B')".
            return string.Format("$(f '{0}')", fname);
        }

        // returns a fullname code argument
        public static string Name2Code(string path, string name)
        {
            // This puts path before name, like FullName.
            return !string.IsNullOrEmpty(path) 
                ? string.Format("$(f '{0}\\{1}')", path, name) 
                : Name2Code(name);
        }

        // returns a key code argument
        public static string Key2Code(string key)
        {
            return string.Format("$(k '{0}')", key);
        }

        // retrns a tag code argument
        public static string Tag2Code(string tag)
        {
            // Null or empty tags give null, so UdfDefinitionCache.Add skips the tag key for such
            // records.
            if (string.IsNullOrEmpty(tag))
            {
                return null;
            }
            return string.Format("$(t '{0}')", tag);
        }

        public static bool ResolveCode(string scode, ref int? typeId, ref string fname, ref string tag)
        {
            try
            {
                // Tries the forms in a fixed order: child query marker, full name, tag, then any
                // other "$(" code. It fills only the matching ref argument and leaves the others
                // as passed in. It returns false on an empty result, an unparsable remainder or
                // any exception, such as a null code.
                var index = scode.IndexOf(@"@Q:child", StringComparison.CurrentCultureIgnoreCase);
                if (index >= 0)
                {
                    // In the child form, the number after the marker, trimmed of parentheses,
                    // becomes the type id.
                    scode = scode.Substring(index + 12).Trim('(',')');
                    typeId = Convert.ToInt32(scode);
                    return true;
                }

                // fname
                index = scode.IndexOf("$(f", StringComparison.CurrentCultureIgnoreCase);

                if (index >= 0)
                {
                    // Offset 5 passes "$(f '" up to the name, and the text after it is kept up to
                    // the closing quote.
                    scode = scode.Substring(index + 5);
                    // LastIndexOf finds the final quote, so a name containing apostrophes is kept
                    // whole. With no quote, Remove(-1) throws and the catch returns false.
                    scode = scode.Remove(scode.LastIndexOf('\''));
                    if (scode.Length > 0)
                    {
                        fname = scode;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // tag
                    index = scode.IndexOf("$(t", StringComparison.CurrentCultureIgnoreCase);

                    if (index >= 0)
                    {
                        scode = scode.Substring(index + 9);
                        scode = scode.Remove(scode.LastIndexOf(')')).Trim();
                        if (scode.Length > 0)
                        {
                            tag = scode;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        index = scode.IndexOf("$(", StringComparison.CurrentCultureIgnoreCase);
                        int udfTypeId;
                        // The remaining text is handed to TryParseTypeId; a code with no "$(" at
                        // all fails here.
                        if (index < 0 || !TryParseTypeId(out udfTypeId, scode.Substring(index + 4).Trim('(', ')').Trim()))
                        {
                            return false;
                        }

                        typeId = udfTypeId;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public static int Code2TypeId(string scode)
        {
            int? typeId = null;
            string fname = null, tag = null;

            // A code that resolves to a name or tag rather than a type id also throws, because
            // typeId stays null.
            if (!ResolveCode(scode, ref typeId, ref fname, ref tag) || !typeId.HasValue)
            {
                throw new Exception();
            }

            return typeId.Value;
        }

        public static string Code2Name(string scode)
        {
            int? typeId = null;
            string fname = null, tag = null;

            // Only full-name codes succeed here; type id and tag codes throw.
            if (!ResolveCode(scode, ref typeId, ref fname, ref tag) || fname == null)
            {
                throw new Exception();
            }

            return fname;
        }

        public static bool GetPathAndNameFromFullName(string fname, out string path, out string name)
        {
            try
            {
                // "A\B\C" gives path "A\B" and name "C". "\C" gives a null path and name "C". "C",
                // with no slash, gives a null path and name "C".
                var slashIntex = fname.LastIndexOf('\\');

                if (slashIntex >= 0)
                {
                    path = slashIntex > 0 ? fname.Substring(0, slashIntex) : null;
                    name = fname.Substring(slashIntex + 1);
                }
                else
                {
                    path = null;
                    name = fname;
                }
            }
            catch (Exception)
            {
                // Only a null fname reaches this point, and it is rethrown as a plain Exception.
                throw new Exception();
            }


            // "A\" yields path "A" and an empty name, and so returns false.
            return !string.IsNullOrEmpty(name);
        }

        public static string GetValrariaDataSortValue(int value)
        {
            const int width = 12;
            // Zero becomes "-1". Other values are negated and left-padded with zeros to 12
            // characters, so 5 gives "0000000000-5" and -5 gives "000000000005".
            return string.Format("{0}", value == 0 ? "-1" : Convert.ToString(-1 * value).PadLeft(width, '0'));
        }

        #region internals

        internal static string MakeKey(int typeId, int styleId)
        {
            // The localized prefix, type id and style id are joined by underscores and then
            // encoded with MxKey.EncodeUrlSafeBase64.
            return MxKey.EncodeUrlSafeBase64(Localized.UDF_DEF_PREFIX + "_" + Convert.ToString(typeId) + "_" + Convert.ToString(styleId));
        }

        // styles
        internal static int GetDataType(uint s)
        {
            // For example, StyleId 0x0A32 masks to 0x0A00 and shifts to 10.
            return (0xF00 & (int)s) >> 8;
        }

        /// <summary>
        /// Maximum characters and decimal places share this low byte; which one applies depends on
        /// DataType.
        /// </summary>
        internal static int GetMaximumCharacters(uint s)
        {
            return 0xFF & (int)s;
        }

        internal static void SetMaximumCharacters(int maxChars, ref uint s)
        {
            // This clears the low byte and keeps the other bits. Only the low 8 bits of maxChars
            // are stored, so 300 is stored as 44.
            s &= 0xFFFFFF00;
            s |= (uint)(0xFF & maxChars);
        }

        internal static bool HasEncryptedFlag(uint s)
        {
            return (s & 0x8000) == 0x8000;
        }

        internal static void SetEncryptedFlag(bool isTrue, ref uint s)
        {
            if (isTrue)
            {
                s |= 0x8000;
            }
            else
            {
                // This clears bit 0x8000 only and leaves every other style bit as it was.
                s &= 0xFFFF7FFF;
            }
        }

        internal static bool HasUrlFlag(uint s)
        {
            return (s & 0x2000) == 0x2000;
        }

        internal static int GetDecimalPlaces(uint s)
        {
            return 0xFF & (int)s;
        }

        internal static void SetDecimalPlaces(int decimalPlaces, ref uint s)
        {
            s &= 0xFFFFFF00;
            s |= (uint)(0xFF & decimalPlaces);
        }

        internal static bool HasIgnoreYearFlag(uint s)
        {
            return (0x2 & s) == 0x2;
        }

        internal static void SetSingleSelectFlag(bool isTrue, ref uint s)
        {
            // Passing false sets bit 0x1 and passing true clears it. IsNotSingleSelect returns
            // true when that bit is clear.
            if (!isTrue)
            {
                s |= 0x1;
            }
            else
            {
                s &= 0xFFFFFFFE;
            }
        }

        internal static bool IsNotSingleSelect(uint s)
        {
            return !((0x1 & s) == 0x1);
        }

        // parsing typeId from string argument
        internal static bool TryParseTypeId(out int typeId, string s)
        {
            typeId = 0;
            try
            {
                string[] parts;
                // MxKey splits the text into tokens, and text that cannot be decoded fails.
                if (!MxKey.TryDecodeTokens(out parts, s))
                {
                    return false;
                }

                var len = parts.Length;

                // Only two or three tokens are accepted, and the type id is always read from the
                // second one.
                if (len != 3 && len != 2)
                {
                    return false;
                }

                if (!MxKey.AnyKeyMatches(parts, new string[] { Localized.UDF_TYPEID_PREFIX, Localized.UDF_MMI_TYPEID }))
                {
                    return false;
                }

                // A non-numeric or out-of-range second token throws and is caught as false. typeId
                // stays 0 on every false return.
                typeId = Convert.ToInt32(parts[1]);
            }
            catch
            {
                return false;
            }

            return true;
        }

        internal void SetAccessCodes(string security, string secReadOnly)
        {
            // Text matching the admin-only string (via SysString.Equal) sets the privilege to 0,
            // and anything else sets it to 1. Both ids are cleared, so for non-system types
            // FullAccess and ReadAccess then show either the admin-only text or an empty id.
            Private = ModelHelpers.SysString.Equal(security, Localized.UDF_ADMIN_ONLY) ? (short)0 : (short)1;
            Owner_Id = "";

            ReadOnly_Id = "";
            ReadPriv = ModelHelpers.SysString.Equal(secReadOnly, Localized.UDF_ADMIN_ONLY) ? (short)0 : (short)1;
        }

        #endregion

        public uint GetComparableNumber()
        {
            // Negative SortOrder values become large numbers through the uint cast; for example,
            // -1 gives 4294967295.
            return (uint)SortOrder;
        }

        public string GetComparableString()
        {
            return Name;
        }
    }
}
