/*
 * Talks to a running service over TCP with a simple framing. Every integer is four bytes
 * big-endian; a string is an Int32 byte count followed by ASCII bytes; a file is an Int32 size
 * followed by raw bytes. Connect must succeed before any read or write, because it creates the
 * stream that all other methods share, and each Connect drops the previous connection. Message
 * codes are plain integers sent with SendMessage and read with GetMessage.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace SyroTec.Models
{
    public class cNetwork : IDisposable
    {
        /// <summary>
        /// Codes below MSG_OK report errors, MSG_OK acknowledges, and codes above it are requests;
        /// each travels as one big-endian Int32.
        /// </summary>
        public const int MSG_BACKUP_ERROR = 901;
        public const int MSG_ERROR_KEYBUILD = 991;
        public const int MSG_ERROR_REVISE_BUSY = 992;
        public const int MSG_ERROR_INITDB = 993;
        public const int MSG_ERROR_ZIP = 994;
        public const int MSG_ERROR_INVALID_DBNAVN = 995;
        public const int MSG_ERROR_INSTALLDB = 996;
        public const int MSG_ERROR_UPGRADEDB = 997;
        public const int MSG_ERROR_UNZIP = 998;
        public const int MSG_ERROR_READFILE = 999;
        public const int MSG_OK = 1000;
        public const int MSG_GETDBVERSION = 1700;
        public const int MSG_GET_FIRMANAVN = 1701;
        public const int MSG_INSTALL_KOPIDB = 2000;
        public const int MSG_GET_KOPIDB = 2001;
        public const int MSG_CREATE_KOPIDB = 2002;
        public const int MSG_REMOVEDB_SILENT = 2003;
        public const int MSG_START_UPGRADE_DB = 2004;
        public const int MSG_UPGRADE_COMPLETED = 2005;
        public const int MSG_UPGRADE_BEGINTASK = 2006;
        public const int MSG_RUN_KEYBUILD = 2007;

        private TcpClient client;
        private NetworkStream stream;
        public string _hostName;
        public int _hostPort = -1;
        /// <summary>
        /// Port used by Connect: 1640 unless the two-argument constructor supplies another. The
        /// parameterless constructor leaves _hostName null.
        /// </summary>
        private int _serverPort = 1640;

        public cNetwork()
        {
            client = new TcpClient();
        }

        public cNetwork(string HostName, int ServerPort)
        {
            client = new TcpClient();
            _serverPort = ServerPort;
            _hostName = HostName;
        }

        /// <summary>
        /// Leser et heltall i nettverksrekkefølge (big endian)
        /// </summary>
        private int ReadInt32()
        {
            byte[] buffer = new byte[4];
            int count = 0, read;
            // Stream.Read may return fewer bytes than asked for, so this loops until four bytes
            // have arrived or the peer closes and Read returns 0.
            while (count < 4 && (read = stream.Read(buffer, count, 4 - count)) > 0)
                count += read;
            // A connection that closes before four bytes arrive yields 0.
            if (count == 4)
            {
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(buffer);
                // For example, the bytes 00 00 03 E8 are reversed on a little-endian machine and
                // give 1000, which is MSG_OK.
                return BitConverter.ToInt32(buffer, 0);
            }
            else
                return 0;
        }

        public int GetServerVersion()
        {
            // Opens a fresh connection on every call. If Connect fails it has already shown a
            // message box, and -1 is returned.
            if (Connect())
            {
                SendMessage(MSG_GETDBVERSION);
                return ReadInt32();
            }
            else
                return -1;
        }

        /// <summary>
        /// Skriver et heltall i nettverksrekkefølge (big endian)
        /// </summary>
        private void WriteInt32(int i)
        {
            byte[] buffer = BitConverter.GetBytes(i);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(buffer);
            stream.Write(buffer, 0, 4);
        }

        public int GetMessage()
        {
            return ReadInt32();
        }

        public void SendMessage(int msg)
        {
            WriteInt32(msg);
        }

        public void WriteString(string s)
        {
            // The prefix is the byte count of the ASCII encoding, which equals the string length
            // because ASCII uses one byte per character.
            byte[] data = Encoding.ASCII.GetBytes(s);
            WriteInt32(data.Length);
            stream.Write(data, 0, data.Length);
        }

        public string ReadString()
        {
            int length = ReadInt32();
            // A zero or negative length returns null without reading further. If the peer closes
            // early, the string holds only the bytes that arrived.
            if (length > 0)
            {
                byte[] data = new byte[length];
                int total = 0, read;
                while (total < length && (read = stream.Read(data, total, length - total)) > 0)
                    total += read;
                return Encoding.ASCII.GetString(data, 0, total);
            }
            else
                return null;
        }

        public bool ReadFile(string filename)
        {
            bool r = false;
            int size = ReadInt32();
            if (size > 0)
            {
                // FileMode.CreateNew throws if the file already exists, and that exception leaves
                // the method without sending any reply to the peer.
                using (FileStream fs = new FileStream(filename, FileMode.CreateNew))
                {
                    byte[] buffer = new byte[512];
                    int total = 0;
                    while (total < size)
                    {
                        // Reads at most 512 bytes and never past the announced size, so bytes that
                        // belong to the next message stay in the stream.
                        int read = stream.Read(buffer, 0, Math.Min(512, size - total));
                        if (read > 0)
                        {
                            fs.Write(buffer, 0, read);
                            total += read;
                        }
                        else
                        {
                            break;
                        }
                    }
                    if (total >= size)
                    {
                        SendMessage(MSG_OK);
                        r = true;
                    }
                }
            }
            // A zero size, or a stream that ended before the announced size, is reported back with
            // MSG_ERROR_READFILE.
            if (!r)
            {
                SendMessage(MSG_ERROR_READFILE);
            }
            return r;
        }

        public bool WriteFile(string filename)
        {
            if (!File.Exists(filename))
                return false;

            FileInfo fi = new FileInfo(filename);
            // The size prefix is an Int32, so larger files are refused before anything is sent.
            if (fi.Length > int.MaxValue)
                return false;
            int size = (int)fi.Length;
            WriteInt32(size);
            // An empty file still sends its 0 prefix before returning false, so the peer sees a
            // zero-size transfer.
            if (size <= 0)
                return false;

            int total = 0;
            using (FileStream fs = new FileStream(filename, FileMode.Open))
            {
                byte[] buffer = new byte[1024];
                int read;
                while ((read = fs.Read(buffer, 0, 1024)) > 0)
                {
                    stream.Write(buffer, 0, read);
                    total += read;
                }
            }
            // True only when the bytes read from disk match the length FileInfo reported before
            // sending.
            return total == size;
        }

        public bool Connect()
        {
            // Closes any earlier client so that each Connect starts on a new socket and replaces
            // the shared stream.
            if (client != null)
                client.Close();
            client = new TcpClient();
            try
            {
                client.Connect(_hostName, _serverPort);
                stream = client.GetStream();
            }
            catch (SocketException ex)
            {
                // Only SocketException is caught and shown here; any other exception from Connect
                // reaches the caller.
                MessageBox.Show(ex.Message);
                return false;
            }
            return true;
        }

        public bool isConnected()
        {
            // Reflects TcpClient.Connected, which reports the state as of the last socket
            // operation.
            return client.Connected;
        }

        public void Dispose()
        {
            if (client != null)
                client.Close();
        }
    }
}
