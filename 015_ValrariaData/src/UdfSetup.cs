/*
 * Holds one user-defined field setup as a set of Mx field objects and moves it to and from a row
 * of the definitions table through IUDFDefsTbl. ResetBase creates the fields once and registers
 * them in FieldList. The constructor calls it, and later calls only clear values. LoadBase copies
 * a row into the fields, turning user ids into keys and the code id into a parent folder key.
 * SaveBase writes the fields back column by column and records whether anything changed. The
 * object key is rebuilt from TypeId by SetKey after load, reset, clone and ResetKey, and the
 * client type is a bit mask that the For and To properties test.
 */
using System;
using System.Runtime.InteropServices;

using BridaTix;

namespace Valraria.Data
{
  /// <summary>
  /// A definition setup whose fields are created by ResetBase and must exist before LoadBase,
  /// SaveBase or CloneBaseProperties touch them.
  /// </summary>
  [Serializable]
  public class UdfSetup : MxAbObject
  {
    /// <summary>
    /// Row id of the definition; SetKey turns it into the CODDEF key, and 0 means a setup not yet
    /// saved.
    /// </summary>
    internal MxInteger TypeId;
    /// <summary>
    /// Bit mask of the record kinds the definition applies to. Examples are 7 for address book
    /// entries, 4096 for leads and 768 for the company library.
    /// </summary>
    internal MxInteger ClientType;
    public MxString Name;
    public MxString AlternateSortValue;
    public MxDateTime CreationDate;
    public MxString Creator;
    public MxString RequestedBy;
    public MxString Owner;
    public MxString ReadAccess;

    /// <summary>
    /// Integer behind Mandatory: the boolean reads and writes bit 1 of it, and LoadBase and
    /// SaveBase move it to and from the Mandatory column.
    /// </summary>
    private MxBitMaster MandatoryMaster;
    public MxBoolean Mandatory;

    private MxBitMaster InactiveMaster;
    public MxBoolean Inactive;

    public MxString ParentFolder;
    /// <summary>
    /// One integer shared by the Company, Individual, Contact and Lead booleans, which own bits 1,
    /// 2, 4 and 4096 of it.
    /// </summary>
    internal MxBitMaster ClientTypeAbEntry;
    public MxBoolean Company;
    public MxBoolean Individual;
    public MxBoolean Contact;
    public MxBoolean Lead;

    /// <summary>
    /// Load-only text of the form machine/sequence, built in LoadBase; SaveBase does not write it.
    /// </summary>
    internal MxString AlternateId;

    // Titles of the two items a new yes/no setup gets: each holds its own name.
    internal const string DEFAULT_YES_TITLE = "DEFAULT_YES_TITLE";
    internal const string DEFAULT_NO_TITLE = "DEFAULT_NO_TITLE";
    public MxString Tag;

    #region Construction/Destruction
    /// <summary>
    /// If ResetBase throws partway, the finally block disposes the half-built object and the
    /// exception still leaves the constructor.
    /// </summary>
    public UdfSetup()
    {
      // Constructor
      bool constructed = false;
      try
      {
        // Base Reset
        ResetBase();
        constructed = true;
      }
      finally
      {
        // if fail then release object
        if (!constructed)
        {
          base.Dispose(true);
        }
      }
    }

    private void Cleanup()
    {
    }
    #endregion
        

    #region Base Load and Save
    /// <summary>
    /// Fills every field from the current row and returns true. Any failure comes from the
    /// recordset or the user lookups, not from a false result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool LoadBase(BridaTix.IUDFDefsTbl recordset)
    {
      // Set |this| from the record set values
      this.TypeId.m_iValue = recordset.Type_Id;
      this.ClientType.m_iValue = recordset.Client_Type;
      this.Name.m_sValue = recordset.Description;
      this.AlternateSortValue.m_sValue = UdfDefinition.getAlternateSortValue(recordset.CustomSort);
      this.CreationDate.ValueNoCheck = recordset.Create_Date;
      // Creator, RequestedBy, Owner and ReadAccess hold user keys, so each stored id is turned
      // into a key here and back into an id in SaveBase.
      this.Creator.m_sValue = User.GetUserKeyFromId(recordset.Creator_Id);
      this.RequestedBy.m_sValue = User.GetUserKeyFromId(recordset.Requestor_Id);
      this.MandatoryMaster.m_iValue = recordset.Mandatory;
      this.InactiveMaster.m_iValue = recordset.Inactive;
      uint machineId = (uint)recordset.Data_Machine_Id;
      uint sequenceNumber = (uint)recordset.Sequence_Number;
      // The alternate id is the machine id and the sequence number, as the formula calls split
      // it: machine 3 and sequence 42 give "3/42".
      this.AlternateId.m_sValue = Convert.ToString(machineId) + "/" + sequenceNumber;
      string sTag = recordset.Tag;
      if (sTag == null)
      {
        sTag = "";
      }
      this.Tag.m_sValue = sTag;
      // A positive Code_Id becomes a CODDEF key: Code_Id 12 gives a key with object name CODDEF
      // and value "12". Zero or less leaves the folder empty.
      if (0 < recordset.Code_Id)
      {
        MxKey mxkey = new MxKey();
        mxkey.ObjectName = "CODDEF";
        mxkey.Value = Convert.ToString(recordset.Code_Id);
        this.ParentFolder.m_sValue = mxkey.ToString();
      }
      else
      {
        this.ParentFolder.m_sValue = "";
      }
      // Private and ReadPriv decide which ids are read. With Private 0 both Owner and ReadAccess
      // stay empty, even if ReadPriv is set. With Private 1 and ReadPriv 0 only Owner is filled.
      if (recordset.Private == 0)
      {
        this.Owner.m_sValue = "";
        this.ReadAccess.m_sValue = "";
      }
      else
      {
        this.Owner.m_sValue = User.GetUserKeyFromId(recordset.Owner_Id);
        if (recordset.ReadPriv == 0)
        {
          this.ReadAccess.m_sValue = "";
        }
        else
        {
          this.ReadAccess.m_sValue = User.GetUserKeyFromId(recordset.ReadOnly_Id);
        }
      }
      // Only address book client types 1 to 7 and lead types 4096 to 4103 seed the shared bits.
      // For example, 6 sets Individual and Contact, while 32768 leaves all four booleans false.
      int clientType = recordset.Client_Type;
      if ((1 <= clientType && clientType <= 7) || (4096 <= clientType && clientType <= 4103))
      {
        this.ClientTypeAbEntry.m_iValue = clientType;
      }
      // Rebuilds the object key from the TypeId just loaded, so the key always matches the row.
      this.SetKey();
      return true;
    }

    /// <summary>
    /// Writes each field whose column differs, as reported by FieldPublicEqual through dirty.
    /// Returns false only for an existing record with no TypeId. Creator, AlternateSortValue and
    /// AlternateId are not written here.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool SaveBase(BridaTix.IUDFDefsTbl recordset, [MarshalAs(UnmanagedType.U1)] bool newRecord, ref bool dirty)
    {
      // An empty name is passed to checkMandatory on the field before anything is written.
      if (0 == this.Name.m_sValue.Length)
      {
        this.Name.checkMandatory();
      }
      // dirty starts false and is set by each FieldPublicEqual comparison passed by ref, so after the save
      // it tells whether any column was changed.
      dirty = false;
      // A new row gets Def_Type 1. An existing row needs a nonzero TypeId, and when it has none
      // the method returns false with dirty already reset and nothing written.
      if (newRecord)
      {
        recordset.Def_Type = 1;
      }
      else if (this.TypeId.m_iValue == 0)
      {
        return false;
      }
      int clientTypeValue = this.ClientType.m_iValue;
      if (FieldPublicEqual(recordset.Client_Type, clientTypeValue, ref dirty))
      {
        clientTypeValue = this.ClientType.m_iValue;
        recordset.Client_Type = clientTypeValue;
      }
      string sName = this.Name.m_sValue;
      if (FieldPublicEqual(recordset.Description, sName, ref dirty))
      {
        recordset.Description = this.Name.m_sValue;
      }
      if (FieldPublicEqual(recordset.Create_Date, this.CreationDate.Value, ref dirty))
      {
        recordset.Create_Date = this.CreationDate.Value;
      }
      string sRequestedBy = this.RequestedBy.m_sValue;
      // RequestedBy is compared and stored as a user id, so the key is converted both for the
      // comparison and for the write.
      if (FieldPublicEqual(recordset.Requestor_Id, User.GetUserIdFromKey(sRequestedBy), ref dirty))
      {
        recordset.Requestor_Id = User.GetUserIdFromKey(this.RequestedBy.m_sValue);
      }
      if (FieldPublicEqual(recordset.Mandatory, this.MandatoryMaster.m_iValue, ref dirty))
      {
        recordset.Mandatory = this.MandatoryMaster.m_iValue;
      }
      if (FieldPublicEqual(recordset.Inactive, this.InactiveMaster.m_iValue, ref dirty))
      {
        recordset.Inactive = this.InactiveMaster.m_iValue;
      }
      string sTag = this.Tag.m_sValue;
      if (FieldPublicEqual(recordset.Tag, sTag, ref dirty))
      {
        string s = this.Tag.m_sValue;
        recordset.Tag = s;
      }
      // Code_Id comes only from a CODDEF parent folder key with a numeric value. An empty folder,
      // a key for another object, or text that int.Parse rejects all store 0.
      int codeId = 0;
      string sParentFolder = this.ParentFolder.m_sValue;
      if (0 < sParentFolder.Length)
      {
        MxKey mxKey = new MxKey(this.ParentFolder.m_sValue);
        if (0 == mxKey.ObjectName.CompareTo("CODDEF"))
        {
          try
          {
            codeId = int.Parse(mxKey.Value);
          }
          catch (Exception)
          {
            codeId = 0;
          }
        }
      }
      if (FieldPublicEqual(recordset.Code_Id, codeId, ref dirty))
      {
        recordset.Code_Id = codeId;
      }
      // Mirrors LoadBase. An empty Owner clears Private and ReadPriv and leaves Owner_Id and
      // ReadOnly_Id as they were. A set Owner sets Private to 1 and stores its id, and ReadPriv
      // follows whether ReadAccess is set.
      string sOwner = this.Owner.m_sValue;
      if (0 == sOwner.Length)
      {
        if (FieldPublicEqual(recordset.Private, 0, ref dirty))
        {
          recordset.Private = 0;
        }
        if (FieldPublicEqual(recordset.ReadPriv, 0, ref dirty))
        {
          recordset.ReadPriv = 0;
        }
      }
      else
      {
        string ownerId = User.GetUserIdFromKey(this.Owner.m_sValue);
        if (FieldPublicEqual(recordset.Private, 1, ref dirty))
        {
          recordset.Private = 1;
        }
        if (FieldPublicEqual(recordset.Owner_Id, ownerId, ref dirty))
        {
          recordset.Owner_Id = ownerId;
        }
        string sReadAccess = this.ReadAccess.m_sValue;
        if (0 == sReadAccess.Length)
        {
          if (FieldPublicEqual(recordset.ReadPriv, 0, ref dirty))
          {
            recordset.ReadPriv = 0;
          }
        }
        else
        {
          string readOnlyId = User.GetUserIdFromKey(this.ReadAccess.m_sValue);
          if (FieldPublicEqual(recordset.ReadPriv, 1, ref dirty))
          {
            recordset.ReadPriv = 1;
          }
          if (FieldPublicEqual(recordset.ReadOnly_Id, readOnlyId, ref dirty))
          {
            recordset.ReadOnly_Id = readOnlyId;
          }
        }
      }
      // Client_Type is read back from the record after the earlier write. If it falls in the
      // address book or lead ranges, the four shared boolean bits replace it. For example,
      // ClientType 7 with only Company set writes 1, and with all four clear the column is
      // compared with 0. The in-memory ClientType is left unchanged.
      int clientType = recordset.Client_Type;
      if ((1 <= clientType && clientType <= 7) || (4096 <= clientType && clientType <= 4103))
      {
        int clientTypeFlags = this.ClientTypeAbEntry.m_iValue;
        if (FieldPublicEqual(recordset.Client_Type, clientTypeFlags, ref dirty))
        {
          recordset.Client_Type = this.ClientTypeAbEntry.m_iValue;
        }
      }
      return true;
    }
    #endregion

    #region Reset/Clear
    /// <summary>
    /// Every field is created only while its reference is null and added to FieldList just then, so
    /// repeated resets clear values without adding duplicates. Labels are filled only when
    /// populateFieldLabels is set.
    /// </summary>
    protected void ResetBase()
    {
      // Create the internal objects that are used to interact with Valraria information
      // and add them to the field list used by the MxAbObject methods.
      if (this.TypeId == null)
      {
        this.TypeId = new MxInteger("TYPEID", (this.populateFieldLabels ? "TYPEID" : ""), 1, 1000000, false);
        this.FieldList.Add(this.TypeId);
      }
      else
      {
        this.TypeId.m_iValue = 0;
      }
      if (this.ClientType == null)
      {
        this.ClientType = new MxInteger("CLIENTTYPE", (this.populateFieldLabels ? "CLIENTTYPE" : ""), 0, 1000000, false);
        this.FieldList.Add(this.ClientType);
      }
      else
      {
        this.ClientType.m_iValue = 0;
      }
      if (this.Name == null)
      {
        this.Name = new MxString("NAME", (this.populateFieldLabels ? "NAME" : ""), 1, 79, true);
        this.FieldList.Add(this.Name);
      }
      else
      {
        this.Name.m_sValue = "";
      }
      if (this.AlternateSortValue == null)
      {
        this.AlternateSortValue = new MxString("ALTERNATESORTVALUE", (this.populateFieldLabels ? "ALTERNATESORTVALUE" : ""), 1, 500, true);
        this.FieldList.Add(this.AlternateSortValue);
      }
      else
      {
        this.AlternateSortValue.m_sValue = "";
      }
      if (this.CreationDate == null)
      {
        this.CreationDate = new MxDateTime("CREATIONDATE", (this.populateFieldLabels ? "CREATIONDATE" : ""), false, false);
        this.FieldList.Add(this.CreationDate);
      }
      else
      {
        this.CreationDate.ValueNoCheck = "";
      }
      if (this.Creator == null)
      {
        this.Creator = new MxString("CREATOR", (this.populateFieldLabels ? "CREATOR" : ""), 0, 500, false);
        this.FieldList.Add(this.Creator);
      }
      else
      {
        this.Creator.m_sValue = "";
      }
      if (this.RequestedBy == null)
      {
        this.RequestedBy = new MxString("REQUESTEDBY", (this.populateFieldLabels ? "REQUESTEDBY" : ""), 0, 500, true);
        this.FieldList.Add(this.RequestedBy);
      }
      else
      {
        this.RequestedBy.m_sValue = "";
      }
      if (this.Owner == null)
      {
        this.Owner = new MxString("OWNER", (this.populateFieldLabels ? "OWNER" : ""), 0, 500, true);
        this.FieldList.Add(this.Owner);
      }
      else
      {
        this.Owner.m_sValue = "";
      }
      if (this.ReadAccess == null)
      {
        this.ReadAccess = new MxString("READACCESS", (this.populateFieldLabels ? "READACCESS" : ""), 0, 500, true);
        this.FieldList.Add(this.ReadAccess);
      }
      else
      {
        this.ReadAccess.m_sValue = "";
      }
      // Each bit master is made before the booleans that take it by ref, so the booleans bind to a
      // live master. Clearing a boolean's master later clears the shared integer itself.
      if (this.MandatoryMaster == null)
      {
        this.MandatoryMaster = new MxBitMaster(0);
      }
      else
      {
        this.MandatoryMaster.m_iValue = 0;
      }
      if (this.Mandatory == null)
      {
        this.Mandatory = new MxBoolean("MANDATORY", (this.populateFieldLabels ? "MANDATORY" : ""), ref this.MandatoryMaster, 1, false, true);
        this.FieldList.Add(this.Mandatory);
      }
      else
      {
        this.Mandatory.master.m_iValue = 0;
      }
      if (this.InactiveMaster == null)
      {
        this.InactiveMaster = new MxBitMaster(0);
      }
      else
      {
        this.InactiveMaster.m_iValue = 0;
      }
      if (this.Inactive == null)
      {
        this.Inactive = new MxBoolean("INACTIVE", (this.populateFieldLabels ? "INACTIVE" : ""), ref this.InactiveMaster, 1, false, true);
        this.FieldList.Add(this.Inactive);
      }
      else
      {
        this.Inactive.master.m_iValue = 0;
      }
      if (this.ParentFolder == null)
      {
        this.ParentFolder = new MxString("PARENTFOLDER", (this.populateFieldLabels ? "PARENTFOLDER" : ""), 0, 500, true);
        this.FieldList.Add(this.ParentFolder);
      }
      else
      {
        this.ParentFolder.m_sValue = "";
      }
      // Company, Individual, Contact and Lead all bind to this one master. Resetting any of them
      // zeroes all four flags.
      if (this.ClientTypeAbEntry == null)
      {
        this.ClientTypeAbEntry = new MxBitMaster(0);
      }
      else
      {
        this.ClientTypeAbEntry.m_iValue = 0;
      }
      if (this.Company == null)
      {
        this.Company = new MxBoolean("Company", (this.populateFieldLabels ? "ClientTypeAbEntry" : ""), ref this.ClientTypeAbEntry, 1, false, true);
        this.FieldList.Add(this.Company);
      }
      else
      {
        this.Company.master.m_iValue = 0;
      }
      if (this.Individual == null)
      {
        this.Individual = new MxBoolean("Individual", (this.populateFieldLabels ? "ClientTypeAbEntry" : ""), ref this.ClientTypeAbEntry, 2, false, true);
        this.FieldList.Add(this.Individual);
      }
      else
      {
        this.Individual.master.m_iValue = 0;
      }
      if (this.Contact == null)
      {
        this.Contact = new MxBoolean("Contact", (this.populateFieldLabels ? "ClientTypeAbEntry" : ""), ref this.ClientTypeAbEntry, 4, false, true);
        this.FieldList.Add(this.Contact);
      }
      else
      {
        this.Contact.master.m_iValue = 0;
      }
      if (this.Lead == null)
      {
        this.Lead = new MxBoolean("Lead", (this.populateFieldLabels ? "ClientTypeAbEntry" : ""), ref this.ClientTypeAbEntry, 4096, false, true);
        this.FieldList.Add(this.Lead);
      }
      else
      {
        this.Lead.master.m_iValue = 0;
      }
      if (this.AlternateId == null)
      {
        this.AlternateId = new MxString("ALTERNATEID", (this.populateFieldLabels ? "ALTERNATEID" : ""), 0, 500, false);
        this.FieldList.Add(this.AlternateId);
      }
      else
      {
        this.AlternateId.m_sValue = "";
      }
      if (this.Tag == null)
      {
        this.Tag = new MxString("TAG", (this.populateFieldLabels ? "TAG" : ""), 0, 255, true);
        this.FieldList.Add(this.Tag);
      }
      else
      {
        this.Tag.m_sValue = "";
      }
      // Init the Owner field
      this.Owner.m_bMustBeUserOrGroupKey = true;
      // Owner and ReadAccess each get their own exclusive option list, while RequestedBy and
      // Creator below share the creator list.
      int optionListId = Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
      this.Owner.m_iOptionListId = optionListId;
      this.Owner.m_bOptionListExclusive = true;
      // Init the ReadAccess field
      this.ReadAccess.m_bMustBeUserOrGroupKey = true;
      optionListId = Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
      this.ReadAccess.m_iOptionListId = optionListId;
      this.ReadAccess.m_bOptionListExclusive = true;
      // Init the RequestedBy field
      this.RequestedBy.m_bMustBeUserOrGroupKey = true;
      optionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CREATOR);
      this.RequestedBy.m_iOptionListId = optionListId;
      this.RequestedBy.m_bOptionListExclusive = true;
      // Init the Creator field
      this.Creator.m_bMustBeUserOrGroupKey = true;
      optionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CREATOR);
      this.Creator.m_iOptionListId = optionListId;
      this.Creator.m_bOptionListExclusive = true;
      // After a reset TypeId is 0, so the key names CODDEF with the text of a cleared TypeId.
      this.SetKey();
    }

    /// <summary>
    /// Maps a setup kind to the client type a new definition would get; any unlisted kind gives 0.
    /// </summary>
    protected int GetClientTypeForSetup(UdfSetupFor udfSetupFor)
    {
      // The values match the For properties. For example, Custom gives 512 and CompanyLibrary
      // gives 768, which is 256 plus 512. That is why ForCampaign and ForCustom exclude exactly
      // 768.
      int clientType = 0;
      switch (udfSetupFor)
      {
        case UdfSetupFor.AbEntry:
        {
          clientType = 7;
          break;
        }
        case UdfSetupFor.Lead:
        {
          clientType = 4096;
          break;
        }
        case UdfSetupFor.Opportunity:
        {
          clientType = 32768;
          break;
        }
        case UdfSetupFor.CSCase:
        {
          clientType = 32;
          break;
        }
        case UdfSetupFor.Campaign:
        {
          clientType = 256;
          break;
        }
        case UdfSetupFor.User:
        {
          clientType = 16;
          break;
        }
        case UdfSetupFor.CompanyLibrary:
        {
          clientType = 768;
          break;
        }
        case UdfSetupFor.Custom:
        {
          clientType = 512;
          break;
        }
        case UdfSetupFor.Result:
        {
          clientType = 60002;
          break;
        }
      }
      return clientType;
    }

    /// <summary>
    /// Copies the stored properties of another setup but zeroes TypeId, so the copy is saved as a
    /// new row. AlternateId, Tag and the Company, Individual, Contact and Lead bits are not copied
    /// and keep their current values.
    /// </summary>
    protected void CloneBaseProperties(UdfSetup udfSetup)
    {
      this.TypeId.m_iValue = 0;
      this.ClientType.m_iValue = udfSetup.ClientType.m_iValue;
      string sName = udfSetup.Name.m_sValue;
      this.Name.m_sValue = sName;
      this.AlternateSortValue.m_sValue = udfSetup.AlternateSortValue.m_sValue;
      // The source date is read through Value and written without a check, so the date is copied
      // as the source reports it.
      this.CreationDate.ValueNoCheck = udfSetup.CreationDate.Value;
      this.Creator.m_sValue = udfSetup.Creator.m_sValue;
      this.RequestedBy.m_sValue = udfSetup.RequestedBy.m_sValue;
      this.Owner.m_sValue = udfSetup.Owner.m_sValue;
      this.ReadAccess.m_sValue = udfSetup.ReadAccess.m_sValue;
      this.MandatoryMaster.m_iValue = udfSetup.MandatoryMaster.m_iValue;
      this.InactiveMaster.m_iValue = udfSetup.InactiveMaster.m_iValue;
      this.ParentFolder.m_sValue = udfSetup.ParentFolder.m_sValue;
      this.SetKey();
    }
    #endregion

    #region Overrides
    // Reads a definition row; a kind of setup that keeps more columns reads those too.
    internal virtual bool SetFromUdfDefTable(BridaTix.IUDFDefsTbl udfDefsTable)
    {
      return LoadBase(udfDefsTable);
    }

    // Writes a definition row; a kind of setup that keeps more columns writes those too.
    internal virtual bool SaveToUdfDefTable(BridaTix.IUDFDefsTbl udfDefsTable, bool createNew, ref bool modified)
    {
      return SaveBase(udfDefsTable, createNew, ref modified);
    }

    /// <summary>
    /// The base setup reads no columns beyond LoadBase and returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal virtual bool LoadAdditional(BridaTix.IUDFDefsTbl recordset)
    {
      return false;
    }

    /// <summary>
    /// The base setup writes no columns beyond SaveBase, returns false and leaves dirty as it is.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal virtual bool SaveAdditional(BridaTix.IUDFDefsTbl recordset, [MarshalAs(UnmanagedType.U1)] bool newRecord, ref bool dirty)
    {
      return false;
    }
    #endregion

    /// <summary>
    /// Builds the CODDEF key for a row id: 25 gives a key with value "25". SetKey builds the same
    /// kind of key from the TypeId field instead.
    /// </summary>
    internal static string MakeKey(int typeId)
    {
      MxKey mxkey;
      mxkey = new MxKey();
      mxkey.ObjectName = "CODDEF";
      mxkey.Value = Convert.ToString(typeId);
      return mxkey.ToString();
    }

    /// <summary>
    /// Writes straight into the inherited key object, so it must run after any change to TypeId for
    /// the key to follow.
    /// </summary>
    internal void SetKey()
    {
      this.m_key.ObjectName = "CODDEF";
      this.m_key.Value = this.TypeId.ToString();
    }

    /// <summary>
    /// Filters by this object's own current key, so SetKey must have run since the last TypeId
    /// change.
    /// </summary>
    internal void ApplyKeyFilter(ref BridaTix.IUDFDefsTbl recordset)
    {
      ApplyKeyFilter(ref recordset, this.m_key.ToString());
    }

    /// <summary>
    /// Adds a Type_Id filter between SubFilterStart and SubFilterEnd only for a positive id. A zero
    /// or negative id leaves the recordset unfiltered.
    /// </summary>
    internal static void ApplyKeyFilter(ref BridaTix.IUDFDefsTbl recordset, string key)
    {
      MxKey mxkey = new MxKey(key);
      if (mxkey.IsForObject("CODDEF"))
      {
        // A non-numeric value makes Convert.ToInt32 throw before any filter is started.
        int typeId = Convert.ToInt32(mxkey.Value);
        if (0 < typeId)
        {
          recordset.SubFilterStart(true, false);
          recordset.Type_Id = typeId;
          recordset.SubFilterEnd();
        }
        return;
      }
      // UDFDEF and TYPEDEF keys are also accepted, but their id is taken from Value1 rather than
      // Value. Any other object name throws MxKeyTypeException.
      if (!mxkey.IsForObject("UDFDEF") && !mxkey.IsForObject("TYPEDEF"))
      {
        throw new MxKeyTypeException(key);
      }
      int id = Convert.ToInt32(mxkey.Value1);
      if (0 < id)
      {
        recordset.SubFilterStart(true, false);
        recordset.Type_Id = id;
        recordset.SubFilterEnd();
      }
    }

    #region Public
    /// <summary>
    /// Changes only TypeId and the key; the other fields keep their values until a load or reset. A
    /// key for another object throws before anything is changed.
    /// </summary>
    public override void ResetKey(string sKey)
    {
      MxKey mxkey = new MxKey(sKey);
      if (!mxkey.IsForObject("CODDEF"))
      {
        throw new MxKeyTypeException(sKey);
      }
      // valid objectName, now test the value
      int typeId = Convert.ToInt32(mxkey.Value);
      this.TypeId.m_iValue = typeId;
      this.SetKey();
    }

    static public string ToUdfSetupKey(int typeId)
    {
      return MakeKey(typeId);
    }

    /// <summary>
    /// Throws MxKeyTypeException for a key that is not CODDEF. The value goes through
    /// Convert.ToInt32, so non-numeric text throws too.
    /// </summary>
    static public int GetTypeIdFromKey(string udfSetupKey)
    {
      MxKey mxkey;
      mxkey = new MxKey(udfSetupKey);
      if (!mxkey.IsForObject("CODDEF"))
      {
        throw new MxKeyTypeException(udfSetupKey);
      }
      return Convert.ToInt32(mxkey.Value);
    }
    #endregion

    #region Miscellaneous
    /// <summary>
    /// Ids from 55000 up cannot be deleted: 54999 gives true and 55000 gives false.
    /// </summary>
    public bool Deletable
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool bDeletable;
        if (55000 <= this.TypeId.m_iValue)
        {
          bDeletable = false;
        }
        else
        {
          bDeletable = true;
        }
        return bDeletable;
      }
    }

    /// <summary>
    /// True when any of the address book bits 1, 2 or 4 is set, so 1, 6 and 4103 all qualify. A
    /// client type of 60002 also has bits 2, 32, 512 and 32768, so ForAbEntry, ForCSCase, ForCustom
    /// and ForOpportunity are all true for it.
    /// </summary>
    public bool ForAbEntry
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool result;
        if ((this.ClientType.m_iValue & 7) > 0)
        {
          result = true;
        }
        else
        {
          result = false;
        }
        return result;
      }
    }

    public bool ForLead
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool result;
        if ((this.ClientType.m_iValue & 4096) > 0)
        {
          result = true;
        }
        else
        {
          result = false;
        }
        return result;
      }
    }

    public bool ForOpportunity
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool result;
        if ((this.ClientType.m_iValue & 32768) > 0)
        {
          result = true;
        }
        else
        {
          result = false;
        }
        return result;
      }
    }

    public bool ForCSCase
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool result;
        if ((this.ClientType.m_iValue & 32) > 0)
        {
          result = true;
        }
        else
        {
          result = false;
        }
        return result;
      }
    }

    /// <summary>
    /// 768 has the 256 bit set but belongs to the company library, so it is excluded by exact
    /// value. 256 gives true, and 768 gives false.
    /// </summary>
    public bool ForCampaign
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool result;
        int clientType = this.ClientType.m_iValue;
        if (clientType != 768 && (clientType & 256) > 0)
        {
          result = true;
        }
        else
        {
          result = false;
        }
        return result;
      }
    }

    public bool ForUser
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool result;
        if ((this.ClientType.m_iValue & 16) > 0)
        {
          result = true;
        }
        else
        {
          result = false;
        }
        return result;
      }
    }

    /// <summary>
    /// Same exclusion as ForCampaign: 512 gives true and 768 gives false.
    /// </summary>
    public bool ForCustom
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool result;
        int clientType = this.ClientType.m_iValue;
        if (clientType != 768 && (clientType & 512) > 0)
        {
          result = true;
        }
        else
        {
          result = false;
        }
        return result;
      }
    }

    /// <summary>
    /// Exact match only, unlike the bit tests above.
    /// </summary>
    public bool ForCompanyLibrary
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool result;
        if (this.ClientType.m_iValue == 768)
        {
          result = true;
        }
        else
        {
          result = false;
        }
        return result;
      }
    }

    /// <summary>
    /// Exact match on 60002; ForResult is the only property that tests this value as a whole.
    /// </summary>
    public bool ForResult
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool result;
        if (60002 == this.ClientType.m_iValue)
        {
          result = true;
        }
        else
        {
          result = false;
        }
        return result;
      }
    }

    /// <summary>
    /// The getter needs an address book bit, but the setter accepts any bit of 4103, which includes
    /// the lead bit. With ClientType 4096, setting ToCompany stores bit 1 in the shared master
    /// while the getter still returns false.
    /// </summary>
    public bool ToCompany
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        if ((this.ClientType.m_iValue & 7) > 0)
        {
          return this.Company.Value;
        }
        return false;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        // ValueNoCheck writes the shared ClientTypeAbEntry bit without the field's checks.
        // SaveBase may later copy that mask into Client_Type.
        if ((this.ClientType.m_iValue & 4103) > 0)
        {
          this.Company.ValueNoCheck = value;
        }
      }
    }

    public bool ToIndividual
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        if ((this.ClientType.m_iValue & 7) > 0)
        {
          return this.Individual.Value;
        }
        return false;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if ((this.ClientType.m_iValue & 4103) > 0)
        {
          this.Individual.ValueNoCheck = value;
        }
      }
    }

    public bool ToContact
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        if ((this.ClientType.m_iValue & 7) > 0)
        {
          return this.Contact.Value;
        }
        return false;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if ((this.ClientType.m_iValue & 4103) > 0)
        {
          this.Contact.ValueNoCheck = value;
        }
      }
    }

    public bool ToLead
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        if ((this.ClientType.m_iValue & 4096) > 0)
        {
          return this.Lead.Value;
        }
        return false;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        if ((this.ClientType.m_iValue & 4103) > 0)
        {
          this.Lead.ValueNoCheck = value;
        }
      }
    }

    /// <summary>
    /// The raw TypeId value, which is 0 after a reset, a clone or for a setup not yet saved.
    /// </summary>
    public int Id
    {
      get
      {
        return this.TypeId.m_iValue;
      }
    }
    #endregion

    // Dispose(bool disposing) executes in two distinct scenarios.
    // If disposing equals true, the method has been called directly
    // or indirectly by a user's code. Managed and unmanaged resources
    // can be disposed.
    // If disposing equals false, the method has been called by the 
    // runtime from inside the finalizer and you should not reference 
    // other objects. Only unmanaged resources can be disposed.
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Cleanup does nothing. base.Dispose runs in a finally block, so it still runs if Cleanup is
      // ever given work that throws.
      if (disposing)
      {
        try
        {
          this.Cleanup();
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
  }
}
