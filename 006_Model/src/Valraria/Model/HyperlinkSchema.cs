/*
 * Describes a hyperlink field: its type name, the operators and aggregates it allows, its flags
 * taken from a definition record, and the factory that creates Hyperlink values bound to it.
 */
using Valraria.Model.Access;

namespace Valraria.Model
{
    public class HyperlinkSchema : MxFieldSchema
    {
        #region Public Properties
        public override string ValrariaType { get { return "Hyperlink"; }}
        #endregion
        #region Constructors
        public override string[] GetDefaultOperators()
        {
            return new string[0];
        }

        public HyperlinkSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = new VersionInfo(1,0,true);
        }

        /// <summary>
        /// Copies name, path, target client and access settings from the definition; formula fields
        /// are made non-assignable and keep the default access settings, and MIN is the only
        /// aggregate allowed.
        /// </summary>
        public HyperlinkSchema(IAccessContext ctx, FieldCode code, UdfDefinitionRecord def) : base(ctx,code,def)
        {
            Version = new VersionInfo(1,0);
            Name = def.Name;
            Path = def.Path;
            AppliesTo = ClientName.ClientType2ClientName(def.ClientType);
            Nullable = true;
            Hidden = def.Inactive;
            if (def.Formula)
                Assignable = false;
            Aggregatable = new [] { "MIN"};
            HasSecDescriptor = true;
            if (!def.Formula)
            {
                FullAccess = def.FullAccess;
                ReadAccess = def.ReadAccess;
            }

        }
        #endregion

        #region Object Overrides

        public override T CreateObject<T>()
        {
            // Yields null when Hyperlink cannot be cast to T.
            return new Hyperlink(this) as T;
        }
        public override bool Equals(object obj)
        {
            if (this == obj) return true;
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
        #region Methods

        public override bool Validate(IValue v, ref string msg)
        {
            // Checks only that the value's runtime type implements IHyperlink; msg is never set.
            if (!typeof(IHyperlink).IsAssignableFrom(v.GetType()))
                return false;
            return true;
        }

        public virtual string GetDisplayValue(IHyperlink o)
        {
            // An unset hyperlink displays as an empty string.
            if (ModelHelpers.HasValue(o))
                return o.Value;
            return "";
        }
        #endregion
    }
}
