namespace Valraria.Model

{

    /// <summary>
    /// Horizontal alignment; values start at 1, so 0 is not a defined member.
    /// </summary>
    public enum AlignH

    {

        Left = 1,

        Right = 2,

        Center = 3

    }

}
