namespace Valraria.Model
{
    /// <summary>
    /// Defines the schema of the currency iso code field.
    /// </summary>
    /// <seealso cref="MxMultiValueSchema" />
    public class CurrencyISOCodeSchema : MxMultiValueSchema
    {
        /// <summary>
        /// The version of the <see cref="CurrencyISOCodeSchema">schema of the field CurrencyISOCode</see>.
        /// </summary>
        public static VersionInfo CurrentVersion = new VersionInfo(0, 2);

        /// <summary>
        /// Gets the valraria type.
        /// </summary>
        public override string ValrariaType { get { return StringTableLoader.GetString(31519); } }

        /// <summary>
        /// Create access to the contained fields.
        /// </summary>
        protected IAccessContext context;

        /// <summary>
        /// Codes of the two string fields added in AddProperty: the ISO code (the field the site
        /// reader sets to the corporate code) and the second string beside it.
        /// </summary>
        public static readonly string NameProperty = StringTableLoader.GetString(31494);
        public static readonly string DescriptionProperty = StringTableLoader.GetString(16462);

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrencyISOCodeSchema"/> class.
        /// </summary>
        /// <param name="ctx">The ctx.</param>
        /// <param name="code">The code.</param>
        public CurrencyISOCodeSchema(IAccessContext ctx, FieldCode code)
            : base(ctx, StringTableLoader.GetString(31529), code)
        {
            // Kept in a separate field as well as being passed to the base, so this class can
            // reach the context without depending on how the base stores it.
            context = ctx;
        }

        /// <summary>
        /// Adds the fields to the schema.
        /// </summary>
        /// <param name="propertyName">Identifier of the field.</param>
        /// <param name="includeLabels">If true, only selectable fields will be added.</param>
        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Both sub-fields are read-only and cannot be sorted, offered as options or queried,
            // because the empty Queryable array allows no operators; they only carry data of the
            // composite currency value.
            Add(new FieldCode(Code, StringTableLoader.GetString(31494)), v => new StringSchema(AContext, v) { Sortable = false, HasOption = false, Assignable = false, Queryable = new string[] { } }, propertyName);
            Add(new FieldCode(Code, StringTableLoader.GetString(16462)), v => new StringSchema(AContext, v) { Sortable = false, HasOption = false, Assignable = false, Queryable = new string[] { } }, propertyName);
        }

        /// <summary>
        /// Returns the allowed and default  comparison operators for this field.
        /// </summary>
        /// <returns>Array of strings that each represent an operator.</returns>
        public override string[] GetDefaultOperators()
        {
            // Ten operators, returned as a fresh array on each call, so a caller may change it
            // without touching the schema. Order is kept as listed, and adding or removing an
            // entry changes which comparisons a currency field accepts.
            return new string[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18241), StringTableLoader.GetString(31543), StringTableLoader.GetString(31550), StringTableLoader.GetString(31430), StringTableLoader.GetString(31426), StringTableLoader.GetString(31438), StringTableLoader.GetString(31434), StringTableLoader.GetString(18253), StringTableLoader.GetString(18249) };
        }

        /// <summary>
        /// Checks whether the provided <see cref="v">IValue</see> fulfills the specified condition.
        /// </summary>
        /// <param name="v">The value to be checked.</param>
        /// <param name="msg">The message (on error).</param>
        /// <returns>True if the value fulfills the condition and false (with assigned message) otherwise.</returns>
        public override bool Validate(IValue v, ref string msg)
        {
            // A value of any other type is rejected without a message, so msg stays as the caller
            // passed it; only a CurrencyISOCode reaches the shared multi-value validation.
            return !(v is CurrencyISOCode) ? false : DoValidate(v as MxMultiValue, ref msg);
        }


        /// <summary>
        /// Create a object according to schema.
        /// </summary>
        /// <typeparam name="T">The type of the desired object.</typeparam>
        /// <returns>An object whose type is assignable from the parameter.</returns>
        public override T CreateObject<T>()
        {
            // Returns null for a T that a CurrencyISOCode cannot be assigned to, so callers must
            // check the result rather than expect an exception.
            return typeof(T).IsAssignableFrom(typeof(CurrencyISOCode)) ? new CurrencyISOCode(this) as T : default(T);
        }

        /// <summary>
        /// Gets the display value for a CurrencyISOCodeobject.
        /// </summary>
        /// <param name="o">The CurrencyISOCode object.</param>
        /// <returns>Value that should be shown to represent the CurrencyISOCode object.</returns>
        public string GetDisplayValue(CurrencyISOCode o)
        {
            // Never returns null: a null object or one without the display property yields an
            // empty string, so callers can concatenate the result directly.
            return (o == null) ? "" : (o.HasPropertyValue(StringTableLoader.GetString(16875)) ? o.Property<IStringValue>(StringTableLoader.GetString(16875)).Value : "");
        }
    }
}
