using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using Solravio.Hemlock.XamlDOM;

namespace Solravio.Hemlock.XamlXF
{
	/// <summary>
	/// Thrown when an element has no typemap entry or an attribute names no event or property.
	/// </summary>
	public class XamlTransformException : Exception
	{
		public XamlTransformException( string message ) : base( message ) { }
	}

	/// <summary>
	/// Compiler stage: turns a parsed XamlDocument into a class that derives from the root element's
	/// type, and compiles it with the CodeDom provider of the document's language.
	/// </summary>
	public class XamlTransformer
	{
		private NameValueCollection typemap;
		private StringCollection refs;
		private CodeTypeDeclaration clazz;
		private CodeMemberMethod init;
		private int count;

		private XamlTransformer( string clazzName )
		{
			// Element names map to assembly-qualified type names, as TypeMapGen writes them.
			typemap = (NameValueCollection)ConfigurationManager.GetSection( "Hemlock/Typemap" );
			refs = new StringCollection();
			refs.AddRange( new string[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll" } );
			clazz = new CodeTypeDeclaration( clazzName );
			init = new CodeMemberMethod();
			init.Name = "InitializeComponent";
			count = 0;
		}

		/// <summary>
		/// A Form root compiles to outputDir + file name + ".exe" with a Main that runs it; any other
		/// root to a ".dll" with no entry point. Compile errors come back in the results.
		/// </summary>
		public static CompilerResults Transform( XamlDocument doc, string fileName, string outputDir )
		{
			XamlTransformer xf = new XamlTransformer( doc.Clazz );
			XamlNode root = doc.RootElement;
			Type rootType = xf.MapType( root.Node );
			CodeExpression self = new CodeThisReferenceExpression();

			CodeCompileUnit ccu = new CodeCompileUnit();
			CodeNamespace ns = new CodeNamespace( doc.Namespace );
			string imports = "System,System.Drawing,System.Windows.Forms";
			if( doc.Imports != null ) imports += "," + doc.Imports;
			foreach( string import in imports.Split( ',' ) )
				ns.Imports.Add( new CodeNamespaceImport( import.Trim() ) );
			ns.Types.Add( xf.clazz );
			ccu.Namespaces.Add( ns );

			xf.clazz.BaseTypes.Add( rootType );
			CodeConstructor ctor = new CodeConstructor();
			ctor.Attributes = MemberAttributes.Public;
			ctor.Statements.Add( new CodeMethodInvokeExpression( self, "InitializeComponent" ) );
			xf.clazz.Members.Add( ctor );
			xf.clazz.Members.Add( xf.init );

			xf.SetAttributes( root, rootType, self );
			foreach( XamlNode child in root.Children )
				xf.AddControl( child, self );

			if( root.CodeSnippets != null )
				xf.clazz.Members.Add( new CodeSnippetTypeMember( root.CodeSnippets.ToString() ) );
			if( doc.Specifications != null )
				foreach( Spec spec in doc.Specifications )
					xf.clazz.Members.Add( spec.GenerateCode( ref ccu ) );

			CompilerParameters cp = new CompilerParameters();
			cp.GenerateExecutable = typeof( Form ).IsAssignableFrom( rootType );
			if( cp.GenerateExecutable )
			{
				CodeEntryPointMethod main = new CodeEntryPointMethod();
				main.Statements.Add( new CodeMethodInvokeExpression(
					new CodeTypeReferenceExpression( typeof( Application ) ), "Run",
					new CodeObjectCreateExpression( doc.Clazz ) ) );
				xf.clazz.Members.Add( main );
			}
			cp.OutputAssembly = outputDir + Path.GetFileNameWithoutExtension( fileName ) +
				( cp.GenerateExecutable ? ".exe" : ".dll" );
			foreach( string r in xf.refs )
				cp.ReferencedAssemblies.Add( r );
			if( doc.References != null )
				foreach( string r in doc.References )
					cp.ReferencedAssemblies.Add( r );

			return CodeDomProvider.CreateProvider( doc.Language ).CompileAssemblyFromDom( cp, ccu );
		}

		private Type MapType( string element )
		{
			string name = typemap == null ? null : typemap[ element ];
			Type type = name == null ? null : Type.GetType( name );
			if( type == null )
				throw new XamlTransformException( "No type found for the \"" + element +
					"\" element in the Hemlock/Typemap section" );

			// Assemblies from the GAC are referenced by file name, so they match the stock references.
			string r = type.Assembly.GlobalAssemblyCache ?
				type.Assembly.GetName().Name + ".dll" : type.Assembly.Location;
			if( !refs.Contains( r ) ) refs.Add( r );
			return type;
		}

		/// <summary>
		/// Declares a field for the node, named by its ID or else by its type and a running number,
		/// builds it and its children in InitializeComponent, then adds it to its parent's Controls.
		/// </summary>
		private void AddControl( XamlNode node, CodeExpression parent )
		{
			Type type = MapType( node.Node );
			string name = node.ID;
			if( name == null )
				name = Char.ToLower( type.Name[ 0 ] ) + type.Name.Substring( 1 ) + ( ++count );

			clazz.Members.Add( new CodeMemberField( type, name ) );
			CodeExpression field = new CodeFieldReferenceExpression( new CodeThisReferenceExpression(), name );
			init.Statements.Add( new CodeAssignStatement( field, new CodeObjectCreateExpression( type ) ) );

			SetAttributes( node, type, field );
			foreach( XamlNode child in node.Children )
				AddControl( child, field );

			init.Statements.Add( new CodeMethodInvokeExpression(
				new CodePropertyReferenceExpression( parent, "Controls" ), "Add", field ) );
		}

		/// <summary>
		/// An event attribute wires the class's method of that name; a property attribute assigns the
		/// markup string converted by the property type's TypeConverter; the node's text sets Text.
		/// </summary>
		private void SetAttributes( XamlNode node, Type type, CodeExpression target )
		{
			Hashtable attributes = node.Attributes;
			if( node.Content != null ) attributes[ "Text" ] = node.Content;
			EventDescriptorCollection events = TypeDescriptor.GetEvents( type );
			PropertyDescriptorCollection props = TypeDescriptor.GetProperties( type );

			foreach( DictionaryEntry entry in attributes )
			{
				string name = (string)entry.Key;
				CodeExpression value = new CodePrimitiveExpression( entry.Value );
				EventDescriptor ev = events[ name ];
				PropertyDescriptor prop = props[ name ];

				if( ev != null )
					init.Statements.Add( new CodeAttachEventStatement( target, name,
						new CodeDelegateCreateExpression( new CodeTypeReference( ev.EventType ),
							new CodeThisReferenceExpression(), (string)entry.Value ) ) );
				else if( prop == null )
					throw new XamlTransformException( "No property or event found for \"" + name +
						"\" in the \"" + node.Node + "\" element" );
				else
				{
					if( prop.PropertyType != typeof( string ) )
						value = new CodeCastExpression( prop.PropertyType, new CodeMethodInvokeExpression(
							new CodeMethodInvokeExpression( new CodeTypeReferenceExpression( typeof( TypeDescriptor ) ),
								"GetConverter", new CodeTypeOfExpression( prop.PropertyType ) ),
							"ConvertFrom", value ) );
					init.Statements.Add( new CodeAssignStatement(
						new CodePropertyReferenceExpression( target, name ), value ) );
				}
			}
		}
	}
}
