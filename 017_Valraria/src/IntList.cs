using System;

internal class IntList
	{
		int[] array;		// Array for data
		int numElements;	// Number of elements in array

		/// <summary>
		/// Constructor
		/// </summary>
		public IntList()
		{
			// Starts with capacity 16, so doubling never works from a zero length; growth goes 16,
			// 32, 64.
			this.array = new int[16];
		}

		/// <summary>
		/// The number of elements in the array.  Read-only property.
		/// </summary>
		public int Count 
		{
			get 
			{
				return this.numElements; 
			}
		}

		/// <summary>
		/// IndexerName makes this indexer appear as IntValue to other .NET languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("IntValue")]
		public int this[int index] 
		{
			get 
			{ 
				return array[index]; 
			}
		}

		/// <summary>
		/// Add an element to the list.  Space is expanded if necessary.
		/// </summary>
		/// <param name="value">Value to add</param>
		/// <returns>The index where the element was added</returns>
		public int Add(int value)
		{
			// Check that there's enough room and expand if necessary
			if (this.numElements == array.Length)
			{
				// No room, so set up a new array twice the size of the original
				int[] largerArray = new int[this.numElements * 2];

				// Copy old data to the larger array
				Array.Copy(array, 0, largerArray, 0, this.numElements);
				array = largerArray;
			}
			array[this.numElements] = value;
			// Post-increment returns the slot just written, then raises Count by one.
			return this.numElements++;
		}

		/// <summary>
		/// Copy the array list to a new array.
		/// </summary>
		/// <returns>The new array of int.</returns>
		public int[] ToArray()
		{
			// Create an array of integers the right size to hold
			// the elements in the arraylist
			int[] resultArray = new int[this.numElements];

			// Copy the elements from the arraylist to the array of integers
			Array.Copy(array, 0, resultArray, 0, this.numElements);

            // Return the array
            return resultArray;
        }
    }
