// Stand-in for Google Cloud Storage: an in-memory bucket store served over HTTP on 127.0.0.1, answering the
// JSON API requests that Google.Cloud.Storage.V1 sends when STORAGE_EMULATOR_HOST points at it. It checks no
// sign-in. It is not Google's server.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CloudStorageServer
{
    public class StorageServer : IDisposable
    {
        private class StoredObject
        {
            public byte[] Data;
            public string ContentType;
            public DateTime Updated;
        }

        private class UploadSession
        {
            public string Bucket;
            public string Name;
            public string ContentType;
            public MemoryStream Received = new MemoryStream();
        }

        private readonly Dictionary<string, SortedDictionary<string, StoredObject>> _buckets = new Dictionary<string, SortedDictionary<string, StoredObject>>();
        private readonly Dictionary<string, UploadSession> _uploads = new Dictionary<string, UploadSession>();
        private readonly HttpListener _listener = new HttpListener();
        private int _nextUploadId;

        /// <summary>
        /// The address to set in STORAGE_EMULATOR_HOST.
        /// </summary>
        public string Url { get; private set; }

        public StorageServer(int port, IEnumerable<string> buckets)
        {
            foreach (var bucket in buckets)
            {
                _buckets[bucket] = new SortedDictionary<string, StoredObject>(StringComparer.Ordinal);
            }
            Url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url + "/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                // The object name is read from the raw URL, since the listener decodes "%2F" into '/'.
                var raw = context.Request.RawUrl;
                var queryPos = raw.IndexOf('?');
                var segments = (queryPos < 0 ? raw : raw.Substring(0, queryPos)).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(Uri.UnescapeDataString).ToList();
                var query = context.Request.QueryString;
                var body = new MemoryStream();
                var input = context.Request.InputStream;
                if (context.Request.Headers["Content-Encoding"] == "gzip")
                {
                    input = new GZipStream(input, CompressionMode.Decompress);
                }
                input.CopyTo(body);
                lock (_buckets)
                {
                    Route(context.Request.HttpMethod, segments, query, body.ToArray(), context.Request.Headers, response);
                }
            }
            catch (Exception ex)
            {
                WriteError(response, 500, ex.Message);
            }
            finally
            {
                response.Close();
            }
        }

        private void Route(string method, List<string> segments, System.Collections.Specialized.NameValueCollection query, byte[] body, System.Collections.Specialized.NameValueCollection headers, HttpListenerResponse response)
        {
            // [upload|download/]storage/v1/b/{bucket}[/o[/{object}[/rewriteTo/b/{bucket}/o/{object}]]]
            var at = segments.IndexOf("b");
            if (at < 0 || segments.Count < at + 2)
            {
                WriteError(response, 404, "Not found.");
                return;
            }
            var bucketName = segments[at + 1];
            SortedDictionary<string, StoredObject> bucket;
            if (!_buckets.TryGetValue(bucketName, out bucket))
            {
                WriteError(response, 404, "The specified bucket does not exist.");
                return;
            }
            var objectName = segments.Count > at + 3 ? segments[at + 3] : null;

            if (segments[0] == "upload")
            {
                Upload(method, bucketName, query, body, headers, response);
            }
            else if (segments.Count == at + 2 && method == "GET")
            {
                // A bucket answers with only kind, id and name, whereas Google Cloud Storage also
                // returns fields such as location, storageClass and timeCreated.
                WriteJson(response, new JObject { { "kind", "storage#bucket" }, { "id", bucketName }, { "name", bucketName } });
            }
            else if (objectName == null && method == "GET")
            {
                List(bucketName, bucket, query, response);
            }
            else if (objectName == null || !bucket.ContainsKey(objectName))
            {
                WriteError(response, 404, "No such object: " + bucketName + "/" + objectName);
            }
            else if (segments.Count == at + 4 && method == "GET")
            {
                if (query["alt"] == "media")
                {
                    response.ContentType = bucket[objectName].ContentType;
                    response.OutputStream.Write(bucket[objectName].Data, 0, bucket[objectName].Data.Length);
                }
                else
                {
                    WriteJson(response, ObjectJson(bucketName, objectName, bucket[objectName]));
                }
            }
            else if (segments.Count == at + 4 && method == "DELETE")
            {
                bucket.Remove(objectName);
                response.StatusCode = 204;
            }
            else if (segments.Count == at + 9 && segments[at + 4] == "rewriteTo" && method == "POST")
            {
                Rewrite(bucket[objectName], segments[at + 6], segments[at + 8], response);
            }
            else
            {
                WriteError(response, 400, "Unsupported request: " + method + " " + string.Join("/", segments));
            }
        }

        /// <summary>
        /// Items and prefixes under prefix; with a delimiter, only the level below prefix.
        /// </summary>
        private void List(string bucketName, SortedDictionary<string, StoredObject> bucket, System.Collections.Specialized.NameValueCollection query, HttpListenerResponse response)
        {
            // Listing ignores maxResults and pageToken and returns every match in one response
            // with no nextPageToken, unlike Google Cloud Storage, which pages its results at up to
            // 1000 items per page by default.
            var prefix = query["prefix"] ?? "";
            var delimiter = query["delimiter"];
            var includeTrailingDelimiter = string.Equals(query["includeTrailingDelimiter"], "true", StringComparison.OrdinalIgnoreCase);
            var items = new JArray();
            var prefixes = new SortedSet<string>(StringComparer.Ordinal);
            foreach (var entry in bucket.Where(entry => entry.Key.StartsWith(prefix, StringComparison.Ordinal)))
            {
                var pos = string.IsNullOrEmpty(delimiter) ? -1 : entry.Key.IndexOf(delimiter, prefix.Length, StringComparison.Ordinal);
                if (pos >= 0)
                {
                    prefixes.Add(entry.Key.Substring(0, pos + delimiter.Length));
                    if (!(includeTrailingDelimiter && pos + delimiter.Length == entry.Key.Length))
                    {
                        continue;
                    }
                }
                items.Add(ObjectJson(bucketName, entry.Key, entry.Value));
            }
            var result = new JObject { { "kind", "storage#objects" }, { "items", items } };
            if (prefixes.Count > 0)
            {
                result["prefixes"] = new JArray(prefixes);
            }
            WriteJson(response, result);
        }

        /// <summary>
        /// Resumable upload: the POST opens a session, the PUTs of the session carry the data.
        /// </summary>
        private void Upload(string method, string bucketName, System.Collections.Specialized.NameValueCollection query, byte[] body, System.Collections.Specialized.NameValueCollection headers, HttpListenerResponse response)
        {
            if (method == "POST" && query["uploadType"] == "resumable")
            {
                // Only name and contentType are taken from the upload metadata, so other object
                // metadata such as cacheControl or custom metadata is dropped, while Google Cloud
                // Storage stores it with the object.
                var metadata = body.Length > 0 ? JObject.Parse(Encoding.UTF8.GetString(body)) : new JObject();
                var session = new UploadSession
                {
                    Bucket = bucketName,
                    Name = (string)metadata["name"] ?? query["name"],
                    ContentType = (string)metadata["contentType"] ?? headers["X-Upload-Content-Type"] ?? "application/octet-stream",
                };
                var id = (++_nextUploadId).ToString();
                _uploads[id] = session;
                response.AddHeader("Location", string.Format("{0}/upload/storage/v1/b/{1}/o?uploadType=resumable&upload_id={2}", Url, Uri.EscapeDataString(bucketName), id));
                return;
            }

            UploadSession upload;
            if (method != "PUT" || query["upload_id"] == null || !_uploads.TryGetValue(query["upload_id"], out upload))
            {
                WriteError(response, 404, "No such upload session.");
                return;
            }
            upload.Received.Write(body, 0, body.Length);

            // Content-Range: "bytes first-last/total", "bytes first-last/*" or "bytes */total"
            var range = headers["Content-Range"] ?? "";
            var total = range.Substring(range.LastIndexOf('/') + 1);
            if (total != "*" && long.Parse(total) == upload.Received.Length)
            {
                _uploads.Remove(query["upload_id"]);
                var stored = new StoredObject { Data = upload.Received.ToArray(), ContentType = upload.ContentType, Updated = DateTime.UtcNow };
                _buckets[upload.Bucket][upload.Name] = stored;
                WriteJson(response, ObjectJson(upload.Bucket, upload.Name, stored));
                return;
            }
            response.StatusCode = 308;
            if (upload.Received.Length > 0)
            {
                response.AddHeader("Range", "bytes=0-" + (upload.Received.Length - 1));
            }
        }

        private void Rewrite(StoredObject source, string destBucketName, string destName, HttpListenerResponse response)
        {
            SortedDictionary<string, StoredObject> destBucket;
            if (!_buckets.TryGetValue(destBucketName, out destBucket))
            {
                WriteError(response, 404, "The specified bucket does not exist.");
                return;
            }
            // The rewrite always finishes in one response with done set to true, whereas Google
            // Cloud Storage may answer done false with a rewriteToken and need further calls to
            // finish large copies.
            var copy = new StoredObject { Data = (byte[])source.Data.Clone(), ContentType = source.ContentType, Updated = DateTime.UtcNow };
            destBucket[destName] = copy;
            WriteJson(response, new JObject
            {
                { "kind", "storage#rewriteResponse" },
                { "totalBytesRewritten", copy.Data.Length.ToString() },
                { "objectSize", copy.Data.Length.ToString() },
                { "done", true },
                { "resource", ObjectJson(destBucketName, destName, copy) },
            });
        }

        private static JObject ObjectJson(string bucketName, string name, StoredObject stored)
        {
            // Object resources here carry no generation, metageneration or crc32c, all of which
            // Google Cloud Storage returns for every object.
            var time = stored.Updated.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
            using (var md5 = MD5.Create())
            {
                return new JObject
                {
                    { "kind", "storage#object" },
                    { "id", bucketName + "/" + name },
                    { "name", name },
                    { "bucket", bucketName },
                    { "contentType", stored.ContentType },
                    { "size", stored.Data.Length.ToString() },
                    { "md5Hash", Convert.ToBase64String(md5.ComputeHash(stored.Data)) },
                    { "storageClass", "STANDARD" },
                    { "timeCreated", time },
                    { "updated", time },
                    { "timeStorageClassUpdated", time },
                };
            }
        }

        private static void WriteJson(HttpListenerResponse response, JObject json)
        {
            var data = Encoding.UTF8.GetBytes(json.ToString());
            response.ContentType = "application/json; charset=UTF-8";
            response.OutputStream.Write(data, 0, data.Length);
        }

        private static void WriteError(HttpListenerResponse response, int code, string message)
        {
            response.StatusCode = code;
            WriteJson(response, new JObject
            {
                { "error", new JObject
                    {
                        { "code", code },
                        { "message", message },
                        { "errors", new JArray(new JObject { { "domain", "global" }, { "reason", code == 404 ? "notFound" : "invalid" }, { "message", message } }) },
                    }
                },
            });
        }
    }
}
