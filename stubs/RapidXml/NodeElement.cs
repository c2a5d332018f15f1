// Stands in for the RapidXml plug-in's NodeElement: an element of the document (or none, when IsValid is false), its
// qualified name, text value, attributes and the elements around it.
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

public struct NodeElement
{
    private readonly XElement element;

    internal NodeElement(XElement element)
    {
        this.element = element;
    }

    // The name as written in the document, with its prefix (e.g. "draw:page").
    internal static string NameOf(XElement element)
    {
        string prefix = element.GetPrefixOfNamespace(element.Name.Namespace);
        return string.IsNullOrEmpty(prefix) ? element.Name.LocalName : prefix + ":" + element.Name.LocalName;
    }

    public bool IsValid()
    {
        return element != null;
    }

    public string GetName()
    {
        return element == null ? string.Empty : NameOf(element);
    }

    // The text the element starts with, as RapidXml gives an element's value.
    public string GetValue()
    {
        return element?.Nodes().OfType<XText>().FirstOrDefault()?.Value ?? string.Empty;
    }

    public NodeElement FirstNode(string name = null)
    {
        return new NodeElement(element?.Elements().FirstOrDefault(e => name == null || NameOf(e) == name));
    }

    public NodeElement NextSibling(string name = null)
    {
        return new NodeElement(element?.ElementsAfterSelf().FirstOrDefault(e => name == null || NameOf(e) == name));
    }

    public int GetChildNodeCount()
    {
        return element == null ? 0 : element.Elements().Count();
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
