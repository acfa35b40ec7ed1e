// Does the CAO engine's part for the provider: connect to a bucket, upload a file, list the bucket,
// read the file back through a CAO File object, read the SDK version, disconnect.
using System;
using System.IO;
using GoogleCloudStorage;

namespace Example
{
    internal class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: Example.exe <credential JSON file> <bucket> <local file>");
                return 2;
            }

            var controller = new CaoManagedProvController();
            controller.Connect("Example", string.Format("SecretKey={0},Bucket={1}", args[0], args[1]));
            try
            {
                controller.Execute("Upload", new object[] { args[2], "/example/", true });
                Console.WriteLine("FileNames: " + string.Join(", ", (string[])controller.get_FileNames("")));

                var file = controller.AddFile("file", "Name=/example/" + Path.GetFileName(args[2]));
                var value = file.Value;
                Console.WriteLine("{0} ({1} bytes): {2}", file.Path, file.Size, value is byte[] ? BitConverter.ToString((byte[])value) : value);

                var version = controller.AddVariable("@CLOUDSTORAGESDK_VERSION", "");
                Console.WriteLine("@CLOUDSTORAGESDK_VERSION: " + version.Value);
            }
            finally
            {
                controller.Disconnect();
            }
            return 0;
        }
    }
}
