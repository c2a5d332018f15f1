/*
 * Turns page pictures and notes into a .pptx in two stages. SaveOdp, on a thread-pool thread,
 * builds an ODP zip with WriteOdp. It then hands that path and the caller's JSON message to the LO
 * SDK, whose progress and completion callbacks come back through the two delegate fields. Every
 * outcome ends in Completed, which maps the JSON message to SaveCompeletedEventArgs and raises
 * OnCompletedEvent. The 0.5 progress and early failures are raised from the pool thread, so
 * subscribers can't assume Unity's main thread. Save skips the ODP stage and converts a file that
 * already exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Linq;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// The LibreOffice saver: writes a deck as an ODP presentation (a page a slide, the page's picture over the whole
    /// slide, its notes as the slide's notes) and has the LO SDK convert it to the .pptx the save message names. The
    /// SDK answers with the save message, its code 1 when the file is saved, its message the error otherwise.
    /// </summary>
    public class LOPPTSaver : IPPTSaver
    {
        /// <summary>
        /// The result of one save; error is empty whenever result is true.
        /// </summary>
        public class SaveCompeletedEventArgs
        {
            public string fileId;
            public string savePath;
            public string error;
            public bool isBackUp;
            public bool result;
        }

        public event Action<SaveCompeletedEventArgs> OnCompletedEvent;
        public event Action<float> OnProgressChangedEvent;

        /// <summary>16:9 slides, as the editor's page pictures are taken.</summary>
        private const string SlideWidth = "28cm";
        private const string SlideHeight = "15.75cm";

        private readonly string _productName;
        // Kept referenced while the SDK may call back.
        private readonly LoSdkApi.SaveProgressDelegate _progressCallback;
        private readonly LoSdkApi.SaveCompletedDelegate _completedCallback;

        public LOPPTSaver(string productName)
        {
            _productName = productName;
            // Each delegate is created once, so Save and SaveOdp give the SDK the same instances
            // the fields hold.
            _progressCallback = OnSaveProgress;
            _completedCallback = OnSaveCompleted;
        }

        /// <summary>Converts the deck file at data to .pptx (the SDK's save of a file it was given).</summary>
        public void Save(string data)
        {
            LoSdkApi.SaveAsPPTX(data, _progressCallback, _completedCallback);
        }

        public void SaveOdp(PPTParseModule.SaveInfo saveInfo)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                // The request message is parsed first, so a failure to write the ODP can still
                // report the request's fileId and output.
                JObject message = JObject.Parse(saveInfo.saveCallBackMessage);
                try
                {
                    WriteOdp(saveInfo.odpFilePath, saveInfo.imagePathList, saveInfo.notesContent);
                }
                catch (Exception e)
                {
                    Completed(message, false, e.Message);
                    return;
                }
                // The halfway mark once the ODP exists; the SDK's own progress reports then follow
                // on the same 0..1 scale.
                OnProgressChangedEvent?.Invoke(0.5f);
                // A false return means the SDK didn't take the job and no callback is expected, so
                // the failure is reported here.
                if (!LoSdkApi.SaveAsPPTXNew(saveInfo.odpFilePath, saveInfo.saveCallBackMessage, _progressCallback, _completedCallback))
                {
                    Completed(message, false, "the LO SDK did not take the save");
                }
            });
        }

        private void OnSaveProgress(int progress)
        {
            // The SDK reports percent: 40 becomes 0.4.
            OnProgressChangedEvent?.Invoke(progress / 100f);
        }

        private void OnSaveCompleted(ref string msg)
        {
            try
            {
                JObject message = JObject.Parse(msg);
                // A missing code or any code other than 1 counts as failure, with the JSON's
                // message as the error text.
                Completed(message, (int?)message["code"] == 1, (string)message["message"]);
            }
            catch (Exception e)
            {
                // When msg isn't valid JSON the error is only logged, and OnCompletedEvent is not
                // raised for that save.
                PLog.LogErrorFormat("## Uni Error ## Cls:LOPPTSaver Func:OnSaveCompleted Msg:{0} Info:{1}", msg, e.Message);
            }
        }

        private void Completed(JObject message, bool result, string error)
        {
            // fileId and output come from whichever message is passed in; isBackUp is false when
            // absent.
            OnCompletedEvent?.Invoke(new SaveCompeletedEventArgs
            {
                fileId = (string)message["fileId"],
                savePath = (string)message["output"],
                isBackUp = (bool?)message["isBackUp"] ?? false,
                result = result,
                error = result ? string.Empty : error
            });
        }

        /// <summary>An ODP presentation (zipped ODF) of the pictures, one a slide, with their notes.</summary>
        private void WriteOdp(string odpPath, List<string> images, List<string> notes)
        {
            // Creates the parent folder first; a bare file name has none to create.
            string dir = Path.GetDirectoryName(odpPath);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            var pages = new StringBuilder();
            var manifest = new StringBuilder();
            var pictures = new List<KeyValuePair<string, string>>();
            // One page per image entry, so page i pairs with notes[i].
            for (int i = 0; i < images.Count; i++)
            {
                string picture = string.Empty;
                // A missing or empty image path still yields an empty page, which keeps pages
                // aligned with the notes.
                if (!string.IsNullOrEmpty(images[i]) && File.Exists(images[i]))
                {
                    // Picture names are zero-based and page names one-based: the third image is
                    // stored as Pictures/page2.png on page "page3".
                    picture = string.Format("Pictures/page{0}{1}", i, Path.GetExtension(images[i]));
                    pictures.Add(new KeyValuePair<string, string>(picture, images[i]));
                    manifest.AppendFormat("<manifest:file-entry manifest:full-path=\"{0}\" manifest:media-type=\"image/png\"/>", picture);
                }
                pages.AppendFormat("<draw:page draw:name=\"page{0}\" draw:master-page-name=\"Default\">", i + 1);
                if (picture.Length > 0)
                {
                    // The frame sits at the origin with the slide's full size, the same size the
                    // page layout declares.
                    pages.AppendFormat("<draw:frame svg:x=\"0cm\" svg:y=\"0cm\" svg:width=\"{0}\" svg:height=\"{1}\"><draw:image xlink:href=\"{2}\" xlink:type=\"simple\" xlink:show=\"embed\" xlink:actuate=\"onLoad\"/></draw:frame>",
                        SlideWidth, SlideHeight, picture);
                }
                // A null notes list or one shorter than the images simply leaves later pages
                // without notes.
                string note = notes != null && i < notes.Count ? notes[i] : null;
                if (!string.IsNullOrEmpty(note))
                {
                    pages.Append("<presentation:notes><draw:frame presentation:class=\"notes\" svg:x=\"2cm\" svg:y=\"14cm\" svg:width=\"17cm\" svg:height=\"12cm\"><draw:text-box>");
                    // Each line becomes its own paragraph; CRLF is normalised first so no stray \r
                    // remains, and Escape replaces XML-special characters.
                    foreach (string line in note.Replace("\r\n", "\n").Split('\n'))
                    {
                        pages.Append("<text:p>").Append(SecurityElement.Escape(line)).Append("</text:p>");
                    }
                    pages.Append("</draw:text-box></draw:frame></presentation:notes>");
                }
                pages.Append("</draw:page>");
            }

            const string ns = "xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" xmlns:style=\"urn:oasis:names:tc:opendocument:xmlns:style:1.0\" " +
                "xmlns:draw=\"urn:oasis:names:tc:opendocument:xmlns:drawing:1.0\" xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\" " +
                "xmlns:presentation=\"urn:oasis:names:tc:opendocument:xmlns:presentation:1.0\" xmlns:svg=\"urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0\" " +
                "xmlns:fo=\"urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" office:version=\"1.3\"";
            // The page layout has zero margins and the slide size, and the master page "Default"
            // uses it; every draw:page names that master.
            string styles = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><office:document-styles " + ns + "><office:styles/><office:automatic-styles>" +
                "<style:page-layout style:name=\"pl\"><style:page-layout-properties fo:margin-top=\"0cm\" fo:margin-bottom=\"0cm\" fo:margin-left=\"0cm\" " +
                "fo:margin-right=\"0cm\" fo:page-width=\"" + SlideWidth + "\" fo:page-height=\"" + SlideHeight + "\"/></style:page-layout></office:automatic-styles>" +
                "<office:master-styles><style:master-page style:name=\"Default\" style:page-layout-name=\"pl\"/></office:master-styles></office:document-styles>";
            string content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><office:document-content " + ns + "><office:body><office:presentation>" +
                pages + "</office:presentation></office:body></office:document-content>";
            // The manifest lists the package root, the two XML parts and each embedded picture.
            string manifestXml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><manifest:manifest xmlns:manifest=\"urn:oasis:names:tc:opendocument:xmlns:manifest:1.0\" manifest:version=\"1.3\">" +
                "<manifest:file-entry manifest:full-path=\"/\" manifest:media-type=\"application/vnd.oasis.opendocument.presentation\"/>" +
                "<manifest:file-entry manifest:full-path=\"content.xml\" manifest:media-type=\"text/xml\"/>" +
                "<manifest:file-entry manifest:full-path=\"styles.xml\" manifest:media-type=\"text/xml\"/>" + manifest + "</manifest:manifest>";

            // File.Create replaces any existing file, and turning Zip64 off writes every entry
            // with plain zip headers.
            using (var zip = new ZipOutputStream(File.Create(odpPath)) { UseZip64 = UseZip64.Off })
            {
                // The mimetype entry comes first and is stored, as ODF requires.
                byte[] mimetype = Encoding.ASCII.GetBytes("application/vnd.oasis.opendocument.presentation");
                zip.PutNextEntry(new ZipEntry("mimetype") { CompressionMethod = CompressionMethod.Stored });
                zip.Write(mimetype, 0, mimetype.Length);
                // The remaining entries use Add's default compression; pictures are read whole
                // into memory before they are written.
                Add(zip, "content.xml", Encoding.UTF8.GetBytes(content));
                Add(zip, "styles.xml", Encoding.UTF8.GetBytes(styles));
                Add(zip, "META-INF/manifest.xml", Encoding.UTF8.GetBytes(manifestXml));
                foreach (var picture in pictures)
                {
                    Add(zip, picture.Key, File.ReadAllBytes(picture.Value));
                }
            }
        }

        private static void Add(ZipOutputStream zip, string name, byte[] data)
        {
            zip.PutNextEntry(new ZipEntry(name));
            zip.Write(data, 0, data.Length);
        }
    }
}
