/*
 * Maps tag names to Spec subclasses and builds a fresh handler for each lookup. Add registers a
 * class only if it derives from Spec and carries a HandlesAttribute, and its Tag becomes the key,
 * so a later class with the same tag replaces the earlier one. The static constructor registers
 * PropertySpec and EventSpec on the shared Default instance, so GetSpec("property") and
 * GetSpec("event") work with no setup, each through the parameterless constructor.
 */
using System;
using System.Reflection;
using System.Collections;

namespace Solravio.Hemlock.XamlDOM
{
	using Solravio.Hemlock.XamlDOM.Specifications;
	
	// can be put in any class that derives from Spec.
	[ AttributeUsage(
				AttributeTargets.Class, 
				AllowMultiple = false, 
				Inherited = true ) ]
	public class HandlesAttribute : Attribute
	{
		private string tag;
		public string Tag
		{
			get { return tag; }
		}
		
		public HandlesAttribute( string tag )
		{
			this.tag = tag;
		}
	}
	
	public class NoSuchSpecPropException : Exception
	{
		public NoSuchSpecPropException( string prop, string spec
									) : base( "No property found for \"" +
									prop + "\" in \"" + spec + "\" " + 
									"specification handler"
									) { }
	}
	
	public sealed class SpecFactory
	{
		private static Type SPEC_TYPE  = null;
		private static Type HANDLES_TYPE = null;
		
		private static SpecFactory factoree = null;
		
		static SpecFactory()
		{
			SPEC_TYPE = typeof( Spec );
			HANDLES_TYPE = typeof( HandlesAttribute );
			
			// add the stock specs here
			Default.Add( typeof( PropertySpec ) );
			Default.Add( typeof( EventSpec ) );
		}
		
		public static SpecFactory Default 
		{
			get
			{
				if( factoree == null ) factoree = new SpecFactory();
				return factoree;
			}
		}
		
		private Hashtable map = null;
		
		// enforce a singleton
		private SpecFactory()
		{
		}
		
		// assuming a singleton, we can use specifications that persist for the whole
		// runtime of the factory.
		
		public bool Add( Type type )
		{
			// IsSubclassOf is false for Spec itself, so only derived classes pass.
			if( !type.IsSubclassOf( SPEC_TYPE ) ) return false;
			
			Object[] attribs = type.GetCustomAttributes( HANDLES_TYPE, true );
			if( attribs == null || attribs.Length == 0 ) return false;
			
			// AllowMultiple is false, so at most one attribute is found, and because Inherited is
			// true it may come from a base class.
			HandlesAttribute da = attribs[ 0 ] as HandlesAttribute;
			
			if( map == null ) map = new Hashtable();
			map[ da.Tag ] = type;
			
			return true;
		}
		
		public Spec GetSpec( string tag )
		{
			Type spType = (Type)map[ tag ];
			if( spType == null ) return null;
			
			return System.Activator.CreateInstance( spType ) as Spec;
		}
	}
}
