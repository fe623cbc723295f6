using BridaTix;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
    /// <summary>
    /// Search string for custom child records. It maps friendly field names to the operations each
    /// allows and turns each condition into filter calls on the ICustomChild object passed to
    /// SetFilters. That object must be set before any Do* method runs, because every one of them
    /// dereferences it.
    /// </summary>
    public class CustomChildSearchString : MxSearchString
    {
        /// <summary>
        /// Set only by SetFilters; the object is held, not copied, so every filter call lands on
        /// the caller's object.
        /// </summary>
        protected ICustomChild maAccessObj;

        /// <summary>
        /// If InitString throws, bFailed stays true and the finally block disposes the half-built
        /// instance before the exception leaves the constructor.
        /// </summary>
        public CustomChildSearchString(IMaHost pMaHost, String sLoginString, String s)
        {
            // Cleared only after every step succeeds; any earlier exception leaves it true.
            bool bFailed = true;
            try
            {
                this.maHost = pMaHost;
                this.loginString = sLoginString;
                this.InitString(s);
                bFailed = false;
            }
            finally
            {
                if (bFailed)
                    this.Dispose(true);
            }
        }

        /// <summary>
        /// Parameterless form: no host or login is set, and the search text starts empty. It uses
        /// the same dispose-on-failure guard as the other constructor.
        /// </summary>
        public CustomChildSearchString()
        {
            var bFailed = true;
            try
            {
                this.InitString("");
                bFailed = false;
            }
            finally
            {
                if (bFailed)
                    this.Dispose(true);
            }
        }

        /// <summary>
        /// Stores the target object first and only then runs the generic filter pass. The pass
        /// calls back into the Do* overrides, which need maAccessObj to be set already.
        /// </summary>
        public void SetFilters(ref ICustomChild pMaAccessObj)
        {
            this.maAccessObj = pMaAccessObj;
            this.SetFiltersGeneric();
        }

        protected override void DoKeyFilter(String sKeyValue)
        {
            CustomChild.FillRecordFromKeyString(ref this.maAccessObj, sKeyValue);
        }

        /// <summary>
        /// Registers every searchable field under its name without the "USR:" prefix; the
        /// MxFieldInfo itself carries the prefixed friendly name. The "USR:" names here must match
        /// the literals compared in DoEqualFilter and DoRangeFilter, or those fields fall through
        /// to the generic branches there.
        /// </summary>
        protected override void SetupFieldInfo()
        {
            // Date search constants are turned on only here and for ASSIGNTOSTRING; user search
            // constants only for OWNERSTRING, TEXTNOTESDATA and CLIENTSTRING.
            MxFieldInfo mxFieldInfo1 = new MxFieldInfo("USR:LASTUPDATEDATE")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = true,
                SupportUserSearchConstant = false
            };
            this.FieldMap.Add("LASTUPDATEDATE", mxFieldInfo1);
            MxFieldInfo mxFieldInfo2 = new MxFieldInfo("USR:LASTUPDATEUSER")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            this.FieldMap.Add("LASTUPDATEUSER", mxFieldInfo2);
            MxFieldInfo mxFieldInfo3 = new MxFieldInfo("USR:LASTCONTACTTYPE")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            this.FieldMap.Add("LASTCONTACTTYPE", mxFieldInfo3);
            MxFieldInfo mxFieldInfo4 = new MxFieldInfo("USR:LASTCONTACTRESULT")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            this.FieldMap.Add("LASTCONTACTRESULT", mxFieldInfo4);
            MxFieldInfo mxFieldInfo5 = new MxFieldInfo("USR:LASTCONTACTDISPOSITION")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            this.FieldMap.Add("LASTCONTACTDISPOSITION", mxFieldInfo5);
            // From here the entries are built with property assignments rather than initializers.
            // mxTempField7 is a second reference to the same object as mxTempField6, so both names
            // set flags on the one entry that gets added.
            MxFieldInfo mxTempField6 = new MxFieldInfo("USR:NUMBER6");
            mxTempField6.CanEQ = true;
            MxFieldInfo mxTempField7 = mxTempField6;
            mxTempField7.CanNEQ = true;
            mxTempField7.CanLIKE = true;
            mxTempField7.CanNLIKE = true;
            mxTempField7.CanRANGE = true;
            mxTempField7.CanNRANGE = true;
            mxTempField7.SupportDateSearchConstant = false;
            mxTempField7.SupportUserSearchConstant = false;
            FieldMap.Add("NUMBER6", mxTempField7);
            MxFieldInfo mxTempField8 = new MxFieldInfo("USR:NUMBER5");
            mxTempField8.CanEQ = true;
            mxTempField8.CanNEQ = true;
            mxTempField8.CanLIKE = true;
            mxTempField8.CanNLIKE = true;
            mxTempField8.CanRANGE = true;
            mxTempField8.CanNRANGE = true;
            mxTempField8.SupportDateSearchConstant = false;
            mxTempField8.SupportUserSearchConstant = false;
            FieldMap.Add("NUMBER5", mxTempField8);
            MxFieldInfo mxTempField9 = new MxFieldInfo("USR:RECORDTYPESTRING");
            mxTempField9.CanEQ = true;
            MxFieldInfo mxTempField10 = mxTempField9;
            mxTempField10.CanNEQ = true;
            mxTempField10.CanLIKE = true;
            mxTempField10.CanNLIKE = true;
            mxTempField10.CanRANGE = true;
            mxTempField10.CanNRANGE = true;
            mxTempField10.SupportDateSearchConstant = false;
            mxTempField10.SupportUserSearchConstant = false;
            FieldMap.Add("RECORDTYPESTRING", mxTempField10);
            MxFieldInfo mxTempField11 = new MxFieldInfo("USR:OWNERSTRING");
            mxTempField11.CanEQ = true;
            MxFieldInfo mxTempField12 = mxTempField11;
            mxTempField12.CanNEQ = true;
            mxTempField12.CanLIKE = true;
            mxTempField12.CanNLIKE = true;
            mxTempField12.CanRANGE = true;
            mxTempField12.CanNRANGE = true;
            mxTempField12.SupportDateSearchConstant = false;
            mxTempField12.SupportUserSearchConstant = true;
            FieldMap.Add("OWNERSTRING", mxTempField12);
            MxFieldInfo mxTempField13 = new MxFieldInfo("USR:ASSIGNTOSTRING");
            mxTempField13.CanEQ = true;
            MxFieldInfo mxTempField14 = mxTempField13;
            mxTempField14.CanNEQ = true;
            mxTempField14.CanLIKE = true;
            mxTempField14.CanNLIKE = true;
            mxTempField14.CanRANGE = true;
            mxTempField14.CanNRANGE = true;
            mxTempField14.SupportDateSearchConstant = true;
            mxTempField14.SupportUserSearchConstant = false;
            FieldMap.Add("ASSIGNTOSTRING", mxTempField14);
            MxFieldInfo mxTempField15 = new MxFieldInfo("USR:USERNAME8");
            mxTempField15.CanEQ = true;
            MxFieldInfo mxTempField16 = mxTempField15;
            mxTempField16.CanNEQ = true;
            mxTempField16.CanLIKE = true;
            mxTempField16.CanNLIKE = true;
            mxTempField16.CanRANGE = true;
            mxTempField16.CanNRANGE = true;
            mxTempField16.SupportDateSearchConstant = false;
            mxTempField16.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME8", mxTempField16);
            MxFieldInfo mxTempField17 = new MxFieldInfo("USR:USERNAME7");
            mxTempField17.CanEQ = true;
            MxFieldInfo mxTempField18 = mxTempField17;
            mxTempField18.CanNEQ = true;
            mxTempField18.CanLIKE = true;
            mxTempField18.CanNLIKE = true;
            mxTempField18.CanRANGE = true;
            mxTempField18.CanNRANGE = true;
            mxTempField18.SupportDateSearchConstant = false;
            mxTempField18.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME7", mxTempField18);
            MxFieldInfo mxTempField19 = new MxFieldInfo("USR:USERNAME6");
            mxTempField19.CanEQ = true;
            MxFieldInfo mxTempField20 = mxTempField19;
            mxTempField20.CanNEQ = true;
            mxTempField20.CanLIKE = true;
            mxTempField20.CanNLIKE = true;
            mxTempField20.CanRANGE = true;
            mxTempField20.CanNRANGE = true;
            mxTempField20.SupportDateSearchConstant = false;
            mxTempField20.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME6", mxTempField20);
            MxFieldInfo mxTempField21 = new MxFieldInfo("USR:USERNAME5");
            mxTempField21.CanEQ = true;
            MxFieldInfo mxTempField22 = mxTempField21;
            mxTempField22.CanNEQ = true;
            mxTempField22.CanLIKE = true;
            mxTempField22.CanNLIKE = true;
            mxTempField22.CanRANGE = true;
            mxTempField22.CanNRANGE = true;
            mxTempField22.SupportDateSearchConstant = false;
            mxTempField22.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME5", mxTempField22);
            MxFieldInfo mxTempField23 = new MxFieldInfo("USR:USERNAME4");
            mxTempField23.CanEQ = true;
            MxFieldInfo mxTempField24 = mxTempField23;
            mxTempField24.CanNEQ = true;
            mxTempField24.CanLIKE = true;
            mxTempField24.CanNLIKE = true;
            mxTempField24.CanRANGE = true;
            mxTempField24.CanNRANGE = true;
            mxTempField24.SupportDateSearchConstant = false;
            mxTempField24.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME4", mxTempField24);
            MxFieldInfo mxTempField25 = new MxFieldInfo("USR:USERNAME3");
            mxTempField25.CanEQ = true;
            MxFieldInfo mxTempField26 = mxTempField25;
            mxTempField26.CanNEQ = true;
            mxTempField26.CanLIKE = true;
            mxTempField26.CanNLIKE = true;
            mxTempField26.CanRANGE = true;
            mxTempField26.CanNRANGE = true;
            mxTempField26.SupportDateSearchConstant = false;
            mxTempField26.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME3", mxTempField26);
            MxFieldInfo mxTempField27 = new MxFieldInfo("USR:USERNAME2");
            mxTempField27.CanEQ = true;
            MxFieldInfo mxTempField28 = mxTempField27;
            mxTempField28.CanNEQ = true;
            mxTempField28.CanLIKE = true;
            mxTempField28.CanNLIKE = true;
            mxTempField28.CanRANGE = true;
            mxTempField28.CanNRANGE = true;
            mxTempField28.SupportDateSearchConstant = false;
            mxTempField28.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME2", mxTempField28);
            MxFieldInfo mxTempField29 = new MxFieldInfo("USR:USERNAME1");
            mxTempField29.CanEQ = true;
            MxFieldInfo mxTempField30 = mxTempField29;
            mxTempField30.CanNEQ = true;
            mxTempField30.CanLIKE = true;
            mxTempField30.CanNLIKE = true;
            mxTempField30.CanRANGE = true;
            mxTempField30.CanNRANGE = true;
            mxTempField30.SupportDateSearchConstant = false;
            mxTempField30.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME1", mxTempField30);
            // CanNEQ is never set for this field, so it keeps whatever default MxFieldInfo gives
            // it, unlike the other entries.
            MxFieldInfo mxFieldInfo31 = new MxFieldInfo("USR:TEXTNOTESDATA")
            {
                CanEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = true
            };
            FieldMap.Add("TEXTNOTESDATA", mxFieldInfo31);
            MxFieldInfo mxFieldInfo32 = new MxFieldInfo("USR:NUMBER8")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("NUMBER8", mxFieldInfo32);
            MxFieldInfo mxFieldInfo33 = new MxFieldInfo("USR:NUMBER7")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("NUMBER7", mxFieldInfo33);
            MxFieldInfo mxFieldInfo34 = new MxFieldInfo("USR:NUMBER4")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("NUMBER4", mxFieldInfo34);
            MxFieldInfo mxFieldInfo35 = new MxFieldInfo("USR:NUMBER3")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("NUMBER3", mxFieldInfo35);
            MxFieldInfo mxFieldInfo36 = new MxFieldInfo("USR:NUMBER2")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("NUMBER2", mxFieldInfo36);
            MxFieldInfo mxFieldInfo37 = new MxFieldInfo("USR:NUMBER1")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("NUMBER1", mxFieldInfo37);
            MxFieldInfo mxFieldInfo38 = new MxFieldInfo("USR:CUSTOMNUMBER")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMNUMBER", mxFieldInfo38);
            MxFieldInfo mxFieldInfo39 = new MxFieldInfo("USR:CURRENCY4")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CURRENCY4", mxFieldInfo39);
            MxFieldInfo mxFieldInfo40 = new MxFieldInfo("USR:CURRENCY3")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CURRENCY3", mxFieldInfo40);
            MxFieldInfo mxFieldInfo41 = new MxFieldInfo("USR:CURRENCY2")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CURRENCY2", mxFieldInfo41);
            MxFieldInfo mxFieldInfo42 = new MxFieldInfo("USR:CURRENCY1")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CURRENCY1", mxFieldInfo42);
            MxFieldInfo mxFieldInfo43 = new MxFieldInfo("USR:DATE6")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("DATE6", mxFieldInfo43);
            MxFieldInfo mxFieldInfo44 = new MxFieldInfo("USR:DATE5")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("DATE5", mxFieldInfo44);
            MxFieldInfo mxFieldInfo45 = new MxFieldInfo("USR:DATE4")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("DATE4", mxFieldInfo45);
            MxFieldInfo mxFieldInfo46 = new MxFieldInfo("USR:DATE3")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("DATE3", mxFieldInfo46);
            MxFieldInfo mxFieldInfo47 = new MxFieldInfo("USR:DATE2")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("DATE2", mxFieldInfo47);
            MxFieldInfo mxFieldInfo48 = new MxFieldInfo("USR:DATE1")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("DATE1", mxFieldInfo48);
            MxFieldInfo mxFieldInfo49 = new MxFieldInfo("USR:VCUSTOMTEXT6")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("VCUSTOMTEXT6", mxFieldInfo49);
            MxFieldInfo mxFieldInfo50 = new MxFieldInfo("USR:VCUSTOMTEXT5")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("VCUSTOMTEXT5", mxFieldInfo50);
            MxFieldInfo mxFieldInfo51 = new MxFieldInfo("USR:VCUSTOMTEXT4")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("VCUSTOMTEXT4", mxFieldInfo51);
            MxFieldInfo mxFieldInfo52 = new MxFieldInfo("USR:VCUSTOMTEXT3")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("VCUSTOMTEXT3", mxFieldInfo52);
            MxFieldInfo mxFieldInfo53 = new MxFieldInfo("USR:VCUSTOMTEXT2")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("VCUSTOMTEXT2", mxFieldInfo53);
            MxFieldInfo mxFieldInfo54 = new MxFieldInfo("USR:VCUSTOMTEXT1")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("VCUSTOMTEXT1", mxFieldInfo54);
            MxFieldInfo mxFieldInfo55 = new MxFieldInfo("USR:CUSTOMTEXT16")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT16", mxFieldInfo55);
            MxFieldInfo mxFieldInfo56 = new MxFieldInfo("USR:CUSTOMTEXT15")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT15", mxFieldInfo56);
            MxFieldInfo mxFieldInfo57 = new MxFieldInfo("USR:CUSTOMTEXT14")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT14", mxFieldInfo57);
            MxFieldInfo mxFieldInfo58 = new MxFieldInfo("USR:CUSTOMTEXT13")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT13", mxFieldInfo58);
            MxFieldInfo mxFieldInfo59 = new MxFieldInfo("USR:CUSTOMTEXT12")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT12", mxFieldInfo59);
            MxFieldInfo mxFieldInfo60 = new MxFieldInfo("USR:CUSTOMTEXT11")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT11", mxFieldInfo60);
            MxFieldInfo mxFieldInfo61 = new MxFieldInfo("USR:CUSTOMTEXT10")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT10", mxFieldInfo61);
            MxFieldInfo mxFieldInfo62 = new MxFieldInfo("USR:CUSTOMTEXT9")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT9", mxFieldInfo62);
            MxFieldInfo mxFieldInfo63 = new MxFieldInfo("USR:CUSTOMTEXT8")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT8", mxFieldInfo63);
            MxFieldInfo mxFieldInfo64 = new MxFieldInfo("USR:CUSTOMTEXT7")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT7", mxFieldInfo64);
            MxFieldInfo mxFieldInfo65 = new MxFieldInfo("USR:CUSTOMTEXT6")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT6", mxFieldInfo65);
            MxFieldInfo mxFieldInfo66 = new MxFieldInfo("USR:CUSTOMTEXT5")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT5", mxFieldInfo66);
            MxFieldInfo mxFieldInfo67 = new MxFieldInfo("USR:CUSTOMTEXT4")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT4", mxFieldInfo67);
            MxFieldInfo mxFieldInfo68 = new MxFieldInfo("USR:CUSTOMTEXT3")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT3", mxFieldInfo68);
            MxFieldInfo mxFieldInfo69 = new MxFieldInfo("USR:CUSTOMTEXT2")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT2", mxFieldInfo69);
            MxFieldInfo mxFieldInfo70 = new MxFieldInfo("USR:CUSTOMTEXT1")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = false
            };
            FieldMap.Add("CUSTOMTEXT1", mxFieldInfo70);
            MxFieldInfo mxFieldInfo71 = new MxFieldInfo("USR:CLIENTSTRING")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = true
            };
            FieldMap.Add("CLIENTSTRING", mxFieldInfo71);
            // The two Support*SearchConstant flags are never set here, so they keep the
            // MxFieldInfo defaults.
            MxFieldInfo mxFieldInfo72 = new MxFieldInfo("USR:PHONE")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true
            };
            FieldMap.Add("PHONE", mxFieldInfo72);
        }

        /// <summary>
        /// An iType of 1 passes true as the first SubFilterStart argument; every other value passes
        /// false. The second argument is always false.
        /// </summary>
        protected override void DoStartFilter(Int32 iType)
        {
            this.maAccessObj.SubFilterStart(1 == iType, false);
        }

        /// <summary>
        /// Must pair with a DoStartFilter call on the same object, or the sub-filter nesting is
        /// left open.
        /// </summary>
        protected override void DoEndFilter()
        {
            this.maAccessObj.SubFilterEnd();
        }

        /// <summary>
        /// With disposing true, the empty try returns at once and the finally still runs
        /// base.Dispose(true). With false, only base.Dispose(false) runs. Either way the base class
        /// is disposed exactly once per call.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        /// <summary>
        /// Equality filter on a built-in field. Negation is always rejected. Numeric and currency
        /// fields set the typed property directly. A:PRIVATE, A:READ and CO:COMPANYSTRING decode an
        /// MxKey. OWNERSTRING and RECORDTYPESTRING use the key's value. Every other field becomes a
        /// like-value on sField.
        /// </summary>
        protected override void DoEqualFilter(String sFriendlyField, String sField, String sSearch, [MarshalAs(UnmanagedType.I1), In] Boolean bNeg)
        {
            if (bNeg)
            {
                throw new MxVerifyFieldSearchStringException(" *** The secondary lookup for the custom child 1 object on the Contact is not yet supported. (" + sFriendlyField);
            }
            // The friendly name is compared with CompareTo, which is culture-sensitive and
            // case-sensitive as ordinal strings go. Names must match these literals exactly. The
            // first match returns, so the order of these tests only matters if two literals were
            // equal.
            if (0 == sFriendlyField.CompareTo("USR:CUSTOMNUMBER"))
            {
                // Convert.ToInt32 throws FormatException for text that is not an integer and
                // OverflowException outside the Int32 range, so a bad search value aborts the
                // filter build. A null string converts to 0.
                this.maAccessObj.Custom_Number = Convert.ToInt32(sSearch);
                return;
            }
            if (0 == sFriendlyField.CompareTo("USR:NUMBER1"))
            {
                this.maAccessObj.Number1 = Convert.ToInt32(sSearch);
                return;
            }
            if (0 == sFriendlyField.CompareTo("USR:NUMBER2"))
            {
                this.maAccessObj.Number2 = Convert.ToInt32(sSearch);
                return;
            }
            if (0 == sFriendlyField.CompareTo("USR:NUMBER3"))
            {
                this.maAccessObj.Number3 = Convert.ToInt32(sSearch);
                return;
            }
            if (0 == sFriendlyField.CompareTo("USR:NUMBER4"))
            {
                this.maAccessObj.Number4 = Convert.ToInt32(sSearch);
                return;
            }
            if (0 == sFriendlyField.CompareTo("USR:NUMBER5"))
            {
                this.maAccessObj.Number5 = Convert.ToInt32(sSearch);
                return;
            }
            if (0 == sFriendlyField.CompareTo("USR:NUMBER6"))
            {
                this.maAccessObj.Number6 = Convert.ToInt32(sSearch);
                return;
            }
            if (0 == sFriendlyField.CompareTo("USR:NUMBER7"))
            {
                this.maAccessObj.Number7 = Convert.ToInt32(sSearch);
                return;
            }
            if (0 == sFriendlyField.CompareTo("USR:NUMBER8"))
            {
                this.maAccessObj.Number8 = Convert.ToInt32(sSearch);
                return;
            }
            if (0 == sFriendlyField.CompareTo("USR:CURRENCY1"))
            {
                this.maAccessObj.Currency1 = Convert.ToDouble(sSearch);
                return;
            }
            if (0 == sFriendlyField.CompareTo("USR:CURRENCY2"))
            {
                this.maAccessObj.Currency2 = Convert.ToDouble(sSearch);
                return;
            }
            if (0 == sFriendlyField.CompareTo("USR:CURRENCY3"))
            {
                this.maAccessObj.Currency3 = Convert.ToDouble(sSearch);
                return;
            }
            if (0 == sFriendlyField.CompareTo("USR:CURRENCY4"))
            {
                this.maAccessObj.Currency4 = Convert.ToDouble(sSearch);
                return;
            }
            // The negated test routes OWNERSTRING and RECORDTYPESTRING past this whole block to
            // the key lookup at the end of the method. All other names are handled inside it.
            if (0 != sFriendlyField.CompareTo("USR:OWNERSTRING") && 0 != sFriendlyField.CompareTo("USR:RECORDTYPESTRING"))
            {
                if (0 == sFriendlyField.CompareTo("A:PRIVATE"))
                {
                    // An empty search clears the privacy filter by setting Private to 0 instead of
                    // decoding a key.
                    if (0 < sSearch.Length)
                    {
                        // MxKey parses the search text as a typed key; IsForObject checks which
                        // object type the key belongs to.
                        MxKey mxKey = new MxKey(sSearch);
                        if (!mxKey.IsForObject("{AAF1BF09-8C7F-4538-9529-52C71416E22F}") && !mxKey.IsForObject("{C4EB2ED9-C3F6-4850-BC49-B231B66AB729}"))
                        {
                            // A key of any other object type sets this fixed Private value and
                            // returns, without throwing.
                            this.maAccessObj.Private = 874;
                            return;
                        }
                        // The owner id and the private flag are wrapped in one sub-filter, so they
                        // are applied together as a single grouped condition.
                        this.maAccessObj.SubFilterStart(true, false);
                        // The key value is upper-cased before it is assigned, so the stored id
                        // text is always in upper case.
                        this.maAccessObj.Owner_Id = mxKey.Value.ToString().ToUpper();
                        this.maAccessObj.Private = 1;
                        this.maAccessObj.SubFilterEnd();
                        return;
                    }
                    else
                    {
                        this.maAccessObj.Private = 0;
                        return;
                    }
                }
                else
                {
                    if (0 == sFriendlyField.CompareTo("A:READ"))
                    {
                        // Same layout as A:PRIVATE, but it sets ReadOnly_Id and ReadPriv inside
                        // the sub-filter. An empty search or a key of another type still writes to
                        // Private, not to ReadPriv.
                        if (0 < sSearch.Length)
                        {
                            MxKey mxKey = new MxKey(sSearch);
                            if (!mxKey.IsForObject("{AAF1BF09-8C7F-4538-9529-52C71416E22F}") && !mxKey.IsForObject("{C4EB2ED9-C3F6-4850-BC49-B231B66AB729}"))
                            {
                                this.maAccessObj.Private = 874;
                                return;
                            }
                            this.maAccessObj.SubFilterStart(true, false);
                            this.maAccessObj.ReadOnly_Id = mxKey.Value.ToString().ToUpper();
                            this.maAccessObj.ReadPriv = 1;
                            this.maAccessObj.SubFilterEnd();
                            return;
                        }
                        else
                        {
                            this.maAccessObj.Private = 0;
                            return;
                        }
                    }
                    if (0 == sFriendlyField.CompareTo("CO:COMPANYSTRING"))
                    {
                        // Unlike the privacy branches, an empty or unparseable search is not
                        // special-cased here. Only the key's object type is checked, and a key of
                        // any type outside the listed set throws MxKeyTypeException.
                        MxKey mxKey = new MxKey(sSearch);
                        if (!mxKey.IsForObject("{57051D99-D628-4262-B662-BC72840DB312}") && !mxKey.IsForObject("{424A031E-8AD2-4833-A109-44396B2EF641}") && (!mxKey.IsForObject("{3DBB0DD7-4844-4B69-8EC4-2CD5CF8C1636}") && !mxKey.IsForObject("{3DBB0DD5-4844-4B69-8EC4-2CD5CF8C1636}")) && (!mxKey.IsForObject("{57051D9B-D628-4262-B662-BC72840DB312}") && !mxKey.IsForObject("{2AF333AF-F541-4201-AEEF-F4F76F3BB55C}") && (!mxKey.IsForObject("{2AF333AD-F541-4201-AEEF-F4F76F3BB55C}") && !mxKey.IsForObject("{5F3014F9-EEB7-4539-84DB-70E1F1F738F3}"))) && (!mxKey.IsForObject("{AAF1BF09-8C7F-4538-9529-52C71416E22F}") && !mxKey.IsForObject("{57051D9B-D628-4262-B662-BC72840DB312}")))
                        {
                            throw new MxKeyTypeException(sSearch);
                        }
                        // Client_Id and Client_Number are set inside one sub-filter so both parts
                        // of the key apply together. Value2 must be integer text, or
                        // Convert.ToInt32 throws after SubFilterStart has already run.
                        this.maAccessObj.SubFilterStart(true, false);
                        this.maAccessObj.Client_Id = mxKey.Value1.ToString();
                        this.maAccessObj.Client_Number = Convert.ToInt32(mxKey.Value2.ToString());
                        this.maAccessObj.SubFilterEnd();
                        return;
                    }
                    else
                    {
                        // Any field not matched above is searched with a like-value on the raw
                        // sField and sSearch.
                        this.maAccessObj.SetLikeValue(sField, sSearch);
                        return;
                    }
                }
            }
            // Reached only for OWNERSTRING and RECORDTYPESTRING. A key of the single accepted
            // object type is searched by its value. Any other key sets this fixed Client_Number
            // instead of throwing.
            MxKey searchKey = new MxKey(sSearch);
            if (!searchKey.IsForObject("{AAF1BF09-8C7F-4538-9529-52C71416E22F}"))
            {
                this.maAccessObj.Client_Number = 90909;
                return;
            }
            this.maAccessObj.SetLikeValue(sField, searchKey.Value);
        }

        /// <summary>
        /// Like filters cannot be negated on this object; a negated request throws before any
        /// filter is set.
        /// </summary>
        protected override void DoLikeFilter(String sFriendlyField, String sField, String sSearch, [MarshalAs(UnmanagedType.I1), In] Boolean bNeg)
        {
            if (bNeg)
            {
                throw new MxVerifyFieldSearchStringException(" ***  There is no negative presentation for the custom child 1 object. (" + sFriendlyField);
            }
            this.maAccessObj.SetLikeValue(sField, sSearch);
        }

        /// <summary>
        /// The range is wrapped in a sub-filter, and bNeg is applied to that sub-filter rather than
        /// to the range call. Number and currency fields pass both bounds through unchanged. DATE1
        /// to DATE4 convert only the upper bound with MxDateTime.ToSearchString. Any other field
        /// throws.
        /// </summary>
        protected override void DoRangeFilter(String sFriendlyField, String sField, String sMin, String sMax, [MarshalAs(UnmanagedType.I1), In] Boolean bNeg)
        {
            this.maAccessObj.SubFilterStart(false, bNeg);
            // NUMBER1 to NUMBER8 and CURRENCY1 to CURRENCY4 make the same SetRange call. The split
            // into two tests only groups the names.
            if (0 == sFriendlyField.CompareTo("USR:NUMBER1") || (0 == sFriendlyField.CompareTo("USR:NUMBER2") || 0 == sFriendlyField.CompareTo("USR:NUMBER3")) || (0 == sFriendlyField.CompareTo("USR:NUMBER4") || 0 == sFriendlyField.CompareTo("USR:NUMBER5") || (0 == sFriendlyField.CompareTo("USR:NUMBER6") || 0 == sFriendlyField.CompareTo("USR:NUMBER7"))) || 0 == sFriendlyField.CompareTo("USR:NUMBER8"))
            {
                this.maAccessObj.SetRange(sField, sMin, sMax);
            }
            else if (0 == sFriendlyField.CompareTo("USR:CURRENCY1") || 0 == sFriendlyField.CompareTo("USR:CURRENCY2") || (0 == sFriendlyField.CompareTo("USR:CURRENCY3") || 0 == sFriendlyField.CompareTo("USR:CURRENCY4")))
            {
                this.maAccessObj.SetRange(sField, sMin, sMax);
            }
            else
            {
                // DATE5 and DATE6 are in FieldMap but are not in this list, so a range on them
                // throws here.
                if (0 != sFriendlyField.CompareTo("USR:DATE1") && 0 != sFriendlyField.CompareTo("USR:DATE2") && (0 != sFriendlyField.CompareTo("USR:DATE3") && 0 != sFriendlyField.CompareTo("USR:DATE4")))
                    throw new MxVerifyFieldSearchStringException(" *** Verification on this field is not yet supported. (" + sFriendlyField);
                this.maAccessObj.SetRange(sField, sMin, MxDateTime.ToSearchString(sMax));
            }
            this.maAccessObj.SubFilterEnd();
        }

        /// <summary>
        /// Equality filter on a user-defined field. sFieldKey must be a key of one of the two
        /// accepted object types. Value1 holds the field's type id. Bits 8 to 12 of Value2 hold its
        /// data type.
        /// </summary>
        protected override void DoEqualFilterUDF(String sFieldKey, String sSearch, [MarshalAs(UnmanagedType.I1), In] Boolean bNeg)
        {
            MxKey mxKey = new MxKey(sFieldKey);
            if (!mxKey.IsForObject("{AAF1BF0B-8C7F-4538-9529-52C71416E22F}") && !mxKey.IsForObject("{3BBE9D92-8340-4B00-B57A-64205F72E216}"))
                throw new MxKeyTypeException(sFieldKey);
            // An empty search adds no condition at all, rather than matching empty values.
            if (sSearch.Length <= 0)
                return;
            Int32 iTypeID = Convert.ToInt32(mxKey.Value1);
            // Shifts out the low byte and keeps five bits. For example, Value2 = 0x0203 (515)
            // gives 515 >> 8 = 2, and 2 & 31 = 2.
            Int32 iDataType = (Int32)(byte)(Convert.ToInt32(mxKey.Value2) >> 8) & 31;
            // The "no value assigned" code is handled first. Only when the search is not that code
            // does it become an ordinary detail match.
            if (SetUdfFieldNoValue(iTypeID, iDataType, sSearch, bNeg))
                return;
            this.maAccessObj.SetDetailIn(iTypeID, iDataType, sSearch, bNeg);
        }

        protected override void DoLikeFilterUDF(String sFieldKey, String sSearch, [MarshalAs(UnmanagedType.I1), In] Boolean bNeg)
        {
            MxKey mxKey = new MxKey(sFieldKey);
            if (!mxKey.IsForObject("{AAF1BF0B-8C7F-4538-9529-52C71416E22F}") && !mxKey.IsForObject("{3BBE9D92-8340-4B00-B57A-64205F72E216}"))
                throw new MxKeyTypeException(sFieldKey);
            // Only the type id is passed; the data type in Value2 is not decoded for like
            // searches.
            this.maAccessObj.SetDetailLike(Convert.ToInt32(mxKey.Value1), sSearch, bNeg);
        }

        protected override void DoExactInFilterUDF(String sFieldKey, String sSearch, [MarshalAs(UnmanagedType.I1), In] Boolean bNeg)
        {
            // The search text is converted before the key is validated, so
            // GetExactDetailSearchValue runs even when the key is then rejected.
            String exactDetailSearchValue = this.GetExactDetailSearchValue(sSearch);
            MxKey mxKey = new MxKey(sFieldKey);
            if (!mxKey.IsForObject("{AAF1BF0B-8C7F-4538-9529-52C71416E22F}") && !mxKey.IsForObject("{3BBE9D92-8340-4B00-B57A-64205F72E216}"))
                throw new MxKeyTypeException(sFieldKey);
            Int32 iTypeID = Convert.ToInt32(mxKey.Value1);
            sSearch = exactDetailSearchValue;
            this.maAccessObj.SetExactDetailIn(iTypeID, sSearch, bNeg);
        }

        /// <summary>
        /// Range filter on a user-defined field. The data type decoded from the key picks the bound
        /// handling: 1 is dates, 2 is numbers, 3 is text, and dates may be switched to type 4
        /// (month and day only). The bounds are passed as objects whose form depends on that type.
        /// </summary>
        protected override void DoRangeFilterUDF(String sFieldKey, String sMin, String sMax, [MarshalAs(UnmanagedType.I1), In] Boolean bNeg)
        {
            MxKey mxKey = new MxKey(sFieldKey);
            if (!mxKey.IsForObject("{AAF1BF0B-8C7F-4538-9529-52C71416E22F}") && !mxKey.IsForObject("{3BBE9D92-8340-4B00-B57A-64205F72E216}"))
                throw new MxKeyTypeException(sFieldKey);
            // Defaults used if the key values fail to convert: type id 0, which makes the method
            // return without a filter, and data type 3 (text).
            Int32 iTypeID = 0;
            Int32 index = 3;
            Boolean bMonthAndDay = false;
            try
            {
                iTypeID = Convert.ToInt32(mxKey.Value1);
                Int32 uidDataType = Convert.ToInt32(mxKey.Value2);
                // Same five-bit data-type field as in DoEqualFilterUDF. For Value2 = 0x0103 (259),
                // the data type is 1 and the low byte iLowByte is 3.
                index = (Int32)(byte)(uidDataType >> 8) & 31;
                var iLowByte = (Int32)(uidDataType & (int)byte.MaxValue);
                // For a date field, the low byte having both bit 0 and bit 1 set (iLowByte & 3 == 3)
                // sets bMonthAndDay. In the 0x0103 example above, iLowByte = 3 sets it.
                if (1 == index && 0 < (iLowByte & 1) && ((iLowByte & 2) > 0))
                    bMonthAndDay |= true;
            }
            catch (Exception ex)
            {
            }
            // A missing or non-positive type id silently drops the condition instead of throwing.
            if (iTypeID <= 0)
                return;
            String sMaxBound = sMax;
            String sMinBound = sMin;
            if (1 == index)
            {
                // Also taken when both bounds start with "^", even if the key flag is clear. The
                // range is then sent as type 4 with bounds of four characters.
                if (bMonthAndDay || 0 == sMin.IndexOf("^") && 0 == sMax.IndexOf("^"))
                {
                    index = 4;
                    String sMinDate = MxDateTime.ToSearchString(sMin);
                    String sMaxDate = MxDateTime.ToSearchString(sMax);
                    // Takes characters 5-6 and 8-9 of each converted date. For a search string
                    // laid out as 2021-07-04..., this gives "0704", so the range compares month
                    // and day only.
                    sMinBound = sMinDate.Substring(5, 2) + sMinDate.Substring(8, 2);
                    sMaxBound = sMaxDate.Substring(5, 2) + sMaxDate.Substring(8, 2);
                }
                else
                    sMaxBound = MxDateTime.ToSearchString(sMax);
            }
            if (2 == index)
            {
                // Bounds that fail to parse fall back to ±999,999,999, so one bad side leaves that
                // side open while the other still applies. Parsing uses the invariant culture, so
                // "." is always the decimal separator here.
                var dMin = -9.99999999E+08;
                var dMax = 9.99999999E+08;
                try
                {
                    dMin = Double.Parse(sMin, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    dMin = -9.99999999E+08;
                }
                try
                {
                    dMax = Double.Parse(sMax, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    dMax = 9.99999999E+08;
                }
                this.maAccessObj.SetDetailRange(iTypeID, index, (Object)dMin, (Object)dMax, bNeg);
            }
            else if (3 == index)
            {
                // Appending ten 'z' characters lets values that begin with the upper bound fall
                // inside the range. For example, max "Smith" becomes "Smithzzzzzzzzzz", which
                // sorts after "Smithson".
                var nlsMax = sMax + "zzzzzzzzzz";
                this.maAccessObj.SetDetailRange(iTypeID, 3, sMin, nlsMax, bNeg);
            }
            else
                this.maAccessObj.SetDetailRange(iTypeID, index, sMinBound, sMaxBound, bNeg);
        }

        /// <summary>
        /// Handles the "no value assigned" search code, matched case-insensitively. Any other text
        /// returns false and leaves the filter untouched. For the code, each data type gets a range
        /// covering every possible value. A negated search ("has no value" negated) uses that range
        /// directly, meaning the field has some value. A plain search wraps the same range in a
        /// negated sub-filter, meaning the field has no value.
        /// </summary>
        protected override bool SetUdfFieldNoValue(Int32 udfTypeId, Int32 udfDataType, String searchCondition, [MarshalAs(UnmanagedType.I1), In] Boolean isNot)
        {
            if (0 != String.Compare(searchCondition, m_NoValueAssignedCode, true))
                return false;
            Object oMax = null;
            Object oMin = null;
            switch (udfDataType)
            {
                // Integers: 0 to 2147483646, one below Int32.MaxValue.
                case 0:
                    oMin = 0;
                    oMax = 2147483646;
                    break;
                case 1:
                    oMin = MxDateTime.MinValue;
                    oMax = MxDateTime.MaxValue;
                    break;
                case 2:
                    oMin = (Object)MxDouble.MinValue;
                    oMax = (Object)MxDouble.MaxValue;
                    break;
                // Text: from "^" up to ten 'z' characters, the same bounds used by the text range
                // branch in DoRangeFilterUDF.
                case 3:
                    oMin = "^";
                    oMax = new String('z', 10);
                    break;
            }
            if (isNot)
            {
                this.maAccessObj.SetDetailRange(udfTypeId, udfDataType, oMin, oMax, false);
            }
            else
            {
                // The sub-filter is closed only if SetDetailRange returned normally. If that call
                // throws, the sub-filter is left open and the exception propagates.
                this.maAccessObj.SubFilterStart(true, true);
                Boolean bFailed = true;
                try
                {
                    this.maAccessObj.SetDetailRange(udfTypeId, udfDataType, oMin, oMax, false);
                    bFailed = false;
                }
                finally
                {
                    if (!bFailed)
                        this.maAccessObj.SubFilterEnd();
                }
            }
            return true;
        }

        /// <summary>
        /// Same no-value rule for built-in fields. Dates use MxDateTime.MinValue as a cut-off.
        /// Numbers use the full MxDouble range with its negation flag. Text uses "^" as the
        /// boundary. Any other fieldType still returns true with no filter set.
        /// </summary>
        protected override bool SetBasicFieldNoValue(String fieldName, Int32 fieldType, String searchCondition, [MarshalAs(UnmanagedType.I1), In] Boolean isNot)
        {
            if (0 != String.Compare(searchCondition, m_NoValueAssignedCode, true))
                return false;
            if (1 == fieldType)
            {
                // A plain search caps the field at the minimum date, so only unset dates match. A
                // negated search requires at least that date.
                if (!isNot)
                    this.maAccessObj.SetMaxValue(fieldName, (Object)MxDateTime.MinValue, false);
                else
                    this.maAccessObj.SetMinValue(fieldName, (Object)MxDateTime.MinValue, false);
            }
            else if (2 == fieldType)
            {
                // The range call's negate argument is true for the plain search, so the field must
                // fall outside the full numeric range. A negated search matches any value inside
                // it. The bounds are converted with ToString, so their text follows the current
                // culture.
                Double dMax = MxDouble.MaxValue;
                Double dMin = MxDouble.MinValue;
                this.maAccessObj.SetFilterRange(fieldName, (Object)dMin.ToString(), (Object)dMax.ToString(), !isNot, false);
            }
            else if (3 == fieldType)
            {
                // For text, the negated form calls SetMinValue with true and the plain form calls
                // SetMaxValue with false. The true/false arguments differ between the two
                // branches.
                if (isNot)
                    this.maAccessObj.SetMinValue(fieldName, (Object)"^", true);
                else
                    this.maAccessObj.SetMaxValue(fieldName, (Object)"^", false);
            }
            return true;
        }

        /// <summary>
        /// Simple user-defined fields treat 0 as "no value". A plain search caps the field at 0; a
        /// negated search requires at least 0. The true/false arguments differ between the two
        /// calls.
        /// </summary>
        protected override bool SetBasicUdfFieldNoValue(String fieldName, String searchCondition, [MarshalAs(UnmanagedType.I1), In] Boolean isNot)
        {
            if (0 != String.Compare(searchCondition, m_NoValueAssignedCode, true))
                return false;
            if (!isNot)
                this.maAccessObj.SetMaxValue(fieldName, (Object)0, true);
            else
                this.maAccessObj.SetMinValue(fieldName, (Object)0, false);
            return true;
        }
    }

}
