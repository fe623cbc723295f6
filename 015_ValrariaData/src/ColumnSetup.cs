/*
 * Holds one column setup record as Mx field objects registered in FieldList, and copies it to and
 * from a BridaTix.IColumns database row. The constructor calls Reset, which creates each field on
 * first use and only clears its value on later calls, then reapplies the field rules and computes
 * the key. LoadFromMxAccess and SaveToMxAccess both need the fields that Reset creates, and they
 * translate between user keys and database ids through User. The key is the column setup object
 * name plus ColumnSetupId and ObjectType, and the static helpers build and parse keys of that same
 * shape.
 */
using System;

namespace Valraria.Data {
  /// <summary>
  ///   Define ColumnSetup Object.
  /// </summary>
  [Serializable]
  public class ColumnSetup : MxAbObject {
    /// <summary>Activity kinds a column setup is for (its Entry_Type); NonSpecificTypes when none is named.</summary>
    public enum Type { NonSpecificTypes = 0, Task = 1, CallRecord = 2, Activity = 3, Event = 4, All = 5 }

  #region Variables

    public MxString Name;
    /// <summary>
    /// Holds the row's Entry_Type and forms the second part of the key, so a change to it needs
    /// Calc_key before key lookups match.
    /// </summary>
    public MxInteger ObjectType;
    public MxDateTime LastModifyDate;
    /// <summary>
    /// Holds a user or group key rather than a database id; an empty value is saved as Private 0.
    /// </summary>
    public MxString Owner;
    /// <summary>
    /// Only kept when Owner is set: Load clears it unless both Private and ReadPriv are nonzero,
    /// and Save ignores its value when Owner is empty.
    /// </summary>
    public MxString ReadAccess;
    public MxString Creator;

    public MxInteger ColumnSetupId;

    /// <summary>
    /// JSON tag to wrap this object.
    /// </summary>
    public MxString Tag;

  #endregion


    /// <summary>
    /// If Reset throws, bOK stays false and the finally block disposes the base before the
    /// exception propagates, so a half-built object releases what the base holds.
    /// </summary>
    public ColumnSetup() {
      bool bOK = false;

      try {
        Reset();
        bOK = true;
      }
      finally {
        if (! bOK) {
          base.Dispose(true);
        }
      }
    }

/// <summary>
///   Reset all the fields to their persistent defaults if they are loaded
/// </summary>
    public void Reset() {
      // Each block creates its field and adds it to FieldList only when the field is still null,
      // and otherwise just clears the value, so repeated Resets never add duplicates to FieldList
      // and the existing field objects stay in place.
      if (ColumnSetupId == null) {
        if (populateFieldLabels) {
          ColumnSetupId = new MxInteger(Fields.FIELD_SETUP_COLUMN_ID, Fields.FIELD_ID_L_SETUP_VIEWID, 1, 1000000, false);
        } else {
          ColumnSetupId = new MxInteger(Fields.FIELD_SETUP_COLUMN_ID, "", 1, 1000000, false);
        }
        FieldList.Add(ColumnSetupId);
      } else {
        // After a Reset, both the id and the type are 0, and Calc_key builds the key from those
        // cleared values.
        ColumnSetupId.m_iValue = 0;
      }


      if (Name == null) {
        if (populateFieldLabels) {
          Name = new MxString(Fields.FIELD_DESCRIPTION, Fields.FIELD_ID_L_SETUP_NAME, 1, 48, true);
        } else {
          Name = new MxString(Fields.FIELD_DESCRIPTION, "", 1, 48, true);
        }       
        FieldList.Add(Name);
      } else { 
        Name.m_sValue = "";
      } 

      if (ObjectType == null) {
        if (populateFieldLabels) {
          ObjectType = new MxInteger(Fields.FIELD_ENTRY_TYPE, Fields.FIELD_ID_L_SETUP_OBJECT_TYPE, 0, 4, true);
        } else {
          ObjectType = new MxInteger(Fields.FIELD_ENTRY_TYPE, "", 0, 4, true);
        }
        FieldList.Add(ObjectType);
      } else { 
        ObjectType.m_iValue = 0;  
      }

      if (LastModifyDate == null) {
        if (populateFieldLabels) {
          LastModifyDate = new MxDateTime(Fields.FIELD_LAST_MODIFY_DATE, Fields.FIELD_ID_L_SETUP_LAST_MODIFY_DATE, false, true);
        } else {
          LastModifyDate = new MxDateTime(Fields.FIELD_LAST_MODIFY_DATE, "", false, true);
        }
        FieldList.Add(LastModifyDate);
      } else { 
        LastModifyDate.ValueNoCheck = "";
      }

      if (Owner == null) {
        if (populateFieldLabels) {
          Owner = new MxString(Fields.FIELD_OWNER_ID, Fields.FIELD_ID_L_SETUP_OWNER_ID, 0, 500, true);
        } else {
          Owner = new MxString(Fields.FIELD_OWNER_ID, "", 0, 500, true);
        }
        FieldList.Add(Owner);
      } else { 
        Owner.m_sValue = "";
      }
      
      if (ReadAccess == null) {
        if (populateFieldLabels) {
          ReadAccess = new MxString(Fields.FIELD_READONLY_ID, Fields.FIELD_ID_L_SETUP_READONLY_ID, 0, 500, true);
        } else {
          ReadAccess = new MxString(Fields.FIELD_READONLY_ID, "", 0, 500, true);
        }
        FieldList.Add(ReadAccess);
      } else { 
        ReadAccess.m_sValue = "";
      }

      if (Creator == null) {
        if (populateFieldLabels) {
          Creator = new MxString(Fields.FIELD_CREATOR_ID, Fields.FIELD_ID_L_SETUP_CREATOR_ID, 0, 500, true);
        } else {
          Creator = new MxString(Fields.FIELD_CREATOR_ID, "", 0, 500, true);
        }
        FieldList.Add(Creator);
      } else { 
        Creator.m_sValue = "";
      }

      if (Tag == null) {
        if (populateFieldLabels) {
          Tag = new MxString(Fields.FIELD_TAG_INFO, Fields.FIELD_ID_L_SETUP_TAG_INFO, 0, 255, true);
        } else {
          Tag = new MxString(Fields.FIELD_TAG_INFO, "", 0, 255, true);
        }
        FieldList.Add(Tag);
      } else { 
        Tag.m_sValue = "";  
      }

   
      // These rules are set on every Reset, after the creation blocks, so they apply whether the
      // fields were just made or reused.
      Name.m_bMandatory = true;
      Owner.m_bMustBeUserOrGroupKey = true;

      // The enum values are converted to int because the option list ids are stored as integers on
      // the fields.
      int optionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
      Owner.m_iOptionListId = optionListId;
      Owner.m_bOptionListExclusive = true;
      ReadAccess.m_bMustBeUserOrGroupKey = true;

      int optionListId1 = System.Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
      ReadAccess.m_iOptionListId = optionListId1;
      ReadAccess.m_bOptionListExclusive = true;

      // Runs last so that the key reflects the cleared id and type.
      Calc_key();
    }


    /// <summary>
    /// Copies the row into the fields, converting creator, owner and read ids into user keys; it
    /// returns true on every path and needs the fields that Reset created.
    /// </summary>
    internal bool LoadFromMxAccess(BridaTix.IColumns pdbSetup) {
      int iColSetupID = pdbSetup.Setup_Id;

      ColumnSetupId.m_iValue = iColSetupID;
      Name.m_sValue = pdbSetup.Description;
      Creator.m_sValue = User.GetUserKeyFromId(pdbSetup.Creator_Id);		
      ObjectType.m_iValue = pdbSetup.Entry_Type;
      LastModifyDate.FullDateValueNoCheck = pdbSetup.Last_Modify_Date;
      // A null Tag in the row is stored as an empty string.
      Tag.m_sValue = (pdbSetup.Tag == null) ? "" : pdbSetup.Tag;
    
      // Example: Private 1 with ReadPriv 0 sets Owner from Owner_Id and clears ReadAccess, while
      // Private 0 clears both, whatever ReadPriv holds.
      if (0 != pdbSetup.Private) {
        Owner.m_sValue = User.GetUserKeyFromId(pdbSetup.Owner_Id);           
        if (0 != pdbSetup.ReadPriv) {
          ReadAccess.m_sValue = User.GetUserKeyFromId(pdbSetup.ReadOnly_Id);                     
        } else {
          ReadAccess.m_sValue = "";            
        }
      } else {
        Owner.m_sValue = "";	
        ReadAccess.m_sValue = "";
      }
      // Recalculated because the id and the type may have changed.
      Calc_key();
      return true;
    }

    
    /// <summary>
    /// Each database property is written only when FieldPublicEqual reports a difference, which also sets
    /// bChangeMade, so an unchanged record stays unmodified.
    /// </summary>
    internal virtual bool SaveToMxAccess(BridaTix.IColumns pdbSetup, bool bOverrideUserRights, ref bool bChangeMade) {
      if (FieldPublicEqual(pdbSetup.Setup_Id, ColumnSetupId.m_iValue, ref bChangeMade)) {
        pdbSetup.Setup_Id = ColumnSetupId.m_iValue;
      }
      if (FieldPublicEqual(pdbSetup.Description, Name.m_sValue, ref bChangeMade)) { 
        pdbSetup.Description = Name.m_sValue;
      }			  
      if (FieldPublicEqual(pdbSetup.Entry_Type, ObjectType.m_iValue, ref bChangeMade)) { 
        pdbSetup.Entry_Type = ObjectType.m_iValue;
      }
      if (FieldPublicEqual(pdbSetup.Creator_Id, User.GetUserIdFromKey(Creator.m_sValue), ref bChangeMade)) {
        pdbSetup.Creator_Id = User.GetUserIdFromKey(Creator.m_sValue);
      }

      // A non-empty Owner writes Private 1 and Owner_Id, then sets ReadPriv and ReadOnly_Id from
      // ReadAccess. An empty ReadAccess writes only ReadPriv 0. An empty Owner writes Private and
      // ReadPriv 0 and leaves Owner_Id and ReadOnly_Id as they are in the row.
      if (0 != Owner.m_sValue.Length) {        
        string sTemp = User.GetUserIdFromKey(Owner.m_sValue);
        if (FieldPublicEqual(pdbSetup.Private, 1, ref bChangeMade)) {
          pdbSetup.Private = 1;
        }           
        if (FieldPublicEqual(pdbSetup.Owner_Id, sTemp, ref bChangeMade)) {
          pdbSetup.Owner_Id = sTemp;
        }        
        if (0 != ReadAccess.m_sValue.Length) {
          string sTemp2 = User.GetUserIdFromKey(ReadAccess.m_sValue);
          if (FieldPublicEqual(pdbSetup.ReadPriv, 1, ref bChangeMade)) {
            pdbSetup.ReadPriv = 1;
          }  	          
          if (FieldPublicEqual(pdbSetup.ReadOnly_Id, sTemp2, ref bChangeMade)) {
            pdbSetup.ReadOnly_Id = sTemp2;
          }
        } else {
          if (FieldPublicEqual(pdbSetup.ReadPriv, 0, ref bChangeMade)) {
            pdbSetup.ReadPriv = 0;
          }
        }
      } else {
        if (FieldPublicEqual(pdbSetup.Private, 0, ref bChangeMade)) {
          pdbSetup.Private = 0;
        } 
        if (FieldPublicEqual(pdbSetup.ReadPriv, 0, ref bChangeMade)) {
          pdbSetup.ReadPriv = 0;
        } 
      }   
      if (FieldPublicEqual(pdbSetup.Tag, Tag.m_sValue, ref bChangeMade)) { 
        pdbSetup.Tag = Tag.m_sValue;
      }
      return true;
    }

    /// <summary>
    /// Rebuilds m_key from the string forms of ColumnSetupId and ObjectType, joined by
    /// KEY_Id_Objtype_Separator. Every method that changes the id or the type calls it afterwards.
    /// </summary>
    internal void Calc_key() {
      m_key.ObjectName = Fields.OBJECT_COLUMN_SETUP;
      m_key.Value = ColumnSetupId.ToString() + Fields.KEY_Id_Objtype_Separator + ObjectType.ToString();
    }

    /// <summary>
    /// Builds a key whose type part is -1; for example, id 7 gives the value "7", the separator and
    /// "-1". ColumnSetupList matches keys by whole-string comparison, so this key differs from one
    /// made with type 0 or with the record's own type.
    /// </summary>
    static public string ConvertToKey(int colSetupId) {
      return ConvertToKeyEx(colSetupId, -1);
    }

    static internal string ConvertToKeyEx(int colSetupId, int objectType) {
      MxKey key = new MxKey();
      
      key.ObjectName = Fields.OBJECT_COLUMN_SETUP;
      key.Value = System.Convert.ToString(colSetupId) + Fields.KEY_Id_Objtype_Separator + System.Convert.ToString(objectType);
      
      return key.ToString();
    }

    /// <summary>
    /// Uses the current m_key, so Calc_key must already have run; Reset, Load and ResetKey all do
    /// this.
    /// </summary>
    internal void PopulateMxAccessObjectWithKey(ref BridaTix.IColumns pdbSetup) {
      PopulateMxAccessObjectWithKeyEx(ref  pdbSetup, m_key.ToString());
    }

    /// <summary>
    /// Only the id part of the key is used, and it is written only when it is greater than 0, so an
    /// id of 0 leaves the row's Setup_Id unchanged. A key for another object type throws
    /// MxKeyTypeException, and a non-numeric id makes Convert.ToInt32 throw.
    /// </summary>
    internal static void PopulateMxAccessObjectWithKeyEx(ref BridaTix.IColumns pdbSetup, string colSetupKey) {
      MxKey key = new MxKey(colSetupKey);
      if (key.IsForObject(Fields.OBJECT_COLUMN_SETUP)) {
        int iColSetupID = System.Convert.ToInt32(key.Value1);
        if(iColSetupID > 0) 
          pdbSetup.Setup_Id = iColSetupID;
      }
      else {
        throw (new MxKeyTypeException (colSetupKey));
      }
    }
	

    /// <summary>
    /// Builds a new key from the two quota constants on every get.
    /// </summary>
    static public string QuotasViewColumnSetupKey
    {
      get
      {
        MxKey key = new MxKey();

        key.ObjectName = Fields.OBJECT_COLUMN_SETUP;
        key.Value = Constants.AddBookColumnSetupIdForQuotas + Fields.KEY_Id_Objtype_Separator + Constants.AddBookColumnSetupTypeForQuotas;

        return key.ToString();
      }
    }

    /// <summary>
    /// Same as ConvertToKey except that the type part is 0.
    /// </summary>
    static public string ConvertToColKey(int colSetupId) {
      return ConvertToKeyEx(colSetupId, 0);
    }
  
    /// <summary>
    /// Returns only the id part; the type part of the key is ignored.
    /// </summary>
    static public int ConvertToId(string colSetupKey) {
      MxKey key = new MxKey(colSetupKey);
      if (key.IsForObject(Fields.OBJECT_COLUMN_SETUP)) {
        return (System.Convert.ToInt32(key.Value1));
      }
      else {
        throw (new MxKeyTypeException (colSetupKey));
      }
    }

    /// <summary>
    /// Unlike PopulateMxAccessObjectWithKeyEx, this sets both the id and the type from the key,
    /// even when the id is 0, and then rebuilds m_key from them.
    /// </summary>
    public override void ResetKey(string sKey) {
      MxKey key = new MxKey(sKey);

      if (! key.IsForObject(Fields.OBJECT_COLUMN_SETUP)) {
        throw (new MxKeyTypeException (sKey));
      }
      else {
        int iColSetupId = System.Convert.ToInt32(key.Value1);
        ColumnSetupId.m_iValue = iColSetupId;
        int iObjectType = System.Convert.ToInt32(key.Value2);
        ObjectType.m_iValue = iObjectType;
      }
      Calc_key();
    }
	
    /// <summary>
    /// Returns the Name field's text, which Reset leaves empty.
    /// </summary>
    public string DisplayValue
    {
      get
      {
        return (Name.m_sValue);
      }
    }


    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
    protected override void Dispose (bool disposing) {
      if (disposing) {
        base.Dispose (true);
      }
      else {
        base.Dispose (false);
      }
    }
  }  // class ColumnSetup
}  // namespace Valraria.Data
