/*
 * Checks the slide-deck import and its rendering. ImportedDeck writes a two-page flat ODP, has
 * soffice convert it to PPTX, then imports that with LOPPTParser and an LOParseClient whose events
 * collect the page count, each parsed page and the end result. One shared instance is built on
 * first use and reused by the tests, which compare page items in points (1 cm = 72 / 2.54 pt) with
 * the source. Two tests reuse its parser for a missing file and a non-deck file, resetting Done
 * and reading Completed, so the first import's result is kept apart in Imported. One test drives
 * an LOParseClient alone with a hand-built page FODP.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PriviZo.PPTParse;
using PriviZo.PPTParseRender;
using UnityEngine;
using Xunit;

namespace Tests.PPTParse
{
    /// <summary>
    /// A two-page deck made by LibreOffice from a small flat ODP, imported once as LOParseManager sets the import up
    /// (LOPPTParser with LOParseClient and LOFileCreator, as PPTParseModule starts it; the process-wide module is left to the
    /// editor, which the program's tests start later): the pages it reports.
    /// </summary>
    public class ImportedDeck
    {
        /// <summary>
        /// Namespace declarations for the root office:document element, so the office, style, text,
        /// draw, fo and svg prefixes in the flat ODP below resolve.
        /// </summary>
        private const string Ns = "xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" xmlns:style=\"urn:oasis:names:tc:opendocument:xmlns:style:1.0\" xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\" xmlns:draw=\"urn:oasis:names:tc:opendocument:xmlns:drawing:1.0\" xmlns:fo=\"urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0\" xmlns:svg=\"urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0\"";
        /// <summary>
        /// Base64 image bytes placed in office:binary-data of the second page's image frame, giving
        /// that page one picture besides any background.
        /// </summary>
        private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEUlEQVR4nGP4v4ABjhiI4wAAsqIZ8ae7AAkAAAAASUVORK5CYII=";

        private static ImportedDeck _deck;

        public static ImportedDeck Instance
        {
            // Built on first use and shared by every test that reads it, so soffice and the import
            // run once per process; the assignment takes no lock, and the assembly runs tests one
            // at a time.
            get { return _deck ?? (_deck = new ImportedDeck()); }
        }

        /// <summary>
        /// A fresh directory per process holds the source deck, the converted PPTX, the parser's
        /// working folders and the files tests add later, such as missing.pptx and notes.pptx.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "pptparse-" + Guid.NewGuid().ToString("N"));
        public readonly LOPPTParser Parser;
        public readonly List<ParsePageCompeletedEventArgs> Pages = new List<ParsePageCompeletedEventArgs>();
        public GetPageNumArgs PageNum;
        /// <summary>
        /// Set by each parse's completion, including later ones the tests start, so it holds the
        /// most recent result.
        /// </summary>
        public ParseCompeletedEventArgs Completed;
        /// <summary>
        /// The constructor's import result alone, kept because later parses overwrite Completed.
        /// </summary>
        public readonly ParseCompeletedEventArgs Imported;
        /// <summary>
        /// Set when a parse completes; a test that reuses the parser resets it first.
        /// </summary>
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        private ImportedDeck()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "PPTEditor"));
            // The page is 25.4 × 19.05 cm, i.e. 720 × 540 pt; page one has a text frame at 2 cm, 1
            // cm and a rectangle at 3 cm, 5 cm, 8 × 4 cm filled by gradient g1 (#ff0000 to
            // #0000ff) with a 0.1 cm #00ff00 solid stroke; page two has an image frame at 4 cm, 4
            // cm.
            File.WriteAllText(Path.Combine(Dir, "deck.fodp"), "<?xml version=\"1.0\"?><office:document " + Ns + " office:mimetype=\"application/vnd.oasis.opendocument.presentation\">" +
                "<office:styles><draw:gradient draw:name=\"g1\" draw:style=\"linear\" draw:start-color=\"#ff0000\" draw:end-color=\"#0000ff\" draw:angle=\"0\"/></office:styles>" +
                "<office:automatic-styles><style:page-layout style:name=\"pm1\"><style:page-layout-properties fo:page-width=\"25.4cm\" fo:page-height=\"19.05cm\"/></style:page-layout>" +
                "<style:style style:name=\"gr1\" style:family=\"graphic\"><style:graphic-properties draw:fill=\"gradient\" draw:fill-gradient-name=\"g1\" draw:stroke=\"solid\" svg:stroke-width=\"0.1cm\" svg:stroke-color=\"#00ff00\"/></style:style></office:automatic-styles>" +
                "<office:master-styles><style:master-page style:name=\"Default\" style:page-layout-name=\"pm1\"/></office:master-styles><office:body><office:presentation>" +
                "<draw:page draw:master-page-name=\"Default\"><draw:frame svg:x=\"2cm\" svg:y=\"1cm\" svg:width=\"10cm\" svg:height=\"2cm\"><draw:text-box><text:p>Hello deck</text:p></draw:text-box></draw:frame>" +
                "<draw:custom-shape draw:style-name=\"gr1\" svg:x=\"3cm\" svg:y=\"5cm\" svg:width=\"8cm\" svg:height=\"4cm\"><draw:enhanced-geometry svg:viewBox=\"0 0 21600 21600\" draw:type=\"rectangle\" draw:enhanced-path=\"M 0 0 L 21600 0 21600 21600 0 21600 0 0 Z N\"/></draw:custom-shape></draw:page>" +
                "<draw:page draw:master-page-name=\"Default\"><draw:frame svg:x=\"4cm\" svg:y=\"4cm\" svg:width=\"2cm\" svg:height=\"2cm\"><draw:image><office:binary-data>" + Png + "</office:binary-data></draw:image></draw:frame></draw:page>" +
                "</office:presentation></office:body></office:document>");
            // soffice writes deck.pptx into Dir, named after deck.fodp; -env:UserInstallation
            // gives it a profile folder inside Dir rather than the user's own.
            var convert = Process.Start(new ProcessStartInfo("soffice", "--headless --norestore -env:UserInstallation=file://" + Dir + "/profile --convert-to pptx --outdir " + Dir + " " + Dir + "/deck.fodp") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // The parse below reads deck.pptx, so the conversion has to finish first; no timeout
            // is set.
            convert.WaitForExit();
            // The profile folder is removed once soffice has exited; nothing after this uses it.
            Directory.Delete(Path.Combine(Dir, "profile"), true);

            // Every path handed to the parser, in its JSON settings and as folders, lies under
            // Dir.
            Parser = new LOPPTParser("{\"log_path\":\"" + Dir + "/Log/\",\"cache_dir\":\"" + Dir + "/lo_cache/\"}", Path.Combine(Dir, "PPTEditor"), Path.Combine(Dir, "Temp"), Path.Combine(Dir, "pp"), Path.Combine(Dir, "Log"));
            var client = new LOParseClient(Path.Combine(Dir, "PPTEditor"), Path.Combine(Dir, "Temp"), null);
            client.OnGetPageNumEvent += (s, e) => PageNum = e;
            // Adds are made under a lock on the list itself, so page events raised concurrently do
            // not interleave on it.
            client.OnParsePageCompletedEvent += (s, e) => { lock (Pages) Pages.Add(e); };
            // Completed is stored before Done is set, so a thread woken by Done reads this result.
            client.OnParseCompletedEvent += (s, e) => { Completed = e; Done.Set(); };
            Parser.FileCreator = new LOFileCreator();
            Parser.ParseClient = client;
            // Initialize runs once FileCreator and ParseClient are attached; ParseStart then
            // imports deck.pptx with page index -1, the value every test here passes.
            Parser.Initialize();
            Parser.ParseStart(Path.Combine(Dir, "deck.pptx"), -1);
            // Waits up to three minutes; on timeout Completed is still null, so Imported is null
            // and the first test's read of its Result throws.
            Done.WaitOne(TimeSpan.FromMinutes(3));
            Imported = Completed;
        }

        public SlidePageData Page(int index)
        {
            // Single throws if no page, or more than one, was reported with this index.
            return Pages.Single(p => p.PageIndex == index).SlidePageData;
        }
    }

    public class PPTParseTests
    {
        private static List<LOSlideShapeData> Shapes(SlidePageData page)
        {
            // Presentation notes derive from LOSlideShapeData and are dropped, leaving the shapes
            // in pageItemList order: on page one the text frame, then the rectangle.
            return page.pageItemList.OfType<LOSlideShapeData>().Where(i => !(i is LOSlidePresentationNoteData)).ToList();
        }

        [Fact]
        public void APptxIsImportedPageByPageWithItsItemsPlacesTextFillAndLine()
        {
            ImportedDeck deck = ImportedDeck.Instance;
            Assert.True(deck.Imported.Result, deck.Imported.ResultDesc);
            // The count comes from the client's page-count event; the source has two draw:page
            // elements.
            Assert.Equal(2, deck.PageNum.PageNum);
            // 25.4 cm / 2.54 × 72 = 720 pt; a precision of 0 compares after rounding to whole
            // numbers.
            Assert.Equal(720f, deck.Page(0).Width, 0);

            List<LOSlideShapeData> shapes = Shapes(deck.Page(0));
            Assert.Equal("Hello deck", shapes[0].TextInfo.textContent);
            // The frame's x of 2 cm becomes 2 / 2.54 × 72 ≈ 56.69 pt.
            Assert.Equal(2f / 2.54f * 72f, shapes[0].rect.x, 0);
            // Its text area, given by the shape's formulas (0 0 ?f3 ?f2: its whole width and height), read as numbers.
            Assert.Equal(new[] { 0f, 0f, 1f, 1f }, new[] { shapes[0].textArea.x, shapes[0].textArea.y, shapes[0].textArea.width, shapes[0].textArea.height }.Select(v => (float)Math.Round(v, 2)));

            LOSlideShapeData shape = shapes[1];
            // 3 cm ≈ 85.04 pt and 8 cm ≈ 226.77 pt, the rectangle's x and width.
            Assert.Equal(3f / 2.54f * 72f, shape.rect.x, 0);
            Assert.Equal(8f / 2.54f * 72f, shape.rect.width, 0);
            Assert.Equal(FillType.Gradient, shape.FillInfo.type);
            // g1 starts at #ff0000 and ends at #0000ff; each PColor here has 255 first, then that
            // colour's red, green and blue.
            Assert.Equal(new PColor(255, 255, 0, 0), shape.FillInfo.gradientInfo.gradientPropList.First().colorInfo);
            Assert.Equal(new PColor(255, 0, 0, 255), shape.FillInfo.gradientInfo.gradientPropList.Last().colorInfo);
            Assert.Equal(FillType.Solid, shape.LineInfo.fillType);
            Assert.Equal(new PColor(255, 0, 255, 0), shape.LineInfo.solidFillParam.solidColor);
            // svg:stroke-width 0.1 cm is 0.1 / 2.54 × 72 ≈ 2.83 pt, compared to one decimal.
            Assert.Equal(0.1f / 2.54f * 72f, shape.LineInfo.width, 1);

            // The page background is also an LOSlideImageData, so it is excluded and the frame's
            // picture has to be the only one left.
            LOSlideImageData picture = deck.Page(1).pageItemList.OfType<LOSlideImageData>().Single(i => !(i is LOSlideBackgroundData));
            // The picture frame's y of 4 cm is ≈ 113.39 pt.
            Assert.Equal(4f / 2.54f * 72f, picture.rect.y, 0);
            // The import writes the embedded image to a file that the item refers to by path.
            Assert.True(File.Exists(picture.imagePath), picture.imagePath);
        }

        [Fact]
        public void TheRendererDrawsAnImportedGradientFromItsStartColourAtTheTopToItsEndAtTheBottom()
        {
            FillParam fill = Shapes(ImportedDeck.Instance.Page(0))[1].FillInfo.ToFillParam();

            // 10 × 100 pixels, tall so the top and bottom rows lie far apart; disposed after the
            // reads.
            using (PImage image = PImageAdapter.ImageFillHandler.Generate(fill, 10, 100))
            {
                // Pixels at x 5, rows 1 and 98, just inside the top and bottom edges.
                System.Drawing.Color top = ((System.Drawing.Bitmap)image.GdiImage).GetPixel(5, 1);
                System.Drawing.Color bottom = ((System.Drawing.Bitmap)image.GdiImage).GetPixel(5, 98);
                // Thresholds instead of exact colours allow for blending: the top has to be mostly
                // red, the bottom mostly blue.
                Assert.True(top.R > 200 && top.B < 60, top.ToString());
                Assert.True(bottom.B > 200 && bottom.R < 60, bottom.ToString());
            }
        }

        [Fact]
        public void APageNumberFieldShowsTheNumberItsEncodedFieldHolds()
        {
            // Its own directory: this test needs neither the shared deck nor soffice.
            string dir = Path.Combine(Path.GetTempPath(), "pptfield-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The page's field as the SDK keeps it: the deck's own field element, base64-encoded.
            string field = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("<a:fld xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" type=\"slidenum\"><a:rPr lang=\"en-US\"/><a:t>7</a:t></a:fld>"));
            // The page text holds only a placeholder inside text:page-number; the 7 exists solely
            // in the base64 nd:afld attribute, so a shown 7 shows the field was decoded.
            File.WriteAllText(Path.Combine(dir, "page0.fodp"), "<?xml version=\"1.0\"?><office:document xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\" xmlns:draw=\"urn:oasis:names:tc:opendocument:xmlns:drawing:1.0\" xmlns:svg=\"urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0\" xmlns:nd=\"urn:lo3d:nd\">" +
                "<office:body><office:presentation><draw:page><draw:frame svg:x=\"2cm\" svg:y=\"1cm\" svg:width=\"4cm\" svg:height=\"2cm\"><draw:text-box>" +
                "<text:p nd:afld=\"" + field + "\"><text:page-number>&lt;number&gt;</text:page-number></text:p></draw:text-box></draw:frame></draw:page></office:presentation></office:body></office:document>");
            var client = new LOParseClient(dir, dir, null);
            // As the parser sets its client up for a task.
            client.Clear();
            // deck.pptx is never created here: the page arrives as the FODP named in the message
            // below.
            client.CurFileData = new SlideFileData { filePath = Path.Combine(dir, "deck.pptx"), parseFileType = ParseFileType.PPTX, parsePageIndex = -1, pageNum = 1 };
            var parsed = new ManualResetEvent(false);
            SlidePageData page = null;
            client.OnParsePageCompletedEvent += (s, e) => { page = e.SlidePageData; parsed.Set(); };

            // A JSON message naming page 0 and page0.fodp, passed straight to the client's
            // listener.
            client.OnParseMessageListener("{\"msg_serial_number\":1,\"cmd_id\":1997,\"page_index\":\"0\",\"fodp_file\":\"" + Path.Combine(dir, "page0.fodp") + "\"}");

            // If no page event arrives within 30 s, the test fails here instead of on a null page.
            Assert.True(parsed.WaitOne(TimeSpan.FromSeconds(30)));
            Assert.Equal("7", Shapes(page)[0].TextInfo.textContent);
        }

        [Fact]
        public void AMissingFileIsReportedAndNotParsed()
        {
            ImportedDeck deck = ImportedDeck.Instance;
            var logs = new List<string>();
            bool started = false;
            // Messages logged from any thread are gathered under a lock on the list.
            Application.LogCallback onLog = (text, stack, type) => { lock (logs) logs.Add(text); };
            EventHandler<ParseStartEventArgs> onStart = (s, e) => started = true;
            Application.logMessageReceivedThreaded += onLog;
            deck.Parser.OnParseStartEvent += onStart;
            try
            {
                deck.Parser.ParseStart(Path.Combine(deck.Dir, "missing.pptx"), -1);
            }
            finally
            {
                // Unhooked in finally, even if ParseStart throws, so later tests do not feed this
                // test's list and flag.
                Application.logMessageReceivedThreaded -= onLog;
                deck.Parser.OnParseStartEvent -= onStart;
            }
            // A path that does not exist is refused before the start event is raised.
            Assert.False(started);
            // The refusal shows only in Unity's log, as text naming the path.
            Assert.Contains(logs, l => l.Contains("Filepath not exists") && l.Contains("missing.pptx"));
        }

        [Fact]
        public void AFileThatIsNoDeckEndsTheParseAsFailedWithTheEnginesCode()
        {
            ImportedDeck deck = ImportedDeck.Instance;
            string path = Path.Combine(deck.Dir, "notes.pptx");
            File.WriteAllText(path, "not a deck");
            // Done is still set from the import, so without the reset WaitOne would return at once
            // with the old result.
            deck.Done.Reset();

            deck.Parser.ParseStart(path, -1);

            Assert.True(deck.Done.WaitOne(TimeSpan.FromSeconds(30)));
            // Completed now holds this parse's result; Imported keeps the import's.
            Assert.False(deck.Completed.Result);
            // The code is the client's LO_CMD value for a bad file signature, cast to int to match
            // ErrorCode.
            Assert.Equal((int)LOParseClient.LO_CMD.SPARSE_ERR_FILE_SIGNATURE, deck.Completed.ErrorCode);
        }
    }
}
