/*
 * Declares the sequence kinds as an enum whose members take implicit values counting up from zero.
 */
namespace Valraria.Model
{
    /// <summary>
    /// Sequence type
    /// </summary>
    public enum SequenceType
    {
        /// <summary>
        /// None is zero, the default value; inserting or reordering members renumbers every member
        /// after it.
        /// </summary>
        None,
        String,
        Field,
        BuiltInFunction,
        BeginIf,
        ElseIf,
        Else,
        EndIf,
        BeginFor,
        EndFor,
        DateDiff,
        Plus,
        Minus,
    }
}
