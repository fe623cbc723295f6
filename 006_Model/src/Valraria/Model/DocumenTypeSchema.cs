/*
 * Schema for an integer field whose values are document categories. GetDisplayValue turns a
 * category number into a customizable label, and preloads the access context's label cache the
 * first time any value is shown.
 */
using System;

namespace Valraria.Model
{
    public class DocumenTypeSchema : RefIntegerSchema
    {
        /// <summary>
        /// Values are not contiguous, so casting an arbitrary integer can give an unnamed member,
        /// which falls through the switch.
        /// </summary>
        public enum Type : int
        {
            ValrariaDocuments = 1,
            Emails = 3,
            LinkedDocuments = 8,
            HyperlinkDocuments = 12,
            Others = 7,
        }
        public DocumenTypeSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            HasOption = true;
            cachedLabels = false;
        }

        protected bool cachedLabels;

        public override string GetDisplayValue(int t)
        {
            // The flag belongs to this schema instance, so the cache check and preload run at most
            // once per instance.
            if (!cachedLabels)
            {
                cachedLabels = true;
                if (!AContext.CustomizationLabel.Cached)
                    AContext.CustomizationLabel.PreRead(AContext);
            }

            switch ((Type)t)
            {
                case Type.ValrariaDocuments:
                    return AContext.CustomizationLabel.Get(@"MODS", @"Valraria Documents");
                case Type.Emails:
                    return AContext.CustomizationLabel.Get(@"emails", @"emails");
                case Type.LinkedDocuments:
                    return AContext.CustomizationLabel.Get(@"Linked", @"Linked Documents");
                case Type.HyperlinkDocuments:
                    return AContext.CustomizationLabel.Get(@"Hyperlinks", @"HyperlinksDocuments");
                case Type.Others:
                    return AContext.CustomizationLabel.Get(@"Others", @"Others");
            }
            // Integers outside the five listed categories, for example 2, have no label and yield
            // null.
            return null;
        }
    }
}
