/*
 * Turns a search string into filter calls on a BridaTix IUsers object. SetFilters stores the
 * target object and starts the generic filter pass of MxSearchString. The overrides here then open
 * and close sub-filters, apply key lookups, and set equality or LIKE conditions on user columns.
 * They all use maAccessObj, which this class assigns only in SetFilters, so SetFilters must run
 * for each target object first.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // new keyword hiding
namespace Valraria.Data
{
    public class UserSearchString : MxSearchString
    {
        // User Access object:
        // m_maAccessObj will be changed for every instance of IUsers interface, on a method-basis
        // (so that we can execute this same search string at different levels)
        //
        protected BridaTix.IUsers maAccessObj;

        /**
         * Constructor
         */
        public UserSearchString(BridaTix.IMaHost pMaHost, string sLoginString, string s)
        {
            try
            {
                // Host and login are stored before InitString parses s. A failure disposes the
                // instance and rethrows the exception.
                maHost = pMaHost;
                loginString = sLoginString;
                InitString(s);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /**
         * Constructor
         **/
        public UserSearchString()
        {
            try
            {
                InitString("");
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /*
         * Set filters on the BridaTix.IUsers object.
         */
        public void SetFilters(ref BridaTix.IUsers pMaAccessObj)
        {
            maAccessObj = pMaAccessObj;
            SetFiltersGeneric();
        }

        /*
         * Do the filters
         * Based on operation types.
         */
        protected override void DoStartFilter(int iType)
        {
            // iType 1 passes true as SubFilterStart's first argument, and any other value passes
            // false.
            maAccessObj.SubFilterStart(1 == iType, false);
        }
        protected override void DoEndFilter()
        {
            maAccessObj.SubFilterEnd();
        }
        protected override void DoKeyFilter(string sKeyValue)
        {
            User.SetupMemberFromKey(ref maAccessObj, sKeyValue);
        }
        protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            // Only the three user-id names are accepted, matched exactly and case-sensitively. The
            // default case throws before any sub-filter is opened, so a negated filter never
            // leaves one unclosed.
            switch (sFriendlyField)
            {
                default:
                    throw new MxVerifyFieldSearchStringException("User does not recognize " + sField);
                case "UserId":
                case "User_Id":
                case "NAME":
                    if (bNeg)
                    {
                        maAccessObj.SubFilterStart(true, true);
                    }
                    maAccessObj.User_Id = sSearch;
                    break;
            }
            if (bNeg)
            {
                maAccessObj.SubFilterEnd();
            }
        }
        protected override void DoLikeFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            if (bNeg)
            {
                maAccessObj.SubFilterStart(true, true);
            }
            // Unrecognized names fall back to the [User_Id] column instead of throwing, unlike
            // DoEqualFilter. The negation sub-filter opened above is always closed below.
            switch (sFriendlyField)
            {
                default:
                    maAccessObj.SetLikeValue("[User_Id]", sSearch);
                    break;
                case "COMPANY":
                    maAccessObj.SetLikeValue("[Company]", sSearch);
                    break;
                case "EMAIL":
                    maAccessObj.SetLikeValue("[Email_Address]", sSearch);
                    break;
            }

            if (bNeg)
            {
                maAccessObj.SubFilterEnd();
            }
        }

        /**
         * Verify the fieldname
         **/
        protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
        {
            // Every field name passes unchanged with no field info. Unsupported names are caught
            // later by DoEqualFilter.
            fldInfo = null;
            return sField;
        }
    }
}
