/*
 * Uid key type for activity visibility objects, created only inside this assembly.
 */
namespace Valraria.Model
{
	public class ActivityVisibilityKey : UidKey
	{
		internal ActivityVisibilityKey() : base()
		{ }

		internal ActivityVisibilityKey(KeySchema schema) : base(schema)
		{ }
	}
}
