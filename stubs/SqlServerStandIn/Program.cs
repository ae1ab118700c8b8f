// Stand-in for SQL Server: listens on 127.0.0.1 and speaks the part of TDS 7.4 that
// System.Data.SqlClient uses (PRELOGIN without encryption, LOGIN7, SQL batches). Each batch runs on
// PostgreSQL, with T-SQL's WITH (nolock) hint dropped; its rows come back as TDS result sets.
// Usage: SqlServerStandIn <port> <PostgreSQL connection string>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Npgsql;

namespace SqlServerStandIn
{
    static class Program
    {
        /// <summary>
        /// Replies are cut into 4096-byte packets whatever packet size the client asks for at
        /// login, unlike SQL Server, which agrees to the requested size and reports it back.
        /// </summary>
        const int PacketSize = 4096;
        const byte PreLogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Attention = 0x06, Reply = 0x04;
        // LCID 1033 (0x0409) with the case-insensitive, accent-sensitive flags and sort id 52.
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly Regex NoLock = new Regex(@"\s+WITH\s*\(\s*nolock\s*\)", RegexOptions.IgnoreCase);

        static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:{0}", args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, args[1])).Start();
            }
        }

        static void Serve(TcpClient client, string pgConn)
        {
            try
            {
                using (client)
                using (NpgsqlConnection pg = new NpgsqlConnection(pgConn))
                {
                    pg.Open();
                    NetworkStream net = client.GetStream();
                    byte type;
                    byte[] msg;
                    while ((msg = Receive(net, out type)) != null)
                    {
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter w = new BinaryWriter(reply);
                        if (type == PreLogin)
                            WritePreLogin(w);
                        else if (type == Login7)
                            WriteLoginAck(w);
                        else if (type == SqlBatch)
                            RunBatch(w, pg, msg);
                        else if (type == Attention)
                            WriteDone(w, 0x20, 0, 0);
                        Send(net, reply.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("connection ended: {0}", e.Message);
            }
        }

        /// <summary>Joins the packets of one message; null when the client has gone.</summary>
        static byte[] Receive(Stream net, out byte type)
        {
            MemoryStream data = new MemoryStream();
            byte[] head = new byte[8];
            type = 0;
            do
            {
                if (!Fill(net, head))
                    return null;
                type = head[0];
                byte[] body = new byte[((head[2] << 8) | head[3]) - 8];
                if (!Fill(net, body))
                    return null;
                data.Write(body, 0, body.Length);
            } while ((head[1] & 0x01) == 0);
            return data.ToArray();
        }

        static bool Fill(Stream net, byte[] buf)
        {
            for (int n = 0, r; n < buf.Length; n += r)
            {
                if ((r = net.Read(buf, n, buf.Length - n)) <= 0)
                    return false;
            }
            return true;
        }

        /// <summary>Splits a reply into packets of at most PacketSize bytes, the last marked end of message.</summary>
        static void Send(Stream net, byte[] data)
        {
            int pos = 0;
            byte id = 1;
            do
            {
                int len = Math.Min(PacketSize - 8, data.Length - pos);
                bool last = pos + len == data.Length;
                net.Write(new byte[] { Reply, (byte)(last ? 1 : 0), (byte)((len + 8) >> 8), (byte)(len + 8), 0, 0, id++, 0 }, 0, 8);
                net.Write(data, pos, len);
                pos += len;
            } while (pos < data.Length);
        }

        /// <summary>
        /// The client's PRELOGIN options are never read, so every client gets this same fixed
        /// reply.
        /// </summary>
        static void WritePreLogin(BinaryWriter w)
        {
            // VERSION at offset 11 (6 bytes), ENCRYPTION at 17 (1 byte): 2 = not supported, so no TLS.
            w.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02 });
        }

        /// <summary>
        /// Any LOGIN7 is accepted without reading the user, password or database, unlike SQL
        /// Server, which checks the login and reports a failure.
        /// </summary>
        static void WriteLoginAck(BinaryWriter w)
        {
            // ENVCHANGE 7: the SQL collation, new value only.
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + Collation.Length));
            w.Write((byte)7);
            w.Write((byte)Collation.Length);
            w.Write(Collation);
            w.Write((byte)0);

            string name = "SqlServerStandIn";
            w.Write((byte)0xAD);
            w.Write((ushort)(10 + 2 * name.Length));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            WriteBVarChar(w, name);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            WriteDone(w, 0, 0, 0);
        }

        static void RunBatch(BinaryWriter w, NpgsqlConnection pg, byte[] msg)
        {
            int headers = BitConverter.ToInt32(msg, 0);
            string sql = NoLock.Replace(Encoding.Unicode.GetString(msg, headers, msg.Length - headers), "");
            try
            {
                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, pg))
                using (NpgsqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                    {
                        WriteDone(w, 0x10, 0, Math.Max(reader.RecordsAffected, 0));
                        return;
                    }

                    char[] kinds = WriteColumns(w, reader);
                    long rows = 0;
                    while (reader.Read())
                    {
                        w.Write((byte)0xD1);
                        for (int i = 0; i < kinds.Length; i++)
                            WriteValue(w, kinds[i], reader.IsDBNull(i) ? null : reader.GetValue(i));
                        rows++;
                    }
                    WriteDone(w, 0x10, 0xC1, rows);
                }
            }
            catch (Exception e)
            {
                string text = e is PostgresException pe ? pe.MessageText : e.Message;
                w.Write((byte)0xAA);
                w.Write((ushort)(4 + 1 + 1 + 2 + 2 * text.Length + 1 + 1 + 4));
                // Every failure goes out as error 50000 with state 1 and severity 16, carrying the
                // PostgreSQL text, whereas SQL Server gives each error its own number, such as 208
                // for an unknown table.
                w.Write(50000);
                w.Write((byte)1);
                w.Write((byte)16);
                w.Write((ushort)text.Length);
                w.Write(Encoding.Unicode.GetBytes(text));
                WriteBVarChar(w, "");
                WriteBVarChar(w, "");
                w.Write(1);
                WriteDone(w, 0x02, 0, 0);
            }
        }

        /// <summary>
        /// COLMETADATA; each column becomes i (int), l (bigint), f (float), b (bit) or s (nvarchar).
        /// </summary>
        static char[] WriteColumns(BinaryWriter w, NpgsqlDataReader reader)
        {
            char[] kinds = new char[reader.FieldCount];
            w.Write((byte)0x81);
            w.Write((ushort)kinds.Length);
            for (int i = 0; i < kinds.Length; i++)
            {
                Type t = reader.GetFieldType(i);
                // Dates, times and every type not listed here go out as nvarchar text, and decimal
                // goes out as float, unlike SQL Server, which sends each with its own TDS type.
                kinds[i] = t == typeof(int) || t == typeof(short) ? 'i' : t == typeof(long) ? 'l' : t == typeof(bool) ? 'b' :
                    t == typeof(double) || t == typeof(float) || t == typeof(decimal) ? 'f' : 's';
                w.Write(0);
                w.Write((ushort)0x0001);
                switch (kinds[i])
                {
                    case 'i': w.Write(new byte[] { 0x26, 4 }); break;
                    case 'l': w.Write(new byte[] { 0x26, 8 }); break;
                    case 'f': w.Write(new byte[] { 0x6D, 8 }); break;
                    case 'b': w.Write(new byte[] { 0x68, 1 }); break;
                    default:
                        w.Write((byte)0xE7);
                        w.Write((ushort)8000);
                        w.Write(Collation);
                        break;
                }
                WriteBVarChar(w, reader.GetName(i));
            }
            return kinds;
        }

        static void WriteValue(BinaryWriter w, char kind, object value)
        {
            if (value == null)
            {
                if (kind == 's')
                    w.Write((ushort)0xFFFF);
                else
                    w.Write((byte)0);
                return;
            }

            switch (kind)
            {
                case 'i':
                    w.Write((byte)4);
                    w.Write(Convert.ToInt32(value));
                    break;
                case 'l':
                    w.Write((byte)8);
                    w.Write((long)value);
                    break;
                case 'f':
                    w.Write((byte)8);
                    w.Write(Convert.ToDouble(value));
                    break;
                case 'b':
                    w.Write((byte)1);
                    w.Write((bool)value);
                    break;
                default:
                    string text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                    if (text.Length > 4000)
                        text = text.Substring(0, 4000);
                    w.Write((ushort)(2 * text.Length));
                    w.Write(Encoding.Unicode.GetBytes(text));
                    break;
            }
        }

        static void WriteBVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        static void WriteDone(BinaryWriter w, ushort status, ushort command, long rows)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write(command);
            w.Write(rows);
        }
    }
}
