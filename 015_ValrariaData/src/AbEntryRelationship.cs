/*
 * Represents a link between two entries, each identified by a client id and a contact number, and
 * exposes both ends as MxKey values joined with MxKey.DELIM. The constructor calls Reset, so every
 * field starts empty or zero. Load then fills the link name and description from an IOppLink. It
 * also looks up the numeric type and its display text through two UDF tables that the caller
 * supplies.
 */
using System;

namespace Valraria.Data
{
  public class AbEntryRelationship
  {
    public AbEntryRelationship()
    {
      this.Reset();
    }

    public bool IsBothWays;

    internal string entryClientId;

    internal int entryContactNumber;

    internal string relatedClientId;

    internal int relatedContactNumber;

    internal string linkName;

    internal string description;

    internal int type;

    internal string typeDisplayValue;

    /// <summary>
    /// AbEntryRelationship.EntryKey
    /// </summary>
    public MxKey EntryKey
    {
      get
      {
        MxKey key = new MxKey();

        key.ObjectName = "Entry";
        // Produces "clientId@number", for example "ABC@12"; the setter reads the same two parts
        // back from Value1 and Value2.
        key.Value = entryClientId.ToString() + MxKey.DELIM + Convert.ToString(entryContactNumber);

        return key;
      }
      set
      {
        entryClientId = value.Value1;
        // int.Parse throws if Value2 is not an integer, and by then entryClientId has already been
        // overwritten.
        entryContactNumber = int.Parse(value.Value2);
      }
    }

    /// <summary>
    /// AbEntryRelationship.RelatedEntryKey
    /// </summary>
    public MxKey RelatedEntryKey
    {
      get
      {
        MxKey key = new MxKey();

        key.ObjectName = "Entry";
        // Same format as EntryKey, built from the related side's fields.
        key.Value = relatedClientId.ToString() + MxKey.DELIM + Convert.ToString(relatedContactNumber);

        return key;
      }
      set
      {
        relatedClientId = value.Value1;
        relatedContactNumber = int.Parse(value.Value2);
      }
    }

    /// <summary>
    /// AbEntryRelationship.TypeDisplayValue
    /// </summary>
    public string TypeDisplayValue
    {
      get
      {
        return typeDisplayValue;
      }
    }

    /// <summary>
    /// AbEntryRelationship.Description
    /// </summary>
    public string Description
    {
      get
      {
        return description;
      }
      set
      {
        description = value;
      }
    }

    /// <summary>
    /// AbEntryRelationship.Type
    /// </summary>
    public int Type
    {
      get
      {
        return type;
      }
      set
      {
        type = value;
      }
    }

    /// <summary>
    /// AbEntryRelationship.Reset()
    /// </summary>
    public void Reset()
    {
      // The string fields start empty rather than null, which the key getters rely on when they
      // call ToString.
      entryClientId = "";
      entryContactNumber = 0;
      relatedClientId = "";
      relatedContactNumber = 0;
      linkName = "";
      description = "";
      type = 0;
      typeDisplayValue = "";
    }

    public void Load(BridaTix.IOppLink maOppLink, BridaTix.IUDFValuesTbl maUdfValuesTbl, BridaTix.IUDFDefsTbl maUdfDefsTbl)
    {
      linkName = maOppLink.MesName;
      description = maOppLink.Description;
      // type falls back to 0 when no value row is found. typeDisplayValue is not touched here, so
      // it keeps its earlier text unless the definition lookup below succeeds.
      type = 0;
      // Clear resets any criteria left from earlier use of the shared table object before the new
      // key fields are set.
      maUdfValuesTbl.Clear();
      maUdfValuesTbl.Client_Id = linkName;
      maUdfValuesTbl.Contact_Number = 0;
      maUdfValuesTbl.Type_Id = 60017;
      if (maUdfValuesTbl.Select(1))
      {
        type = maUdfValuesTbl.Code_Id;
        // EndSelect runs only after a successful Select, and Code_Id is read before it.
        maUdfValuesTbl.EndSelect();
        // A code of 65535 skips the definition lookup, so type stays 65535 and typeDisplayValue is
        // unchanged.
        if (maUdfValuesTbl.Code_Id != 65535)
        {
          maUdfDefsTbl.Clear();
          // The definition is found by table id 2, the same type id and the code just read, and
          // its Description becomes the display text.
          maUdfDefsTbl.Table_Id = 2;
          maUdfDefsTbl.Type_Id = 60017;
          maUdfDefsTbl.Code_Id = type;
          if (maUdfDefsTbl.Select(1))
          {
            typeDisplayValue = maUdfDefsTbl.Description;
            maUdfDefsTbl.EndSelect();
          }
        }
      }
    }
  }
}
