using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.JScript;
using Microsoft.JScript.Vsa;
using Solravio.Hemlock.XamlPE;
using Solravio.Hemlock.XamlXF;
using Xunit;

public class ProgramTests
{
	/// <summary>
	/// Leaves the Form start tag open so each test appends its own attributes and closing.
	/// </summary>
	const string Head = "<Form xmlns:hs='urn:Solravio:Hemlock:XamlSpec' xmlns:def='Definition'";
	static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

	// Runs one of the built programs under Mono in a new folder, as its users run it.
	static string Run( string exe, string args, out int code, string xaml = null )
	{
		string dir = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() );
		Directory.CreateDirectory( dir );
		// With no markup the folder stays empty, so a named file is reported missing.
		if( xaml != null ) File.WriteAllText( Path.Combine( dir, "Test.xaml" ), xaml );
		ProcessStartInfo psi = new ProcessStartInfo( "mono", "\"" + Path.Combine( Bin, exe ) + "\" " + args );
		psi.WorkingDirectory = dir;
		psi.UseShellExecute = false;
		psi.RedirectStandardOutput = true;
		psi.EnvironmentVariables[ "MONO_IOMAP" ] = "all";
		using( Process p = Process.Start( psi ) )
		{
			// Output is read to the end before waiting, so a full pipe cannot stall the child.
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			code = p.ExitCode;
			return output;
		}
	}

	[Fact]
	public void HemlockCompilesAndRunsAForm()
	{
		int code;
		// Loaded runs on Load and calls Shout, which appends ! to Hello. It then prints Caption,
		// which is bound to lbl.Text, along with the Dock and ForeColor converted from the strings
		// Top and Green. Finally it closes the form, so the program exits on its own after
		// printing Read: Hello! Top Green.
		string output = Run( "hemlock.exe", "Test.xaml", out code, Head + " Load='Loaded'>" +
			"<Label ID='lbl' Dock='Top' ForeColor='Green' Click='Shout'>Hello</Label>" +
			"<hs:property Name='Caption' BoundToObject='lbl' BoundToProperty='Text' ReturnType='System.String'/>" +
			"<hs:event Name='Shout' DelegateType='System.EventHandler'>lbl.Text += \"!\";</hs:event>" +
			"<def:Code>void Loaded(object s, EventArgs e) { Shout(this, e);" +
			" Console.WriteLine(\"Read: \" + Caption + \" \" + lbl.Dock + \" \" + lbl.ForeColor.Name); Close(); }</def:Code></Form>" );
		Assert.Contains( "Read: Hello! Top Green", output );
		Assert.Equal( 0, code );
	}

	/// <summary>
	/// A C# compile error, an element missing from the typemap and an attribute naming nothing each
	/// print a banner and exit with 1.
	/// </summary>
	[Theory]
	[InlineData( "><def:Code>int x = ;</def:Code></Form>", "Error !!", "error CS" )]
	[InlineData( "><Blah/></Form>", "Got a Exception !!", "No type found for the \"Blah\" element" )]
	[InlineData( " Colour='Red'/>", "Got a Exception !!", "No property or event found for \"Colour\" in the \"Form\" element" )]
	public void HemlockFailsWithExitCodeOne( string rest, string banner, string message )
	{
		int code;
		string output = Run( "hemlock.exe", "Test.xaml", out code, Head + rest );
		Assert.Contains( banner, output );
		Assert.Contains( message, output );
		Assert.Equal( 1, code );
	}

	[Theory]
	[InlineData( "", "Usage: hemlock [options] xamlfile.xaml" )]
	[InlineData( "-version", "Current Version: " )]
	[InlineData( "Missing.xaml", "Oops!! No file with name Missing.xaml found." )]
	public void HemlockAnswersItsOptions( string args, string expected )
	{
		int code;
		Assert.Contains( expected, Run( "hemlock.exe", args, out code ) );
		Assert.Equal( 0, code );
	}

	[Fact]
	public void TransformOfAControlGivesALibrary()
	{
		// Ends with a separator because Transform joins the folder and file name without adding
		// one.
		string dir = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString() ) + Path.DirectorySeparatorChar;
		Directory.CreateDirectory( dir );
		// The root becomes a UserControl, which is not a Form, so the result is a dll without an
		// entry point; the class is named after Part.xaml.
		CompilerResults cr = XamlTransformer.Transform( Engine.Parse( Head.Replace( "Form", "UserControl" ) +
			"><Button ID='ok'/><Label/>" +
			"<hs:property Name='Caption' BoundToObject='ok' BoundToProperty='Text' ReturnType='System.String'/>" +
			"</UserControl>", "Part.xaml" ), "Part.xaml", dir );

		Assert.Equal( 0, cr.NativeCompilerReturnValue );
		Assert.Equal( dir + "Part.dll", cr.PathToAssembly );
		Assert.Null( cr.CompiledAssembly.EntryPoint );
		Type type = cr.CompiledAssembly.GetType( "MyXaml.Part" );
		Assert.Equal( typeof( UserControl ), type.BaseType );
		Assert.NotNull( type.GetProperty( "Caption", BindingFlags.NonPublic | BindingFlags.Instance ) );
		// The Button uses its ID and leaves the counter at 0, so the unnamed Label gets label plus
		// ++count, which is label1.
		Assert.NotNull( type.GetField( "label1", BindingFlags.NonPublic | BindingFlags.Instance ) );
	}

	[Fact]
	public void TypeMapGenPrintsTheTypemap()
	{
		int code;
		// The printed section is the Hemlock/Typemap section that the transformer reads, keyed by
		// control name.
		string output = Run( "TypeMapGen.exe", "\"" + typeof( Form ).Assembly.Location + "\"", out code );
		Assert.Contains( "<sectionGroup name=\"Hemlock\">", output );
		Assert.Contains( "<section name=\"Typemap\" type=\"System.Configuration.NameValueSectionHandler\" />", output );
		Assert.Contains( "<add key=\"Button\" value=\"" + typeof( Button ).AssemblyQualifiedName + "\" />", output );
		Assert.Contains( "Usage: ", Run( "TypeMapGen.exe", "", out code ) );
	}

	[Fact]
	public void HelloXamlWorldLaysOutItsWindow()
	{
		HelloXamlWorld.MyForm form = new HelloXamlWorld.MyForm();
		VsaEngine engine = VsaEngine.CreateEngine();
		( (INeedEngine)form ).SetEngine( engine );

		Assert.Equal( "Hello, World", form.Text );
		// Controls are found by their Name; a leading ampersand in one text is trimmed before
		// comparing.
		Assert.Equal( "Filled Hyperlink", form.Controls[ "lbl" ].Text );
		Assert.Equal( DockStyle.Top, form.Controls[ "lbl" ].Dock );
		Assert.Equal( "Right Left Bottom", form.Controls[ "btnRgt" ].Text + " " +
			form.Controls[ "button3" ].Text.TrimStart( '&' ) + " " + form.Controls[ "btnBot" ].Text );
		Assert.Same( engine, ( (INeedEngine)form ).GetEngine() );
		form.Dispose();
	}
}
