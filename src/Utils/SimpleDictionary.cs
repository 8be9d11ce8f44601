/*
 * A dictionary kept as an ArrayList of CollectionItem key-value pairs, so entries stay in
 * insertion order and every lookup is a linear scan through GetItem. The enumerators wrap the
 * list's own enumerator and yield DictionaryEntry values, and SortedKeys sorts a copy of the list
 * with ItemComparer. Keys are stored as strings, since Add casts them.
 */
using System;
using System.Collections;

namespace MelraLin.Utils
{
	class CollectionItem
	{
		public object Key;
		public object Value;

		public CollectionItem( object Key, object Value )
		{
			this.Key = Key;
			this.Value = Value;
		}
	}

	/// <summary>
	/// Summary description for SimpleDictionary.
	/// </summary>
	public class SimpleDictionary : IDictionary
	{
		ArrayList _Items;

		public SimpleDictionary()
		{
			_Items = new ArrayList();
		}

		/// <summary>
		/// Casts the key to string, so any other key type throws InvalidCastException; no duplicate
		/// check is made, and lookups then see only the first entry with that key.
		/// </summary>
		public void Add(object Key, object Value)
		{
			_Items.Add( new CollectionItem( (string) Key, Value) );

		}

		public void Remove(object Key)
		{
			CollectionItem item = GetItem( Key );
			if ( item == null )
				return;

			_Items.Remove( item );

		}

		/// <summary>
		/// The getter returns null for a missing key, the same as for a stored null; the setter
		/// updates an existing entry in place, keeping its position, or appends through Add.
		/// </summary>
		public object this[object Key]
		{
			get
			{
				CollectionItem item = GetItem( Key );
				if ( item == null )
					return null;

				return item.Value;
			}
			set
			{
				CollectionItem item = GetItem( Key );
				if ( item != null )
					item.Value = value;
				else
					Add( Key, value );
			}
		}

		/// <summary>
		/// Returns the first entry whose key equals the given one; string equality is
		/// case-sensitive, and a key of another type never matches.
		/// </summary>
		private CollectionItem GetItem( object Key )
		{
			foreach ( CollectionItem item in _Items )
				if ( item.Key.Equals( Key ) )
					return item;

			return null;
		}

		#region IDictionary Members

		/// <summary>
		/// Positions follow insertion order after removals: after adding a, b and c and removing a,
		/// index 0 is b. An index outside 0..Count-1 makes the list throw.
		/// </summary>
		public virtual object GetByIndex(int index)
		{
			CollectionItem item = (CollectionItem) _Items[ index ];
			if ( item == null )
				return null;

			return item.Value;
		}

		public virtual void SetByIndex(int index, object Value)
		{
			CollectionItem item = (CollectionItem) _Items[index];
			if ( item != null )
				item.Value =  Value;			
		}

		#endregion

		#region ICollection Members

		/// <summary>
		/// Copies the entries as DictionaryEntry values, in insertion order.
		/// </summary>
		public virtual void CopyTo(Array array, int index)
		{
			foreach ( CollectionItem item in _Items )
				array.SetValue( new DictionaryEntry( item.Key, item.Value ), index++ );
		}

		public virtual int Count
		{
			get { return _Items.Count; }
		}

		public virtual object SyncRoot
		{
			get { return this; }
		}

		public virtual bool IsSynchronized
		{
			get { return false; }
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Both enumerators give the entries as DictionaryEntry values, in insertion order.
		/// </summary>
		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return new ItemEnumerator( _Items );
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new ItemEnumerator( _Items );
		}

		#endregion

		#region IDictionary Members

		public virtual bool IsReadOnly
		{
			get { return false; }
		}

		public virtual bool IsFixedSize
		{
			get { return false; }
		}

		public virtual void Clear()
		{
			_Items.Clear();
		}

		public virtual bool Contains(object Key)
		{
			CollectionItem item = GetItem( Key );
			return item != null;
		}

		// Keys
		public virtual ICollection Keys
		{
			get 
			{
				// A string array is enough because Add stores every key as a string.
				object[] keyList = new string[ _Items.Count ];

				int i = 0;
				foreach ( CollectionItem item in _Items )
				{
					keyList[i] = item.Key;
					i ++;
				}

				return keyList;
			}
		}

		// Values
		public virtual ICollection Values
		{
			get 
			{ 
				object[] keyList = new object[ _Items.Count ];

				int i = 0;
				foreach ( CollectionItem item in _Items )
				{
					keyList[i] = item.Value;
					i ++;
				}

				return keyList;
			}
		}

		public ICollection SortedKeys
		{
			get
			{
				// Sorts a shallow copy so the dictionary's own order is kept; keys beta and alpha
				// come back as alpha, beta.
				ArrayList tempList = (ArrayList) _Items.Clone();
        
				tempList.Sort( new ItemComparer() );

				object[] keyList = new string[ tempList.Count ];

				int i = 0;
				foreach ( CollectionItem item in tempList )
				{
					keyList[i] = item.Key;
					i ++;
				}

				return keyList;
			}
		}

		#endregion
	}

	/// <summary>
	/// Walks SimpleDictionary's entries in insertion order.
	/// </summary>
	class ItemEnumerator : IDictionaryEnumerator
	{
		IEnumerator _Items;

		public ItemEnumerator( ArrayList Items )
		{
			_Items = Items.GetEnumerator();
		}

		public DictionaryEntry Entry
		{
			get
			{
				// Reads the list enumerator's current item, so it is valid only after MoveNext
				// returned true; adding or removing entries mid-walk makes the next MoveNext
				// throw.
				CollectionItem item = (CollectionItem) _Items.Current;
				return new DictionaryEntry( item.Key, item.Value );
			}
		}

		public object Key
		{
			get { return Entry.Key; }
		}

		public object Value
		{
			get { return Entry.Value; }
		}

		public object Current
		{
			get { return Entry; }
		}

		public bool MoveNext()
		{
			return _Items.MoveNext();
		}

		public void Reset()
		{
			_Items.Reset();
		}
	}

	public class ItemComparer : IComparer
	{

		#region IComparer Members

		/// <summary>
		/// Compares keys through IComparable, which for string keys is the culture-aware string
		/// ordering; both arguments must be CollectionItem objects.
		/// </summary>
		public int Compare(object X, object Y)
		{
			IComparable _x = ((CollectionItem) X).Key as IComparable;
			IComparable _y = ((CollectionItem) Y).Key as IComparable;

			if ( X == null || Y == null )
				return 0;

			return _x.CompareTo( _y );
		}

		#endregion
	}
}
