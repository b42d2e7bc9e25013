using System;
using System.CodeDom;
using System.Collections.Specialized;
using System.CodeDom.Compiler;

namespace Solravio.Hemlock.XamlDOM
{
	/// <summary>
	/// Holds the parsed node tree plus the settings for generating source: namespace, class name,
	/// language, imports, references and specifications.
	/// </summary>
	public class XamlDocument
	{
		private const string DEFAULT_LANGUAGE = "C#";
		private const string DEFAULT_NS       = "MyXaml";
		
		public StringCollection References
		{
			set { refs = value; }
			get { return refs; }
		}
		
		public Specs Specifications
		{
			set { spex = value; }
			get { return spex; }
		}
		
		public string Imports
		{
			set { imports = value; }
			get { return imports; }
		}
		
		// Dom based public stuff
		private XamlNode docElem;
		public XamlNode RootElement 
		{
			set { docElem = value; }
			get { return docElem; }
		}
		
		// source generation public stuff
		private string ns;
		private string className;
		private string lang;
		private string imports;
		private Specs spex;
		private StringCollection refs;

		public string Clazz
		{
			// Null is ignored so the class name derived from the file name survives.
			set { if( value != null ) className = value; }
			get { return className; }
		}
		
		public string Language
		{
			set { lang = value; }
			get { return lang; }
		}

		public string Namespace
		{
			// Null is ignored, keeping the "MyXaml" default.
			set { if( value != null ) ns = value; }
			get { return ns; }
		}

		// fileName drives class name. everything before the dot and spaces...
		// WinForm_Test1.cs --> WinForm_Test1
		// "WinForm Test1.xaml" --> WinForm_Test1
		
		// if no spaces or dots then just assume both
		// class name and file name are the same...
		// badForm --> badForm
		public XamlDocument( string fileName )
		{
			lang = DEFAULT_LANGUAGE;
			ns = DEFAULT_NS;
			
			docElem = null;
			imports = null;
			spex    = null;
			refs    = null;
			
			// Dots are handled after spaces, so "WinForm Test1.xaml" first loses ".xaml" and then
			// gets "_" in place of the space.
			int index = fileName.IndexOf( ' ' );
			
			if( index < 0 )
			{
				index = fileName.IndexOf( '.' );
				if( index < 0 ) className = fileName;
				else className = fileName.Split( '.' )[ 0 ];
			}
			else
			{
				index = fileName.IndexOf( '.' );
				
				// A leading dot (index 0) is kept, so ".a b" becomes ".a_b" and not an empty name.
				if( index > 0 ) fileName = fileName.Split( '.' )[ 0 ];
				className = fileName.Replace( ' ', '_' );
			}
		}
	}
}
