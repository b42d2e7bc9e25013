using System;
using System.Collections;
using System.Reflection;
using System.ComponentModel;

namespace Solravio.Hemlock.XamlDOM
{
	/// <summary>
	/// Base for tag handlers: SetProperty fills a handler's public properties from markup strings,
	/// then IsValid and GenerateCode turn it into one CodeDom member.
	/// </summary>
	public abstract class Spec
	{
		protected string content = null;

		public string Content
		{
			set { content = value; }
			get { return content; }
		}
	
		public abstract string SpecName { get;}
		public abstract bool IsValid();
		public abstract System.CodeDom.CodeTypeMember GenerateCode(ref 
						System.CodeDom.CodeCompileUnit ccu);
						
		/// <summary>
		/// This handler's runtime type, whose properties SetProperty sets.
		/// </summary>
		private Type type              = null;
		private static Hashtable props = null;
		/// <summary>
		/// Shared cache of TypeConverters keyed by target type, filled lazily by ConvertFrom.
		/// </summary>
		private static Hashtable hashConverters = null;
		
		protected Spec()
		{
			type = this.GetType(); // get runtime type
		}
		
		static Spec()
		{
			props = new Hashtable();
			hashConverters = new Hashtable();
		}
		
		/// <summary>
		/// Converts markup text to the given type, so "false" becomes a bool for Read or Write;
		/// returns null only when no converter is found.
		/// </summary>
		public static object ConvertFrom( string x, Type type )
		{
			TypeConverter c = (TypeConverter)hashConverters[ type ];
			
			if( c == null )
			{
				c = TypeDescriptor.GetConverter( type );
				if( c == null ) return null;
				hashConverters[ type ] = c;
			}
			
			return c.ConvertFrom( x );
		}

		/// <summary>
		/// Throws NoSuchSpecPropException when the handler type has no public property named key;
		/// the match is case sensitive.
		/// </summary>
		public void SetProperty( string key, string value )
		{
			PropertyInfo pi = null;
			
			if( pi == null )
			{	
				pi = type.GetProperty( key );
				if( pi == null ) throw new NoSuchSpecPropException( key, type.FullName );
				props[ key ] = pi;
			}
			
			// if the specification we're setting requires a non-string type as an argument
			// attempt to convert it to this type and *then* set the 
			// property
			pi.SetValue( this, ConvertFrom( value, pi.PropertyType ), null );
		}
	}
}
