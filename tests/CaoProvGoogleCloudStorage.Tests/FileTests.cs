/*
 * Tests the file objects returned by AddFile: opening and creating files and folders, reading and
 * writing Value, Copy, Move, Delete, the reported properties, folder listings and refused names.
 * The constructor seeds /dir/a.txt ("alpha", 5 bytes) and /dir/sub/b.bin ("bb", 2 bytes). This
 * also brings in the folder entries /dir/ and /dir/sub/.
 */
using System;
using System.IO;
using System.Text;
using ORiN2.ManagedCaoProvBase;
using Xunit;

namespace CaoProvGoogleCloudStorage.Tests
{
    public class FileTests : CloudTest
    {
        public FileTests()
        {
            Connect();
            Controller.Execute("Upload", new object[] { LocalFile("dir/a.txt", "alpha"), "/dir/" });
            Controller.Execute("Upload", new object[] { LocalFile("dir/sub/b.bin", "bb"), "/dir/sub/" });
        }

        private CaoManagedProvFileBase Open(string name, string type = null)
        {
            // Without Type the name must already exist; Type=File or Type=Directory creates it.
            return Controller.AddFile("f", "Name=" + name + (type == null ? "" : ",Type=" + type));
        }

        private string[] AllObjects()
        {
            return (string[])Controller.get_FileNames("AllDirectorys=*");
        }

        [Fact]
        public void OpenAndCreate()
        {
            Assert.Equal("/dir/a.txt", Open("/dir/a.txt").Path);
            // A folder name given without a trailing slash comes back with one.
            Assert.Equal("/dir/sub/", Open("/dir/sub").Path);

            Assert.Equal("/dir/new.txt", Open("/dir/new.txt", "File").Path);
            Assert.Equal("/dir/made/", Open("/dir/made", "Directory").Path);
            var dir = Open("/dir/sub");
            // Names passed to a folder's AddFile are relative to that folder.
            Assert.Equal("/dir/sub/b.bin", dir.AddFile("f", "Name=b.bin").Path);
            Assert.Equal("/dir/sub/c.txt", dir.AddFile("f", "Name=c.txt,Type=File").Path);

            Assert.Equal(new[] { "/dir/", "/dir/a.txt", "/dir/made/", "/dir/new.txt", "/dir/sub/", "/dir/sub/b.bin", "/dir/sub/c.txt" }, AllObjects());
        }

        [Fact]
        public void ValueReadsAndWrites()
        {
            var text = Open("/dir/a.txt");
            // The text file yields a string and the .bin file a byte array, and a write is seen by
            // a newly opened object.
            Assert.Equal("alpha", text.Value);
            text.Value = "written";
            Assert.Equal("written", Open("/dir/a.txt").Value);

            var binary = Open("/dir/sub/b.bin");
            Assert.Equal(Encoding.UTF8.GetBytes("bb"), binary.Value);
            binary.Value = new byte[] { 0, 1, 255 };
            Assert.Equal(new byte[] { 0, 1, 255 }, Open("/dir/sub/b.bin").Value);
        }

        [Fact]
        public void CopyFilesAndFolders()
        {
            var file = Open("/dir/a.txt");
            file.Copy("/dir/sub/a.txt", "Overwrite=false");
            Assert.Equal("alpha", Open("/dir/sub/a.txt").Value);

            Open("/dir/sub/a.txt").Value = "changed";
            // Overwrite=false refuses an existing target with IOException and leaves its content
            // as it was.
            Assert.Throws<IOException>(() => file.Copy("/dir/sub/a.txt", "Overwrite=false"));
            Assert.Equal("changed", Open("/dir/sub/a.txt").Value);
            file.Copy("/dir/sub/a.txt", "Overwrite=true");
            Assert.Equal("alpha", Open("/dir/sub/a.txt").Value);

            // Copying a folder puts its contents straight into the target, so /dir/sub/a.txt lands
            // at /copy/a.txt, not at /copy/sub/a.txt.
            Open("/dir/sub").Copy("/copy", "Overwrite=false");
            Assert.Equal("alpha", Open("/copy/a.txt").Value);
            Assert.Equal(Encoding.UTF8.GetBytes("bb"), Open("/copy/b.bin").Value);
            // Copying a folder onto itself is refused, and the message quotes both the normalized
            // path and the given one.
            Assert.Equal("'/dir/sub/' and '/dir/sub' are the same Directory.", Assert.Throws<IOException>(() => Open("/dir/sub").Copy("/dir/sub", "")).Message);
        }

        [Fact]
        public void MoveFilesAndFolders()
        {
            // Relative targets and names holding a backslash are refused. Moving /dir/sub to
            // /other leaves /dir/ behind as an entry of its own.
            Assert.Throws<IOException>(() => Open("/dir/a.txt").Move("a.txt", "Overwrite=true"));
            Assert.Throws<IOException>(() => Open("/dir/a.txt").Move("/dir/a\\b.txt", ""));
            Open("/dir/a.txt").Move("/dir/sub/moved.txt", "");
            Open("/dir/sub").Move("/other", "");

            Assert.Equal(new[] { "/dir/", "/other/", "/other/b.bin", "/other/moved.txt" }, AllObjects());
            Assert.Equal("alpha", Open("/other/moved.txt").Value);
        }

        [Fact]
        public void DeleteFilesAndFolders()
        {
            var file = Open("/dir/a.txt");
            file.Delete("");
            // A file object whose cloud object was deleted throws on its next read.
            Assert.Equal("No such file or directory.", Assert.Throws<IOException>(() => file.Value).Message);

            // Deleting a folder removes its entry and everything beneath it; the root cannot be
            // deleted.
            Open("/dir").Delete("");
            Assert.Empty(AllObjects());
            Assert.Throws<NotSupportedException>(() => Open("/").Delete(""));
        }

        [Fact]
        public void Properties()
        {
            var file = Open("/dir/a.txt");
            var dir = Open("/dir");

            // The values 128 and 16 match FileAttributes.Normal and FileAttributes.Directory.
            Assert.Equal(128, file.Attribute);
            Assert.Equal(16, dir.Attribute);
            Assert.Equal(5, file.Size);
            // A folder's size is the sum of what it holds: 5 bytes of "alpha" plus 2 bytes of "bb"
            // gives 7.
            Assert.Equal(7, dir.Size);
            Assert.Equal(".txt", file.Type);
            Assert.Throws<NotSupportedException>(() => dir.Type);
            // DateLastModified is compared with local time, within a minute either way.
            Assert.InRange((DateTime)file.DateLastModified, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void DirectoryListsItsChildren()
        {
            Controller.Execute("Upload", new object[] { LocalFile("c.bin", "c"), "/dir/" });
            var dir = Open("/dir/");

            // Names are relative to the folder. Without options only files at its own level are
            // listed, while Filter=* also lists the subfolder "sub/" and AllDirectorys descends
            // into it.
            Assert.Equal(new[] { "a.txt", "c.bin" }, (string[])dir.get_FileNames(""));
            Assert.Equal(new[] { "a.txt" }, (string[])dir.get_FileNames("Filter=*.txt"));
            Assert.Equal(new[] { "a.txt", "c.bin", "sub/" }, (string[])dir.get_FileNames("Filter=*"));
            Assert.Equal(new[] { "a.txt", "c.bin", "sub/", "sub/b.bin" }, (string[])dir.get_FileNames("AllDirectorys=*"));
            Assert.Empty((string[])dir.get_VariableNames(""));
        }

        [Fact]
        public void AddFileRefusesBadNames()
        {
            Assert.Equal("Must be an absolute path.", Assert.Throws<IOException>(() => Open("a.txt")).Message);
            Assert.Equal("No such file or directory.", Assert.Throws<IOException>(() => Open("/dir/none.txt")).Message);
            Assert.Throws<DirectoryNotFoundException>(() => Open("/none/a.txt"));
            // Creating with Type=File still rejects a backslash in the name.
            Assert.Throws<IOException>(() => Open("/dir/a\\b.txt", "File"));
        }
    }
}
