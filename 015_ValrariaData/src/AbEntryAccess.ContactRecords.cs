using BridaTix;
using MaConfigLib;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using Valraria;
using System.Drawing;
using mx = Valraria.Data.MxConstants;
using Valraria.Data.Matching;

namespace Valraria.Data
{
    /// <summary>
    /// A subclass of \ref Valraria::Data::MxAbAccess "MxAbAccess" that performs address book entry-related database operations.
    /// </summary>
    /// \ingroup DataClasses
    public partial class AbEntryAccess : MxAbAccess
    {
        // Combines the given search criteria with a match on the given value.
        private string BuildSearchCriteria(string searchString, string sValue)
        {
            // Trim makes a whitespace-only search count as empty. A null searchString throws here.
            string sSearch = searchString.Trim();
            if (sSearch.Length == 0)
            {
                sSearch = MxSearchString.MakeEQ(StringLookup.GetString(72040), sValue);
            }
            else if (sSearch.IndexOf(StringLookup.GetString(30237)) > -1 || sSearch.IndexOf(StringLookup.GetString(30106)) > -1)
            {
                // If the criteria contain either marker string, both the given criteria and sValue
                // are dropped in favour of a fixed pair of equality tests.
                sSearch = MxSearchString.MakeAND(
                              MxSearchString.MakeEQ(StringLookup.GetString(67390), StringLookup.GetString(73331)),
                              MxSearchString.MakeEQ(StringLookup.GetString(27872), StringLookup.GetString(73338)));
            }
            else
            {
                // The value match comes first in the AND, followed by the caller's criteria.
                sSearch = MxSearchString.MakeAND(MxSearchString.MakeEQ(StringLookup.GetString(72040), sValue), sSearch);
            }
            return sSearch;
        }

        // Indicates whether the user may access the given address book entry.
        private bool CanUserAccessEntry(User user, AbEntry entry)
        {
            string sTerritory = null;
            int nTerritoryStatus = 0;
            // The entry is expected to be a company or an individual whose runtime type matches
            // its key. The casts below rely on that.
            MxKey key = new MxKey(entry.m_key.ToString());
            if (key.IsForObject(mx.OBJ_COMPANY))
            {
                sTerritory = (entry as Company).Territory.m_sValue;
                nTerritoryStatus = (entry as Company).TerritoryStatus.m_iValue;
            }
            else if (key.IsForObject(mx.OBJ_INDIVIDUAL))
            {
                sTerritory = (entry as Individual).Territory.m_sValue;
                nTerritoryStatus = (entry as Individual).TerritoryStatus.m_iValue;
            }

            string sAccountManager = entry.AccountManager.m_sValue;
            // Sales managers get through before any territory or manager test.
            if (user.Rights.SalesManager.Value)
            {
                return true;
            }
            // An entry with no territory, no account manager and a zero territory status is open
            // to every user.
            if (sTerritory.Length == 0 && sAccountManager.Length == 0 && nTerritoryStatus == 0)
            {
                return true;
            }
            if (user.m_key.ToString().CompareTo(sAccountManager) == 0)
            {
                return true;
            }
            // An account manager other than this user refuses access here.
            if (!sAccountManager.Equals(User.MakeKey(StringLookup.GetString(25254))))
            {
                return false;
            }
            List<string> accountManagers = ReadAccountManagers(entry.m_key.ToString());
            // This test is reached only when the stored account manager is the key built from
            // lookup 25254. It looks up the given user in the entry's own list of account managers.
            return accountManagers.Contains(user.m_key.ToString());
        }

        // Reads the current user's setting values; the integer setting is passed back in nValue.
        private string[] ReadSettingValues(ref int nValue)
        {
            // Returned unchanged when no string setting is read. nValue keeps the caller's value
            // when no integer setting is found.
            string[] values = new string[0];
            string sUserKey = User.GetUserKeyFromId(GetLoggedInUserId());
            // The ConfigSettingAccess in bit is created once and reused on later calls.
            if (m_cfgSettingAccess == null)
            {
                m_cfgSettingAccess = new ConfigSettingAccess(this.m_pMaHost, this.m_sLoginString);
            }
            // Caching is off for this read only, so the settings come from the database. It is
            // switched back on right after.
            m_cfgSettingAccess.UseCache = false;
            string sSQL = MxSearchString.MakeAND(
                              MxSearchString.MakeEQ(StringLookup.GetString(7704), StringLookup.GetString(46093)),
                              MxSearchString.MakeEQ(StringLookup.GetString(57111), sUserKey));
            ConfigSettingList cSettings = m_cfgSettingAccess.ReadList(sSQL, 0);
            m_cfgSettingAccess.UseCache = true;
            IEnumerator enmCFGS = cSettings.GetEnumerator();
            while (enmCFGS.MoveNext())
            {
                ConfigSetting cCFG = enmCFGS.Current as ConfigSetting;
                // The setting with subkey 46812 carries the integer. Every other matching setting
                // replaces values with its string split on the characters of lookup 25267, so the
                // last one read wins.
                if (cCFG.SubKeyCode.m_sValue.CompareTo(StringLookup.GetString(46812)) == 0)
                {
                    nValue = cCFG.IntegerValue.m_iValue;
                }
                else
                {
                    try
                    {
                        // A setting whose string value cannot be read leaves the values from any
                        // earlier setting.
                        values = cCFG.StringValue.ToString().Split(StringLookup.GetString(25267).ToCharArray());
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Splits the local address book search string from compoundSearchString and passes it as an output parameter
        /// to addressBookSearchString. Passes the remaining search string (for calendars, for instance) as an 
        /// output parameter to otherObjectSearchString.
        /// </summary>
        /// <param name="compoundSearchString">The original search string.</param>
        /// <param name="addressBookSearchString">An output parameter set to the local address book search string split from the original.</param>
        /// <param name="otherObjectSearchString">An output parameter set to the remaining search criteria from the original.</param>
        public void SplitAddressBookSearchStringFromCompound(string compoundSearchString,
                                                            ref string addressBookSearchString, ref string otherObjectSearchString)
        {
            try
            {
                MixedSearchString cMSS = new MixedSearchString(this.m_pMaHost, this.m_sLoginString, compoundSearchString);
                cMSS.addressBookUdfTypeIds = ReadUdfTypeIdsFromAllMappedAddressBooks();
                using (cMSS)
                {
                    // For a null or empty compound string, both outputs keep whatever the caller
                    // passed in.
                    if (!string.IsNullOrEmpty(compoundSearchString))
                    {
                        cMSS.InitializeSearchStrings();
                        // SetFilters receives this.account by reference and may replace the shared
                        // account object.
                        cMSS.SetFilters(ref this.m_MaAcctObject);
                        addressBookSearchString = cMSS.AddressBookSearchString;
                        otherObjectSearchString = cMSS.OtherObjectSearchString;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including one in the constructor or while reading UDF type ids,
                // blanks both outputs instead of propagating.
                addressBookSearchString = "";
                otherObjectSearchString = "";
            }
        }

        #region Duplicate Checking

        /// <summary>
        /// Returns an AbDuplicateCheckingRule object reflecting the duplicate checking rule in the database.
        /// </summary>
        public AbDuplicateCheckingRule ReadDuplicateCheckingRule()
        {
            ConfigSettingAccess cCFGS;
            AbDuplicateCheckingRule cRule = new AbDuplicateCheckingRule();

            ISystem vSYS = this.m_pMaHost.CreateObject(mx.ACCESS_LIB_ID + mx.SYSTEM_ACCE, this.m_sLoginString) as ISystem;
            vSYS.Clear();
            if (vSYS.Select(1))
            {
                cRule.Enabled = (vSYS.EnableDuplicateChecking == 0) ? false : true;
                // Partial matching counts as allowed when DupKeyCheck1 is 0 or DupKeyCheck3 is
                // nonzero. UpdateDuplicateCheckingRule writes DupKeyCheck1 as -1, so for a rule
                // saved there DupKeyCheck3 alone decides: 1 allows, 0 refuses.
                cRule.AllowPartialMatch = (vSYS.DupKeyCheck1 == 0 || vSYS.DupKeyCheck3 != 0) ? true : false;
                if (String.IsNullOrEmpty(vSYS.AllowedToOverride_Id))
                {
                    cRule.OverwriteUser = "";
                }
                else
                {
                    // The database holds a bare user id and the rule exposes a user key.
                    // UpdateDuplicateCheckingRule reverses this with ParseKey. An empty id maps to
                    // "".
                    cRule.OverwriteUser = User.MakeKey(vSYS.AllowedToOverride_Id);
                }
                vSYS.EndSelect();
            }
            MxAccess.ReleaseComObject(vSYS);

            cCFGS = new ConfigSettingAccess(this.m_pMaHost, this.m_sLoginString);
            string sSQL = MxSearchString.MakeAND(
                              MxSearchString.MakeEQ(StringLookup.GetString(57196), mx.DATA_LIB_ID),
                              MxSearchString.MakeLIKE(StringLookup.GetString(7704), StringLookup.GetString(72864)));
            // Settings whose key code ends with none of the three suffixes are ignored.
            IEnumerator enmCFGS = cCFGS.ReadList(sSQL, 0).GetEnumerator();
            using (enmCFGS as IDisposable)
            {
                while (enmCFGS.MoveNext())
                {
                    ConfigSetting cCFG = enmCFGS.Current as ConfigSetting;
                    AbDuplicateCheckingRule.AbDupCheckList cList = null;
                    if (cCFG.KeyCode.m_sValue.EndsWith(mx.AB_DUP_CHECK_FIELD_CFG_SEQUENCE1_SUFFIX))
                    {
                        cList = cRule.DuplicateCheckList1;
                    }
                    else if (cCFG.KeyCode.m_sValue.EndsWith(mx.AB_DUP_CHECK_FIELD_CFG_SEQUENCE2_SUFFIX))
                    {
                        cList = cRule.DuplicateCheckList2;
                    }
                    else if (cCFG.KeyCode.m_sValue.EndsWith(mx.AB_DUP_CHECK_FIELD_CFG_SEQUENCE3_SUFFIX))
                    {
                        cList = cRule.DuplicateCheckList3;
                    }

                    if (cList != null)
                    {
                        string sFieldsInCSV = cCFG.StringValue.m_sValue;
                        cList.Load(sFieldsInCSV);
                    }
                }
            }

            return cRule;
        }

        /// <summary>
        /// Updates the duplicate checking rule in the database using the properties of the rule.
        /// </summary>
        /// <param name="rule">The duplicate checking rule to be written to the database.</param>
        public void UpdateDuplicateCheckingRule(AbDuplicateCheckingRule rule)
        {
            ISystem vSYS = this.m_pMaHost.CreateObject(mx.ACCESS_LIB_ID + mx.SYSTEM_ACCE, this.m_sLoginString) as ISystem;
            vSYS.Clear();
            if (vSYS.Select(1))
            {
                vSYS.EnableDuplicateChecking = (rule.Enabled) ? 1 : 0;
                vSYS.DupKeyCheck3 = (rule.AllowPartialMatch) ? 1 : 0;
                // Keeping DupKeyCheck1 nonzero at -1 makes ReadDuplicateCheckingRule take
                // AllowPartialMatch from DupKeyCheck3 alone, so the value written here reads back
                // unchanged.
                vSYS.DupKeyCheck1 = vSYS.DupKeyCheck2 = -1;
                if (String.IsNullOrEmpty(rule.OverwriteUser))
                {
                    vSYS.AllowedToOverride_Id = "";
                }
                else
                {
                    vSYS.AllowedToOverride_Id = User.ParseKey(rule.OverwriteUser);
                }
                vSYS.Update();
                vSYS.EndSelect();
            }
            MxAccess.ReleaseComObject(vSYS);

            if (rule.Enabled) // when disabled, won't delete settings but will just ignore them.
            {
                ConfigSetting cCFG;
                ConfigSettingAccess cCFGA;
                int i;
                cCFGA = new ConfigSettingAccess(this.m_pMaHost, this.m_sLoginString);
                string sSQL = MxSearchString.MakeAND(
                                  MxSearchString.MakeEQ(StringLookup.GetString(57196), mx.DATA_LIB_ID),
                                  MxSearchString.MakeLIKE(StringLookup.GetString(7704), StringLookup.GetString(72864)));
                ConfigSettingList cCFGSettings = cCFGA.ReadList(sSQL, 0);
                if (cCFGSettings.Count > 0) // then there are some settings for field names, so will update them, just in case they happen to have changed.
                {
                    IEnumerator enmCFGS = cCFGSettings.GetEnumerator();
                    using (enmCFGS as IDisposable)
                    {
                        while (enmCFGS.MoveNext())
                        {
                            cCFG = enmCFGS.Current as ConfigSetting;
                            AbDuplicateCheckingRule.AbDupCheckList cList = null;
                            if (cCFG.KeyCode.m_sValue.EndsWith(mx.AB_DUP_CHECK_FIELD_CFG_SEQUENCE1_SUFFIX))
                            {
                                cList = rule.DuplicateCheckList1;
                            }
                            else if (cCFG.KeyCode.m_sValue.EndsWith(mx.AB_DUP_CHECK_FIELD_CFG_SEQUENCE2_SUFFIX))
                            {
                                cList = rule.DuplicateCheckList2;
                            }
                            else if (cCFG.KeyCode.m_sValue.EndsWith(mx.AB_DUP_CHECK_FIELD_CFG_SEQUENCE3_SUFFIX))
                            {
                                cList = rule.DuplicateCheckList3;
                            }

                            if (cList != null)
                            {
                                cCFG.StringValue.Value = cList.ToString();
                                cCFGA.Update(cCFG);
                            }
                        }
                    }
                }
                else // subkeycodes are missing for some reason, so write new settings records
                {
                    for (i = 1; i <= 3; i++)
                    {
                        cCFG = new ConfigSetting();
                        cCFG.ApplicationCode.Value = mx.DATA_LIB_ID;
                        cCFG.TaskCode.Value = mx.DATA_LIB_ID;
                        // These key codes must end with the SEQUENCE1 to SEQUENCE3 suffixes and
                        // match the LIKE pattern used for reading, or ReadDuplicateCheckingRule
                        // will not load them back. DuplicateCheckLists is zero-based, hence i - 1.
                        cCFG.KeyCode.Value = mx.AB_DUP_CHECK_FIELD_CFG_KEYCODE_BASE + i.ToString();
                        cCFG.SubKeyCode.Value = mx.AB_DUP_CHECK_FIELD_CFG_KEYCODE_BASE + i.ToString();
                        cCFG.StringValue.Value = rule.DuplicateCheckLists[i - 1].ToString();
                        cCFGA.Insert(cCFG);
                    }
                }
            }
        }
        #endregion

        #region Photos
        /// <summary>
        /// Indicates whether there is currently a photo associated with the db record indicated by the abEntryKey.
        /// </summary>
        public bool AbEntryHasPhoto(string abEntryKey)
        {
            bool hasPhoto = false;
            MxKey key = new MxKey(abEntryKey);
            // Company, individual, contact and query group node keys are accepted. Any other type
            // throws before the database is touched.
            if (!key.IsForObject(mx.OBJ_COMPANY) && !key.IsForObject(mx.OBJ_INDIVIDUAL)
              && !key.IsForObject(mx.OBJ_CONTACT) && !key.IsForObject(mx.OBJ_ABQUERYGROUPNODE))
            {
                throw new MxKeyTypeException(abEntryKey);
            }
            BridaTix.ILetters vLET = this.m_pMaHost.CreateObject(mx.ACCESS_LIB_ID + mx.LETTERS_ACCE, this.m_sLoginString) as BridaTix.ILetters;
            try
            {
                vLET.Clear();
                // Only existence is needed, so the blob column is not fetched.
                vLET.SkipBlobs = true;
                vLET.Client_Id = key.Value1;
                vLET.Contact_Number = Convert.ToInt32(key.Value2);
                // All four photo methods select by table id 14 with the entry's client id and
                // contact number. They must stay in step.
                vLET.Table_Id = 14;
                if (vLET.Select(1))
                {
                    hasPhoto = true;
                    vLET.EndSelect();
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // Only COM errors are rewrapped, carrying the full text of the original exception.
                // Other exceptions pass through unchanged.
                throw new MxMaAccessComException(e.ToString());
            }
            MxAccess.ReleaseComObject(vLET);
            return hasPhoto;
        }

        /// <summary>
        /// Returns an Image containing a copy of the photo attached to the db address book record indicated by abEntryKey.
        /// </summary>
        public System.Drawing.Image ReadAbEntryPhoto(string abEntryKey)
        {
            MxKey key = new MxKey(abEntryKey);
            if (!key.IsForObject(mx.OBJ_COMPANY) && !key.IsForObject(mx.OBJ_INDIVIDUAL)
              && !key.IsForObject(mx.OBJ_CONTACT) && !key.IsForObject(mx.OBJ_ABQUERYGROUPNODE))
            {
                throw new MxKeyTypeException(abEntryKey);
            }
            BridaTix.ILetters vLET = this.m_pMaHost.CreateObject(mx.ACCESS_LIB_ID + mx.LETTERS_ACCE, this.m_sLoginString) as BridaTix.ILetters;
            System.Drawing.Image photo = null;
            try
            {
                vLET.Clear();
                vLET.SkipBlobs = false;
                vLET.Client_Id = key.Value1;
                vLET.Contact_Number = Convert.ToInt32(key.Value2);
                vLET.Table_Id = 14;
                // With no photo row, null is returned.
                if (vLET.Select(1))
                {
                    // Image.FromStream needs its stream to stay open for as long as the image is
                    // used, so the MemoryStream is left undisposed and goes with the returned
                    // image.
                    photo = System.Drawing.Image.FromStream(new MemoryStream((byte[])vLET.TextCol));
                    vLET.EndSelect();
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
            MxAccess.ReleaseComObject(vLET);
            return photo;
        }

        public void UpdateAbEntryPhoto(string abEntryKey, System.Drawing.Image photo)
        {
            // A null photo removes any stored photo instead of writing one.
            if (photo != null)
            {
                MxKey key = new MxKey(abEntryKey);
                if (!key.IsForObject(mx.OBJ_COMPANY) && !key.IsForObject(mx.OBJ_INDIVIDUAL)
                  && !key.IsForObject(mx.OBJ_CONTACT) && !key.IsForObject(mx.OBJ_ABQUERYGROUPNODE))
                {
                    throw new MxKeyTypeException(abEntryKey);
                }
                BridaTix.ILetters vLET = this.m_pMaHost.CreateObject(mx.ACCESS_LIB_ID + mx.LETTERS_ACCE, this.m_sLoginString) as BridaTix.ILetters;
                try
                {
                    System.IO.MemoryStream ms = new MemoryStream();
                    // The photo is always re-encoded as JPEG, matching the image/jpeg type stored
                    // on insert.
                    photo.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

                    vLET.Clear();
                    vLET.SkipBlobs = false;
                    vLET.Client_Id = key.Value1;
                    vLET.Contact_Number = Convert.ToInt32(key.Value2);
                    vLET.Table_Id = 14;
                    // An existing photo row is overwritten in place. Otherwise a new row is
                    // inserted with a description, MIME type and entity type, which the update
                    // path leaves as stored.
                    if (vLET.Select(1))
                    {
                        vLET.TextCol = ms.ToArray();
                        // Doc_Size is the encoded length in bytes. Convert.ToInt32 throws
                        // OverflowException above int.MaxValue.
                        vLET.Doc_Size = Convert.ToInt32(ms.Length);
                        vLET.Update();
                        vLET.EndSelect();
                    }
                    else
                    {
                        vLET.Client_Id = key.Value1;
                        vLET.Contact_Number = Convert.ToInt32(key.Value2);
                        vLET.Table_Id = 14;
                        vLET.TextCol = ms.ToArray();
                        vLET.Doc_Size = Convert.ToInt32(ms.Length);
                        vLET.Description = "ENTRY_PHOTO";
                        vLET.Ole_Doc_Type = "image/jpeg";
                        vLET.Entity_Type = 1;
                        vLET.Insert();
                    }
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    throw new MxMaAccessComException(e.ToString());
                }
                MxAccess.ReleaseComObject(vLET);
            }
            else
            {
                DeleteAbEntryPhoto(abEntryKey);
            }
        }

        public void DeleteAbEntryPhoto(string abEntryKey)
        {
            MxKey key = new MxKey(abEntryKey);
            if (!key.IsForObject(mx.OBJ_COMPANY) && !key.IsForObject(mx.OBJ_INDIVIDUAL)
              && !key.IsForObject(mx.OBJ_CONTACT) && !key.IsForObject(mx.OBJ_ABQUERYGROUPNODE))
            {
                throw new MxKeyTypeException(abEntryKey);
            }
            BridaTix.ILetters vLET = this.m_pMaHost.CreateObject(mx.ACCESS_LIB_ID + mx.LETTERS_ACCE, this.m_sLoginString) as BridaTix.ILetters;
            try
            {
                vLET.Clear();
                vLET.SkipBlobs = false;
                vLET.Client_Id = key.Value1;
                vLET.Contact_Number = Convert.ToInt32(key.Value2);
                vLET.Table_Id = 14;
                // Select(0) walks every matching row, so duplicate photo rows are all deleted. No
                // row at all is not an error.
                if (vLET.Select(0))
                {
                    do
                    {
                        vLET.Delete();
                    } while (vLET.GetNext());
                    vLET.EndSelect();
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
            MxAccess.ReleaseComObject(vLET);
        }
        #endregion

        public void UpdateLastContactDate(string abEntryKey, bool bUpdateParent, string sDate)
        {
            DetailFieldAccess vDET = new DetailFieldAccess(this.m_pMaHost, this.m_sLoginString);
            // false replaces the stored date only when sDate is later, so an older date never
            // moves the last contact back.
            SetContactDateField(abEntryKey, bUpdateParent, vDET, sDate, false);
        }

        /// <summary>
        /// Uses the current date as the last contact date in the AB record.
        /// </summary>
        /// <param name="abEntryKey"> The unique key in *ENTRY_KEY* format that identifies the company or individual record to update.
        /// </param>
        /// <param name="bUpdateParent"> If true, and the record identified by abEntryKey is a contact record, its 
        /// parent company or individual record will also have its Last Contact Date updated.
        /// </param>
        public void UpdateLastContactDate(string abEntryKey, bool bUpdateParent)
        {
            // Time of day is dropped and the invariant culture is used, so the string has the
            // stored format whatever the user's locale.
            System.DateTime dtCurrent = GetCurrentDateTime();
            System.DateTime dt = new System.DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day);
            string sDate = dt.ToString(MxDateTime.MxDatePattern, System.Globalization.DateTimeFormatInfo.InvariantInfo);

            DetailFieldAccess vDET = new DetailFieldAccess(this.m_pMaHost, this.m_sLoginString);
            // true forces the write even when the stored date is later than today.
            SetContactDateField(abEntryKey, bUpdateParent, vDET, sDate, true);
        }

        // private helper method
        private void SetContactDateField(string abEntryKey, bool bUpdateParent, DetailFieldAccess vDET, string sDate, bool bAlwaysUpdateDate)
        {
            MxKey key = new MxKey(abEntryKey);
            if (!key.IsForObject(mx.OBJ_COMPANY) && !key.IsForObject(mx.OBJ_INDIVIDUAL)
              && !key.IsForObject(mx.OBJ_CONTACT) && !key.IsForObject(mx.OBJ_ABQUERYGROUPNODE))
            {
                throw new MxKeyTypeException(abEntryKey);
            }

            try
            {
                // The field at index 0 is taken as Last Contact. An empty list means the record
                // has no such field yet, and one is inserted below.
                MxFieldList cFields = vDET.ReadUdfValues(abEntryKey, 60059, false, null);

                if (cFields.Count > 0)
                {
                    MxDateTime cDate = cFields[0] as MxDateTime; // assumes Last Contact field is the first field in the core section.
                    // The later-date test compares strings, so it follows date order only while
                    // MxDatePattern puts year before month before day. With bAlwaysUpdateDate
                    // true, any differing date overwrites the stored one, even an earlier one.
                    if (cDate.DateValue != sDate && (bAlwaysUpdateDate || string.Compare(sDate, cDate.DateValue) > 0))
                    {
                        // replace the old Last Contact Date with sDate
                        cDate.DateValue = sDate;
                        vDET.Update(cDate, abEntryKey);
                    }
                }
                else
                {
                    // Last Contact Date field record is missing and needs to be created
                    MxDateTime cNewDate = new MxDateTime("", "", true, true);
                    cNewDate.m_iOptionListId = 60059;
                    cNewDate.m_iOptionListVariable = 256;
                    cNewDate.m_bNoYear = false;
                    cNewDate.m_bModifiable = true;  // i.e. allowed to set explicitly.
                    cNewDate.DateValue = sDate;
                    string s = "";
                    vDET.Insert(cNewDate, abEntryKey, true, ref s, false);
                }

                string sClientId = key.Value1.ToString();
                int nContactNumber = Convert.ToInt32(key.Value2.ToString());
                // Contact number 0 is the parent company or individual. For a contact with
                // bUpdateParent, the same date also goes to the record with the same client id and
                // contact number 0. The recursive call passes false, so it stops after one level.
                if (nContactNumber != 0 && bUpdateParent)
                {
                    string sCompanyKey = AbEntry.ToAbEntryKey(sClientId, 0);
                    SetContactDateField(sCompanyKey, false, vDET, sDate, bAlwaysUpdateDate);
                }
            }
            catch (Exception)
            {
                // NO OP
            }
        }

        /// <summary>
        /// Automatically creates an individual record based on the field values in a contact record. If the cntId
        /// identifies a contact record, a new individual record is created from the values in the data fields of that record.
        /// </summary>
        /// <param name="cntId"> The client id of the contact record to be copied.
        /// </param>
        /// <param name="cntNumber"> The contact number of the contact to be copied.
        /// </param>
        /// <param name="indId"> This is an output from this method. The id of the newly-created individual record is set in indId.
        /// </param>
        /// <param name="usingAddr"> 
        /// If true, address info is copied from the address fields in the contact, or, if the contact has an assigned address, from that address.
        /// </param>
        public bool CreateIndividualRecordFromContact(string cntId, int cntNumber, ref string indId, bool usingAddr)
        {
            string sFirm = null, sLine1 = null, sLine2 = null, sCity = null;
            string sState = null, sCountry = null, sZip = null;
            double dLongitude = 0.0, dLatitude = 0.0;

            // ... first read from aux info out of the original contact
            this.m_MaAcctObject.Clear();
            this.m_MaAcctObject.Client_Id = cntId;
            this.m_MaAcctObject.Contact_Number = cntNumber;

            if (this.m_MaAcctObject.Select(1))
            {
                // The firm is the contact's Name on a company-type row and its Firm on an
                // individual-type row. For any other record type it stays null.
                if (String.Compare(this.m_MaAcctObject.Record_Type, mx.RECORD_TYPE_COMPANY) == 0)
                {
                    sFirm = this.m_MaAcctObject.Name;
                }
                else if (String.Compare(this.m_MaAcctObject.Record_Type, mx.RECORD_TYPE_INDIVIDUAL) == 0)
                {
                    sFirm = this.m_MaAcctObject.Firm;
                }
                if (usingAddr)
                {
                    sLine1 = this.m_MaAcctObject.Address_Line_1;
                    sLine2 = this.m_MaAcctObject.Address_Line_2;
                    sCity = this.m_MaAcctObject.City;
                    sState = this.m_MaAcctObject.State_Province;
                    sCountry = this.m_MaAcctObject.Country;
                    sZip = this.m_MaAcctObject.Zip_Code;
                    dLatitude = this.m_MaAcctObject.Latitude;
                    dLongitude = this.m_MaAcctObject.Longitude;
                    this.m_MaAcctObject.Clear();
                    this.m_MaAcctObject.Client_Id = cntId;
                    this.m_MaAcctObject.Contact_Number = cntNumber;
                    m_MaAcctObject.Select(1);
                    // A nonzero Address_Id names another row of the same client whose contact
                    // number is that id. Its address replaces the contact's own.
                    if (m_MaAcctObject.Address_Id != 0)
                    {
                        int assignedAddress = m_MaAcctObject.Address_Id;
                        this.m_MaAcctObject.Clear();
                        this.m_MaAcctObject.Client_Id = cntId;
                        this.m_MaAcctObject.Contact_Number = assignedAddress;
                        this.m_MaAcctObject.Select(1);
                        sLine1 = this.m_MaAcctObject.Address_Line_1;
                        sLine2 = this.m_MaAcctObject.Address_Line_2;
                        sCity = this.m_MaAcctObject.City;
                        sState = this.m_MaAcctObject.State_Province;
                        sCountry = this.m_MaAcctObject.Country;
                        sZip = this.m_MaAcctObject.Zip_Code;
                        dLatitude = this.m_MaAcctObject.Latitude;
                        dLongitude = this.m_MaAcctObject.Longitude;
                    }
                }
            }

            // The contact is read again, so every field not reset below is copied from it into the
            // new individual.
            this.m_MaAcctObject.Clear();
            this.m_MaAcctObject.Client_Id = cntId;
            this.m_MaAcctObject.Contact_Number = cntNumber;
            if (this.m_MaAcctObject.Select(1))
            {
                // The contact's group id and sequence are kept before being reset. They are the
                // source of the row-level rights copied below.
                int parentCompanyGrpId = this.m_MaAcctObject.Data_Machine_Id;
                int parentCompanyGrpSeq = this.m_MaAcctObject.Sequence_Number;

                // insert the new individual record
                this.m_MaAcctObject.Client_Id = "";
                // An empty client id and contact number 0 let Insert assign a new individual key.
                this.m_MaAcctObject.Contact_Number = 0;
                this.m_MaAcctObject.Name_Type = mx.NAME_TYPE_UNKNOWN;
                this.m_MaAcctObject.Record_Type = mx.RECORD_TYPE_INDIVIDUAL;
                this.m_MaAcctObject.Firm = sFirm;
                this.m_MaAcctObject.Address_Id = 0;
                this.m_MaAcctObject.Address_Line_1 = sLine1;
                this.m_MaAcctObject.Address_Line_2 = sLine2;
                this.m_MaAcctObject.City = sCity;
                this.m_MaAcctObject.State_Province = sState;
                this.m_MaAcctObject.Country = sCountry;
                this.m_MaAcctObject.Zip_Code = sZip;
                this.m_MaAcctObject.Latitude = dLatitude;
                this.m_MaAcctObject.Longitude = dLongitude;

                // Territory and assignment are not carried over.
                this.m_MaAcctObject.Territory_Status = 0;
                this.m_MaAcctObject.Territory_Id = 0;
                this.m_MaAcctObject.Assigned_To = "";
                this.m_MaAcctObject.Data_Machine_Id = 0; // reset "foreign keys" so we don't violate any integrity constraints
                this.m_MaAcctObject.Sequence_Number = 0;

                if (this.m_MaAcctObject.Insert())
                {
                    // After Insert, the account holds the new row's client id, data machine id and
                    // sequence number.
                    indId = this.m_MaAcctObject.Client_Id;
                    int childGroupId = this.m_MaAcctObject.Data_Machine_Id;
                    int childGroupSeq = this.m_MaAcctObject.Sequence_Number;
                    IRowLevelRights vRower = this.m_pMaHost.CreateObject(mx.ACCESS_LIB_ID + mx.ROWLEVELRIGHTS_ACCE, this.m_sLoginString) as IRowLevelRights;
                    CopyOfSpecialRecordRankStatus(parentCompanyGrpId, parentCompanyGrpSeq, childGroupId, childGroupSeq, vRower, false);
                    MxAccess.ReleaseComObject(vRower);
                    return true; // individual record created
                }
            }
            // Returned when the contact cannot be read or the insert fails. indId is then
            // unchanged.
            return false; // failed to create individual record from contact.
        }


        public bool CreateCompanyContactRecordFromIndividual(string indId, ref string newEntryId, ref int newCntNumber)
        {
            bool isSuccessful = false;

            IRowLevelRights vPuggy = this.m_pMaHost.CreateObject(mx.ACCESS_LIB_ID + mx.ROWLEVELRIGHTS_ACCE, this.m_sLoginString) as IRowLevelRights;
            int parentIndividualGrpId = 0;
            int parentIndividualGrpSeq = 0;

            // read from aux info out of the original individual
            this.m_MaAcctObject.Clear();
            this.m_MaAcctObject.Client_Id = indId;
            this.m_MaAcctObject.Contact_Number = 0;

            if (this.m_MaAcctObject.Select(1))
            {
                parentIndividualGrpId = this.m_MaAcctObject.Data_Machine_Id;    // ... get the data machine id and seq number
                parentIndividualGrpSeq = this.m_MaAcctObject.Sequence_Number;

                string firmName = this.m_MaAcctObject.Firm;
                // With no firm, the company is named after the person: first name A and last name
                // B give "A B". Trim drops the space when either part is empty.
                if (string.IsNullOrEmpty(firmName))
                    firmName = (this.m_MaAcctObject.First_Name + " " + this.m_MaAcctObject.Name).Trim();

                // ... create a company record for this individual's firm
                this.m_MaAcctObject.Client_Id = "";     // do not specify, so it auto-gens
                this.m_MaAcctObject.Record_Type = mx.RECORD_TYPE_COMPANY;
                this.m_MaAcctObject.Name_Type = mx.NAME_TYPE_COMPANY;
                // ... put the firm name in the name field and clear the other name fields.
                this.m_MaAcctObject.Mr_Ms = "";    // salut
                this.m_MaAcctObject.First_Name = ""; // fst_name
                this.m_MaAcctObject.Name = firmName; // last_name
                this.m_MaAcctObject.Initial = ""; // ini
                this.m_MaAcctObject.Title = ""; // title
                this.m_MaAcctObject.Department = ""; // department
                this.m_MaAcctObject.Division = ""; // division
                this.m_MaAcctObject.Salutation = ""; // Salutation
                this.m_MaAcctObject.Firm = ""; // FIRM
                if (this.m_MaAcctObject.Insert())
                {
                    newEntryId = this.m_MaAcctObject.Client_Id;
                    int childGroupId = this.m_MaAcctObject.Data_Machine_Id;
                    int childGroupSeq = this.m_MaAcctObject.Sequence_Number;
                    // The individual's rights are copied to the new company.
                    CopyOfSpecialRecordRankStatus(parentIndividualGrpId, parentIndividualGrpSeq, childGroupId, childGroupSeq, vPuggy, false);

                    // copy the individual's addresses to the new company
                    BridaTix.IAddress vADR = this.m_pMaHost.CreateObject(mx.ACCESS_LIB_ID + mx.ADDRESS_ACCE, this.m_sLoginString) as BridaTix.IAddress;
                    vADR.Clear();
                    vADR.Client_Id = indId;
                    // Only address rows that pass the minimum of 6000 on the sequence field are
                    // copied.
                    vADR.SetMinValue(MxSearchLexer.FIELDID_SEQ, 6000, true);
                    if (vADR.Select(0))
                    {
                        do
                        {
                            vADR.Client_Id = newEntryId;
                            // Zeroed so each copy gets new keys under the new company.
                            vADR.Data_Machine_Id = 0;
                            vADR.Sequence_Number = 0;
                            vADR.Insert();
                        }
                        while (vADR.GetNext());

                        vADR.EndSelect();
                    }
                    MxAccess.ReleaseComObject(vADR);
                    // re-read the aux info out of the original individual
                    this.m_MaAcctObject.Clear();
                    this.m_MaAcctObject.Client_Id = indId;
                    this.m_MaAcctObject.Contact_Number = 0;
                    this.m_MaAcctObject.Select(1);
                    // ... create a contact under the new company
                    this.m_MaAcctObject.Client_Id = newEntryId;
                    this.m_MaAcctObject.Record_Type = mx.RECORD_TYPE_CONTACT;
                    this.m_MaAcctObject.Name_Type = mx.NAME_TYPE_UNKNOWN;
                    this.m_MaAcctObject.Territory_Status = 0;
                    this.m_MaAcctObject.Territory_Id = 0;
                    this.m_MaAcctObject.Data_Machine_Id = 0;                     // reset "foreign keys" so we don't violate any integrity constraints
                    this.m_MaAcctObject.Sequence_Number = 0;
                    this.m_MaAcctObject.Firm = "";              // also reset the "firm" text value
                    if (this.m_MaAcctObject.Insert())
                    {
                        isSuccessful = true;
                        newCntNumber = this.m_MaAcctObject.Contact_Number;
                        int childContactGroupDataMachnId = this.m_MaAcctObject.Data_Machine_Id;
                        int childContactGroupSeqNumber = this.m_MaAcctObject.Sequence_Number;

                        CopyOfSpecialRecordRankStatus(parentIndividualGrpId,
                                                        parentIndividualGrpSeq,
                                                        childContactGroupDataMachnId,
                                                        childContactGroupSeqNumber,
                                                        vPuggy,
                                                        false
                        );
                    }
                    else isSuccessful = false;
                }
            } // end if( this.account.Select(1) )
            // If the contact insert fails, newEntryId already holds the new company's id, because
            // it is set before that insert.
            MxAccess.ReleaseComObject(vPuggy);

            return isSuccessful;
        }

        public bool CreateContactRecordFromIndividual(string indId, string compId, ref int newCntNumber)
        {
            bool isSuccessful = false;

            IRowLevelRights vPuggy = this.m_pMaHost.CreateObject(mx.ACCESS_LIB_ID + mx.ROWLEVELRIGHTS_ACCE, this.m_sLoginString) as IRowLevelRights;
            // These are passed on only when the individual was found.
            int parentIndividualGrpId = -1;
            int parentIndividualGrpSeq = -1;


            // read from aux info out of the original individual
            this.m_MaAcctObject.Clear();
            this.m_MaAcctObject.Client_Id = indId;
            this.m_MaAcctObject.Contact_Number = 0;

            string firmName = "";
            bool queryRec = true;
            if (m_MaAcctObject.Select(1))
            {
                parentIndividualGrpId = m_MaAcctObject.Data_Machine_Id;    // ... get the data machine id and seq number
                parentIndividualGrpSeq = m_MaAcctObject.Sequence_Number;
                firmName = m_MaAcctObject.Firm;
            }
            else
            {
                // The insert below is still attempted. The method then returns false and copies no
                // rights, even if a contact row was created.
                queryRec = false;
            }

            // ... create a copy of that individual as a contact of this company
            m_MaAcctObject.Clear();
            m_MaAcctObject.Client_Id = indId;
            m_MaAcctObject.Contact_Number = 0;
            m_MaAcctObject.Select(1);
            m_MaAcctObject.Client_Id = compId;      // set that value now.
            m_MaAcctObject.Record_Type = mx.RECORD_TYPE_CONTACT;
            m_MaAcctObject.Name_Type = mx.NAME_TYPE_UNKNOWN;
            m_MaAcctObject.Territory_Status = 0;
            m_MaAcctObject.Territory_Id = 0;
            m_MaAcctObject.Data_Machine_Id = 0;     // reset "foreign keys" so we don't violate any integrity constraints
            m_MaAcctObject.Sequence_Number = 0;
            // Firm is the individual's firm, or "" if the individual was not found.
            m_MaAcctObject.Firm = firmName;         // set firm
            if (this.m_MaAcctObject.Insert())
            {
                newCntNumber = m_MaAcctObject.Contact_Number;
                int childGroupId = this.m_MaAcctObject.Data_Machine_Id;
                int childGroupSeq = this.m_MaAcctObject.Sequence_Number;

                if (queryRec)
                    CopyOfSpecialRecordRankStatus(parentIndividualGrpId,
                                    parentIndividualGrpSeq,
                                    childGroupId,
                                    childGroupSeq,
                                    vPuggy,
                                    false);
                isSuccessful = queryRec;
            }
            else isSuccessful = false;
            MxAccess.ReleaseComObject(vPuggy);

            return isSuccessful;
        }
        /// <summary>
        /// The type ids, as text, of the user-defined fields of the address book, so a compound
        /// search string can tell the address-book conditions from those of other objects.
        /// </summary>
        private ArrayList ReadUdfTypeIdsFromAllMappedAddressBooks()
        {
            ArrayList typeIds = new ArrayList();
            UdfAccess udfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
            foreach (UdfDefinition definition in udfAccess.ReadUdfDefinitionList(new AbEntry().Key))
                typeIds.Add(Convert.ToString(definition.m_iTypeId));
            return typeIds;
        }
    } // end class AbEntryAccess
}
