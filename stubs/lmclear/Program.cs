// Stand-in for the database lock manager's lmclear.exe tool (test use only).
// Usage: lmclear.exe -s -a <lockname>
// Users connected to the lock are read from "lmclear.users" in the exe's own folder,
// one user task name per line (blank lines ignored); no file means no users.
// Prints the lock manager's table: header, "CPU TIME   USERS", separator, then per user
// "<name>: connected" and an indented "    address: 127.0.0.1" line.
using System;
using System.IO;
using System.Text;

class Program
{
    static int Main(string[] args)
    {
        string lockName = null;
        for (int i = 0; i < args.Length; i++)
            if (args[i].Equals("-a", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
                lockName = args[++i];
        if (string.IsNullOrEmpty(lockName))
        {
            Console.Error.WriteLine("Usage: lmclear.exe -s -a <lockname>");
            return 1;
        }

        // Oppdatering starts it by a path with a backslash before the name, which Mono's base
        // directory does not split, so the folder is taken from the exe's own path.
        string exe = typeof(Program).Assembly.Location.Replace('\\', '/');
        string usersFile = Path.Combine(Path.GetDirectoryName(exe), "lmclear.users");
        string nl = Environment.NewLine;
        var sb = new StringBuilder();
        sb.Append("Lock Manager " + lockName + nl);
        sb.Append("CPU TIME   USERS" + nl);
        sb.Append("---------------------------" + nl);
        if (File.Exists(usersFile))
        {
            foreach (var line in File.ReadAllLines(usersFile))
            {
                string user = line.Trim();
                if (user.Length == 0) continue;
                sb.Append(user + ": connected" + nl);
                sb.Append("    address: 127.0.0.1" + nl);
            }
        }
        Console.Out.Write(sb.ToString());
        return 0;
    }
}
