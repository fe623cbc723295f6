/*
 * Holds a list of steps, with a Clone that clones each step into a new list and helpers that
 * tolerate a null list.
 */
using System.Collections.Generic;
using System.Linq;

class StepList
{
    public List<RecordManager.Record2> Steps = new List<RecordManager.Record2>();

    public StepList Clone()
    {
        return new StepList
        {
            Steps = new List<RecordManager.Record2>(Steps.Select(step => step.Clone())),
        };
    }

    public void Clear()
    {
        if (Steps == null)
        {
            return;
        }

        Steps.Clear();
    }

    /// <summary>
    /// Creates the list in the caller's variable on first need and returns it.
    /// </summary>
    public static List<RecordManager.Record2> EnsureList(ref List<RecordManager.Record2> list)
    {
        if (list == null)
        {
            list = new List<RecordManager.Record2>();
        }

        return list;
    }
}
