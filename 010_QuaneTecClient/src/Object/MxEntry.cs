/*
 * Entity whose default property is "Key"; Key returns that property cast to K, giving null when it
 * holds another type.
 */
namespace QuaneTec.Client.Object
{
    public abstract class MxEntry<S, K> : MxEntity<S>
        where S : MxEntrySchema
        where K : MxKey
    {
        public K Key { get { return this.GetKey() as K; } }

        public MxEntry (S sch) : base (sch, "Key")
        {
            this.Schema = sch;
        }

        public virtual MxObject GetKey()
        {
            return Property ("Key");
        }
    }
}
