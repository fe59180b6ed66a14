// Stand-in for the Melrefen server's TCP message port (test use only).
// Usage: mono MelrefenService.exe <port> <held revision> <program revision>   e.g. 1640 11364 12047
// Listens on 127.0.0.1:<port>. Numbers are 4-byte big-endian signed ints; a string is its
// length (a number) followed by that many ASCII bytes.
//   1700 MSG_GETDBVERSION     -> reply: held revision
//   2004 MSG_START_UPGRADE_DB -> 2006 + task string per task, then 2005 (held := program revision);
//                                997 + message string when already up to date
// Other numbers get no reply. The held revision is kept in memory across connections.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

class Program
{
    const int MSG_ERROR_UPGRADEDB = 997;
    const int MSG_GETDBVERSION = 1700;
    const int MSG_START_UPGRADE_DB = 2004;
    const int MSG_UPGRADE_COMPLETED = 2005;
    const int MSG_UPGRADE_BEGINTASK = 2006;

    static readonly object gate = new object();
    static int held, program;
    static readonly string[] Tasks = { "Oppdaterer databaseskjema", "Konverterer data", "Bygger nokler" };

    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("Usage: MelrefenService.exe <port> <held revision> <program revision>");
            return 1;
        }
        int port = int.Parse(args[0]);
        held = int.Parse(args[1]);
        program = int.Parse(args[2]);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Lytter på port " + port);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        var who = client.Client.RemoteEndPoint;
        Console.WriteLine("Tilkobling fra " + who);
        try
        {
            using (client)
            using (var stream = client.GetStream())
            {
                int msg;
                while (ReadInt(stream, out msg))
                {
                    lock (gate) Handle(stream, msg);
                }
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        Console.WriteLine("Frakoblet " + who);
    }

    static void Handle(Stream s, int msg)
    {
        if (msg == MSG_GETDBVERSION)
        {
            Console.WriteLine("MSG_GETDBVERSION -> " + held);
            WriteInt(s, held);
        }
        else if (msg == MSG_START_UPGRADE_DB)
        {
            if (held >= program)
            {
                string text = "Databasen er allerede paa revisjon " + held;
                Console.WriteLine("MSG_START_UPGRADE_DB -> MSG_ERROR_UPGRADEDB: " + text);
                WriteInt(s, MSG_ERROR_UPGRADEDB);
                WriteString(s, text);
                return;
            }
            foreach (var task in Tasks)
            {
                Console.WriteLine("MSG_UPGRADE_BEGINTASK: " + task);
                WriteInt(s, MSG_UPGRADE_BEGINTASK);
                WriteString(s, task);
            }
            Console.WriteLine("MSG_UPGRADE_COMPLETED: " + held + " -> " + program);
            held = program;
            WriteInt(s, MSG_UPGRADE_COMPLETED);
        }
        else
            Console.WriteLine("Ukjent melding " + msg);
    }

    // Reads one big-endian int; false when the peer has closed the connection.
    static bool ReadInt(Stream s, out int value)
    {
        var b = new byte[4];
        int got = 0;
        value = 0;
        while (got < 4)
        {
            int n = s.Read(b, got, 4 - got);
            if (n <= 0) return false;
            got += n;
        }
        value = (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
        return true;
    }

    static void WriteInt(Stream s, int v)
    {
        s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
    }

    static void WriteString(Stream s, string text)
    {
        var bytes = Encoding.ASCII.GetBytes(text);
        WriteInt(s, bytes.Length);
        s.Write(bytes, 0, bytes.Length);
    }
}
