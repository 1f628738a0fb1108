// Stand-in for the mail (SMTP) server that ElbeRia (001) sends its notification mails to through
// EmailHelper (System.Net.Mail.SmtpClient): a small SMTP sink on loopback that keeps every message
// it receives. No AUTH and no STARTTLS are offered, so the client sends in plain text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ElbeRia.Stubs
{
    /// <summary>
    /// Usage (in-process):
    ///     var sink = new SmtpSink(0);      // 0 = any free loopback port
    ///     sink.Start();
    ///     settings.Host = "127.0.0.1"; settings.Port = sink.Port; settings.SmtpUseSSL = false;
    ///     ... sink.Messages: From, Recipients, Data (raw), Subject and Body (decoded) ...
    ///     sink.Stop();
    /// By hand: mono stubs/SmtpSink/bin/Debug/net48/SmtpSink.exe 2525 (prints each message it gets)
    /// Commands: EHLO/HELO, MAIL, RCPT, DATA, RSET, NOOP, QUIT.
    /// </summary>
    public class SmtpSink : LoopbackListener
    {
        readonly object sync = new object();
        readonly List<SmtpMessage> messages = new List<SmtpMessage>();

        public SmtpSink(int port = 0)
            : base(port)
        {
        }

        /// <summary>Raised on the session's thread for each message received.</summary>
        public event Action<SmtpMessage> MessageReceived;

        /// <summary>A snapshot of the messages received so far, in order.</summary>
        public IList<SmtpMessage> Messages
        {
            get { lock (sync) return messages.ToList(); }
        }

        public static void Main(string[] args)
        {
            var sink = new SmtpSink(args.Length > 0 ? int.Parse(args[0]) : 2525);
            // Without an argument it listens on 2525 rather than on the standard SMTP port 25.
            sink.MessageReceived += m => Console.WriteLine("From {0} to {1}: {2}\n{3}\n", m.From, string.Join(", ", m.Recipients), m.Subject, m.Body);
            sink.Start();
            Console.WriteLine("SmtpSink listening on 127.0.0.1:" + sink.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        protected override void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    // An idle read times out after 60 seconds, where RFC 5321 suggests a server
                    // wait at least five minutes for the next command.
                    stream.ReadTimeout = 60000;
                    var reader = new StreamReader(stream, new UTF8Encoding(false));
                    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                    writer.WriteLine("220 127.0.0.1 SmtpSink ready");
                    string from = null;
                    var recipients = new List<string>();
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string verb = line.Split(' ')[0].ToUpperInvariant();
                        string arg = line.Length > verb.Length ? line.Substring(verb.Length + 1) : "";
                        switch (verb)
                        {
                            case "EHLO":
                            case "HELO":
                                from = null;
                                recipients.Clear();
                                // The reply is a single 250 line with no extension keywords, so,
                                // unlike a typical multi-line EHLO reply, no SIZE, 8BITMIME or
                                // PIPELINING is offered.
                                writer.WriteLine("250 127.0.0.1 Hello " + arg);
                                break;
                            case "MAIL":
                                // Any sender is taken, with no HELO or EHLO needed first and no
                                // check of the address syntax.
                                from = Address(arg);
                                recipients.Clear();
                                writer.WriteLine("250 OK");
                                break;
                            case "RCPT":
                                if (from == null)
                                {
                                    writer.WriteLine("503 MAIL first");
                                    break;
                                }
                                // Every recipient is accepted, so a real server's 550 refusal of a
                                // mailbox never occurs here.
                                recipients.Add(Address(arg));
                                writer.WriteLine("250 OK");
                                break;
                            case "DATA":
                                if (recipients.Count == 0)
                                {
                                    writer.WriteLine("503 RCPT first");
                                    break;
                                }
                                writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                                var data = new StringBuilder();
                                while ((line = reader.ReadLine()) != null && line != ".")
                                    data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                                if (line == null)
                                    return;
                                var message = new SmtpMessage(from, recipients.ToList(), data.ToString());
                                lock (sync)
                                    messages.Add(message);
                                from = null;
                                recipients.Clear();
                                writer.WriteLine("250 OK queued");
                                var handler = MessageReceived;
                                if (handler != null)
                                    handler(message);
                                break;
                            case "RSET":
                                from = null;
                                recipients.Clear();
                                writer.WriteLine("250 OK");
                                break;
                            case "NOOP":
                                writer.WriteLine("250 OK");
                                break;
                            case "QUIT":
                                writer.WriteLine("221 Bye");
                                return;
                            // Unknown verbs also get 502, where RFC 5321 answers 500 to a command
                            // it does not recognize; VRFY, EXPN and HELP land here too.
                            default:
                                writer.WriteLine("502 Command not implemented");
                                break;
                        }
                    }
                }
                catch (IOException) { }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }
        }

        // "FROM:<a@b.c> SIZE=12" -> "a@b.c"
        static string Address(string arg)
        {
            int lt = arg.IndexOf('<'), gt = arg.IndexOf('>');
            if (lt >= 0 && gt > lt)
                return arg.Substring(lt + 1, gt - lt - 1);
            int colon = arg.IndexOf(':');
            return arg.Substring(colon + 1).Trim().Split(' ')[0];
        }
    }

    /// <summary>One message as received: envelope sender and recipients and the raw DATA.</summary>
    public class SmtpMessage
    {
        public SmtpMessage(string from, List<string> recipients, string data)
        {
            From = from;
            Recipients = recipients;
            Data = data;
        }

        public string From { get; private set; }
        public List<string> Recipients { get; private set; }
        /// <summary>The raw message (headers and body) with the dot-stuffing undone.</summary>
        public string Data { get; private set; }

        /// <summary>The Subject header, encoded words decoded.</summary>
        public string Subject
        {
            get
            {
                string subject;
                return Headers(Data).TryGetValue("Subject", out subject) ? DecodeWords(subject) : null;
            }
        }

        /// <summary>The text of every text/* part, transfer encoding and charset decoded.</summary>
        public string Body
        {
            get { return string.Join("\n", TextParts(Data)); }
        }

        static Dictionary<string, string> Headers(string entity)
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string last = null;
            foreach (var line in HeaderBlock(entity).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = line.IndexOf(':');
                if ((line[0] == ' ' || line[0] == '\t') && last != null)
                    headers[last] += " " + line.Trim();
                else if (colon > 0)
                    headers[last = line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            return headers;
        }

        static string HeaderBlock(string entity)
        {
            int end = entity.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            return end < 0 ? entity : entity.Substring(0, end);
        }

        static IEnumerable<string> TextParts(string entity)
        {
            var headers = Headers(entity);
            int end = entity.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            string body = end < 0 ? "" : entity.Substring(end + 4);
            string type;
            if (!headers.TryGetValue("Content-Type", out type))
                type = "text/plain";
            if (type.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
            {
                string boundary = Parameter(type, "boundary");
                var parts = body.Split(new[] { "--" + boundary }, StringSplitOptions.None);
                // parts[0] is the preamble, the last one the closing "--" and epilogue.
                return parts.Skip(1).Take(parts.Length - 2).SelectMany(p => TextParts(p.StartsWith("\r\n") ? p.Substring(2) : p));
            }
            if (!type.StartsWith("text/", StringComparison.OrdinalIgnoreCase))
                return new string[0];
            string encoding;
            headers.TryGetValue("Content-Transfer-Encoding", out encoding);
            return new[] { Decode(body, (encoding ?? "").Trim(), Parameter(type, "charset")) };
        }

        static string Parameter(string header, string name)
        {
            var match = Regex.Match(header, name + "=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            return match.Success ? match.Groups[1].Value.Trim() : null;
        }

        static string Decode(string text, string transferEncoding, string charset)
        {
            Encoding encoding;
            try { encoding = Encoding.GetEncoding(charset ?? "utf-8"); }
            catch (ArgumentException) { encoding = Encoding.UTF8; }
            if (transferEncoding.Equals("base64", StringComparison.OrdinalIgnoreCase))
                return encoding.GetString(Convert.FromBase64String(Regex.Replace(text, @"\s", "")));
            if (transferEncoding.Equals("quoted-printable", StringComparison.OrdinalIgnoreCase))
                return encoding.GetString(QuotedPrintable(text.Replace("=\r\n", ""), false));
            return text;
        }

        static byte[] QuotedPrintable(string text, bool underscoreIsSpace)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '=' && i + 2 < text.Length && Uri.IsHexDigit(text[i + 1]) && Uri.IsHexDigit(text[i + 2]))
                {
                    bytes.Add(Convert.ToByte(text.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else if (text[i] == '_' && underscoreIsSpace)
                    bytes.Add((byte)' ');
                else
                    bytes.AddRange(Encoding.UTF8.GetBytes(text[i].ToString()));
            }
            return bytes.ToArray();
        }

        // "=?utf-8?B?...?=" and "=?utf-8?Q?...?=" encoded words of a header.
        static string DecodeWords(string header)
        {
            header = Regex.Replace(header, @"\?=\s+=\?", "?==?");
            return Regex.Replace(header, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", m =>
            {
                Encoding encoding;
                try { encoding = Encoding.GetEncoding(m.Groups[1].Value); }
                catch (ArgumentException) { encoding = Encoding.UTF8; }
                return encoding.GetString(m.Groups[2].Value.ToUpperInvariant() == "B"
                    ? Convert.FromBase64String(m.Groups[3].Value)
                    : QuotedPrintable(m.Groups[3].Value, true));
            });
        }
    }
}
