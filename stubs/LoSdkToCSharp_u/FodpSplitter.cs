// Stands in for the SDK's page split: the flat ODP LibreOffice wrote, its embedded pictures and objects
// (office:binary-data) written out as files under the SDK's lobin folder and named there, then one flat ODP file a
// page (the whole document with that draw:page alone in the presentation), each page with the editor's data the
// save kept in the .pptx (entry nd/e3d<page>) as its nd:e3d, its custom shapes' geometry resolved (EnhancedGeometry).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace NativePlugins
{
    internal class FodpSplitter
    {
        private static readonly XNamespace Office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
        private static readonly XNamespace Draw = "urn:oasis:names:tc:opendocument:xmlns:drawing:1.0";

        internal static readonly XNamespace Nd = "urn:lo3d:nd";

        private readonly XDocument _document;

        public FodpSplitter(string fodpPath, string binDir, string deckPath)
        {
            _document = XDocument.Load(fodpPath);
            _document.Root.SetAttributeValue(XNamespace.Xmlns + "nd", Nd.NamespaceName);
            EnhancedGeometry.ResolveAll(_document, Nd);
            using (var deck = File.OpenRead(deckPath))
            {
                if (deck.ReadByte() == 'P' && deck.ReadByte() == 'K')
                {
                    deck.Position = 0;
                    var zip = new ZipArchive(deck, ZipArchiveMode.Read);
                    var pages = Presentation.Elements(Draw + "page").ToList();
                    for (int i = 0; i < pages.Count; i++)
                    {
                        ZipArchiveEntry entry = zip.GetEntry("nd/e3d" + i);
                        if (entry != null)
                        {
                            pages[i].SetAttributeValue(Nd + "e3d", new StreamReader(entry.Open()).ReadToEnd());
                        }
                    }
                }
            }
            Directory.CreateDirectory(binDir);
            int count = 0;
            foreach (XElement binary in _document.Descendants(Office + "binary-data"))
            {
                byte[] data = System.Convert.FromBase64String(binary.Value);
                string name = "res" + (count++) + Extension(data);
                File.WriteAllBytes(Path.Combine(binDir, name), data);
                binary.Value = name;
            }
        }

        private XElement Presentation
        {
            get { return _document.Root.Element(Office + "body").Element(Office + "presentation"); }
        }

        public int PageCount
        {
            get { return Presentation.Elements(Draw + "page").Count(); }
        }

        public void WritePage(int index, string path)
        {
            var page = new XDocument(_document);
            var pages = page.Root.Element(Office + "body").Element(Office + "presentation").Elements(Draw + "page").ToList();
            for (int i = 0; i < pages.Count; i++)
            {
                if (i != index)
                {
                    pages[i].Remove();
                }
            }
            page.Save(path);
        }

        private static string Extension(byte[] data)
        {
            if (data.Length > 3 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                return ".png";
            }
            if (data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8)
            {
                return ".jpg";
            }
            if (data.Length > 2 && data[0] == 'G' && data[1] == 'I' && data[2] == 'F')
            {
                return ".gif";
            }
            if (data.Length > 3 && data[0] == 0xD7 && data[1] == 0xCD && data[2] == 0xC6 && data[3] == 0x9A)
            {
                return ".wmf";
            }
            if (data.Length > 43 && data[40] == ' ' && data[41] == 'E' && data[42] == 'M' && data[43] == 'F')
            {
                return ".emf";
            }
            if (data.Length > 5 && System.Text.Encoding.ASCII.GetString(data, 0, 6) == "VCLMTF")
            {
                return ".svm";
            }
            return ".bin";
        }
    }
}
