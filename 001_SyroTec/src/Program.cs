/*
 * Entry point for a tool that either opens a Windows Forms admin window or, when given arguments,
 * runs an unattended install or upgrade from the console. Referenced assemblies that are missing
 * on disk are loaded from resources embedded in this executable, through a resolver that is hooked
 * before anything else runs. With arguments, the work happens inside the SilentSetup constructor
 * on a worker task. The exit code is 0 on normal completion and -1 on any exception; SilentSetup
 * can also end the process with -1 itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using SyroTec.Models;
using VAkos.MetroFramework.Forms;

namespace SyroTec
{
    internal static class Program
    {

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        static extern bool AttachConsole(int dwProcessId);
        /// <summary>
        /// Cache of assemblies already loaded from resources, keyed by simple name, so repeated
        /// resolve requests for one name return the same Assembly instead of loading a second copy.
        /// </summary>
        private static readonly Dictionary<string, Assembly> dlls = new Dictionary<string, Assembly>();

        [STAThread]
        static void Main()
        {


            // Registered before any other work so that assemblies needed later can already be
            // resolved from resources.
            AppDomain.CurrentDomain.AssemblyResolve += FindAssembly;


            var args = Environment.GetCommandLineArgs();

            try
            {
                // Environment.GetCommandLineArgs puts the executable path at index 0, so a length
                // of 1 means no user arguments and starts the GUI.
                if (args.Length == 1)
                {
                    StartWindowsApp();
                }
                else
                {
                    // -1 attaches to the parent process's console, so Console output is visible
                    // when the tool is launched from a command prompt.
                    AttachConsole(-1);
                    if (args.Length == 2)
                    {
                        // Help is shown only when -? is the sole argument; mixed with other flags
                        // it is ignored.
                        if (args[1] == "-?")
                        {
                            PrintArgumentliste();
                            Environment.Exit(0);
                        }
                    }


                    Task<SilentSetup> task = Task.Run(() => new SilentSetup(args));
                    // Wait rethrows a fault from the constructor as an AggregateException, which
                    // the catch below reports.
                    task.Wait();

                    int exitCode = task.IsFaulted ? -1 : 0;
                    Environment.Exit(exitCode);

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("FEIL: " + ex.Message);
                Environment.Exit(-1);
            }



        }

        private static void StartWindowsApp()
        {
            Application.EnableVisualStyles();

            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new frmMelrefenServerAdmin());

        }





        /// <summary>
        /// Embedded dll-filer
        /// </summary>
        private static Assembly FindAssembly(object sender, ResolveEventArgs args)
        {
            // Resolves a missing assembly from a resource named "SyroTec.<simple name>.dll".
            // Version and culture are ignored, and each name is loaded only once and then served
            // from the cache.
            string assemblyname = new AssemblyName(args.Name).Name;
            if (dlls.ContainsKey(assemblyname)) return dlls[assemblyname];
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SyroTec." + assemblyname + ".dll"))
            {
                if (stream == null) return null;
                Byte[] assemblyData = new BinaryReader(stream).ReadBytes((int)stream.Length);
                var assembly = Assembly.Load(assemblyData);
                dlls[assemblyname] = assembly;
                return assembly;
            }
        }

        static void PrintArgumentliste()
        {
            Console.WriteLine("\n\nParametere for ny installasjon");
            Console.WriteLine("*******************************");
            Console.WriteLine("\n\t-i : Installasjon (19, 20) *");
            Console.WriteLine("\t-f : Service path *");
            Console.WriteLine("\t-d : Database path *");
            Console.WriteLine("\t-t : Dokument path *");
            Console.WriteLine("\t-c : Melrefen port *");
            Console.WriteLine("\t-p : Server port *");
            Console.WriteLine("\t-n : Service navn *");
            Console.WriteLine("\t-s : Session (default : 2)\n");
            Console.WriteLine("Eks. SyroTec.exe -i20 -fc:\\MelrefenServers\\Cordelserver1 -dc:\\melrefen\\data -tc:\\melrefen -c23555 -p1640 -nCordelserver1 -s2 \n");
            Console.WriteLine("\nParametere for oppgradering");
            Console.WriteLine("****************************");
            Console.WriteLine("\n\t-o : Oppgradering til nyeste versjon for den aktive databasen *");
            Console.WriteLine("\t-n : Service navn *");
            Console.WriteLine("\t-a : Oppgraderer alle servere som er installert *");
            Console.WriteLine("\t-a<dbversion> : Oppgraderer alle servere med angitte databaseversjon *\n");
            Console.WriteLine("Eks. SyroTec.exe -o -nCordelserver1");
            Console.WriteLine("Eks. SyroTec.exe -o -a2.0.47 \n");
        }
    }
}
