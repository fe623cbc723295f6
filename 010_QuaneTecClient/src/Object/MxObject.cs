namespace QuaneTec.Client.Object
{
    public abstract class MxObject
    {
        public abstract bool HasValue { get; }

        /// <summary>
        /// The value of a simple field, as the field's own Value holds it. Setting it assigns the
        /// value's text through Assign and throws when the field does not take it.
        /// </summary>
        public object Value
        {
            get { return GetValue(); }
            set { if (!Assign(value == null ? null : System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture))) throw new MxException(string.Format("{0}: value not assigned: {1}", GetType().Name, value)); }
        }

        protected virtual object GetValue() { throw new System.NotSupportedException(GetType().Name); }

        /// <summary>
        /// Assigns a value from its text (a key from its packed value); false when the field does
        /// not take it.
        /// </summary>
        public virtual bool Assign(string value) { return false; }

        public abstract void Clear();
        public abstract void CloneTo (MxObject o);
        /// <summary>
        /// Does nothing by default; only subclasses that override it copy anything.
        /// </summary>
        public virtual void CopyTo (MxObject o, bool overwriteValue = true) {}
    }
}
