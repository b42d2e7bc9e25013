/*
 * Defines the two errors the XAML parser raises for spec elements: a tag with no spec handler, and
 * a spec still invalid after its attributes are applied.
 */
using System;

namespace Solravio.Hemlock.XamlPE {
    public class UnknownSpecException : Exception
    {
        public UnknownSpecException(string name):base("No specification handler found for the \"" + name + "\" tag")
        {

        }
    }

    public class IncompleteSpecException : Exception
    {
        public IncompleteSpecException(string name)
            : base("Not all requirements for this specification \"" + name + "\" has fulfilled.")
        {

        }
    }
}
