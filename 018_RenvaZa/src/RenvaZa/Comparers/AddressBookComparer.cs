/*
 * Orders AddressBook objects alphabetically by DisplayName for non-generic sorts such as
 * ArrayList.Sort, using culture-invariant string comparison.
 */
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class AddressBookComparer : IComparer
	{
        public int Compare(object x, object y)
        {
            AddressBook task1 = (AddressBook)x;
            AddressBook task2 = (AddressBook)y;

            return Comparer.DefaultInvariant.Compare(task1.DisplayName, task2.DisplayName);
        }
    }
}
