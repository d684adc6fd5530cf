// Stand-in for SQL Server, which cannot be had here: it answers SQL Server's TDS protocol on
// 127.0.0.1:1433, as far as System.Data.SqlClient and Microsoft.Data.SqlClient use it for the
// two programs' statements, and hands storage and SQL to an in-memory SQLite database.
// Start: dotnet run -- SCHEMA.sql [SCHEMA.sql ...]
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStub;

public static class TdsServer
{
    private const RegexOptions Options = RegexOptions.Singleline | RegexOptions.IgnoreCase;
    private const int PacketSize = 4096;
    private static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34]; // SQL_Latin1_General_CP1_CI_AS
    private static readonly SqliteConnection Database = new("Data Source=:memory:");
    private static readonly Dictionary<string, string> Procedures = new(StringComparer.OrdinalIgnoreCase);
    private static X509Certificate2 certificate = null!;

    public static void Main(string[] args)
    {
        Start(args);
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:1433");
        Thread.Sleep(Timeout.Infinite);
    }

    // Runs the schema files (GO separates batches; procedures are kept by name) and starts listening
    public static void Start(params string[] schemaFiles)
    {
        Database.Open();
        // In this stub YEAR returns the first four characters of its text argument, unlike SQL
        // Server, where YEAR takes a date and returns an integer.
        Database.CreateFunction("YEAR", (string date) => date[..4]);
        foreach (string batch in schemaFiles.SelectMany(file => Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline)))
        {
            // Only the body after AS is kept, and it is later run as SQLite SQL; SQL Server
            // instead compiles the procedure with its declared parameters.
            Match procedure = Regex.Match(batch, @"CREATE\s+PROCEDURE\s+(\w+).*?\bAS\b(.*)", Options);
            if (procedure.Success)
                Procedures[procedure.Groups[1].Value] = procedure.Groups[2].Value;
            else if (batch.Trim() != "")
                new SqliteCommand(batch, Database).ExecuteNonQuery();
        }

        using RSA key = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using X509Certificate2 selfSigned = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        certificate = X509CertificateLoader.LoadPkcs12(selfSigned.Export(X509ContentType.Pfx), null);

        var listener = new TcpListener(IPAddress.Loopback, 1433);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    private static void Serve(TcpClient client)
    {
        client.NoDelay = true;
        using NetworkStream network = client.GetStream();
        var handshake = new PreloginStream(network);
        Stream stream = network;
        try
        {
            while (true)
            {
                (int type, byte[] message) = ReadMessage(stream);
                if (type == 0x12) // PRELOGIN
                {
                    bool encrypt = PreloginOption(message, 1) is 1 or 3;
                    Send(stream, PreloginAnswer(encrypt ? (byte)1 : (byte)2));
                    if (encrypt)
                    {
                        var tls = new SslStream(handshake);
                        tls.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                        handshake.Handshaking = false;
                        stream = tls;
                    }
                }
                else if (type == 0x10) // LOGIN7
                    Send(stream, LoginAnswer(message));
                else if (type == 0x01) // SQL batch, after its ALL_HEADERS
                    Send(stream, Run(Encoding.Unicode.GetString(message, BitConverter.ToInt32(message), message.Length - BitConverter.ToInt32(message)), [], 0xFD));
                else if (type == 0x03) // RPC
                    Send(stream, Rpc(message));
            }
        }
        catch (Exception)
        {
            // the client closed the connection, or sent what this stand-in does not read
        }
    }

    // One message: the payloads of its packets up to the one marked end of message
    private static (int, byte[]) ReadMessage(Stream stream)
    {
        var message = new MemoryStream();
        byte[] header = new byte[8];
        do
        {
            stream.ReadExactly(header);
            byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(payload);
            message.Write(payload);
        } while ((header[1] & 1) == 0);
        return (header[0], message.ToArray());
    }

    // A tabular response, in packets of the negotiated size
    private static void Send(Stream stream, byte[] payload)
    {
        for (int at = 0; ; at += PacketSize - 8)
        {
            int length = Math.Min(PacketSize - 8, payload.Length - at);
            bool last = at + length == payload.Length;
            stream.Write([0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 1, 0]);
            stream.Write(payload, at, length);
            if (last)
                break;
        }
        stream.Flush();
    }

    private static byte PreloginOption(byte[] message, byte option)
    {
        for (int i = 0; message[i] != 0xFF; i += 5)
            if (message[i] == option)
                return message[message[i + 1] << 8 | message[i + 2]];
        return 0;
    }

    // VERSION 16.0, ENCRYPTION as given, INSTOPT 0, MARS off
    private static byte[] PreloginAnswer(byte encryption) =>
        [0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, encryption, 0, 0];

    /// <summary>
    /// Every login is accepted without checking the user name or password, unlike SQL Server, which
    /// refuses a login with wrong credentials.
    /// </summary>
    private static byte[] LoginAnswer(byte[] login)
    {
        string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), 2 * BitConverter.ToUInt16(login, 70));
        var tokens = new BinaryWriter(new MemoryStream());
        EnvChange(tokens, 1, Text(database));
        EnvChange(tokens, 7, [5, .. Collation]);
        EnvChange(tokens, 4, Text(PacketSize.ToString()));
        byte[] name = Text("SQL Server stand-in");
        tokens.Write((byte)0xAD); // LOGINACK: SQL interface, TDS 7.4, program name and version
        tokens.Write((ushort)(name.Length + 9));
        tokens.Write([1, 0x74, 0, 0, 4, .. name, 16, 0, 0, 0]);
        Done(tokens, 0xFD, 0, 0);
        return ((MemoryStream)tokens.BaseStream).ToArray();
    }

    // sp_executesql (procedure id 10) carries the statement, its parameter list, then the parameters;
    // a stored procedure comes by name with its parameters
    private static byte[] Rpc(byte[] message)
    {
        var reader = new BinaryReader(new MemoryStream(message));
        reader.ReadBytes(reader.ReadInt32() - 4);
        int nameLength = reader.ReadUInt16();
        string procedure = nameLength == 0xFFFF ? "" : Encoding.Unicode.GetString(reader.ReadBytes(2 * nameLength));
        reader.ReadBytes(nameLength == 0xFFFF ? 4 : 2);
        var parameters = new List<(string, object)>();
        while (reader.BaseStream.Position < message.Length)
        {
            string name = Encoding.Unicode.GetString(reader.ReadBytes(2 * reader.ReadByte()));
            reader.ReadByte();
            parameters.Add((name, ReadValue(reader)));
        }
        if (nameLength == 0xFFFF)
            return Run((string)parameters[0].Item2, [.. parameters.Skip(2)], 0xFE);
        return Run(Procedures.GetValueOrDefault(procedure, "EXEC " + procedure), parameters, 0xFE);
    }

    // The parameter types these programs send: nvarchar, int, date and time
    private static object ReadValue(BinaryReader reader)
    {
        byte type = reader.ReadByte();
        if (type == 0xE7)
        {
            int maxLength = reader.ReadUInt16();
            reader.ReadBytes(5);
            if (maxLength != 0xFFFF)
            {
                int length = reader.ReadUInt16();
                return length == 0xFFFF ? DBNull.Value : Encoding.Unicode.GetString(reader.ReadBytes(length));
            }
            if (reader.ReadInt64() == -1)
                return DBNull.Value;
            var text = new MemoryStream();
            for (int chunk = reader.ReadInt32(); chunk > 0; chunk = reader.ReadInt32())
                text.Write(reader.ReadBytes(chunk));
            return Encoding.Unicode.GetString(text.ToArray());
        }
        if (type is not (0x26 or 0x28 or 0x29))
            throw new IOException("parameter type " + type + " is not supported");
        int scale = type == 0x28 ? 0 : reader.ReadByte(); // the size of an int, the scale of a time
        byte[] value = reader.ReadBytes(reader.ReadByte());
        if (value.Length == 0)
            return DBNull.Value;
        long number = 0;
        for (int i = value.Length - 1; i >= 0; i--)
            number = number << 8 | value[i];
        return type switch
        {
            0x26 => value.Length == 4 ? (int)number : number,
            0x28 => DateTime.MinValue.AddDays(number).ToString("yyyy-MM-dd"),
            _ => TimeSpan.FromTicks(number * (long)Math.Pow(10, 7 - scale)).ToString(@"hh\:mm\:ss")
        };
    }

    // Runs a statement on SQLite and answers its result sets, INT for integers and NVARCHAR for the rest
    private static byte[] Run(string sql, List<(string, object)> parameters, byte done)
    {
        // Only this single IF EXISTS … SELECT … ELSE SELECT form is rewritten for SQLite; any
        // other T-SQL control flow reaches SQLite as written.
        sql = Regex.Replace(sql, @"^\s*IF\s+EXISTS\s*(\(.*\))\s*SELECT\s+(.*?)\s+ELSE\s+SELECT\s+(.*)$", "SELECT CASE WHEN EXISTS$1 THEN (SELECT $2) ELSE (SELECT $3) END", Options);
        var tokens = new BinaryWriter(new MemoryStream());
        lock (Database)
        {
            try
            {
                using var command = new SqliteCommand(sql, Database);
                foreach ((string name, object value) in parameters)
                    command.Parameters.AddWithValue(name, value);
                using SqliteDataReader reader = command.ExecuteReader();
                do
                {
                    if (reader.FieldCount > 0)
                        ResultSet(tokens, reader, done == 0xFE ? (byte)0xFF : (byte)0xFD);
                } while (reader.NextResult());
                Done(tokens, done, 0x10, Math.Max(0, reader.RecordsAffected));
            }
            catch (SqliteException e)
            {
                byte[] text = Encoding.Unicode.GetBytes(e.Message);
                byte[] server = Text("localhost");
                tokens.Write((byte)0xAA); // ERROR: number, state, class 16, message, server, procedure, line
                tokens.Write((ushort)(text.Length + server.Length + 13));
                // Every SQLite failure comes back as error number 50000 with class 16 and SQLite's
                // own message, unlike SQL Server, which gives each error its own number.
                tokens.Write(50000);
                tokens.Write([1, 16]);
                tokens.Write((ushort)e.Message.Length);
                tokens.Write([.. text, .. server, 0, 1, 0, 0, 0]);
                Done(tokens, done, 0x02, 0);
            }
        }
        return ((MemoryStream)tokens.BaseStream).ToArray();
    }

    private static void ResultSet(BinaryWriter tokens, SqliteDataReader reader, byte done)
    {
        bool[] integer = new bool[reader.FieldCount];
        tokens.Write((byte)0x81); // COLMETADATA
        tokens.Write((ushort)reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            // Columns go out as INT when SQLite reports an integer and as NVARCHAR otherwise, so
            // dates and times arrive as text; SQL Server sends each column's declared type.
            integer[i] = reader.GetFieldType(i) == typeof(long);
            tokens.Write(0);
            tokens.Write((ushort)1); // nullable
            tokens.Write(integer[i] ? [0x26, 4] : [0xE7, 0x40, 0x1F, .. Collation]);
            tokens.Write(Text(reader.GetName(i)));
        }
        long rows = 0;
        for (; reader.Read(); rows++)
        {
            tokens.Write((byte)0xD1); // ROW
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (reader.IsDBNull(i))
                    tokens.Write(integer[i] ? [0] : [0xFF, 0xFF]);
                else if (integer[i])
                    tokens.Write([4, .. BitConverter.GetBytes((int)reader.GetInt64(i))]);
                else
                {
                    byte[] value = Encoding.Unicode.GetBytes(reader.GetString(i));
                    tokens.Write((ushort)value.Length);
                    tokens.Write(value);
                }
            }
        }
        Done(tokens, done, 0x11, rows);
    }

    private static void EnvChange(BinaryWriter tokens, byte type, byte[] value)
    {
        tokens.Write((byte)0xE3);
        tokens.Write((ushort)(value.Length + 2));
        tokens.Write([type, .. value, 0]);
    }

    private static void Done(BinaryWriter tokens, byte token, ushort status, long rows)
    {
        tokens.Write(token);
        tokens.Write(status);
        tokens.Write((ushort)0);
        tokens.Write(rows);
    }

    private static byte[] Text(string text) => [(byte)text.Length, .. Encoding.Unicode.GetBytes(text)];

    // Carries the TLS handshake inside PRELOGIN packets, as the clients expect, then steps aside
    private class PreloginStream(Stream inner) : Stream
    {
        public bool Handshaking = true;
        private int left;

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!Handshaking)
                return inner.Read(buffer, offset, count);
            if (left == 0)
            {
                byte[] header = new byte[8];
                inner.ReadExactly(header);
                left = (header[2] << 8 | header[3]) - 8;
            }
            int read = inner.Read(buffer, offset, Math.Min(count, left));
            left -= read;
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (Handshaking)
                inner.Write([0x12, 1, (byte)((count + 8) >> 8), (byte)(count + 8), 0, 0, 0, 0]);
            inner.Write(buffer, offset, count);
        }

        public override void Flush() => inner.Flush();
        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
