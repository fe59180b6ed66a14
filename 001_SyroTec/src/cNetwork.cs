using System;
using System.Linq;
using System.Text;
using System.Net.Sockets; // TcpClient


using System.IO;

using System.Windows.Forms;

namespace SyroTec
{
    public class cNetwork : IDisposable
    {
        TcpClient client;
        NetworkStream stream;
        // Protokol konstanter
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
        public const int MSG_REMOVEDB_SILENT = 2003; // **Fjerner db uten å spørre først!
        public const int MSG_START_UPGRADE_DB = 2004;
        public const int MSG_UPGRADE_COMPLETED = 2005;
        public const int MSG_UPGRADE_BEGINTASK = 2006;
        public const int MSG_RUN_KEYBUILD = 2007;

        public string _hostName;
        public int _hostPort = -1;
        int _serverPort = 1640;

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
        /// Leser 4 bytes og konverterer til en int. (Lest fra server)
        /// </summary>
        /// <returns></returns>
        private int ReadInt32()
        {
            // Reads one big-endian 32-bit value from the server. Reads until all 4 bytes have come,
            // as TCP may split them; a stream that ends first yields 0, which callers cannot tell
            // apart from a real 0.
            Byte[] data = new Byte[4];
            int i = 0, read;
            while (i < 4 && (read = stream.Read(data, i, 4 - i)) > 0)
                i += read;
            if (i == 4)
            {
                // The wire order is big-endian, so on little-endian hosts the bytes are flipped
                // before BitConverter reads them.
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(data);
                
                return BitConverter.ToInt32(data, 0);
            }
            else
                return 0;
        }

        public int GetServerVersion()
        {
            if (Connect())
            {
                SendMessage(MSG_GETDBVERSION);
                // Returns -1 only when the connection fails; a short reply after a successful
                // connect returns 0.
                return ReadInt32();
            }
            else
                return -1;
        }

        private void WriteInt32(int i)
        {
            // Mirrors ReadInt32: the value is sent most significant byte first, e.g. 1000 goes out
            // as 00 00 03 E8.
            Byte[] data = BitConverter.GetBytes(i);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(data);

            stream.Write(data, 0, 4);
        }

        public int GetMessage()
        {
            return ReadInt32();
        }

        public void SendMessage(int msg)
        {
            WriteInt32(msg);
        }

        /// <summary>
        /// Skriver 4 bytes som angir antall bytes som følger, og
        /// skriver så ut stringen
        /// </summary>
        /// <param name="s"></param>
        public void WriteString(string s)
        {
            // Non-ASCII characters become '?' in ASCII encoding, so the length prefix always
            // equals the byte count sent.
            Byte[] to = Encoding.ASCII.GetBytes(s);
            WriteInt32(to.Length);
            stream.Write(to, 0, to.Length);
        }
        /// <summary>
        /// Leser stringen i byte[], eller byte[] til fel.tekst
        /// </summary>
        /// <returns></returns>
        public string ReadString()
        {

            int len = ReadInt32();
            // A zero or negative length, including a failed length read, gives null rather than an
            // empty string.
            if (len > 0)
            {
                using (MemoryStream data_in = new MemoryStream())
                {
                    Byte[] buf = new Byte[1024];
                    int total = 0;
                    while (total < len)
                    {
                        // Reads at most what is still owed, so bytes belonging to the next message
                        // are never consumed.
                        int read = stream.Read(buf, 0, Math.Min(buf.Length, len - total));
                        // If the stream ends early, the partial text read so far is returned with
                        // no error.
                        if (read <= 0)
                            break;
                        data_in.Write(buf, 0, read);
                        total += read;
                    }
                    return Encoding.ASCII.GetString(data_in.ToArray());
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Leser fil som følger.
        /// </summary>
        /// <returns></returns>
        public bool ReadFile(string filename)
        {
            bool retval=false;

            int size= ReadInt32();

            if (size > 0)
            {
                // CreateNew throws if the target file already exists, so the caller must clear it
                // first.
                using (FileStream outfile = new FileStream(filename, FileMode.CreateNew))
                {
                    Byte[] buf = new byte[512];
                    int numbytes = 0;
                    while (numbytes < size)
                    {
                        // Asks for at most the remainder, so data the server sends straight after
                        // the file stays in the stream.
                        int read = stream.Read(buf, 0, Math.Min(512, size - numbytes));
                        if (read <= 0)
                            break;
                        outfile.Write(buf, 0, read);
                        numbytes += read;
                    }
                    // The server is always told the outcome: MSG_OK on full receipt, otherwise
                    // MSG_ERROR_READFILE, including when the size is zero.
                    if (numbytes >= size)
                    {
                        SendMessage(MSG_OK);
                        retval = true;
                    }
                }
            }
            if (!retval)
                SendMessage(MSG_ERROR_READFILE);
            return retval;
        }

        /// <summary>
        /// Skriver fil.
        /// </summary>
        /// <returns></returns>
        public bool WriteFile(string filename)
        {
            if (!File.Exists(filename))
                return false;

            FileInfo fi = new FileInfo(filename);
  
            int numbytes = 0;
            // The size prefix is 32 bits, so files of 2 GB or more are not sent.
            if (fi.Length > int.MaxValue)
                return false;
            int size = (int)fi.Length;
                // The size is sent before the empty check, so the peer still receives a 0 prefix
                // for an empty file.
                WriteInt32(size);
            if (size <= 0)
                return false;
            

            using (FileStream infile = new FileStream(filename, FileMode.Open))
            {
                Byte[] buf = new byte[1024];
                int read;
                while ((read = infile.Read(buf, 0, 1024)) > 0)
                {
                    stream.Write(buf, 0, read);
                    numbytes += read;
                }
            }

            return (numbytes == size);
      }



        /// <summary>
        /// Åpne socket mot Melrefen-server.
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            
            // A fresh TcpClient is made on every call; the previous one is closed first.
            if (client != null)
                client.Close();
            client = new TcpClient();
            try
            {
                client.Connect(_hostName, _serverPort);
                stream = client.GetStream();
            }
            catch (SocketException se)
            {
                // Connection failures are shown to the user and reported as false; other
                // exceptions, such as a null host name, propagate.
                MessageBox.Show(se.Message);
                return false;
            }
            return true;
        }

        public bool isConnected()
        {
            // Reflects the state as of the last socket operation, not a live check.
            return client.Connected;
        }

        public void Dispose()
        {
            if (client != null)
                client.Close();
        }

    }
}
