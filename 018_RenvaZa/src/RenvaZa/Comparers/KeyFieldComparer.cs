/*
 * Orders KeyFieldDefinition objects by KeyFieldSortValue converted to int, highest first.
 */
using System;
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class KeyFieldComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            KeyFieldDefinition keyfield1 = (KeyFieldDefinition)x;
            KeyFieldDefinition keyfield2 = (KeyFieldDefinition)y;
            // Numeric conversion puts 10 ahead of 3, where a text comparison would put "3" first;
            // swapping the operands gives descending order.
            return Comparer.DefaultInvariant.Compare(Convert.ToInt32(keyfield2.KeyFieldSortValue), Convert.ToInt32(keyfield1.KeyFieldSortValue));
        }
    }
}
