/*
 * Holds one shared Google Cloud Storage client and its bucket in static state, and maps path-based
 * operations onto that client: upload from a file, string or bytes; download to a file, string or
 * bytes; metadata lookup; listing; delete; and copy. CreateCloudStorage must run first. It builds
 * the client from the credential file in SecretKey and fetches the bucket named by Bucket, and
 * only then stores both in BucketInfo and Control. Every other call reads Control and Bucket, so
 * it fails while they are unset. Every object name goes through PrefixPath, which turns a rooted
 * path into a bucket-relative key and turns empty or "*" into no prefix. Folders are zero-length
 * "text/plain" objects, which IsFolder and IsFile tell apart from files, and Destroy disposes the
 * client and clears the shared state.
 */
using Google.Apis.Auth.OAuth2;
using Google.Cloud.Storage.V1;
using Google.Apis.Storage.v1.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GoogleCloudStorage.CloudStorage
{
    internal static class AccessStorage 
    {
        /// <summary>
        /// cloud storage name
        /// </summary>
        public static string Bucket { get; set; }

        /// <summary>
        /// credential file path
        /// </summary>
        public static string SecretKey { get; set; }

        /// <summary>
        /// client instance
        /// </summary>
        public static Google.Cloud.Storage.V1.StorageClient Control { get; set; }

        /// <summary>
        /// Metadata of the bucket fetched by CreateCloudStorage; it is set together with Control
        /// and cleared by Destroy.
        /// </summary>
        public static Google.Apis.Storage.v1.Data.Bucket BucketInfo { get; set; }

        /// <summary>
        /// create a client instance
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        internal static async Task CreateCloudStorage(CancellationToken cancellationToken = default)
        {
            try
            {
                // Reads the credential from the file path held in SecretKey, so a missing or
                // unreadable file throws here before any shared state changes.
                GoogleCredential cred = GoogleCredential.FromFile(SecretKey);
                // EmulatorOrProduction lets the library connect to a storage emulator when its
                // environment variable is configured, and to the production service otherwise.
                var storage = new StorageClientBuilder { Credential = cred, EmulatorDetection = Google.Api.Gax.EmulatorDetection.EmulatorOrProduction }.Build();

                string bucketName = Bucket;
                // One request both checks that the bucket can be reached with this credential and
                // returns its metadata.
                var bucketvalue = await storage.GetBucketAsync(bucketName, null, cancellationToken);
                if (bucketvalue == null)
                {
                    throw new ArgumentException(string.Format("Wrong argument specification. Parameter Name={0}", bucketName));
                }

                // Both properties are assigned only after every earlier step succeeded, so a
                // failure leaves the previous Control and BucketInfo as they were.
                BucketInfo = bucketvalue;
                Control = storage;
            }
            catch (Exception err)
            {
                throw err;
            }
        }


        /// <summary>
        /// Does nothing when no client exists, so a second call is a no-op; BucketInfo is cleared
        /// only on the path where a client is disposed.
        /// </summary>
        internal static void Destroy()
        {
            if (Control != null)
            {
                BucketInfo = null;
                Control.Dispose();
                Control = null;
            }
        }

        /// <summary>
        /// Streams the local file to the object named by the normalised cloud path and returns the
        /// stored object's metadata; the content type comes from the cloud path via
        /// StorageFileType.GetContentType, not from the local file name.
        /// </summary>
        internal static async Task<Google.Apis.Storage.v1.Data.Object> UploadObjectAsync(string localPath, string cloudPath, CancellationToken cancellationToken = default)
        {
            Google.Apis.Storage.v1.Data.Object objectUploded = null;
            try
            {
                // File.OpenRead throws if the local file is missing, and the stream stays open
                // only for the length of the upload.
                using (var fileStream = File.OpenRead(localPath))
                {
                    string storageType = CaoProvGoogleCloudStorage.CloudStorage.StorageFileType.GetContentType(cloudPath);
                    objectUploded = await Control.UploadObjectAsync(Bucket, PrefixPath(cloudPath), storageType, fileStream, null, cancellationToken);
                }
            }
            catch (Exception err)
            {
                throw err;
            }

            return objectUploded;
        }

        /// <summary>
        /// Stores the string as UTF-8 bytes without a byte order mark; a null value makes GetBytes
        /// throw before any request is sent.
        /// </summary>
        internal static async Task UploadObjectFromStringAsync(string cloudPath, string value, CancellationToken cancellationToken = default)
        {
            try
            {

                byte[] data = System.Text.Encoding.UTF8.GetBytes(value);
                using (MemoryStream stream = new MemoryStream(data))
                {
                    string storageType = CaoProvGoogleCloudStorage.CloudStorage.StorageFileType.GetContentType(cloudPath);
                    await Control.UploadObjectAsync(Bucket, PrefixPath(cloudPath), storageType, stream, null, cancellationToken);
                }
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// The MemoryStream wraps the caller's array without copying it, so the array must not
        /// change until the upload completes.
        /// </summary>
        internal static async Task UploadObjectFromByteArrayAsync(string cloudPath, byte[] value, CancellationToken cancellationToken = default)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream(value))
                {
                    string storageType = CaoProvGoogleCloudStorage.CloudStorage.StorageFileType.GetContentType(cloudPath);
                    await Control.UploadObjectAsync(Bucket, PrefixPath(cloudPath), storageType, stream, null, cancellationToken);
                }
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// A folder is stored as a zero-length object with content type "text/plain". IsFolder
        /// relies on that type together with a cloudPath that UnixPath.IsFolderString accepts, so
        /// changing either one means the object is no longer recognised as a folder.
        /// </summary>
        internal static async Task<Google.Apis.Storage.v1.Data.Object> CreateFolderObjectAsync(string cloudPath, CancellationToken cancellationToken = default)
        {
            Google.Apis.Storage.v1.Data.Object objectUploded = null;
            try
            {
                string objectContentType = "text/plain";

                byte[] data = System.Text.Encoding.UTF8.GetBytes("");
                objectUploded = await Control.UploadObjectAsync(Bucket, PrefixPath(cloudPath), objectContentType, new MemoryStream(data), null, cancellationToken);
            }
            catch (Exception err)
            {
                throw err;
            }
            return objectUploded;
        }
        internal static async Task<Google.Apis.Storage.v1.Data.Object> CreateFileObjectAsync(string cloudPath, CancellationToken cancellationToken = default)
        {
            Google.Apis.Storage.v1.Data.Object objectUploded = null;
            try
            {
                // Text-type paths get a null content type, so this method never sets "text/plain"
                // itself and leaves the type to the client library; other paths get the type from
                // GetContentType.
                string objectContentType = CaoProvGoogleCloudStorage.CloudStorage.StorageFileType.IsTypeText(cloudPath)? null : CaoProvGoogleCloudStorage.CloudStorage.StorageFileType.GetContentType(cloudPath);

                byte[] data = System.Text.Encoding.UTF8.GetBytes("");
                objectUploded = await Control.UploadObjectAsync(Bucket, PrefixPath(cloudPath), objectContentType, new MemoryStream(data), null, cancellationToken);
            }
            catch (Exception err)
            {
                throw err;
            }
            return objectUploded;
        }


        /// <summary>
        /// If the local file exists and bOverwrite is false, the method returns without downloading
        /// and without any signal to the caller.
        /// </summary>
        internal static async Task DownloadObjectAsync(string localPath, string cloudPath, bool bOverwrite, CancellationToken cancellationToken = default)
        {
            try
            {

                if (File.Exists(localPath))
                {
                    if (!bOverwrite)
                    {
                        return;
                    }
                    // The old file is deleted first because File.OpenWrite does not truncate, so a
                    // shorter download would otherwise leave the tail of a longer old file behind.
                    File.Delete(localPath);
                }

                using (var fstream = File.OpenWrite(localPath))
                {
                    await Control.DownloadObjectAsync(Bucket, PrefixPath(cloudPath), fstream, null, cancellationToken);
                }
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        internal static async Task<string> DownloadObjectToStringAsync(string cloudPath, int size = 0, CancellationToken cancellationToken = default)
        {
            try
            {
                // A size of 0 means unknown: one extra metadata request reads the object's size,
                // which is used only as the initial buffer capacity. For example, a 1,500-byte
                // object gives a 1,500-byte buffer that never needs to grow.
                if (size == 0)
                {
                    Google.Apis.Storage.v1.Data.Object storageObj = await GetObjectAsync(cloudPath, cancellationToken);

                    size = (int)storageObj.Size.Value;
                }

                // The capacity is only a hint, so an object larger than the given size still
                // downloads in full as the stream grows.
                using (MemoryStream stream = new MemoryStream(size))
                {
                    await Control.DownloadObjectAsync(Bucket, PrefixPath(cloudPath), stream, null, cancellationToken);

                    // After the download the position is at the end of the stream; without
                    // rewinding, ReadToEnd would return an empty string.
                    stream.Seek(0, SeekOrigin.Begin);
                    // StreamReader decodes as UTF-8 by default and honours a byte order mark if
                    // the object starts with one.
                    string downloadObj = new StreamReader(stream).ReadToEnd();

                    return downloadObj;
                }
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        internal static async Task<byte[]> DownloadObjectToByteArrayAsync(string cloudPath, int size = 0, CancellationToken cancellationToken = default)
        {
            try
            {
                if (size == 0)
                {
                    Google.Apis.Storage.v1.Data.Object storageObj = await GetObjectAsync(cloudPath, cancellationToken);

                    size = (int)storageObj.Size.Value;
                }

                using (MemoryStream stream = new MemoryStream(size))
                {
                    await Control.DownloadObjectAsync(Bucket, PrefixPath(cloudPath), stream, null, cancellationToken);

                    // ToArray copies the whole buffer whatever the current position, so no rewind
                    // is needed here.
                    return stream.ToArray();
                }
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// Fetches metadata only; the download methods use it to learn the object size.
        /// </summary>
        internal static async Task<Google.Apis.Storage.v1.Data.Object> GetObjectAsync(string cloudPath, CancellationToken cancellationToken = default)
        {
            Google.Apis.Storage.v1.Data.Object obj = null;
            try
            {
                obj = await Control.GetObjectAsync(Bucket, PrefixPath(cloudPath), null, cancellationToken);
            }
            catch (Exception err)
            {
                throw err;
            }
            return obj;
        }

        /// <summary>
        /// get the all objects.
        /// </summary>
        /// <param name="cloudPath">folder information for cooud</param>
        /// <returns></returns>
        internal static Google.Api.Gax.PagedEnumerable<Objects, Google.Apis.Storage.v1.Data.Object> ListObjectsAll(string cloudPath = "")
        {
            // Without a delimiter, the listing returns every object whose name starts with the
            // prefix, at any depth. The default "" becomes a null prefix and lists the whole
            // bucket, and the requests run lazily as the result is enumerated.
            Google.Api.Gax.PagedEnumerable<Objects, Google.Apis.Storage.v1.Data.Object> returnObject = null;
            try
            {
                returnObject = Control.ListObjects(Bucket, PrefixPath(cloudPath));
            }
            catch (Exception err)
            {
                throw err;
            }
            return returnObject;
        }

        /// <summary>
        /// Turns a caller path into an object-name prefix: null, empty or "*" become null, meaning
        /// no prefix. A rooted path loses one leading character, so "/logs/a.txt" becomes
        /// "logs/a.txt" and "logs/a.txt" is returned unchanged.
        /// </summary>
        public static string PrefixPath(string cloudPath)
        {
            // null end path
            if (string.IsNullOrEmpty(cloudPath))
            {
                cloudPath = null;
            }
            else if(cloudPath == "*")
            {
                cloudPath = null;
            }

            //path prefix difference
            if (System.IO.UnixPath.IsPathRooted(cloudPath))
            {
                // Exactly one character is removed, so a path that starts with two separators
                // keeps one of them.
                cloudPath = cloudPath.Substring(1);
            }
            return cloudPath;
        }

        /// <summary>
        /// get the one floor objects.
        /// </summary>
        /// <param name="cloudPath">folder information for cooud</param>
        /// <returns></returns>
        internal static Google.Api.Gax.PagedEnumerable<Objects, Google.Apis.Storage.v1.Data.Object> ListObjects(string cloudPath = "")
        {
            Google.Api.Gax.PagedEnumerable<Objects, Google.Apis.Storage.v1.Data.Object> returnObject = null;

            try
            {
                // The separator delimiter limits the listing to one level, and
                // IncludeTrailingDelimiter keeps folder-marker objects among the returned items.
                // For prefix "logs/" with "logs/", "logs/a.txt", "logs/sub/" and "logs/sub/b.txt",
                // the items are "logs/", "logs/a.txt" and "logs/sub/".
                ListObjectsOptions listObjectsOptions = new ListObjectsOptions()
                {
                    Delimiter = System.IO.UnixPath.PathSeparatorChar.ToString(),
                    IncludeTrailingDelimiter = true,
                };

                // List all objects matching a prefix
                returnObject = Control.ListObjects(Bucket, PrefixPath(cloudPath), listObjectsOptions);
            }
            catch (Exception err)
            {
                throw err;
            }

            return returnObject;
        }

        /// <summary>
        /// Removes one object by its exact name; deleting a folder-marker object leaves the objects
        /// stored beneath that prefix untouched.
        /// </summary>
        internal static async Task DeleteObjectAsync(string cloudPath, CancellationToken cancellationToken = default)
        {
            try
            {
                // Delete the single object by name
                await Control.DeleteObjectAsync(Bucket, PrefixPath(cloudPath), null, cancellationToken);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// Copies on the service side within the same bucket, with both paths normalised by
        /// PrefixPath, so no data passes through this process.
        /// </summary>
        internal static async Task<Google.Apis.Storage.v1.Data.Object> CopyObjectAsync(string srcPath, string destPath, CancellationToken cancellationToken = default)
        {
            Google.Apis.Storage.v1.Data.Object obj = null;
            try
            {
                obj = await Control.CopyObjectAsync(Bucket, PrefixPath(srcPath), Bucket, PrefixPath(destPath), null, cancellationToken);
            }
            catch (Exception err)
            {
                throw err;
            }
            return obj;
        }

        /// <summary>
        /// Both conditions are required: the name must pass UnixPath.IsFolderString and the content
        /// type must be exactly "text/plain". A null content type returns false before the name is
        /// examined.
        /// </summary>
        internal static bool IsFolder(Google.Apis.Storage.v1.Data.Object storageObject)
        {
            if (storageObject.ContentType == null)
            {
                return false;
            }
            if (System.IO.UnixPath.IsFolderString(storageObject.Name) && storageObject.ContentType == "text/plain")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Anything that is not a folder counts as a file, including objects with no content type.
        /// </summary>
        internal static bool IsFile(Google.Apis.Storage.v1.Data.Object storageObject)
        {
            if (IsFolder(storageObject))
            {
                return false;
            }
            return true;
        }
    }
}
