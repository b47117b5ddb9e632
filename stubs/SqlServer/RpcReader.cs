// A stand-in for SQL Server, for running QUABETO.ComLib where no SQL Server can be had: not SQL Server itself.
// Reads the parameters of an RPC request, in the types that System.Data.SqlClient sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    internal class RpcReader
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private readonly byte[] m_data;
        private int m_nPos;

        public RpcReader(byte[] data, int pos)
        {
            m_data = data;
            m_nPos = pos;
        }

        public bool HasParameter
        {
            get { return m_nPos < m_data.Length && m_data[m_nPos] != 0x80 && m_data[m_nPos] != 0xFF; }
        }

        public KeyValuePair<string, object> ReadParameter()
        {
            int nameLength = Byte();
            string name = Encoding.Unicode.GetString(m_data, m_nPos, nameLength * 2);
            m_nPos += nameLength * 2 + 1; // name, status
            byte type = (byte)Byte();
            return new KeyValuePair<string, object>(name, ReadValue(type));
        }

        private object ReadValue(byte type)
        {
            switch (type)
            {
                case 0x26: // INTN
                    Byte();
                    switch (Byte())
                    {
                        case 0: return null;
                        case 1: return (long)Bytes(1)[0];
                        case 2: return (long)BitConverter.ToInt16(Bytes(2), 0);
                        case 4: return (long)BitConverter.ToInt32(Bytes(4), 0);
                        default: return BitConverter.ToInt64(Bytes(8), 0);
                    }
                case 0x68: // BITN
                    Byte();
                    return Byte() == 0 ? null : (object)(Byte() != 0);
                case 0x6D: // FLTN
                    Byte();
                    switch (Byte())
                    {
                        case 0: return null;
                        case 4: return (double)BitConverter.ToSingle(Bytes(4), 0);
                        default: return BitConverter.ToDouble(Bytes(8), 0);
                    }
                // Money, decimal and numeric parameters are returned as double in this stub, so
                // they can lose digits that SQL Server keeps exact.
                case 0x6E: // MONEYN
                    Byte();
                    switch (Byte())
                    {
                        case 0: return null;
                        case 4: return BitConverter.ToInt32(Bytes(4), 0) / 10000.0;
                        default:
                            long high = BitConverter.ToInt32(Bytes(4), 0);
                            long low = BitConverter.ToUInt32(Bytes(4), 0);
                            return ((high << 32) | low) / 10000.0;
                    }
                case 0x6F: // DATETIMN
                    Byte();
                    switch (Byte())
                    {
                        case 0: return null;
                        case 4:
                            int days = BitConverter.ToUInt16(Bytes(2), 0);
                            return new System.DateTime(1900, 1, 1).AddDays(days).AddMinutes(BitConverter.ToUInt16(Bytes(2), 0));
                        default:
                            int day = BitConverter.ToInt32(Bytes(4), 0);
                            long ticks300 = BitConverter.ToInt32(Bytes(4), 0);
                            return new System.DateTime(1900, 1, 1).AddDays(day).AddTicks(ticks300 * 100000 / 3);
                    }
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    Byte();
                    Byte();
                    int scale = Byte();
                    int length = Byte();
                    if (length == 0) return null;
                    bool positive = Byte() == 1;
                    byte[] magnitude = Bytes(length - 1);
                    decimal value = 0;
                    for (int i = magnitude.Length - 1; i >= 0; i--) value = value * 256 + magnitude[i];
                    for (int i = 0; i < scale; i++) value /= 10;
                    return (double)(positive ? value : -value);
                case 0xA7: // BIGVARCHAR
                case 0xAF: // BIGCHAR
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                    int maxLength = BitConverter.ToUInt16(Bytes(2), 0);
                    Bytes(5); // collation
                    byte[] text = maxLength == 0xFFFF ? Plp() : Short();
                    if (text == null) return null;
                    // Varchar and char text is decoded as Latin-1 here whatever the collation
                    // says, while SQL Server uses the collation's code page.
                    return (type == 0xE7 || type == 0xEF) ? Encoding.Unicode.GetString(text) : Latin1.GetString(text);
                default:
                    // Any other parameter type, such as uniqueidentifier or varbinary, stops the
                    // read here, where SQL Server accepts it.
                    throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
            }
        }

        private byte[] Short()
        {
            int length = BitConverter.ToUInt16(Bytes(2), 0);
            return length == 0xFFFF ? null : Bytes(length);
        }

        private byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(Bytes(8), 0);
            if (total == ulong.MaxValue) return null;
            MemoryStream value = new MemoryStream();
            int chunk;
            while ((chunk = BitConverter.ToInt32(Bytes(4), 0)) > 0)
            {
                value.Write(Bytes(chunk), 0, chunk);
            }
            return value.ToArray();
        }

        private int Byte()
        {
            return m_data[m_nPos++];
        }

        private byte[] Bytes(int count)
        {
            byte[] result = new byte[count];
            Buffer.BlockCopy(m_data, m_nPos, result, 0, count);
            m_nPos += count;
            return result;
        }
    }
}
