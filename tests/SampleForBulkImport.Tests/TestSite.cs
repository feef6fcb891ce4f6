using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SqlServerStub;
using Xunit;

namespace SampleForBulkImport.Tests
{
    // Every test that shows the form joins this collection: [Collection("Site")], ctor(TestSite site).
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<TestSite> { }

    // A throwaway site for this run: its web.config points at the SQL Server stand-in started here.
    public sealed class TestSite : IDisposable
    {
        [DllImport("__Internal")]
        static extern int mono_runtime_set_main_args(int argc, string[] argv);

        readonly TdsServer server;

        public DataServer Data { get; }        // the stand-in's tables: Data.Rows("TDS2019", "DEDUCTEE")
        public string SiteFolder { get; }      // this run's site build/sites/<pid>: web.config, Customization, UserFiles
        public string ExeFolder { get; }       // Application.StartupPath = <site>/bin/tests: the .xsl files, error files
        public string RepoFolder { get; }      // the repository root
        public int Port => server.Port;

        public TestSite()
        {
            var output = Path.GetDirectoryName(typeof(TestSite).Assembly.Location);
            RepoFolder = Path.GetFullPath(Path.Combine(output, "..", ".."));
            // A site of its own per run, so that runs side by side do not share files.
            SiteFolder = Path.Combine(RepoFolder, "build", "sites", Process.GetCurrentProcess().Id.ToString());
            ExeFolder = Path.Combine(SiteFolder, "bin", "tests");
            if (Directory.Exists(SiteFolder))
                Directory.Delete(SiteFolder, true);
            Directory.CreateDirectory(ExeFolder);
            foreach (var file in Directory.GetFiles(output, "*.xsl").Concat(Directory.GetFiles(output, "*.htm")))
                File.Copy(file, Path.Combine(ExeFolder, Path.GetFileName(file)));
            // Under dotnet test the process is the SDK's testhost, and Mono derives StartupPath from argv[0].
            var args = Environment.GetCommandLineArgs();
            args[0] = Path.Combine(ExeFolder, "testhost.exe");
            mono_runtime_set_main_args(args.Length, args);

            Data = new DataServer(Path.Combine(RepoFolder, "stubs", "SqlServer", "seed.txt"));
            server = new TdsServer(Data, 0);
            server.Start();

            var config = File.ReadAllText(Path.Combine(RepoFolder, "site", "web.config"));
            File.WriteAllText(Path.Combine(SiteFolder, "web.config"), config.Replace("127.0.0.1,14330", "127.0.0.1," + Port));
            Directory.CreateDirectory(Path.Combine(SiteFolder, "Customization"));
            foreach (var file in Directory.GetFiles(Path.Combine(RepoFolder, "site", "Customization"), "*.xsl"))
                File.Copy(file, Path.Combine(SiteFolder, "Customization", Path.GetFileName(file)));
        }

        // The folder a job writes its error files to: <site>/UserFiles/<fy>/1/TextImport, fy e.g. "2019-20".
        public string TextImport(string fy) => Path.Combine(SiteFolder, "UserFiles", fy, "1", "TextImport");

        public void Dispose()
        {
            server.Stop();
            Directory.Delete(SiteFolder, true);
        }
    }
}
