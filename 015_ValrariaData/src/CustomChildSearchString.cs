/*
 * Turns the conditions of a parsed search string for a custom child record into filter calls on an
 * ICustomChild access object. SetupFieldInfo registers the searchable fields and the operators
 * each one accepts. The overridden Do* hooks then translate equal, like, range and key conditions
 * into property assignments and SetLikeValue, SetRange and SetDetail* calls, bracketing grouped
 * conditions with SubFilterStart and SubFilterEnd. They cover both built-in fields and
 * user-defined detail fields addressed by an MxKey. The access object has to be stored through
 * SetFilters before the hooks run, because the hooks read maAccessObj and only SetFilters and
 * DoKeyFilter's by-ref call assign it here. The three *NoValue overrides intercept the no-value
 * code and turn it into min/max bounds instead of a literal comparison.
 */
using BridaTix;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
    /// <summary>
    /// Search-string front end for one record type. The base class supplies parsing, FieldMap and
    /// the hook order, and this class supplies only the record-specific translation of each
    /// condition.
    /// </summary>
    public class CustomChildSearchString : MxSearchString
    {
        /// <summary>
        /// Target of every filter call in this class. It is assigned by SetFilters, and DoKeyFilter
        /// passes it by ref so the callee may put a different object in its place.
        /// </summary>
        protected ICustomChild maAccessObj;

        /// <summary>
        /// If InitString throws, bFailed stays true and the finally block disposes the half-built
        /// instance before the exception leaves the constructor.
        /// </summary>
        public CustomChildSearchString(IMaHost pMaHost, String sLoginString, String s)
        {
            bool bFailed = true;
            try
            {
                // Host and login are stored before InitString parses s, so both are already in
                // place if parsing fails and the half-built instance is disposed.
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
        /// Parses an empty string and leaves maHost and loginString at whatever the base class
        /// gives them. It follows the same dispose-on-failure pattern as the other constructor, so
        /// an exception from InitString never leaves an undisposed instance behind.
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
        /// The ref parameter is only read. The field receives the object the caller's variable
        /// points to at this moment, and the filter calls that follow mutate that same object.
        /// After the assignment, SetFiltersGeneric runs, so whatever it triggers already sees the
        /// new access object.
        /// </summary>
        public void SetFilters(ref ICustomChild pMaAccessObj)
        {
            this.maAccessObj = pMaAccessObj;
            this.SetFiltersGeneric();
        }

        protected override void DoKeyFilter(String sKeyValue)
        {
            // The field itself is passed by ref, so FillRecordFromKeyString is able to assign a
            // different ICustomChild into maAccessObj. Later hooks then work on that object.
            CustomChild.FillRecordFromKeyString(ref this.maAccessObj, sKeyValue);
        }

        /// <summary>
        /// Each FieldMap key is the bare field name, mapped to an MxFieldInfo named with the "USR:"
        /// prefix. These "USR:" names are the same literals that DoEqualFilter and DoRangeFilter
        /// compare against, so renaming one side alone stops the typed branches from matching.
        /// Every entry allows EQ, LIKE, RANGE, NLIKE and NRANGE. All entries except TEXTNOTESDATA
        /// also allow NEQ, although DoEqualFilter and DoLikeFilter throw for any negated condition.
        /// </summary>
        protected override void SetupFieldInfo()
        {
            // LASTUPDATEDATE is one of only two entries that enable the date search constant;
            // ASSIGNTOSTRING is the other.
            MxFieldInfo lastUpdateDateField = new MxFieldInfo("USR:LASTUPDATEDATE")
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
            this.FieldMap.Add("LASTUPDATEDATE", lastUpdateDateField);
            MxFieldInfo lastUpdateUserField = new MxFieldInfo("USR:LASTUPDATEUSER")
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
            this.FieldMap.Add("LASTUPDATEUSER", lastUpdateUserField);
            MxFieldInfo lastContactTypeField = new MxFieldInfo("USR:LASTCONTACTTYPE")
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
            this.FieldMap.Add("LASTCONTACTTYPE", lastContactTypeField);
            MxFieldInfo lastContactResultField = new MxFieldInfo("USR:LASTCONTACTRESULT")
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
            this.FieldMap.Add("LASTCONTACTRESULT", lastContactResultField);
            MxFieldInfo lastContactDispositionField = new MxFieldInfo("USR:LASTCONTACTDISPOSITION")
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
            this.FieldMap.Add("LASTCONTACTDISPOSITION", lastContactDispositionField);
            // From here the entries are built with property assignments rather than initializers.
            MxFieldInfo number6Field = new MxFieldInfo("USR:NUMBER6");
            number6Field.CanEQ = true;
            number6Field.CanNEQ = true;
            number6Field.CanLIKE = true;
            number6Field.CanNLIKE = true;
            number6Field.CanRANGE = true;
            number6Field.CanNRANGE = true;
            number6Field.SupportDateSearchConstant = false;
            number6Field.SupportUserSearchConstant = false;
            // From here the code calls FieldMap.Add without the this. qualifier; it is the same
            // inherited map as above.
            FieldMap.Add("NUMBER6", number6Field);
            MxFieldInfo number5Field = new MxFieldInfo("USR:NUMBER5");
            number5Field.CanEQ = true;
            number5Field.CanNEQ = true;
            number5Field.CanLIKE = true;
            number5Field.CanNLIKE = true;
            number5Field.CanRANGE = true;
            number5Field.CanNRANGE = true;
            number5Field.SupportDateSearchConstant = false;
            number5Field.SupportUserSearchConstant = false;
            FieldMap.Add("NUMBER5", number5Field);
            MxFieldInfo recordTypeStringField = new MxFieldInfo("USR:RECORDTYPESTRING");
            recordTypeStringField.CanEQ = true;
            recordTypeStringField.CanNEQ = true;
            recordTypeStringField.CanLIKE = true;
            recordTypeStringField.CanNLIKE = true;
            recordTypeStringField.CanRANGE = true;
            recordTypeStringField.CanNRANGE = true;
            recordTypeStringField.SupportDateSearchConstant = false;
            recordTypeStringField.SupportUserSearchConstant = false;
            FieldMap.Add("RECORDTYPESTRING", recordTypeStringField);
            MxFieldInfo ownerStringField = new MxFieldInfo("USR:OWNERSTRING");
            ownerStringField.CanEQ = true;
            ownerStringField.CanNEQ = true;
            ownerStringField.CanLIKE = true;
            ownerStringField.CanNLIKE = true;
            ownerStringField.CanRANGE = true;
            ownerStringField.CanNRANGE = true;
            ownerStringField.SupportDateSearchConstant = false;
            // OWNERSTRING enables the user search constant. So do TEXTNOTESDATA and CLIENTSTRING,
            // and no other entry does.
            ownerStringField.SupportUserSearchConstant = true;
            FieldMap.Add("OWNERSTRING", ownerStringField);
            MxFieldInfo assignToStringField = new MxFieldInfo("USR:ASSIGNTOSTRING");
            assignToStringField.CanEQ = true;
            assignToStringField.CanNEQ = true;
            assignToStringField.CanLIKE = true;
            assignToStringField.CanNLIKE = true;
            assignToStringField.CanRANGE = true;
            assignToStringField.CanNRANGE = true;
            // ASSIGNTOSTRING enables the date search constant rather than the user one, unlike
            // OWNERSTRING just above.
            assignToStringField.SupportDateSearchConstant = true;
            assignToStringField.SupportUserSearchConstant = false;
            FieldMap.Add("ASSIGNTOSTRING", assignToStringField);
            MxFieldInfo userName8Field = new MxFieldInfo("USR:USERNAME8");
            userName8Field.CanEQ = true;
            userName8Field.CanNEQ = true;
            userName8Field.CanLIKE = true;
            userName8Field.CanNLIKE = true;
            userName8Field.CanRANGE = true;
            userName8Field.CanNRANGE = true;
            userName8Field.SupportDateSearchConstant = false;
            userName8Field.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME8", userName8Field);
            MxFieldInfo userName7Field = new MxFieldInfo("USR:USERNAME7");
            userName7Field.CanEQ = true;
            userName7Field.CanNEQ = true;
            userName7Field.CanLIKE = true;
            userName7Field.CanNLIKE = true;
            userName7Field.CanRANGE = true;
            userName7Field.CanNRANGE = true;
            userName7Field.SupportDateSearchConstant = false;
            userName7Field.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME7", userName7Field);
            MxFieldInfo userName6Field = new MxFieldInfo("USR:USERNAME6");
            userName6Field.CanEQ = true;
            userName6Field.CanNEQ = true;
            userName6Field.CanLIKE = true;
            userName6Field.CanNLIKE = true;
            userName6Field.CanRANGE = true;
            userName6Field.CanNRANGE = true;
            userName6Field.SupportDateSearchConstant = false;
            userName6Field.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME6", userName6Field);
            MxFieldInfo userName5Field = new MxFieldInfo("USR:USERNAME5");
            userName5Field.CanEQ = true;
            userName5Field.CanNEQ = true;
            userName5Field.CanLIKE = true;
            userName5Field.CanNLIKE = true;
            userName5Field.CanRANGE = true;
            userName5Field.CanNRANGE = true;
            userName5Field.SupportDateSearchConstant = false;
            userName5Field.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME5", userName5Field);
            MxFieldInfo userName4Field = new MxFieldInfo("USR:USERNAME4");
            userName4Field.CanEQ = true;
            userName4Field.CanNEQ = true;
            userName4Field.CanLIKE = true;
            userName4Field.CanNLIKE = true;
            userName4Field.CanRANGE = true;
            userName4Field.CanNRANGE = true;
            userName4Field.SupportDateSearchConstant = false;
            userName4Field.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME4", userName4Field);
            MxFieldInfo userName3Field = new MxFieldInfo("USR:USERNAME3");
            userName3Field.CanEQ = true;
            userName3Field.CanNEQ = true;
            userName3Field.CanLIKE = true;
            userName3Field.CanNLIKE = true;
            userName3Field.CanRANGE = true;
            userName3Field.CanNRANGE = true;
            userName3Field.SupportDateSearchConstant = false;
            userName3Field.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME3", userName3Field);
            MxFieldInfo userName2Field = new MxFieldInfo("USR:USERNAME2");
            userName2Field.CanEQ = true;
            userName2Field.CanNEQ = true;
            userName2Field.CanLIKE = true;
            userName2Field.CanNLIKE = true;
            userName2Field.CanRANGE = true;
            userName2Field.CanNRANGE = true;
            userName2Field.SupportDateSearchConstant = false;
            userName2Field.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME2", userName2Field);
            MxFieldInfo userName1Field = new MxFieldInfo("USR:USERNAME1");
            userName1Field.CanEQ = true;
            userName1Field.CanNEQ = true;
            userName1Field.CanLIKE = true;
            userName1Field.CanNLIKE = true;
            userName1Field.CanRANGE = true;
            userName1Field.CanNRANGE = true;
            userName1Field.SupportDateSearchConstant = false;
            userName1Field.SupportUserSearchConstant = false;
            FieldMap.Add("USERNAME1", userName1Field);
            // TEXTNOTESDATA sets every operator flag except CanNEQ, so that flag keeps
            // MxFieldInfo's default. It is the only entry built this way.
            MxFieldInfo textNotesDataField = new MxFieldInfo("USR:TEXTNOTESDATA")
            {
                CanEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true,
                SupportDateSearchConstant = false,
                SupportUserSearchConstant = true
            };
            FieldMap.Add("TEXTNOTESDATA", textNotesDataField);
            MxFieldInfo number8Field = new MxFieldInfo("USR:NUMBER8")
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
            FieldMap.Add("NUMBER8", number8Field);
            MxFieldInfo number7Field = new MxFieldInfo("USR:NUMBER7")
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
            FieldMap.Add("NUMBER7", number7Field);
            MxFieldInfo number4Field = new MxFieldInfo("USR:NUMBER4")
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
            FieldMap.Add("NUMBER4", number4Field);
            MxFieldInfo number3Field = new MxFieldInfo("USR:NUMBER3")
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
            FieldMap.Add("NUMBER3", number3Field);
            MxFieldInfo number2Field = new MxFieldInfo("USR:NUMBER2")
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
            FieldMap.Add("NUMBER2", number2Field);
            MxFieldInfo number1Field = new MxFieldInfo("USR:NUMBER1")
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
            FieldMap.Add("NUMBER1", number1Field);
            MxFieldInfo customNumberField = new MxFieldInfo("USR:CUSTOMNUMBER")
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
            FieldMap.Add("CUSTOMNUMBER", customNumberField);
            MxFieldInfo currency4Field = new MxFieldInfo("USR:CURRENCY4")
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
            FieldMap.Add("CURRENCY4", currency4Field);
            MxFieldInfo currency3Field = new MxFieldInfo("USR:CURRENCY3")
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
            FieldMap.Add("CURRENCY3", currency3Field);
            MxFieldInfo currency2Field = new MxFieldInfo("USR:CURRENCY2")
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
            FieldMap.Add("CURRENCY2", currency2Field);
            MxFieldInfo currency1Field = new MxFieldInfo("USR:CURRENCY1")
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
            FieldMap.Add("CURRENCY1", currency1Field);
            // DATE1 through DATE6 are all registered with CanRANGE. DoRangeFilter, however,
            // accepts only DATE1 to DATE4 and throws for DATE5 and DATE6.
            MxFieldInfo date6Field = new MxFieldInfo("USR:DATE6")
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
            FieldMap.Add("DATE6", date6Field);
            MxFieldInfo date5Field = new MxFieldInfo("USR:DATE5")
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
            FieldMap.Add("DATE5", date5Field);
            MxFieldInfo date4Field = new MxFieldInfo("USR:DATE4")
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
            FieldMap.Add("DATE4", date4Field);
            MxFieldInfo date3Field = new MxFieldInfo("USR:DATE3")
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
            FieldMap.Add("DATE3", date3Field);
            MxFieldInfo date2Field = new MxFieldInfo("USR:DATE2")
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
            FieldMap.Add("DATE2", date2Field);
            MxFieldInfo date1Field = new MxFieldInfo("USR:DATE1")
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
            FieldMap.Add("DATE1", date1Field);
            MxFieldInfo vCustomText6Field = new MxFieldInfo("USR:VCUSTOMTEXT6")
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
            FieldMap.Add("VCUSTOMTEXT6", vCustomText6Field);
            MxFieldInfo vCustomText5Field = new MxFieldInfo("USR:VCUSTOMTEXT5")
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
            FieldMap.Add("VCUSTOMTEXT5", vCustomText5Field);
            MxFieldInfo vCustomText4Field = new MxFieldInfo("USR:VCUSTOMTEXT4")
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
            FieldMap.Add("VCUSTOMTEXT4", vCustomText4Field);
            MxFieldInfo vCustomText3Field = new MxFieldInfo("USR:VCUSTOMTEXT3")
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
            FieldMap.Add("VCUSTOMTEXT3", vCustomText3Field);
            MxFieldInfo vCustomText2Field = new MxFieldInfo("USR:VCUSTOMTEXT2")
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
            FieldMap.Add("VCUSTOMTEXT2", vCustomText2Field);
            MxFieldInfo vCustomText1Field = new MxFieldInfo("USR:VCUSTOMTEXT1")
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
            FieldMap.Add("VCUSTOMTEXT1", vCustomText1Field);
            MxFieldInfo customText16Field = new MxFieldInfo("USR:CUSTOMTEXT16")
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
            FieldMap.Add("CUSTOMTEXT16", customText16Field);
            MxFieldInfo customText15Field = new MxFieldInfo("USR:CUSTOMTEXT15")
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
            FieldMap.Add("CUSTOMTEXT15", customText15Field);
            MxFieldInfo customText14Field = new MxFieldInfo("USR:CUSTOMTEXT14")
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
            FieldMap.Add("CUSTOMTEXT14", customText14Field);
            MxFieldInfo customText13Field = new MxFieldInfo("USR:CUSTOMTEXT13")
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
            FieldMap.Add("CUSTOMTEXT13", customText13Field);
            MxFieldInfo customText12Field = new MxFieldInfo("USR:CUSTOMTEXT12")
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
            FieldMap.Add("CUSTOMTEXT12", customText12Field);
            MxFieldInfo customText11Field = new MxFieldInfo("USR:CUSTOMTEXT11")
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
            FieldMap.Add("CUSTOMTEXT11", customText11Field);
            MxFieldInfo customText10Field = new MxFieldInfo("USR:CUSTOMTEXT10")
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
            FieldMap.Add("CUSTOMTEXT10", customText10Field);
            MxFieldInfo customText9Field = new MxFieldInfo("USR:CUSTOMTEXT9")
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
            FieldMap.Add("CUSTOMTEXT9", customText9Field);
            MxFieldInfo customText8Field = new MxFieldInfo("USR:CUSTOMTEXT8")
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
            FieldMap.Add("CUSTOMTEXT8", customText8Field);
            MxFieldInfo customText7Field = new MxFieldInfo("USR:CUSTOMTEXT7")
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
            FieldMap.Add("CUSTOMTEXT7", customText7Field);
            MxFieldInfo customText6Field = new MxFieldInfo("USR:CUSTOMTEXT6")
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
            FieldMap.Add("CUSTOMTEXT6", customText6Field);
            MxFieldInfo customText5Field = new MxFieldInfo("USR:CUSTOMTEXT5")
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
            FieldMap.Add("CUSTOMTEXT5", customText5Field);
            MxFieldInfo customText4Field = new MxFieldInfo("USR:CUSTOMTEXT4")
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
            FieldMap.Add("CUSTOMTEXT4", customText4Field);
            MxFieldInfo customText3Field = new MxFieldInfo("USR:CUSTOMTEXT3")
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
            FieldMap.Add("CUSTOMTEXT3", customText3Field);
            MxFieldInfo customText2Field = new MxFieldInfo("USR:CUSTOMTEXT2")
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
            FieldMap.Add("CUSTOMTEXT2", customText2Field);
            MxFieldInfo customText1Field = new MxFieldInfo("USR:CUSTOMTEXT1")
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
            FieldMap.Add("CUSTOMTEXT1", customText1Field);
            MxFieldInfo clientStringField = new MxFieldInfo("USR:CLIENTSTRING")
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
            FieldMap.Add("CLIENTSTRING", clientStringField);
            // PHONE sets neither SupportDateSearchConstant nor SupportUserSearchConstant, so both
            // keep MxFieldInfo's defaults.
            MxFieldInfo phoneField = new MxFieldInfo("USR:PHONE")
            {
                CanEQ = true,
                CanNEQ = true,
                CanLIKE = true,
                CanNLIKE = true,
                CanRANGE = true,
                CanNRANGE = true
            };
            FieldMap.Add("PHONE", phoneField);
        }

        /// <summary>
        /// Maps the numeric group type onto the first SubFilterStart argument. Only iType 1 yields
        /// true; 0, 2 or any other value yields false. The second argument is always false.
        /// </summary>
        protected override void DoStartFilter(Int32 iType)
        {
            this.maAccessObj.SubFilterStart(1 == iType, false);
        }

        /// <summary>
        /// Closes the group opened by the most recent DoStartFilter. The two calls must stay paired
        /// on the same maAccessObj.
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
            // Reached only when disposing is false, because the true branch returns from inside
            // its try block.
            base.Dispose(false);
        }

        /// <summary>
        /// Handles an equality condition. The first match on the friendly name decides the action:
        /// typed numeric and currency fields are assigned directly, privacy and company fields are
        /// decoded from an MxKey, and owner and record-type fields get their key's Value. Every
        /// other field falls through to SetLikeValue with the raw search text. sField, the storage
        /// name, is used only by the SetLikeValue calls.
        /// </summary>
        protected override void DoEqualFilter(String sFriendlyField, String sField, String sSearch, [MarshalAs(UnmanagedType.I1), In] Boolean bNeg)
        {
            // A negated equality is rejected for every field before anything is changed on
            // maAccessObj.
            if (bNeg)
            {
                throw new MxVerifyFieldSearchStringException(" *** The secondary lookup for the custom child 1 object on the Contact is not yet supported. (" + sFriendlyField);
            }
            // String.CompareTo is culture-sensitive, and a result of 0 means the names are equal
            // under the current culture. Convert.ToInt32 turns "42" into 42, turns a null string
            // into 0, and throws FormatException for non-numeric text or OverflowException beyond
            // the Int32 range.
            if (0 == sFriendlyField.CompareTo("USR:CUSTOMNUMBER"))
            {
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
            // USR:OWNERSTRING and USR:RECORDTYPESTRING skip this whole block and are handled after
            // it by the key lookup at the end of the method. All other names enter here.
            if (0 != sFriendlyField.CompareTo("USR:OWNERSTRING") && 0 != sFriendlyField.CompareTo("USR:RECORDTYPESTRING"))
            {
                // For A:PRIVATE, a non-empty search is read as an MxKey. If the key is for neither
                // of the two accepted object types, Private is set to 874 and nothing else
                // changes. An empty search sets Private to 0. sSearch must not be null, because
                // its Length is read.
                if (0 == sFriendlyField.CompareTo("A:PRIVATE"))
                {
                    if (0 < sSearch.Length)
                    {
                        MxKey mxKey = new MxKey(sSearch);
                        if (!mxKey.IsForObject("{AAF1BF09-8C7F-4538-9529-52C71416E22F}") && !mxKey.IsForObject("{C4EB2ED9-C3F6-4850-BC49-B231B66AB729}"))
                        {
                            this.maAccessObj.Private = 874;
                            return;
                        }
                        // Owner_Id and Private are set together inside one group whose first flag
                        // is true, the same value DoStartFilter passes for iType 1. The key's
                        // Value is upper-cased first, so for example "abc" is stored as "ABC".
                        this.maAccessObj.SubFilterStart(true, false);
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
                    // A:READ follows the A:PRIVATE pattern but sets ReadOnly_Id and ReadPriv
                    // inside the group. Its rejected-key outcome and its empty-search outcome both
                    // assign Private, exactly as the A:PRIVATE branch does.
                    if (0 == sFriendlyField.CompareTo("A:READ"))
                    {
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
                    // CO:COMPANYSTRING requires a key for one of the listed object types; any
                    // other key throws MxKeyTypeException. An accepted key supplies two parts:
                    // Value1 becomes Client_Id and Value2 is converted to Client_Number. If Value2
                    // is not numeric text, Convert.ToInt32 throws after SubFilterStart has already
                    // run.
                    if (0 == sFriendlyField.CompareTo("CO:COMPANYSTRING"))
                    {
                        MxKey mxKey = new MxKey(sSearch);
                        if (!mxKey.IsForObject("{57051D99-D628-4262-B662-BC72840DB312}") && !mxKey.IsForObject("{424A031E-8AD2-4833-A109-44396B2EF641}") && (!mxKey.IsForObject("{3DBB0DD7-4844-4B69-8EC4-2CD5CF8C1636}") && !mxKey.IsForObject("{3DBB0DD5-4844-4B69-8EC4-2CD5CF8C1636}")) && (!mxKey.IsForObject("{57051D9B-D628-4262-B662-BC72840DB312}") && !mxKey.IsForObject("{2AF333AF-F541-4201-AEEF-F4F76F3BB55C}") && (!mxKey.IsForObject("{2AF333AD-F541-4201-AEEF-F4F76F3BB55C}") && !mxKey.IsForObject("{5F3014F9-EEB7-4539-84DB-70E1F1F738F3}"))) && (!mxKey.IsForObject("{AAF1BF09-8C7F-4538-9529-52C71416E22F}") && !mxKey.IsForObject("{57051D9B-D628-4262-B662-BC72840DB312}")))
                        {
                            throw new MxKeyTypeException(sSearch);
                        }
                        this.maAccessObj.SubFilterStart(true, false);
                        this.maAccessObj.Client_Id = mxKey.Value1.ToString();
                        this.maAccessObj.Client_Number = Convert.ToInt32(mxKey.Value2.ToString());
                        this.maAccessObj.SubFilterEnd();
                        return;
                    }
                    else
                    {
                        // Any other friendly name reaches SetLikeValue with the storage field name
                        // and the unchanged search text. A plain equality on a text field
                        // therefore produces the same call as DoLikeFilter.
                        this.maAccessObj.SetLikeValue(sField, sSearch);
                        return;
                    }
                }
            }
            // Only owner and record-type conditions reach this point. A key for the one accepted
            // object type passes its Value, without ToString, to SetLikeValue. Any other key sets
            // Client_Number to 90909 and returns.
            MxKey searchKey = new MxKey(sSearch);
            if (!searchKey.IsForObject("{AAF1BF09-8C7F-4538-9529-52C71416E22F}"))
            {
                this.maAccessObj.Client_Number = 90909;
                return;
            }
            this.maAccessObj.SetLikeValue(sField, searchKey.Value);
        }

        /// <summary>
        /// Like conditions never branch on the field: apart from the rejection of negation, every
        /// field goes straight to SetLikeValue.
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
        /// The whole range is wrapped in one group whose second SubFilterStart argument carries
        /// bNeg, so negation is applied through the group rather than through SetRange. Numeric and
        /// currency bounds are passed through unchanged. For DATE1 to DATE4, sMax is converted with
        /// MxDateTime.ToSearchString and sMin is passed as given. Any other friendly name throws
        /// after the group has been opened.
        /// </summary>
        protected override void DoRangeFilter(String sFriendlyField, String sField, String sMin, String sMax, [MarshalAs(UnmanagedType.I1), In] Boolean bNeg)
        {
            this.maAccessObj.SubFilterStart(false, bNeg);
            // This checks for USR:NUMBER1 through USR:NUMBER8. The currency test below issues the
            // identical SetRange call.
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
                if (0 != sFriendlyField.CompareTo("USR:DATE1") && 0 != sFriendlyField.CompareTo("USR:DATE2") && (0 != sFriendlyField.CompareTo("USR:DATE3") && 0 != sFriendlyField.CompareTo("USR:DATE4")))
                    throw new MxVerifyFieldSearchStringException(" *** Verification on this field is not yet supported. (" + sFriendlyField);
                this.maAccessObj.SetRange(sField, sMin, MxDateTime.ToSearchString(sMax));
            }
            this.maAccessObj.SubFilterEnd();
        }

        /// <summary>
        /// Handles equality on a user-defined detail field. The field key must be an MxKey for one
        /// of the two accepted object types, or MxKeyTypeException is thrown. An empty search
        /// returns without adding any condition. Value1 supplies the detail type id, and bits 8 to
        /// 12 of Value2 supply the data type: 0x0203 (515) shifted right by 8 gives 2, and 2 &amp;
        /// 31 is 2. The no-value code is tried first; otherwise SetDetailIn receives the id, data
        /// type, text and negation flag.
        /// </summary>
        protected override void DoEqualFilterUDF(String sFieldKey, String sSearch, [MarshalAs(UnmanagedType.I1), In] Boolean bNeg)
        {
            MxKey mxKey = new MxKey(sFieldKey);
            if (!mxKey.IsForObject("{AAF1BF0B-8C7F-4538-9529-52C71416E22F}") && !mxKey.IsForObject("{3BBE9D92-8340-4B00-B57A-64205F72E216}"))
                throw new MxKeyTypeException(sFieldKey);
            if (sSearch.Length <= 0)
                return;
            Int32 iTypeID = Convert.ToInt32(mxKey.Value1);
            // The (byte) cast keeps bits 8 to 15 and the & 31 then keeps bits 8 to 12. The
            // resulting value selects the branch in SetUdfFieldNoValue, which builds integer
            // bounds for 0, MxDateTime for 1, MxDouble for 2 and strings for 3.
            Int32 iDataType = (Int32)(byte)(Convert.ToInt32(mxKey.Value2) >> 8) & 31;
            if (SetUdfFieldNoValue(iTypeID, iDataType, sSearch, bNeg))
                return;
            this.maAccessObj.SetDetailIn(iTypeID, iDataType, sSearch, bNeg);
        }

        /// <summary>
        /// Unlike the equal variant, this skips the empty-search check, the data-type decoding and
        /// the no-value check. It passes only the type id from Value1, with the text and bNeg
        /// unchanged.
        /// </summary>
        protected override void DoLikeFilterUDF(String sFieldKey, String sSearch, [MarshalAs(UnmanagedType.I1), In] Boolean bNeg)
        {
            MxKey mxKey = new MxKey(sFieldKey);
            if (!mxKey.IsForObject("{AAF1BF0B-8C7F-4538-9529-52C71416E22F}") && !mxKey.IsForObject("{3BBE9D92-8340-4B00-B57A-64205F72E216}"))
                throw new MxKeyTypeException(sFieldKey);
            this.maAccessObj.SetDetailLike(Convert.ToInt32(mxKey.Value1), sSearch, bNeg);
        }

        protected override void DoExactInFilterUDF(String sFieldKey, String sSearch, [MarshalAs(UnmanagedType.I1), In] Boolean bNeg)
        {
            // The exact-match value is computed before the key is validated, so any exception from
            // GetExactDetailSearchValue surfaces ahead of MxKeyTypeException. Its result replaces
            // sSearch for the SetExactDetailIn call.
            String exactDetailSearchValue = this.GetExactDetailSearchValue(sSearch);
            MxKey mxKey = new MxKey(sFieldKey);
            if (!mxKey.IsForObject("{AAF1BF0B-8C7F-4538-9529-52C71416E22F}") && !mxKey.IsForObject("{3BBE9D92-8340-4B00-B57A-64205F72E216}"))
                throw new MxKeyTypeException(sFieldKey);
            Int32 iTypeID = Convert.ToInt32(mxKey.Value1);
            sSearch = exactDetailSearchValue;
            this.maAccessObj.SetExactDetailIn(iTypeID, sSearch, bNeg);
        }

        /// <summary>
        /// Builds a range on a user-defined detail field, with the data type from Value2 choosing
        /// how the bounds are shaped. Type 2 gets doubles, type 3 gets a padded upper string, a
        /// month-and-day date gets MMDD strings, and other dates get a converted upper bound. index
        /// starts at 3, so the string path is the fallback.
        /// </summary>
        protected override void DoRangeFilterUDF(String sFieldKey, String sMin, String sMax, [MarshalAs(UnmanagedType.I1), In] Boolean bNeg)
        {
            MxKey mxKey = new MxKey(sFieldKey);
            if (!mxKey.IsForObject("{AAF1BF0B-8C7F-4538-9529-52C71416E22F}") && !mxKey.IsForObject("{3BBE9D92-8340-4B00-B57A-64205F72E216}"))
                throw new MxKeyTypeException(sFieldKey);
            Int32 iTypeID = 0;
            Int32 index = 3;
            Boolean bMonthAndDay = false;
            // Conversion failures are swallowed. If Value1 cannot be converted, iTypeID stays 0
            // and the method returns below without adding a condition. If only Value2 fails, index
            // stays 3 and bMonthAndDay stays false, so the bounds are treated as strings.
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
            // A type id of zero or less, whether converted or left at its default, adds no
            // condition at all.
            if (iTypeID <= 0)
                return;
            String sMaxBound = sMax;
            String sMinBound = sMin;
            // For dates, the month-and-day form is used when Value2 asked for it or when both
            // bounds begin with "^". Both bounds are converted, then characters 5 to 6 and 8 to 9
            // are joined. For a converted value laid out as yyyy-MM-dd, this yields MMDD, so
            // "…-03-15…" becomes "0315". A converted string shorter than 10 characters makes
            // Substring throw ArgumentOutOfRangeException.
            if (1 == index)
            {
                if (bMonthAndDay || 0 == sMin.IndexOf("^") && 0 == sMax.IndexOf("^"))
                {
                    index = 4;
                    String sMinDate = MxDateTime.ToSearchString(sMin);
                    String sMaxDate = MxDateTime.ToSearchString(sMax);
                    sMinBound = sMinDate.Substring(5, 2) + sMinDate.Substring(8, 2);
                    sMaxBound = sMaxDate.Substring(5, 2) + sMaxDate.Substring(8, 2);
                }
                else
                    sMaxBound = MxDateTime.ToSearchString(sMax);
            }
            // Numeric bounds are parsed with the invariant culture, and each side falls back to
            // its own limit independently. With sMin "" and sMax "12.5", the range passed on is
            // -999999999 to 12.5. The bounds are boxed doubles, not strings.
            if (2 == index)
            {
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
                // Ten 'z' characters are appended so that values beginning with sMax still sort
                // below the upper bound: with sMax "Smith", "Smithson" falls within the range.
                // This is the same padding SetUdfFieldNoValue uses for string no-value bounds.
                var nlsMax = sMax + "zzzzzzzzzz";
                this.maAccessObj.SetDetailRange(iTypeID, 3, sMin, nlsMax, bNeg);
            }
            else
                this.maAccessObj.SetDetailRange(iTypeID, index, sMinBound, sMaxBound, bNeg);
        }

        /// <summary>
        /// Returns false, so the caller goes on with a normal filter, unless searchCondition equals
        /// m_NoValueAssignedCode ignoring case. On a match it builds a range covering the data
        /// type's whole value set. With isNot, that range is applied directly. Without isNot, the
        /// same range is wrapped in a group whose second flag is true, the position DoRangeFilter
        /// fills with bNeg.
        /// </summary>
        protected override bool SetUdfFieldNoValue(Int32 udfTypeId, Int32 udfDataType, String searchCondition, [MarshalAs(UnmanagedType.I1), In] Boolean isNot)
        {
            if (0 != String.Compare(searchCondition, m_NoValueAssignedCode, true))
                return false;
            Object oMax = null;
            Object oMin = null;
            switch (udfDataType)
            {
                case 0:
                    oMin = 0;
                    // The upper bound is 2147483646, which is Int32.MaxValue minus 1.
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
                case 3:
                    oMin = "^";
                    oMax = new String('z', 10);
                    // A data type outside 0 to 3 leaves oMin and oMax null, and SetDetailRange
                    // still receives them.
                    break;
            }
            if (isNot)
            {
                this.maAccessObj.SetDetailRange(udfTypeId, udfDataType, oMin, oMax, false);
            }
            else
            {
                this.maAccessObj.SubFilterStart(true, true);
                Boolean bFailed = true;
                try
                {
                    this.maAccessObj.SetDetailRange(udfTypeId, udfDataType, oMin, oMax, false);
                    bFailed = false;
                }
                finally
                {
                    // SubFilterEnd runs only if SetDetailRange returned normally. If it throws,
                    // the exception propagates with the group left open.
                    if (!bFailed)
                        this.maAccessObj.SubFilterEnd();
                }
            }
            // Returning true tells the caller the condition has been fully handled, so
            // DoEqualFilterUDF skips SetDetailIn.
            return true;
        }

        /// <summary>
        /// This is the no-value check for basic fields, keyed by a field-type code in which 1 is
        /// date, 2 is number and 3 is text. On a case-insensitive match with the no-value code it
        /// sets a one-sided or two-sided bound and returns true. Any other fieldType also returns
        /// true, but after setting nothing.
        /// </summary>
        protected override bool SetBasicFieldNoValue(String fieldName, Int32 fieldType, String searchCondition, [MarshalAs(UnmanagedType.I1), In] Boolean isNot)
        {
            if (0 != String.Compare(searchCondition, m_NoValueAssignedCode, true))
                return false;
            if (1 == fieldType)
            {
                // Without isNot, the value is capped at MxDateTime.MinValue. With isNot, it is
                // required to be at least MxDateTime.MinValue. Both use false as the third
                // argument.
                if (!isNot)
                    this.maAccessObj.SetMaxValue(fieldName, (Object)MxDateTime.MinValue, false);
                else
                    this.maAccessObj.SetMinValue(fieldName, (Object)MxDateTime.MinValue, false);
            }
            else if (2 == fieldType)
            {
                Double dMax = MxDouble.MaxValue;
                Double dMin = MxDouble.MinValue;
                // Both limits are turned into text with Double.ToString, which uses the current
                // culture. The fourth argument is !isNot, so it is true for a plain no-value
                // search and false for its negation.
                this.maAccessObj.SetFilterRange(fieldName, (Object)dMin.ToString(), (Object)dMax.ToString(), !isNot, false);
            }
            else if (3 == fieldType)
            {
                // Text fields use "^" as the bound. The negated form sets a minimum with true as
                // the third argument, and the plain form sets a maximum with false.
                if (isNot)
                    this.maAccessObj.SetMinValue(fieldName, (Object)"^", true);
                else
                    this.maAccessObj.SetMaxValue(fieldName, (Object)"^", false);
            }
            return true;
        }

        /// <summary>
        /// Same no-value check for a basic user-defined field, using 0 as the bound. The plain form
        /// calls SetMaxValue with true, and the negated form calls SetMinValue with false.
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
