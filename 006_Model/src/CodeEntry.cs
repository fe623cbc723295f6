/// <summary>
/// A code entry pairing a bit count with a value.
/// </summary>
internal struct CodeEntry

{

    public int Bits;

    public int Value;

}
