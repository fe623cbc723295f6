/*
 * Orders either Option or User objects, choosing the branch from the runtime type name of x and
 * casting y to the same type. Blank entries come first, entries whose text starts with "[" go
 * last, and the rest sort alphabetically with invariant comparison. Objects of any other type
 * compare as equal.
 */
using System;
using System.Collections;
using Valraria.Data;

namespace RenvaZa.Comparers
{
	public class UserComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            if (x.GetType().Name == "Option")
            {
                Option option1 = (Option)x;
                Option option2 = (Option)y;
                try
                {
                    // Blankness is judged on FieldValue but the bracket rule and the final order
                    // use DisplayValue: FieldValues "" and "5" give -1; DisplayValues "[All]" and
                    // "Bob" give 1.
                    if (option1.FieldValue == "" && option2.FieldValue != "")
                        return -1;
                    else if (option2.FieldValue == "" && option1.FieldValue != "")
                        return 1;
                    else if (option1.DisplayValue.StartsWith("[") && !option2.DisplayValue.StartsWith("["))
                        return 1;
                    else if (option2.DisplayValue.StartsWith("[") && !option1.DisplayValue.StartsWith("["))
                        return -1;
                    else
                        return Comparer.DefaultInvariant.Compare(option1.DisplayValue, option2.DisplayValue);
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }
            else if (x.GetType().Name == "User")
            {
                User user1 = (User)x;
                User user2 = (User)y;

                try
                {
                    // Same rules keyed on DisplayName alone: an empty name sorts first and a name
                    // starting with "[" sorts last.
                    if (user1.DisplayName == "" && user2.DisplayName != "" )
                        return -1;
                    else if (user2.DisplayName == "" && user1.DisplayName != "")
                        return 1;
                    else if (user1.DisplayName.StartsWith("[") && !user2.DisplayName.StartsWith("["))
                        return 1;
                    else if (user2.DisplayName.StartsWith("[") && !user1.DisplayName.StartsWith("["))
                        return -1;
                    else
                        return Comparer.DefaultInvariant.Compare(user1.DisplayName, user2.DisplayName);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                return 0;
            }
        }	
    }
}
