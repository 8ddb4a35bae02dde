// Stand-in for Microsoft SQL Server; not part of the module. A TDS 7.4 server on 127.0.0.1 that
// hands each statement on to an in-memory SQLite database, rewriting the T-SQL that SQLite lacks.
// Usage: SqlServer PORT schema.sql [data.sql ...]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

static class Program
{
    static readonly SqliteConnection Db = new SqliteConnection("Data Source=:memory:");
    static readonly byte[] Collation = { 9, 4, 0xD0, 0, 0x34 };

    static void Main(string[] args)
    {
        Db.Open();
        for (int i = 1; i < args.Length; i++)
        {
            new SqliteCommand(Rewrite(File.ReadAllText(args[i])), Db).ExecuteNonQuery();
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("SQL Server stand-in on 127.0.0.1," + args[0]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)).Start();
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        {
            Stream stream = client.GetStream();
            byte type;
            byte[] message;
            while ((message = Read(stream, out type)) != null)
            {
                MemoryStream output = new MemoryStream();
                BinaryWriter w = new BinaryWriter(output);
                switch (type)
                {
                    case 0x12: // PRELOGIN: version 16.0, encryption not supported, no instance, no MARS
                        w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2, 0, 0 });
                        break;
                    case 0x10: // LOGIN7: any login is taken; LOGINACK for TDS 7.4, then the collation
                        byte[] name = Encoding.Unicode.GetBytes("SQLite");
                        w.Write((byte)0xAD);
                        w.Write((ushort)(10 + name.Length));
                        w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(name.Length / 2) });
                        w.Write(name);
                        w.Write(new byte[] { 16, 0, 0, 0, 0xE3, 8, 0, 7, 5 });
                        w.Write(Collation);
                        w.Write((byte)0);
                        Done(w, 0, 0, 0);
                        break;
                    case 0x01: // SQL batch after its ALL_HEADERS
                        int start = BitConverter.ToInt32(message, 0);
                        Execute(w, Encoding.Unicode.GetString(message, start, message.Length - start), null);
                        break;
                    case 0x03:
                        Rpc(w, message);
                        break;
                    default:
                        continue;
                }
                Send(stream, output.ToArray());
            }
        }
    }

    static byte[] Read(Stream stream, out byte type)
    {
        MemoryStream message = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        do
        {
            if (!Fill(stream, header)) return null;
            byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];
            if (!Fill(stream, payload)) return null;
            message.Write(payload, 0, payload.Length);
        } while ((header[1] & 1) == 0);
        type = header[0];
        return message.ToArray();
    }

    static bool Fill(Stream stream, byte[] buffer)
    {
        try
        {
            for (int n = 0, read; n < buffer.Length; n += read)
            {
                if ((read = stream.Read(buffer, n, buffer.Length - n)) == 0) return false;
            }
            return true;
        }
        catch (IOException)
        {
            return false;
        }
    }

    static void Send(Stream stream, byte[] data)
    {
        int sent = 0, packet = 1;
        do
        {
            int length = Math.Min(4088, data.Length - sent);
            bool last = sent + length == data.Length;
            stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, (byte)packet++, 0 }, 0, 8);
            stream.Write(data, sent, length);
            sent += length;
        } while (sent < data.Length);
    }

    // RPC sp_executesql: the statement, the parameter list (not needed by SQLite), then the parameters
    static void Rpc(BinaryWriter w, byte[] message)
    {
        BinaryReader r = new BinaryReader(new MemoryStream(message));
        r.BaseStream.Position = r.ReadInt32();
        ushort nameLength = r.ReadUInt16();
        // The procedure name or id of the RPC is skipped and the call always runs as
        // sp_executesql, whereas SQL Server runs the procedure that is named.
        r.ReadBytes(nameLength == 0xFFFF ? 4 : nameLength * 2 + 2);
        string sql = null;
        List<SqliteParameter> parameters = new List<SqliteParameter>();
        for (int i = 0; r.BaseStream.Position < message.Length; i++)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte();
            byte type = r.ReadByte();
            object value = DBNull.Value;
            if (type == 0xE7) // NVARCHAR
            {
                r.ReadBytes(7);
                ushort length = r.ReadUInt16();
                if (length != 0xFFFF) value = Encoding.Unicode.GetString(r.ReadBytes(length));
            }
            else if (r.ReadByte() > 0 && r.ReadByte() > 0) // INTN (int) or DATETIMN
            {
                if (type == 0x26) value = r.ReadInt32();
                else value = new DateTime(1900, 1, 1).AddDays(r.ReadInt32()).AddMilliseconds(r.ReadUInt32() * 10 / 3.0);
            }
            if (i == 0) sql = (string)value;
            else if (i > 1) parameters.Add(new SqliteParameter(name, value));
        }
        Execute(w, sql, parameters);
    }

    static void Execute(BinaryWriter w, string sql, List<SqliteParameter> parameters)
    {
        string[] names;
        List<object[]> rows = new List<object[]>();
        int affected;
        try
        {
            // All clients share the one SQLite connection and run one statement at a time, whereas
            // SQL Server runs sessions side by side.
            lock (Db)
            {
                using (SqliteCommand command = new SqliteCommand(Rewrite(sql), Db))
                {
                    if (parameters != null) command.Parameters.AddRange(parameters);
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        names = new string[reader.FieldCount];
                        for (int i = 0; i < names.Length; i++) names[i] = reader.GetName(i);
                        while (reader.Read())
                        {
                            object[] row = new object[names.Length];
                            reader.GetValues(row);
                            rows.Add(row);
                        }
                        affected = reader.RecordsAffected;
                    }
                }
            }
        }
        catch (SqliteException e)
        {
            byte[] text = Encoding.Unicode.GetBytes(e.Message);
            w.Write((byte)0xAA);
            w.Write((ushort)(text.Length + 14));
            // Every SQLite failure is sent as error 50000, state 1, class 16, whereas SQL Server
            // sends the number and severity of each error.
            w.Write(50000);
            w.Write(new byte[] { 1, 16 });
            w.Write((ushort)(text.Length / 2));
            w.Write(text);
            w.Write(new byte[6]);
            Done(w, 2, 0, 0);
            return;
        }
        if (names.Length == 0)
        {
            Done(w, 0x10, 0xC3, affected);
            return;
        }
        // SQLite types each value: a column is bigint, float or nvarchar after the values it holds
        int[] kinds = new int[names.Length];
        foreach (object[] row in rows)
        {
            for (int i = 0; i < row.Length; i++)
            {
                if (row[i] is string) kinds[i] = 2;
                else if (row[i] is double) kinds[i] = Math.Max(kinds[i], 1);
            }
        }
        w.Write((byte)0x81);
        w.Write((ushort)names.Length);
        for (int i = 0; i < names.Length; i++)
        {
            w.Write(0);
            w.Write((ushort)1);
            if (kinds[i] == 2)
            {
                w.Write((byte)0xE7);
                w.Write((ushort)8000);
                w.Write(Collation);
            }
            else
            {
                // Integer columns are sent as 8-byte INTN even where the schema declares int, and
                // text columns as nvarchar(4000), whereas SQL Server sends each column's declared
                // type.
                w.Write(new byte[] { (byte)(kinds[i] == 0 ? 0x26 : 0x6D), 8 });
            }
            w.Write((byte)names[i].Length);
            w.Write(Encoding.Unicode.GetBytes(names[i]));
        }
        foreach (object[] row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                if (kinds[i] == 2)
                {
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(row[i], CultureInfo.InvariantCulture));
                    w.Write(row[i] is DBNull ? (ushort)0xFFFF : (ushort)text.Length);
                    w.Write(text);
                }
                else if (row[i] is DBNull) w.Write((byte)0);
                else
                {
                    w.Write((byte)8);
                    if (kinds[i] == 0) w.Write(Convert.ToInt64(row[i]));
                    else w.Write(Convert.ToDouble(row[i]));
                }
            }
        }
        Done(w, 0x10, 0xC1, rows.Count);
    }

    static void Done(BinaryWriter w, ushort status, ushort command, long count)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write(command);
        w.Write(count);
    }

    // IDENTITY(seed, step) becomes SQLite's INTEGER PRIMARY KEY; TOP n becomes LIMIT n at the end of its select
    static string Rewrite(string sql)
    {
        // Only int IDENTITY and TOP n are rewritten; any other T-SQL reaches SQLite as written.
        sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "INTEGER", RegexOptions.IgnoreCase);
        Match top;
        while ((top = Regex.Match(sql, @"\btop\s+(\d+)\s", RegexOptions.IgnoreCase)).Success)
        {
            int end = top.Index, depth = 0;
            while (end < sql.Length && (depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0) >= 0) end++;
            int body = top.Index + top.Length;
            sql = sql.Substring(0, top.Index) + sql.Substring(body, end - body) + " LIMIT " + top.Groups[1].Value + " " + sql.Substring(end);
        }
        return sql;
    }
}
