namespace CaoProvGoogleCloudStorage.CloudStorage
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using GoogleCloudStorage.CloudStorage;
    using Google.Api.Gax;
    using Google.Apis.Storage.v1.Data;

    /// <summary>
    /// This class implements the directory providing function for the GoogleCloudStorage.
    /// </summary>
    internal class StorageFolder : StorageBase, IStorage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageFolder"/> class.
        /// </summary>
        /// <param name="parent">The parent folder.</param>
        /// <param name="storageObject">The object storage meta-data of the object.</param>
        /// <param name="objectKey">The folder name.</param>
        internal StorageFolder(StorageFolder parent, Google.Apis.Storage.v1.Data.Object storageObject, string objectKey = "") : base(parent, storageObject, objectKey)
        {
        }

        /// <summary>
        /// Gets the size of the directory.
        /// </summary>
        /// <returns>The directory size.</returns>
        public override int Size
        {
            get
            {
                // Only file objects are summed. Folder and virtual folder entries add nothing, and
                // all descendants are included.
                var Objects = EnumerateSearchObjects("*", SearchOption.AllDirectories, false);
                var FileObjects = Objects.Where(fileObject => FileSystemTypeUtility.IsFile(fileObject.Type));
                var ret = FileObjects.Sum(fileObject => fileObject.Size);
                return ret;
            }
        }

        /// <summary>
        /// Gets the time when current folder was last written to.
        /// </summary>
        public override DateTime LastWriteTime
        {
            get
            {
                if (CloudEntityObject != null)
                    if (!(AccessStorage.IsFolder(CloudEntityObject)))
                    {
                        // When the entity object is not a folder, its storage-class update time is
                        // returned in local time.
                        return CloudEntityObject.TimeStorageClassUpdated.Value.ToLocalTime();
                    }

                var bzero = false;
                // With no files below this folder, the current time is returned.
                var RetTime = DateTime.Now;
                var FileObjects = EnumerateSearchObjects("*", SearchOption.AllDirectories, true);
                foreach (var fileObject in FileObjects)
                {
                    if (FileSystemTypeUtility.IsFile(fileObject.Type))
                    {
                        DateTime childtime = fileObject.LastWriteTime;
                        // The first file seeds the maximum. After that, the latest write time
                        // among all descendant files wins.
                        if (!(bzero))
                        {
                            bzero = true;
                            RetTime = childtime;
                        }

                        if (RetTime < childtime)
                            RetTime = childtime;
                    }
                }

                return RetTime;
            }
        }

        /// <summary>
        /// Creates a directory.
        /// </summary>
        /// <param name="createPath">The path to be created.</param>
        /// <returns>A IStorage class of created folder.</returns>
        public override IStorage Create(string createPath)
        {
            createPath = UnixPath.AddEndSeparator(createPath);
            // When the folder already exists, it is returned unchanged and no object is written.
            var StorageEntry = GetObject(createPath);
            if (StorageEntry != null)
            {
                return StorageEntry;
            }

            var task = AccessStorage.CreateFolderObjectAsync(createPath);
            task.Wait();
            // A null result from the create call gives null to the caller.
            if (task.Result != null)
            {
                return CreateChildDirectory(task.Result);
            }

            return null;
        }

        /// <summary>
        /// Creates a folder(FileSystemType.Directory) or empty file (FileSystemType.File) object in cloud storage.
        /// </summary>
        /// <param name="createPath">Folder/File path to create.</param>
        /// <param name="fileType">File system type to create.</param>
        /// <param name="bCreateVirtualToReal">Whether to create real directory for the abstract directory.
        ///   This argument is effective only when the fileType is FileSystemType.Directory.</param>
        /// <returns>A IStorage class of created folder/file.</returns>
        public override IStorage CreateUnderPath(string createPath, FileSystemType fileType = FileSystemType.Directory, bool bCreateVirtualToReal = false)
        {
            if (fileType == FileSystemType.Directory)
            {
                createPath = UnixPath.AddEndSeparator(createPath);
                createPath = UnixPath.Combine(FullName, createPath);
                
                var StorageEntry = GetObject(createPath);
                if (StorageEntry != null)
                {
                    // An existing real folder is returned unchanged. A virtual one is returned as
                    // is unless bCreateVirtualToReal asks for a real folder object.
                    if (StorageEntry.Exists)
                        return StorageEntry;

                    if (!(bCreateVirtualToReal) && !(StorageEntry.Exists))
                        return StorageEntry;
                }

                var task = AccessStorage.CreateFolderObjectAsync(createPath);
                task.Wait();
                if (task.Result != null)
                {
                    return CreateChildDirectory(task.Result);
                }
            }
            else
            {
                createPath = UnixPath.Combine(FullName, createPath);

                var StorageEntry = GetObject(createPath);
                // An existing file is returned without being emptied. An existing folder of the
                // same name does not stop creating the file object.
                if ((StorageEntry != null) && (FileSystemTypeUtility.IsFile(StorageEntry.Type)))
                {
                    return StorageEntry;
                }

                var task = AccessStorage.CreateFileObjectAsync(createPath);
                task.Wait();
                if (task.Result != null)
                {
                    return CreateChildFile(task.Result);
                }
            }

            return null;
        }

        /// <summary>
        /// Create IStorage entity that corresponds to folder.
        /// </summary>
        /// <param name="storageObject">An object storage meta-data.</param>
        /// <returns>Created IStorage entity.</returns>
        protected IStorage CreateChildDirectory(Google.Apis.Storage.v1.Data.Object storageObject)
        {
            return new StorageFolder(this, storageObject);
        }

        /// <summary>
        /// Create IStorage entity that corresponds to empty file.
        /// </summary>
        /// <param name="storageObject">An object storage meta-data.</param>
        /// <returns>Created IStorage entity.</returns>
        protected IStorage CreateChildFile(Google.Apis.Storage.v1.Data.Object storageObject)
        {
            return new StorageFile(this, storageObject);
        }

        /// <summary>
        /// Get cloud storage folder/file that corresponds to the specified cloud storage path.
        /// </summary>
        /// <param name="path">PSPath that shows cloud storage folder/file. It can also specify relative path from base path.</param>
        /// <returns>IStorage object that corresponds to the specified path. If folder does not exist, this function is null.</returns>
        public override IStorage GetObject(string path)
        {
            if (UnixPath.IsPathRooted(path))
            {
                var root = this.Root;
                if (root.FullName == path)
                {
                    return root;
                }
                foreach (var item in this.EnumerateObjects(path, SearchOption.AllDirectories))
                {
                    // Folder FullNames carry a trailing separator, so "/a/b" also finds the folder
                    // "/a/b/".
                    if (item.FullName == path || item.FullName == path + UnixPath.PathSeparatorChar)
                    {
                        return item;
                    }
                }

                return null;
            }

            // A relative path is resolved against this folder and looked up again as a rooted
            // path, so this recursion runs at most one level deep.
            var fullPath = UnixPath.GetAbsolutePath(this.FullName, path);
            return this.GetObject(fullPath);
        }

        /// <summary>
        /// Copy current folder and below.
        /// </summary>
        /// <param name="path">Destination path.</param>
        /// <param name="overwrite">True if overwritten to copy destination; false otherwise.</param>
        public override void CopyTo(string path, bool overwrite)
        {
            List<string> listCopyed = null;
            this.CopyFolderTo(path, overwrite, ref listCopyed);
        }

        /// <summary>
        /// Copy current folder and below.
        /// </summary>
        /// <param name="path">Destination path.</param>
        /// <param name="overwrite">True if overwritten to copy destination; false otherwise.</param>
        /// <param name="listCopyed">List of path that complete the copy in inside.</param>
        /// <returns>The capability value of processing result.</returns>
        ///   Item1: The capability whether the inside is still including the folder object.
        ///   Item2: The capability whether the complete the copy of all objects.
        private Tuple<bool, bool> CopyFolderTo(string path, bool overwrite, ref List<string> listCopyed)
        {
            string destPath = path;
            var RetFull = true;

            if (string.IsNullOrEmpty(destPath))
            {
                throw new ArgumentException(string.Format("This Parameter is required. Parameter Name={0}", "Destination File"));
            }

            if (!Path.IsPathRooted(destPath))
            {
                // A relative destination is resolved against the parent of this folder, so a bare
                // name copies this folder to a sibling.
                destPath = UnixPath.GetAbsolutePath(this.ParentFullName, destPath);
            }

            //if the destination path is a folder , add filename
            if (destPath.EndsWith(UnixPath.PathSeparatorChar.ToString()))
            {
                // A destination ending in the separator means "into this folder", so the source
                // folder name is appended. For example, copying "/a/b/" to "/c/" targets "/c/b".
                var folderPath = UnixPath.GetFileName(UnixPath.DelEndSeparator(this.FullName));
                destPath = UnixPath.Combine(destPath, folderPath);
            }

            if (UnixPath.ContainInvalidChar(destPath))
            {
                throw new IOException("Invalid file path is specified.");
            }

            var convertedPath = UnixPath.ArrangeCloudPath(destPath);
            if (string.IsNullOrEmpty(convertedPath))
            {
                throw new IOException("Invalid file path is specified.");
            }

            // Copying onto itself or into its own subtree is refused. Otherwise the listing taken
            // below would grow with the copies.
            if (this.FullName == UnixPath.AddEndSeparator(destPath))
            {
                throw new IOException(string.Format("'{0}' and '{1}' are the same Directory.", this.FullName, destPath));
            }

            if (destPath.StartsWith(this.FullName))
            {
                throw new IOException(string.Format("'{0}' is a subdirectory of '{1}'", destPath, this.FullName));
            }

            var destParentPath = UnixPath.GetDirectoryName(destPath);
            destParentPath = UnixPath.AddEndSeparator(destParentPath);
            // The parent of the destination must already exist. Only the last level is created
            // below.
            if (this.Root.GetObject(destParentPath) == null)
            {
                throw new IOException("Invalid file path is specified.");
            }

            // Create the destination folder
            if ((this.GetObject(destPath) == null) && (destPath != UnixPath.PathSeparatorChar.ToString()))
            {
                // The destination folder does not exist
                // so the folder should be created.
                string[] pathNodes = UnixPath.DelEndSeparator(AccessStorage.PrefixPath(destPath)).Split(UnixPath.PathSeparatorChar);
                // Each level is created from the first segment downward. Create returns existing
                // folders unchanged, so only missing levels are added.
                string createPath = pathNodes[0];
                // Create root folder of destPath.
                this.Create(createPath);

                // Create sub folder of destPath.
                for (int i = 1; i < pathNodes.Length; i++)
                {
                    createPath = UnixPath.Combine(createPath, pathNodes[i]);
                    this.Create(createPath);
                }
            }

            // Folder objects are copied before files so that empty folders are also reproduced at
            // the destination.
            var listFolders = new List<string>();
            var listFiles = new List<string>();

            var listChildStrageObject = AccessStorage.ListObjectsAll(this.FullName);

            foreach (var childstrageObject in listChildStrageObject)
            {
                if (UnixPath.ContainInvalidChar(childstrageObject.Name))
                {
                    throw new IOException("Invalid file path is specified.");
                }

                if (AccessStorage.IsFolder(childstrageObject))
                {
                    listFolders.Add(childstrageObject.Name);
                }
                else
                {
                    listFiles.Add(childstrageObject.Name);
                }
            }

            listFolders = listFolders.Distinct().ToList();

            foreach (var folderObject in listFolders)
            {
                destPath = AccessStorage.PrefixPath(UnixPath.AddEndSeparator(destPath));
                var srcPrefix = AccessStorage.PrefixPath(this.FullName);
                // The source prefix is stripped to give the relative name. For example, source
                // "a/b/" and object "a/b/x/y.txt" give "x/y.txt", which is then placed under the
                // destination.
                var childdestPath = UnixPath.Combine(destPath, folderObject.Substring(srcPrefix.Length));

                var destChildStrageObject = this.Root.GetObject(childdestPath);
                if (destChildStrageObject == null)
                {
                    this.Create(childdestPath);
                }
            }

            foreach (var fileObject in listFiles)
            {
                destPath = AccessStorage.PrefixPath(UnixPath.AddEndSeparator(destPath));
                var srcPrefix = AccessStorage.PrefixPath(this.FullName);
                var childdestPath = UnixPath.Combine(destPath, fileObject.Substring(srcPrefix.Length));

                var destChildStrageObject = this.Root.GetObject(childdestPath);
                // Skipping an existing file without overwrite marks the copy as incomplete. MoveTo
                // then deletes only what was actually copied.
                if (!(overwrite) && (destChildStrageObject != null))
                {
                    RetFull = false;
                    continue;
                }

                var task = AccessStorage.CopyObjectAsync(fileObject, childdestPath);
                task.Wait();

                // CopyTo passes null, so nothing is recorded. MoveTo passes a list to learn which
                // files may be removed from the source.
                if (listCopyed != null)
                {
                    listCopyed.Add(fileObject);
                }
            }
            // The first value is always true here. The second is false when at least one file was
            // skipped.
            return new Tuple<bool, bool>(true, RetFull);
        }

        /// <summary>
        /// Move current entities and below.
        /// </summary>
        /// <param name="path">Destination path.</param>
        /// <param name="overwrite">True if overwritten to copy destination; false otherwise.</param>
        public override void MoveTo(string path, bool overwrite)
        {
            List<string> listCopyed = new List<string>();
            var retvalue = this.CopyFolderTo(path, overwrite, ref listCopyed);

            // A complete copy removes the whole source. A partial copy removes only the copied
            // files and the folders left empty, so skipped files stay at the source.
            if (retvalue.Item1)
                if (retvalue.Item2)
                {
                    this.Delete();
                }
                else
                {
                    this.DeleteMoveFile(listCopyed);
                }
        }

        /// <summary>
        /// Delete movement complete list.
        /// </summary>
        /// <param name="listCopyed">Completion list.</param>
        private void DeleteMoveFile(List<string> listCopyed)
        {
            foreach (var fileObject in listCopyed)
            {
                var task = AccessStorage.DeleteObjectAsync(fileObject);
                task.Wait();
            }

            // This folder must still be found after the copied files are gone, otherwise an
            // IOException is raised.
            if (this.GetObject(this.FullName) == null)
            {
                throw new IOException("No such file or directory.");
            }
            
            var dictionarySort = new Dictionary<int, List<IStorage>>();
            
            var ChildObjects = AccessStorage.ListObjectsAll(this.FullName);
            foreach (var item in ChildObjects)
            {
                if (AccessStorage.IsFolder(item))
                {
                    // Folder objects are grouped by the number of separator-split parts. For
                    // example, "a/b/" splits into "a", "b" and "" for a count of three.
                    var sepdirs = item.Name.Split(UnixPath.PathSeparatorChar);
                    var num = sepdirs.Count();
                    if (dictionarySort.ContainsKey(num))
                    {
                        dictionarySort[num].Add(this.CreateChildDirectory(item));
                    }
                    else
                    {
                        var StorageList = new List<IStorage>();
                        StorageList.Add(this.CreateChildDirectory(item));
                        dictionarySort.Add(num, StorageList);
                    }
                }
            }

            foreach (var key in dictionarySort.Keys.Reverse())
            {
                foreach (var obj in dictionarySort[key])
                {
                    // A folder is deleted only when listing under it returns exactly its own
                    // object, that is, when it has become empty.
                    var ObjList = AccessStorage.ListObjectsAll(UnixPath.AddEndSeparator(obj.FullName));
                    if (ObjList != null)
                        if (ObjList.Count() == 1)
                        {
                            var DeleteObject = ObjList.FirstOrDefault();
                            var sourceObject = AccessStorage.PrefixPath(obj.FullName);
                            if (DeleteObject.Name == sourceObject)
                            {
                                var task = AccessStorage.DeleteObjectAsync(sourceObject);
                                task.Wait();
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Delete current object and below.
        /// </summary>
        /// <exception cref="System.IO.DirectoryNotFoundException">No such directory</exception>
        /// <exception cref="System.NotSupportedException">An attempt was made to delete an unsupported directory.</exception>
        public override void Delete()
        {
            var delObj = this.GetObject(this.FullName);
            if (delObj == null)
            {
                throw new DirectoryNotFoundException("No such directory.");
            }
            // The root folder is never deleted.
            if (delObj.FullName == UnixPath.PathSeparatorChar.ToString())
            {
                throw new NotSupportedException("This function is not supported.");
            }

            var dictionarySort = new Dictionary<int, List<IStorage>>();
            var deleteFileList = new List<IStorage>();

            var ChildObjects = AccessStorage.ListObjectsAll(this.FullName);
            foreach (var item in ChildObjects)
            {
                if (AccessStorage.IsFolder(item))
                {
                    var sepdirs = item.Name.Split(UnixPath.PathSeparatorChar);
                    var num = sepdirs.Count();
                    if (dictionarySort.ContainsKey(num))
                    {
                        dictionarySort[num].Add(this.CreateChildDirectory(item));
                    }
                    else
                    {
                        var StorageList = new List<IStorage>();
                        StorageList.Add(this.CreateChildDirectory(item));
                        dictionarySort.Add(num, StorageList);
                    }
                }
                else
                {
                    deleteFileList.Add(this.CreateChildFile(item));
                }
            }

            // All file objects are deleted before any folder objects. Folders that exist only as
            // parts of file names have no object of their own to delete.
            foreach (var fileobject in deleteFileList)
            {
                var task = AccessStorage.DeleteObjectAsync(fileobject.FullName);
                task.Wait();
            }

            foreach (var key in dictionarySort.Keys.Reverse())
            {
                foreach (var obj in dictionarySort[key])
                {
                    var srcName = obj.FullName;
                    var task = AccessStorage.DeleteObjectAsync(srcName);
                    task.Wait();
                }
            }
        }

        /// <summary>
        /// Get contents of file as string.
        /// </summary>
        /// <returns>When you call this function on the directory object, an exception occurs.</returns>
        /// <exception cref="System.NotSupportedException">An attempt was made to not surpport this function.</exception>
        public override string GetString()
        {
            //When you call this function on the folder object, an exception occurs.
            throw new NotSupportedException("This function is not supported.");
        }

        /// <summary>
        /// Get the raw data of the contents of the file.
        /// </summary>
        /// <returns>When you call this function on the directory object, an exception occurs.</returns>
        public override byte[] GetRawData()
        {
            //When you call this function on the folder object, an exception occurs.
            throw new NotSupportedException("This function is not supported.");
        }

        /// <summary>
        /// Set string to file contents.
        /// </summary>
        /// <param name="value">When you call this function on the directory object, an exception occurs.</param>
        /// <exception cref="System.NotSupportedException">An attempt was made to not surpport this function.</exception>
        public override void SetString(string value)
        {
            //When you call this function on the folder object, an exception occurs.
            throw new NotSupportedException("This function is not supported.");
        }

        /// <summary>
        /// Set the data raw in the contents of the file.
        /// </summary>
        /// <param name="value">When you call this function on the directory object, an exception occurs.</param>
        /// <exception cref="System.NotSupportedException">An attempt was made to not surpport this function.</exception>
        public override void SetRawData(byte[] value)
        {
            //When you call this function on the folder object, an exception occurs.
            throw new NotSupportedException("This function is not supported.");
        }

        /// <summary>
        /// Download current folder and below from cloud storage.
        /// </summary>
        /// <param name="localPath">Downloaded local target path.</param>
        /// <param name="overwrite">True if overwritten to download destination; false otherwise.</param>
        public override void Download(string localPath, bool overwrite)
        {
            //overwrite is ignored for folders in this method. If the folder already exists in local,
            //the existing folder is applied and the files in it are subject to overrite judgment.
            if (File.Exists(localPath))
            {
                throw new IOException("Invalid file path is specified.");
            }

            var localInfo = new DirectoryInfo(localPath);

            // Name Convert for ROOT directory.
            string targetdir;
            // For the root folder, the contents are written directly into localPath instead of
            // into a subfolder.
            if (this.Name == UnixPath.PathSeparatorChar.ToString())
            {
                //For root directory, Name is same as FullName.
                targetdir = "";
            }
            else
            {
                targetdir = this.Name;
            }
            var baseinfo = new DirectoryInfo(WindowsPath.Combine(localInfo.FullName, targetdir));
            Common.AssertInvalidPath(baseinfo.FullName);

            var objectList = GetFolderObjects(this.FullName, SearchOption.AllDirectories);

            //if get nothing, that mean no such folder or falied to get from server, so stop process.
            if (objectList == null)
            {
                throw new IOException("Invalid file path is specified.");
            }

            // Every name is validated before anything is written locally, so an invalid name
            // aborts the download before any folder or file is created.
            foreach (var childstrageObject in objectList)
            {
                if (UnixPath.ContainInvalidChar(childstrageObject.FullName))
                {
                    throw new IOException("Invalid file path is specified.");
                }

                Common.AssertInvalidPath(childstrageObject.FullName);
            }

            if (!(baseinfo.Exists))
            {
                if (File.Exists(WindowsPath.DelEndSeparator(baseinfo.FullName)))
                {
                    throw new IOException("File or directory with the same name already exists.");
                }
                else
                {
                    baseinfo.Create();
                }
            }

            // All directories are created in one pass before any file is downloaded, so each file
            // target has its parent in place.
            foreach (var childstrageObject in objectList)
            {
                var FPath = AccessStorage.PrefixPath(this.FullName);
                // The relative part below this folder becomes the local subpath. For example,
                // "a/b/" and "a/b/x/y.txt" give "x/y.txt".
                var DestSufix = AccessStorage.PrefixPath(childstrageObject.FullName).Substring(FPath.Length);

                if (FileSystemTypeUtility.IsDirectory(childstrageObject.Type))
                {
                    var objectInfo = new DirectoryInfo(WindowsPath.Combine(baseinfo.FullName, DestSufix));
                    Common.AssertInvalidPath(objectInfo.FullName);

                    if (!(objectInfo.Exists))
                    {
                        // A local file with the same name as a needed folder stops the download
                        // with an IOException.
                        if (File.Exists(WindowsPath.DelEndSeparator(objectInfo.FullName)))
                        {
                            throw new IOException("File or directory with the same name already exists.");
                        }
                        else
                        {
                            objectInfo.Create();
                        }
                    }
                }
            }

            foreach (var childstrageObject in objectList)
            {
                var FPath = AccessStorage.PrefixPath(this.FullName);
                var DestSufix = AccessStorage.PrefixPath(childstrageObject.FullName).Substring(FPath.Length);

                if (FileSystemTypeUtility.IsFile(childstrageObject.Type))
                {
                    var objectFullName = WindowsPath.Combine(baseinfo.FullName, DestSufix);
                    childstrageObject.Download(objectFullName, overwrite);
                }
            }
        }

        /// <summary>        
        /// Uploads current directory and below to the specified folder or file.
        /// </summary>
        /// <param name="localPath">The local path to be uploaded.</param>
        /// <param name="cloudPath">The folder or file path in cloud storage uploaded as.</param>
        /// <param name="overwrite">Whether to overwrite if file exists.</param>
        public override void Upload(string localPath, string cloudPath, bool overwrite)
        {
            var fileAttributes = File.GetAttributes(localPath);
            if (InternalFileAttributes.IsFile(fileAttributes))
            {
                // file upload
                this.UploadFile(localPath, cloudPath, overwrite);
            }
            else
            {
                // folder upload
                this.UploadFolder(localPath, cloudPath, overwrite);
            }
        }

        /// <summary>        
        /// Uploads current file to the specified folder or file.
        /// </summary>
        /// <param name="localPath">The local path to be uploaded.</param>
        /// <param name="cloudPath">The folder or file path in cloud storage uploaded as.</param>
        /// <param name="overwrite">Whether to overwrite if file exists.</param>
        /// <param name="createParentPath">specify whether to create a parent directory</param>
        public void UploadFile(string localPath, string cloudPath, bool overwrite, bool createParentPath = true)
        {
            //if no such file, server roughly makes it.  Avoid it by obtaining file information explicitly.
            var nextfile = this.GetObject(cloudPath);
            // A directory at cloudPath is treated as no file, so the upload goes ahead and creates
            // a file object beside it.
            if ((nextfile != null) && (nextfile.Type == FileSystemType.Directory))
            {
                nextfile = null;
            }

            // An existing file is left untouched unless overwrite is set.
            if ((nextfile != null) && !(overwrite))
            {
                return;
            }

            cloudPath = AccessStorage.PrefixPath(cloudPath);

            //need to create directory if there is the directory that does not exist.
            //If there is destination directory, it doesn't need.
            if ((createParentPath) && (nextfile == null))
            {
                // Every segment except the last is created as a folder. For example, "a/b/c.txt"
                // creates "a" and then "a/b". When the file already exists, its parents are known
                // to exist and this step is skipped.
                var sepdirs = cloudPath.Split(UnixPath.PathSeparatorChar);
                if (sepdirs.Length > 1)
                {
                    var newPath = sepdirs[0];
                    this.CreateUnderPath(newPath);

                    for (var i = 1; i < sepdirs.Length - 1; i++)
                    {
                        newPath = UnixPath.Combine(newPath, sepdirs[i]);
                        this.CreateUnderPath(newPath);
                    }
                }
            }

            // upload
            var task = AccessStorage.UploadObjectAsync(localPath, cloudPath);
            task.Wait();
        }

        /// <summary>        
        /// Uploads current sirectory and below to the specified folder or file.
        /// </summary>
        /// <param name="localPath">The local path to be uploaded.</param>
        /// <param name="cloudPath">The folder or file path in cloud storage uploaded as.</param>
        /// <param name="overwrite">Whether to overwrite if file exists.</param>
        public void UploadFolder(string localPath, string cloudPath, bool overwrite)
        {
            // Folders are created first, then files are uploaded under the path returned, which
            // already includes the local folder name.
            var fixCloudPath = this.UploadFolders(localPath, cloudPath, overwrite);
            this.UploadFolderFiles(localPath, fixCloudPath, overwrite);
        }

        /// <summary>        
        /// Uploads current folder's files to the specified folder or file.
        /// </summary>
        /// <param name="localPath">The local path to be uploaded.</param>
        /// <param name="cloudPath">The folder or file path in cloud storage uploaded as.</param>
        /// <param name="overwrite">Whether to overwrite if file exists.</param>
        public void UploadFolderFiles(string localPath, string cloudPath, bool overwrite)
        {
            var files = Directory.GetFiles(localPath, "*", SearchOption.AllDirectories);
            // The length includes the trailing separator so the relative part starts cleanly. For
            // example, "C:\data\" has length 8, and "C:\data\sub\f.txt" gives "sub\f.txt".
            var localLength = WindowsPath.AddEndSeparator(localPath).Length;

            foreach (var temp in files)
            {
                var destLast = temp.Substring(localLength);
                var destFile = UnixPath.Combine(cloudPath, destLast);

                // Parent creation is turned off because UploadFolders has already created the
                // folder tree.
                this.UploadFile(temp, destFile, overwrite, false);
            }
        }

        /// <summary>        
        /// Uploads current directory to the specified folder or file.
        /// </summary>
        /// <param name="localPath">The local path to be uploaded.</param>
        /// <param name="cloudPath">The folder or file path in cloud storage uploaded as.</param>
        /// <param name="overwrite">Whether to overwrite if file exists.</param>
        public string UploadFolders(string localPath, string cloudPath, bool overwrite)
        {
            // const edit : directory is equivalent by client program, because it adds target directory to destination for local folder
            var folderName = "";
            if (localPath.EndsWith(WindowsPath.PathSeparatorChar.ToString()))
            {
                // A trailing separator is removed first, so that GetFileName returns the folder
                // name. For example, "C:\data\" gives "data".
                folderName = localPath.Substring(0, localPath.Length - 1);
                folderName = Path.GetFileName(folderName);
            }
            else
            {
                folderName = Path.GetFileName(localPath);
            }

            cloudPath = UnixPath.Combine(cloudPath, folderName);

            var folderInfo = this.GetObject(cloudPath);
            // When the target folder exists and overwrite is false, no folders are created. The
            // path is still returned, so the caller uploads files into the existing folder.
            if (!overwrite && (folderInfo != null))
            {
                // do nothing
                return cloudPath;
            }


            // Only local directories are listed here. Files are uploaded separately by
            // UploadFolderFiles.
            var dirs = Directory.GetDirectories(localPath, "*", SearchOption.AllDirectories);
            localPath = WindowsPath.AddEndSeparator(localPath);

            var uploadList = new List<string>();
            foreach (var temp in dirs)
            {
                var destLast = temp.Substring(localPath.Length);
                var destPath = UnixPath.Combine(cloudPath, destLast);

                uploadList.Add(destPath);
            }

            // folder create
            this.CreateUnderPath(cloudPath);
            foreach (var path in uploadList)
            {
                this.CreateUnderPath(path);
            }

            return cloudPath;
        }

        /// <summary>
        /// Returns an enumerable collection of file system IStorage entities in a specified path.
        /// </summary>
        /// <param name="searchPath">The character string to match against the names of files and directory. This parameter can contain a combination of valid literal and wildcard characters, but doesn't support regular expression.</param>
        /// <param name="searchOption">TopDirectoryOnly is search only this directory. AllDirectoryOnly is all of the including subdirectories.</param>
        /// <returns>An enumerable collection of file system IStorage entities in a directory</returns>
        /// <exception cref="System.ArgumentNullException">ObjectKey the argument is null.</exception>
        /// <exception cref="System.ArgumentException">ObjectKey the argument is empty or whitespace.</exception>
        /// <exception cref="System.IO.IOException">I/O error.</exception>        
        public override IEnumerable<IStorage> EnumerateObjects(string searchPath, SearchOption searchOption)
        {
            var rootPath = AccessStorage.PrefixPath(this.FullName);
            var searchpath = searchPath;

            //A search path that is only a wildcard lists everything.
            var wildcardPos = searchpath.IndexOf("*");
            // A search path of "*" alone is reduced to the empty prefix, so the listing covers the
            // whole bucket. Any other pattern is passed to the listing literally as a prefix.
            if ((wildcardPos != -1) && (searchpath == "*"))
            {
                searchpath = searchpath.Substring(0, wildcardPos);
            }

            var childStorageObjects = AccessStorage.ListObjectsAll(searchpath);
            if (childStorageObjects == null)
            {
                yield break;
            }

            if (childStorageObjects.Count() == 0)
            {
                yield break;
            }

            // Regular expression to check in advance
            var regexList = new List<Regex>();
            var regex = new Regex("^" + Regex.Escape(searchPath).Replace("\\*", ".*").Replace("\\?", ".?") + "$");
            regexList.Add(regex);

            if (!(UnixPath.IsFolderString(searchPath)))
            {
                // A pattern without a trailing separator is also tried with one, because folder
                // FullNames end in the separator and would otherwise fail the exact match.
                regex = new Regex("^" + Regex.Escape(UnixPath.AddEndSeparator(searchPath)).Replace("\\*", ".*").Replace("\\?", ".?") + "$");
                regexList.Add(regex);
            }

            foreach (var storageObject in childStorageObjects)
            {
                if ((searchOption != SearchOption.TopDirectoryOnly) || (this.IsTopDirectoryData(rootPath, storageObject)))
                {
                    var childStorageObject = this.CreateIStorage(storageObject);

                    foreach (var r in regexList)
                    {
                        if (r.IsMatch(childStorageObject.FullName))
                        {
                            yield return childStorageObject;
                            break;
                        }
                    }

                    // When a listed object lies beneath searchPath, a folder entry without a
                    // storage object is produced for searchPath itself. This lets GetObject find a
                    // folder that exists only as part of object names.
                    var searchRoot = AccessStorage.PrefixPath(searchPath);
                    searchRoot = UnixPath.AddEndSeparator(searchRoot);
                    if (storageObject.Name.StartsWith(searchRoot))
                    {
                        searchPath = UnixPath.AddEndSeparator(searchPath);
                        regex = new Regex("^" + Regex.Escape(searchPath).Replace("\\*", ".*").Replace("\\?", ".?") + "$");
                        childStorageObject = new StorageFolder(this, null, searchPath);
                        if (regex.IsMatch(childStorageObject.FullName))
                        {
                            yield return childStorageObject;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an enumerable collection of file system IStorage entities in a specified path.
        /// </summary>
        /// <param name="searchPattern">The character string to match against the names of files and directory. This parameter can contain a combination of valid literal and wildcard characters, but doesn't support regular expression.</param>
        /// <param name="searchOption">TopDirectoryOnly is search only this directory. AllDirectoryOnly is all of the including subdirectories.</param>
        /// <param name="bEntityOnly">Gets the object only in a cloud storage if true.</param>
        /// <returns>An enumerable collection of file system IStorage entities in a directory</returns>
        /// <exception cref="System.ArgumentNullException">ObjectKey the argument is null.</exception>
        /// <exception cref="System.ArgumentException">ObjectKey the argument is empty or whitespace.</exception>
        /// <exception cref="System.IO.IOException">I/O error.</exception>        
        public override IEnumerable<IStorage> EnumerateSearchObjects(string searchPattern, SearchOption searchOption, bool bEntityOnly = false)
        {
            // File name conversion to WildCard to regex
            IStorage childStorageObject = null;
            var regex = new Regex("^" + Regex.Escape(searchPattern).Replace("\\*", ".*").Replace("\\?", ".?") + "$");

            var rootPath = AccessStorage.PrefixPath(this.FullName);
            var childStorageObjects = AccessStorage.ListObjectsAll(rootPath);
            if (childStorageObjects == null)
            {
                yield break;
            }

            if (childStorageObjects.Count() == 0)
            {
                yield break;
            }

            foreach (var storageObject in childStorageObjects)
            {
                if ((searchOption != SearchOption.TopDirectoryOnly) || (this.IsTopDirectoryData(rootPath, storageObject)))
                {
                    // With a pattern other than "*" across all directories, a file is kept only
                    // when its absolute name ends with the pattern text.
                    if ((searchPattern != "*") && (searchOption == SearchOption.AllDirectories))
                    {
                        // The query there is in the file of the last character string not *, it is processed here
                        if (AccessStorage.IsFile(storageObject))
                        {
                            if (!(UnixPath.GetAbsolutePath("", storageObject.Name).EndsWith(searchPattern)))
                            {
                                continue;
                            }
                        }
                    }

                    childStorageObject = this.CreateIStorage(storageObject);
                    // The pattern is matched against Name, not FullName, and this folder itself is
                    // never returned.
                    if (regex.IsMatch(childStorageObject.Name))
                    {
                        if (this.FullName != childStorageObject.FullName)
                        {
                            yield return childStorageObject;
                        }
                    }
                }
            }

            // With bEntityOnly, virtual folders are not produced. Size uses false and filters to
            // files, while LastWriteTime uses true.
            if (bEntityOnly)
            {
                // Only for the folder or file entity, it ends later.
                yield break;
            }

            // Prepare for virtual folder output
            var invisibleFolders = this.GetInvisibleFolder(rootPath, childStorageObjects, searchOption);
            foreach (var invisibleFolder in invisibleFolders)
            {
                // The virtual folder equal to this folder's own path is left out.
                if (!(rootPath == UnixPath.GetAbsolutePath("", invisibleFolder)))
                {
                    if (regex.IsMatch(invisibleFolder))
                    {
                        childStorageObject = new StorageFolder(this, null, invisibleFolder);
                        yield return childStorageObject;
                    }
                }
            }

        }

        /// <summary>
        /// Get subdirectory list of specified directory path, or,  the files under a specific directory.
        /// </summary>
        /// <param name="topPath">search directory name</param>
        /// <param name="searchOption">TopDirectoryOnly is search only this directory. AllDirectoryOnly is all of the including subdirectories.</param>
        /// <param name="bEntityOnly">Gets the object only in a cloud storage if true.</param>
        /// <returns>list of directory object. if nothing is found, null.</returns>
        /// <exception cref="System.IO.IOException">I/O error.</exception>        
        public override List<IStorage> GetFolderObjects(string topPath, SearchOption searchOption, bool bEntityOnly = false)
        {
            var objDirectories = new List<IStorage>();

            var storageObjects = AccessStorage.ListObjectsAll(topPath);
            // Both a missing and an empty listing give null, which callers such as Download treat
            // as "no such folder".
            if (storageObjects == null)
            {
                return null;
            }

            if (storageObjects.Count() == 0)
            {
                return null;
            }

            // Current subdirectory information registration.
            foreach (var storageObject in storageObjects)
            {
                if ((searchOption != SearchOption.TopDirectoryOnly) || (this.IsTopDirectoryData(topPath, storageObject)))
                {
                    // The top folder's own object is left out of the result.
                    if (topPath != UnixPath.GetAbsolutePath("", storageObject.Name))
                    {
                        objDirectories.Add(this.CreateIStorage(storageObject));
                    }
                }
            }

            if (bEntityOnly)
            {
                // Only for the folder or file entity, it ends later.
                return objDirectories;
            }

            // Generate information of pseudo directory hierarchy in Google cloud storage
            var invisibleFolders = this.GetInvisibleFolder(topPath, storageObjects, searchOption);

            // Register a pseudo-directory object.
            foreach (var folder in invisibleFolders)
            {
                if (topPath != UnixPath.GetAbsolutePath("", folder))
                {
                    objDirectories.Add(this.CreateIStorage(null, folder));
                }
            }

            return objDirectories;
        }

        /// <summary>
        /// It decides whether topdirectory.
        /// </summary>
        /// <param name="rootPath">In path of classification object.</param>
        /// <param name="storageObject">Cloud storage object meta-data.</param>
        /// <returns>You return true if the specified object belongs to current directory part; false otherwise.</returns>
        private bool IsTopDirectoryData(string rootPath, Google.Apis.Storage.v1.Data.Object storageObject)
        {
            // There are in the current directory, if specified only under directory of rootPath though include
            var relativeName = rootPath.Length == 0 ? storageObject.Name : storageObject.Name.Substring(UnixPath.AddEndSeparator(rootPath).Length);
            var firstPathSeparatorIndex = relativeName.IndexOf(UnixPath.PathSeparatorChar);
            if ((firstPathSeparatorIndex != -1) && (relativeName.Length != firstPathSeparatorIndex + 1))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Generate the IStorage of he.
        /// </summary>
        /// <param name="storageObject">Cloud storage object meta-data.</param>
        /// <param name="objectKey">Object name is specified.</param>
        /// <returns>IStorage object to generate.</returns>
        private IStorage CreateIStorage(Google.Apis.Storage.v1.Data.Object storageObject, string objectKey = "")
        {
            // Create a IStorage object for folder or file.
            // Virtual folder objects have no IStorage Object
            // Specifies the name with objectKey.
            if (storageObject == null)
            {
                return new StorageFolder(this, null, objectKey);
            }

            if (AccessStorage.IsFolder(storageObject))
            {
                return new StorageFolder(this, storageObject);
            }

            return new StorageFile(this, storageObject);
        }

        /// <summary>
        /// and the path short for obtaining the top, arranged in the order from the root directory, folder only.
        /// Two types are divided according to the search range.
        /// </summary>
        /// <param name="pathTop">In search the TOP path.</param>
        /// <param name="storageObjects">In the object of retrieval.</param>
        /// <param name="searchOption">In search range (TopDirectoryOnly = part only or AllDirectories = all).</param>
        /// <returns>List of virtual folder path.</returns>
        private List<string> GetInvisibleFolder(string pathTop, Google.Api.Gax.PagedEnumerable<Google.Apis.Storage.v1.Data.Objects, Google.Apis.Storage.v1.Data.Object> storageObjects, SearchOption searchOption)
        {
            // Get the virtual folder in the specified path
            var virtualDirectories = new List<string>();

            // The top-only search takes the first level below pathTop. Otherwise all ancestor
            // folders of every file are collected.
            if (searchOption == SearchOption.TopDirectoryOnly)
            {
                // To search only the directory of the designated
                virtualDirectories = this.GetInvisibleFolderTopDirectoryOnly(pathTop, storageObjects);
                return virtualDirectories;
            }

            // Extraction in the upper folder all
            pathTop = AccessStorage.PrefixPath(pathTop);
            var listRealFolders = new List<string>();
            var listSubFolders = new List<string>();
            foreach (var storageObject in storageObjects)
            {
                if (pathTop != storageObject.Name)
                {
                    if (UnixPath.IsFolderString(storageObject.Name))
                    {
                        // Folder folder name has the '/' at the end, 
                        // It is taken out as more empty directory parent directory by calculating.
                        listRealFolders.Add(storageObject.Name);
                    }
                    else
                    {
                        // Only file objects contribute virtual folders: every ancestor between
                        // pathTop and the file is recorded. For example, pathTop "a/" and file
                        // "a/b/c/d.txt" give "a/b/" and "a/b/c/".
                        var parentPath = UnixPath.GetDirectoryName(storageObject.Name);
                        if (parentPath.Length != 0)
                        {
                            if (pathTop != UnixPath.AddEndSeparator(parentPath))
                            {
                                parentPath = parentPath.Substring(pathTop.Length);
                                var paths = parentPath.Split(UnixPath.PathSeparatorChar);
                                var temp = pathTop;
                                foreach (var path in paths)
                                {
                                    temp = UnixPath.Combine(temp, path);
                                    temp = UnixPath.AddEndSeparator(temp);
                                    if (!(listSubFolders.Contains(temp)))
                                    {
                                        listSubFolders.Add(temp);
                                    }
                                }
                            }
                        }

                    }
                }
            }

            // Redundancy of removal
            listSubFolders = listSubFolders.Distinct().ToList();

            // Folders that exist as real objects are removed, so only folders implied by file
            // names remain as virtual.
            foreach (var folderobject in listRealFolders)
            {
                listSubFolders.Remove(folderobject);
            }

            virtualDirectories.AddRange(listSubFolders);

            // Redundancy of removal
            virtualDirectories = virtualDirectories.Distinct().ToList();

            return virtualDirectories;
        }

        /// <summary>
        /// and the path short for obtaining the top, arranged in the order from the root directory, folder only.
        /// At upper only.
        /// </summary>
        /// <param name="pathTop">In search the TOP path.</param>
        /// <param name="storageObjects">In the object of retrieval.</param>
        /// <returns>List of virtual folder path.</returns>
        private List<string> GetInvisibleFolderTopDirectoryOnly(string pathTop, Google.Api.Gax.PagedEnumerable<Google.Apis.Storage.v1.Data.Objects, Google.Apis.Storage.v1.Data.Object> storageObjects)
        {
            var virtualDirectories = new List<string>();
            var physicalDirectories = new List<string>();

            // make to normalize, add the delimiter at the end by all means in the search-wide manner
            if (pathTop.Length > 0)
            {
                pathTop = UnixPath.AddEndSeparator(pathTop);
            }

            foreach (var listobject in storageObjects)
            {
                // Extraction in the upper folder all
                var sourceName = listobject.Name;
                // Names shorter than pathTop cannot lie beneath it, and this check also keeps the
                // Substring below in range.
                if (sourceName.Length < pathTop.Length)
                {
                    //It doesn't concern the query because it is a shorter string from first.
                    continue;
                }

                // A case to match the name of the folder that you query
                if (sourceName == pathTop)
                {
                    //It doesn't concern the query because it is a same string.
                    continue;
                }

                // A case to match the part of the folder that you query.
                var sourceFirst = sourceName.Substring(0, pathTop.Length);
                if (sourceFirst != pathTop)
                {
                    //It doesn't concern the query because it is a string.
                    continue;
                }

                // There is in the lower order folder that you query, take out the name of the folder
                var sourceRelative = pathTop.Length == 0 ? sourceName : sourceName.Substring(pathTop.Length);
                var firstPathSeparatorIndex = sourceRelative.IndexOf(UnixPath.PathSeparatorChar);
                if (firstPathSeparatorIndex != -1)
                {
                    // UpperIt is an actually lower order folder of the folder that you query.(=Empty folder)
                    if ((firstPathSeparatorIndex + 1) != sourceRelative.Length)
                    {
                        // The first path segment below pathTop names a child folder. For example,
                        // pathTop "a/" and "a/b/c.txt" give "a/b/".
                        var tempDirectory = sourceRelative.Substring(0, firstPathSeparatorIndex + 1);
                        tempDirectory = UnixPath.Combine(pathTop, tempDirectory);
                        // A name is added as virtual only when no folder object with that name was
                        // seen earlier in the listing. Duplicates are removed afterwards.
                        if (!(physicalDirectories.Contains(tempDirectory)))
                        {
                            virtualDirectories.Add(tempDirectory);
                        }
                    }
                    else
                    {
                        var childPath = UnixPath.Combine(pathTop, sourceRelative);
                        physicalDirectories.Add(childPath);
                    }
                }
            }

            // Redundancy of removal
            virtualDirectories = virtualDirectories.Distinct().ToList();

            return virtualDirectories;
        }

        /// <summary>
        ///　Obtain path list of all objects.
        /// </summary>
        /// <param name="filter">The path filter to include only objects that match the filter will obtained.</param>
        /// <returns>Array of path of all objects. Except for virtual Directory.</returns>
        public override string[] GetAllObjectPath(string filter)
        {
            var searchResults = new List<string>();
            var regex = new Regex("^" + Regex.Escape(filter).Replace("\\*", ".*").Replace("\\?", ".?") + "$");

            // The root is listed with an empty prefix so that the whole bucket is covered.
            var fullpath = this.FullName == UnixPath.PathSeparatorChar.ToString() ? "" : this.FullName;

            var storageObjects = AccessStorage.ListObjectsAll(fullpath);
            if (string.IsNullOrEmpty(fullpath))
            {
                // Get all objects
                foreach (var item in storageObjects)
                {
                    if (regex.IsMatch(item.Name))
                    {
                        // Results for the root are turned into absolute paths. Below the root,
                        // names are given relative to this folder.
                        searchResults.Add(UnixPath.GetAbsolutePath("", item.Name));
                    }
                }
            }
            else
            {
                // Get objects of the specified pseudo-folder gets only
                var fixFullPath = AccessStorage.PrefixPath(fullpath);
                foreach (var item in storageObjects)
                {
                    // This folder's own object is excluded. Its relative name would be empty.
                    if (item.Name != fixFullPath)
                    {
                        var traceName = item.Name.Substring(fixFullPath.Length);
                        if (regex.IsMatch(traceName))
                        {
                            searchResults.Add(traceName);
                        }
                    }
                }
            }

            // Line up in the order of the path.
            searchResults.Sort();

            return searchResults.ToArray();
        }
    }
}
