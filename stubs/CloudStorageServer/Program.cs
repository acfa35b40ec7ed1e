// Stand-in for Google Cloud Storage: starts the in-memory bucket store. It is not Google's server.
using System;
using System.Linq;
using System.Threading;

namespace CloudStorageServer
{
    internal class Program
    {
        /// <summary>
        /// CloudStorageServer.exe [--port N] bucket [bucket ...]
        /// </summary>
        private static void Main(string[] args)
        {
            var port = 9023;
            var portAt = Array.IndexOf(args, "--port");
            if (portAt >= 0)
            {
                port = int.Parse(args[portAt + 1]);
                args = args.Where((arg, index) => index != portAt && index != portAt + 1).ToArray();
            }
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: CloudStorageServer.exe [--port N] bucket [bucket ...]");
                Environment.Exit(2);
            }

            var server = new StorageServer(port, args);
            server.Start();
            Console.WriteLine("Serving buckets {0} at {1}; set STORAGE_EMULATOR_HOST={1}", string.Join(", ", args), server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
