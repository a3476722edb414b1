// Part of the stand-in (see Program.cs): a plain stand-in for SQL Server. It speaks just enough
// TDS 7.4 for SqlClient's pre-login, login and sp_executesql calls, and answers the one lookup
// query shape that SycmIndexTransfor sends from the tables in data/. Anything else gets an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace StandIn
{
    public static class TdsServer
    {
        private const int PacketSize = 4096;

        // Latin1_General_CI_AS
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        // SELECT a.[col],b.[value] FROM f_SplitToNvarchar(@cols,',') a left join [db].[dbo].[table] b
        // WITH(NOLOCK) on a.col = b.[key] order by a.id
        private static readonly Regex LookupQuery = new Regex(
            @"^\s*SELECT\s+a\.\[col\]\s*,\s*b\.\[value\]\s+FROM\s+f_SplitToNvarchar\((@\w+)\s*,\s*'(.)'\)\s+a\s+" +
            @"left\s+join\s+\[(\w+)\]\.\[dbo\]\.\[(\w+)\]\s+b(?:\s+WITH\s*\(NOLOCK\))?\s+" +
            @"on\s+a\.col\s*=\s*b\.\[(\w+)\]\s+order\s+by\s+a\.id\s*$", RegexOptions.IgnoreCase);

        public static void Start(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        switch (type)
                        {
                            case 0x12: Send(stream, PreLoginReply()); break;
                            // Any Login7 message is acknowledged without being read, so the user
                            // name, password and requested database are never checked. SQL Server
                            // checks them and rejects a failed login.
                            case 0x10: Send(stream, LoginReply()); break;
                            case 0x03: Send(stream, RpcReply(message)); break;
                            case 0x06: Send(stream, Done(0x0020, 0, 0)); break; // attention
                            default: Send(stream, ErrorReply(102, "The stand-in answers only sp_executesql calls.")); break;
                        }
                    }
                }
                catch (IOException) { }
            }
        }

        /// <summary>Joins the packets of one message; null when the client has closed.</summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            type = 0;
            var message = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                if (!ReadFully(stream, header)) return null;
                type = header[0];
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(stream, body)) return null;
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) return message.ToArray();
            }
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int offset = 0; offset < buffer.Length;)
            {
                int n = stream.Read(buffer, offset, buffer.Length - offset);
                if (n == 0) return false;
                offset += n;
            }
            return true;
        }

        /// <summary>Sends a tabular-result message, split into packets of at most PacketSize bytes.</summary>
        private static void Send(Stream stream, byte[] payload)
        {
            byte packetId = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, payload.Length - offset);
                bool last = offset + length == payload.Length;
                var packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < payload.Length);
        }

        private static byte[] PreLoginReply()
        {
            // Options VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, then their data.
            byte[][] data = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[4], new byte[] { 0x00 } };
            var reply = new MemoryStream();
            int offset = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                reply.WriteByte((byte)i);
                reply.WriteByte((byte)(offset >> 8));
                reply.WriteByte((byte)offset);
                reply.WriteByte(0);
                reply.WriteByte((byte)data[i].Length);
                offset += data[i].Length;
            }
            reply.WriteByte(0xFF);
            foreach (var d in data) reply.Write(d, 0, d.Length);
            return reply.ToArray();
        }

        private static byte[] LoginReply()
        {
            var ack = new MemoryStream();
            ack.WriteByte(0x01); // SQL interface
            ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }, 0, 4); // TDS 7.4
            WriteBVarChar(ack, "StandIn");
            ack.Write(new byte[] { 16, 0, 0, 0 }, 0, 4);
            var reply = new MemoryStream();
            reply.WriteByte(0xAD);
            WriteUInt16(reply, (int)ack.Length);
            ack.WriteTo(reply);
            // ENVCHANGE: the default collation and the packet size.
            reply.Write(new byte[] { 0xE3, 8, 0, 7, 5 }, 0, 5);
            reply.Write(Collation, 0, 5);
            reply.WriteByte(0);
            string size = PacketSize.ToString();
            reply.Write(new byte[] { 0xE3, (byte)(size.Length * 4 + 3), 0, 4 }, 0, 4);
            WriteBVarChar(reply, size);
            WriteBVarChar(reply, size);
            reply.Write(Done(0, 0, 0), 0, 13);
            return reply.ToArray();
        }

        private static byte[] RpcReply(byte[] message)
        {
            int p = BitConverter.ToInt32(message, 0); // skip ALL_HEADERS
            int nameLength = BitConverter.ToUInt16(message, p);
            p += 2;
            // Only a call by ProcID 10 (sp_executesql) is accepted here, while SQL Server also
            // runs named procedures and its other system procedures.
            if (nameLength != 0xFFFF || BitConverter.ToUInt16(message, p) != 10)
                return ErrorReply(2812, "The stand-in answers only sp_executesql calls.");
            p += 4; // ProcID and OptionFlags
            var values = new List<string>();
            var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            while (p < message.Length)
            {
                string name = Encoding.Unicode.GetString(message, p + 1, message[p] * 2);
                p += 1 + message[p] * 2 + 1; // name, status flags
                if (message[p] != 0xE7) return ErrorReply(8016, "The stand-in takes only NVARCHAR parameters.");
                int maxLength = BitConverter.ToUInt16(message, p + 1);
                p += 8; // type, max length, collation
                string value = maxLength == 0xFFFF ? ReadPlp(message, ref p) : ReadNVarCharValue(message, ref p);
                values.Add(value);
                parameters[name] = value;
            }
            if (values.Count < 1) return ErrorReply(8144, "sp_executesql expects @stmt.");
            var match = LookupQuery.Match(values[0]);
            if (!match.Success) return ErrorReply(102, "The stand-in answers only the lookup query shape.");
            Table table = Tables.Find(match.Groups[3].Value, match.Groups[4].Value);
            if (table == null)
                return ErrorReply(208, $"Invalid object name '{match.Groups[3].Value}.dbo.{match.Groups[4].Value}'.");
            if (!string.Equals(table.KeyColumn, match.Groups[5].Value, StringComparison.OrdinalIgnoreCase))
                return ErrorReply(207, $"Invalid column name '{match.Groups[5].Value}'.");
            string list;
            if (!parameters.TryGetValue(match.Groups[1].Value, out list))
                return ErrorReply(137, $"Must declare the scalar variable \"{match.Groups[1].Value}\".");

            var reply = new MemoryStream();
            reply.WriteByte(0x81); // COLMETADATA: col, value as NVARCHAR(4000), nullable
            WriteUInt16(reply, 2);
            foreach (var column in new[] { "col", "value" })
            {
                reply.Write(new byte[] { 0, 0, 0, 0, 0x01, 0x00, 0xE7, 0x40, 0x1F }, 0, 9);
                reply.Write(Collation, 0, 5);
                WriteBVarChar(reply, column);
            }
            var pieces = list == null ? new string[0] : list.Split(match.Groups[2].Value[0]);
            foreach (var piece in pieces)
            {
                reply.WriteByte(0xD1); // ROW
                WriteNVarCharValue(reply, piece);
                WriteNVarCharValue(reply, Tables.Lookup(table, piece));
            }
            reply.Write(Done(0x0010, 0xC1, pieces.Length), 0, 13);
            return reply.ToArray();
        }

        private static string ReadNVarCharValue(byte[] message, ref int p)
        {
            int length = BitConverter.ToUInt16(message, p);
            p += 2;
            if (length == 0xFFFF) return null;
            p += length;
            return Encoding.Unicode.GetString(message, p - length, length);
        }

        private static string ReadPlp(byte[] message, ref int p)
        {
            ulong total = BitConverter.ToUInt64(message, p);
            p += 8;
            if (total == ulong.MaxValue) return null;
            var text = new MemoryStream();
            while (true)
            {
                int length = BitConverter.ToInt32(message, p);
                p += 4;
                if (length == 0) return Encoding.Unicode.GetString(text.ToArray());
                text.Write(message, p, length);
                p += length;
            }
        }

        private static byte[] ErrorReply(int number, string text)
        {
            var error = new MemoryStream();
            error.Write(BitConverter.GetBytes(number), 0, 4);
            error.WriteByte(1); // state
            error.WriteByte(16); // class: a user error, so SqlClient throws
            WriteUInt16(error, text.Length);
            error.Write(Encoding.Unicode.GetBytes(text), 0, text.Length * 2);
            WriteBVarChar(error, "StandIn");
            WriteBVarChar(error, "");
            error.Write(BitConverter.GetBytes(1), 0, 4); // line number
            var reply = new MemoryStream();
            reply.WriteByte(0xAA);
            WriteUInt16(reply, (int)error.Length);
            error.WriteTo(reply);
            reply.Write(Done(0x0002, 0, 0), 0, 13);
            return reply.ToArray();
        }

        private static byte[] Done(int status, int command, long rows)
        {
            var done = new byte[13];
            done[0] = 0xFD;
            BitConverter.GetBytes((ushort)status).CopyTo(done, 1);
            BitConverter.GetBytes((ushort)command).CopyTo(done, 3);
            BitConverter.GetBytes(rows).CopyTo(done, 5);
            return done;
        }

        private static void WriteUInt16(Stream stream, int value)
        {
            stream.WriteByte((byte)value);
            stream.WriteByte((byte)(value >> 8));
        }

        private static void WriteBVarChar(Stream stream, string text)
        {
            stream.WriteByte((byte)text.Length);
            stream.Write(Encoding.Unicode.GetBytes(text), 0, text.Length * 2);
        }

        private static void WriteNVarCharValue(Stream stream, string text)
        {
            if (text == null)
            {
                WriteUInt16(stream, 0xFFFF);
                return;
            }
            var bytes = Encoding.Unicode.GetBytes(text);
            WriteUInt16(stream, bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
