namespace QuaneTec.Client.Object
{
    public abstract class MxObject
    {
        public abstract bool HasValue { get; }

        public abstract void Clear();
        public abstract void CloneTo (MxObject o);
        /// <summary>
        /// Does nothing by default; only subclasses that override it copy anything.
        /// </summary>
        public virtual void CopyTo (MxObject o, bool overwriteValue = true) {}
    }
}
