// Stands in for the RapidXml plug-in's RapidXmlParser: holds a parsed XML document (from text or a file) and gives
// its first node.
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

public class RapidXmlParser : IDisposable
{
    private XDocument document;

    public void Load(string xml)
    {
        var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
        using (var reader = XmlReader.Create(new StringReader(xml ?? string.Empty), settings))
        {
            document = XDocument.Load(reader, LoadOptions.PreserveWhitespace);
        }
    }

    // The size hint (in megabytes) sized the native buffer; the file is read whole here.
    public void LoadFile(string path, int sizeInMegabytes)
    {
        Load(File.ReadAllText(path));
    }

    public NodeElement FirstNode(string name = null)
    {
        var root = document?.Root;
        return new NodeElement(root != null && (name == null || NodeElement.NameOf(root) == name) ? root : null);
    }

    public void Dispose()
    {
        document = null;
    }
}
