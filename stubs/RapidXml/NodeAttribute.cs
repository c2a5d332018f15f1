// Stands in for the RapidXml plug-in's NodeAttribute: an attribute of an element (or none, when IsValid is false),
// its qualified name and value, and the attributes after it.
using System.Linq;
using System.Xml.Linq;

public struct NodeAttribute
{
    private readonly XAttribute attribute;

    internal NodeAttribute(XAttribute attribute)
    {
        this.attribute = attribute;
    }

    // The name as written in the document, with its prefix (e.g. "svg:x", "xmlns:draw").
    internal static string NameOf(XAttribute attribute)
    {
        if (attribute.IsNamespaceDeclaration)
        {
            return attribute.Name.Namespace == XNamespace.None ? "xmlns" : "xmlns:" + attribute.Name.LocalName;
        }
        string prefix = attribute.Parent?.GetPrefixOfNamespace(attribute.Name.Namespace);
        return string.IsNullOrEmpty(prefix) ? attribute.Name.LocalName : prefix + ":" + attribute.Name.LocalName;
    }

    public bool IsValid()
    {
        return attribute != null;
    }

    public string GetName()
    {
        return attribute == null ? string.Empty : NameOf(attribute);
    }

    public string GetValue()
    {
        return attribute?.Value ?? string.Empty;
    }

    public NodeAttribute NextAttribute(string name = null)
    {
        var next = attribute?.NextAttribute;
        while (next != null && name != null && NameOf(next) != name)
        {
            next = next.NextAttribute;
        }
        return new NodeAttribute(next);
    }
}
