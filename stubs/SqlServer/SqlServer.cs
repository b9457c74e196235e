// A stand-in for SQL Server, not the real server: it speaks just enough TDS 7.4 for
// System.Data.SqlClient to call stored procedures (PRELOGIN, LOGIN7 and RPC; no SQL
// batches, no TLS, any login accepted), and runs the procedures of the project's T-SQL
// schema on SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace YABlog.Stubs
{
    /// <summary>
    /// SQL Server answers LOGIN7 with several ENVCHANGE tokens, among them the database and packet
    /// size. This stub sends only the collation change before LOGINACK.
    /// </summary>
    public class SqlServer
    {
        static readonly byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime epoch = new DateTime(1900, 1, 1);

        Dictionary<string, string> procedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        string conString;
        TcpListener listener;

        // Usage: SqlServer.exe <port> <schema.sql> <database file>
        public static void Main(string[] args)
        {
            new SqlServer(int.Parse(args[0]), args[1], args[2]).Run();
        }

        // Loads the schema's procedures, and runs its other batches when the database file is new
        public SqlServer(int port, string schema, string database)
        {
            bool fresh = !File.Exists(database);
            conString = "Data Source=" + database;
            using (SqliteConnection db = Open())
            {
                foreach (string batch in Regex.Split(File.ReadAllText(schema), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    Match proc = Regex.Match(batch, @"^\s*CREATE\s+PROC(?:EDURE)?\s+(\w+).*?\bAS\b(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    if (proc.Success)
                    {
                        procedures[proc.Groups[1].Value] = proc.Groups[2].Value;
                    }
                    else if (fresh && batch.Trim() != "")
                    {
                        string sql = Regex.Replace(batch, @"\bINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)", "INTEGER", RegexOptions.IgnoreCase);
                        new SqliteCommand(Regex.Replace(sql, @"\(\s*MAX\s*\)", "", RegexOptions.IgnoreCase), db).ExecuteNonQuery();
                    }
                }
            }
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
        }

        // Serves each connection on its own thread until the process ends
        public void Run()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        SqliteConnection Open()
        {
            SqliteConnection db = new SqliteConnection(conString);
            db.Open();
            return db;
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                int packetSize = 4096;
                byte type;
                byte[] msg;
                while ((msg = Read(stream, out type)) != null)
                {
                    MemoryStream answer = new MemoryStream();
                    BinaryWriter w = new BinaryWriter(answer);
                    if (type == 0x12)
                    {
                        // PRELOGIN: version 16.0, encryption not supported
                        w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2 });
                    }
                    else if (type == 0x10)
                    {
                        packetSize = BitConverter.ToInt32(msg, 8);
                        w.Write((byte)0xE3);
                        w.Write((short)8);
                        w.Write((byte)7);
                        w.Write((byte)5);
                        w.Write(collation);
                        w.Write((byte)0);
                        byte[] name = Encoding.Unicode.GetBytes("SqlServer stand-in");
                        w.Write((byte)0xAD);
                        w.Write((short)(10 + name.Length));
                        w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(name.Length / 2) });
                        w.Write(name);
                        w.Write(new byte[] { 16, 0, 0, 0 });
                        Done(w, 0xFD, 0, 0, 0);
                    }
                    else if (type == 0x03)
                    {
                        Call(msg, w);
                    }
                    else
                    {
                        // Messages of any other type, such as SQL batches and attention signals,
                        // are dropped with no reply. SQL Server answers each of them, so a client
                        // that sends one here waits.
                        continue;
                    }
                    Send(stream, answer.ToArray(), packetSize);
                }
            }
        }

        // Reads one message, which may span several packets
        static byte[] Read(Stream stream, out byte type)
        {
            MemoryStream msg = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!Fill(stream, header))
                {
                    return null;
                }
                byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
                if (!Fill(stream, body))
                {
                    return null;
                }
                msg.Write(body, 0, body.Length);
                type = header[0];
            }
            while ((header[1] & 1) == 0);
            return msg.ToArray();
        }

        static bool Fill(Stream stream, byte[] buffer)
        {
            for (int n = 0, read; n < buffer.Length; n += read)
            {
                if ((read = stream.Read(buffer, n, buffer.Length - n)) <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        static void Send(Stream stream, byte[] data, int packetSize)
        {
            byte id = 1;
            for (int at = 0; at < data.Length; at += packetSize - 8)
            {
                int n = Math.Min(packetSize - 8, data.Length - at);
                byte[] header = { 4, (byte)(at + n == data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 };
                stream.Write(header, 0, 8);
                stream.Write(data, at, n);
            }
        }

        static string Chars(byte[] msg, ref int at, int count)
        {
            string s = Encoding.Unicode.GetString(msg, at, 2 * count);
            at += 2 * count;
            return s;
        }

        // Runs an RPC request's procedure with its parameters and writes the result tokens
        void Call(byte[] msg, BinaryWriter w)
        {
            int at = BitConverter.ToInt32(msg, 0) + 2;
            string name = Chars(msg, ref at, BitConverter.ToUInt16(msg, at - 2));
            at += 2;
            try
            {
                string body;
                if (!procedures.TryGetValue(name, out body))
                {
                    throw new Exception("Could not find stored procedure '" + name + "'.");
                }
                // This lock lets only one call run at a time across all connections, while SQL
                // Server runs calls from different sessions concurrently.
                lock (procedures)
                using (SqliteConnection db = Open())
                using (SqliteCommand cmd = new SqliteCommand(body, db))
                {
                    while (at < msg.Length)
                    {
                        // Value skips each parameter's status flags. OUTPUT parameters are
                        // therefore treated as input and get no RETURNVALUE token back, unlike on
                        // SQL Server.
                        int length = msg[at++];
                        string param = Chars(msg, ref at, length);
                        cmd.Parameters.AddWithValue(param, Value(msg, ref at));
                    }
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.FieldCount == 0)
                        {
                            Done(w, 0xFF, 0x10, 0xC3, reader.RecordsAffected);
                        }
                        else
                        {
                            Rows(reader, w);
                        }
                    }
                }
                // RETURNSTATUS is always 0 here, where SQL Server sends the value of the
                // procedure's RETURN.
                w.Write((byte)0x79);
                w.Write(0);
                Done(w, 0xFE, 0, 0, 0);
            }
            catch (Exception e)
            {
                w.BaseStream.SetLength(0);
                byte[] text = Encoding.Unicode.GetBytes(e.Message);
                w.Write((byte)0xAA);
                w.Write((short)(14 + text.Length));
                // Every failure is reported as error 50000, state 1, class 16, carrying the
                // exception's message. SQL Server gives each error its own number, such as 2812
                // for an unknown procedure.
                w.Write(50000);
                w.Write(new byte[] { 1, 16 });
                w.Write((short)e.Message.Length);
                w.Write(text);
                w.Write(new byte[] { 0, 0, 0, 0, 0, 0 });
                Done(w, 0xFE, 2, 0, 0);
            }
        }

        // Reads one parameter's status and value: INTN, NVARCHAR or DATETIMN
        static object Value(byte[] msg, ref int at)
        {
            byte type = msg[at + 1];
            at += 2;
            if (type == 0x26 || type == 0x6F)
            {
                int length = msg[at + 1];
                at += 2 + length;
                if (length == 0)
                {
                    return DBNull.Value;
                }
                if (type == 0x26)
                {
                    return BitConverter.ToInt32(msg, at - 4);
                }
                return epoch.AddDays(BitConverter.ToInt32(msg, at - 8)).AddTicks(BitConverter.ToUInt32(msg, at - 4) * 100000L / 3);
            }
            if (type != 0xE7)
            {
                throw new NotSupportedException("Parameter type " + type + " is not supported.");
            }
            bool plp = BitConverter.ToUInt16(msg, at) == 0xFFFF;
            at += 7;
            if (!plp)
            {
                int length = BitConverter.ToUInt16(msg, at);
                at += 2;
                return length == 0xFFFF ? (object)DBNull.Value : Chars(msg, ref at, length / 2);
            }
            bool isNull = BitConverter.ToUInt64(msg, at) == ulong.MaxValue;
            at += 8;
            if (isNull)
            {
                return DBNull.Value;
            }
            StringBuilder s = new StringBuilder();
            for (int chunk; (chunk = BitConverter.ToInt32(msg, at)) != 0; )
            {
                at += 4;
                s.Append(Chars(msg, ref at, chunk / 2));
            }
            at += 4;
            return s.ToString();
        }

        // Sends a result set: integers as INTN, datetimes as DATETIMN, all else as NVARCHAR(MAX)
        static void Rows(SqliteDataReader reader, BinaryWriter w)
        {
            int n = reader.FieldCount;
            TypeCode[] types = new TypeCode[n];
            w.Write((byte)0x81);
            w.Write((short)n);
            for (int i = 0; i < n; i++)
            {
                types[i] = Type.GetTypeCode(reader.GetFieldType(i));
                w.Write(0);
                w.Write((short)1);
                if (types[i] >= TypeCode.SByte && types[i] <= TypeCode.UInt64)
                {
                    // SQL Server describes each column by its declared type. Here every integer
                    // width goes out as a 4-byte int, so a value beyond Int32 makes
                    // Convert.ToInt32 throw and the call ends in an error.
                    types[i] = TypeCode.Int32;
                    w.Write(new byte[] { 0x26, 4 });
                }
                else if (types[i] == TypeCode.DateTime)
                {
                    w.Write(new byte[] { 0x6F, 8 });
                }
                else
                {
                    types[i] = TypeCode.String;
                    w.Write(new byte[] { 0xE7, 0xFF, 0xFF });
                    w.Write(collation);
                }
                w.Write((byte)reader.GetName(i).Length);
                w.Write(Encoding.Unicode.GetBytes(reader.GetName(i)));
            }
            int count = 0;
            for (; reader.Read(); count++)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < n; i++)
                {
                    bool isNull = reader.IsDBNull(i);
                    if (types[i] == TypeCode.Int32)
                    {
                        w.Write((byte)(isNull ? 0 : 4));
                        if (!isNull)
                        {
                            w.Write(Convert.ToInt32(reader.GetValue(i)));
                        }
                    }
                    else if (types[i] == TypeCode.DateTime)
                    {
                        w.Write((byte)(isNull ? 0 : 8));
                        if (!isNull)
                        {
                            DateTime d = reader.GetDateTime(i);
                            w.Write((d.Date - epoch).Days);
                            w.Write((int)(d.TimeOfDay.Ticks * 3 / 100000));
                        }
                    }
                    else if (isNull)
                    {
                        w.Write(-1L);
                    }
                    else
                    {
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                        w.Write((long)text.Length);
                        if (text.Length > 0)
                        {
                            w.Write(text.Length);
                            w.Write(text);
                        }
                        w.Write(0);
                    }
                }
            }
            Done(w, 0xFF, 0x10, 0xC1, count);
        }

        static void Done(BinaryWriter w, byte token, short status, short command, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }
    }
}
