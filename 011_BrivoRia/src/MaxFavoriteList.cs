/*
 * Holds a favorite list's Name and Id; ToString returns just the Name.
 */
namespace BrivoRia
{
	public class MaxFavoriteList
	{
		public string Name;
		public int Id;

		public override string ToString()
		{
			return Name;
		} 
	}
}
