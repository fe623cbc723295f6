/*
 * Maps UDF setup folders to and from folder objects, property by property, for the properties a
 * scope lists. ApplyFieldValues fills an object from a folder and computes the parent key, full
 * path, applies-to set and read-only flag. ExtractFieldValues writes an object back into a folder:
 * it checks the applies-to set against the folder and skips the computed path and read-only
 * values. Data access is created on first use of Access and released in Dispose, and
 * FolderSecurity must be set, for example by SetSecurity, before a scope includes the read-only
 * property.
 */
using System;
using System.Text;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

namespace Valraria.Model
{
  class FolderSetupBase : FieldMapper
  {
    protected UdfAccess DataAccess;

    protected FolderSecHandler FolderSecurity;

    public FolderSetupBase(AccessContext context) : base(context)
    {
    }

    public void SetSecurity(ISecContext sctx)
    {
      FolderSecurity = new FolderSecHandler(sctx);
    }

    /// <summary>
    /// Properties tied to particular codes are matched before the generic type checks, so a special
    /// field that is also a string is handled only by its own case; a property that matches no case
    /// is left unchanged. Generic values come from the folder field whose ID is the schema code's
    /// MaxID.
    /// </summary>
    protected void ApplyFieldValues(UdfSetupFolder folder, IScope scope, IFolderObject folderObject)
    {
      foreach (string propertyName in scope.GetScope())
      {
        // The property named by this entry is never copied here; SetParentKey uses its schema only
        // to build the root folder key.
        if (ModelHelpers.SysString.Equal(propertyName, StringTableLoader.GetString(16533)))
        {
          continue;
        }
        var fieldSchema = folderObject.Schema[propertyName];
        if (fieldSchema.Code.Any(new string[] { StringTableLoader.GetString(11303) }))
        {
          AddAppliesTo(folder, folderObject.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(propertyName));
          continue;
        }
        if (fieldSchema.Code.Any(new string[] { StringTableLoader.GetString(16529) }))
        {
          // The parent key is written to the property named by entry 55383, not to the current
          // property name.
          SetParentKey(folder, folderObject, folderObject.Property<FolderKey>(StringTableLoader.GetString(55383)));
          continue;
        }
        if (fieldSchema.Code.Any(new string[] { StringTableLoader.GetString(9107) }))
        {
          SetFullPath(folder, folderObject.Property<StringValue>(propertyName));
          continue;
        }
        if (fieldSchema.Code.Any(new string[] { StringTableLoader.GetString(32062) }))
        {
          SetReadOnlyFromPrivilege(folderObject.Property<BooleanFieldValue>(propertyName), scope.GetPropertyScope(propertyName));
          continue;
        }
        if (fieldSchema.Code.Any(new string[] { StringTableLoader.GetString(16462) }))
        {
          CopyStringField((MxString)folder.FieldList[StringTableLoader.GetString(17891)], folderObject.Property<StringValue>(propertyName));
          continue;
        }
        if (fieldSchema is StringSchema)
        {
          base.CopyStringField((MxString)folder.FieldList[fieldSchema.Code.MaxID], folderObject.Property<StringValue>(propertyName));
          continue;
        }
        if (fieldSchema is UidKeySchema)
        {
          ParseUidFromString((MxString)folder.FieldList[fieldSchema.Code.MaxID], true, folderObject.Property<UidKey>(propertyName));
          continue;
        }
        if (fieldSchema is DateTimeSchema)
        {
          CopyFieldToDateTime((MxDateTime)folder.FieldList[fieldSchema.Code.MaxID], folderObject.Property<DateTimeField>(propertyName));
          continue;
        }
        if (fieldSchema is BooleanSchema)
        {
          CopyFieldToBoolean((MxBoolean)folder.FieldList[fieldSchema.Code.MaxID], folderObject.Property<BooleanFieldValue>(propertyName), scope.GetPropertyScope(propertyName));
        }
      }
    }

    /// <summary>
    /// A missing field and a null field value both give an empty string, never null.
    /// </summary>
    protected void CopyStringField(MxString field, IStringValue value)
    {
      if (field != null && !field.IsNull)
      {
        value.Value = field.Value;
      }
      else
      {
        value.Value = "";
      }
    }

    /// <summary>
    /// Modifies and returns the same folder it is given; properties outside the scope leave the
    /// matching folder fields as they were.
    /// </summary>
    protected UdfSetupFolder ExtractFieldValues(IFolderObject folderObject, IScope scope, UdfSetupFolder folder)
    {
      foreach (string propertyName in scope.GetScope())
      {
        if (ModelHelpers.SysString.Equal(propertyName, StringTableLoader.GetString(16533)))
        {
          continue;
        }
        var fieldSchema = folderObject.Schema[propertyName];
        if (fieldSchema.Code.Any(new string[] { StringTableLoader.GetString(11303) }))
        {
          // The requested applies-to set is checked against the folder's flags rather than written
          // into it, and a mismatch throws.
          CheckAppliesTo(folderObject.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)), folder);
          continue;
        }
        if (fieldSchema.Code.Any(new string[] { StringTableLoader.GetString(16529) }))
        {
          CopyFolderKey(folderObject, folderObject.Property<FolderKey>(propertyName), (MxString)folder.FieldList[fieldSchema.Code.MaxID]);
          continue;
        }
        // The full path and read-only values are derived when a folder is read, so they are never
        // written back.
        if (fieldSchema.Code.Any(new string[] { StringTableLoader.GetString(9107) }) || fieldSchema.Code.Any(new string[] { StringTableLoader.GetString(32062) }))
        {
          continue;
        }
        if (fieldSchema is StringSchema)
        {
          CopyStringValue(folderObject.Property<StringValue>(propertyName), (MxString)folder.FieldList[fieldSchema.Code.MaxID]);
          continue;
        }
        if (fieldSchema is UidKeySchema)
        {
          CopyUidToString(folderObject.Property<UidKey>(propertyName), (MxString)folder.FieldList[fieldSchema.Code.MaxID], true);
          continue;
        }
        if (fieldSchema is DateTimeSchema)
        {
          CopyDateTimeToField(folderObject.Property<DateTimeField>(propertyName), (MxDateTime)folder.FieldList[fieldSchema.Code.MaxID]);
          continue;
        }
        if (fieldSchema is BooleanSchema)
        {
          CopyBooleanToField(folderObject.Property<BooleanFieldValue>(propertyName), (MxBoolean)folder.FieldList[fieldSchema.Code.MaxID]);
        }
      }
      return folder;
    }

    /// <summary>
    /// The value is true when the current user lacks the ModifyUdfSetups privilege.
    /// </summary>
    protected void SetReadOnlyFromPrivilege(BooleanFieldValue value, IScope scope)
    {
      value.Value = !FolderSecurity.SC.Privilege.ModifyUdfSetups;
    }

    /// <summary>
    /// Leading backslashes are trimmed from the stored parent path, and the rest is joined to the
    /// folder name with separator entry 34768: parent \A\B and name C give A\B, the separator, then
    /// C. An empty parent path yields the bare name, and any exception yields an empty path.
    /// </summary>
    protected virtual void SetFullPath(UdfSetupFolder folder, StringValue value)
    {
      try
      {
        var parentPath = Access.ReadUdfSetupParentFolderPath(folder, true).TrimStart(new char[] { '\x5c' });
        if (string.IsNullOrEmpty(parentPath))
        {
          value.Value = folder.Name.Value;
        }
        else
        {
          value.Value = parentPath + StringTableLoader.GetString(34768) + folder.Name.Value;
        }
      }
      catch
      {
        value.Value = "";
      }
    }

    /// <summary>
    /// The root key is the key schema object assigned 0. The root folder gets no parent, a folder
    /// with an empty ParentFolder gets the root as its parent, and any other folder's ParentFolder
    /// value is parsed. CopyFolderKey applies the reverse mapping.
    /// </summary>
    protected void SetParentKey(UdfSetupFolder folder, IFolderObject folderObject, FolderKey key)
    {
      var compare = string.Compare(folder.Key, folderObject.Schema[StringTableLoader.GetString(16533)].CreateObject<FolderKey>(kn => kn.Assign(0)).Value);
      if (compare == 0)
      {
        key.Clear();
        return;
      }
      if (folder.ParentFolder.Value == "")
      {
        key.TryParse(folderObject.Schema[StringTableLoader.GetString(16533)].CreateObject<FolderKey>(abn => abn.Assign(0)).Value);
        return;
      }
      key.TryParse(folder.ParentFolder.Value);
    }

    protected void CopyFolderKey(IFolderObject folderObject, FolderKey key, MxString field)
    {
      // The loop acts as an if: an empty key always throws before anything is written.
      for (bool flag = string.IsNullOrEmpty(key.Value);
        flag;
        flag = string.IsNullOrEmpty(key.Value))
      {
        throw new InvalidKeyException(StringTableLoader.GetString(55383), (string)null);
      }
      // A key equal to the root key is stored as an empty parent field, which SetParentKey reads
      // back as the root.
      if (string.Compare(key.Value, folderObject.Schema[StringTableLoader.GetString(16533)].CreateObject<FolderKey>(abp => abp.Assign(0)).Value) == 0)
      {
        field.Value = "";
        return;
      }
      field.Value = key.Value;
    }

    /// <summary>
    /// The set is cleared first. A ForAbEntry folder can list up to three sub-types, or none when
    /// no To flag is set; the other kinds are exclusive, and the first flag found, in the order
    /// opportunity, CSCase, campaign, custom, user, decides.
    /// </summary>
    protected void AddAppliesTo(UdfSetupFolder folder, MetadataSchema.AppliesToEnumSchema.AppliesToEnum appliesTo)
    {
      appliesTo.Clear();
      if (folder.ForAbEntry)
      {
        if (folder.ToCompany)
        {
          appliesTo.Add(StringTableLoader.GetString(16751));
        }
        if (folder.ToContact)
        {
          appliesTo.Add(StringTableLoader.GetString(16762));
        }
        if (folder.ToIndividual)
        {
          appliesTo.Add(StringTableLoader.GetString(16759));
        }
        return;
      }
      if (folder.ForOpportunity)
      {
        appliesTo.Add(StringTableLoader.GetString(16650));
        return;
      }
      if (folder.ForCSCase)
      {
        appliesTo.Add(StringTableLoader.GetString(16679));
        return;
      }
      if (folder.ForCampaign)
      {
        appliesTo.Add(StringTableLoader.GetString(16670));
        return;
      }
      if (folder.ForCustom)
      {
        appliesTo.Add(StringTableLoader.GetString(26936));
        return;
      }
      if (folder.ForUser)
      {
        appliesTo.Add(StringTableLoader.GetString(26043));
      }
    }

    /// <summary>
    /// Each value must agree with the folder's flags, and the first that does not raises
    /// MxException. Values matching none of the listed entries pass, because valid starts true.
    /// Entry 16642 accepts any ForAbEntry folder, while each sub-type entry also needs its To flag.
    /// </summary>
    protected void CheckAppliesTo(MetadataSchema.AppliesToEnumSchema.AppliesToEnum appliesTo, UdfSetupFolder folder)
    {
      foreach (string value in appliesTo)
      {
        bool valid = true;
        if (value == StringTableLoader.GetString(16642))
        {
          valid = folder.ForAbEntry;
        }
        else if (value == StringTableLoader.GetString(16751))
        {
          valid = folder.ForAbEntry && folder.ToCompany;
        }
        else if (value == StringTableLoader.GetString(16762))
        {
          valid = folder.ForAbEntry && folder.ToContact;
        }
        else if (value == StringTableLoader.GetString(16759))
        {
          valid = folder.ForAbEntry && folder.ToIndividual;
        }
        else if (value == StringTableLoader.GetString(16650))
        {
          valid = folder.ForOpportunity;
        }
        else if (value == StringTableLoader.GetString(16679))
        {
          valid = folder.ForCSCase;
        }
        else if (value == StringTableLoader.GetString(16670))
        {
          valid = folder.ForCampaign;
        }
        else if (value == StringTableLoader.GetString(26936))
        {
          valid = folder.ForCustom;
        }
        else if (value == StringTableLoader.GetString(26043))
        {
          valid = folder.ForUser;
        }
        if (!valid)
        {
          throw new MxException(StringTableLoader.GetString(48622));
        }
      }
    }

    /// <summary>
    /// Only UdfSetupFolder entries are appended to target, with no duplicate check, so target can
    /// gather setups from several reads.
    /// </summary>
    protected static void AddFolderSetups(UdfSetupList source, UdfSetupList target)
    {
      foreach (UdfSetup setup in source)
      {
        if (!(setup is UdfSetupFolder))
        {
          continue;
        }
        target.Add(setup);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The loop acts as an if. DataAccess is cleared after disposal, so a later use of Access
        // would create a new instance.
        for (UdfAccess udfAccess = DataAccess; udfAccess != null; udfAccess = DataAccess)
        {
          DataAccess.Dispose();
          break;
        }
        DataAccess = null;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Created on first use from the context's login string and cached in DataAccess; the loop
    /// returns the cached instance whenever one exists.
    /// </summary>
    protected UdfAccess Access
    {
      get
      {
        for (UdfAccess existing = DataAccess; existing != null; existing = DataAccess)
        {
          return DataAccess;
        }
        return DataAccess = accessContext.ValrariaData.CreateUdfAccess(accessContext.LoginString);
      }
    }
  }
}
