using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Melrefen.Tests
{
    /// <summary>SyroTec.exe's command line, run as a user runs it.</summary>
    [Collection("Melrefen")]
    public class SyroTecCommandLineTests
    {
        private static readonly string SyroTec = TestEnv.Exe("001_SyroTec", "SyroTec");

        private static string NewRegistry()
        {
            string registry = TestEnv.NewFolder("registry");
            // Run gets this folder as the registry. Keys show up as lower-case folders below it,
            // for example services/server1.
            Directory.CreateDirectory(Path.Combine(registry, "LocalMachine", "system", "currentcontrolset", "services"));
            return registry;
        }

        [Fact]
        public void HelpPrintsTheParameterList()
        {
            string output;
            // Help exits with 0. The refusals below exit with 255.
            Assert.Equal(0, TestEnv.Run(SyroTec, "-?", TestEnv.Root, NewRegistry(), out output));
            Assert.Contains("Parametere for ny installasjon", output);
            Assert.Contains("-a<dbversion>", output);
        }

        [Fact]
        public void SilentInstallTakesTheLastBetaPackageAndRefusesTheSameNameAgain()
        {
            TestEnv.UpdateServer();
            TestEnv.NoServicePackages();
            // A non-beta package alone is expected to give "Fant ingen pakke å installere".
            TestEnv.ServicePackage("cli-3", "12048", 0);
            string registry = NewRegistry();
            string folder = TestEnv.NewFolder("install");
            string args = "-i20 -f" + folder + "/Server1 -d/srv/data -t/srv -c21600 -p1650 -nServer1 -s3";

            string output;
            Assert.Equal(255, TestEnv.Run(SyroTec, args, TestEnv.Root, registry, out output));
            Assert.Contains("Fant ingen pakke å installere", output);

            TestEnv.ServicePackage("cli-1", "12046", 1);
            TestEnv.ServicePackage("cli-2", "12047", 1);
            Assert.Equal(0, TestEnv.Run(SyroTec, args, TestEnv.Root, registry, out output));
            Assert.Contains("**FERDIG**", output);
            Assert.Equal("service 12047", File.ReadAllText(Path.Combine(folder, "Server1", "MelrefenService.exe")));

            string key = Path.Combine(registry, "LocalMachine", "system", "currentcontrolset", "services", "server1");
            string service = File.ReadAllText(Path.Combine(key, "values.xml"));
            Assert.Contains("MelrefenService.exe&quot; Server1<", service);
            string parameters = File.ReadAllText(Path.Combine(key, "parameters", "values.xml"));
            foreach (string value in new[] { ">/srv/data<", ">/srv<", ">21600<", ">1650<", ">V.2<", ">3<", ">" + folder + "/Server1<" })
                Assert.Contains(value, parameters);

            // Installing again under the same service name is refused, with exit code 255.
            Assert.Equal(255, TestEnv.Run(SyroTec, args, TestEnv.Root, registry, out output));
            Assert.Contains("Service med samme navn er allerede installert", output);
        }

        [Fact]
        public void NoInstallOrUpgradeChoiceStops()
        {
            string output;
            Assert.Equal(255, TestEnv.Run(SyroTec, "-i21 -nServer1", TestEnv.Root, NewRegistry(), out output));
            Assert.Contains("Ingen versjon er valgt", output);
        }

        [Fact]
        public void UpgradeOfAllWithAnUnmatchedVersionUpgradesNone()
        {
            TestEnv.UpdateServer();
            TestEnv.ServicePackage("cli-2", "12047", 1);
            string registry = NewRegistry();
            string output;
            Assert.Equal(0, TestEnv.Run(SyroTec, "-i20 -f" + TestEnv.NewFolder("install") + " -d/d -t/t -c21600 -p1650 -nServer1", TestEnv.Root, registry, out output));

            Assert.Contains("**FERDIG**", output);

            // No installed server matches 2.0.99, so nothing starts, yet the exit code is still 0.
            Assert.Equal(0, TestEnv.Run(SyroTec, "-o -a2.0.99", TestEnv.Root, registry, out output));
            Assert.DoesNotContain("Starter oppgradering", output);

            // The new server's database version is 0, and no package has it.
            Assert.Equal(0, TestEnv.Run(SyroTec, "-o -nServer1", TestEnv.Root, registry, out output));
            Assert.Contains("Fant ingen pakke for databaseversjonen", output);
        }
    }
}
