/*
 * Turns XAML text into a XamlDocument in a single forward pass over an XmlTextReader that sorts
 * each element into one of three kinds. Elements in the spec namespace become Spec objects built
 * by SpecFactory.Default and collected in a Specs list. A Code element in the Definition namespace
 * routes its text into snippets on the root node. Every other element becomes a XamlNode in a tree
 * grown with a stack of open elements. The string and FileInfo overloads only adapt their input to
 * a TextReader for the TextReader overload, which closes that reader and wraps XML and I/O errors
 * in XamlParseException and XamlFileException.
 */
using System;
using System.IO;
using System.Xml;
using Solravio.Hemlock.XamlDOM;
using System.Collections;

namespace Solravio.Hemlock.XamlPE
{
    /// <summary>
    /// Wraps an IOException raised while the TextReader overload reads its input; the message is
    /// fixed and the cause is kept as InnerException.
    /// </summary>
    public class XamlFileException : Exception
    {
        public XamlFileException(Exception inner)
            : base("Error occured while parsing XAML file", inner)
        {
        }
    }

    /// <summary>
    /// Wraps an XmlException from malformed input and keeps it as InnerException, so its line and
    /// position stay reachable.
    /// </summary>
    public class XamlParseException : Exception
    {
        public XamlParseException(XmlException inner)
            : base("Error occured while parsing XAML file", inner)
        {
        }
    }

    public class XamlParser 
    {
        /// <summary>
        /// Compared directly against namespace URIs: elements named Code in this namespace hold
        /// code snippets, and on the root element an attribute Language in it sets the document
        /// language.
        /// </summary>
        const string MS_DEF_NS      = "Definition";
        const string MS_DEF_LANG    = "Language";

        /// <summary>
        /// Namespace URI of spec elements; on the root element, attributes in this namespace with
        /// the local names below set Namespace, Clazz and Imports on the document instead of
        /// becoming node attributes.
        /// </summary>
        const string XAML_NS = "urn:Solravio:Hemlock:XamlSpec";
        /// <summary>
        /// A tree element in this namespace leaves skipUntilXamlEnd as it is, so its text still
        /// goes to the open spec's Content; tree elements in other namespaces clear the flag.
        /// </summary>
        const string XAML_XF_NS     = "urn:Solravio:Hemlock:XF";
        const string XAML_XF_DEST_NS = "namespace";
        const string XAML_XF_CLASS = "class";
        const string XAML_XF_IMPORTS = "imports";
        const string XAML_XF_REFERENCE = "Reference";

        public XamlParser() {
        }

        /// <summary>
        /// Wraps the string in a StringReader, which the TextReader overload closes when it
        /// finishes.
        /// </summary>
        public XamlDocument Parse(String buffer, String fileName)
        {
            #region Argumant checking
            if (buffer == null)
                throw new ArgumentNullException(@"""buffer"" cannot be null");

            if (fileName == null)
                throw new ArgumentNullException(@"""fileName"" cannot be null");
            #endregion

            return Parse(new StringReader(buffer), fileName);
        }

        /// <summary>
        /// Returns null when no tree element is seen, because resultDocument is created only by the
        /// first one. ArgumentNullException and spec exceptions are not caught here and reach the
        /// caller unwrapped; only XmlException and IOException are rewrapped.
        /// </summary>
        public XamlDocument Parse(TextReader stream, String fileName)
        {
            try
            {
                #region Argumant checking
                if (stream == null)
                    throw new ArgumentNullException(@"""stream"" cannot be null");

                if (fileName == null)
                    throw new ArgumentNullException(@"""fileName"" cannot be null");
                #endregion

                // Creates xml text reader
                XmlTextReader reader = new XmlTextReader(stream);
                // Namespaces must be on so that NamespaceURI and LocalName are filled in; every
                // branch below classifies elements and attributes by them.
                reader.Namespaces = true;
                // With no resolver, external DTDs and entities are not fetched.
                reader.XmlResolver = null;

                // The resulting document object.
                XamlDocument resultDocument = null;

                // Nodes within the "resultDocuemnt"
                XamlNode currentRootNode = null;
                // Parent to restore after an empty element; such an element gets no EndElement of
                // its own and so is never pushed.
                XamlNode root = null;
                // Node that receives attributes, text and new children: the element being read or,
                // once it is finished, its parent.
                XamlNode lastRootNode = null;
                // Holds every open non-empty tree element; its top is the parent of the next
                // child.
                Stack rootNodes = new Stack(); // Containes xaml nodes to ascend. 

                // Specifications
                Specs specs = null;
                // Set for each tree element from IsEmptyElement; it decides between pushing the
                // node and restoring root.
                bool emptyNode = false;
                // True from a Code element until the next end element; text in that span becomes
                // snippets on the root node.
                bool code = false;
                // True only while the first tree element is handled, so only its special
                // attributes feed document properties and it is attached as RootElement once.
                bool anotherDoc = false;

                Spec spec = null;
                SpecFactory factory = SpecFactory.Default;
                // True after a non-empty spec element; its text goes to spec.Content until an end
                // element, or a tree element outside the XF namespace, clears the flag.
                bool skipUntilXamlEnd = false;

                // Moves to the first node so the do-while body can handle it before Read advances;
                // the loop ends when Read returns false at the end of input.
                reader.Read();

                do
                {
                    // Node kinds not listed, such as whitespace, comments or the XML declaration,
                    // fall through unhandled.
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:

                            // Code elements are neither added to the tree nor pushed, so their end
                            // element only clears the flags.
                            if (reader.LocalName.Equals("Code") && reader.NamespaceURI.Equals(MS_DEF_NS))
                                code = true;

                            else if (reader.NamespaceURI.Equals(XAML_NS))
                            {
                                // Specs is created on the first spec element, so it stays null and
                                // is not attached when the input has none.
                                if (specs == null)
                                    specs = new Specs();

                                string nodeName = reader.LocalName;

                                if ((spec = factory.GetSpec(nodeName)) == null)
                                    throw new UnknownSpecException(reader.LocalName);

                                if (reader.HasAttributes)
                                {
                                    reader.MoveToFirstAttribute();

                                    string attName = null;
                                    string attVal = null;

                                    do
                                    {
                                        // The local name is used, so a prefixed attribute such as
                                        // a:x reaches the spec as x.
                                        attName = reader.LocalName;
                                        attVal = reader.Value;

                                        spec.SetProperty(attName, attVal);

                                    } while (reader.MoveToNextAttribute());
                                }

                                // Validation runs only after every attribute is set; a spec that
                                // IsValid rejects ends the parse with the element name in the
                                // message.
                                if (!spec.IsValid())
                                    throw new IncompleteSpecException(nodeName);

                                // A self-closing spec leaves skipUntilXamlEnd false, because
                                // XmlTextReader reports no end element for it that could clear the
                                // flag.
                                specs.Add(spec);

                                // "SPEC/" empty spec
                                if (!reader.IsEmptyElement)
                                    skipUntilXamlEnd = true;
                            }

                            else
                            {
                                if (!reader.NamespaceURI.Equals(XAML_XF_NS))
                                    skipUntilXamlEnd = false;

                                // The first tree element becomes the root and creates the
                                // document, named with the fileName passed to Parse.
                                if (currentRootNode == null)
                                {
                                    // Create ms-xaml node,
                                    // Enable "anotherDoc"
                                    anotherDoc = true;

                                    // First node within a xaml document 
                                    // "Root Node" will be initialized including a xaml file 
                                    // object
                                    // ***********************************
                                    currentRootNode = new XamlNode(reader.Name);
                                    resultDocument = new XamlDocument(fileName);
                                    lastRootNode = currentRootNode;

                                    // An empty root is kept in root so that the restore below
                                    // leaves lastRootNode on it.
                                    if (emptyNode = reader.IsEmptyElement)
                                        root = lastRootNode;
                                }
                                else                                     // else "Child Node Addition"
                                {
                                    // Trace for <A><B/><C>t</C></A>: A becomes the root and is
                                    // pushed, giving [A]; B is added to A, its attributes go to B,
                                    // then lastRootNode returns to A with nothing pushed; C is
                                    // added to A and pushed, giving [A, C]; t becomes C.Content;
                                    // </C> pops back to [A] and lastRootNode becomes A.
                                    XamlNode newNode = new XamlNode(reader.Name);

                                    lastRootNode.Children.Add(newNode);

                                    // root remembers the parent, so after the attributes are set
                                    // on the empty child, lastRootNode goes back to the parent.
                                    if (emptyNode = reader.IsEmptyElement)
                                        root = lastRootNode;

                                    lastRootNode = newNode;
                                }

                                // Attributes will get set up in here.
                                // *" <Element Att=1 Att2=2 />"
                                if (reader.HasAttributes)
                                {
                                    reader.MoveToFirstAttribute();

                                    string name = null;
                                    string localName = null;
                                    string value = null;

                                    do
                                    {
                                        name = reader.Name;
                                        localName = reader.LocalName;
                                        value = reader.Value;

                                        // Only on the root element do these special attributes
                                        // become document properties; on other elements they fall
                                        // through to SetAttribute.
                                        if (anotherDoc)
                                        {
                                            if (reader.NamespaceURI.Equals(XAML_NS))
                                            {
                                                if (localName.Equals(XAML_XF_DEST_NS))
                                                    resultDocument.Namespace = value;
                                                else if (localName.Equals(XAML_XF_CLASS))
                                                    resultDocument.Clazz = value;
                                                else if (localName.Equals(XAML_XF_IMPORTS))
                                                    resultDocument.Imports = value;

                                                // In a do-while, continue jumps to the
                                                // MoveToNextAttribute condition, so the loop still
                                                // advances while the attribute is not stored on the
                                                // node; unrecognised local names in this namespace
                                                // are dropped the same way.
                                                continue;
                                            }
                                            else if (reader.NamespaceURI.Equals(MS_DEF_NS))
                                            {
                                                if (localName.Equals(MS_DEF_LANG))
                                                    resultDocument.Language = value;

                                                continue;
                                            }
                                        }

                                        // Namespace declarations (xmlns and xmlns:prefix) are
                                        // skipped; other attributes are stored by local name, so
                                        // p:a and a both reach SetAttribute as a.
                                        if (!name.StartsWith("xmlns"))
                                            lastRootNode.SetAttribute(localName, value);

                                    } while (reader.MoveToNextAttribute());
                                }

                                // *" <Element Att=1 Att2=2 /> ", ifEmptyNode "yes" means don't push the node
                                // because its empty tag :)
                                if (emptyNode)
                                    lastRootNode = root;
                                else
                                    rootNodes.Push(lastRootNode);

                                // Associate the xaml node with "resultTemplate"
                                if (anotherDoc)
                                {
                                    // RootElement is set once, on the first tree element; later
                                    // elements only grow its tree.
                                    resultDocument.RootElement = currentRootNode;
                                    anotherDoc = false;
                                }
                            }
                            break;
                        // Text and CDATA go to one target by priority: snippets while inside Code,
                        // else the open spec, else the current node. Each run replaces Content
                        // instead of appending to it, so with <A>x<B/>y</A> A ends with "y".
                        case XmlNodeType.CDATA:
                        case XmlNodeType.Text:

                            // Code snippet value to add to the document one by one.
                            if (code)
                                currentRootNode.AddSnippet(reader.Value);

                            else if(skipUntilXamlEnd)
                                spec.Content = reader.Value;

                            else
                                lastRootNode.Content = reader.Value;
                            
                            break;

                        // For tree elements the stack is popped and the new top becomes
                        // lastRootNode; after the root's end element the stack is empty and
                        // lastRootNode stays on the root.
                        case XmlNodeType.EndElement:

                            // Code and spec elements were never pushed, so their end elements only
                            // reset the flags; any end element met while either flag is set resets
                            // both without popping.
                            if (code || skipUntilXamlEnd)
                            {
                                code = false;
                                skipUntilXamlEnd = false;
                            }
                            else
                            {
                                // Descending here...
                                rootNodes.Pop();

                                // "Stack" shouldn't exceed...
                                if (rootNodes.Count != 0)
                                    lastRootNode = rootNodes.Peek() as XamlNode;
                            }

                            break;

                        // Attributes are read in the Element case while the reader sits on the
                        // element, so this case does nothing.
                        case XmlNodeType.Attribute:

                            break;
                    }

                } while (reader.Read());

                // Specs are attached only when a document exists; with specs but no tree element
                // they are discarded and null is returned.
                if (specs != null && resultDocument != null) resultDocument.Specifications = specs;
                
                reader.Close();

                return resultDocument;
            }
            catch (XmlException xe)
            {
                // Only XmlException is rewrapped here; exceptions of other types, such as the spec
                // exceptions, propagate unchanged.
                throw new XamlParseException(xe);
            }
            catch (IOException ioe)
            {
                throw new XamlFileException(ioe);
            }
            finally
            {
                // The caller's reader is closed as well, on errors too; Parse(FileInfo) relies on
                // this to release the file.
                if (stream != null) stream.Close();
            }
        }

        /// <summary>
        /// file.OpenText runs before the TextReader overload's try block, so a missing file raises
        /// its IOException unwrapped rather than as XamlFileException; the document is named with
        /// file.Name, which has no directory part.
        /// </summary>
        public XamlDocument Parse(FileInfo file) 
        {
            #region Argumant checking
            if (file == null)
                throw new ArgumentNullException(@"file argument cannot be null");
            #endregion

            return Parse(file.OpenText(), file.Name);
        }
    }
}
