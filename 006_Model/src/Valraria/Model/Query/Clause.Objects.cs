/*
 * Builds typed query clauses: each class binds a ValueClause over one object interface or key type
 * to a matching schema object. Every constructor passes the operator, the schema's Code and either
 * no value, one value, a lower and upper bound, or a sequence of values to the ValueClause base,
 * then stores the schema. GetSchema returns that stored schema through the MxFieldSchema return
 * type. ToString renders the operator and schema code, and the key and free-time clauses also
 * render their values. The classes share no state with one another.
 */
using System.Collections.Generic;

namespace Valraria.Model.Query
{
  #region MetadataClause
  /// <summary>
  /// Pairs IMetadataObject values with a MetadataSchema. Every class in this file repeats the same
  /// shape: a typed Schema property, a GetSchema override, four constructors matching the base
  /// overloads, and a ToString override.
  /// </summary>
  public class MetadataClause : ValueClause<IMetadataObject>
  {
    /// <summary>
    /// Only the code reaches the base class, so the full schema is kept here for GetSchema. Within
    /// this file it is assigned only by the constructors.
    /// </summary>
    public MetadataSchema Schema { get; protected set; }

    /// <summary>
    /// Returns the stored schema through the MxFieldSchema type. It is null only if a subclass
    /// assigns null through the protected setter.
    /// </summary>
    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    /// <summary>
    /// The four overloads mirror ValueClause's: operator alone, single value, lower and upper
    /// bound, or an enumerable of items. sch.Code is read while the base-call arguments are
    /// evaluated, so a null schema throws NullReferenceException before Schema is set.
    /// </summary>
    public MetadataClause(string op, MetadataSchema sch) : base(op, sch.Code) { Schema = sch; }
    public MetadataClause(string op, MetadataSchema sch, IMetadataObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public MetadataClause(string op, MetadataSchema sch, IMetadataObject lb, IMetadataObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public MetadataClause(string op, MetadataSchema sch, IEnumerable<IMetadataObject> items) : base(op, sch.Code, items) { Schema = sch; }


    /// <summary>
    /// Only the operator and schema code are printed, never the held values. For example, operator
    /// "EQ" with a code whose ToString is "C1" gives "EQ([C1])", so two clauses that differ only in
    /// value render the same.
    /// </summary>
    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region TerritoryClause
  /// <summary>
  /// Same pattern for ITerritoryObject values keyed by a TerritorySchema. ToString likewise leaves
  /// out the values.
  /// </summary>
  public class TerritoryClause : ValueClause<ITerritoryObject>
  {
    public TerritorySchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public TerritoryClause(string op, TerritorySchema sch) : base(op, sch.Code) { Schema = sch; }
    public TerritoryClause(string op, TerritorySchema sch, ITerritoryObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public TerritoryClause(string op, TerritorySchema sch, ITerritoryObject lb, ITerritoryObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public TerritoryClause(string op, TerritorySchema sch, IEnumerable<ITerritoryObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region ActivityVisibilityClause
  /// <summary>
  /// Same pattern for IActivityVisibilityObject values under an ActivityVisibilitySchema.
  /// </summary>
  public class ActivityVisibilityClause : ValueClause<IActivityVisibilityObject>
  {
    public ActivityVisibilitySchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public ActivityVisibilityClause(string op, ActivityVisibilitySchema sch) : base(op, sch.Code) { Schema = sch; }
    public ActivityVisibilityClause(string op, ActivityVisibilitySchema sch, IActivityVisibilityObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public ActivityVisibilityClause(string op, ActivityVisibilitySchema sch, IActivityVisibilityObject lb, IActivityVisibilityObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public ActivityVisibilityClause(string op, ActivityVisibilitySchema sch, IEnumerable<IActivityVisibilityObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region WidgetConfigClause
  /// <summary>
  /// Same pattern for IWidgetConfigObject values under a WidgetConfigSchema.
  /// </summary>
  public class WidgetConfigClause : ValueClause<IWidgetConfigObject>
  {
    public WidgetConfigSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public WidgetConfigClause(string op, WidgetConfigSchema sch) : base(op, sch.Code) { Schema = sch; }
    public WidgetConfigClause(string op, WidgetConfigSchema sch, IWidgetConfigObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public WidgetConfigClause(string op, WidgetConfigSchema sch, IWidgetConfigObject lb, IWidgetConfigObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public WidgetConfigClause(string op, WidgetConfigSchema sch, IEnumerable<IWidgetConfigObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region WidgetLayoutClause
  /// <summary>
  /// Same pattern for IWidgetLayoutObject values under a WidgetLayoutSchema.
  /// </summary>
  public class WidgetLayoutClause : ValueClause<IWidgetLayoutObject>
  {
    public WidgetLayoutSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public WidgetLayoutClause(string op, WidgetLayoutSchema sch) : base(op, sch.Code) { Schema = sch; }
    public WidgetLayoutClause(string op, WidgetLayoutSchema sch, IWidgetLayoutObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public WidgetLayoutClause(string op, WidgetLayoutSchema sch, IWidgetLayoutObject lb, IWidgetLayoutObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public WidgetLayoutClause(string op, WidgetLayoutSchema sch, IEnumerable<IWidgetLayoutObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region NotificationMessageClause Class
  /// <summary>
  /// Same pattern for INotificationMessageObject values under a NotificationMessageSchema.
  /// </summary>
  public class NotificationMessageClause : ValueClause<INotificationMessageObject>
  {
    public NotificationMessageSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public NotificationMessageClause(string op, NotificationMessageSchema sch) : base(op, sch.Code) { Schema = sch; }
    public NotificationMessageClause(string op, NotificationMessageSchema sch, INotificationMessageObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public NotificationMessageClause(string op, NotificationMessageSchema sch, INotificationMessageObject lb, INotificationMessageObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public NotificationMessageClause(string op, NotificationMessageSchema sch, IEnumerable<INotificationMessageObject> items) : base(op, sch.Code, items) { Schema = sch; }

    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region NotificationSetupClause Class
  /// <summary>
  /// Same pattern for INotificationSetupObject values under a NotificationSetupSchema.
  /// </summary>
  public class NotificationSetupClause : ValueClause<INotificationSetupObject>
  {
    public NotificationSetupSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public NotificationSetupClause(string op, NotificationSetupSchema sch) : base(op, sch.Code) { Schema = sch; }
    public NotificationSetupClause(string op, NotificationSetupSchema sch, INotificationSetupObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public NotificationSetupClause(string op, NotificationSetupSchema sch, INotificationSetupObject lb, INotificationSetupObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public NotificationSetupClause(string op, NotificationSetupSchema sch, IEnumerable<INotificationSetupObject> items) : base(op, sch.Code, items) { Schema = sch; }
    
    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region EventClause Class
  /// <summary>
  /// Same pattern for IEventObject values under an EventSchema. This is the object-valued
  /// counterpart of EventKeyClause below.
  /// </summary>
  public class EventClause : ValueClause<IEventObject>
  {
    public EventSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public EventClause(string op, EventSchema sch) : base(op, sch.Code) { Schema = sch; }
    public EventClause(string op, EventSchema sch, IEventObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public EventClause(string op, EventSchema sch, IEventObject lb, IEventObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public EventClause(string op, EventSchema sch, IEnumerable<IEventObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region EventKeyClause Class
  /// <summary>
  /// Holds EventKey values and uses the general KeySchema rather than a type-specific schema.
  /// Unlike the object clauses above, its ToString also prints the key values.
  /// </summary>
  public class EventKeyClause : ValueClause<EventKey>
  {
    public KeySchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    /// <summary>
    /// The single-value overload names its parameter item rather than obj, but it forwards to the
    /// same base overload as the other classes.
    /// </summary>
    public EventKeyClause(string op, KeySchema sch) : base(op, sch.Code) { Schema = sch; }
    public EventKeyClause(string op, KeySchema sch, EventKey item) : base(op, sch.Code, item) { Schema = sch; }
    public EventKeyClause(string op, KeySchema sch, EventKey lb, EventKey ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public EventKeyClause(string op, KeySchema sch, IEnumerable<EventKey> items) : base(op, sch.Code, items) { Schema = sch; }


    /// <summary>
    /// Picks one of three formats using the base's HasValue and HasValues flags. With no value, the
    /// result is "OP([code])". When HasValues is true, both LowerItem.Value and UpperItem.Value are
    /// appended, so operator "BT" with keys whose Value is 3 and 8 gives "BT([code], [3], [8])".
    /// Otherwise only LowerItem.Value is appended, as in "EQ([code], [3])".
    /// </summary>
    public override string ToString()
    {
      if (!HasValue)
        return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
      else if (HasValues)
        return string.Format("{0}([{1}], [{2}], [{3}])", OP, Schema.Code.ToString(), LowerItem.Value, UpperItem.Value);
      else
        return string.Format("{0}([{1}], [{2}])", OP, Schema.Code.ToString(), LowerItem.Value);
    }
  }
  #endregion

  #region MutableClause
  /// <summary>
  /// Holds IMutable values under a MutableSchema. It is the only class here with an extra settable
  /// flag.
  /// </summary>
  public class MutableClause : ValueClause<IMutable>
  {
    public MutableSchema Schema { get; protected set; }

    /// <summary>
    /// Starts false from every constructor and has a public setter, so a caller that needs it true
    /// must set it after construction. ToString does not show it.
    /// </summary>
    public bool OrRelated { get; set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    /// <summary>
    /// Unlike the other classes, each overload here also assigns OrRelated. A new overload should
    /// do the same to keep the false default explicit.
    /// </summary>
    public MutableClause(string op, MutableSchema sch) : base(op, sch.Code) { Schema = sch; OrRelated = false; }
    public MutableClause(string op, MutableSchema sch, IMutable item) : base(op, sch.Code, item) { Schema = sch; OrRelated = false; }
    public MutableClause(string op, MutableSchema sch, IMutable lb, IMutable ub) : base(op, sch.Code, lb, ub) { Schema = sch; OrRelated = false; }
    public MutableClause(string op, MutableSchema sch, IEnumerable<IMutable> items) : base(op, sch.Code, items) { Schema = sch; OrRelated = false; }

    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region RecurringPatternKeyClause Class
  /// <summary>
  /// Holds RecurringPatternKey values under a KeySchema. Its ToString prints Code.ID rather than
  /// Code.ToString(), unlike EventKeyClause.
  /// </summary>
  public class RecurringPatternKeyClause : ValueClause<RecurringPatternKey>
  {
    public KeySchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public RecurringPatternKeyClause(string op, KeySchema sch) : base(op, sch.Code) { Schema = sch; }
    public RecurringPatternKeyClause(string op, KeySchema sch, RecurringPatternKey obj) : base(op, sch.Code, obj) { Schema = sch; }
    public RecurringPatternKeyClause(string op, KeySchema sch, RecurringPatternKey lb, RecurringPatternKey ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public RecurringPatternKeyClause(string op, KeySchema sch, IEnumerable<RecurringPatternKey> items) : base(op, sch.Code, items) { Schema = sch; }


    /// <summary>
    /// An empty clause renders as "OP([id])", where id comes from Schema.Code.ID.
    /// </summary>
    public override string ToString()
    {
      if (!HasValue)
        return string.Format("{0}([{1}])", OP, Schema.Code.ID);
      // Branches on the base Count instead of HasValues. Counts above two and exactly two produce
      // the same text with lower and upper items, so with three items only LowerItem and UpperItem
      // appear and any others are not shown. Any other case reaching the last branch prints only
      // LowerItem. The items are formatted with their own ToString.
      if (Count > 2)
        return string.Format("{0}([{1}], [{2}], [{3}])", OP, Schema.Code.ID, LowerItem.ToString(), UpperItem.ToString());
      else if (Count == 2)
        return string.Format("{0}([{1}], [{2}], [{3}])", OP, Schema.Code.ID, LowerItem.ToString(), UpperItem.ToString());
      else
        return string.Format("{0}([{1}], [{2}])", OP, Schema.Code.ID, LowerItem.ToString());
    }
  }
  #endregion

  #region CustomChildClause Class
  /// <summary>
  /// Same pattern for ICustomChildObject values under a CustomChildSchema.
  /// </summary>
  public class CustomChildClause : ValueClause<ICustomChildObject>
  {
    public CustomChildSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public CustomChildClause(string op, CustomChildSchema sch) : base(op, sch.Code) { Schema = sch; }
    public CustomChildClause(string op, CustomChildSchema sch, ICustomChildObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public CustomChildClause(string op, CustomChildSchema sch, ICustomChildObject lb, ICustomChildObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public CustomChildClause(string op, CustomChildSchema sch, IEnumerable<ICustomChildObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region CustomClause Class
  /// <summary>
  /// Same pattern for ICustomObject values under a CustomSchema. ToString prints only operator and
  /// code.
  /// </summary>
  public class CustomClause : ValueClause<ICustomObject>
  {
    public CustomSchema Schema { get; protected set; }
    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public CustomClause(string op, CustomSchema sch) : base(op, sch.Code) { Schema = sch; }
    public CustomClause(string op, CustomSchema sch, ICustomObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public CustomClause(string op, CustomSchema sch, ICustomObject lb, ICustomObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public CustomClause(string op, CustomSchema sch, IEnumerable<ICustomObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region DocumentClause
  /// <summary>
  /// Same pattern for IDocumentObject values under a DocumentSchema.
  /// </summary>
  public class DocumentClause : ValueClause<IDocumentObject>
  {
    public DocumentSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public DocumentClause(string op, DocumentSchema sch) : base(op, sch.Code) { Schema = sch; }
    public DocumentClause(string op, DocumentSchema sch, IDocumentObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public DocumentClause(string op, DocumentSchema sch, IDocumentObject lb, IDocumentObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public DocumentClause(string op, DocumentSchema sch, IEnumerable<IDocumentObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region EmailProfileClause Class
  /// <summary>
  /// Same pattern for IEmailProfileObject values under an EmailProfileSchema.
  /// </summary>
  public class EmailProfileClause : ValueClause<IEmailProfileObject>
  {
    public EmailProfileSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public EmailProfileClause(string op, EmailProfileSchema sch) : base(op, sch.Code) { Schema = sch; }
    public EmailProfileClause(string op, EmailProfileSchema sch, IEmailProfileObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public EmailProfileClause(string op, EmailProfileSchema sch, IEmailProfileObject lb, IEmailProfileObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public EmailProfileClause(string op, EmailProfileSchema sch, IEnumerable<IEmailProfileObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region FreeTimeKeyClause Class
  /// <summary>
  /// Holds FreeTimeKey values under a KeySchema. Its ToString prints a single Value instead of
  /// lower and upper items.
  /// </summary>
  public class FreeTimeKeyClause : ValueClause<FreeTimeKey>
  {
    public KeySchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public FreeTimeKeyClause(string op, KeySchema sch) : base(op, sch.Code) { Schema = sch; }
    public FreeTimeKeyClause(string op, KeySchema sch, FreeTimeKey item) : base(op, sch.Code, item) { Schema = sch; }
    public FreeTimeKeyClause(string op, KeySchema sch, FreeTimeKey lb, FreeTimeKey ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public FreeTimeKeyClause(string op, KeySchema sch, IEnumerable<FreeTimeKey> items) : base(op, sch.Code, items) { Schema = sch; }


    /// <summary>
    /// With a value present, the output is "OP([id], [value])", using Schema.Code.ID and
    /// Value.ToString(). Which item Value yields when the clause holds bounds or several items is
    /// decided by the base class, and only that one item is printed.
    /// </summary>
    public override string ToString()
    {
      if (!HasValue)
        return string.Format("{0}([{1}])", OP, Schema.Code.ID);
      else
        return string.Format("{0}([{1}], [{2}])", OP, Schema.Code.ID, Value.ToString());
    }
  }
  #endregion

  #region FreeTimeClause Class
  /// <summary>
  /// Object-valued counterpart of FreeTimeKeyClause under a FreeTimeSchema. It formats its value
  /// the same way.
  /// </summary>
  public class FreeTimeClause : ValueClause<IFreeTimeObject>
  {
    public FreeTimeSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public FreeTimeClause(string op, FreeTimeSchema sch) : base(op, sch.Code) { Schema = sch; }
    public FreeTimeClause(string op, FreeTimeSchema sch, IFreeTimeObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public FreeTimeClause(string op, FreeTimeSchema sch, IFreeTimeObject lb, IFreeTimeObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public FreeTimeClause(string op, FreeTimeSchema sch, IEnumerable<IFreeTimeObject> items) : base(op, sch.Code, items) { Schema = sch; }


    /// <summary>
    /// Value.ToString() is called on an IFreeTimeObject. Unless the implementing type overrides
    /// ToString, the output shows that type's full name rather than its contents.
    /// </summary>
    public override string ToString()
    {
      if (!HasValue)
        return string.Format("{0}([{1}])", OP, Schema.Code.ID);
      else
        return string.Format("{0}([{1}], [{2}])", OP, Schema.Code.ID, Value.ToString());
    }
  }
  #endregion

  #region NoteClause
  /// <summary>
  /// Same pattern for INoteObject values under a NoteSchema.
  /// </summary>
  public class NoteClause : ValueClause<INoteObject>
  {
    public NoteSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public NoteClause(string op, NoteSchema sch) : base(op, sch.Code) { Schema = sch; }
    public NoteClause(string op, NoteSchema sch, INoteObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public NoteClause(string op, NoteSchema sch, INoteObject lb, INoteObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public NoteClause(string op, NoteSchema sch, IEnumerable<INoteObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region OpportunityClause
  /// <summary>
  /// Same pattern for IOpportunityObject values under an OpportunitySchema.
  /// </summary>
  public class OpportunityClause : ValueClause<IOpportunityObject>
  {
    public OpportunitySchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public OpportunityClause(string op, OpportunitySchema sch) : base(op, sch.Code) { Schema = sch; }
    public OpportunityClause(string op, OpportunitySchema sch, IOpportunityObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public OpportunityClause(string op, OpportunitySchema sch, IOpportunityObject lb, IOpportunityObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public OpportunityClause(string op, OpportunitySchema sch, IEnumerable<IOpportunityObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region Serialization Schemas

  #region SchemaClause
  /// <summary>
  /// Pairs ISchemaObject values with a MetadataSchema, the same schema type MetadataClause uses.
  /// GetSchema therefore cannot tell the two apart; only the clause's own type or its value type
  /// does.
  /// </summary>
  public class SchemaClause : ValueClause<ISchemaObject>
  {
    public MetadataSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public SchemaClause(string op, MetadataSchema sch) : base(op, sch.Code) { Schema = sch; }
    public SchemaClause(string op, MetadataSchema sch, ISchemaObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public SchemaClause(string op, MetadataSchema sch, ISchemaObject lb, ISchemaObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public SchemaClause(string op, MetadataSchema sch, IEnumerable<ISchemaObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region SearchCatalogClause Class
  /// <summary>
  /// Same pattern for ISearchCatalogObject values under a SearchCatalogSchema.
  /// SearchCatalogKeyClause is its key-valued counterpart.
  /// </summary>
  public class SearchCatalogClause : ValueClause<ISearchCatalogObject>
  {
    public SearchCatalogSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public SearchCatalogClause(string op, SearchCatalogSchema sch) : base(op, sch.Code) { Schema = sch; }
    public SearchCatalogClause(string op, SearchCatalogSchema sch, ISearchCatalogObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public SearchCatalogClause(string op, SearchCatalogSchema sch, ISearchCatalogObject lb, ISearchCatalogObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public SearchCatalogClause(string op, SearchCatalogSchema sch, IEnumerable<ISearchCatalogObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #region SearchCatalogKeyClause Class
  /// <summary>
  /// Holds SearchCatalogKey values under a KeySchema. Its ToString follows the same three-way
  /// format as EventKeyClause.
  /// </summary>
  public class SearchCatalogKeyClause : ValueClause<SearchCatalogKey>
  {
    public KeySchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public SearchCatalogKeyClause(string op, KeySchema sch) : base(op, sch.Code) { Schema = sch; }
    public SearchCatalogKeyClause(string op, KeySchema sch, SearchCatalogKey item) : base(op, sch.Code, item) { Schema = sch; }
    public SearchCatalogKeyClause(string op, KeySchema sch, SearchCatalogKey lb, SearchCatalogKey ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public SearchCatalogKeyClause(string op, KeySchema sch, IEnumerable<SearchCatalogKey> items) : base(op, sch.Code, items) { Schema = sch; }


    /// <summary>
    /// With no value, only the operator and code appear. When HasValues is true, LowerItem.Value
    /// and UpperItem.Value are both printed. Otherwise only LowerItem.Value is printed, so operator
    /// "EQ" with a key whose Value is 12 gives "EQ([code], [12])".
    /// </summary>
    public override string ToString()
    {
      if (!HasValue)
        return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
      else if (HasValues)
        return string.Format("{0}([{1}], [{2}], [{3}])", OP, Schema.Code.ToString(), LowerItem.Value, UpperItem.Value);
      else
        return string.Format("{0}([{1}], [{2}])", OP, Schema.Code.ToString(), LowerItem.Value);
    }
  }
  #endregion

  #region ColumnSetupClause Class
  /// <summary>
  /// Same pattern for IColumnSetupObject values under a ColumnSetupSchema. ToString prints only
  /// operator and code.
  /// </summary>
  public class ColumnSetupClause : ValueClause<IColumnSetupObject>
  {
    public ColumnSetupSchema Schema { get; protected set; }

    public override MxFieldSchema GetSchema()
    {
      return Schema;
    }

    public ColumnSetupClause(string op, ColumnSetupSchema sch) : base(op, sch.Code) { Schema = sch; }
    public ColumnSetupClause(string op, ColumnSetupSchema sch, IColumnSetupObject obj) : base(op, sch.Code, obj) { Schema = sch; }
    public ColumnSetupClause(string op, ColumnSetupSchema sch, IColumnSetupObject lb, IColumnSetupObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }
    public ColumnSetupClause(string op, ColumnSetupSchema sch, IEnumerable<IColumnSetupObject> items) : base(op, sch.Code, items) { Schema = sch; }


    public override string ToString()
    {
      return string.Format("{0}([{1}])", OP, Schema.Code.ToString());
    }
  }
  #endregion

  #endregion
}
