/*
 * Turns a parsed search string into filter conditions on a BridaTix notes access object. A caller
 * builds the object with a host and login, then calls SetFilters to store the notes object and run
 * the base class's generic filtering. The overrides here write each equality, like and range
 * condition into that stored object, grouping conditions with SubFilterStart and SubFilterEnd
 * pairs that must stay balanced. VerifyField passes field names through unchecked, and each Do
 * method accepts only its own friendly field names, throwing MxVerifyFieldSearchStringException
 * for the rest. Entity keys are parsed with MxKey, and the like form of LastEntityKey also queries
 * Account objects through the host.
 */
using BridaTix;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace Valraria.Data
{
    public class NoteSearchString : MxSearchString
    {
        /// <summary>
        /// Every filter the overrides write goes here; only SetFilters assigns it, and only the
        /// Notes like branch checks it for null, so it must be set before any other filter method
        /// runs.
        /// </summary>
        protected BridaTix.INotes maAccessObj;
        public NoteSearchString(BridaTix.IMaHost pMaHost, string sLoginString, string s)
        {
            // If InitString throws, bConstructed stays false and the finally block disposes the
            // partly built object before the exception leaves the constructor; on success nothing
            // is disposed.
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
                {
                    Dispose(true);
                }
            }
        }
        public NoteSearchString()
        {
            // Same cleanup pattern as the other constructor, but this one assigns neither maHost
            // nor loginString, which the like filter on LastEntityKey reads when it creates an
            // Account object.
            bool bConstructed = false;
            try
            {
                InitString("");
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                {
                    Dispose(true);
                }
            }
        }
        public void SetFilters(ref BridaTix.INotes pMaAccessObj)
        {
            // The notes object is stored before the base SetFiltersGeneric is called, so anything
            // that call reaches in this class finds maAccessObj in place.
            maAccessObj = pMaAccessObj;
            SetFiltersGeneric();
        }
        protected override void DoKeyFilter(string sKeyValue)
        {
            // Key filters go to Note.SetFilters together with the stored notes object, passed by
            // reference.
            Note.SetFilters(ref maAccessObj, sKeyValue);
        }
        protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
        {
            // Does no check or mapping: the field name comes back unchanged and fldInfo is cleared
            // to null.
            fldInfo = null;
            return sField;
        }
        protected override void DoStartFilter(int iType)
        {
            // Opens a group whose first flag is true only for type 1; the second flag, the
            // position where this class passes negation elsewhere, is always false here. Each call
            // needs a matching DoEndFilter.
            maAccessObj.SubFilterStart(iType == 1, false);
        }
        protected override void DoEndFilter()
        {
            maAccessObj.SubFilterEnd();
        }
        protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, [MarshalAs(UnmanagedType.U1)] bool bNeg)
        {
            // Equality on LastEntityKey rejects negation, then needs a key whose second value
            // converts to a non-negative integer; for example Value1 "ABC" and Value2 "12" set
            // Client_Id to "ABC" and Contact_Number to 12 inside one group.
            if (0 == sFriendlyField.CompareTo("LastEntityKey"))
            {
                if (bNeg)
                {
                    throw new MxVerifyFieldSearchStringException("Invalid operator against field " + sField);
                }
                string sClientId = "";
                int iContactNumber = -1;
                try
                {
                    // A key counts only if it is for one of the eight listed object kinds; any
                    // other kind, or a parse or conversion failure, leaves sClientId empty and ends in
                    // MxKeyTypeException below.
                    MxKey mxKey = new MxKey(sSearch);
                    if (mxKey.IsForObject("C") || mxKey.IsForObject("G") || mxKey.IsForObject("O") || mxKey.IsForObject("E") || mxKey.IsForObject("P") || mxKey.IsForObject("CO") || mxKey.IsForObject("BC") || mxKey.IsForObject("OP"))
                    {
                        sClientId = mxKey.Value1;
                        iContactNumber = Convert.ToInt32(mxKey.Value2);
                    }
                    ((IDisposable)mxKey).Dispose();
                }
                catch (Exception)
                {
                }
                // If Value1 was taken but Value2 failed to convert, sClientId is set while
                // iContactNumber stays -1, so this test still rejects the key.
                if (0 < sClientId.Length && iContactNumber >= 0)
                {
                    maAccessObj.SubFilterStart(true, false);
                    maAccessObj.Client_Id = sClientId;
                    maAccessObj.Contact_Number = iContactNumber;
                    maAccessObj.SubFilterEnd();
                    return;
                }
                throw new MxKeyTypeException(sSearch);
            }
            if (0 == sFriendlyField.CompareTo("Type"))
            {
                // Fax is an inner group holding three Type values, 5, 6 and 10, inside an outer
                // group that carries the requested negation.
                if (0 == sSearch.CompareTo("Fax"))
                {
                    maAccessObj.SubFilterStart(true, bNeg);
                    maAccessObj.SubFilterStart(false, false);
                    maAccessObj.Type = 5;
                    maAccessObj.Type = 6;
                    maAccessObj.Type = 10;
                    maAccessObj.SubFilterEnd();
                    maAccessObj.SubFilterEnd();
                    return;
                }
                if (0 == sSearch.CompareTo("Email"))
                {
                    // Email passes the opposite negation flag to the outer group and lists every
                    // Type from 0 to 14 except 11, so a plain Email test is written as a negated
                    // group of the other types, and a negated one as an un-negated group.
                    maAccessObj.SubFilterStart(true, !bNeg);
                    maAccessObj.SubFilterStart(false, false);
                    maAccessObj.Type = 0;
                    maAccessObj.Type = 1;
                    maAccessObj.Type = 2;
                    maAccessObj.Type = 3;
                    maAccessObj.Type = 4;
                    maAccessObj.Type = 5;
                    maAccessObj.Type = 6;
                    maAccessObj.Type = 7;
                    maAccessObj.Type = 8;
                    maAccessObj.Type = 9;
                    maAccessObj.Type = 10;
                    maAccessObj.Type = 12;
                    maAccessObj.Type = 13;
                    maAccessObj.Type = 14;
                    maAccessObj.SubFilterEnd();
                    maAccessObj.SubFilterEnd();
                    return;
                }
                // Any other value must be an integer string; Convert.ToInt32 throws
                // FormatException otherwise, for example for "Letter".
                maAccessObj.SubFilterStart(true, bNeg);
                maAccessObj.Type = Convert.ToInt32(sSearch);
                maAccessObj.SubFilterEnd();
                return;
            }
            if (0 == sFriendlyField.CompareTo("AttachmentType"))
            {
                // Without negation the value is set directly; with it, the same assignment is
                // wrapped in a group that carries the negation flag.
                if (!bNeg)
                {
                    maAccessObj.Note_Type = sSearch;
                    return;
                }
                maAccessObj.SubFilterStart(true, bNeg);
                maAccessObj.Note_Type = sSearch;
                maAccessObj.SubFilterEnd();
                return;
            }
            if (0 == sFriendlyField.CompareTo("Scope"))
            {
                // Only the positive form is allowed. "Public" sets Private to 0; any other value
                // is read as a user key, resolved by User.GetUserIdFromKey into Owner_Id, and
                // paired with Private 1 in the same group.
                if (!bNeg)
                {
                    maAccessObj.SubFilterStart(true, false);
                    if (0 == sSearch.CompareTo("Public"))
                    {
                        maAccessObj.Private = 0;
                    }
                    else
                    {
                        maAccessObj.Owner_Id = User.GetUserIdFromKey(sSearch);
                        maAccessObj.Private = 1;
                    }
                    maAccessObj.SubFilterEnd();
                    return;
                }
                throw new MxVerifyFieldSearchStringException("Invalid operator against field " + sField);
            }
            if (0 == sFriendlyField.CompareTo("CreatedBy"))
            {
                if (!bNeg)
                {
                    // Only equality is allowed; the value is a user key converted to an id.
                    maAccessObj.Creator_Id = User.GetUserIdFromKey(sSearch);
                    return;
                }
                throw new MxVerifyFieldSearchStringException("Invalid operator against field " + sField);
            }
            if (0 == sFriendlyField.CompareTo("EntityType"))
            {
                // Same direct-or-wrapped pattern as AttachmentType, but the value must be an
                // integer string, as with numeric Type values.
                if (!bNeg)
                {
                    maAccessObj.Entity_Type = Convert.ToInt32(sSearch);
                    return;
                }
                maAccessObj.SubFilterStart(true, bNeg);
                maAccessObj.Entity_Type = Convert.ToInt32(sSearch);
                maAccessObj.SubFilterEnd();
                return;
            }
            if (0 == sFriendlyField.CompareTo("ReadOnly"))
            {
                if (!bNeg)
                {
                    // Unlike the other equality groups here, this one opens with a false first
                    // flag, and it sets ReadOnly_Id together with ReadPriv 1.
                    maAccessObj.SubFilterStart(false, false);
                    maAccessObj.ReadOnly_Id = User.GetUserIdFromKey(sSearch);
                    maAccessObj.ReadPriv = 1;
                    maAccessObj.SubFilterEnd();
                    return;
                }
                throw new MxVerifyFieldSearchStringException("Invalid operator against field " + sField);
            }
            // Unknown fields raise MxVerifyFieldSearchStringException with the operator message
            // when negated and the unknown-field message otherwise.
            if (bNeg)
            {
                throw new MxVerifyFieldSearchStringException("Invalid operator against field " + sField);
            }
            throw new MxVerifyFieldSearchStringException("Invalid or unknown field " + sField);
        }
        protected override void DoLikeFilter(string sFriendlyField, string sField, string sSearch, [MarshalAs(UnmanagedType.U1)] bool bNeg)
        {
            // No like condition may be negated, so this check comes before any field test.
            if (bNeg)
            {
                throw new MxVerifyFieldSearchStringException("Operator is invalid against field " + sField);
            }
            if (0 == sFriendlyField.CompareTo("Notes"))
            {
                // The free text goes to SetLikeValue under the raw field name; with no notes
                // object set, nothing is written.
                if (maAccessObj != null)
                {
                    maAccessObj.SetLikeValue(sField, sSearch);
                }
                return;
            }
            if (0 != sFriendlyField.CompareTo("LastEntityKey"))
            {
                throw new MxVerifyFieldSearchStringException("Operator Like is invalid against field " + sField);
            }
            // Unlike the equality form, the like form takes only the client id from the key and
            // gathers its contact numbers from Account records.
            string sClientId = "";
            try
            {
                MxKey mxKey = new MxKey(sSearch);
                if (mxKey.IsForObject("C") || mxKey.IsForObject("G") || mxKey.IsForObject("O") || mxKey.IsForObject("E") || mxKey.IsForObject("P") || mxKey.IsForObject("CO") || mxKey.IsForObject("BC") || mxKey.IsForObject("OP"))
                {
                    sClientId = mxKey.Value1;
                }
                ((IDisposable)mxKey).Dispose();
            }
            catch (Exception)
            {
                // As in the exact-match path, a key that fails to parse or dispose here ends in
                // MxKeyTypeException.
                throw new MxKeyTypeException(sSearch);
            }
            if (0 >= sClientId.Length)
            {
                throw new MxKeyTypeException(sSearch);
            }
            // The Account is created through the host with the stored login; with Client_Id set,
            // four SetFilterLike terms pair Account.Client_Id with Contact_Number,
            // Department_Number, Default_Contact and CSP_Contact in one select filter.
            var account = maHost.CreateObject("Account", loginString) as BridaTix.IAccount;
            account.Clear();
            account.Client_Id = sClientId;
            account.BeginSelectFilter(false);
            account.SetFilterLike("Account.Client_Id", "Account.Contact_Number", false, false);
            account.SetFilterLike("Account.Client_Id", "Account.Department_Number", false, false);
            account.SetFilterLike("Account.Client_Id", "Account.Default_Contact", false, false);
            account.SetFilterLike("Account.Client_Id", "Account.CSP_Contact", false, false);
            account.EndSelectFilter();
            // Each selected row appends ";" and its Contact_Number, so contacts 3 and 7 give
            // ";3;7", trimmed below to "3;7". EndSelect runs only when Select returned true, while
            // the Account object is released either way.
            string sContactNumbers = "";
            if (account.Select(0))
            {
                do
                {
                    sContactNumbers = sContactNumbers + ";" + Convert.ToString(account.Contact_Number);
                }
                while (account.GetNext());
                account.EndSelect();
            }
            MxSearchString.ReleaseComObject(account);
            sContactNumbers = sContactNumbers.Trim(";".ToCharArray());
            maAccessObj.Client_Id = sClientId;
            // A non-empty list becomes an enum value on LastEntityKey; with no matches,
            // Contact_Number is set to the fixed value 65349 instead, next to the client id.
            if (0 < sContactNumbers.Length)
            {
                maAccessObj.SetEnumValue("LastEntityKey", sContactNumbers);
                return;
            }
            maAccessObj.Contact_Number = 65349;
        }
        protected override void DoRangeFilter(string sFriendlyField, string sField, string sMin, string sMax, [MarshalAs(UnmanagedType.U1)] bool bNeg)
        {
            // CreatedDate is the only field that supports ranges.
            if (0 != sFriendlyField.CompareTo("CreatedDate"))
            {
                throw new MxVerifyFieldSearchStringException("Invalid field - " + sFriendlyField);
            }
            bool bInclusive = false;
            // A leading "=" on the maximum marks it inclusive and is removed, so "=X" becomes "X"
            // before MxDateTime.DBDateFixup adjusts it.
            if (sMax.StartsWith("="))
            {
                bInclusive = true;
                sMax = sMax.Substring(1);
            }
            // The negation flag sits on the inner group around SetRange; for an exclusive maximum,
            // NoteFlags 1 is set in the outer group beside it, outside the negation.
            maAccessObj.SubFilterStart(false, false);
            maAccessObj.SubFilterStart(false, bNeg);
            maAccessObj.SetRange("Date", sMin, MxDateTime.DBDateFixup(sMax));
            maAccessObj.SubFilterEnd();
            if (!bInclusive)
            {
                maAccessObj.NoteFlags = 1;
            }
            maAccessObj.SubFilterEnd();
        }
        /// <summary>
        /// Both paths end in the base Dispose with the same disposing flag; on the disposing path,
        /// the base call is made from a finally block.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
                return;

            }
            base.Dispose(false);
        }
    }
}
