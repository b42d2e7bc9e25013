/*
 * Holds an in-memory element tree. Each XamlNode has a name, an optional ID, attributes, text
 * content, code snippets and a child list that records the node as Parent of every node placed in
 * it. ToString turns a node and its descendants back into markup by recursion. The enumerator and
 * collection mirror the ones for Spec handlers and walk children by index.
 */
using System;
using System.Collections;
using System.CodeDom;
using System.Text;

namespace Solravio.Hemlock.XamlDOM
{
	public class XamlNodeEnumerator : IEnumerator, ICloneable
	{
		private XamlNodeCollection parentColl;
		private int index;
		private XamlNode currentElement;
		
		public XamlNodeEnumerator( XamlNodeCollection input )
		{
			parentColl = input;
			index = -1;
		}
		
		public object Current
		{
			get
			{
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
	
	public class XamlNodeCollection : CollectionBase
	{
		private XamlNode parent;
		
		/// <summary>
		/// The given node becomes Parent of every child placed through Add, Insert or the indexer.
		/// </summary>
		public XamlNodeCollection( XamlNode p ) { parent = p; }
		
		public XamlNode this[ int index ]
		{
			get { return (XamlNode)List[ index ]; }
			set { value.Parent = parent; List[ index ] = value; }
		}
		
		/// <summary>
		/// Parent is overwritten before insertion, and the node is not taken out of any collection
		/// it already belongs to.
		/// </summary>
		public int Add( XamlNode value )
		{
			value.Parent = parent;
			return List.Add( value );
		}
		
		public new IEnumerator GetEnumerator()
		{
			return new XamlNodeEnumerator( this );
		}

		public void Insert( int index, XamlNode value )
		{
			value.Parent = parent;
			List.Insert( index, value );
		}
		
		public int IndexOf( XamlNode value )
		{
			return List.IndexOf( value );
		}
		
		public bool Contains( XamlNode value )
		{
			return List.Contains( value );
		}
		
		public void Remove( XamlNode value )
		{
			List.Remove( value );
			// A value that is not in the list throws ArgumentException before Parent is cleared.
			value.Parent = null;
		}
		
		public void CopyTo( XamlNode[] array, int index )
		{
			List.CopyTo( array, index );
		}
	}
	
	public class XamlNode
	{
		private string node;
		private string id;
		private string content;
		private Hashtable attributes;
		private XamlNodeCollection nodes;
		private XamlNode parent;
		private StringBuilder snippets;
		
		public Hashtable Attributes
		{
			// This returns a shallow copy, so adding or removing keys on it leaves the node
			// unchanged; use SetAttribute to change attributes.
			get { return (Hashtable)attributes.Clone(); }
		}
		
		public string ID
		{
			get { return id; }
			set { id = value; }
		}
		
		public string Node 
		{
			get { return node; }
		}
		
		public string Content
		{
			get { return content; }
			set { content = value; }
		}
		
		public XamlNodeCollection Children
		{
			get { return nodes; }
		}
		
		public StringBuilder CodeSnippets
		{
			get { return snippets; }
		}
		
		public XamlNode Parent
		{
			set { parent = value; }
			get { return parent; }
		}
		
		public XamlNode( string nodeName )
		{
			node       = nodeName;
			attributes = new Hashtable();
			id         = null;
			content    = null;
			snippets   = null;
			parent     = null;
			nodes      = new XamlNodeCollection( this );
		}
		
		public void SetAttribute( string name, string value )
		{
			// The exact, case-sensitive name ID goes to the ID property and never into the
			// attribute table, which is why ToString writes it first.
			if( name.Equals( "ID" ) )
				id = value;
			else
				attributes[ name ] = value;
		}
		
		public void AddSnippet( string snip )
		{
			// The builder is created on the first snippet, so CodeSnippets stays null until
			// AddSnippet has been called.
			if( snippets == null ) snippets = new StringBuilder();
			snippets.Append( snip );
		}
		
		public string GetAttribute( string name )
		{
			if( name == null )
				throw new ArgumentNullException( "name cannot be null" );
			if( name.Equals( "ID" ) )
				return id;
			
			// A name that was never set gives null.
			return (string)attributes[ name ];
		}
		
		public override string ToString()
		{
			string ret = "<" + node;
			
			if( id != null )
				ret += " ID=\"" + id + "\"";
			
			// Attribute order follows the Hashtable's internal order, not the order in which the
			// attributes were set.
			foreach( string key in attributes.Keys )
			{
				ret += " " + key + "=\"" + attributes[ key ] + "\"";
			}
			
			// if we have no children (by default xaml has
			// enough elements so that this is a good
			// state to check) then we just check for
			// content and return a self-enclosed element
			if( nodes.Count == 0 && content == null )
			{
				// For example, a Button with ID b1 and no attributes, children or content gives
				// <Button ID="b1"/>.
				ret += "/>";
				return ret;
			}
			
			ret += ">";
			
			// Content is written before any children, and each child's markup is wrapped in CRLF
			// pairs, so nested output is split into lines but not indented.
			if( content != null ) 
				ret += "\r\n" + content;
			
			// iterate recursively through our children toStringin'
			foreach( XamlNode n in nodes )
				ret += "\r\n" + n.ToString() + "\r\n";
			
			ret += "</" + node + ">";
			
			return ret;
		}
	}
}
