/// <summary>
/// Four ordered options numbered 0 to 3.
/// </summary>
internal enum Choice

{

    First = 0,

    Second = 1,

    Third = 2,

    Fourth = 3

}
