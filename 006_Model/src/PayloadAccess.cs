using Valraria.Model;
using Valraria.Model.Access;
using static Valraria.Model.FieldMappingObject;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;

/// <summary>
/// A class that implements a payload access object
/// </summary>
/// <remarks>
/// This class is not intended to be accessed directly, use AccessFactory instead
/// </remarks>
internal class PayloadAccess : IPayloadAccess
{
  /// <summary>
  /// Initializes an instance of a <see cref="PayloadAccess"/>
  /// </summary>
  /// <param name="context">An access context that provides information 
  /// regarding access operations</param>
  public PayloadAccess(IAccessContext context, System.Action<IPayloadAccess> handleJsonRequest = null)
  {
    SecurityContext = null;
    m_AccessContext = context;
  }

  /// <summary>
  /// Determines whether the object is allowed for the given scope
  /// </summary>
  /// <param name="payload">The object to check</param>
  /// <param name="scope">The scope of data</param>
  /// <returns>Always false</returns>
  public bool Allows(IPayloadObject payload, IScope scope)
  {
    // No payload is ever allowed by this check, whatever the scope.
    return false;
  }

  /// <summary>
  /// Enables access to a particular kind of object
  /// </summary>
  /// <param name="item">The object to create</param>
  /// <param name="Scope">The scope of data that is set or retrieved for each object instance.</param>
  /// <param name="Copy">Copies subset of notes and documents from a source lead
  /// to target lead based on the value of update of webForm object.</param>
  /// <returns>Whether the operation was successful</returns>
  public bool Update(IPayloadObject item, IScope scope, bool CopyNotes, bool CopyDocuments)
  {
    // The cast runs before the null check; a null item passes the cast and reaches the guard
    // below.
    var payload = (IMultiValue)item;
    if (item == null)
    {
      throw new ArgumentNullException(nameof(item));
    }
    if (!item.HasProperty("leads"))
    {
      throw new ArgumentNullException("leads");
    }
    if (!item.HasProperty("abEntries"))
    {
      throw new ArgumentNullException("abEntries");
    }
    if (!item.HasProperty("sourceMap"))
    {
      throw new ArgumentNullException("sourceMap");
    }
    var lead = default(LeadObject);

    if (payload.Property<PayloadSourceObject>("leads").HasProperty("lead"))
    {
      lead = payload.Property<PayloadSourceObject>("leads").Property<LeadObject>("lead");
    }

    if (lead == null)
    {
      throw new ArgumentNullException(nameof(lead));
    }

    if (!lead.Key.HasValue)
    {
      throw new ArgumentNullException(nameof(lead.Key));
    }
    var company = default(AbEntryObject);
    var contact = default(AbEntryObject);
    var individual = default(AbEntryObject);
    var opportunity = default(OpportunityObject);

    if (payload.Property<PayloadTargetObject>("abEntries").HasProperty("company"))
    {
      company = payload.Property<PayloadTargetObject>("abEntries").Property<AbEntryObject>("company");
      // The record type is forced from the slot the entry came in, whatever the submitted payload
      // says.
      company.RecType.Value = "company";
    }
    if (payload.Property<PayloadTargetObject>("abEntries").HasProperty("contact"))
    {
      contact = payload.Property<PayloadTargetObject>("abEntries").Property<AbEntryObject>("contact");
      contact.RecType.Value = "contact";
    }
    if (payload.Property<PayloadTargetObject>("abEntries").HasProperty("individual"))
    {
      individual = payload.Property<PayloadTargetObject>("abEntries").Property<AbEntryObject>("individual");
      individual.RecType.Value = "individual";
    }
    if (payload.Property<PayloadTargetObject>("abEntries").HasProperty("opportunity"))
    {
      opportunity = payload.Property<PayloadTargetObject>("abEntries").Property<OpportunityObject>("opportunity");
    }
    var companyMap = default(MapEnumField);
    var contactMap = default(MapEnumField);
    var individualMap = default(MapEnumField);
    var opportunityMap = default(MapEnumField);
    if (payload.Property<PayloadRuleObject>("sourceMap").HasProperty("company"))
    {
      companyMap = payload.Property<PayloadRuleObject>("sourceMap").Property<MapEnumField>("company");
    }
    if (payload.Property<PayloadRuleObject>("sourceMap").HasProperty("contact"))
    {
      contactMap = payload.Property<PayloadRuleObject>("sourceMap").Property<MapEnumField>("contact");
    }
    if (payload.Property<PayloadRuleObject>("sourceMap").HasProperty("individual"))
    {
      individualMap = payload.Property<PayloadRuleObject>("sourceMap").Property<MapEnumField>("individual");
    }
    if (payload.Property<PayloadRuleObject>("sourceMap").HasProperty("opportunity"))
    {
      opportunityMap = payload.Property<PayloadRuleObject>("sourceMap").Property<MapEnumField>("opportunity");
    }

    //sets all the necessary data and insert the data
    var webform = payload.Property<PayloadSourceObject>("leads");
    // Mapping must finish before any insert, since the inserts store whatever values the mapped
    // fields hold at that point.
    if (company != null && companyMap != null)
    {
      foreach (var companyField in companyMap)
      {
        AssignAbEntryFieldMappingField(webform, companyField, company, "abEntries");
      }
    }
    if (individual != null && individualMap != null)
    {
      foreach (var individualField in individualMap)
      {
        AssignAbEntryFieldMappingField(webform, individualField, individual, "abEntries");
      }
    }
    if (contact != null && contactMap != null)
    {
      foreach (var contactField in contactMap)
      {
        AssignAbEntryFieldMappingField(webform, contactField, contact, "abEntries");
      }
    }
    if (opportunity != null && opportunityMap != null)
    {
      foreach (var opportunityField in opportunityMap)
      {
        // Opportunity targets use the "opportunity" prefix, so a target code "opportunity/Name"
        // resolves to "Name".
        AssignAbEntryFieldMappingField(webform, opportunityField, opportunity, "opportunity");
      }
    }

    // Handling abentry record insertion.    
    string companyKey = null;
    string individualKey = null;
    string opportunityKey = null;
    AbEntryAccessor abEntryAccess = null;
    var suppressDefaultCountry = false;
    if (company != null)
    {
      // A company that arrives with a key is reused, not created, which is what later lets the
      // contact be matched against that company's existing addresses.
      if (!company.Key.HasValue)
      {
        if (abEntryAccess == null)
        {
          abEntryAccess = new AbEntryAccessor((AccessContext)m_AccessContext);
          abEntryAccess.SetSecurity(m_AccessContext.Security);
        }

        abEntryAccess.Create(company, new AbEntryAccessOptions() { IgnoreDefault = false });
        if (!company.Key.HasValue)
        {
          // The accessor is disposed before throwing, because the shared Dispose further down is
          // skipped by the exception.
          abEntryAccess.Dispose();
          throw new MxPayloadInsertException(nameof(company));
        }
      }
      else
      {
        suppressDefaultCountry = true;
      }
      companyKey = company.Key.Value;
    }
    else if (individual != null)
    {
      if (!individual.Key.HasValue)
      {
        if (abEntryAccess == null)
        {
          abEntryAccess = new AbEntryAccessor((AccessContext)m_AccessContext);
          abEntryAccess.SetSecurity(m_AccessContext.Security);
        }

        abEntryAccess.Create(individual, new AbEntryAccessOptions() { IgnoreDefault = false });
        if (!individual.Key.HasValue)
        {
          abEntryAccess.Dispose();
          throw new MxPayloadInsertException(nameof(individual));
        }
      }
      else
      {
        suppressDefaultCountry = true;
      }
      // When there is no company, the individual becomes the parent that the contact and
      // opportunity hang off.
      companyKey = individual.Key.Value;
    }

    if (contact != null)
    {
      // The contact is created only when there is a parent key to attach it to; with neither
      // company nor individual present, an unkeyed contact is left uncreated and its null key is
      // read below.
      if (!contact.Key.HasValue && !string.IsNullOrEmpty(companyKey))
      {
        contact.Company.Assign(companyKey);

        if (abEntryAccess == null)
        {
          abEntryAccess = new AbEntryAccessor((AccessContext)m_AccessContext);
          abEntryAccess.SetSecurity(m_AccessContext.Security);
        }

        // A fresh address for the contact is requested only when the parent already existed, the
        // contact carries an address, and that address is not already stored on the parent.
        var updateCountry = suppressDefaultCountry;
        // IsAddressPresent may reassign contact.Address to the matching stored address key, so it
        // must run before Create.
        if (updateCountry && (!contact.Address.HasValue || IsAddressPresent(contact, companyKey)))
        {
          updateCountry = false;
        }
        abEntryAccess.Create(contact, new AbEntryAccessOptions() { IgnoreDefault = false, CreateNewAddress = updateCountry });
        if (!contact.Key.HasValue)
        {
          abEntryAccess.Dispose();
          throw new MxPayloadInsertException(nameof(contact));
        }
      }
      individualKey = contact.Key.Value;
    }

    // One accessor serves every address book insert above and is released only after the last of
    // them.
    abEntryAccess?.Dispose();

    if (opportunity != null)
    {
      if (!opportunity.Key.HasValue && !string.IsNullOrEmpty(companyKey))
      {
        opportunity.Company.Assign(companyKey);
        if (!string.IsNullOrEmpty(individualKey))
        {
          opportunity.Contact.Assign(individualKey);
        }
        var oppAccess = new OpportunityAccess4((AccessContext)m_AccessContext);
        oppAccess.Create(opportunity, new OpportunityAccessOptions() { IgnoreDefault = false });
        // Dispose runs before the key check so the accessor is released even when the insert fails
        // and an exception follows.
        oppAccess.Dispose();
        if (!opportunity.Key.HasValue)
        {
          throw new MxPayloadInsertException(nameof(opportunity));
        }
      }
      opportunityKey = opportunity.Key.Value;
    }

    //Creates a lead and insert's it's data
    var leadAccess = new LeadAccess((AccessContext)m_AccessContext);

    var commonKey = default(string);
    // The lead is linked to the most specific record: the contact when one exists, otherwise the
    // company or individual. Example: company C1 and contact P7 give P7.
    if (!string.IsNullOrEmpty(individualKey))
    {
      commonKey = individualKey;
    }
    else if (!string.IsNullOrEmpty(companyKey))
    {
      commonKey = companyKey;
    }

    lead.AbEntry.Assign(commonKey);

    if (!string.IsNullOrEmpty(opportunityKey))
    {
      lead.Opportunity.Assign(opportunityKey);
    }
    // Older lead schemas keep the status as a nested integer, newer ones as a reference integer;
    // both paths set the same status value 2.
    if (lead.Schema.Version.Major < LeadSchema.Version_1_Latest.Major)
    {
      lead.Property<LeadStatus>("LeadStatus").Property<IntegerField>("IntegerValue").Value = 2;
    }
    else
    {
      lead.Property<RefIntegerField>("LeadStatus").Value = 2;
    }
    lead.DateStamp.SetDateTime(DateTime.UtcNow);
    // Only the link, status and timestamp fields are written back, so other lead fields in the
    // payload are left as stored.
    var leadScope = new Scope("AbEntry", "Opportunity", "LeadStatus", "DateStamp");
    leadAccess.Update(lead, leadScope, null);
    leadAccess.Dispose();

    // Handling note records ('CopyNotes' is set to 'true' when a source lead is converted to a quote in WebForms 2.0)
    if (CopyNotes && commonKey != null)
    {
      var noteAccess = new NoteAccess2((AccessContext)m_AccessContext);
      noteAccess.SetSecurity(m_AccessContext.Security);
      var source = new NoteSchema(m_AccessContext, new FieldCode(nameof(LeadSchema.Notes)));
      var target = source.CreateObject<NoteObject>();
      var accessor = target.Property<Mutable>(nameof(PayloadObject.AbEntry));
      accessor.Anchor = new MxEntityKey(commonKey);
      var noteScope = new Scope(nameof(PayloadObject.AbEntry));

      // The filter selects notes whose AbEntry anchor is the source lead, and the copies get the
      // new record as their anchor.
      var anchor = accessor.Schema.CreateObject<Mutable>();
      anchor.Anchor = lead.Key;
      Clause where = new MutableClause(
        Clause.Comparison.Equal,
        accessor.Schema,
        anchor);
      noteAccess.Copy(source, target, noteScope, where);
      noteAccess.Dispose();
    }

    //Handling document records ('CopyDocuments' is set to 'true' when a source lead is converted to a quote in WebForms 2.0)
    if (CopyDocuments && commonKey != null)
    {
      var documentAccess = new DocumentAccess2((AccessContext)m_AccessContext);
      var source = new DocumentSchema(
        m_AccessContext,
        new FieldCode(nameof(LeadSchema.Documents)));
      var target = source.CreateObject<DocumentObject>();
      var accessor = target.Property<Mutable>(nameof(PayloadObject.AbEntry));
      accessor.Anchor = new MxEntityKey(commonKey);
      var anchor = accessor.Schema.CreateObject<Mutable>();
      anchor.Anchor = lead.Key;
      Clause where = new MutableClause(
        Clause.Comparison.Equal,
        accessor.Schema,
        anchor);
      documentAccess.Copy(target, where);
      documentAccess.Dispose();
    }
    return true;
  }
  /// <summary>
  /// Copies data from one object to the other based on the values present in the mapping fields
  /// </summary>
  /// <param name="dataSource">object containing all data</param>
  /// <param name="PropertyMap">mapping fields containing fields to copy from and to</param>
  /// <param name="parentSchema">parent object</param>
  /// <param name="recordType">record type of values to copy from</param>
  private static void AssignAbEntryFieldMappingField(PayloadSourceObject dataSource, IFieldMappingMapObject PropertyMap,
    IObject parentSchema, string recordType)
  {
    //from field
    if (PropertyMap.HasPropertyValue(nameof(PropertyMap.from)) && PropertyMap.HasPropertyValue(nameof(PropertyMap.to)))
    {
      IValue fromField = null;
      var fromCode = PropertyMap.from.Key.Value;
      // Source codes look like "container/field" with an optional leading slash. Example:
      // "/webform/Email" reads Email from the webform container.
      if (fromCode.StartsWith("/"))
      {
        fromCode = fromCode.Substring(1);
      }
      // A source code without a slash has no container and is silently skipped.
      if (fromCode.Contains("/"))
      {
        var container = fromCode.Substring(0, fromCode.IndexOf('/'));
        fromCode = fromCode.Substring(fromCode.IndexOf('/') + 1);
        var schema = dataSource.Property<IObject>(container);
        if (schema != null)
        {
          fromField = schema.Property<IValue>(fromCode);
        }
      }
      if (fromField != null)
      {
        //to field
        var toCode = PropertyMap.to.Key.Value;
        if (toCode.StartsWith("/"))
        {
          toCode = toCode.Substring(1);
        }
        // The target prefix is stripped without regard to case, so "ABENTRIES/City" and
        // "abEntries/City" both resolve to "City".
        if (toCode.StartsWith(recordType + "/", StringComparison.InvariantCultureIgnoreCase))
        {
          toCode = toCode.Substring(recordType.Length + 1);
        }
        var toField = parentSchema.Property<IValue>(toCode);

        //if they both are string types, then assign them string values.
        if (toField is StringValue && fromField is StringValue)
        {
          ((StringValue)toField).Value = ((StringValue)fromField).Value;
        }
        //if they both are currency types, then assign them currency values.
        if (toField is Currency && fromField is Currency && ((Currency)fromField).HasValue)
        {
          ((Currency)toField).Value = ((Currency)fromField).Value;
        }
        //if they both are numeric types, then assign them numeric values.
        if (toField is NumericField && fromField is NumericField && ((NumericField)fromField).HasValue)
        {
          ((NumericField)toField).Value = ((NumericField)fromField).Value;
        }
        //if they both are datetime types, then assign them datetime values.
        if (toField is DateTimeField && fromField is DateTimeField)
        {
          // An empty source date leaves the target untouched instead of clearing it.
          if (((DateTimeField)fromField).HasValue)
          {
            ((DateTimeField)toField).Value = ((DateTimeField)fromField).Value;
          }
          return;
        }
        //if they both are access lists, then copy the keys
        if (toField is SecAccessList && fromField is SecAccessList)
        {
          ((SecAccessList)toField).SetKeys((SecAccessList)fromField);
          return;
        }
        //if they both are key lists, append the first key
        if (toField is UidKeyEnum && fromField is UidKeyEnum)
        {
          // Only the first key of a source list is carried over, and it is appended, so existing
          // target keys remain.
          if (((UidKeyEnum)fromField).HasValue)
          {
            ((UidKeyEnum)toField).Add(((UidKeyEnum)fromField)[0]);
          }
          return;
        }
        //if toField is a key list and fromField is a key, append the key
        if (toField is UidKeyEnum && fromField is UidKey)
        {
          if (((UidKey)fromField).HasValue)
          {
            ((UidKeyEnum)toField).Add((UidKey)fromField);
          }
          return;
        }
        //if the iterated value is of type AbEntryKey copy it's values
        if (toField is AbEntryKey && fromField is AbEntryKey)
        {
          if (((AbEntryKey)fromField).HasValue)
          {
            ((AbEntryKey)toField).Assign((AbEntryKey)fromField);
          }
          return;
        }
        if (toField is PhoneField && fromField is PhoneField)
        {
          ((PhoneField)toField).Property<StringValue>("Number").Value = ((PhoneField)fromField).Property<StringValue>("Number").Value;
          ((PhoneField)toField).Property<StringValue>("Type").Value = ((PhoneField)fromField).Property<StringValue>("Type").Value;
          ((PhoneField)toField).Property<StringValue>("Description").Value = ((PhoneField)fromField).Property<StringValue>("Description").Value;
          return;
        }
        if (toField is EmailField && fromField is EmailField)
        {
          ((EmailField)toField).Property<StringValue>("Address").Value = ((EmailField)fromField).Property<StringValue>("Address").Value;
          ((EmailField)toField).Property<StringValue>("Type").Value = ((EmailField)fromField).Property<StringValue>("Type").Value;
          return;
        }

        // A choice field can only map to another choice field; any other target type aborts the
        // whole mapping with an exception.
        if (fromField is StringEnumField)
        {
          if (!(toField is StringEnumField))
          {
            throw new MxException("field type mismatch");
          }

          var toItem = (StringEnumField)toField;
          var fromItem = (StringEnumField)fromField;
          // Choices are matched by their display text, not by item key, because the two schemas
          // number their items independently. Where two target items share a text, the first one
          // wins.
          var stringMap = new Dictionary<string, StringItemKey>();
          foreach (var kvp in toItem.Schema.Items)
          {
            if (!stringMap.ContainsKey(kvp.Value.Value))
            {
              stringMap.Add(kvp.Value.Value, kvp.Key);
            }
          }

          foreach (var key in fromItem)
          {
            var item = fromItem.Schema.Items[key];
            if (stringMap.ContainsKey(item.Value))
            {
              toItem.Add(stringMap[item.Value]);
            }
            else
            {
              // One unmatched choice aborts the whole update after earlier fields were already
              // assigned.
              throw new MxException("cannot find the matching choice");
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Method that checks whether an address is present in an abentry
  /// </summary>
  /// <param name="contact">contact of the abentry</param>
  /// <param name="companyKey">unique identifier of the abentry</param>
  /// <returns></returns>
  private bool IsAddressPresent(IAbEntryObject contact, string companyKey)
  {
    // Looks for an address already stored on the parent record that matches the contact's address;
    // on a match it points the contact at that stored address.
    var IsAddressEqual = false;
    var AbentryAddress = contact.Address;
    if (AbentryAddress != null)
    {
      var abEntry = contact.Schema[nameof(AbentryAddress.AbEntry)].CreateObject<AbEntryKey>();
      abEntry.TryParse(companyKey);
      IAddressSearcher addressSearcher = new AddressSearcher((AccessContext)m_AccessContext);
      addressSearcher.SetSecurity(m_AccessContext.Security);
      var schema = new AddressSchema(
        m_AccessContext,
        new FieldCode(nameof(AbentryAddress.Address)));
      schema.CreateAllProperties(false);
      Clause expr = new MxEntityKeyClause(
        Clause.Comparison.Equal,
        (KeySchema)schema[nameof(AbentryAddress.AbEntry)],
        abEntry);
      var newscope = new Scope(
        nameof(AbentryAddress.AbEntry),
        nameof(AbentryAddress.City),
        nameof(AbentryAddress.Country),
        nameof(AbentryAddress.PostCode),
        nameof(AbentryAddress.Province),
        nameof(AbentryAddress.State),
        nameof(AbentryAddress.Street));
      // The final argument 0 is passed to Read unchanged, and every stored address of the parent
      // is scanned.
      if (addressSearcher.Read(schema, newscope, expr, 0))
      {
        foreach (IAddressObject address in addressSearcher)
        {
          // Only the first matching address is assigned; later matches are ignored.
          if (!IsAddressEqual)
          {
            if (CompareAddress(AbentryAddress, address, newscope))
            {
              IsAddressEqual = true;
              if (address.Key.HasValue)
              {
                contact.Address.Assign(address.Key);
              }
            }
          }
        }
      }
      addressSearcher.Dispose();
    }
    else
    {
      IsAddressEqual = false;
    }
    return IsAddressEqual;
  }

  /// <summary>
  /// Method that compares two addresses
  /// </summary>
  /// <param name="sourceAddress"> the source address</param>
  /// <param name="targetAddress">the address to be compared against</param>
  /// <param name="scope">scope of the properties</param>
  /// <returns></returns>
  private bool CompareAddress(IAddressObject sourceAddress, IAddressObject targetAddress, IScope scope)
  {
    var IsAddressEqual = true;
    foreach (var item in scope.GetScope())
    {
      // The owning record and the address type are not part of equality, so only the location
      // fields are compared.
      if ((item != "AbEntry")
          && (item != "Type"))
      {
        // Once a field differs, the remaining fields are no longer compared.
        if (IsAddressEqual)
        {
          var firstValue = sourceAddress.Property<StringValue>(item).Value;
          var secondValue = targetAddress.Property<StringValue>(item).Value;
          // Null and empty count as equal, and the comparison ignores case and surrounding spaces,
          // so " Main St" matches "main st".
          if (firstValue == null)
          {
            firstValue = "";
          }
          if (secondValue == null)
          {
            secondValue = "";
          }
          if (firstValue.ToLowerInvariant().Trim() != secondValue.ToLowerInvariant().Trim())
          {
            IsAddressEqual = false;
          }
        }
      }
    }
    return IsAddressEqual;
  }

  /// <summary>
  /// Initializes the access object with an object; does nothing
  /// </summary>
  /// <param name="item">The object</param>
  public void Initialize(IPayloadObject item)
  {
  }

  /// <summary>
  /// Sets the security context object for use with row level security
  /// </summary>
  /// <param name="context">A security context object</param>
  public void SetSecurity(ISecContext context)
  {
    SecurityContext = context;
  }

  /// <summary>
  /// Releases resources
  /// </summary>
  public void Dispose()
  {
    Dispose(true);
  }
  /// <summary>
  /// Dispose
  /// </summary>
  /// <param name="disposing"></param>
  protected virtual void Dispose(bool disposing)
  {
  }
  /// <summary>
  /// See <see cref="IAccess"/>
  /// </summary>
  protected ISecContext SecurityContext;

  /// <summary>
  /// See <see cref="IAccess"/>
  /// </summary>
  private IAccessContext m_AccessContext;
}
