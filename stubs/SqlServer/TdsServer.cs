// A stand-in for SQL Server, for running QUABETO.ComLib where no SQL Server can be had: not SQL Server itself.
// It speaks the part of TDS 7.4 that System.Data.SqlClient uses (see shared/tds-notes.md) and hands the SQL to SQLite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// Listens on 127.0.0.1 and serves each client connection on its own thread, with its own SQLite connection.
    /// </summary>
    public class TdsServer
    {
        private readonly int m_nPort;
        private readonly string m_strDatabaseFile;
        private TcpListener m_listener;

        public TdsServer(int port, string databaseFile)
        {
            m_nPort = port;
            m_strDatabaseFile = databaseFile;
        }

        public void Start()
        {
            // Only the loopback address is bound, so clients on other machines cannot connect,
            // unlike SQL Server.
            m_listener = new TcpListener(IPAddress.Loopback, m_nPort);
            m_listener.Start();
            Thread accept = new Thread(AcceptLoop);
            accept.IsBackground = true;
            accept.Start();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client = m_listener.AcceptTcpClient();
                Thread session = new Thread(() => new TdsSession(client, m_strDatabaseFile).Run());
                session.IsBackground = true;
                session.Start();
            }
        }
    }

    internal class TdsSession
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;

        private readonly TcpClient m_client;
        private readonly NetworkStream m_stream;
        private readonly string m_strDatabaseFile;
        private SqlEngine m_engine;
        private long m_nTransaction;

        public TdsSession(TcpClient client, string databaseFile)
        {
            m_client = client;
            m_stream = client.GetStream();
            m_strDatabaseFile = databaseFile;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while (ReadMessage(out type, out message))
                {
                    MemoryStream answer = new MemoryStream();
                    BinaryWriter w = new BinaryWriter(answer, Encoding.Unicode);
                    switch (type)
                    {
                        case 0x12: PreLogin(w); break;
                        case 0x10: Login(w, message); break;
                        case 0x01: Batch(w, message); break;
                        case 0x03: Rpc(w, message); break;
                        case 0x0E: Transaction(w, message); break;
                        // Attention is acknowledged at once. Each request has already run to its
                        // end before the next message is read, so nothing is cancelled, unlike SQL
                        // Server.
                        case 0x06: Done(w, DONE, 0x20, 0, 0); break;
                        default: return;
                    }
                    Send(answer.ToArray());
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                if (m_engine != null) m_engine.Dispose();
                m_client.Close();
            }
        }

        #region Packets
        private bool ReadMessage(out byte type, out byte[] message)
        {
            MemoryStream payload = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            message = null;
            while (true)
            {
                if (!ReadFully(header, 8)) return false;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] body = new byte[length - 8];
                if (!ReadFully(body, body.Length)) return false;
                payload.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            message = payload.ToArray();
            return true;
        }

        private bool ReadFully(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = m_stream.Read(buffer, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        private void Send(byte[] payload)
        {
            const int max = 4096 - 8;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int size = Math.Min(max, payload.Length - offset);
                bool last = offset + size >= payload.Length;
                byte[] packet = new byte[size + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((size + 8) >> 8);
                packet[3] = (byte)(size + 8);
                packet[5] = 0x33;
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, size);
                m_stream.Write(packet, 0, packet.Length);
                offset += size;
            } while (offset < payload.Length);
        }
        #endregion

        #region Login
        private void PreLogin(BinaryWriter w)
        {
            // option headers: token, offset and length (big-endian), then the data from offset 26
            byte[] headers = {
                0x00, 0, 26, 0, 6,
                0x01, 0, 32, 0, 1,
                0x02, 0, 33, 0, 1,
                0x03, 0, 34, 0, 0,
                0x04, 0, 34, 0, 1,
                0xFF };
            w.Write(headers);
            w.Write(new byte[] { 0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00 }); // VERSION 15.0.2000
            w.Write((byte)0x02); // ENCRYPT_NOT_SUP
            w.Write((byte)0x00); // INSTOPT
            w.Write((byte)0x00); // MARS off
        }

        private void Login(BinaryWriter w, byte[] login)
        {
            // The login's user name and password are never checked, so every login succeeds, and
            // whatever database it names is served from the one file given at startup. SQL Server
            // authenticates each login and keeps its databases apart.
            int offset = BitConverter.ToUInt16(login, 68);
            int length = BitConverter.ToUInt16(login, 70);
            string database = Encoding.Unicode.GetString(login, offset, length * 2);
            if (string.IsNullOrEmpty(database)) database = "master";
            m_engine = new SqlEngine(m_strDatabaseFile);

            EnvChange(w, 1, BVarChar(database), BVarChar("master"));
            MemoryStream ack = new MemoryStream();
            BinaryWriter a = new BinaryWriter(ack, Encoding.Unicode);
            a.Write((byte)1);
            a.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            a.Write(BVarChar("SQL Server stand-in"));
            a.Write(new byte[] { 0x0F, 0x00, 0x07, 0xD0 });
            w.Write((byte)0xAD);
            w.Write((ushort)ack.Length);
            w.Write(ack.ToArray());
            // Packet size is always 4096 here, whatever the client asked for, and Send cuts its
            // packets to match. SQL Server uses the size the client requests.
            EnvChange(w, 4, BVarChar("4096"), BVarChar("4096"));
            EnvChange(w, 7, BVarByte(Collation), BVarByte(new byte[0]));
            Done(w, DONE, 0, 0, 0);
        }
        #endregion

        #region Requests
        private static int SkipAllHeaders(byte[] message)
        {
            return (int)BitConverter.ToUInt32(message, 0);
        }

        private void Batch(BinaryWriter w, byte[] message)
        {
            int start = SkipAllHeaders(message);
            string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
            List<SqlResult> results;
            string error = Execute(() => m_engine.ExecuteBatch(sql, null), out results);
            WriteResults(w, results, DONE, error != null);
            if (error != null)
            {
                Error(w, error, "");
                Done(w, DONE, 0x02, 0, 0);
            }
            else if (results.Count == 0)
            {
                Done(w, DONE, 0, 0, 0);
            }
        }

        private void Rpc(BinaryWriter w, byte[] message)
        {
            int pos = SkipAllHeaders(message);
            int nameLength = BitConverter.ToUInt16(message, pos);
            pos += 2;
            string name;
            if (nameLength == 0xFFFF)
            {
                int procId = BitConverter.ToUInt16(message, pos);
                pos += 2;
                name = procId == 10 ? "sp_executesql" : "proc#" + procId;
            }
            else
            {
                name = Encoding.Unicode.GetString(message, pos, nameLength * 2);
                pos += nameLength * 2;
            }
            pos += 2; // option flags

            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            List<SqlResult> results = new List<SqlResult>();
            string error = null;
            try
            {
                RpcReader reader = new RpcReader(message, pos);
                while (reader.HasParameter)
                {
                    parameters.Add(reader.ReadParameter());
                }
            }
            catch (Exception ex)
            {
                error = "The stand-in cannot read this RPC parameter: " + ex.Message;
            }
            if (error == null)
            {
                error = Execute(() => m_engine.ExecuteProcedure(name, parameters), out results);
            }

            WriteResults(w, results, DONEINPROC, true);
            if (error != null)
            {
                Error(w, error, name);
                Done(w, DONEPROC, 0x02, 0, 0);
                return;
            }
            // The return status is always 0 and no output parameters are sent back. SQL Server
            // returns the procedure's own status and output values.
            w.Write((byte)0x79); // RETURNSTATUS
            w.Write(0);
            Done(w, DONEPROC, 0, 0, 0);
        }

        private string Execute(Func<List<SqlResult>> run, out List<SqlResult> results)
        {
            results = new List<SqlResult>();
            try
            {
                results = run();
                return null;
            }
            catch (SqlEngineException ex)
            {
                results = ex.Results;
                return ex.Message;
            }
        }

        private void Transaction(BinaryWriter w, byte[] message)
        {
            int pos = SkipAllHeaders(message);
            int request = BitConverter.ToUInt16(message, pos);
            byte[] descriptor = BitConverter.GetBytes(m_nTransaction);
            // Only begin, commit and rollback requests act here. Any other transaction request
            // just gets DONE, while SQL Server carries it out.
            switch (request)
            {
                case 5:
                    m_engine.Transaction("BEGIN");
                    m_nTransaction++;
                    EnvChange(w, 8, BVarByte(BitConverter.GetBytes(m_nTransaction)), BVarByte(new byte[0]));
                    break;
                case 7:
                    m_engine.Transaction("COMMIT");
                    EnvChange(w, 9, BVarByte(new byte[0]), BVarByte(descriptor));
                    break;
                case 8:
                    m_engine.Transaction("ROLLBACK");
                    EnvChange(w, 10, BVarByte(new byte[0]), BVarByte(descriptor));
                    break;
            }
            Done(w, DONE, 0, 0, 0);
        }
        #endregion

        #region Tokens
        private static byte[] BVarChar(string value)
        {
            byte[] text = Encoding.Unicode.GetBytes(value);
            byte[] result = new byte[text.Length + 1];
            result[0] = (byte)value.Length;
            Buffer.BlockCopy(text, 0, result, 1, text.Length);
            return result;
        }

        private static byte[] BVarByte(byte[] value)
        {
            byte[] result = new byte[value.Length + 1];
            result[0] = (byte)value.Length;
            Buffer.BlockCopy(value, 0, result, 1, value.Length);
            return result;
        }

        private static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + newValue.Length + oldValue.Length));
            w.Write(type);
            w.Write(newValue);
            w.Write(oldValue);
        }

        private static void Done(BinaryWriter w, byte token, ushort status, ushort command, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }

        private static void Error(BinaryWriter w, string message, string procedure)
        {
            if (message.Length > 4000) message = message.Substring(0, 4000);
            MemoryStream body = new MemoryStream();
            BinaryWriter b = new BinaryWriter(body, Encoding.Unicode);
            b.Write(50000);
            b.Write((byte)1);
            b.Write((byte)16);
            b.Write((ushort)message.Length);
            b.Write(Encoding.Unicode.GetBytes(message));
            b.Write(BVarChar("standin"));
            b.Write(BVarChar(procedure));
            b.Write(1);
            w.Write((byte)0xAA);
            w.Write((ushort)body.Length);
            w.Write(body.ToArray());
        }

        private static void WriteResults(BinaryWriter w, List<SqlResult> results, byte doneToken, bool moreFollows)
        {
            for (int i = 0; i < results.Count; i++)
            {
                SqlResult result = results[i];
                ushort more = (ushort)(i < results.Count - 1 || moreFollows ? 0x01 : 0x00);
                if (result.Names == null)
                {
                    if (result.Count >= 0)
                        Done(w, doneToken, (ushort)(more | 0x10), 0, result.Count);
                    else
                        Done(w, doneToken, more, 0, 0);
                    continue;
                }
                bool[] plp = WriteColumns(w, result);
                foreach (object[] row in result.Rows)
                {
                    w.Write((byte)0xD1);
                    for (int c = 0; c < row.Length; c++)
                    {
                        WriteValue(w, result.Kinds[c], plp[c], row[c]);
                    }
                }
                Done(w, doneToken, (ushort)(more | 0x10), 0xC1, result.Rows.Count);
            }
        }

        private static bool[] WriteColumns(BinaryWriter w, SqlResult result)
        {
            bool[] plp = new bool[result.Names.Length];
            w.Write((byte)0x81);
            w.Write((ushort)result.Names.Length);
            for (int c = 0; c < result.Names.Length; c++)
            {
                w.Write(0);
                w.Write((ushort)0x0001); // nullable
                switch (result.Kinds[c])
                {
                    // Integers go out as 8-byte INTN, numbers with fractions as 8-byte floats and
                    // text as NVARCHAR. SQL Server describes each column in its declared type, so
                    // an INT column arrives here as an 8-byte integer.
                    case ColumnKind.Int: w.Write(new byte[] { 0x26, 8 }); break;
                    case ColumnKind.Float: w.Write(new byte[] { 0x6D, 8 }); break;
                    case ColumnKind.Bit: w.Write(new byte[] { 0x68, 1 }); break;
                    case ColumnKind.DateTime: w.Write(new byte[] { 0x6F, 8 }); break;
                    default:
                        foreach (object[] row in result.Rows)
                        {
                            string s = row[c] as string;
                            if (s != null && s.Length > 4000) plp[c] = true;
                        }
                        w.Write((byte)0xE7);
                        w.Write((ushort)(plp[c] ? 0xFFFF : 8000));
                        w.Write(Collation);
                        break;
                }
                w.Write(BVarChar(result.Names[c]));
            }
            return plp;
        }

        private static void WriteValue(BinaryWriter w, ColumnKind kind, bool plp, object value)
        {
            if (kind == ColumnKind.NVarChar)
            {
                if (value == null)
                {
                    if (plp) w.Write(ulong.MaxValue); else w.Write((ushort)0xFFFF);
                    return;
                }
                byte[] text = Encoding.Unicode.GetBytes((string)value);
                if (plp)
                {
                    w.Write((ulong)text.Length);
                    if (text.Length > 0)
                    {
                        w.Write(text.Length);
                        w.Write(text);
                    }
                    w.Write(0);
                }
                else
                {
                    w.Write((ushort)text.Length);
                    w.Write(text);
                }
                return;
            }
            if (value == null)
            {
                w.Write((byte)0);
                return;
            }
            switch (kind)
            {
                case ColumnKind.Int: w.Write((byte)8); w.Write((long)value); break;
                case ColumnKind.Float: w.Write((byte)8); w.Write((double)value); break;
                case ColumnKind.Bit: w.Write((byte)1); w.Write((bool)value ? (byte)1 : (byte)0); break;
                case ColumnKind.DateTime:
                    System.DateTime date = (System.DateTime)value;
                    w.Write((byte)8);
                    w.Write((date.Date - new System.DateTime(1900, 1, 1)).Days);
                    w.Write((int)(date.TimeOfDay.Ticks * 3 / 100000));
                    break;
            }
        }
        #endregion
    }
}
