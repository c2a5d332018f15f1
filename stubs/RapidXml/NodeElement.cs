// Stands in for the RapidXml plug-in's NodeElement: a node of the document (or none, when IsValid is false): an
// element with its qualified name, text value, attributes and the nodes around it, or, as RapidXml keeps text as data
// nodes among an element's children, a text node ("#text") whose value is its text (text that is only whitespace
// between elements is not kept, as RapidXml keeps none).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

public struct NodeElement
{
    private readonly XNode node;

    internal NodeElement(XNode node)
    {
        this.node = node;
    }

    private XElement element
    {
        get { return node as XElement; }
    }

    // The name as written in the document, with its prefix (e.g. "draw:page").
    internal static string NameOf(XElement element)
    {
        string prefix = element.GetPrefixOfNamespace(element.Name.Namespace);
        return string.IsNullOrEmpty(prefix) ? element.Name.LocalName : prefix + ":" + element.Name.LocalName;
    }

    private static bool IsKept(XNode node)
    {
        return node is XElement || (node is XText && !string.IsNullOrWhiteSpace(((XText)node).Value));
    }

    private static XNode First(IEnumerable<XNode> nodes, string name)
    {
        return nodes.FirstOrDefault(n => name == null ? IsKept(n) : n is XElement && NameOf((XElement)n) == name);
    }

    public bool IsValid()
    {
        return node != null;
    }

    public string GetName()
    {
        return node == null ? string.Empty : element == null ? "#text" : NameOf(element);
    }

    // The text the element starts with, as RapidXml gives an element's value; a text node's text.
    public string GetValue()
    {
        if (node is XText)
        {
            return ((XText)node).Value;
        }
        return element?.Nodes().OfType<XText>().FirstOrDefault()?.Value ?? string.Empty;
    }

    public NodeElement FirstNode(string name = null)
    {
        return new NodeElement(element == null ? null : First(element.Nodes(), name));
    }

    public NodeElement NextSibling(string name = null)
    {
        return new NodeElement(node == null || node.Parent == null ? null : First(node.NodesAfterSelf(), name));
    }

    public int GetChildNodeCount()
    {
        return element == null ? 0 : element.Nodes().Count(IsKept);
    }

    public int GetAttributeCount()
    {
        return element == null ? 0 : element.Attributes().Count();
    }

    public NodeAttribute FirstAttribute(string name = null)
    {
        return new NodeAttribute(element?.Attributes().FirstOrDefault(a => name == null || NodeAttribute.NameOf(a) == name));
    }

    public bool HasAttribute(string name)
    {
        return FirstAttribute(name).IsValid();
    }

    public string Attribute(string name)
    {
        var attribute = FirstAttribute(name);
        return attribute.IsValid() ? attribute.GetValue() : null;
    }

    public string AttributeString(string name)
    {
        return Attribute(name) ?? string.Empty;
    }

    public int AttributeInt(string name)
    {
        int.TryParse(Attribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
        return value;
    }

    public float AttributeFloat(string name)
    {
        float.TryParse(Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out float value);
        return value;
    }

    public double AttributeDouble(string name)
    {
        double.TryParse(Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
        return value;
    }

    public bool AttributeBool(string name)
    {
        string value = Attribute(name);
        return value == "1" || string.Equals(value, "true", System.StringComparison.OrdinalIgnoreCase);
    }
}
