/*
 * Maps entity type integers to the display names shown for them, for the reference-integer table
 * whose type name is "EntityType". The overload taking an integer value object first checks with
 * ModelHelpers.HasValue whether a value is set. If one is set, it passes the number to the integer
 * overload; if not, it returns "Unknown". The integer overload casts the number to EntityType and
 * returns a fixed name from a switch. Most names match the enum member, but a few are spelled
 * differently, and any number without a case gets "Unknown".
 */
namespace Valraria.Model
{
    /// <summary>
    /// A class to manage schema for the EntityType RefInteger table.
    /// </summary>
    public class EntityTypeSchema : RefIntegerSchema
    {
        /// <summary>
        /// <see cref="MxEntitySchema.ValrariaType"/>
        /// </summary>
        public override string ValrariaType { get { return "EntityType"; } }

        /// <summary>
        /// <see cref="RefIntegerSchema"/>
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="code"></param>
        public EntityTypeSchema(IAccessContext ctx, FieldCode code) : base(ctx, code) { }

        /// <summary>
        /// Returns the proper display value for the supplied object.
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public override string GetDisplayValue(IIntegerValue o) { return ModelHelpers.HasValue(o) ? GetDisplayValue(o.Value) : "Unknown"; }
        /// <summary>
        /// Returns the proper display value for the supplied type.
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public override string GetDisplayValue(int t)
        {
            // The cast does not check that t is a defined member, so a number with no matching
            // case reaches the default branch instead of throwing.
            switch ((EntityType)t)
            {
                case EntityType.ActionPlan:             return "ActionPlan";
                case EntityType.Address:                return "Address";
                case EntityType.AddressBook:            return "AddressBook";
                case EntityType.Appointment:            return "Appointment";
                case EntityType.AuditLog:               return "AuditLog";
                case EntityType.Campaign:               return "Campaign";
                case EntityType.ConfigurationSetting:   return "ConfigurationSetting";
                case EntityType.CustomerService:        return "CustomerService";
                case EntityType.DefaultEntry:           return "DefaultEntry";
                case EntityType.EmailMessage:           return "EmailMessage";
                case EntityType.EmailProfile:           return "EmailProfile";
                case EntityType.EmailTemplate:          return "EmailTemplate";
                case EntityType.Event:                  return "Event";
                case EntityType.FavoriteList:           return "FavoriteList";
                case EntityType.Folder:                 return "Folder";
                case EntityType.Import:                 return "Import";
                case EntityType.ImportTemplate:         return "ImportTemplate";
                case EntityType.KnowledgeBase:          return "KnowledgeBase";
                case EntityType.Location:               return "Location";
                case EntityType.NotificationMessage:    return "NotificationMessage";
                case EntityType.NotificationSetup:      return "NotificationSetup";
                case EntityType.NotificationTarget:     return "NotificationTarget";
                case EntityType.Opportunity:            return "Opportunity";
                case EntityType.Order:                  return "Order";
                case EntityType.OrderItem:              return "OrderItem";
                case EntityType.Product:                return "Product";
                case EntityType.ProductSetup:           return "ProductSetup";
                case EntityType.Resource:               return "Resource";
                case EntityType.SearchCatalog:          return "SearchCatalog";
                case EntityType.Task:                   return "Task";
                case EntityType.Territory:              return "Territory";
                // EntityType.Unknown and the default branch give the same text, so from the result
                // alone a caller cannot tell an unmapped number from an explicit Unknown.
                case EntityType.Unknown:                return "Unknown";
                case EntityType.User:                   return "User";
                case EntityType.Lead:                   return "Lead";
                case EntityType.ColumnSetup:            return "ColumnSetup";
                case EntityType.CompanyLibFolder:       return "CompanyLibFolder";
                case EntityType.Document:               return "Document";
                case EntityType.KeyFieldDefinition:     return "KeyFieldDefinition";
                case EntityType.KeyFieldList:           return "KeyFieldList";
                case EntityType.Note:                   return "Note";
                case EntityType.SalesProcess:           return "SalesProcess";
                case EntityType.SalesStage:             return "SalesStage";
                case EntityType.SalesTeam:              return "SalesTeam";
                // This name is upper-cased and so differs from the member name Udf.
                case EntityType.Udf:                    return "UDF";
                case EntityType.WidgetConfig:           return "WidgetConfig";
                case EntityType.WidgetLayout:           return "WidgetLayout";
                // These two names contain spaces, so unlike most cases they cannot be used as the
                // enum member names.
                case EntityType.CustomTable:            return "Custom Table";
                case EntityType.CustomChildTable:       return "Custom Child Table";
                case EntityType.RecurringPattern:       return "RecurringPattern";
                // This covers every number not listed above, including values the enum does not
                // define.
                default:                                return "Unknown";
            }
        }
    }
}
