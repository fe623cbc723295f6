using System;
using System.Resources;
using BridaTix;
using Valraria;
using Valraria.Data;

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for User.  Contains MemberId of user
    /// </summary>
    public partial class User : AppMember
    {
#if false // older copy of User.Load(IUsers); User.cs holds the fuller one
        //---------------------------------------------------------------------
        //  User.Load
        //---------------------------------------------------------------------
        internal bool Load(IUsers maUsers)
        {
            // UserId must be set before UpdateKey runs at the end of this method.
            UserId.m_sValue				= maUsers.User_Id;
            Details.Load(maUsers);
            Rights.Load(maUsers);
            Logging.Load(maUsers);
            Calendar.Load(maUsers);
            Pegboard.Load(maUsers);
            Email.Load(maUsers);

            // The key is rebuilt after UserId has been read, so that it matches the loaded id.
            SetupKeyFromMember();
            return true;
        }
#endif


		//---------------------------------------------------------------------------
		//  User.Save
		//
		//
		//---------------------------------------------------------------------------
		internal virtual bool Save (IUserDetails maUserDetails, bool bAddingNew, ref bool bDataSaveRequired)
		{
            // The flag is reset at the start, so it reflects only the fields compared in this
            // call.
            bDataSaveRequired = false;
            // An empty id blocks the save, just as it does in the IUsers overload. No details are
            // written for a user without an id.
            if (UserId.m_sValue.Length <= 0)
            {
                return false;
            }

			if (FieldPublicEqual(maUserDetails.User_Id, UserId.m_sValue, ref bDataSaveRequired)) 
            {
				maUserDetails.User_Id = UserId.m_sValue;
			}
    
			// This overload writes the id, the details, the alternate display name and the
			// read-access level. The logging, calendar, pegboard and email settings are saved only
			// through the IUsers overload.
			Details.Save (maUserDetails, ref bDataSaveRequired);

			if (FieldPublicEqual(maUserDetails.Display_Name, AlternateDisplayName.m_sValue, ref bDataSaveRequired))
			{
				maUserDetails.Display_Name = AlternateDisplayName.m_sValue;
			}

			if (FieldPublicEqual(maUserDetails.User_ReadAccess, Rights.ReadAccess.m_iValue, ref bDataSaveRequired))
			{
				maUserDetails.User_ReadAccess = Rights.ReadAccess.m_iValue;
			}
			return true;
		}


		//---------------------------------------------------------------------
		//  User.Save
		//
		//
		//---------------------------------------------------------------------
		internal virtual bool Save (IUsers maUsers, bool bAddingNew, ref bool bDataSaveRequired)
		{
            // The flag is reset here, so it only reports changes found during this call. Each
            // FieldPublicEqual and sub-object Save below may set it to true.
            bDataSaveRequired = false;
            // A user with an empty id is never written. The caller gets false and the flag stays
            // false.
            if (UserId.m_sValue.Length <= 0)
            {
                return false;
            }


            if (bAddingNew)
            {
                // Login names are only checked when a new user is added. An existing record is
                // saved with whatever characters its id already has.
                char []acInitialChar = UserId.m_sValue.ToCharArray ();
                // An empty id has already returned false above, so index 0 always exists here. A
                // name must start with a letter; for example "7smith" is rejected before the
                // per-character loop runs.
                if (!(char.IsLetter(acInitialChar [0])))
                {
                    throw new MxSupportedCharactersException("8014-VLOGIN-INITIAL");
                }

                // Every character, including the first, must be a letter, a digit, '#', '$' or
                // '_'. So "j_smith#2" passes and "j.smith" throws. char.IsLetter and char.IsDigit
                // accept any Unicode letter or decimal digit, not only ASCII.
                for(int iCharIndex = 0; iCharIndex < acInitialChar.Length; iCharIndex++)
                {
                    char cThisChar = acInitialChar[iCharIndex];
                    if((!(char.IsLetter(cThisChar)))&&
                        (!(char.IsDigit(cThisChar)))&&
                        cThisChar!='#'&&
                        cThisChar!='$'&&
                        cThisChar!='_'
                        )
                    {
                        throw new MxSupportedCharactersException("8015-VLOGIN-REQUIRE");
                    }
                }
	        }   // end of if (bAddingNew)

			// The id is compared and written before the sub-objects save, so the record carries
			// the user's id when they write their own fields.
			if (FieldPublicEqual(maUsers.User_Id, UserId.m_sValue, ref bDataSaveRequired)) 
            {
				maUsers.User_Id = UserId.m_sValue;
			}
    
			Details.Save (maUsers, ref bDataSaveRequired);
			Rights.Save (maUsers, ref bDataSaveRequired);
			Logging.Save (maUsers, ref bDataSaveRequired);
			Calendar.Save (maUsers, ref bDataSaveRequired);
            Pegboard.Save(maUsers, ref bDataSaveRequired);
            Email.Save (maUsers, ref bDataSaveRequired);
            // HiddenFields.Save is the only save here that takes no change flag. Whatever it
            // writes does not affect bDataSaveRequired.
            DefaultColumnSetups.Save(maUsers, ref bDataSaveRequired);
            HiddenFields.Save(maUsers);

			return true;
		}

        /// <summary>
        /// Returns false when f_iValue - 1 equals any of the first seven settings, and true
        /// otherwise. The value is shifted down by one before comparing, so f_iValue 3 matches a
        /// setting of 2. f_iSetting8 is not part of the comparison.
        /// </summary>
        private static bool havePreferences(int f_iValue, int f_iSetting1
                                            , int f_iSetting2
                                            , int f_iSetting3
                                            , int f_iSetting4
                                            , int f_iSetting5
                                            , int f_iSetting6
                                            , int f_iSetting7
                                            , int f_iSetting8)
        {
            int iSettingIndex = f_iValue - 1;
            if (iSettingIndex == f_iSetting1 || iSettingIndex == f_iSetting2 || iSettingIndex == f_iSetting3 || iSettingIndex == f_iSetting4
                                || iSettingIndex == f_iSetting5 || iSettingIndex == f_iSetting6
                                || iSettingIndex == f_iSetting7)
                return false;
            return true;
        }


        /// <summary>Gets a constant for the UTC offset null value.</summary>
        /// <returns>The integer value.</returns>
        public static int UtcOffsetNullValue
        {
            get
            {
                // -100 is a sentinel for an unset UTC offset. Offsets that are actually in use
                // never reach this value, so a comparison against it cannot be mistaken for a real
                // offset.
                return -100;
            }
        }






        /// <summary>Gets an instance key for user "All".</summary>
        public static string UserAllKey
        {
            get
            { 
                MxKey mxKey = new MxKey(); 
                mxKey.ObjectName = KEY_OBJECT_NAME_USER; 
                mxKey.Value = USER_ID_ALL; 
                return mxKey.ToString(); 
            } 
        }

        /// <summary>Gets an instance key for user "None".</summary>
        public static string UserNoneKey
        { 
            get
            { 
                MxKey mxKey = new MxKey(); 
                mxKey.ObjectName = KEY_OBJECT_NAME_USER; 
                // The "None" key is a user key with an empty value. It differs from UserAllKey
                // only in that value.
                mxKey.Value = ""; 
                return mxKey.ToString(); 
            } 
        }


        /// <summary>
        /// The key always takes its value from UserId, so it must be rebuilt whenever UserId
        /// changes. Load and ResetKey both do this as their last step.
        /// </summary>
        internal void UpdateKey ()
        {
            m_key.ObjectName = KEY_OBJECT_NAME_USER;
            m_key.Value = UserId.ToString();
        }


        //---------------------------------------------------------------------
        //  User.SetupMemberFromKey
        //---------------------------------------------------------------------   
        internal void SetupMemberFromKey (ref IUserDetails f_iud)
        {
            SetupMemberFromKey (ref f_iud, m_key.ToString());
        }

   
        internal void SetupMemberFromKey (ref IUsers f_iu)
        {
            SetupMemberFromKey (ref f_iu, m_key.ToString());
        }


        /// <summary>
        /// The key is checked first. A key for any object other than a user throws
        /// MxKeyTypeException, and the record is left untouched.
        /// </summary>
        internal static void SetupMemberFromKey (ref IUserDetails f_iud, string f_sKey)
        {
            MxKey mxKey = new MxKey (f_sKey);


            if (!mxKey.IsForObject(KEY_OBJECT_NAME_USER))
            {
                throw new MxKeyTypeException (f_sKey);
            }

            f_iud.User_Id = mxKey.Value;
        }


        /// <summary>
        /// Same check as the IUserDetails overload. Only user keys are accepted, and anything else
        /// throws before User_Id is written.
        /// </summary>
        internal static void SetupMemberFromKey (ref IUsers f_iu, string f_sKey)
        {
            MxKey mxKey = new MxKey (f_sKey);


            if (!mxKey.IsForObject(KEY_OBJECT_NAME_USER))
            {
                throw new MxKeyTypeException (f_sKey);
            }

            f_iu.User_Id = mxKey.Value;
        }


        /// <summary>Sets the record up from a key.</summary>
        /// <param name="sKey">The key to setup from.</param>
        public override void ResetKey(string sKey)
        {
            MxKey xKey = new MxKey (sKey);
            if (!xKey.IsForObject(KEY_OBJECT_NAME_USER))
            {
                throw new MxKeyTypeException (sKey);
            }

            UserId.m_sValue = xKey.Value;

            // The stored key is rebuilt from the new UserId rather than kept as the string that
            // was passed in.
            UpdateKey ();
        }


        /// <summary>Converts UserId to user key</summary>
        public static string GetUserKeyFromId(string userId)
        {
            MxKey mxKey = new MxKey();
            mxKey.ObjectName = KEY_OBJECT_NAME_USER;
            mxKey.Value = userId.ToString();
            return mxKey.ToString();
        }

        /// <summary>Converts user key to UserId</summary>
        public static string GetUserIdFromKey(string userKey)
        {
            MxKey key = new MxKey(userKey);
            return key.Value;
        }

        // These forward to GetUserIdFromKey and GetUserKeyFromId.
        internal static string KeyToId(string userKey) { return GetUserIdFromKey(userKey); }
        internal static string ParseKey(string userKey) { return GetUserIdFromKey(userKey); }
        internal static string ISGetUserIdFromName(string userKey) { return GetUserIdFromKey(userKey); }
        internal static string MakeKey(string userId) { return GetUserKeyFromId(userId); }
        internal static string CreateRecordKey(string userId) { return GetUserKeyFromId(userId); }
        // A stored user id kept as a user key, as the other records keep Creator (the display name
        // is made from the key with GetDisplayName).
        internal static string Name(string userId) { return GetUserKeyFromId(userId); }
        internal static string ReplaceUserIdWithFriendlyName(string userId) { return GetUserKeyFromId(userId); }

        /// <summary>
        /// A user id as the connection reports it (GetLoggedInUserId upper-cases it): the value of a
        /// user key, or the id itself, trimmed and upper-cased; null gives "".
        /// </summary>
        internal static string ParseUserId(string userIdOrKey)
        {
            if (string.IsNullOrEmpty(userIdOrKey))
                return "";
            MxKey mxKey = new MxKey(userIdOrKey);
            string userId = mxKey.IsForObject(KEY_OBJECT_NAME_USER) ? mxKey.Value : userIdOrKey;
            return userId.Trim().ToUpper();
        }
        internal static string GetUserCodeForOwnerComparisonAndChecking(string userId) { return ParseUserId(userId); }

        /// <summary>The id of the account manager (row owner) rights read: a user key gives its id, an id stays.</summary>
        internal static string FixUserIdForGetMAR(string userIdOrKey)
        {
            if (string.IsNullOrEmpty(userIdOrKey))
                return "";
            MxKey mxKey = new MxKey(userIdOrKey);
            return mxKey.IsForObject(KEY_OBJECT_NAME_USER) ? mxKey.Value : userIdOrKey;
        }
        /// <summary>An owner id read from the account manager rights, as the user key the entries hold.</summary>
        internal static string FixUserIdFromGetMAR(string userId) { return GetUserKeyFromId(userId); }

        /// <summary>Converts key to manager name</summary>
        internal static string GetManagerFromReportToKey(string reportToKey)
        {
            string sReportToName = "";

            if (0 < reportToKey.Length)
            {
                using (MxKey MxKey_ManagerKey = new MxKey())
                {
                    MxKey_ManagerKey.Value = reportToKey;
                    if (reportToKey.StartsWith(GROUP_ID_PREFIX))
                    {
                        MxKey_ManagerKey.ObjectName = KEY_OBJECT_NAME_GROUP; 
                    }
                    else
                    {
                        MxKey_ManagerKey.ObjectName = KEY_OBJECT_NAME_USER; 
                    }
                    sReportToName = MxKey_ManagerKey.ToString(); 
                }
            }

            return sReportToName;
        }


        /// <summary>Converts key to user id</summary>
        internal static string GetUserIdFromUserKey(string userKey)
        {
            string sUserId = "";

            if (0 < userKey.Length)
            {
                using (MxKey mxKey = new MxKey(userKey))
                {
                    if (mxKey.IsForObject(KEY_OBJECT_NAME_USER))
                    {
                        sUserId = mxKey.Value;
                    }
                    else if (mxKey.IsForObject(KEY_OBJECT_NAME_GROUP))
                    {
                        sUserId = mxKey.Value;
                    }
                    else
                    {
                        throw new MxKeyTypeException(userKey);
                    }
                }
            }

            return sUserId;
        }

        /// <summary>Packaged version of user id into user key</summary>
        internal static string GetUserKeyFromUserIdAndTypeId(int userId, int typeId)
        {
            string sUserKey = "";
            if (0 < userId)
            {
                using (MxKey mxKey = new MxKey())
                {
                    mxKey.ObjectName = KEY_OBJECT_NAME_MEMBER;
                    mxKey.Value = userId.ToString() + "$$" + typeId.ToString();
                    sUserKey = mxKey.ToString();
                }
            }

            return sUserKey;
        }

        /// <summary>Converts user key to user id</summary>
        internal static int GetUserIdFromFromUserKey(string userKey)
        {
            int iUserId = 0;

            if (0 < userKey.Length)
            {
                using (MxKey mxKey = new MxKey(userKey))
                {
                    if (mxKey.IsForObject(KEY_OBJECT_NAME_MEMBER))
                    {
                        try
                        {
                            iUserId = Convert.ToInt32(mxKey.Value1);
                        }
                        catch
                        {
                            iUserId = 0;
                        }
                    }
                }
            }

            return iUserId;
        }

        /// <summary>Returns the alternate display name as a the string representation of this instance.</summary>
        /// <returns>A string that represents this instance.</returns>
        public override string ToString()
        {
            return AlternateDisplayName.m_sValue;
        }


        // Key object names and ids; a user key and a group key carry MxKey's tags, so that
        // User.GetDisplayName tells them apart.
        internal const string KEY_OBJECT_NAME_USER = MxKey.USER_TAG;
        /// <summary>Codes of the user's key and name properties in the object model (Valraria.Model).</summary>
        public const string Code_Key = "REFID";
        public const string Code_Name = "NAME";
        internal const string KEY_OBJECT_NAME_GROUP = MxKey.GROUP_TAG;
        internal const string KEY_OBJECT_NAME_MEMBER = "KEY_OBJECT_NAME_MEMBER";
        internal const string USER_ID_ALL = "USER_ID_ALL";
        internal const string GROUP_ID_PREFIX = "GROUP_ID_PREFIX";

        /// <summary>The working days the calendar shows: day index (Sunday 0) plus one, as
        /// havePreferences takes it.</summary>
        internal enum preferences : ushort
        {
            SHOWSUNDAY = 1,
            SHOWMONDAY = 2,
            SHOWTUESDAY = 3,
            SHOWWEDNESDAY = 4,
            SHOWTHURSDAY = 5,
            SHOWFRIDAY = 6,
            SHOWSATURDAY = 7,
        }

        /// <summary>A column layout as the users record stores it (null becomes empty).</summary>
        internal static string ToComString(string layout)
        {
            return layout ?? "";
        }

        /// <summary>A stored column layout of the given grid kind, as the grid reads it.</summary>
        internal static string ToGridLayout(string storedLayout, int gridKind)
        {
            return storedLayout ?? "";
        }

        /// <summary>A calendar user list in the ISO-8859-1 form the users record stores.</summary>
        internal static string EncodeToIso(string text)
        {
            var iso = System.Text.Encoding.GetEncoding(28591);
            return iso.GetString(iso.GetBytes(text));
        }

        /// <summary>A stored calendar or hotlist user list, as the calendar settings show it.</summary>
        internal static string TranslateHotlistSymbol(string stored)
        {
            return stored;
        }

        private void ReleaseMembers()
        {
            if (Details != null) Details.Dispose();
            if (Rights != null) Rights.Dispose();
            if (Logging != null) Logging.Dispose();
            if (Calendar != null) Calendar.Dispose();
            if (Pegboard != null) Pegboard.Dispose();
            if (Email != null) Email.Dispose();
            if (DefaultColumnSetups != null) DefaultColumnSetups.Dispose();
        }

        /// <summary>Releases the members of this user.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseMembers();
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



        // ---------------------
        // Class: User.DetailsClass
        [Serializable()]
        public partial class DetailsClass : MxAbObject
        {
            public MxString LastName;
            public MxString MrMs;
            public MxString FirstName;
            public MxString Initial;
            public MxString Position;
            public MxString Salutation;
            public MxString Company;
            public MxString Department;
            public MxString Division;
            public MxString AddressLine1;
            public MxString AddressLine2;
            public MxString City;
            public MxString StateProvince;
            public MxString ZipCode;
            public MxString Country;
            public MxString ReportTo;
            public MxString Phone1;
            public MxString Phone1Extension;
            public MxString Phone2;
            public MxString Phone2Extension;
            public MxString Phone3;
            public MxString Phone3Extension;
            public MxString Phone4;
            public MxString Phone4Extension;
            public MxString EmailAddress;
            public MxString WebSite;

            /// <summary>Constructor.</summary>
            public DetailsClass()
            {
            }   // end of function DetailsClass.Constructor



            /// <summary>Dummy function in case I need to add initialisation codes.</summary>
            private void ResetInternalValues()
            {
            }   // end of function DetailsClass.ResetInternalValues



            /// <summary>Populates the field list array, or clears the fields already created.</summary>
            internal void Reset()
            {
                string sFieldLabel = "";

                if (LastName == null)
                {
                    sFieldLabel = "";
                    // The label is filled in only when populateFieldLabels is set. Otherwise it
                    // stays empty.
                    if(populateFieldLabels)
                    {
                        sFieldLabel = "8482-LABEL-LNAME";
                    }

                    LastName = new MxString(MaxDef.FIELD_LAST_NAME,
                                      sFieldLabel,
                                      0,
                                      60,
                                      true);
                    FieldList.Add(LastName);
                }
                else
                {
                    LastName.m_sValue = "";
                }

                if (MrMs == null)
                {
                    MrMs = new MxString(MaxDef.FIELD_MR_MS,
                        populateFieldLabels?"8501-LABEL-MRMS":"",
                        0,
                        10,
                        true);
                    FieldList.Add(MrMs);
                }
                else
                {
                    MrMs.m_sValue = "";
                }
    
                if (FirstName == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels	)
                    {
                        sFieldLabel = "8478-LABEL-USERFIRSTNAME";
                    }
                    FirstName = new MxString(MaxDef.FIELD_FIRST_NAME,
                                        sFieldLabel,
                                        0,
                                        60,
                                        true);
                    FieldList.Add(FirstName);
                }
                else
                {
                    FirstName.m_sValue = "";
                }

                if (Initial == null)
                {
                    // When labels are enabled, the field name itself is used as the label.
                    Initial = new MxString(MaxDef.FIELD_INIT,
                                            populateFieldLabels?
                                            MaxDef.FIELD_INIT:
                                            "",
                                            0,
                                            1,
                                            true);
                    FieldList.Add(Initial);
                }
                else
                {
                    Initial.m_sValue = "";
                }

                if (Position == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = MaxDef.FIELD_POSITION;
                    }
                    Position = new MxString(MaxDef.FIELD_POSITION,
                                      sFieldLabel,
                                      0,
                                      40,
                                      true);
                    FieldList.Add(Position);
                }
                else
                {
                    Position.m_sValue = "";
                }

                if (Salutation == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = MaxDef.FIELD_SALUTATION;
                    }
                    Salutation = new MxString(MaxDef.FIELD_SALUTATION,
                                        sFieldLabel,
                                        0,
                                        20,
                                        true);
                    FieldList.Add(Salutation);
                }
                else
                {
                    Salutation.m_sValue = "";
                }

                if (Company == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = MaxDef.FIELD_COMPANY;
                    }
                    Company = new MxString(MaxDef.FIELD_COMPANY,
                                      sFieldLabel,
                                      0,
                                      60,
                                      true);
                    FieldList.Add(Company);
                }
                else
                {
                    Company.m_sValue = "";
                }

                if (Department == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = MaxDef.FIELD_DEPARTMENT;
                    }
                    Department = new MxString(MaxDef.FIELD_DEPARTMENT,
                        sFieldLabel,
                        0,
                        60,
                        true);
                    FieldList.Add(Department);
                }
                else
                {
                    Department.m_sValue = "";
                }

                if (Division == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = MaxDef.FIELD_DIVISION;
                    }
                    Division = new MxString(MaxDef.FIELD_DIVISION,
                                      sFieldLabel,
                                      0,
                                      40,
                                      true);
                    FieldList.Add(Division);
                }
                else
                {
                    Division.m_sValue = "";
                }

                if (AddressLine1 == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = "8487-LABEL-ADDRESS1";
                    }
                    AddressLine1 = new MxString(MaxDef.FIELD_ADDRESS1,
                                            sFieldLabel,
                                            0,
                                            60,
                                            true);
                    FieldList.Add(AddressLine1);
                }
                else
                {
                    AddressLine1.m_sValue = "";
                }

                if (AddressLine2 == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = "8483-LABEL-ADDRESS2";
                    }
                    AddressLine2 = new MxString(MaxDef.FIELD_ADDRESS2,
                                        sFieldLabel,
                                        0,
                                        60,
                                        true);
                    FieldList.Add(AddressLine2);
                }
                else
                {
                    AddressLine2.m_sValue = "";
                }

                if (City == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = MaxDef.FIELD_CITY;
                    }
                    City = new MxString(MaxDef.FIELD_CITY,
                                   sFieldLabel,
                                   0,
                                   40,
                                   true);
                    FieldList.Add(City);
                }
                else
                {
                    City.m_sValue = "";
                }

                if (StateProvince == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = "8486-LABEL-STATEPROV";
                    }
                    StateProvince = new MxString(MaxDef.FIELD_STATE,
                                            sFieldLabel,
                                            0,
                                            20,
                                            true);
                    FieldList.Add(StateProvince);
                }
                else
                {
                    StateProvince.m_sValue = "";
                }

                if (ZipCode == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = "8497-LABEL-ZIPCODE";
                    }
                    ZipCode = new MxString(MaxDef.FIELD_ZIPCODE,
                                      sFieldLabel,
                                      0,
                                      40,
                                      true);
                    FieldList.Add(ZipCode);
                }
                else
                {
                    ZipCode.m_sValue = "";
                }

                if (Country == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = MaxDef.FIELD_COUNTRY;
                    }
                    Country = new MxString(MaxDef.FIELD_COUNTRY,
                                      sFieldLabel,
                                      0,
                                      40,
                                      true);
                    FieldList.Add(Country);
                }
                else
                {
                    Country.m_sValue = "";
                }

                if (ReportTo == null)
                {
                    sFieldLabel = "";
                    if (populateFieldLabels)
                    {
                        sFieldLabel = MaxDef.FIELD_REPORT_TO;
                    }
                    // The limit here is 256 characters, far more than the other fields allow. The
                    // field holds the key that GetManagerFromReportToKey builds, not a plain name.
                    ReportTo = new MxString(MaxDef.FIELD_REPORT_TO,
                                            sFieldLabel,
                                            0,
                                            256,
                                            true);
                    FieldList.Add(ReportTo);
                }
                else
                {
                    ReportTo.m_sValue = "";
                }

                if (Phone1 == null)
                {
                    sFieldLabel = "";
                    if (populateFieldLabels)
                    {
                        sFieldLabel = "8498-LABEL-PHONE1";
                    }
                    Phone1 = new MxString(MaxDef.FIELD_PHONE1,
                                    sFieldLabel,
                                    0,
                                    20,
                                    true);
                    FieldList.Add(Phone1);
                }
                else
                {
                    Phone1.m_sValue = "";
                }

                if (Phone1Extension == null)
                {
                    sFieldLabel = "";
                    if (populateFieldLabels)
                    {
                        sFieldLabel = "8488-LABEL-EXT1";
                    }
                    Phone1Extension = new MxString(MaxDef.FIELD_EXT1,
                                        sFieldLabel,
                                        0,
                                        20,
                                        true);
                    FieldList.Add(Phone1Extension);
                }
                else
                {
                    Phone1Extension.m_sValue = "";
                }

                if (Phone2 == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = "8490-DAIL-LABEL-PHONE2";
                    }
                    Phone2 = new MxString(MaxDef.FIELD_PHONE2,
                                    sFieldLabel,
                                    0,
                                    20,
                                    true);
                    FieldList.Add(Phone2);
                }
                else
                {
                    Phone2.m_sValue = "";
                }

                if (Phone2Extension == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = "8489-LABEL-EXT2";
                    }
                    Phone2Extension = new MxString(MaxDef.FIELD_EXT2,
                                        sFieldLabel,
                                        0,
                                        20,
                                        true);
                    FieldList.Add(Phone2Extension);
                }
                else
                {
                    Phone2Extension.m_sValue = "";
                }

                if (Phone3 == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = "8491-LABEL-PHONE3";
                    }
                    Phone3 = new MxString(MaxDef.FIELD_PHONE3,
                                    sFieldLabel,
                                    0,
                                    20,
                                    true);
                    FieldList.Add(Phone3);
                }
                else
                {
                    Phone3.m_sValue = "";
                }

                if (Phone3Extension == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = "LABEL-EXT3";
                    }
                    Phone3Extension = new MxString(MaxDef.FIELD_EXT3,
                                        sFieldLabel,
                                        0,
                                        20,
                                        true);
                    FieldList.Add(Phone3Extension);
                }
                else
                {
                    Phone3Extension.m_sValue = "";
                }

                if (Phone4 == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = "LABEL-PHONE4";
                    }
                    Phone4 = new MxString(MaxDef.FIELD_PHONE4,
                                    sFieldLabel,
                                    0,
                                    20,
                                    true);
                    FieldList.Add(Phone4);
                }
                else
                {
                    Phone4.m_sValue = "";
                }

                if (Phone4Extension == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = "LABEL-EXT4";
                    }
                    Phone4Extension = new MxString(MaxDef.FIELD_EXT4,
                                        sFieldLabel,
                                        0,
                                        20,
                                        true);
                    FieldList.Add(Phone4Extension);
                }
                else
                {
                    Phone4Extension.m_sValue = "";
                }

                if (EmailAddress == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = "8482-LABEL-EMAIL";
                    }
                    // Email address and web site both share a maximum length of 119.
                    EmailAddress = new MxString(MaxDef.FIELD_EMAIL_ADDRESS,
                                            sFieldLabel,
                                            0,
                                            119,
                                            true);
                    FieldList.Add(EmailAddress);
                }
                else
                {
                    EmailAddress.m_sValue = "";
                }

                if (WebSite == null)
                {
                    sFieldLabel = "";
                    if(populateFieldLabels)
                    {
                        sFieldLabel = "8477-LABEL-WEBSITE";
                    }
                    WebSite = new MxString(MaxDef.FIELD_WEBSITE,
                                    sFieldLabel,
                                    0,
                                    119,
                                    true);
                    FieldList.Add(WebSite);
                }
                else
                {
                    WebSite.m_sValue = "";
                }
            }



            /// <summary>Loads the member from user details interface.</summary>
            public void Load(IUserDetails maUserDetails)
            {
                LastName.m_sValue		    = maUserDetails.User_Name;
                MrMs.m_sValue			    = maUserDetails.User_MrMs;
                FirstName.m_sValue		    = maUserDetails.User_FirstName;
                Initial.m_sValue		    = maUserDetails.User_Init;
                Position.m_sValue		    = maUserDetails.User_Title;
                Salutation.m_sValue		    = maUserDetails.User_Salutation;
                Company.m_sValue		    = maUserDetails.User_Firm;
                Department.m_sValue			= maUserDetails.Department;
                Division.m_sValue			= maUserDetails.Division;
                AddressLine1.m_sValue		= maUserDetails.User_Address_Line1;
                AddressLine2.m_sValue		= maUserDetails.User_Address_Line2;
                City.m_sValue			    = maUserDetails.User_City;
                StateProvince.m_sValue		= maUserDetails.User_State_Province;
                ZipCode.m_sValue			= maUserDetails.User_Zip_Code;
                Country.m_sValue		    = maUserDetails.User_Country;
                ReportTo.m_sValue           = GetManagerFromReportToKey(maUserDetails.Reports_To);
                Phone1.m_sValue			    = maUserDetails.User_Phone_1;
                Phone1Extension.m_sValue	= maUserDetails.User_Phone_1_Extension;
                Phone2.m_sValue			    = maUserDetails.User_Phone_2;
                Phone2Extension.m_sValue	= maUserDetails.User_Phone_2_Extension;
                Phone3.m_sValue			    = maUserDetails.User_Phone_3;
                Phone3Extension.m_sValue	= maUserDetails.User_Phone_3_Extension;
                Phone4.m_sValue			    = maUserDetails.User_Phone_4;
                Phone4Extension.m_sValue	= maUserDetails.User_Phone_4_Extension;
                EmailAddress.m_sValue		= maUserDetails.User_Email_Address;
                WebSite.m_sValue			= maUserDetails.User_WebSite;
            }   // end of function DetailsClass.Load



            /// <summary>Loads the member from the users interface.</summary>
            internal void Load(IUsers maUsers)
            {
                LastName.m_sValue		    = maUsers.User_Name;
                MrMs.m_sValue			    = maUsers.User_MrMs;
                FirstName.m_sValue		    = maUsers.User_FirstName;
                Initial.m_sValue		    = maUsers.User_Init;
                Position.m_sValue		    = maUsers.User_Title;
                Salutation.m_sValue		    = maUsers.User_Salutation;
                Company.m_sValue		    = maUsers.User_Firm;
                Department.m_sValue			= maUsers.Department;
                Division.m_sValue			= maUsers.Division;
                AddressLine1.m_sValue		= maUsers.User_Address_Line1;
                AddressLine2.m_sValue		= maUsers.User_Address_Line2;
                City.m_sValue			    = maUsers.User_City;
                StateProvince.m_sValue		= maUsers.User_State_Province;
                ZipCode.m_sValue			= maUsers.User_Zip_Code;
                Country.m_sValue		    = maUsers.User_Country;
                Phone1.m_sValue			    = maUsers.User_Phone_1;
                Phone1Extension.m_sValue	= maUsers.User_Phone_1_Extension;
                Phone2.m_sValue			    = maUsers.User_Phone_2;
                Phone2Extension.m_sValue	= maUsers.User_Phone_2_Extension;
                Phone3.m_sValue			    = maUsers.User_Phone_3;
                Phone3Extension.m_sValue	= maUsers.User_Phone_3_Extension;
                Phone4.m_sValue			    = maUsers.User_Phone_4;
                Phone4Extension.m_sValue	= maUsers.User_Phone_4_Extension;
                EmailAddress.m_sValue		= maUsers.User_Email_Address;
                WebSite.m_sValue			= maUsers.User_WebSite;
            }   // end of function DetailsClass.Load
        }
    }
}
