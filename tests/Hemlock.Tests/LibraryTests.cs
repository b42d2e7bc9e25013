/*
 * Checks the markup parser and the document model in process. Engine.Parse builds a XamlDocument
 * holding settings, a node tree, code snippets and specs. The model classes derive class names
 * from file names, write markup and link parents, and the specs register, take string properties
 * and generate CodeDom members, which are printed as C# and searched as text.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
using Solravio.Hemlock.XamlDOM;
using Solravio.Hemlock.XamlDOM.Specifications;
using Solravio.Hemlock.XamlPE;
using Xunit;

public class XamlPETests
{
	/// <summary>
	/// The test markup relies on these prefixes so that hs elements parse as specs and def:Code
	/// parses as a code block.
	/// </summary>
	const string Ns = " xmlns:hs='urn:Solravio:Hemlock:XamlSpec' xmlns:def='Definition'";

	[Fact]
	public void ParseBuildsTheDocument()
	{
		XamlDocument doc = Engine.Parse( "<Form" + Ns + " hs:namespace='N' hs:class='C' hs:imports='System.IO'" +
			" def:Language='VB' Text='T'><Panel ID='p'><Label ID='l' Dock='Top'>Hi</Label><Button/></Panel>" +
			"<def:Code>int x;</def:Code>" +
			"<hs:property Name='P' BoundToObject='l' BoundToProperty='Text' ReturnType='System.String' Read='false'/>" +
			"<hs:event Name='E' DelegateType='System.EventHandler'>x++;</hs:event></Form>", "f.xaml" );

		Assert.Equal( "N C System.IO VB", doc.Namespace + " " + doc.Clazz + " " + doc.Imports + " " + doc.Language );
		XamlNode root = doc.RootElement;
		// The hs: and def: attributes become document settings, so Text is the only attribute
		// left.
		Assert.Equal( 1, root.Attributes.Count );
		Assert.Equal( "T", root.GetAttribute( "Text" ) );
		XamlNode panel = root.Children[ 0 ];
		Assert.Equal( "p", panel.ID );
		Assert.Same( root, panel.Parent );
		Assert.Equal( 2, panel.Children.Count );
		XamlNode label = panel.Children[ 0 ];
		Assert.Equal( "Label l Top Hi", label.Node + " " + label.ID + " " + label.GetAttribute( "Dock" ) + " " + label.Content );
		Assert.Same( panel, label.Parent );
		Assert.Equal( "Button", panel.Children[ 1 ].Node );
		// The def:Code body is kept in CodeSnippets, which the transformer pastes into the
		// generated class.
		Assert.Equal( "int x;", root.CodeSnippets.ToString() );
		// Specs keep their markup order, and Read='false' arrives as a bool.
		Assert.False( ( (PropertySpec)doc.Specifications[ 0 ] ).Read );
		Assert.Equal( "x++;", ( (EventSpec)doc.Specifications[ 1 ] ).Content );
	}

	[Fact]
	public void ParseOfAFileNamesTheClassAfterIt()
	{
		// The space becomes an underscore and the extension is dropped.
		string path = Path.Combine( Path.GetTempPath(), "My Form.xaml" );
		File.WriteAllText( path, "<Form/>" );
		Assert.Equal( "My_Form", Engine.Parse( new FileInfo( path ) ).Clazz );
	}

	/// <summary>
	/// Covers an unknown hs element, a property spec lacking required attributes, and an unclosed
	/// Label.
	/// </summary>
	[Theory]
	[InlineData( "<Form" + Ns + "><hs:nope/></Form>", typeof( UnknownSpecException ) )]
	[InlineData( "<Form" + Ns + "><hs:property Name='P'/></Form>", typeof( IncompleteSpecException ) )]
	[InlineData( "<Form><Label></Form>", typeof( XamlParseException ) )]
	public void ParseRejectsBadMarkup( string xaml, Type exception )
	{
		Assert.Throws( exception, () => Engine.Parse( xaml, "f.xaml" ) );
	}
}

/// <summary>
/// Its Handles attribute registers it under the tag test; it generates nothing.
/// </summary>
[Handles( "test" )]
public class TestSpec : Spec
{
	public override string SpecName { get { return "Test"; } }
	public override bool IsValid() { return true; }
	public override CodeTypeMember GenerateCode( ref CodeCompileUnit ccu ) { return null; }
}

public class XamlDOMTests
{
	static string Generate( Spec spec )
	{
		CodeCompileUnit ccu = new CodeCompileUnit();
		StringWriter w = new StringWriter();
		new CSharpCodeProvider().GenerateCodeFromMember( spec.GenerateCode( ref ccu ), w, new CodeGeneratorOptions() );
		return w.ToString();
	}

	/// <summary>
	/// In the last case the leading dot is kept, while the space still becomes an underscore.
	/// </summary>
	[Theory]
	[InlineData( "WinForm_Test1.cs", "WinForm_Test1" )]
	[InlineData( "WinForm Test1.xaml", "WinForm_Test1" )]
	[InlineData( "badForm", "badForm" )]
	[InlineData( ".a b", ".a_b" )]
	public void ClassNameComesFromTheFileName( string file, string clazz )
	{
		Assert.Equal( clazz, new XamlDocument( file ).Clazz );
	}

	[Fact]
	public void NodeWritesItsTree()
	{
		XamlNode panel = new XamlNode( "Panel" );
		panel.SetAttribute( "ID", "p" );
		XamlNode label = new XamlNode( "Label" );
		label.Content = "Hi";
		panel.Children.Add( label );
		panel.Children.Add( new XamlNode( "Button" ) );
		// The node with children writes each child between CRLF breaks, and the empty Button
		// closes itself.
		Assert.Equal( "<Panel ID=\"p\">\r\n<Label>\r\nHi</Label>\r\n\r\n<Button/>\r\n</Panel>", panel.ToString() );
	}

	[Fact]
	public void ChildrenPlacedAnyWayGetTheirParent()
	{
		XamlNode panel = new XamlNode( "Panel" );
		XamlNode first = new XamlNode( "Label" ), second = new XamlNode( "Button" );
		// Parent is set by Insert and by the indexer, not only by Add.
		panel.Children.Insert( 0, first );
		Assert.Same( panel, first.Parent );
		panel.Children[ 0 ] = second;
		Assert.Same( panel, second.Parent );
	}

	[Fact]
	public void FactoryRegistersOnlyHandlingSpecs()
	{
		// Add accepts only a Spec subclass carrying Handles; a non-Spec type and the base Spec are
		// refused, and an unknown tag gives null.
		Assert.True( SpecFactory.Default.Add( typeof( TestSpec ) ) );
		Assert.IsType<TestSpec>( SpecFactory.Default.GetSpec( "test" ) );
		Assert.False( SpecFactory.Default.Add( typeof( string ) ) );
		Assert.False( SpecFactory.Default.Add( typeof( Spec ) ) );
		Assert.Null( SpecFactory.Default.GetSpec( "nope" ) );
	}

	[Fact]
	public void EachSpecSetsItsOwnProperties()
	{
		Spec property = SpecFactory.Default.GetSpec( "property" );
		Spec ev = SpecFactory.Default.GetSpec( "event" );
		property.SetProperty( "Name", "x" );
		property.SetProperty( "Read", "false" );
		ev.SetProperty( "Name", "y" );
		Assert.Equal( "x", ( (PropertySpec)property ).Name );
		Assert.False( ( (PropertySpec)property ).Read );
		// A name the spec does not declare throws instead of being ignored.
		Assert.Throws<NoSuchSpecPropException>( () => ev.SetProperty( "Read", "false" ) );
	}

	[Fact]
	public void PropertySpecBindsToAFieldsProperty()
	{
		PropertySpec p = new PropertySpec();
		p.Name = "Caption";
		p.BoundToObject = "lbl";
		p.BoundToProperty = "Text";
		// A name and a binding are not enough; ReturnType is also required.
		Assert.False( p.IsValid() );
		p.ReturnType = "System.String";
		Assert.True( p.IsValid() );
		string code = Generate( p );
		Assert.Contains( "string Caption", code );
		// The getter and setter go through the bound field's property, so that field must exist in
		// the class.
		Assert.Contains( "return this.lbl.Text;", code );
		Assert.Contains( "this.lbl.Text = value;", code );

		// With Write off the setter is gone; with Read off as well the spec is invalid.
		p.Write = false;
		Assert.DoesNotContain( "value", Generate( p ) );
		p.Read = false;
		Assert.False( p.IsValid() );
	}

	[Fact]
	public void EventSpecCopiesTheDelegateSignature()
	{
		EventSpec e = new EventSpec();
		e.Name = "Shout";
		Assert.False( e.IsValid() );
		e.DelegateType = "System.EventHandler";
		e.Content = "p1 = null;";
		Assert.True( e.IsValid() );
		string code = Generate( e );
		// Parameters are named p1 and p2 by position and typed from the delegate's signature, so
		// the body can use them.
		Assert.Contains( "void Shout(object p1, System.EventArgs p2)", code );
		Assert.Contains( "p1 = null;", code );

		// A delegate of another library, as hemlock has it loaded for the form's controls.
		e.DelegateType = typeof( System.Windows.Forms.MouseEventHandler ).FullName;
		Assert.Contains( "void Shout(object p1, System.Windows.Forms.MouseEventArgs p2)", Generate( e ) );
	}
}
