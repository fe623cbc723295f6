/*
 * Holds one table entry's identity (table, row, name, kind, version numbers, ordinal, flags) plus
 * an optional principal that limits access. Describe and FormatOrdinal build display text from
 * these fields and decoded resource strings, and IsAuthorized checks a user against the principal
 * through host-created group or user objects, releasing each after its select.
 */
using System;

using Valraria.SharedUtilities.Calculation;
using BridaTix;
using Valraria.SharedUtilities;

internal class MetadataToken
{
  public TableID TableId;
  public int Index;
  public string Name;
  public TokenType TokenKind;
  public uint Major;
  public uint Minor;
  public ushort Ordinal;
  public uint Flags;
  public uint Rid;
  public string Prefix;
  public string Principal;

  /// <summary>
  /// Copies every field, so the new token can be reassigned without touching the source.
  /// </summary>
  public MetadataToken(MetadataToken source)
  {
    this.TableId = source.TableId;
    this.Index = source.Index;
    this.Name = source.Name;
    this.TokenKind = source.TokenKind;
    this.Major = source.Major;
    this.Minor = source.Minor;
    this.Ordinal = source.Ordinal;
    this.Flags = source.Flags;
    this.Rid = source.Rid;
    this.Prefix = source.Prefix;
    this.Principal = source.Principal;
  }

  /// <summary>
  /// Leaves Principal empty, so IsAuthorized returns true for a token built this way.
  /// </summary>
  public MetadataToken(TableID tableId, string name)
  {
    this.TableId = tableId;
    this.Index = 0;
    this.Name = name;
    this.TokenKind = TokenType.FIELD_UNKNOWN;
    this.Major = 0U;
    this.Minor = 0U;
    this.Ordinal = 0;
    this.Flags = 0U;
    this.Rid = 0U;
    this.Prefix = "";
    this.Principal = "";
  }

  public MetadataToken(TableID tableId, uint rid, string name, TokenType tokenKind, string prefix)
  {
    this.TableId = tableId;
    this.Index = 0;
    this.Rid = rid;
    this.Name = name;
    this.TokenKind = tokenKind;
    this.Prefix = prefix;
    this.Major = 0U;
    this.Minor = 0U;
    this.Ordinal = 0;
    this.Flags = 0U;
    this.Principal = "";
  }

  public string Describe()
  {
    // Zero major and minor means no version, so the text falls back to table id and Rid; Major 3,
    // Minor 0 takes the second branch.
    if (this.Major == 0U && this.Minor == 0U)
      return ResourceStringDecoder.LookupString(26717) + ((int) this.TableId).ToString() + ResourceStringDecoder.LookupString(25424) + this.Rid.ToString();
    return this.Major.ToString() + ResourceStringDecoder.LookupString(25424) + this.Minor.ToString();
  }

  public string FormatOrdinal()
  {
    return ResourceStringDecoder.LookupString(26639) + this.Ordinal.ToString();
  }

  public bool IsAuthorized(string database, IMaHost host, string userId)
  {
    // Cheap string checks run first; a principal starting with '.' is then treated as a group
    // before the user-rights check.
    if (this.Principal.Length == 0)
      return true;
    if (this.Principal.ToLowerInvariant() == ResourceStringDecoder.LookupString(26688))
      return true;
    if (this.Principal.ToUpperInvariant() == userId.ToUpperInvariant())
      return true;
    IGroupMembers groupMembers;
    bool result;
    if (this.Principal[0] == '.')
    {
      groupMembers = (IGroupMembers) host.CreateObject(ResourceStringDecoder.LookupString(26699), database);
      groupMembers.Clear();
      groupMembers.Group_Id = this.Principal;
      groupMembers.User_Id = userId;
      result = groupMembers.Select(1);
      groupMembers.EndSelect();
      ComObjects.Release(groupMembers);
      return result;
    }
    IUsers users = (IUsers) host.CreateObject(ResourceStringDecoder.LookupString(26503), database);
    users.Clear();
    users.User_Id = userId;
    result = false;
    // Reached for any other principal; passes only if the user row is found and bit 512 of
    // Rights_Client is set.
    if (users.Select(1) && (users.Rights_Client & 512) == 512)
      result = true;
    users.EndSelect();
    ComObjects.Release(users);
    return result;
  }
}
