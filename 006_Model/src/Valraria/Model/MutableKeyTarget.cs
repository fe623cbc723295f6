namespace Valraria.Model
{
    /// <summary>
    /// Defines the action to take on the object, further resolved
    /// by the operation type
    /// </summary>
    public abstract class MutableKeyTarget<S, O> : MutableTarget where S : KeySchema where O : MxKey
    {
        public S Schema { get; protected set; }

        public MutableKeyTarget(string name, S schema) : base(name)
        {
            Schema = schema;
        }

        public override bool CanHandle(Mutable o)
        {
            return o.Anchor is O;
        }
    }

    /// <summary>
    /// the first handler in a chain, will be the initial handler to accept,
    /// it's OperationChain will return it's next
    /// </summary>
    public abstract class MutableKeyHandler2<S, O> : MutableHandler2 where S : KeySchema where O : MxKey
    {
        public S Schema { get; protected set; }

        public MutableKeyHandler2(string name, S schema) : base(name)
        {
            Schema = schema;
        }

        public MutableKeyHandler2(string name, string[] alias, S schema) : base(name, alias)
        {
            Schema = schema;
        }


        public override bool CanHandle(IMutable o)
        {
            return o.Anchor is O;
        }
    }
}
