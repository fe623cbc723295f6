/*
 * Integer field whose values are note types, shown as customizable labels. GetDisplayValue maps
 * the integer onto the nested Type enum. For each known type, it asks the context's label
 * customization for text built from two string-table entries. The label store is pre-read the
 * first time a display value is needed.
 */
namespace Valraria.Model
{
    public class NoteTypeSchema : RefIntegerSchema
    {
        #region Properties

        /// <summary>
        /// Set on the first GetDisplayValue call, so the label pre-read check runs once per schema
        /// instance.
        /// </summary>
        protected bool cachedLabels;

        #endregion //properties

        #region Constructors

        public NoteTypeSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            HasOption = true;
            cachedLabels = false;
        }

        #endregion //constructors
        /// <summary>
        /// Members take the default values 0 to 14 in declaration order, and those are the integers
        /// the field stores; inserting or reordering members changes what stored numbers mean.
        /// Inside this class, Type refers to this enum, not System.Type.
        /// </summary>
        public enum Type { Manual, Mailouts, OutgoingCalls, TimedNote, TransferLog, CompletedTask, ScheduledTask, Email, Opportunity, History, ReassignTask, Other, CustomerService, Accounting, IncomingCalls };

        #region Methods

        public override string GetDisplayValue(int t)
        {
            if( !cachedLabels )
            {
                // The flag is set before PreRead runs, so if PreRead throws, later calls don't try
                // it again.
                cachedLabels = true;
                if( !AContext.CustomizationLabel.Cached )
                    AContext.CustomizationLabel.PreRead(AContext);
            }

            // Any int casts to the enum: for example, 3 becomes TimedNote, while 15 or -1 matches
            // no case and falls through to null.
            switch( (Type)t )
            {
                case Type.Manual:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(64826), StringTableLoader.GetString(64727));
                case Type.Mailouts:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(64734), StringTableLoader.GetString(64756));
                case Type.OutgoingCalls:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(64766), StringTableLoader.GetString(64658));
                case Type.TimedNote:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(50779), StringTableLoader.GetString(64673));
                case Type.TransferLog:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(64693), StringTableLoader.GetString(64591));
                case Type.CompletedTask:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(64604), StringTableLoader.GetString(50227));
                case Type.ScheduledTask:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(64624), StringTableLoader.GetString(50227));
                case Type.Email:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(64532), StringTableLoader.GetString(11533));
                case Type.Opportunity:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(64544), StringTableLoader.GetString(16650));
                case Type.History:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(64570), StringTableLoader.GetString(62416));
                case Type.ReassignTask:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(62424), StringTableLoader.GetString(50227));
                case Type.Other:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(62451), StringTableLoader.GetString(62351));
                case Type.CustomerService:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(62357), StringTableLoader.GetString(65296));
                case Type.Accounting:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(62379), StringTableLoader.GetString(62284));
                case Type.IncomingCalls:
                    return AContext.CustomizationLabel.Get(StringTableLoader.GetString(62295), StringTableLoader.GetString(62315));
            }

            // Reached only for integers outside the enum's declared range.
            return null;
        }

        #endregion //methods
    }
}
