/*
 * Gives every test a shared site at Url, which the static field starts once. Each test also gets a
 * fresh temporary working directory holding copies of the Template and config folders from the
 * build output. Dispose restores the earlier directory and deletes the temporary one. Run calls
 * Program.Main with console output captured and empty input. The current directory and Console are
 * process-wide, so the assembly attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ConsoleApplication1;
using WebSite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConsoleApplication1.Tests
{
    /// <summary>
    /// Hosts the stand-in website once, and runs each test in a fresh working directory that holds
    /// the shipped Template and config.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        /// <summary>
        /// The returned Site is discarded, so this shared site is never stopped.
        /// </summary>
        protected static readonly string Url = StartSite(out Site unused);
        private readonly string oldDirectory = Environment.CurrentDirectory;
        /// <summary>
        /// The "N" format gives a GUID without dashes, so each test instance gets its own folder
        /// name.
        /// </summary>
        protected readonly string Directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        protected TestBase()
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string folder in new[] { "Template", "config" })
            {
                // CreateDirectory also creates the missing parent folder.
                System.IO.Directory.CreateDirectory(Path.Combine(Directory, folder));
                foreach (string file in System.IO.Directory.GetFiles(Path.Combine(output, folder)))
                    File.Copy(file, Path.Combine(Directory, folder, Path.GetFileName(file)));
            }
            // From here on, relative paths used by the program resolve inside the temporary
            // folder.
            Environment.CurrentDirectory = Directory;
        }

        public void Dispose()
        {
            // The directory is restored before the delete so the process no longer sits inside the
            // folder being removed.
            Environment.CurrentDirectory = oldDirectory;
            System.IO.Directory.Delete(Directory, true);
        }

        /// <summary>A stand-in on a free port, serving the copied stubs/site.</summary>
        protected static string StartSite(out Site site)
        {
            // Binding to port 0 lets the system choose a free port, and stopping the probe frees
            // that port for Site to bind.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            site = new Site(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site"));
            site.Start();
            return "http://127.0.0.1:" + port;
        }

        /// <summary>Program.Main with its output captured and no input.</summary>
        protected static int Run(out string output, params string[] args)
        {
            TextWriter oldOut = Console.Out;
            StringWriter writer = new StringWriter();
            Console.OutputEncoding = new System.Text.UTF8Encoding(false);
            Console.SetOut(writer);
            // Empty input makes any prompt read end of input instead of waiting.
            Console.SetIn(new StringReader(""));
            try
            {
                return Program.Main(args);
            }
            finally
            {
                // The finally block restores Console.Out and fills output even when Main throws.
                // Console input is left as the empty reader.
                Console.SetOut(oldOut);
                output = writer.ToString();
            }
        }
    }
}
