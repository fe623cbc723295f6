using System;

/// <summary>
/// Internal value pair. Struct fields are laid out in declaration order, so keep FirstValue before
/// SecondValue if the struct is ever marshalled.
/// </summary>
internal struct IntPair
{
    public Int32 FirstValue;
    public Int32 SecondValue;
}
