using System;
using System.Collections;
using System.ComponentModel;

	// *****************************************************************
	/// <summary>
	/// Summary description for CoolBarRectangleCollection.
	/// </summary>
	// *****************************************************************
	
	[Description("CoolBar Rectangle Collection class")]
	internal sealed class CoolBarRectangleCollection : System.Collections.CollectionBase
	{
		#region Cool Bar Rectangle Collection class

		// *****************************************************************
		/// <summary>
		/// Constructor
		/// </summary>
		// *****************************************************************
		[Description("Constructor")]
		public CoolBarRectangleCollection()
		{
		}

		// *****************************************************************
		/// <summary>
		/// Property access
		/// </summary>
		// *****************************************************************
		public CoolBarRectangle this[int index]
		{
			get 
			{
				// An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
				return List[index] as CoolBarRectangle;
			}
			set
			{
				// Replaces the entry at the index; CollectionBase rejects a null value with
				// ArgumentNullException.
				List[index] = value;
			}
		}

		// *****************************************************************
		/// <summary>
		/// Add a cool bar rectangle
		/// </summary>
		/// <param name="item">Pair item to add</param>
		/// <returns>The list index</returns>
		// *****************************************************************
		[Description("Add a cool bar rectangle")]
		public int Add(CoolBarRectangle item)
		{
			// Returns the new item's index; the same instance may be added more than once, while
			// null throws.
			return this.List.Add(item);
		}

		// *****************************************************************
		/// <summary>
		/// Insert a cool bar rectangle
		/// </summary>
		/// <param name="index">The index where item is inserted</param>
		/// <param name="item">Pair item to insert</param>
		// *****************************************************************
		[Description("Insert a cool bar rectangle")]
		public void Insert(int index, CoolBarRectangle item)
		{
			// The index may equal Count to append; a larger one throws.
			List.Insert(index, item);
		}

		// *****************************************************************
		/// <summary>
		/// Remove a cool bar rectangle
		/// </summary>
		/// <param name="item">item pair to remove</param>
		// *****************************************************************
		[Description("Remove a cool bar rectangle")]
		public void Remove(CoolBarRectangle item)
		{
			// Removes only the first occurrence, and throws ArgumentException when the item is not
			// in the list.
			this.List.Remove(item);
		}

		// *****************************************************************
		/// <summary>
		/// Return index of a cool bar rectangle
		/// </summary>
		/// <param name="item">Pair to check for index</param>
		/// <returns>The index</returns>
		// *****************************************************************
		[Description("Return index of a cool bar rectangle")]
		public int IndexOf(CoolBarRectangle item)
		{
			// Matches by reference, since CoolBarRectangle does not override Equals; returns -1
			// when absent.
			return this.List.IndexOf(item);
		}

		// *****************************************************************
		/// <summary>
		/// Check for a cool bar rectangle
		/// </summary>
		/// <param name="item">Pair to check for</param>
		/// <returns>True if match</returns>
		// *****************************************************************
		[Description("Check for a cool bar rectangle")]
		public bool Contains(CoolBarRectangle item)
		{
			// Uses the same reference match as IndexOf, so a distinct pair with the same bar and
			// bounds is not found.
			return this.List.Contains(item);
		}

		#endregion
	}
