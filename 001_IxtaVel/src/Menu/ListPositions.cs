/*
 * Remembers a float scroll offset for each key, and in the second class for each key and page
 * index, so a list can be put back where it was. The dictionaries are only created on the first
 * write, and reading anything never written gives 0.
 */
using System;
using System.Collections.Generic;

namespace Menu {
	// キーごとのリストのスクロール位置を保存する
	public class ListPositions<Type> {
		private Dictionary<Type, Single> m_positions;

		public ListPositions() {
		}

		public Single this[Type key] {
			get {
				// Reading never allocates, so a key that was never stored reads as 0.
				if( m_positions == null || !m_positions.ContainsKey( key ) )
					return 0;

				return m_positions[key];
			}
			set {
				if( m_positions == null ) 
					m_positions = new Dictionary<Type, Single>();

				// Overwrites an existing entry because Add alone would throw on a duplicate key.
				if( m_positions.ContainsKey( key ) )
					m_positions[key] = value;
				else 
					m_positions.Add( key, value );
			}
		}

		public void
		Clear() {
			if( m_positions != null )
				m_positions.Clear();
		}
	}

	// キー・ページごとのリストのスクロール位置を保存する
	public class ListPositionsWithPage<Type> {
		private Dictionary<Type, Dictionary<int, Single>> m_positions;

		public ListPositionsWithPage() {
		}

		public Single this[Type key, int index] {
			get {
				// Checks each level in order, so a missing key or page returns 0 without throwing.
				if( m_positions == null || !m_positions.ContainsKey( key ) || !m_positions[key].ContainsKey( index ) )
					return 0;
					
				return m_positions[key][index];
			}
			set {
				if( m_positions == null ) 
					m_positions = new Dictionary<Type, Dictionary<int, Single>>();

				if( m_positions.ContainsKey( key ) ) {
					if( m_positions[key].ContainsKey( index ) )
						m_positions[key][index] = value;
					else 
						m_positions[key].Add( index, value );
				} else {
					// The first write for a key creates its page map holding just that page.
					var newValue = new Dictionary<int, Single>();
					newValue.Add( index, value );
					m_positions.Add( key, newValue );
				}
			}
		}
		
		public void
		Clear() {
			// Empties the outer map, dropping every page of every key.
			if( m_positions != null )
				m_positions.Clear();
		}
	}
}
