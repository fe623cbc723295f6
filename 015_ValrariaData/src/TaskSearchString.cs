/*
 * Turns the conditions of a task search string into filter calls on a task hotlist access object.
 * SetupFieldInfo registers the accepted field keys and the operators each one allows. The
 * Do*Filter overrides then push each key, equality, like or range condition, and each sub-filter
 * start and end, onto whichever of the two access objects SetFilters last stored. Client and
 * contact name conditions first query account records through GetContactNamesB, which turns each
 * matching row into a key string. Range conditions are also reported to OnParamProcessed, together
 * with the search text kept at construction.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using BridaTix;

namespace Valraria.Data
{
	/// <summary>Told of each search condition a search string hands on: its operator, the whole string and its values.</summary>
	public delegate void MxSearchString_ProcessHandler(string opr, string searchString, ArrayList paramList);

	/// <summary>
	/// Summary description for TaskSearchString.
	/// </summary>
	public class TaskSearchString : Valraria.Data.MxSearchString
	{
        /// <summary>
        /// Only one of this and mTaskTblAccess is set at a time: each SetFilters overload stores
        /// its argument and nulls the other, and the filter methods test this field first to pick
        /// which one to call.
        /// </summary>
        private BridaTix.IHotList mTaskMaAccess;
        private BridaTix.IHotlistTbl mTaskTblAccess;
        internal bool bEnableNotForCompletionTasks;
        /// <summary>When set, told of each range condition with the field, the minimum and the maximum.</summary>
        public MxSearchString_ProcessHandler OnParamProcessed;
        /// <summary>
        /// Search text from the three-argument constructor, handed unchanged to OnParamProcessed
        /// with every range condition; it stays empty when the parameterless constructor is used.
        /// </summary>
        private string m_sSearchText = "";

		/// <summary>
		/// constructor including search filter
		/// </summary>
		/// <param name="s"></param>
        /// <param name="pMaHost"></param>
        /// <param name="sLoginString"></param>
        public TaskSearchString(BridaTix.IMaHost pMaHost, string sLoginString, string s)
		{
            maHost = pMaHost;
            loginString = sLoginString;
            m_sSearchText = s;
            this.InitString(s);
            //This default to false. When set to true, it allows/disallows tasks 
            //not for completion using the searching constant "NotForCompletion". 
            bEnableNotForCompletionTasks = false;
		}

        /// <summary>
        /// This constructor does not assign maHost or loginString, which GetContactNamesB reads
        /// when a client or contact name condition is filtered.
        /// </summary>
        public TaskSearchString()
        {
            this.InitString("");
            //This default to false. When set to true, it allows/disallows tasks 
            //not for completion using the searching constant "NotForCompletion". 
            bEnableNotForCompletionTasks = false;
        }

        private void InitializeComponent()
        {
        }

		#region BridaTix Data Functions

        /// <summary>
        /// Defines the object for filters. This needs BridaTix.IHotlistTbl because
        /// it uses a set of functions specific to BridaTix.IHotlistTbl object
        /// </summary>
        /// <param name="pMaAccessObj"></param>
        public void SetFilters(ref BridaTix.IHotlistTbl pMaAccessObj)
        {
            // Clearing the hotlist field first makes every mTaskMaAccess-first check in the filter
            // methods fall through to this table object.
            mTaskMaAccess = null;
            mTaskTblAccess = pMaAccessObj;

            this.SetFiltersGeneric();
        }

        /// <summary>
        /// Defines the object for filters. This needs BridaTix.IHotList because
        /// it uses a set of functions specific to BridaTix.IHotList object
        /// </summary>
        /// <param name="pMaAccessObj"></param>
        public void SetFilters(ref BridaTix.IHotList pMaAccessObj)
        {
            // Mirror of the table overload: after this call, the hotlist object wins in every null
            // check below.
            mTaskTblAccess = null;
            mTaskMaAccess = pMaAccessObj;

            this.SetFiltersGeneric();
        }

        #endregion

        #region MxSearchString Virtual Functions
        /// <summary>
        /// Define the names of fields in the IHotListTbl object; To avoid inputting
        /// weird field names in the search constants.
        /// </summary>
        protected override void SetupFieldInfo()
        {
            MxFieldInfo fieldInfo;

            // FIELDINFO STARTING
            fieldInfo = new MxFieldInfo(ar.coe(55108));
            fieldInfo.CanEQ = true;
            fieldInfo.CanNEQ = true;
            fieldInfo.CanLIKE = true;
            fieldInfo.CanNLIKE = true;
            fieldInfo.CanRANGE = true;
            fieldInfo.CanNRANGE = true;
            fieldInfo.SupportDateSearchConstant = false; //rangeless
            fieldInfo.SupportUserSearchConstant = true;
            this.FieldMap.Add(ar.coe(25757), fieldInfo);

            // Same field name as the entry above, under a second key, so either key in a search
            // string describes the same field.
            fieldInfo = new MxFieldInfo(ar.coe(55108));
            fieldInfo.CanEQ = true;
            fieldInfo.CanNEQ = true;
            fieldInfo.CanLIKE = true;
            fieldInfo.CanNLIKE = true;
            fieldInfo.CanRANGE = true;
            fieldInfo.CanNRANGE = true;
            fieldInfo.SupportDateSearchConstant = false; //rangeless
            fieldInfo.SupportUserSearchConstant = true;
            this.FieldMap.Add(ar.coe(72238), fieldInfo);

            // User search constants are allowed only on this entry and the two above it.
            fieldInfo = new MxFieldInfo(ar.coe(55265));
            fieldInfo.CanEQ = true;
            fieldInfo.CanNEQ = true;
            fieldInfo.CanLIKE = true;
            fieldInfo.CanNLIKE = true;
            fieldInfo.CanRANGE = true;
            fieldInfo.CanNRANGE = true;
            fieldInfo.SupportDateSearchConstant = false; //rangeless
            fieldInfo.SupportUserSearchConstant = true;
            this.FieldMap.Add(ar.coe(72247), fieldInfo);

            fieldInfo = new MxFieldInfo(ar.coe(3281));
            fieldInfo.CanEQ = true;
            fieldInfo.CanNEQ = true;
            fieldInfo.CanLIKE = true;
            fieldInfo.CanNLIKE = true;
            fieldInfo.CanRANGE = true;
            fieldInfo.CanNRANGE = true;
            fieldInfo.SupportDateSearchConstant = false; //rangeless
            fieldInfo.SupportUserSearchConstant = false;
            this.FieldMap.Add(ar.coe(3281), fieldInfo);

            fieldInfo = new MxFieldInfo(ar.coe(966));
            fieldInfo.CanEQ = true;
            fieldInfo.CanNEQ = true;
            fieldInfo.CanLIKE = true;
            fieldInfo.CanNLIKE = true;
            fieldInfo.CanRANGE = true;
            fieldInfo.CanNRANGE = true;
            fieldInfo.SupportDateSearchConstant = false; //rangeless
            fieldInfo.SupportUserSearchConstant = false;
            this.FieldMap.Add(ar.coe(966), fieldInfo);

            fieldInfo = new MxFieldInfo(ar.coe(3343));
            fieldInfo.CanEQ = true;
            fieldInfo.CanNEQ = true;
            fieldInfo.CanLIKE = true;
            fieldInfo.CanNLIKE = true;
            fieldInfo.CanRANGE = true;
            fieldInfo.CanNRANGE = true;
            fieldInfo.SupportDateSearchConstant = false; //rangeless
            fieldInfo.SupportUserSearchConstant = false;
            this.FieldMap.Add(ar.coe(3343), fieldInfo);

            // The only entry that allows date search constants; its key differs from its field
            // name, which is the same field DoRangeFilter sets ranges on.
            fieldInfo = new MxFieldInfo(ar.coe(72300));
            fieldInfo.CanEQ = true;
            fieldInfo.CanNEQ = true;
            fieldInfo.CanLIKE = true;
            fieldInfo.CanNLIKE = true;
            fieldInfo.CanRANGE = true;
            fieldInfo.CanNRANGE = true;
            fieldInfo.SupportDateSearchConstant = true;
            fieldInfo.SupportUserSearchConstant = false;
            this.FieldMap.Add(ar.coe(3878), fieldInfo);

            // This entry and the next share one field name under two keys, as with the first pair.
            fieldInfo = new MxFieldInfo(ar.coe(2801));
            fieldInfo.CanEQ = true;
            fieldInfo.CanNEQ = true;
            fieldInfo.CanLIKE = true;
            fieldInfo.CanNLIKE = true;
            fieldInfo.CanRANGE = true;
            fieldInfo.CanNRANGE = true;
            fieldInfo.SupportDateSearchConstant = false; //rangeless
            fieldInfo.SupportUserSearchConstant = false;
            this.FieldMap.Add(ar.coe(72130), fieldInfo);

            fieldInfo = new MxFieldInfo(ar.coe(2801));
            fieldInfo.CanEQ = true;
            fieldInfo.CanNEQ = true;
            fieldInfo.CanLIKE = true;
            fieldInfo.CanNLIKE = true;
            fieldInfo.CanRANGE = true;
            fieldInfo.CanNRANGE = true;
            fieldInfo.SupportDateSearchConstant = false; //rangeless
            fieldInfo.SupportUserSearchConstant = false;
            this.FieldMap.Add(ar.coe(72148), fieldInfo);
           
            fieldInfo = new MxFieldInfo(ar.coe(49462));
            fieldInfo.CanEQ = true;
            fieldInfo.CanNEQ = true;
            fieldInfo.CanLIKE = true;
            fieldInfo.CanNLIKE = true;
            fieldInfo.CanRANGE = true;
            fieldInfo.CanNRANGE = true;
            fieldInfo.SupportDateSearchConstant = false;
            fieldInfo.SupportUserSearchConstant = false;
            this.FieldMap.Add(ar.coe(49462), fieldInfo);
            
        }

        /// <summary>
        /// Key conditions go to Task.UpdateHotlist with whichever access object is set; because the
        /// field itself is passed by ref, anything the call assigns to it lands in this object's
        /// field.
        /// </summary>
        protected override void DoKeyFilter(string sKeyValue)
        {
            if (mTaskMaAccess != null)
                Task.UpdateHotlist(ref mTaskMaAccess, sKeyValue);
            else
                Task.UpdateHotlist(ref mTaskTblAccess, sKeyValue);
        }

        protected override void DoRangeFilter(string sFriendlyField, string sField, string sMin, string sMax, bool bNeg)
        {
          // sMin already in YYYY-MM-DD hh:mm:ss format
          // sMax is SQL timestamp - need to convert to YYYY-MM-DD hh:mm:ss when passing into MaAccess
          if (null != OnParamProcessed)
          {
            // Listeners hear of the range before the field is checked, so they are told even of
            // ranges that then throw below. The list holds the friendly field, the minimum and the
            // maximum, in that order.
            OnParamProcessed("RANGE", m_sSearchText, new ArrayList { sFriendlyField, sMin, sMax });
          }

          // Only one friendly field may take a range; any other field throws
          // MxVerifyFieldSearchStringException with the field name appended to the message.
          if (0 == sFriendlyField.CompareTo(ar.coe(52468)))
          {
            // The hotlist object is used when it is set; otherwise the else branch makes the same
            // calls on the table object.
            IHotList mtmp = mTaskMaAccess;

            if (mtmp != null)
            {
              // Opens the group that holds the range, with bNeg as its second argument, so a
              // negated condition covers the range and any inner group together. The SubFilterEnd
              // after the inner block closes it.
              mTaskMaAccess.SubFilterStart(false, bNeg); // AND for any ranges

              // Set Filters
              mTaskMaAccess.SetRange(ar.coe(72300), sMin, MxDateTime.ConvertFromSQLTimestamp(sMax));

              // enables/disables tasks with ScheduledStart not valid date/time
              // by using the "NotForCompletion" searching keyword.
              if (bEnableNotForCompletionTasks)
              {
                // This inner group is opened and closed entirely inside the outer one, so its
                // SubFilterEnd must come before the outer one.
                mTaskMaAccess.SubFilterStart(true, false);  // NOT for completion

                // (SPECIAL CASE) For Task "Not For Completion". This will make the ScheduledStart Range
                // search to exclude the Tasks that has no valid date/time value in the field. In this case
                // the entire range is excluded resulting to getting ALL Tasks NOT FOR COMPLETION.
                // 
                // For example in a search constant: 3878=RANGE(2006-01-01 00:00:00,2007-31-12 23:59:59)
                // will exclude tasks not for completion in the results.
                // 
                mTaskMaAccess.SetMaxValue(ar.coe(72300),
                  MxDateTime.ConvertFromSQLTimestamp(sMax), true);
                mTaskMaAccess.Completed = 0; // non-completed tasks

                mTaskMaAccess.SubFilterEnd();    // NOT for completion
              }
              mTaskMaAccess.SubFilterEnd();    // bNeg/-3878
            }
            else
            {

              // Same calls in the same order as the hotlist branch; a change to one branch needs
              // the same change in the other.
              mTaskTblAccess.SubFilterStart(false, bNeg); // AND for any ranges

              // Set Filters
              mTaskTblAccess.SetRange(ar.coe(72300), sMin, MxDateTime.ConvertFromSQLTimestamp(sMax));

              if (bEnableNotForCompletionTasks)
              {
                mTaskTblAccess.SubFilterStart(true, false);  // NOT for completion

                // (SPECIAL CASE) For Task "Not For Completion". This will make the ScheduledStart Range
                // search to exclude the Tasks that has no valid date/time value in the field. In this case
                // the entire range is excluded resulting to getting ALL Tasks NOT FOR COMPLETION.
                // 
                // For example in a search constant: 3878=RANGE(2006-01-01 00:00:00,2007-31-12 23:59:59)
                // will exclude tasks not for completion in the results.
                // 
                mTaskTblAccess.SetMaxValue(ar.coe(72300),
                  MxDateTime.ConvertFromSQLTimestamp(sMax), true);
                mTaskTblAccess.Completed = 0; // non-completed tasks

                mTaskTblAccess.SubFilterEnd();   // NOT for completion
              }
              mTaskTblAccess.SubFilterEnd();   // bNeg/-3878
            }
          }
          else
          {
            throw new MxVerifyFieldSearchStringException(
              ar.coe(52477) + sFriendlyField);
          }
        }

        protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            //Verify fields, map to database fields
            if (bNeg)
            {
                // Negated equality is refused for every field before the field is even looked at.
                throw new MxSupportedKeywordSearchStringException(
                  ar.coe(30222));
            }
            else if (0 == sFriendlyField.CompareTo(ar.coe(52534)))
            {
                // The search value is parsed as an MxKey, and only its Value is stored as
                // Owner_Id.
                MxKey okey = new MxKey(sSearch);
                if (mTaskMaAccess != null) 
                    mTaskMaAccess.Owner_Id = okey.Value; 
                else 
                    mTaskTblAccess.Owner_Id = okey.Value; 
            }
            else if (0 == sFriendlyField.CompareTo(ar.coe(72166)))
            {
                // Same Owner_Id assignment as the branch above, reached through a second friendly
                // field.
                MxKey okey = new MxKey(sSearch);
                if (mTaskMaAccess != null)
                    mTaskMaAccess.Owner_Id = okey.Value;
                else
                    mTaskTblAccess.Owner_Id = okey.Value;
            }
            else if (0 == sFriendlyField.CompareTo(ar.coe(72175)))
            {
                // Parsed the same way as the owner branches, but the value goes to Creator_Id.
                MxKey okey = new MxKey(sSearch);
                if (mTaskMaAccess != null)
                    mTaskMaAccess.Creator_Id = okey.Value;
                else
                    mTaskTblAccess.Creator_Id = okey.Value;
            }
            else if (0 == sFriendlyField.CompareTo(ar.coe(72186)))
            {
                // Convert.ToInt32 throws FormatException for text that is not a whole number and
                // gives 0 for null; the resulting number is stored as Completed.
                if (mTaskMaAccess != null)
                    mTaskMaAccess.Completed = Convert.ToInt32(sSearch);
                else
                mTaskTblAccess.Completed = Convert.ToInt32(sSearch);
            }
            else if (0 == sFriendlyField.CompareTo(ar.coe(72068)))
            {
                int taskFlags;
                // The value is upper-cased with the invariant culture before each comparison, so
                // either recognised word in any letter case gives flag value 1. Text that matches
                // neither word sets TaskFlags to 3333.
                if (0 == sSearch.ToUpperInvariant().CompareTo(ar.coe(72077)))
                    taskFlags = 1;
                else if (0 == sSearch.ToUpperInvariant().CompareTo(ar.coe(72082)))
                    taskFlags = 1;
                else
                    taskFlags = 3333;
                if (mTaskMaAccess != null)
                    mTaskMaAccess.TaskFlags = taskFlags;
                else
                    mTaskTblAccess.TaskFlags = taskFlags;
            }
            else
            {
                // Any other friendly field is rejected, with its name appended to the message.
                throw new MxVerifyFieldSearchStringException(
                  ar.coe(29995) +
                  sFriendlyField);
            }

        }

        protected override void DoLikeFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            //Verify fields, map to database fields
            if (bNeg)
            {
                // Negated like conditions are refused for every field, and the message names the
                // field.
                throw new MxVerifyFieldSearchStringException(
                    ar.coe(30010) + 
                    sFriendlyField);
            }
            else if ((0 == sFriendlyField.CompareTo(ar.coe(52443))) ||
                     (0 == sFriendlyField.CompareTo(ar.coe(94747))))
            {
                // These two friendly fields pass the mapped field name sField and the raw search
                // text straight to SetLikeValue.
                if (mTaskMaAccess != null)
                    mTaskMaAccess.SetLikeValue(sField, sSearch);
                else
                    mTaskTblAccess.SetLikeValue(sField, sSearch);
            }
            else if (0 == sFriendlyField.CompareTo(ar.coe(72088)))
            {
                ArrayList namesList;
                bool searchClient = true;
                bool searchContact = true;
                bool searchFullName = true;

                // All three name kinds are searched. The empty second argument makes
                // GetContactNamesB match sSearch as a prefix, and an sSearch that is empty after
                // stripping returns no rows.
                namesList = GetContactNamesB(sSearch, "",
                    searchClient, searchContact, searchFullName);
                // Each returned key gets its own inner group holding only its client id, all
                // inside one outer group; an empty result instead sets Contact_Number to -927.
                if (0 < namesList.Count)
                {
                    mTaskMaAccess.SubFilterStart(false, false); // OR-Filters
                    System.Collections.IEnumerator clientEnum = namesList.GetEnumerator();
                    while (clientEnum.MoveNext())
                    {
                        // Each entry is a key string built by GetContactNamesB, whose Value1 is
                        // read here as the client id.
                        MxKey key = new MxKey(clientEnum.Current.ToString());
                        mTaskMaAccess.SubFilterStart(true, false); // AND-Filters
                        mTaskMaAccess.Client_Id = key.Value1;
                        mTaskMaAccess.SubFilterEnd();
                    }
                    mTaskMaAccess.SubFilterEnd();
                }
                else
                {
                    // fake no client-contact
                    mTaskMaAccess.Contact_Number = -927;
                }
            }
            else if (0 == sFriendlyField.CompareTo(ar.coe(72106)))
            {
                ArrayList namesList;
                bool searchClient = false;
                bool searchContact = true;
                bool searchFullName = true;

                // Unlike the client branch, account rows are matched only on the contact and
                // full-name fields, not on the client name field.
                namesList = GetContactNamesB(sSearch, "",
                    searchClient, searchContact, searchFullName);
                if (0 < namesList.Count)
                {
                    mTaskMaAccess.SubFilterStart(false, false); // OR-Filters
                    System.Collections.IEnumerator clientEnum = namesList.GetEnumerator();

                    while (clientEnum.MoveNext())
                    {
                        // Both parts of each key are used: Value1 as the client id and Value2,
                        // converted to an int, as the contact number, so a task must match both
                        // within the same inner group.
                        MxKey key = new MxKey(clientEnum.Current.ToString());
                        mTaskMaAccess.SubFilterStart(true, false); // AND-Filters
                        mTaskMaAccess.Client_Id = key.Value1;
                        mTaskMaAccess.Contact_Number = System.Convert.ToInt32(key.Value2);
                        mTaskMaAccess.SubFilterEnd();
                    }
                    mTaskMaAccess.SubFilterEnd();
                }
                else
                {
                    // fake no client-contact
                    mTaskMaAccess.Contact_Number = -927;
                }
            }
            else if (0 == sFriendlyField.CompareTo(ar.coe(29962)))
            {
                string tmpFilterSubscripts = "";

                // A key that fails to parse throws MxKeyTypeException, as a key of another type does.
                try
                {
                    // The key is disposed when the block ends, so its Value1 string is copied out
                    // while the key is still open.
                    using (MxKey regarding = new
                   MxKey(sSearch))
                    {
                        // Value1 is kept only when the key is for one of these eight object kinds;
                        // any other kind leaves tmpFilterSubscripts empty and reaches the throw
                        // below.
                        if ((regarding.IsForObject(ar.coe(19318))) ||
                            (regarding.IsForObject(ar.coe(17532))) ||
                            (regarding.IsForObject(ar.coe(17420))) ||
                            (regarding.IsForObject(ar.coe(17412))) ||
                            (regarding.IsForObject(ar.coe(19326))) ||
                            (regarding.IsForObject(ar.coe(19219))) ||
                            (regarding.IsForObject(ar.coe(19210))) ||
                            (regarding.IsForObject(ar.coe(22913))))
                        {
                            tmpFilterSubscripts = regarding.Value1;
                        }
                    }
                }
                catch (Exception)
                {
                    throw new MxKeyTypeException(sSearch);
                }
                // The same id is tried as Client_Id in one inner group and as Opp_Id in a sibling
                // group, both inside one outer group, so a task can match through either.
                if (0 < tmpFilterSubscripts.Length)
                {
                    mTaskMaAccess.SubFilterStart(false, false); // OR-Filters

                    mTaskMaAccess.SubFilterStart(true, false); //AND-Filter
                    mTaskMaAccess.Client_Id = tmpFilterSubscripts;
                    mTaskMaAccess.SubFilterEnd();

                    mTaskMaAccess.SubFilterStart(true, false); //AND-Filter
                    mTaskMaAccess.Opp_Id = tmpFilterSubscripts;
                    mTaskMaAccess.SubFilterEnd();

                    mTaskMaAccess.SubFilterEnd();
                }
                else
                {
                    // Reached for an unlisted object kind or an empty Value1; this throw sits
                    // outside the try, so it is not caught and rethrown there.
                    throw new MxKeyTypeException(
                        sSearch);
                }
            }
            else
            {
                // Unknown friendly fields throw here too, but this message appends the mapped
                // field name sField rather than sFriendlyField.
                throw new MxVerifyFieldSearchStringException(
                    ar.coe(30004) +
                    sField);
            }

        }
        /// <summary>
        /// An iType of 1 passes true as the first SubFilterStart argument, and any other value
        /// passes false; negation is never set here. Each call needs a later matching DoEndFilter.
        /// </summary>
        protected override void DoStartFilter(int iType)
        {
            if (mTaskMaAccess != null)
                mTaskMaAccess.SubFilterStart(iType == 1, false);
            else
                mTaskTblAccess.SubFilterStart(iType == 1, false);
        }

        /// <summary>
        /// Closes the innermost open group on the same access object that DoStartFilter chose.
        /// </summary>
        protected override void DoEndFilter()
        {
            if (mTaskMaAccess != null)
                mTaskMaAccess.SubFilterEnd();
            else
                mTaskTblAccess.SubFilterEnd();
        }

        #endregion

        #region NameUtil

        /// <summary>
        /// Looks up account rows whose name fields match and returns them as key strings; the three
        /// bools choose which field groups are searched. When only one of searchClient and
        /// searchContact has text after stripping two tokens, that text is matched as a prefix;
        /// when both do, the raw strings bound a range.
        /// </summary>
        internal ArrayList GetContactNamesB(
            string searchClient, string searchContact,
            bool searchClientOnly, bool searchContactOnly, bool searchFullNameField)
        {
            IAccount maAccount;

            string fieldValue = "";
            ArrayList returnList;
            MxKey nextKey;

            returnList = new ArrayList();

            // Presence is judged after both tokens are removed, so a value made only of those
            // tokens counts as empty.
            bool hasClient = 0 < searchClient.Replace(ar.coe(53245), "").Replace(ar.coe(24551), "").Length;
            bool hasContact = 0 < searchContact.Replace(ar.coe(53245), "").Replace(ar.coe(24551), "").Length;

            // With no field group chosen, no query is made and the empty list is returned.
            if (!searchClientOnly && !searchContactOnly && !searchFullNameField)
                return returnList;

            // A single value is matched as a prefix; two values give a range.
            if (!hasClient)
            {
                if (!hasContact)
                    return returnList;
                // When both strings have content, neither branch runs and fieldValue stays empty,
                // which sends every AddFilter call down its range path.
                fieldValue = searchContact.Replace(ar.coe(53245), "").Replace(ar.coe(24551), "");
            }
            else if (!hasContact)
            {
                fieldValue = searchClient.Replace(ar.coe(53245), "").Replace(ar.coe(24551), "");
            }

            // The account object is created through the host with the login string; both the found
            // and the not-found paths end by clearing and releasing it.
            maAccount = maHost.CreateObject(ar.coe(52448), loginString) as IAccount;
            maAccount.Clear();
            // The outer filter, opened with false, wraps one inner group per AddFilter call, and
            // it is closed before Select runs.
            maAccount.BeginSelectFilter(false);
            {
                if (searchClientOnly)
                    AddFilter(maAccount, ar.coe(17502), ar.coe(2801),
                          fieldValue, searchClient, searchContact);
                if (searchContactOnly)
                    AddFilter(maAccount, ar.coe(17504), ar.coe(55189),
                          fieldValue, searchClient, searchContact);
                if (searchFullNameField)
                {
                    AddFilter(maAccount, ar.coe(32361), ar.coe(72124),
                          fieldValue, searchClient, searchContact);
                    AddFilter(maAccount, ar.coe(32364), ar.coe(72009),
                          fieldValue, searchClient, searchContact);
                }
                maAccount.EndSelectFilter();
            }
            // The do-while reads the current row before calling GetNext, and EndSelect runs only
            // when Select returned true.
            if (maAccount.Select(0))
            {
                do
                {
                    nextKey = new MxKey();
                    nextKey.ObjectName = ar.coe(19318);
                    // Value joins Client_Id and Contact_Number with a separator token; for
                    // example, client id C1 and contact number 4 give C1, then the token, then 4,
                    // which DoLikeFilter reads back as Value1 and Value2.
                    nextKey.Value = maAccount.Client_Id +
                        ar.coe(17518) +
                        System.Convert.ToString(maAccount.Contact_Number);
                    returnList.Add(nextKey.ToString());
                } while (maAccount.GetNext());
                maAccount.EndSelect();
            }
            maAccount.Clear();
            ReleaseComObject(maAccount);

            return returnList;
        }

        /// <summary>
        /// Adds one inner group to the open account filter: rows where one field is like search1,
        /// and where field either starts with likeValue or, when likeValue is empty, lies between
        /// o_startValue and o_endValue.
        /// </summary>
        internal void AddFilter(IAccount maAccount,
            string search1, string field, string likeValue, string o_startValue, string o_endValue)
        {
            maAccount.BeginSelectFilter(true);
            maAccount.SetFilterLike(ar.coe(52456), search1, false, false);
            {
                if (0 < likeValue.Length)
                {
                    // The token that GetContactNamesB strips from the input is appended here after
                    // the value.
                    maAccount.SetFilterLike(field, likeValue + ar.coe(53245), false, false);
                }
                else
                {
                    // The range uses the unstripped strings passed in, so any tokens they contain
                    // reach SetRange as they are.
                    maAccount.SetRange(field, o_startValue, o_endValue);
                }
            }
            maAccount.EndSelectFilter();
        }
        #endregion

    }
}
