namespace CaoProvGoogleCloudStorage.CloudStorage
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using GoogleCloudStorage.CloudStorage;

    /// <summary>
    /// This class implements the file providing function for the GoogleCloudStorage.
    /// </summary>
    internal class StorageFile : StorageBase, IStorage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageFile"/> class.
        /// </summary>
        /// <param name="parent">The parent folder.</param>
        /// <param name="storageObject">The object storage meta-data of the file.</param>
        internal StorageFile(StorageFolder parent, Google.Apis.Storage.v1.Data.Object storageObject) : base(parent, storageObject)
        {
        }

        /// <summary>
        /// Determines whether the file is still in cloud storage; it may have been deleted or moved through another object.
        /// </summary>
        public new bool Exists
        {
            get
            {
                try
                {
                    // Metadata is fetched again rather than read from CloudEntityObject, which may
                    // be out of date.
                    AccessStorage.GetObjectAsync(FullName).Wait();
                    return true;
                }
                catch (AggregateException ex)
                {
                    // Wait wraps the API error in AggregateException. Only a 404 as the inner
                    // exception means the file is gone; any other error is rethrown.
                    var apiError = ex.InnerException as Google.GoogleApiException;
                    if (apiError != null && apiError.HttpStatusCode == HttpStatusCode.NotFound)
                        return false;
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the size of the file.
        /// </summary>
        public override int Size
        {
            // A size missing from the metadata reads as 0.
            get { return (int)(CloudEntityObject.Size ?? 0); }
        }

        /// <summary>
        /// Gets the time when the file was last written to.
        /// </summary>
        public override DateTime LastWriteTime
        {
            // Value throws when TimeStorageClassUpdated is not set in the metadata.
            get { return CloudEntityObject.TimeStorageClassUpdated.Value.ToLocalTime(); }
        }

        public override IStorage Create(string createPath)
        {
            //When you call this function on the file object, an exception occurs.
            throw new NotSupportedException("This function is not supported.");
        }

        public override IStorage CreateUnderPath(string createPath, FileSystemType fileType = FileSystemType.Directory, bool bCreateVirtualToReal = false)
        {
            //When you call this function on the file object, an exception occurs.
            throw new NotSupportedException("This function is not supported.");
        }

        public override IStorage GetObject(string path)
        {
            //When you call this function on the file object, an exception occurs.
            throw new NotSupportedException("This function is not supported.");
        }

        /// <summary>
        /// Copy the file.
        /// </summary>
        /// <param name="path">Destination path; a path ending with '/' is a folder to copy into.</param>
        /// <param name="overwrite">True if overwritten to copy destination; false otherwise.</param>
        /// <exception cref="System.IO.IOException">The destination folder does not exist, or the destination file exists and overwrite is false, or it is this file.</exception>
        public override void CopyTo(string path, bool overwrite)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException(string.Format("This Parameter is required. Parameter Name={0}", "Destination File"));
            }

            // A relative path is taken from ParentFullName; with a parent "/dir", "b.txt" means
            // "/dir/b.txt".
            var destPath = UnixPath.GetAbsolutePath(this.ParentFullName, path);
            if (UnixPath.IsFolderString(destPath))
            {
                // A folder target keeps this file's name: "/out/" becomes "/out/" plus Name.
                destPath = UnixPath.Combine(destPath, this.Name);
            }

            // The check runs after the name is joined, so it tests the final path.
            if (UnixPath.ContainInvalidChar(destPath))
            {
                throw new IOException("Invalid file path is specified.");
            }

            // The destination folder must already exist; for "/a.txt" the folder looked up is the
            // root "/".
            if (this.Root.GetObject(UnixPath.AddEndSeparator(UnixPath.GetDirectoryName(destPath))) == null)
            {
                throw new IOException("Invalid file path is specified.");
            }

            var destObject = this.Root.GetObject(destPath);
            // A folder at the destination is never replaced; a file is replaced only when
            // overwrite is true.
            if (destObject != null && (!overwrite || FileSystemTypeUtility.IsDirectory(destObject.Type)))
            {
                throw new IOException("File or directory with the same name already exists.");
            }

            // This test comes after the exists check, so copying onto itself without overwrite
            // reports "already exists" instead.
            if (destPath == this.FullName)
            {
                throw new IOException(string.Format("'{0}' and '{1}' are the same file.", this.FullName, destPath));
            }

            // Wait blocks until the copy ends, and a failure arrives as AggregateException.
            AccessStorage.CopyObjectAsync(this.FullName, destPath).Wait();
        }

        /// <summary>
        /// Move the file: copy it, then delete it.
        /// </summary>
        /// <param name="path">Destination path.</param>
        /// <param name="overwrite">True if overwritten to copy destination; false otherwise.</param>
        public override void MoveTo(string path, bool overwrite)
        {
            // The source is deleted only after the copy returns, so a failed copy leaves it in
            // place. If the delete fails, both files remain.
            this.CopyTo(path, overwrite);
            this.Delete();
        }

        /// <summary>
        /// Delete the file.
        /// </summary>
        public override void Delete()
        {
            AccessStorage.DeleteObjectAsync(this.FullName).Wait();
        }

        /// <summary>
        /// Get contents of file as string.
        /// </summary>
        public override string GetString()
        {
            return AccessStorage.DownloadObjectToStringAsync(this.FullName).Result;
        }

        /// <summary>
        /// Get the raw data of the contents of the file.
        /// </summary>
        public override byte[] GetRawData()
        {
            return AccessStorage.DownloadObjectToByteArrayAsync(this.FullName).Result;
        }

        /// <summary>
        /// Set string to file contents.
        /// </summary>
        public override void SetString(string value)
        {
            AccessStorage.UploadObjectFromStringAsync(this.FullName, value).Wait();
            // Metadata is read again so Size and LastWriteTime reflect the new content.
            this.CloudEntityObject = AccessStorage.GetObjectAsync(this.FullName).Result;
        }

        /// <summary>
        /// Set the data raw in the contents of the file.
        /// </summary>
        public override void SetRawData(byte[] value)
        {
            AccessStorage.UploadObjectFromByteArrayAsync(this.FullName, value).Wait();
            // Metadata is refreshed here for the same reason as in SetString.
            this.CloudEntityObject = AccessStorage.GetObjectAsync(this.FullName).Result;
        }

        /// <summary>
        /// Download the file from cloud storage.
        /// </summary>
        /// <param name="localPath">Downloaded local target path.</param>
        /// <param name="overwrite">True if overwritten to download destination; false otherwise.</param>
        public override void Download(string localPath, bool overwrite)
        {
            AccessStorage.DownloadObjectAsync(localPath, this.FullName, overwrite).Wait();
        }

        public override void Upload(string cloudPath, string localPath, bool overwrite)
        {
            //When you call this function on the file object, an exception occurs.
            throw new NotSupportedException("This function is not supported.");
        }

        public override IEnumerable<IStorage> EnumerateObjects(string searchPath, SearchOption searchOption)
        {
            //When you call this function on the file object, an exception occurs.
            throw new NotSupportedException("This function is not supported.");
        }

        public override IEnumerable<IStorage> EnumerateSearchObjects(string searchPattern, SearchOption searchOption, bool bEntityOnly = false)
        {
            //When you call this function on the file object, an exception occurs.
            throw new NotSupportedException("This function is not supported.");
        }

        public override List<IStorage> GetFolderObjects(string topPath, SearchOption searchOption, bool bEntityOnly = false)
        {
            //When you call this function on the file object, an exception occurs.
            throw new NotSupportedException("This function is not supported.");
        }

        public override string[] GetAllObjectPath(string filter)
        {
            //When you call this function on the file object, an exception occurs.
            throw new NotSupportedException("This function is not supported.");
        }
    }
}
