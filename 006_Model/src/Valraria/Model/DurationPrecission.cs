namespace Valraria.Model

{
    /// <summary>
    /// Only two precisions exist, valued 2 and 5; other numbers are not defined.
    /// </summary>
    public enum DurationPrecission

    {

        Seconds = 2,

        Days = 5

    }

}
