/*
 * Runs a small SMTP listener on a free loopback port. The constructor starts a background thread
 * that accepts clients one after another. Session answers each command with a fixed reply and
 * turns each MAIL/RCPT/DATA sequence into a Message, which it adds to Messages. Dispose stops the
 * listener, and the accept loop then ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ComLibTests
{
    /// <summary>
    /// A small SMTP receiver on 127.0.0.1 for the mail tests: it keeps each message's sender, recipients and raw text.
    /// (netDumbster, the served fake SMTP server, drops the multipart messages that Mono's SmtpClient sends.)
    /// </summary>
    public class SmtpReceiver : IDisposable
    {
        public class Message
        {
            public string From;
            public List<string> Recipients = new List<string>();
            public string Data;
        }

        /// <summary>
        /// Port 0 lets the operating system choose a free port; Port reads the chosen one back
        /// after Start.
        /// </summary>
        private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<Message> Messages = new List<Message>();

        public SmtpReceiver()
        {
            m_listener.Start();
            // The thread is a background thread, so while it waits in accept it never keeps the
            // test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    // Clients are served one at a time: a second connection waits until the
                    // current session returns.
                    using (TcpClient client = m_listener.AcceptTcpClient())
                    {
                        Session(client.GetStream());
                    }
                }
            }
            catch (SocketException)
            {
            }
        }

        private void Session(NetworkStream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            // SMTP needs CRLF line ends, and AutoFlush sends each reply at once so the client is
            // not left waiting for it.
            StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            writer.WriteLine("220 localhost ready");
            Message message = new Message();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string verb = line.Split(' ')[0].ToUpperInvariant();
                if (verb == "QUIT")
                {
                    writer.WriteLine("221 bye");
                    return;
                }
                if (verb == "MAIL") message.From = Address(line);
                if (verb == "RCPT") message.Recipients.Add(Address(line));
                // Every other command, HELO or EHLO included, is simply acknowledged with 250.
                if (verb != "DATA")
                {
                    writer.WriteLine("250 OK");
                    continue;
                }
                writer.WriteLine("354 go on");
                StringBuilder data = new StringBuilder();
                // A line holding only a dot ends the message body.
                while ((line = reader.ReadLine()) != null && line != ".")
                {
                    // Undoes dot-stuffing: a client doubles a leading dot, so a sent '..x' is
                    // stored as '.x'.
                    data.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
                }
                message.Data = data.ToString();
                // The add runs on the background thread and takes the list's own lock.
                lock (Messages) Messages.Add(message);
                // A fresh Message lets one connection send several mails without their recipients
                // mixing.
                message = new Message();
                writer.WriteLine("250 stored");
            }
        }

        private static string Address(string line)
        {
            int start = line.IndexOf('<');
            // Takes the text between the first '<' and the first '>', so 'RCPT TO:<x>' gives 'x'.
            return line.Substring(start + 1, line.IndexOf('>') - start - 1);
        }

        public void Dispose()
        {
            m_listener.Stop();
        }
    }
}
