// A small working replacement for the AngleSharp.XPath package, which the package registry
// doesn't serve. It is written from the callers in src/, not from the real library: the two
// extension methods they call, evaluated by System.Xml.XPath over a navigator on the AngleSharp
// tree. The node the method is called on is the XPath's root, so "/div[1]" is that node's first
// div child and "//p" finds p elements below it.

using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using AngleSharp.Dom;

namespace AngleSharp.XPath
{
    public static class XPathExtensions
    {
        /// <summary>The first node the XPath selects below this node, or null.</summary>
        public static INode SelectSingleNode(this INode node, string xpath, bool ignoreNamespaces)
        {
            XPathNodeIterator it = new AngleNavigator(node, ignoreNamespaces).Select(xpath);
            return it.MoveNext() ? ((AngleNavigator)it.Current).Node : null;
        }

        /// <summary>Every node the XPath selects below this node, in document order.</summary>
        public static List<INode> SelectNodes(this INode node, string xpath, bool ignoreNamespaces)
        {
            List<INode> result = new List<INode>();
            XPathNodeIterator it = new AngleNavigator(node, ignoreNamespaces).Select(xpath);
            while (it.MoveNext())
            {
                result.Add(((AngleNavigator)it.Current).Node);
            }
            return result;
        }
    }

    /// <summary>An XPathNavigator over AngleSharp nodes: elements, attributes, text and comments.</summary>
    internal sealed class AngleNavigator : XPathNavigator
    {
        private readonly INode root;
        private readonly bool ignoreNamespaces;
        private readonly XmlNameTable nameTable;
        private INode current;
        private int attribute = -1;

        public AngleNavigator(INode root, bool ignoreNamespaces)
            : this(root, ignoreNamespaces, new NameTable())
        {
        }

        private AngleNavigator(INode root, bool ignoreNamespaces, XmlNameTable nameTable)
        {
            this.root = root;
            this.ignoreNamespaces = ignoreNamespaces;
            this.nameTable = nameTable;
            current = root;
        }

        /// <summary>The AngleSharp node here: the attribute when on one, else the node.</summary>
        public INode Node => attribute >= 0 ? Attr : current;

        private IAttr Attr => ((IElement)current).Attributes[attribute];

        // The element here, or null on the root and on other kinds of node.
        private IElement Element => current != root ? current as IElement : null;

        public override XPathNodeType NodeType
        {
            get
            {
                if (attribute >= 0)
                {
                    return XPathNodeType.Attribute;
                }
                if (current == root)
                {
                    return XPathNodeType.Root;
                }
                switch (current.NodeType)
                {
                    case AngleSharp.Dom.NodeType.Element: return XPathNodeType.Element;
                    case AngleSharp.Dom.NodeType.Comment: return XPathNodeType.Comment;
                    case AngleSharp.Dom.NodeType.ProcessingInstruction: return XPathNodeType.ProcessingInstruction;
                    default: return XPathNodeType.Text;
                }
            }
        }

        public override string LocalName
        {
            get
            {
                if (attribute >= 0)
                {
                    return nameTable.Add(Attr.LocalName);
                }
                if (Element != null)
                {
                    return nameTable.Add(Element.LocalName);
                }
                return current != root && current is IProcessingInstruction pi ? nameTable.Add(pi.Target) : string.Empty;
            }
        }

        // With ignoreNamespaces, names carry no prefix and no namespace, so "div" matches HTML's div.
        public override string Prefix => nameTable.Add((ignoreNamespaces ? null : attribute >= 0 ? Attr.Prefix : Element?.Prefix) ?? string.Empty);

        public override string NamespaceURI => nameTable.Add((ignoreNamespaces ? null : attribute >= 0 ? Attr.NamespaceUri : Element?.NamespaceUri) ?? string.Empty);

        public override string Name => Prefix.Length > 0 ? nameTable.Add(Prefix + ":" + LocalName) : LocalName;

        public override string Value
        {
            get
            {
                if (attribute >= 0)
                {
                    return Attr.Value ?? string.Empty;
                }
                if (current is IDocument document)
                {
                    return document.DocumentElement?.TextContent ?? string.Empty;
                }
                return current.TextContent ?? string.Empty;
            }
        }

        public override XmlNameTable NameTable => nameTable;

        public override string BaseURI => string.Empty;

        public override bool IsEmptyElement => attribute < 0 && current is IElement && !current.HasChildNodes;

        public override XPathNavigator Clone()
        {
            return new AngleNavigator(root, ignoreNamespaces, nameTable) { current = current, attribute = attribute };
        }

        public override bool IsSamePosition(XPathNavigator other)
        {
            return other is AngleNavigator nav && nav.root == root && nav.current == current && nav.attribute == attribute;
        }

        public override bool MoveTo(XPathNavigator other)
        {
            if (other is AngleNavigator nav && nav.root == root)
            {
                current = nav.current;
                attribute = nav.attribute;
                return true;
            }
            return false;
        }

        public override bool MoveToFirstAttribute()
        {
            return attribute < 0 && MoveToAttributeFrom(0);
        }

        public override bool MoveToNextAttribute()
        {
            return attribute >= 0 && MoveToAttributeFrom(attribute + 1);
        }

        private bool MoveToAttributeFrom(int index)
        {
            IElement element = Element;
            if (element == null)
            {
                return false;
            }
            for (int i = index; i < element.Attributes.Length; i++)
            {
                string name = element.Attributes[i].Name;
                if (name != "xmlns" && !name.StartsWith("xmlns:"))
                {
                    attribute = i;
                    return true;
                }
            }
            return false;
        }

        public override bool MoveToFirstChild()
        {
            if (attribute >= 0)
            {
                return false;
            }
            return MoveToSibling(current.ChildNodes, 0, 1);
        }

        public override bool MoveToNext()
        {
            return MoveToSibling(1);
        }

        public override bool MoveToPrevious()
        {
            return MoveToSibling(-1);
        }

        private bool MoveToSibling(int step)
        {
            if (attribute >= 0 || current == root || current.Parent == null)
            {
                return false;
            }
            INodeList siblings = current.Parent.ChildNodes;
            return MoveToSibling(siblings, IndexOf(siblings, current) + step, step);
        }

        /// <summary>Moves to the first node from index on (stepping by step) that XPath sees.</summary>
        private bool MoveToSibling(INodeList nodes, int index, int step)
        {
            for (int i = index; i >= 0 && i < nodes.Length; i += step)
            {
                switch (nodes[i].NodeType)
                {
                    case AngleSharp.Dom.NodeType.Element:
                    case AngleSharp.Dom.NodeType.Text:
                    case AngleSharp.Dom.NodeType.CharacterData:
                    case AngleSharp.Dom.NodeType.Comment:
                    case AngleSharp.Dom.NodeType.ProcessingInstruction:
                        current = nodes[i];
                        return true;
                }
            }
            return false;
        }

        private static int IndexOf(INodeList nodes, INode node)
        {
            for (int i = 0; i < nodes.Length; i++)
            {
                if (nodes[i] == node)
                {
                    return i;
                }
            }
            return -1;
        }

        public override bool MoveToParent()
        {
            if (attribute >= 0)
            {
                attribute = -1;
                return true;
            }
            // Climbing stops at the node the method was called on, whereas AngleSharp.XPath's
            // navigator can move up to the owner document.
            if (current == root || current.Parent == null)
            {
                return false;
            }
            current = current.Parent;
            return true;
        }

        /// <summary>
        /// The root here is the node the method was called on, so absolute paths stay inside it;
        /// AngleSharp.XPath roots its navigator at the node's owner document instead.
        /// </summary>
        public override void MoveToRoot()
        {
            current = root;
            attribute = -1;
        }

        public override bool MoveToFirstNamespace(XPathNamespaceScope namespaceScope)
        {
            return false;
        }

        public override bool MoveToNextNamespace(XPathNamespaceScope namespaceScope)
        {
            return false;
        }

        /// <summary>
        /// This returns false, so XPath's id() selects nothing here, whereas AngleSharp.XPath looks
        /// the id up in the document.
        /// </summary>
        public override bool MoveToId(string id)
        {
            return false;
        }
    }
}
