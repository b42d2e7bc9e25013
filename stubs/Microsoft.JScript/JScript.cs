// Stand-in for the Microsoft.JScript runtime, which no registry serves and Debian's Mono lacks.
// It holds only the members that HelloXamlWorld's HelloWorldJS.cs calls, and runs no script: the
// engine keeps the assembly names it was created with, the namespaces imported, the package declared
// and a stack of scope objects.
using System.Collections;
using System.Collections.Specialized;
using Microsoft.JScript.Vsa;

namespace Microsoft.JScript
{
	public interface INeedEngine
	{
		VsaEngine GetEngine();
		void SetEngine( VsaEngine engine );
	}

	public class GlobalScope
	{
		public VsaEngine engine;
		public GlobalScope Parent;

		public GlobalScope( GlobalScope parent, VsaEngine engine )
		{
			Parent = parent;
			this.engine = engine;
		}
	}

	public class Import
	{
		public static void JScriptImport( string name, VsaEngine engine )
		{
			engine.Imports.Add( name );
		}
	}

	public class Package
	{
		public static void JScriptPackage( string name, VsaEngine engine )
		{
			engine.PackageName = name;
		}
	}
}

namespace Microsoft.JScript.Vsa
{
	public class VsaEngine
	{
		public string[] AssemblyNames = new string[ 0 ];
		public StringCollection Imports = new StringCollection();
		public string PackageName;
		private Stack scopes = new Stack();

		public static VsaEngine CreateEngine()
		{
			return new VsaEngine();
		}

		public static GlobalScope CreateEngineAndGetGlobalScope( bool fast, string[] assemblyNames )
		{
			VsaEngine engine = new VsaEngine();
			engine.AssemblyNames = assemblyNames;
			return new GlobalScope( null, engine );
		}

		public void PushScriptObject( GlobalScope scope )
		{
			scopes.Push( scope );
		}

		public GlobalScope PopScriptObject()
		{
			return (GlobalScope)scopes.Pop();
		}
	}
}
