/*
 * Gives static access to XAML parsing: each Parse overload creates one shared XamlParser on first
 * use and then forwards to the matching overload on it.
 */
using System;
using Solravio.Hemlock.XamlDOM;
using System.IO;

namespace Solravio.Hemlock.XamlPE
{
    public class Engine 
    {
        /// <summary>
        /// Stays null until the first Parse call; every later call reuses the same instance.
        /// </summary>
        private static XamlParser parser = null;

        public static XamlDocument Parse(FileInfo file)
        {
            if (parser == null) parser = new XamlParser();
            return parser.Parse(file);
        }

        public static XamlDocument Parse(String buffer, String fileName)
        {
            if (parser == null) parser = new XamlParser();
            return parser.Parse(buffer, fileName);
        }

        public static XamlDocument Parse(TextReader stream, String fileName)
        {
            if (parser == null) parser = new XamlParser();
            return parser.Parse(stream, fileName);
        }
    }
}
