/// <summary>
/// Holds an original and a new value of the same kind.
/// </summary>
/// <typeparam name="T">The value type.</typeparam>
internal class ValuePair<T>
{
    public ValuePair()
    {
    }

    public ValuePair(T org, T @new)
    {
        Org = org;
        New = @new;
    }

    public T Org { get; set; }

    public T New { get; set; }

    /// <summary>
    /// Casts through object so any TValue derived from T can be asked for; a wrong type throws
    /// InvalidCastException, a null value returns null.
    /// </summary>
    public TValue AsOrg<TValue>() where TValue : T
    {
        return (TValue)(object)Org;
    }

    public TValue AsNew<TValue>() where TValue : T
    {
        return (TValue)(object)New;
    }
}
