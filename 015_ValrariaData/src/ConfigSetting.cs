/*
 * Holds one configuration record as a set of Mx field objects and moves it to and from an IConfig
 * record. Reset builds the fields on first use and only clears them on later calls.
 * OverwriteFromExternalObject loads a record into the fields, and CopyToExternalObject writes back
 * the fields that FieldPublicEqual flags, with an optional encrypted path for the string value.
 * The object key in m_key is always rebuilt from RecordId, so every path that changes RecordId
 * ends by calling UpdateObjectKey. ConstructTypedObjectKey and ResetKey parse such a key back into
 * a record id.
 */
using System;
using System.Text;
using System.Data.OleDb;
using System.Runtime.ExceptionServices;
using BridaTix;

namespace Valraria.Data
{
    [Serializable]
    public class ConfigSetting : MxAbObject
    {
        // Search field names of the key and task codes.
        internal const string KEY_CODE = "KeyCode";
        internal const string TASK_CODE = "TaskCode";
        // The search field names under the names their callers use.
        internal const string m_sFLD_KEYCODE = KEY_CODE;
        internal const string m_sFLD_TASKCODE = TASK_CODE;
        internal const string m_sFLD_SUBKEYCODE = "SubKeyCode";
        // Sub key of the key field setting of an address book list (it holds its own name).
        internal const string m_sSUBKEYCODE_AB_KEY_FIELD = "m_sSUBKEYCODE_AB_KEY_FIELD";
        /// <summary>
        /// Each Mx field stays null until Reset creates it. The constructor runs Reset, so every
        /// constructed instance has all of them, and the other methods dereference them without
        /// null checks.
        /// </summary>
        public MxInteger RecordId;
        public MxString ApplicationCode;
        public MxString TaskCode;
        public MxString KeyCode;
        public MxString SubKeyCode;
        public MxString KeyName;
        public MxString KeyDescription;
        public MxInteger Flag;
        public MxDateTime CreationDate;
        public MxDateTime LastModifyDate;
        public MxInteger IntegerValue;
        public MxString StringValue;
        /// <summary>
        /// Only CopyToExternalObject reads this flag. Reset sets it back to false, so it must be
        /// set again after every Reset.
        /// </summary>
        public Boolean EncryptStringValueOnSave;

        public ConfigSetting()
            : base()
        {
            // If Reset throws, constructed is still false and the finally block disposes the base
            // before the exception leaves the constructor. On success the base is left alone.
            Boolean constructed = false;
        try
        {
            this.Reset();
            constructed = true;
        }
        finally
        {
            if( !constructed )
            {
                base.Dispose( true );
            }
        }
            return;
        }

        void Terminate()
        {
            return;
        }

        public void Reset()
        {
            // Every field below follows the same two-way pattern. An existing field object only
            // has its value cleared; a missing one is created, stored in its member and added to
            // FieldList. Because of this, repeated Reset calls never add a field to FieldList
            // twice. FieldList order follows the order of these blocks.
            MxInteger mpRecordId = RecordId;
            if( (MxInteger) mpRecordId != null )
            {
                MxInteger recordId = (MxInteger) mpRecordId;
                recordId.m_iValue = 0;
            }
            else
            {
                MxInteger recordId;
                String sDescription;
                // The description text is looked up only when populateFieldLabels is set;
                // otherwise it is empty. The field name itself is always looked up.
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxF657_ID");
                else
                    sDescription = System.String.Empty;

                // RecordId is declared with range 1 to 1000000 and then given 0 directly, outside
                // that range. CopyToExternalObject treats 0 as no record id.
                recordId = new MxInteger( StringResourceManager.GetString("MxF3054_RecordId"), sDescription, 1, 1000000, false);
                RecordId = recordId;
                FieldList.Add( recordId);
                recordId.m_iValue = 0;
            }
            MxString mpApplicationCode = ApplicationCode;
            if( (MxString) mpApplicationCode != null )
            {
                MxString applicationCode = (MxString) mpApplicationCode;
                applicationCode.m_sValue = "";
            }
            else
            {
                MxString applicationCode;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD1278_ApplicationCode");
                else
                    sDescription = System.String.Empty;

                applicationCode = new MxString( StringResourceManager.GetString("MxF7319_AppCode"), sDescription, 0, 32, true);
                ApplicationCode = applicationCode;
                FieldList.Add( applicationCode);
            }
            MxString mpTaskCode = TaskCode;
            if( (MxString) mpTaskCode != null )
            {
                MxString TaskCode = (MxString) mpTaskCode;
                TaskCode.m_sValue = "";
            }
            else
            {
                MxString TaskCode;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD1279_TaskCode");
                else
                    sDescription = System.String.Empty;

                TaskCode = new MxString( StringResourceManager.GetString("MxF7324_TaskCode"), sDescription, 0, 32, true);
                this.TaskCode = TaskCode;
                FieldList.Add( TaskCode);
            }
            MxString mpKeyCode = KeyCode;
            if( (MxString) mpKeyCode != null )
            {
                MxString KeyCode = (MxString) mpKeyCode;
                KeyCode.m_sValue = "";
            }
            else
            {
                MxString KeyCode;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD1280_KeyCode");
                else
                    sDescription = System.String.Empty;

                KeyCode = new MxString( StringResourceManager.GetString("MxF7000_Key"), sDescription, 0, 32, true);
                this.KeyCode = KeyCode;
                FieldList.Add( KeyCode);
            }
            MxString mpSubKeyCode = SubKeyCode;
            if( (MxString) mpSubKeyCode != null )
            {
                MxString SubKeyCode = (MxString) mpSubKeyCode;
                SubKeyCode.m_sValue = "";
            }
            else
            {
                MxString SubKeyCode;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD1281_SubKeyCode");
                else
                    sDescription = System.String.Empty;

                SubKeyCode = new MxString( StringResourceManager.GetString("MxF5534_SubKey"), sDescription, 0, 32, true);
                this.SubKeyCode = SubKeyCode;
                FieldList.Add( SubKeyCode);
            }
            MxString mpKeyName = KeyName;
            if( (MxString) mpKeyName != null )
            {
                MxString keyName = (MxString) mpKeyName;
                keyName.m_sValue = "";
            }
            else
            {
                MxString keyName;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD1282_KeyName");
                else
                    sDescription = System.String.Empty;

                keyName = new MxString( StringResourceManager.GetString("MxF7144_KeyName"), sDescription, 0, 64, true);
                KeyName = keyName;
                FieldList.Add( keyName);
            }
            MxString mpKeyDescription = KeyDescription;
            if( (MxString) mpKeyDescription != null )
            {
                MxString KeyDescription = (MxString) mpKeyDescription;
                KeyDescription.m_sValue = "";
            }
            else
            {
                MxString KeyDescription;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD1283_KeyDescription");
                else
                    sDescription = System.String.Empty;

                KeyDescription = new MxString( StringResourceManager.GetString("MxF6901_Description"), sDescription, 0, 250, true);
                this.KeyDescription = KeyDescription;
                FieldList.Add( KeyDescription);
            }
            MxInteger mpFlag = Flag;
            if( (MxInteger) mpFlag != null )
            {
                MxInteger Flag = (MxInteger) mpFlag;
                Flag.m_iValue = 0;
            }
            else
            {
                MxInteger Flag;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD1284_Flag");
                else
                    sDescription = System.String.Empty;

                Flag = new MxInteger( StringResourceManager.GetString("MxF6989_Flag"), sDescription, 0, 255, true);
                this.Flag = Flag;
                FieldList.Add( Flag);
            }
            MxDateTime mpCreationDate = CreationDate;
            if( (MxDateTime) mpCreationDate != null )
            {
                MxDateTime CreationDate = (MxDateTime) mpCreationDate;
                // Date fields are cleared by assigning an empty string through ValueNoCheck, not a
                // DateTime value.
                CreationDate.ValueNoCheck = "";
            }
            else
            {
                MxDateTime CreationDate;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD1285_CreationDate");
                else
                    sDescription = System.String.Empty;

                CreationDate = new MxDateTime( StringResourceManager.GetString("MxF6506_Created"), sDescription, false, true);
                this.CreationDate = CreationDate;
                FieldList.Add( CreationDate);
            }
            MxDateTime mpLastModifyDate = LastModifyDate;
            if( (MxDateTime) mpLastModifyDate != null )
            {
                MxDateTime LastModifyDate = (MxDateTime) mpLastModifyDate;
                LastModifyDate.ValueNoCheck = "";
            }
            else
            {
                MxDateTime LastModifyDate;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD1286_ModifiedDate");
                else
                    sDescription = System.String.Empty;

                LastModifyDate = new MxDateTime( StringResourceManager.GetString("MxF6790_Modified"), sDescription, false, true);
                this.LastModifyDate = LastModifyDate;
                FieldList.Add( LastModifyDate);
            }
            MxInteger mpIntegerValue = IntegerValue;
            if( (MxInteger) mpIntegerValue != null )
            {
                MxInteger IntegerValue = (MxInteger) mpIntegerValue;
                IntegerValue.m_iValue = 0;
            }
            else
            {
                MxInteger IntegerValue;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD1287_IntegerValue");
                else
                    sDescription = System.String.Empty;

                // IntegerValue accepts the full Int32 range, so any value read from
                // IConfig.IntValue fits.
                IntegerValue = new MxInteger( StringResourceManager.GetString("MxF6907_Value"), sDescription, Int32.MinValue, Int32.MaxValue, true);
                this.IntegerValue = IntegerValue;
                FieldList.Add( IntegerValue);
            }
            MxString mpStringValue = StringValue;
            if( (MxString) mpStringValue != null )
            {
                MxString StringValue = (MxString) mpStringValue;
                StringValue.m_sValue = "";
            }
            else
            {
                MxString StringValue;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD1288_StringValue");
                else
                    sDescription = System.String.Empty;

                StringValue = new MxString( StringResourceManager.GetString("MxF6945_Text"), sDescription, 0, 2048, true);
                this.StringValue = StringValue;
                FieldList.Add( StringValue);
            }
            //This field isn't for searching, so we don't want to add it to the FieldList
            EncryptStringValueOnSave = false;
            // The key is rebuilt last so that it reflects the cleared RecordId.
            UpdateObjectKey();
        }

        /// <summary>
        /// Copies every IConfig column straight into the field values through m_sValue, m_iValue
        /// and ValueNoCheck. It needs the fields built by Reset. EncryptStringValueOnSave is not
        /// touched. It always returns true.
        /// </summary>
        internal Boolean OverwriteFromExternalObject( IConfig pExternalObject )
        {
            Int32 recordId = pExternalObject.Record_Id;
            this.RecordId.m_iValue = recordId;

            String appCode = pExternalObject.AppCode;
            ApplicationCode.m_sValue = appCode;
            String taskCode = pExternalObject.TaskCode;
            TaskCode.m_sValue = taskCode;
            String keyCode = pExternalObject.KeyCode;
            KeyCode.m_sValue = keyCode;
            String subKeyCode = pExternalObject.SubKeyCode;
            SubKeyCode.m_sValue = subKeyCode;
            String keyName = pExternalObject.KeyName;
            KeyName.m_sValue = keyName;
            String keyDescription = pExternalObject.KeyDescription;
            KeyDescription.m_sValue = keyDescription;
            Int32 flag = pExternalObject.Flag;
            Flag.m_iValue = flag;
            // The raw date values go through ValueNoCheck here, while CopyToExternalObject reads
            // them back through Value.
            CreationDate.ValueNoCheck = pExternalObject.Create_Date;
            LastModifyDate.ValueNoCheck = pExternalObject.Last_Modify_Date;
            Int32 intValue = pExternalObject.IntValue;
            IntegerValue.m_iValue = intValue;
            String charValue = pExternalObject.CharValue;
            StringValue.m_sValue = charValue;

            // RecordId has just changed, so the key is rebuilt from it.
            UpdateObjectKey();
            return true;
        }

        /// <summary>
        /// Writes fields into the target one by one and reports through rlmpChanged. It returns
        /// false without writing anything when field flags are honoured and RecordId is 0;
        /// otherwise it returns true. With pbIgnoreFieldFlags set, a record id of 0 is still copied
        /// like any other field.
        /// </summary>
        internal virtual Boolean CopyToExternalObject( IConfig lmpTargetExternalObject,
            Boolean pbIgnoreFieldFlags,
            ref Boolean rlmpChanged)
        {
            // rlmpChanged starts false so that a caller passing true sees only changes from this
            // call.
            rlmpChanged = false;
            if( !pbIgnoreFieldFlags)
            {
                if( 0 == this.RecordId.m_iValue)
                {
                    return false;
                }
            }

            Int32 recordId = this.RecordId.m_iValue;
            // A target column is assigned only when FieldPublicEqual returns true for its current
            // value and the field value. The same rlmpChanged reference goes to every call.
            if( FieldPublicEqual( lmpTargetExternalObject.Record_Id, recordId, ref rlmpChanged))
            {
                lmpTargetExternalObject.Record_Id = this.RecordId.m_iValue;
            }

            String appCode = this.ApplicationCode.m_sValue;
            if( FieldPublicEqual( lmpTargetExternalObject.AppCode, appCode, ref rlmpChanged))
            {
                lmpTargetExternalObject.AppCode = this.ApplicationCode.m_sValue;
            }

            String taskCode = this.TaskCode.m_sValue;
            if( FieldPublicEqual( lmpTargetExternalObject.TaskCode, taskCode, ref rlmpChanged))
            {
                lmpTargetExternalObject.TaskCode = this.TaskCode.m_sValue;
            }

            String keyCode = this.KeyCode.m_sValue;
            if( FieldPublicEqual( lmpTargetExternalObject.KeyCode, keyCode, ref rlmpChanged))
            {
                lmpTargetExternalObject.KeyCode = this.KeyCode.m_sValue;
            }

            String subKeyCode = this.SubKeyCode.m_sValue;
            if( FieldPublicEqual( lmpTargetExternalObject.SubKeyCode, subKeyCode, ref rlmpChanged))
            {
                lmpTargetExternalObject.SubKeyCode = this.SubKeyCode.m_sValue;
            }

            String keyName = this.KeyName.m_sValue;
            if( FieldPublicEqual( lmpTargetExternalObject.KeyName, keyName, ref rlmpChanged))
            {
                lmpTargetExternalObject.KeyName = this.KeyName.m_sValue;
            }

            String keyDescription = this.KeyDescription.m_sValue;
            if( FieldPublicEqual( lmpTargetExternalObject.KeyDescription, keyDescription, ref rlmpChanged))
            {
                lmpTargetExternalObject.KeyDescription = this.KeyDescription.m_sValue;
            }

            Int32 flag = this.Flag.m_iValue;
            if( FieldPublicEqual( lmpTargetExternalObject.Flag, flag, ref rlmpChanged))
            {
                lmpTargetExternalObject.Flag = this.Flag.m_iValue;
            }

            if( FieldPublicEqual( lmpTargetExternalObject.Create_Date, this.CreationDate.Value, ref rlmpChanged))
            {
                lmpTargetExternalObject.Create_Date = this.CreationDate.Value;
            }

            if( FieldPublicEqual( lmpTargetExternalObject.Last_Modify_Date, this.LastModifyDate.Value, ref rlmpChanged))
            {
                lmpTargetExternalObject.Last_Modify_Date = this.LastModifyDate.Value;
            }

            Int32 intValue = this.IntegerValue.m_iValue;
            if( FieldPublicEqual( lmpTargetExternalObject.IntValue, intValue, ref rlmpChanged))
            {
                lmpTargetExternalObject.IntValue = this.IntegerValue.m_iValue;
            }

            // With encryption on and a non-empty string value, the value goes through
            // SetEncryptedValue and the method returns at once. CharValue is then never compared,
            // and rlmpChanged is forced to true. An empty value falls through to the plain
            // comparison below.
            if( this.EncryptStringValueOnSave)
            {
                String encryptValue = this.StringValue.m_sValue;
                if( 0 < encryptValue.Length)
                {
                    lmpTargetExternalObject.SetEncryptedValue( this.StringValue.m_sValue );
                    rlmpChanged = true;
                    return true;
                }
            }

            String charValue = this.StringValue.m_sValue;
            if( FieldPublicEqual( lmpTargetExternalObject.CharValue, charValue, ref rlmpChanged))
            {
                lmpTargetExternalObject.CharValue = this.StringValue.m_sValue;
            }
            return true;
        }


        /// <summary>
        /// The key pairs the ConfigSetting object-name resource with the text of RecordId. Reset,
        /// OverwriteFromExternalObject and ResetKey all call it after changing RecordId.
        /// </summary>
        internal void UpdateObjectKey()
        {
            m_key.ObjectName = StringResourceManager.GetString("MxF3668_ConfigSetting");
            m_key.Value = RecordId.ToString();
        }

        /// <summary>
        /// Passes this object's current key text to ConstructTypedObjectKey, so it only sets the
        /// target's id when RecordId is positive.
        /// </summary>
        internal void CreateObjectKey( ref IConfig lmpTargetExternalObject)
        {
            ConstructTypedObjectKey( ref lmpTargetExternalObject, this.m_key.ToString() );
            return;
        }

        /// <summary>
        /// Parses the key and throws MxKeyTypeException if it does not name a ConfigSetting. The
        /// value goes through Convert.ToInt32, which throws on text that is not an Int32.
        /// </summary>
        internal static void ConstructTypedObjectKey( ref IConfig lmpTargetExternalObject, String key)
        {
            MxKey objectKey = new MxKey(key);
            Boolean isForObject = objectKey.IsForObject( StringResourceManager.GetString("MxF3668_ConfigSetting"));
            if( !isForObject)
            {
                throw new MxKeyTypeException( key);
            }
            Int32 recId = System.Convert.ToInt32( objectKey.Value);
            // Only positive ids are written. A key that parses to 42 sets Record_Id to 42, while
            // one that parses to 0 or less leaves the target's Record_Id unchanged.
            if( 0 < recId)
            {
                lmpTargetExternalObject.Record_Id = recId;
            }
        }

        /// <summary>
        /// Makes the same key type check as ConstructTypedObjectKey, but stores the parsed id even
        /// when it is 0 or negative. It then rebuilds m_key from it.
        /// </summary>
        public override void ResetKey(string sKey)
        {
            MxKey objectKey = new MxKey(sKey);
            Boolean isForObject = objectKey.IsForObject( StringResourceManager.GetString("MxF3668_ConfigSetting"));
            if( !isForObject)
            {
                throw new MxKeyTypeException(sKey);
            }
            Int32 recId = Convert.ToInt32(objectKey.Value);
            this.RecordId.m_iValue = recId;
            UpdateObjectKey();
        }


        /// <summary>
        /// The attribute lets this method see corrupted-state exceptions on the .NET Framework.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose( Boolean disposing)
        {
            if( disposing)
            {
                // The base is disposed in the finally block, so it runs even when Terminate
                // throws. On the finalizer path (disposing false) only the base is disposed.
                try
                {
                    this.Terminate();
                }
                finally
                {
                    base.Dispose( true);
                }
                return;
            }
            base.Dispose( false);
        }
    }
}
