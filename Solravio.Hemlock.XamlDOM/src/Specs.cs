/*
 * Keeps a typed list of Spec handlers on top of CollectionBase, with a matching enumerator that
 * walks it by index.
 */
using System;
using System.Collections;

namespace Solravio.Hemlock.XamlDOM
{
	public class SpecEnumerator : IEnumerator, ICloneable
	{
		private Specs parentColl;
		private int index;
		private Spec currentElement;
		
		public SpecEnumerator( Specs input )
		{
			parentColl = input;
			index = -1;
		}
		
		public object Current
		{
			get
			{
				// Before the first MoveNext, or after Reset, index is -1, so reading Current
				// throws.
				if( index < 0 ) 
					throw new System.InvalidOperationException();
				if( index >= parentColl.Count )
					throw new System.InvalidOperationException();
				
				return currentElement;
			}
		}
		
		public virtual Object Clone()
		{
			return this.MemberwiseClone();
		}
		
		public bool MoveNext()
		{
			// With Count 2, index moves from -1 to 0 to 1, and the third call returns false.
			// Current checks the live Count but returns the element cached at the last move.
			if( index < parentColl.Count - 1 )
			{
				index++;
				currentElement = parentColl[index];
				return true;
			}
			else return false;
		}
		
		public void Reset()
		{
			index = -1;
			currentElement = null;
		}
	}
	
	public class Specs : CollectionBase
	{
		public Spec this[ int index ]
		{
			get { return (Spec)List[ index ]; }
			set { List[ index ] = value; }
		}
		
		public int Add( Spec value )
		{
			return List.Add( value );
		}
		
		/// <summary>
		/// This hides CollectionBase.GetEnumerator only for callers holding a Specs; code that
		/// enumerates through IEnumerable gets the base enumerator.
		/// </summary>
		public new IEnumerator GetEnumerator()
		{
			return new SpecEnumerator( this );
		}
		
		public void Insert( int index, Spec value )
		{
			List.Insert( index, value );
		}
		
		public int IndexOf( Spec value )
		{
			return List.IndexOf( value );
		}
		
		public bool Contains( Spec value )
		{
			return List.Contains( value );
		}
		
		public void Remove( Spec value )
		{
			List.Remove( value );
		}
		
		public void CopyTo( Spec[] array, int index )
		{
			List.CopyTo( array, index );
		}
	}
}
