/*
 * Base class for the tests. Each instance finds a free loopback port, starts a StorageServer there
 * with one empty bucket, publishes the server's URL in STORAGE_EMULATOR_HOST and makes a fresh
 * temporary folder; Dispose undoes all three. The environment variable is process-wide, so
 * parallel tests would point at each other's servers, which is why the assembly attribute turns
 * parallel runs off.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CloudStorageServer;
using GoogleCloudStorage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CaoProvGoogleCloudStorage.Tests
{
    /// <summary>
    /// Each test gets its own Cloud Storage stand-in with an empty bucket, a controller connected to it,
    /// and a local folder of its own.
    /// </summary>
    public abstract class CloudTest : IDisposable
    {
        protected const string Bucket = "test-bucket";
        protected static readonly string SecretKey = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "credential.json");

        private readonly StorageServer _server;
        protected readonly CaoManagedProvController Controller = new CaoManagedProvController();
        protected readonly string LocalDir = Path.Combine(Path.GetTempPath(), "caoprov-" + Guid.NewGuid().ToString("N"));

        protected CloudTest()
        {
            // Port 0 lets the operating system pick a free port; the listener is stopped at once
            // so the server can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            _server = new StorageServer(port, new[] { Bucket });
            _server.Start();
            Environment.SetEnvironmentVariable("STORAGE_EMULATOR_HOST", _server.Url);
            Directory.CreateDirectory(LocalDir);
        }

        protected void Connect()
        {
            // Options are comma-separated Name=Value pairs, and the key file is looked for next to
            // the test binaries.
            Controller.Connect("test", string.Format("SecretKey={0},Bucket={1}", SecretKey, Bucket));
        }

        protected string LocalFile(string relativePath, string text)
        {
            var path = Path.Combine(LocalDir, relativePath);
            // Missing parent folders are created, so a path such as "tree/sub/c.txt" works.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            // The controller is disconnected before the server goes away, and the folder is
            // deleted with everything in it.
            Controller.Disconnect();
            _server.Dispose();
            Directory.Delete(LocalDir, true);
        }
    }
}
