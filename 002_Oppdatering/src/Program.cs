using System;
using System.Windows.Forms;
using System.Reflection;

namespace Oppdatering
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Dependent assemblies are embedded under "Libs." and loaded from the resource stream,
            // so the handler must be attached before Form1 or anything touching DotNetZip or the
            // Task Scheduler wrapper is created.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                String assemblyName = new AssemblyName(args.Name).Name;
                // Satellite resource lookups are not embedded; returning null lets the runtime
                // fall back to the neutral resources instead of throwing on a missing stream.
                if (assemblyName.EndsWith(".resources"))
                {
                    return null;
                }
                String resourceName = "Libs." + assemblyName + ".dll";
                
                // The resource name is resolved relative to Program's namespace, so embedded files
                // must sit in the matching default-namespace folder.
                using (var stream = System.Reflection.Assembly.GetEntryAssembly().GetManifestResourceStream(typeof(Program), resourceName))
                {
                    // An assembly that is not embedded has no stream; null lets the runtime go on
                    // as if no handler were attached.
                    if (stream == null) return null;
                    Byte[] assemblyData = new Byte[stream.Length];
                    stream.Read(assemblyData, 0, assemblyData.Length);
                    return Assembly.Load(assemblyData);
                }
            };
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
