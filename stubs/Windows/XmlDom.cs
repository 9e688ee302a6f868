// Stand-in for the WinRT XML DOM (Windows.Data.Xml.Dom), which exists only on Windows: the members SLTool calls, over System.Xml.
namespace Windows.Data.Xml.Dom
{
    public interface IXmlNode
    {
        IXmlNode AppendChild(IXmlNode newChild);
        XmlNamedNodeMap Attributes { get; }
        object NodeValue { get; set; }
    }

    internal class XmlNode : IXmlNode
    {
        internal readonly System.Xml.XmlNode Node;

        internal XmlNode(System.Xml.XmlNode node)
        {
            Node = node;
        }

        public IXmlNode AppendChild(IXmlNode newChild)
        {
            return new XmlNode(Node.AppendChild(((XmlNode)newChild).Node));
        }

        public XmlNamedNodeMap Attributes
        {
            get { return new XmlNamedNodeMap(Node.Attributes); }
        }

        public object NodeValue
        {
            get { return Node.Value; }
            set { Node.Value = (string)value; }
        }
    }

    public class XmlNamedNodeMap
    {
        private readonly System.Xml.XmlAttributeCollection attributes;

        internal XmlNamedNodeMap(System.Xml.XmlAttributeCollection attributes)
        {
            this.attributes = attributes;
        }

        public IXmlNode GetNamedItem(string name)
        {
            System.Xml.XmlNode node = attributes.GetNamedItem(name);
            return (node == null) ? null : new XmlNode(node);
        }
    }

    public class XmlNodeList
    {
        private readonly System.Xml.XmlNodeList nodes;

        internal XmlNodeList(System.Xml.XmlNodeList nodes)
        {
            this.nodes = nodes;
        }

        public int Count
        {
            get { return nodes.Count; }
        }

        public IXmlNode this[int index]
        {
            get { return new XmlNode(nodes[index]); }
        }
    }

    public class XmlDocument
    {
        private readonly System.Xml.XmlDocument document = new System.Xml.XmlDocument();

        /// <summary>
        /// LoadXml and GetXml are internal in this stub, while the WinRT XmlDocument exposes both
        /// publicly; the parsing follows System.Xml's rules.
        /// </summary>
        internal void LoadXml(string xml)
        {
            document.LoadXml(xml);
        }

        internal string GetXml()
        {
            return document.OuterXml;
        }

        public XmlNodeList GetElementsByTagName(string tagName)
        {
            return new XmlNodeList(document.GetElementsByTagName(tagName));
        }

        public IXmlNode CreateTextNode(string data)
        {
            return new XmlNode(document.CreateTextNode(data));
        }
    }
}
