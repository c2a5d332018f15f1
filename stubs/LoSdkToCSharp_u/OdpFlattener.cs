// Stands in for the SDK's flat ODP of a deck that holds a video or an audio, which LibreOffice stores only as the
// zipped ODP: that package written as one flat ODP (its meta, settings, styles and content in one office:document,
// its pictures as office:binary-data, as LibreOffice writes them), each media frame as the SDK gives it to the parse:
// the media file (kept in the package, or linked) under lobin, its full path on draw:plugin and in nd:mediaPr (base64
// JSON: path_name, is_repeat from the Loop parameter, vol from Mute and VolumeDB), the file's name as the first '|'
// field of svg:desc.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace NativePlugins
{
    internal static class OdpFlattener
    {
        private static readonly XNamespace Office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
        private static readonly XNamespace Style = "urn:oasis:names:tc:opendocument:xmlns:style:1.0";
        private static readonly XNamespace Draw = "urn:oasis:names:tc:opendocument:xmlns:drawing:1.0";
        private static readonly XNamespace Svg = "urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0";
        private static readonly XNamespace XLink = "http://www.w3.org/1999/xlink";
        private static readonly string[] Parts = { "meta", "settings", "scripts", "font-face-decls", "styles", "automatic-styles", "master-styles", "body" };

        public static void Flatten(string odpPath, string fodpPath, string binDir)
        {
            Directory.CreateDirectory(binDir);
            using (ZipArchive package = ZipFile.OpenRead(odpPath))
            {
                var documents = new[] { "meta.xml", "settings.xml", "content.xml", "styles.xml" }
                    .Select(package.GetEntry).Where(e => e != null).Select(e => { using (var s = e.Open()) return XDocument.Load(s); }).ToList();
                XElement content = documents.Single(d => d.Root.Name == Office + "document-content").Root;
                var root = new XElement(Office + "document", content.Attributes(),
                    documents.SelectMany(d => d.Root.Attributes()).Where(a => a.IsNamespaceDeclaration && content.Attribute(a.Name) == null).GroupBy(a => a.Name).Select(g => g.First()),
                    new XAttribute(XNamespace.Xmlns + "nd", FodpSplitter.Nd.NamespaceName),
                    new XAttribute(Office + "mimetype", "application/vnd.oasis.opendocument.presentation"));
                var named = new HashSet<string>();
                foreach (string part in Parts)
                {
                    var parts = documents.Select(d => d.Root.Element(Office + part)).Where(e => e != null).ToList();
                    if (parts.Count > 0)
                    {
                        // The font faces both files declare stand once.
                        root.Add(new XElement(Office + part, parts.SelectMany(p => p.Nodes()).Where(n => !(n is XElement) || (string)((XElement)n).Attribute(Style + "name") == null
                            || named.Add(((XElement)n).Name + "|" + (string)((XElement)n).Attribute(Style + "name") + "|" + (string)((XElement)n).Attribute(Style + "family")))));
                    }
                }
                foreach (XElement linked in root.Descendants().Where(e => e.Name != Draw + "plugin" && e.Attribute(XLink + "href") != null).ToList())
                {
                    ZipArchiveEntry entry = package.GetEntry(Entry(linked.Attribute(XLink + "href").Value));
                    if (entry != null)
                    {
                        linked.Attributes().Where(a => a.Name.Namespace == XLink).Remove();
                        linked.AddFirst(new XElement(Office + "binary-data", System.Convert.ToBase64String(Read(entry))));
                    }
                }
                foreach (XElement plugin in root.Descendants(Draw + "plugin").Where(p => p.Parent.Name == Draw + "frame" && (string)p.Attribute(Draw + "mime-type") == "application/vnd.sun.star.media").ToList())
                {
                    string path = MediaPath(package, plugin.Attribute(XLink + "href").Value, odpPath, binDir);
                    plugin.SetAttributeValue(XLink + "href", path);
                    var mediaPr = new StringBuilder("{\"path_name\":\"" + ParseTask.Escape(path) + "\"");
                    string loop = Param(plugin, "Loop");
                    if (loop != null)
                    {
                        mediaPr.Append(",\"is_repeat\":\"").Append(loop == "true" ? "1" : "0").Append('"');
                    }
                    double volumeDb;
                    if (Param(plugin, "Mute") == "true")
                    {
                        mediaPr.Append(",\"vol\":\"0\"");
                    }
                    else if (double.TryParse(Param(plugin, "VolumeDB"), NumberStyles.Float, CultureInfo.InvariantCulture, out volumeDb))
                    {
                        mediaPr.Append(",\"vol\":\"").Append(Math.Round(100000 * Math.Pow(10, volumeDb / 20))).Append('"');
                    }
                    mediaPr.Append('}');
                    XElement frame = plugin.Parent;
                    frame.SetAttributeValue(FodpSplitter.Nd + "mediaPr", System.Convert.ToBase64String(Encoding.UTF8.GetBytes(mediaPr.ToString())));
                    XElement desc = frame.Element(Svg + "desc");
                    if (desc == null)
                    {
                        frame.Add(new XElement(Svg + "desc", Path.GetFileName(path)));
                    }
                    else
                    {
                        desc.Value = Path.GetFileName(path) + "|" + desc.Value;
                    }
                }
                new XDocument(root).Save(fodpPath);
            }
        }

        /// <summary>
        /// The package entry a link inside the package names ("Pictures/x.png", "./ObjectReplacements/Object 1").
        /// </summary>
        private static string Entry(string href)
        {
            return href.StartsWith("./", StringComparison.Ordinal) ? href.Substring(2) : href;
        }

        private static byte[] Read(ZipArchiveEntry entry)
        {
            using (var stream = entry.Open())
            using (var bytes = new MemoryStream())
            {
                stream.CopyTo(bytes);
                return bytes.ToArray();
            }
        }

        /// <summary>
        /// The media file a frame plays: one kept in the package written under lobin; a linked one where its link
        /// points (a link relative to the package is taken from the folder the package stands in, as ODF reads it).
        /// </summary>
        private static string MediaPath(ZipArchive package, string href, string odpPath, string binDir)
        {
            ZipArchiveEntry entry = package.GetEntry(Entry(href));
            if (entry != null)
            {
                string path = Path.Combine(binDir, entry.Name);
                entry.ExtractToFile(path, true);
                return path;
            }
            Uri uri;
            if (Uri.TryCreate(href, UriKind.Absolute, out uri))
            {
                return uri.IsFile ? uri.LocalPath : href;
            }
            return Path.GetFullPath(Path.Combine(odpPath, Uri.UnescapeDataString(href)));
        }

        private static string Param(XElement plugin, string name)
        {
            return plugin.Elements(Draw + "param").Where(p => (string)p.Attribute(Draw + "name") == name).Select(p => (string)p.Attribute(Draw + "value")).FirstOrDefault();
        }
    }
}
