// Stand-in for OssClient of the Aliyun OSS SDK, which no package registry serves. It serves the
// calls of 031 OssSdk: put an object (from a request or through a presigned address), change its
// content type, multipart upload (initiate, upload parts at once or in the background, list the
// unfinished uploads and their parts, complete), and presigned addresses. It calls no server: the
// "service" is a local folder, named by the setting OssLocalFolder of function.config beside the
// exe (else the folder "oss" there). An object <key> of <bucket> is the file <folder>/<bucket>/<key>;
// unfinished uploads wait under <folder>/.uploads, content types under <folder>/.meta. Addresses
// are given back in the service's form, https://<bucket>.<endpoint host>/<key>.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Aliyun.OSS.Common;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private const string FolderSetting = "OssLocalFolder";
        private const int ChunkSize = 64 * 1024;

        private readonly string endpoint;

        /// <summary>
        /// Keeps only the endpoint; the key pair and configuration are ignored because nothing is
        /// sent or signed, whereas the real client signs each request to that endpoint with these
        /// credentials.
        /// </summary>
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, ClientConfiguration configuration)
        {
            this.endpoint = endpoint;
        }

        public PutObjectResult PutObject(PutObjectRequest request)
        {
            string path = ObjectPath(request.BucketName, request.Key);
            string etag = Store(request.Content, null, path, request.Progress);
            if (request.Metadata != null)
                SaveMeta(request.BucketName, request.Key, request.Metadata);
            return new PutObjectResult { ETag = etag };
        }

        /// <summary>Puts the object a presigned PUT address names, while the address is valid.</summary>
        public PutObjectResult PutObject(Uri signedUrl, Stream content)
        {
            var query = signedUrl.Query.TrimStart('?').Split('&')
                .Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "");
            string bucket = signedUrl.Host.Split('.')[0];
            string key = Uri.UnescapeDataString(signedUrl.AbsolutePath.TrimStart('/'));
            string expires;
            query.TryGetValue("Expires", out expires);
            // Only the Expires time is checked here; the real service also requires a matching
            // signature and access key id in the address, which GeneratePresignedUri does not add.
            if (expires == null || long.Parse(expires) < Now())
                throw Error("AccessDenied", "Request has expired.", bucket);
            return new PutObjectResult { ETag = Store(content, null, ObjectPath(bucket, key), null) };
        }

        public IAsyncResult BeginPutObject(PutObjectRequest request, AsyncCallback callback, object state)
        {
            return Background(() => PutObject(request), callback, state);
        }

        public PutObjectResult EndPutObject(IAsyncResult asyncResult)
        {
            return ((Task<PutObjectResult>)asyncResult).GetAwaiter().GetResult();
        }

        public void ModifyObjectMeta(string bucketName, string key, ObjectMetadata newMeta, EventHandler<StreamTransferProgressArgs> progressCallback, string versionId)
        {
            if (!File.Exists(ObjectPath(bucketName, key)))
                throw Error("NoSuchKey", "The specified key does not exist.", bucketName);
            // Only newMeta's ContentType is stored, and progressCallback and versionId are
            // ignored, whereas the real client replaces the object's whole metadata.
            SaveMeta(bucketName, key, newMeta);
        }

        /// <summary>An address of the object that can be used until Expiration.</summary>
        public Uri GeneratePresignedUri(GeneratePresignedUriRequest request)
        {
            string expires = ((long)(request.Expiration.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
            return new Uri(Address(request.BucketName, request.Key) + "?Expires=" + expires);
        }

        public InitiateMultipartUploadResult InitiateMultipartUpload(InitiateMultipartUploadRequest request)
        {
            string uploadId = Guid.NewGuid().ToString("N").ToUpperInvariant();
            string dir = UploadDir(request.BucketName, uploadId);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "key"), request.Key, Encoding.UTF8);
            return new InitiateMultipartUploadResult { UploadId = uploadId };
        }

        public UploadPartResult UploadPart(UploadPartRequest request)
        {
            string dir = ExistingUploadDir(request.BucketName, request.UploadId);
            int partNumber = request.PartNumber.Value;
            string etag = Store(request.InputStream, request.PartSize, Path.Combine(dir, partNumber + ".part"), request.Progress);
            return new UploadPartResult { PartNumber = partNumber, ETag = etag };
        }

        public IAsyncResult BeginUploadPart(UploadPartRequest request, AsyncCallback callback, object state)
        {
            return Background(() => UploadPart(request), callback, state);
        }

        public UploadPartResult EndUploadPart(IAsyncResult asyncResult)
        {
            return ((Task<UploadPartResult>)asyncResult).GetAwaiter().GetResult();
        }

        /// <summary>Joins the listed parts, each of which must be there with the ETag given, into the object.</summary>
        public CompleteMultipartUploadResult CompleteMultipartUpload(CompleteMultipartUploadRequest request)
        {
            string dir = ExistingUploadDir(request.BucketName, request.UploadId);
            // Parts of any size are joined in the order listed, while the real service rejects
            // parts that are not in ascending number order and parts under 100 KB other than the
            // last.
            foreach (PartETag part in request.PartETags)
            {
                string partFile = Path.Combine(dir, part.PartNumber + ".part");
                if (!File.Exists(partFile) || ETagOf(File.ReadAllBytes(partFile)) != part.ETag)
                    throw Error("InvalidPart", "One or more of the specified parts could not be found or the specified entity tag might not have matched the part's entity tag.", request.BucketName);
            }
            string path = ObjectPath(request.BucketName, request.Key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var target = File.Create(path))
            {
                foreach (PartETag part in request.PartETags)
                {
                    byte[] bytes = File.ReadAllBytes(Path.Combine(dir, part.PartNumber + ".part"));
                    target.Write(bytes, 0, bytes.Length);
                }
            }
            Directory.Delete(dir, true);
            return new CompleteMultipartUploadResult { Location = Address(request.BucketName, request.Key) };
        }

        public MultipartUploadListing ListMultipartUploads(ListMultipartUploadsRequest request)
        {
            string bucketUploads = Path.Combine(Root(), ".uploads", request.BucketName);
            var uploads = new List<MultipartUpload>();
            if (Directory.Exists(bucketUploads))
            {
                // All unfinished uploads come back at once with no paging, while the real service
                // returns at most 1000 per call.
                foreach (string dir in Directory.GetDirectories(bucketUploads).OrderBy(d => Directory.GetCreationTimeUtc(d)))
                {
                    uploads.Add(new MultipartUpload
                    {
                        Key = File.ReadAllText(Path.Combine(dir, "key"), Encoding.UTF8),
                        UploadId = Path.GetFileName(dir)
                    });
                }
            }
            return new MultipartUploadListing { MultipartUploads = uploads };
        }

        public PartListing ListParts(ListPartsRequest request)
        {
            string dir = ExistingUploadDir(request.BucketName, request.UploadId);
            var parts = Directory.GetFiles(dir, "*.part")
                .Select(f => new Part { PartNumber = int.Parse(Path.GetFileNameWithoutExtension(f)), ETag = ETagOf(File.ReadAllBytes(f)) })
                .OrderBy(p => p.PartNumber)
                .ToList();
            return new PartListing { Parts = parts };
        }

        /// <summary>Copies the stream (at most length bytes, else to its end) into the file, reporting progress; gives the ETag.</summary>
        private string Store(Stream content, long? length, string path, EventHandler<StreamTransferProgressArgs> progress)
        {
            long total = length ?? (content.CanSeek ? content.Length - content.Position : -1);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var buffer = new byte[ChunkSize];
            long done = 0;
            using (var data = new MemoryStream())
            {
                while (length == null || done < length.Value)
                {
                    int want = length == null ? buffer.Length : (int)Math.Min(buffer.Length, length.Value - done);
                    int read = content.Read(buffer, 0, want);
                    if (read <= 0)
                        break;
                    data.Write(buffer, 0, read);
                    done += read;
                    progress?.Invoke(this, new StreamTransferProgressArgs(done, total < 0 ? done : total));
                }
                byte[] bytes = data.ToArray();
                File.WriteAllBytes(path, bytes);
                return ETagOf(bytes);
            }
        }

        private void SaveMeta(string bucketName, string key, ObjectMetadata meta)
        {
            string path = Path.Combine(Root(), ".meta", bucketName, RelativePath(key) + ".content-type");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, meta.ContentType ?? "");
        }

        private static IAsyncResult Background<T>(Func<T> work, AsyncCallback callback, object state)
        {
            var task = Task.Factory.StartNew(_ => work(), state);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        private static long Now()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        private string Address(string bucketName, string key)
        {
            int schemeEnd = endpoint.IndexOf("://", StringComparison.Ordinal);
            string key2 = string.Join("/", key.Replace('\\', '/').Split('/').Select(Uri.EscapeDataString));
            return endpoint.Insert(schemeEnd + 3, bucketName + ".") + "/" + key2;
        }

        private string ObjectPath(string bucketName, string key)
        {
            return Path.Combine(Root(), bucketName, RelativePath(key));
        }

        private string UploadDir(string bucketName, string uploadId)
        {
            return Path.Combine(Root(), ".uploads", bucketName, uploadId);
        }

        private string ExistingUploadDir(string bucketName, string uploadId)
        {
            string dir = UploadDir(bucketName, uploadId);
            if (string.IsNullOrEmpty(uploadId) || !Directory.Exists(dir))
                throw Error("NoSuchUpload", "The specified upload does not exist.", bucketName);
            return dir;
        }

        /// <summary>The key's segments as folders under the bucket; "." and ".." stay inside it.</summary>
        private static string RelativePath(string key)
        {
            var parts = key.Split('/', '\\').Where(p => p.Length > 0 && p != "." && p != "..").ToArray();
            return Path.Combine(parts);
        }

        private static string Root()
        {
            string folder = null;
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "function.config");
            if (File.Exists(config))
            {
                Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(
                    new ExeConfigurationFileMap { ExeConfigFilename = config }, ConfigurationUserLevel.None);
                folder = configuration.AppSettings.Settings[FolderSetting]?.Value;
            }
            if (string.IsNullOrWhiteSpace(folder))
                folder = "oss";
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
        }

        private static string ETagOf(byte[] bytes)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "");
        }

        private OssException Error(string code, string message, string bucketName)
        {
            string host = new Uri(endpoint).Host;
            // The request id is a fresh random value, whereas the real one is the id the service
            // gave the failed request.
            return new OssException(code, message, Guid.NewGuid().ToString("N").ToUpperInvariant(), bucketName + "." + host);
        }
    }
}
