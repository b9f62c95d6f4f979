/*
 * A key-value store serialised with MsgPack's StrictTypePacker. Each string key is replaced by its
 * GetHashCode value as the real dictionary key, and each value is converted back to the requested
 * type on read, with arrays and maps rebuilt element by element through To. Every keyed set or get
 * that goes through CheckKey records the key string, and using the same string again in this
 * instance logs a conflict.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

class Storage
{
	public bool Serialize( out byte[] buf )
	{
		var packer = new MsgPack.StrictTypePacker();
		buf = packer.Pack( m_data );
		return true;
	}

	public bool Deserialize( byte[] buf )
	{
		this.Deserialize( buf, 0, buf.Length );
		return true;
	}

	public void Deserialize( byte[] buf, int offset, int size )
	{
		var packer = new MsgPack.StrictTypePacker();
		// The as cast leaves m_data null when the unpacked root is not a Dictionary<object,
		// object>.
		m_data = packer.Unpack( buf, offset, size ) as Dictionary<object, object>;
	}

	public void SetValue<Type>( string key, Type val ) {
		CheckKey( key );
		this.SetValue( key.GetHashCode(), val );
	}

	public void SetArray<Type>( string key, Type[] vals ) {
		this.SetValue( key, vals );
	}
	
	public void SetArray2D<Type>( string key, Type[][] vals )
	{
		this.SetValue( key, vals );
	}

	public void SetMap<K, V>( string key, Dictionary<K, V> map ) {
		this.SetValue( key, map );
	}

	public bool TryGetValue<Type>( string key, out Type val ) {
		bool finded = this.TryGetValue( key.GetHashCode(), out val );
		CheckKey( key );
		if ( !finded ) { dlog( "key not found -> " + key ); }
		return finded;
	}

	public bool TryGetArray<Type>( string key, out Type[] vals, int size = 0 ) {
		bool finded= this.TryGetArray( key.GetHashCode(), out vals, size );
		CheckKey( key );
		if ( !finded ) { dlog( "key not found -> " + key ); }
		return finded;
	}

	public bool TryGetArray2D<Type>( string key, out Type[][] vals, int size = 0 )
	{
		bool finded = false;

		object objs= null;
		finded = m_data.TryGetValue( key.GetHashCode(), out objs );
		CheckKey( key );
		if ( !finded ) { dlog( "key not found -> " + key ); }
		
		if ( objs != null )
		{
			object[] obj = (object[])objs;
			// Only the outer array is padded to size; inner arrays keep their stored length.
			size = Math.Max( obj.Length, size );
			vals = new Type[size][];
			
			for( int index=0; index<obj.Length; index++ )
			{
				vals[ index ] = getArray<Type>( (object[])obj[ index ], 0 );
			}
			
			finded = true;
		}
		else
		{
			vals = null;
			finded = false;
		}
		
		return finded;
	}
	
	private Type[] getArray<Type>( object[] objs, int size )
	{
		size = Math.Max( objs.Length, size );
		var vals = new Type[size];

		for( int index=0; index<objs.Length; index++ )
		{
			vals[ index ] = this.To<Type>( objs[ index ] );
		}
		
		return vals;
	}

	public bool TryGetMap<K, V>( string key, out Dictionary<K, V> map ) {
		bool finded = this.TryGetMap( key.GetHashCode(), out map );
		CheckKey( key );
		if ( !finded ) { dlog( "key not found -> " + key ); }
		return finded;
	}

	public Type GetValue<Type>( string key ) {
		return this.GetValue<Type>( key.GetHashCode() );
	}

	private void SetValue<Type>( int key, Type val ) {
		if ( m_data.ContainsKey( key ) ) {
			m_data[ key ] = val;
		}else{
			m_data.Add( key, val );
		}
	}

	private void SetArray<Type>( int key, Type[] vals ) {
		this.SetValue( key, vals );
	}

	private void SetMap<K, V>( int key, Dictionary<K, V> map ) {
		this.SetValue( key, map );
	}

	private bool TryGetValue<Type>( int key, out Type val ) {
		object objVal = null;
		if ( m_data.TryGetValue( key, out objVal ) ) {
			val = this.To<Type>( objVal );
			return true;
		}
		val = default( Type );
		return false;
	}

	private bool TryGetArray<Type>( int key, out Type[] vals, int size ) {
		object objVal = null;
		if ( m_data.TryGetValue( key, out objVal ) ) {
			// Expects the stored value as an object[]. size can only lengthen the result: three
			// stored items with size 5 give five slots, the last two default(Type).
			object[] objVals = (object[]) objVal;

			size = Math.Max( objVals.Length, size );
			vals = new Type[ size ];
			for ( int cnt = 0; cnt < objVals.Length; ++cnt ) {
				vals[ cnt ] = this.To<Type>( objVals[ cnt ] );
			}
			return true;
		}
		vals = (Type[])null;
		return false;
	}

	private bool TryGetMap<K, V>( int key, out Dictionary<K, V> map ) {
		object objVal = null;
		if ( m_data.TryGetValue( key, out objVal ) ) {
			var val = (Dictionary<object, object>) objVal;
			map = new Dictionary<K, V>( val.Count );
			foreach ( var elem in val ) {
				// Keys and values are both converted, so a map stored with long keys can be read
				// as Dictionary<int, V> when each key fits in an int.
				map.Add( this.To<K>( elem.Key ), this.To<V>( elem.Value ) );
			}
			return true;
		}
		map = (Dictionary<K, V>) null;
		return false;
	}

	private Type GetValue<Type>( int key ) {
		// No CheckKey and no log here; a missing key makes the dictionary indexer throw.
		return this.To<Type>( m_data[ key ] );
	}

	private Type To<Type>( object obj ) {
		if ( obj == null ) {
			return default( Type );
		}
		// Strings may come back as raw bytes, which are decoded as UTF-8; every other type goes
		// through Convert.ChangeType, e.g. a stored long 7 read as int gives 7.
		if ( typeof(Type) == typeof(string) ) {
			if ( obj is string ) { return (Type) obj; }
			object ret = Encoding.UTF8.GetString( (byte[])obj );
			return (Type) ret;
		}

		obj = Convert.ChangeType( obj, typeof(Type) );
		return (Type) obj;
	}

	public static bool CheckKeys( string[] keys )
	{
		// Returns false as soon as two keys share a hash code, since those keys would overwrite
		// each other in m_data.
		System.Collections.Generic.HashSet<int> hash = new HashSet<int>();

		foreach (string key in keys) {
			if( hash.Contains( key.GetHashCode() ) ) { return false; }
			hash.Add( key.GetHashCode() );
		}

		return true;
	}
	//
	// * * * private * * *
	//
	private void CheckKey( string key ) {
		// A repeated string, whether for a set or a get, is only logged; the operation itself
		// still goes ahead.
		if ( m_hash.Contains( key ) ) { dlog( "conflict key -> " + key ); }
		m_hash.Add( key );
	}
	
	private void dlog( string msg )
	{
		DebugUtil.LogError( "Storage: " + msg );
	}

	private Dictionary<object, object>	m_data = new Dictionary<object, object>();
	private HashSet<string> m_hash = new HashSet<string>();
}
