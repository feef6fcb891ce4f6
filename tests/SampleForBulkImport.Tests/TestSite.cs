using System;
using System.IO;
using System.Runtime.InteropServices;
using SqlServerStub;
using Xunit;

namespace SampleForBulkImport.Tests
{
    // Every test that shows the form joins this collection: [Collection("Site")], ctor(TestSite site).
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<TestSite> { }

    // The throwaway site build/testsite: its web.config points at the SQL Server stand-in started here.
    public sealed class TestSite : IDisposable
    {
        [DllImport("__Internal")]
        static extern int mono_runtime_set_main_args(int argc, string[] argv);

        readonly TdsServer server;

        public DataServer Data { get; }        // the stand-in's tables: Data.Rows("TDS2019", "DEDUCTEE")
        public string SiteFolder { get; }      // <repo>/build/testsite, holds web.config, UserFiles, Customization
        public string ExeFolder { get; }       // Application.StartupPath = <site>/bin/tests; error files land here
        public string RepoFolder { get; }      // the repository root
        public int Port => server.Port;

        public TestSite()
        {
            ExeFolder = Path.GetDirectoryName(typeof(TestSite).Assembly.Location);
            // Under dotnet test the process is the SDK's testhost, and Mono derives StartupPath from argv[0].
            var args = Environment.GetCommandLineArgs();
            args[0] = Path.Combine(ExeFolder, "testhost.exe");
            mono_runtime_set_main_args(args.Length, args);
            SiteFolder = Path.GetFullPath(Path.Combine(ExeFolder, "..", ".."));
            RepoFolder = Path.GetFullPath(Path.Combine(SiteFolder, "..", ".."));
            foreach (var old in new[] { "UserFiles", "Customization" })
                if (Directory.Exists(Path.Combine(SiteFolder, old)))
                    Directory.Delete(Path.Combine(SiteFolder, old), true);
            File.Delete(Path.Combine(SiteFolder, "app_offline.htm"));

            Data = new DataServer(Path.Combine(RepoFolder, "stubs", "SqlServer", "seed.txt"));
            server = new TdsServer(Data, 0);
            server.Start();

            var config = File.ReadAllText(Path.Combine(RepoFolder, "site", "web.config"));
            File.WriteAllText(Path.Combine(SiteFolder, "web.config"), config.Replace("127.0.0.1,14330", "127.0.0.1," + Port));
            var xsl = Path.Combine(RepoFolder, "site", "Customization");
            Directory.CreateDirectory(Path.Combine(SiteFolder, "Customization"));
            if (Directory.Exists(xsl))
                foreach (var file in Directory.GetFiles(xsl, "*.xsl"))
                    File.Copy(file, Path.Combine(SiteFolder, "Customization", Path.GetFileName(file)), true);
        }

        // The folder a job writes its error files to: <site>/UserFiles/<fy>/1/TextImport, fy e.g. "2019-20".
        public string TextImport(string fy) => Path.Combine(SiteFolder, "UserFiles", fy, "1", "TextImport");

        public void Dispose() => server.Stop();
    }
}
