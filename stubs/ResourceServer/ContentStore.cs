// Stands in for the CS content server (paths under /v0.1/ of Server): upload sessions handed out (by the repository, or asked
// for with POST /v0.1/sessions for a path of a service, until they expire), files uploaded with a session (whole or in chunks)
// stored under the folder at the path the upload names (filePath, or path and name) within the session's path, served back
// (from a byte offset when asked) and deleted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace ResourceServer
{
    internal sealed class ContentStore
    {
        private readonly string folder;
        // Each session's path (uploads go within it) and when it expires.
        private readonly Dictionary<string, Tuple<string, DateTime>> sessions = new Dictionary<string, Tuple<string, DateTime>>();

        public ContentStore(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// A new upload session (the repository hands it out with an upload address).
        /// </summary>
        public string NewSession(string path = "/", double seconds = 24 * 3600)
        {
            string session = Guid.NewGuid().ToString();
            lock (sessions)
            {
                sessions.Add(session, Tuple.Create("/" + path.Trim('/'), DateTime.UtcNow.AddSeconds(seconds)));
            }
            return session;
        }

        public void Handle(Exchange exchange, string path)
        {
            if (path == "/upload" && exchange.Method == "POST")
            {
                Upload(exchange);
            }
            else if (path == "/sessions" && exchange.Method == "POST")
            {
                // A JSON body: path (where its uploads go), service_id, uid, role, expires (seconds).
                JObject body = exchange.JsonBody;
                string within = (string)body["path"];
                if (string.IsNullOrEmpty(within) || string.IsNullOrEmpty((string)body["service_id"]))
                {
                    exchange.Error(400, "CS/INVALID_ARGUMENT", "path and service_id are required");
                    return;
                }
                double seconds = (double?)body["expires"] ?? 3600;
                string session = NewSession(within, seconds);
                exchange.Reply(200, new JObject
                {
                    ["session"] = session,
                    ["path"] = "/" + within.Trim('/'),
                    ["service_id"] = body["service_id"],
                    ["uid"] = body["uid"],
                    ["role"] = body["role"],
                    ["expire_at"] = (long)(DateTime.UtcNow.AddSeconds(seconds) - new DateTime(1970, 1, 1)).TotalMilliseconds
                });
            }
            else if (path.StartsWith("/static/"))
            {
                string file = FileOf(path.Substring("/static".Length));
                if (file == null || !File.Exists(file))
                {
                    exchange.Error(404, "CS/FILE_NOT_FOUND", path);
                }
                else if (exchange.Method == "DELETE")
                {
                    if (!KnownSession(exchange.Query["session"]))
                    {
                        exchange.Error(403, "CS/INVALID_SESSION", "no valid session");
                        return;
                    }
                    File.Delete(file);
                    exchange.Reply(200, new JObject { ["path"] = path.Substring("/static".Length) });
                }
                else
                {
                    Serve(exchange, file);
                }
            }
            else
            {
                exchange.Error(404, "CS/NOT_FOUND", path);
            }
        }

        // The file, or the rest of it from the byte a "Range: bytes=N-" asks for.
        private static void Serve(Exchange exchange, string file)
        {
            byte[] data = File.ReadAllBytes(file);
            string range = exchange.Request.Headers["Range"];
            long start;
            if (range != null && range.StartsWith("bytes=") && range.EndsWith("-") && long.TryParse(range.Substring(6, range.Length - 7), out start)
                && start > 0 && start < data.Length)
            {
                byte[] rest = new byte[data.Length - start];
                Array.Copy(data, start, rest, 0, rest.Length);
                exchange.Reply(206, rest, "application/octet-stream", start, data.Length);
                return;
            }
            exchange.Reply(200, data, "application/octet-stream");
        }

        // A multipart form: file, filePath, scope; a chunk of a bigger file also has size, pos, chunk, chunkSize, chunks.
        private void Upload(Exchange exchange)
        {
            string session = exchange.Query["session"];
            if (!KnownSession(session))
            {
                exchange.Error(403, "CS/INVALID_SESSION", "no valid session");
                return;
            }
            MultipartForm form = new MultipartForm(exchange.Request.ContentType, exchange.Body);
            string filePath = form.Field("filePath") ?? (form.Field("path") == null || form.Field("name") == null ? null : form.Field("path").TrimEnd('/') + "/" + form.Field("name"));
            string file = FileOf(filePath);
            byte[] data = form.File("file");
            if (file == null || data == null)
            {
                exchange.Error(400, "CS/INVALID_ARGUMENT", "filePath (or path and name) and file are required");
                return;
            }
            string within;
            lock (sessions)
            {
                within = sessions[session].Item1;
            }
            if (within != "/" && !("/" + filePath.TrimStart('/')).StartsWith(within + "/"))
            {
                exchange.Error(403, "CS/PATH_NOT_ALLOWED", "the session's uploads go within " + within);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            long position;
            long.TryParse(form.Field("pos"), out position);
            using (FileStream stream = new FileStream(file, position > 0 ? FileMode.OpenOrCreate : FileMode.Create, FileAccess.Write))
            {
                stream.Position = position;
                stream.Write(data, 0, data.Length);
            }
            byte[] stored = File.ReadAllBytes(file);
            string md5;
            using (MD5 hash = MD5.Create())
            {
                md5 = BitConverter.ToString(hash.ComputeHash(stored)).Replace("-", "").ToLowerInvariant();
            }
            string path = "/" + filePath.TrimStart('/');
            exchange.Reply(200, new JObject
            {
                ["dentry_id"] = Guid.NewGuid().ToString(),
                ["path"] = path,
                ["name"] = Path.GetFileName(file),
                ["scope"] = int.Parse(form.Field("scope") ?? "1"),
                ["inode"] = new JObject
                {
                    ["size"] = stored.Length,
                    ["md5"] = md5,
                    ["ext"] = Path.GetExtension(file).TrimStart('.'),
                    ["mime"] = "application/octet-stream"
                }
            });
        }

        private bool KnownSession(string session)
        {
            lock (sessions)
            {
                Tuple<string, DateTime> known;
                return session != null && sessions.TryGetValue(session, out known) && known.Item2 > DateTime.UtcNow;
            }
        }

        // The stored file at a content path; null for a path that leaves the folder.
        private string FileOf(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string file = Path.GetFullPath(Path.Combine(folder, path.TrimStart('/')));
            return file.StartsWith(Path.GetFullPath(folder) + Path.DirectorySeparatorChar) ? file : null;
        }
    }
}
