// Stand-in for the upload handler HTTP server that ElbeRia (001) talks to through HandlerHelper,
// Pinger, ConnectionTester and the upload of the zip: a small plain-HTTP server on loopback that
// does the real work (keeps the uploaded bytes, hands out working short links and downloads).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ElbeRia.Stubs
{
    /// <summary>
    /// Usage (in-process):
    ///     var server = new HandlerServer(0);      // 0 = any free loopback port
    ///     server.Start();
    ///     Settings.Default.HttpHandler = server.BaseUrl;   // "http://127.0.0.1:PORT/"
    ///     ... server.GetFile(fileId).Data, server.Files ...
    ///     server.Stop();
    /// By hand: mono stubs/HandlerServer/bin/Debug/net48/HandlerServer.exe 8080
    /// Routes (leading slashes don't matter, so "//api/files" works too):
    ///     status.php                                  -> "OK"
    ///     genuploadlink.php?filename=                 -> {"Error":null,"FileName":..,"FileId":..}
    ///     handler.php?filename&amp;uploadPos&amp;totalLength&amp;fileid -> stores the POSTed bytes at uploadPos
    ///     u/?url=                                     -> a short absolute URL "BASE/u/N" that redirects to url
    ///     getFile.php?...&amp;uploadId=                   -> the stored file
    ///     request/?requestby&amp;requestto&amp;subject...    -> a page naming sender, recipient and subject
    ///     api/files (GET, POST)                       -> JSON list of stored files
    /// Every response closes the connection; "Expect: 100-continue" is answered before the body.
    /// </summary>
    public class HandlerServer : LoopbackListener
    {
        readonly object sync = new object();
        readonly Dictionary<string, StoredFile> files = new Dictionary<string, StoredFile>();
        readonly List<string> shortLinks = new List<string>();

        public HandlerServer(int port = 0)
            : base(port)
        {
        }

        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>A snapshot of the files reserved or uploaded so far.</summary>
        public IList<StoredFile> Files
        {
            get { lock (sync) return files.Values.ToList(); }
        }

        /// <summary>The file with that FileId (uploadId), or null.</summary>
        public StoredFile GetFile(string fileId)
        {
            lock (sync)
            {
                StoredFile file;
                return fileId != null && files.TryGetValue(fileId, out file) ? file : null;
            }
        }

        public static void Main(string[] args)
        {
            var server = new HandlerServer(args.Length > 0 ? int.Parse(args[0]) : 8080);
            server.Start();
            Console.WriteLine("HandlerServer listening on " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }

        protected override void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    stream.ReadTimeout = 30000;
                    // A TLS hello (the HTTPS options of ConnectionTester) or other non-HTTP input
                    // is refused at once by closing the connection.
                    int first = stream.ReadByte();
                    if (first < 'A' || first > 'Z')
                        return;
                    var requestLine = ((char)first + ReadLine(stream)).Split(' ');
                    if (requestLine.Length < 2)
                        return;
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string line;
                    while ((line = ReadLine(stream)).Length > 0)
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0)
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    byte[] body = ReadBody(stream, headers);
                    string host;
                    if (!headers.TryGetValue("Host", out host))
                        host = "127.0.0.1:" + Port;
                    var response = Handle(requestLine[0].ToUpperInvariant(), requestLine[1], body, host);
                    response.WriteTo(stream);
                }
                catch (IOException) { }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }
        }

        static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) != '\n')
            {
                if (b < 0 || bytes.Count > 65536)
                    throw new IOException("connection closed in a header line");
                if (b != '\r')
                    bytes.Add((byte)b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        static byte[] ReadBody(Stream stream, Dictionary<string, string> headers)
        {
            string value;
            bool chunked = headers.TryGetValue("Transfer-Encoding", out value) && value.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0;
            long length = 0;
            if (!chunked && headers.TryGetValue("Content-Length", out value))
                length = long.Parse(value, CultureInfo.InvariantCulture);
            if (!chunked && length == 0)
                return new byte[0];

            if (headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                var cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(cont, 0, cont.Length);
                stream.Flush();
            }

            var body = new MemoryStream();
            if (!chunked)
                ReadExactly(stream, body, length);
            else
            {
                long size;
                while ((size = long.Parse(ReadLine(stream).Split(';')[0].Trim(), NumberStyles.HexNumber)) > 0)
                {
                    ReadExactly(stream, body, size);
                    ReadLine(stream);
                }
                while (ReadLine(stream).Length > 0) { }
            }
            return body.ToArray();
        }

        static void ReadExactly(Stream stream, Stream into, long count)
        {
            var buffer = new byte[65536];
            while (count > 0)
            {
                int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
                if (read <= 0)
                    throw new IOException("connection closed in the body");
                into.Write(buffer, 0, read);
                count -= read;
            }
        }

        Response Handle(string method, string target, byte[] body, string host)
        {
            int q = target.IndexOf('?');
            string path = (q < 0 ? target : target.Substring(0, q)).TrimStart('/');
            var query = ParseQuery(q < 0 ? "" : target.Substring(q + 1));
            string Param(string key) { string v; return query.TryGetValue(key, out v) ? v : null; }

            if (path.Equals("status.php", StringComparison.OrdinalIgnoreCase))
                return Response.Text("OK");

            if (path.Equals("genuploadlink.php", StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(Param("filename")))
                    return Response.Json(400, UploadJson("filename missing", null));
                var file = new StoredFile(Guid.NewGuid().ToString("N"), Param("filename"));
                lock (sync)
                    files.Add(file.FileId, file);
                return Response.Json(200, UploadJson(null, file));
            }

            if (path.Equals("handler.php", StringComparison.OrdinalIgnoreCase))
            {
                if (method != "POST" && method != "PUT")
                    return Response.Json(405, UploadJson("POST the bytes", null));
                StoredFile file;
                lock (sync)
                {
                    file = GetFile(Param("fileid"));
                    if (file == null && string.IsNullOrEmpty(Param("fileid")) && !string.IsNullOrEmpty(Param("filename")))
                    {
                        file = new StoredFile(Guid.NewGuid().ToString("N"), Param("filename"));
                        files.Add(file.FileId, file);
                    }
                }
                if (file == null)
                    return Response.Json(404, UploadJson("unknown fileid", null));
                long pos, total;
                if (!long.TryParse(Param("uploadPos") ?? "0", out pos))
                    return Response.Json(400, UploadJson("bad uploadPos", file));
                string error = file.Write(pos, body, long.TryParse(Param("totalLength"), out total) ? total : (long?)null);
                return Response.Json(error == null ? 200 : 400, UploadJson(error, file));
            }

            if (path.StartsWith("u/", StringComparison.OrdinalIgnoreCase) || path.Equals("u", StringComparison.OrdinalIgnoreCase))
            {
                string id = path.Length > 2 ? path.Substring(2) : "";
                int index;
                if (id.Length == 0)
                {
                    Uri url;
                    if (!Uri.TryCreate(Param("url") ?? "", UriKind.Absolute, out url))
                        return Response.Text("url missing or not absolute", 400);
                    lock (sync)
                    {
                        shortLinks.Add(url.AbsoluteUri);
                        index = shortLinks.Count;
                    }
                    return Response.Text("http://" + host + "/u/" + index);
                }
                lock (sync)
                    if (int.TryParse(id, out index) && index >= 1 && index <= shortLinks.Count)
                        return Response.Redirect(shortLinks[index - 1]);
                return Response.Text("no such link", 404);
            }

            if (path.Equals("getFile.php", StringComparison.OrdinalIgnoreCase))
            {
                var file = GetFile(Param("uploadId"));
                if (file == null)
                    return Response.Text("no such upload", 404);
                var r = new Response(200, "application/zip", file.Data);
                r.Headers["Content-Disposition"] = "attachment; filename=\"" + file.FileName + "\"";
                return r;
            }

            if (path.Equals("request", StringComparison.OrdinalIgnoreCase) || path.Equals("request/", StringComparison.OrdinalIgnoreCase))
            {
                string EscapedParam(string key) { return (Param(key) ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;"); }
                var html = "<html><head><title>" + EscapedParam("subject") + "</title></head><body><h1>" + EscapedParam("subject") + "</h1>"
                    + "<p>Files requested by <span id=\"requestby\">" + EscapedParam("requestby") + "</span>"
                    + " from <span id=\"requestto\">" + EscapedParam("requestto") + "</span>.</p>"
                    + "<form method=\"post\" action=\"" + EscapedParam("redirecturl") + "\"><input type=\"hidden\" name=\"id\" value=\"" + EscapedParam("id") + "\"/>"
                    + "<input type=\"file\" name=\"file\"/><input type=\"submit\" value=\"Upload\"/></form></body></html>";
                return new Response(200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(html));
            }

            if (path.Equals("api/files", StringComparison.OrdinalIgnoreCase))
            {
                if (method != "GET" && method != "POST")
                    return Response.Text("GET or POST", 405);
                var list = Files.Select(f => "{\"FileId\":" + JsonString(f.FileId) + ",\"FileName\":" + JsonString(f.FileName) + ",\"Length\":" + f.Length + "}");
                return Response.Json(200, "[" + string.Join(",", list) + "]");
            }

            return Response.Text("not found", 404);
        }

        static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = Unescape(eq < 0 ? pair : pair.Substring(0, eq));
                if (!result.ContainsKey(key))
                    result[key] = eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
            }
            return result;
        }

        static string Unescape(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        static string UploadJson(string error, StoredFile file)
        {
            return "{\"Error\":" + JsonString(error) + ",\"FileName\":" + JsonString(file == null ? null : file.FileName)
                + ",\"FileId\":" + JsonString(file == null ? null : file.FileId) + "}";
        }

        static string JsonString(string s)
        {
            if (s == null)
                return "null";
            var sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }

        class Response
        {
            public readonly int Status;
            public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
            readonly byte[] body;

            public Response(int status, string contentType, byte[] body)
            {
                Status = status;
                Headers["Content-Type"] = contentType;
                this.body = body;
            }

            public static Response Text(string text, int status = 200)
            {
                return new Response(status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
            }

            public static Response Json(int status, string json)
            {
                return new Response(status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json));
            }

            public static Response Redirect(string location)
            {
                var r = Text("Moved to " + location, 302);
                r.Headers["Location"] = location;
                return r;
            }

            public void WriteTo(Stream stream)
            {
                var head = new StringBuilder();
                head.Append("HTTP/1.1 ").Append(Status).Append(' ').Append(Reason(Status)).Append("\r\n");
                foreach (var h in Headers)
                    head.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
                head.Append("Content-Length: ").Append(body.Length).Append("\r\nConnection: close\r\n\r\n");
                var bytes = Encoding.UTF8.GetBytes(head.ToString());
                stream.Write(bytes, 0, bytes.Length);
                stream.Write(body, 0, body.Length);
                stream.Flush();
            }

            static string Reason(int status)
            {
                switch (status)
                {
                    case 200: return "OK";
                    case 302: return "Found";
                    case 400: return "Bad Request";
                    case 404: return "Not Found";
                    case 405: return "Method Not Allowed";
                    default: return "Status";
                }
            }
        }
    }

    /// <summary>An upload reserved by genuploadlink.php and filled by handler.php.</summary>
    public class StoredFile
    {
        readonly MemoryStream data = new MemoryStream();

        public StoredFile(string fileId, string fileName)
        {
            FileId = fileId;
            FileName = fileName;
        }

        public string FileId { get; private set; }
        public string FileName { get; private set; }
        /// <summary>The totalLength the last upload call named, or null.</summary>
        public long? TotalLength { get; private set; }

        public long Length { get { lock (data) return data.Length; } }

        /// <summary>True once TotalLength bytes are stored.</summary>
        public bool IsComplete { get { lock (data) return TotalLength.HasValue && data.Length == TotalLength.Value; } }

        /// <summary>A copy of the bytes stored so far.</summary>
        public byte[] Data { get { lock (data) return data.ToArray(); } }

        internal string Write(long position, byte[] bytes, long? totalLength)
        {
            lock (data)
            {
                if (position < 0 || position > data.Length)
                    return "uploadPos " + position + " is beyond the " + data.Length + " bytes stored";
                if (totalLength.HasValue && position + bytes.Length > totalLength.Value)
                    return "the bytes end beyond totalLength " + totalLength.Value;
                data.Position = position;
                data.Write(bytes, 0, bytes.Length);
                if (totalLength.HasValue)
                {
                    TotalLength = totalLength;
                    data.SetLength(Math.Min(data.Length, totalLength.Value));
                }
                return null;
            }
        }
    }
}
