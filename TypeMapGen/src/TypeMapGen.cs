/*
 * Writes to standard output an XML configuration document that maps component type names to their
 * assembly-qualified names. Main creates the shared static XmlDocument, builds the configuration,
 * Hemlock and Typemap nesting, loads each assembly named on the command line, and appends one add
 * element per matching type. InitConfig and CreateElement both build nodes from xdoc, so they can
 * run only after Main assigns it.
 */
using System;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Xml;

public class TypeMapGen
{
	static XmlDocument xdoc = null;

	public static void Main (string[] args)
	{
		if (args.Length <= 0) {
			Console.WriteLine ("Usage: {0} assembly_1 assembly_2 ... assembly_n", Assembly.GetCallingAssembly().GetName().Name);
			return;
		}

		xdoc = new XmlDocument ();

		// InitConfig declares a Hemlock section group holding a Typemap section handled by
		// NameValueSectionHandler, which reads the add key/value pairs below.
		XmlElement typemap = xdoc.AppendChild (InitConfig ()) as XmlElement;
		typemap = typemap.AppendChild (xdoc.CreateElement ("Hemlock")) as XmlElement;
		typemap = typemap.AppendChild (xdoc.CreateElement ("Typemap")) as XmlElement;

		foreach (string name in args) {
			// LoadFile needs an absolute path, so relative arguments are resolved against the
			// current directory.
			Assembly a = Assembly.LoadFile (Path.GetFullPath (name));
			Type[] types = a.GetTypes ();

			// The match is by the interface name ignoring case, not by the IComponent type, so any
			// interface named IComponent in any namespace qualifies.
			foreach (Type t in types)
				if (t.IsPublic && !t.IsAbstract && t.GetInterface("IComponent", true) != null)
					typemap.AppendChild (CreateElement (t));
		}

		XmlTextWriter xout = new XmlTextWriter (Console.Out);
		xout.Formatting = Formatting.Indented;
		xdoc.WriteTo (xout);
		xout.Flush ();
		Console.WriteLine ();
	}

	static XmlElement CreateElement (Type t)
	{
		XmlElement element = xdoc.CreateElement ("add");
		XmlAttribute key = xdoc.CreateAttribute ("key");
		XmlAttribute val = xdoc.CreateAttribute ("value");
		// The key is the short type name, so same-named types from different namespaces give
		// duplicate keys.
		key.Value = t.Name;
		val.Value = t.AssemblyQualifiedName;
		element.Attributes.Append (key);
		element.Attributes.Append (val);

		return element;
	}

	static XmlElement InitConfig ()
	{
		XmlElement e = xdoc.CreateElement ("configuration");
		XmlElement configSections = e.AppendChild (xdoc.CreateElement ("configSections")) as XmlElement;
		XmlAttribute name = xdoc.CreateAttribute ("name");
		// The name attribute made above is attached to sectionGroup; the variable then moves down
		// to section.
		configSections = configSections.AppendChild (xdoc.CreateElement ("sectionGroup")) as XmlElement;
		name.Value = "Hemlock";
		configSections.Attributes.Append (name);
		configSections = configSections.AppendChild (xdoc.CreateElement ("section")) as XmlElement;
		name = xdoc.CreateAttribute ("name");
		name.Value = "Typemap";
		configSections.Attributes.Append (name);
		name = xdoc.CreateAttribute ("type");
		name.Value = "System.Configuration.NameValueSectionHandler";
		configSections.Attributes.Append (name);

		return e;
	}
}
