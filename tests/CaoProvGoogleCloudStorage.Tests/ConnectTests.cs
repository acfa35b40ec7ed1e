/*
 * Checks connecting: a working connection reaches the test bucket, a missing SecretKey or Bucket
 * option is refused, an unknown bucket or a missing key file is refused, and the connected
 * controller offers one variable.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace CaoProvGoogleCloudStorage.Tests
{
    public class ConnectTests : CloudTest
    {
        [Fact]
        public void ConnectReachesTheBucket()
        {
            Connect();
            Controller.Execute("Upload", new object[] { LocalFile("a.txt", "x"), "/" });

            // An empty option lists the bucket's top level, so the single upload shows up as
            // "/a.txt".
            Assert.Equal(new[] { "/a.txt" }, (string[])Controller.get_FileNames(""));
        }

        [Fact]
        public void ConnectRefusesMissingOptionsAndUnknownBucket()
        {
            var ex = Assert.Throws<ArgumentException>(() => Controller.Connect("test", "Bucket=" + Bucket));
            Assert.Equal("This Parameter is required. Parameter Name=SecretKey", ex.Message);
            ex = Assert.Throws<ArgumentException>(() => Controller.Connect("test", "SecretKey=" + SecretKey));
            Assert.Equal("This Parameter is required. Parameter Name=Bucket", ex.Message);

            // Any exception type is accepted for an unknown bucket or a key file that does not
            // exist.
            Assert.ThrowsAny<Exception>(() => Controller.Connect("test", "SecretKey=" + SecretKey + ",Bucket=no-such-bucket"));
            Assert.ThrowsAny<Exception>(() => Controller.Connect("test", "SecretKey=" + Path.Combine(LocalDir, "none.json") + ",Bucket=" + Bucket));
        }

        [Fact]
        public void SdkVersionVariableAndVariableNames()
        {
            Connect();

            Assert.Equal(new[] { "@CLOUDSTORAGESDK_VERSION" }, (string[])Controller.get_VariableNames(""));
            var version = Controller.AddVariable("@CLOUDSTORAGESDK_VERSION", "");
            // The variable reports the assembly version of the Cloud Storage client library.
            Assert.Equal(typeof(Google.Cloud.Storage.V1.StorageClient).Assembly.GetName().Version.ToString(), version.Value);
        }
    }
}
