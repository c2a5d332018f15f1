// Stands in for the log server the editor uploads its users' operation logs to (071 UserOperationLog: POST of a multipart form
// with the zipped logs as "file", the program's "version" and "OSVersion"): each upload is kept as a zip under logs/ of the folder,
// and the answer is the stored name ("error" when no file came).
using System;
using System.IO;
using System.Text;

namespace ResourceServer
{
    internal sealed class LogStore
    {
        private readonly string folder;

        public LogStore(string folder)
        {
            this.folder = folder;
        }

        public void Handle(Exchange exchange)
        {
            MultipartForm form = new MultipartForm(exchange.Request.ContentType, exchange.Body);
            byte[] data = form.File("file");
            if (exchange.Method != "POST" || data == null)
            {
                exchange.Reply(400, Encoding.UTF8.GetBytes("error"), "text/plain");
                return;
            }
            Directory.CreateDirectory(folder);
            string name = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + form.Field("version") + "_userLog.zip";
            File.WriteAllBytes(Path.Combine(folder, name), data);
            exchange.Reply(200, Encoding.UTF8.GetBytes(name), "text/plain");
        }
    }
}
