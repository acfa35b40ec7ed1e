/*
 * Exercises the controller's commands against the local server: Upload and Download of files and
 * folders, with and without overwriting, top-level and recursive listing with filters, a user
 * variable that uploads whatever is assigned to it, and rejection of bad arguments. The
 * constructor connects, so each test starts with an empty bucket and a live connection. Folder
 * entries appear in listings as names ending in "/".
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CaoProvGoogleCloudStorage.Tests
{
    public class ControllerTests : CloudTest
    {
        public ControllerTests()
        {
            Connect();
        }

        private string[] AllObjects()
        {
            // AllDirectorys=* lists every object in the bucket at every level, folder entries
            // included.
            return (string[])Controller.get_FileNames("AllDirectorys=*");
        }

        private string CloudText(string cloudPath)
        {
            // Reads an object's content through the Value of a file object.
            return (string)Controller.AddFile("f", "Name=" + cloudPath).Value;
        }

        [Fact]
        public void UploadFilesAndFolders()
        {
            var file = LocalFile("a.txt", "first");
            LocalFile("tree/b.txt", "b");
            LocalFile("tree/sub/c.txt", "c");

            // A target ending in "/" keeps the local name (/dir/a.txt), and a full target path
            // renames (/dir/new.txt). A folder upload adds the folder's own name and keeps its
            // subfolders (/dir/tree/sub/c.txt).
            Controller.Execute("Upload", new object[] { file, "/dir/" });
            Controller.Execute("Upload", new object[] { file, "/dir/new.txt" });
            Controller.Execute("Upload", new object[] { Path.Combine(LocalDir, "tree"), "/dir/" });

            Assert.Equal(new[] { "/dir/", "/dir/a.txt", "/dir/new.txt", "/dir/tree/", "/dir/tree/b.txt", "/dir/tree/sub/", "/dir/tree/sub/c.txt" }, AllObjects());
            Assert.Equal("c", CloudText("/dir/tree/sub/c.txt"));

            File.WriteAllText(file, "second");
            // Without the third argument an existing object is left as it was; passing true
            // replaces it.
            Controller.Execute("Upload", new object[] { file, "/dir/" });
            Assert.Equal("first", CloudText("/dir/a.txt"));
            Controller.Execute("Upload", new object[] { file, "/dir/", true });
            Assert.Equal("second", CloudText("/dir/a.txt"));

            LocalFile("broken/ok.txt", "ok");
            // A dangling symlink made with the ln command leaves one entry of the folder
            // unreadable, and the folder upload reports the failure as an AggregateException.
            Process.Start("ln", "-s none " + Path.Combine(LocalDir, "broken", "gone.txt")).WaitForExit();
            Assert.Throws<AggregateException>(() => Controller.Execute("Upload", new object[] { Path.Combine(LocalDir, "broken"), "/" }));
        }

        [Fact]
        public void DownloadFilesAndFolders()
        {
            LocalFile("up/x.txt", "x");
            LocalFile("up/sub/y.txt", "y");
            Controller.Execute("Upload", new object[] { Path.Combine(LocalDir, "up"), "/" });

            Controller.Execute("Download", new object[] { "/up/sub/y.txt", Path.Combine(LocalDir, "y.txt") });
            Assert.Equal("y", File.ReadAllText(Path.Combine(LocalDir, "y.txt")));
            File.WriteAllText(Path.Combine(LocalDir, "y.txt"), "local");
            // Download does not replace a local file that already exists.
            Controller.Execute("Download", new object[] { "/up/sub/y.txt", Path.Combine(LocalDir, "y.txt") });
            Assert.Equal("local", File.ReadAllText(Path.Combine(LocalDir, "y.txt")));

            var target = Path.Combine(LocalDir, "down");
            Controller.Execute("Download", new object[] { "/up/", target });
            Assert.Equal("x", File.ReadAllText(Path.Combine(target, "up", "x.txt")));
            Assert.Equal("y", File.ReadAllText(Path.Combine(target, "up", "sub", "y.txt")));
        }

        [Fact]
        public void FileNamesListTheTopLevel()
        {
            Controller.Execute("Upload", new object[] { LocalFile("b.txt", "b"), "/" });
            Controller.Execute("Upload", new object[] { LocalFile("a.bin", "a"), "/deep/er/" });
            Controller.Execute("Upload", new object[] { LocalFile("c.txt", "c"), "/dir/" });

            // Without options only the top level is listed: "/deep/" shows but "/deep/er/" does
            // not. A filter with or without a leading "/" matches the same names, and
            // AllDirectorys searches every level and returns full paths.
            Assert.Equal(new[] { "/b.txt", "/deep/", "/dir/" }, (string[])Controller.get_FileNames(""));
            Assert.Equal(new[] { "/b.txt" }, (string[])Controller.get_FileNames("Filter=*.txt"));
            Assert.Equal(new[] { "/b.txt" }, (string[])Controller.get_FileNames("Filter=/*.txt"));
            Assert.Equal(new[] { "/deep/er/a.bin" }, (string[])Controller.get_FileNames("AllDirectorys=*.bin"));
        }

        [Fact]
        public void UserVariableUploadsIntoItsPath()
        {
            var variable = Controller.AddVariable("Log", "Path=/logs/,Overwrite=true");

            // Assigning a path uploads that file into /logs/ under its own name. A two-element
            // array gives the local path and the name to store it under.
            variable.Value = LocalFile("run.txt", "run");
            variable.Value = new[] { LocalFile("other.txt", "other"), "named.txt" };

            Assert.Equal(new[] { "/logs/", "/logs/named.txt", "/logs/run.txt" }, AllObjects());
            Assert.Equal("other", CloudText("/logs/named.txt"));
        }

        [Fact]
        public void ExecuteRefusesBadArguments()
        {
            var file = LocalFile("a.txt", "a");

            // A missing local file and a missing cloud object both surface as
            // DirectoryNotFoundException, and one argument too few as IndexOutOfRangeException. An
            // unknown command or a Path of "//" surfaces as ArgumentException.
            Assert.Throws<DirectoryNotFoundException>(() => Controller.Execute("Upload", new object[] { Path.Combine(LocalDir, "none.txt"), "/" }));
            Assert.Throws<IndexOutOfRangeException>(() => Controller.Execute("Upload", new object[] { file }));
            Assert.Throws<DirectoryNotFoundException>(() => Controller.Execute("Download", new object[] { "/none.txt", file }));
            Assert.Throws<ArgumentException>(() => Controller.Execute("Rename", new object[] { file, "/" }));
            Assert.Throws<ArgumentException>(() => Controller.AddVariable("Log", "Path=//"));
        }
    }
}
