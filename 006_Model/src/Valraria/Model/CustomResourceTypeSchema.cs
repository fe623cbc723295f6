/*
 * Maps integer resource-type codes to display text, and resource-type names to enum members, for a
 * reference-integer field schema. GetDisplayValue casts the stored integer to ResourceType, and
 * TranslateResourceType goes the other way from a name. The uppercase display text of members 1 to
 * 7 is the same word as the lowercase name the translator accepts.
 */
using System;

namespace Valraria.Model
{
    public class CustomResourceTypeSchema : RefIntegerSchema
    {
        public CustomResourceTypeSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
        }

        public override string GetDisplayValue(Int32 value)
        {
            // Integers with no matching member, such as 8 or -1, fall to default and yield null
            // rather than text.
            switch ((ResourceType)value)
            {
                case ResourceType.Unknown:
                    return "###UNKNOWN###";
                case ResourceType.EntityCategoryDef:
                    return "ECDEF";
                case ResourceType.EntityCategoryEntry:
                    return "ECENTRY";
                case ResourceType.Menu:
                    return "MENU";
                case ResourceType.Dialog:
                    return "DIALOG";
                case ResourceType.Field:
                    return "FIELD";
                case ResourceType.String:
                    return "STRING";
                case ResourceType.Common:
                    return "COMMON";
                default:
                    return null;
            }
        }

        /// <summary>
        /// determine the resource type that represents the given string
        /// </summary>
        /// <param name="type">the string resource type</param>
        /// <returns>the resource type or enObjectType::enUnknown if none matches the given string</returns>
        public static ResourceType TranslateResourceType(string type)
        {
            // The labels are lowercase, so a name is matched only after passing through
            // ToSysLower. For example "Dialog" is matched as "dialog" and gives Dialog (4). Both
            // "complextype" and any unmatched name give Unknown.
            switch (ModelHelpers.ToSysLower(type))
            {
                case "complextype":
                    return ResourceType.Unknown;
                case "ecdef":
                    return ResourceType.EntityCategoryDef;
                case "ecentry":
                    return ResourceType.EntityCategoryEntry;
                case "menu":
                    return ResourceType.Menu;
                case "dialog":
                    return ResourceType.Dialog;
                case "field":
                    return ResourceType.Field;
                case "string":
                    return ResourceType.String;
                case "common":
                    return ResourceType.Common;
                default:
                    return ResourceType.Unknown;
            }
        }

        /// <summary>
        /// GetDisplayValue casts raw integers to these members, so renumbering a member changes the
        /// text an existing integer shows.
        /// </summary>
        public enum ResourceType
        {
            Unknown = 0,
            EntityCategoryDef = 1,
            EntityCategoryEntry = 2,
            Menu = 3,
            Dialog = 4,
            Field = 5,
            String = 6,
            Common = 7
        }
    }
}
