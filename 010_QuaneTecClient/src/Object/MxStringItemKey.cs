namespace QuaneTec.Client.Object
{
    public class MxStringItemKey : MxKey
    {
        public MxStringItemKey () : base() {}
        public MxStringItemKey (string key)
        {
            // A null or empty key throws, so an instance built this way always holds a value.
            if (!this.TryParse (key))
                throw new MxException ("invalid key");
        }

        // just string compare - since key name is it's complete fcode e.g. addrTypes.customer
        public override bool TryParse (string value)
        {
            if (string.IsNullOrEmpty (value))
                return false;

            this.Value = value;
            return true;
        }
    }
}
