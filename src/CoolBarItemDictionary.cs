using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

	// *****************************************************************
	/// <summary>
	/// Summary description for CoolBarCollection.
	/// </summary>
	// *****************************************************************
	
	[Description("Cool Bar Item Dictionary class")]
	internal sealed class CoolBarItemDictionary : System.Collections.DictionaryBase
	{
		#region Cool Bar Item Dictionarys class

		// *****************************************************************
		/// <summary>
		/// Constructor
		/// </summary>
		// *****************************************************************
		[Description("Constructor")]
		public CoolBarItemDictionary()
		{
		}

		// *****************************************************************
		/// <summary>
		/// Property access
		/// </summary>
		// *****************************************************************
		public CoolBarItem this[string key]
		{
			get 
			{
				// A missing key gives null rather than an exception, as does a stored value that
				// is not a CoolBarItem; a null key throws.
				return this.Dictionary[key] as CoolBarItem;
			}
			set
			{
				// Adds the key or replaces its value, unlike Add, which rejects a key that is
				// already present.
				this.Dictionary[key] = value;
			}
		}

		// *****************************************************************
		/// <summary>
		/// Add a cool item bar
		/// </summary>
		/// <param name="key">The key value of the item</param>
		/// <param name="item">The cool bar item value</param>
		// *****************************************************************
		[Description("Add a cool item bar")]
		public void Add(string key, CoolBarItem item)
		{
			// Throws ArgumentException when the key is already present.
			this.Dictionary.Add(key, item);
		}

		// *****************************************************************
		/// <summary>
		/// Remove a cool bar item
		/// </summary>
		/// <param name="key">Remove item</param>
		// *****************************************************************
		[Description("Remove a cool bar item")]
		public void Remove(string key)
		{
			// Removing an absent key does nothing.
			this.Dictionary.Remove(key);
		}

		// *****************************************************************
		/// <summary>
		/// Check for a cool bar item
		/// </summary>
		/// <param name="key">Check for item</param>
		/// <returns>True if present</returns>
		// *****************************************************************
		[Description("Check for a cool bar item")]
		public bool ContainsKey(string key)
		{
			return this.Dictionary.Contains(key);
		}

		// *****************************************************************
		/// <summary>
		/// Find first key for a cool bar item
		/// </summary>
		/// <param name="item">The cool item to check for</param>
		/// <returns>The key string if present else null</returns>
		// *****************************************************************
		[Description("Find first key for a cool bar item")]
		public string FindKey(CoolBarItem item)
		{
			// Hashtable order is unspecified, so when one item is stored under several keys the
			// key returned is not predictable.
			foreach(DictionaryEntry pair in this.Dictionary)
			{
				// Both sides are typed as object here, so this is reference identity, not value
				// equality.
				if(pair.Value == item)
				{
					return pair.Key as string;
				}
			}

			return null;
		}

		#endregion
	}
