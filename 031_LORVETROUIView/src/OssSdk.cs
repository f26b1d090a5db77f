/*
 * Uploads local files to an OSS bucket through one shared static OssClient, either as a single put
 * or as a multipart upload split into 1 MB parts. The static constructor builds the client with
 * its clock pushed a day ahead and then reads the bucket name, and each public entry point reads
 * the bucket name again before use. Multipart work follows a fixed order: initiate to get an
 * upload id, upload numbered parts and collect their ETags, then complete with the ETags in
 * part-number order. The asynchronous paths start one request per part, count completions under a
 * lock in UploadPartCallback, and block the caller until the last part has finished and the upload
 * is completed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Aliyun.OSS;
using Aliyun.OSS.Common;
using SyreTia.Log;
using SyreTia.Utility;

namespace LORVETRO.UI.View
{
    public class OssSdk
    {
        const string endPoint         = "https://oss-cn-hangzhou.aliyuncs.com";

        const string accessKeyID      = "YOUR_ACCESS_KEY_ID";
        const string accessKeySecret  = "YOUR_ACCESS_KEY_SECRET";
        

        /// <summary>
        /// Holds the configured bucket name; it stays null until GetBucketName reads a non-blank
        /// value, and once set it is never read from configuration again.
        /// </summary>
        private static string BucketName = null;

        /// <summary>
        /// Every request reads the bucket through this property, so an unset or empty BucketName
        /// falls back to the literal default instead of passing null to the SDK.
        /// </summary>
        private static string bucketName
        {
            get
            {
                if (!string.IsNullOrEmpty(BucketName))
                {
                    return BucketName;
                }
                return "demo-picture"; //默认值
            }
        }

        /// <summary>
        /// Static field initializers run before this body, so the null initializer on the client
        /// field does not overwrite the client built here; every static method can rely on client
        /// being set.
        /// </summary>
        static OssSdk()
        {
            //默认值
            BucketName = null;

            //默认时钟延后24小时
            SetClientByRemoteTime(DateTime.Now.AddDays(1));

            GetBucketName();
        }

        /// <summary>
        /// 默认时钟延后1天, 避免当前客户端时钟偏慢, 
        /// 导致请求远程服务器时间过期
        /// </summary>
        /// <param name="remoteTime"></param>
        private static void SetClientByRemoteTime(DateTime remoteTime)
        {
            // Converts remoteTime to whole seconds since the Unix epoch in UTC and gives that to
            // the SDK as its custom epoch. For example, a time exactly one day after the epoch
            // gives 86400. A new client replaces the shared one, so the change affects every later
            // call from every method.
            ClientConfiguration conf = new ClientConfiguration();
            DateTime d1 = new DateTime(1970, 1, 1);
            System.TimeSpan a2 = remoteTime.ToUniversalTime().Subtract(d1);
            long serverTimeStamp = (long)a2.TotalSeconds;
            conf.SetCustomEpochTicks(serverTimeStamp);

            client = new OssClient(endPoint, accessKeyID, accessKeySecret, conf);
        }

        /// <summary>
        /// Only reads the "OssBucketName" setting while BucketName is still empty; a blank value or
        /// an exception is logged and leaves the default from bucketName in effect, so callers
        /// never see a failure from here.
        /// </summary>
        private static void GetBucketName()
        {
            try
            {
                //如果未赋值，则读配置文件
                if (string.IsNullOrEmpty(BucketName))
                {
                    var value = AppFunctionConfigSetting.GetValue("OssBucketName");
                    if (!string.IsNullOrWhiteSpace(value) && value != "")
                    {
                        BucketName = value;
                    }
                    else
                    {
                        //如果读取配置失败，则使用默认值
                        PelveNo.Instance.WriteLog("OssSdk GetBucketName() 获取bucketName配置失败");
                    }
                }
            }
            catch (Exception e)
            {
                //如果读取配置失败，则使用默认值
                PelveNo.Instance.WriteLog("OssSdk GetBucketName() 获取bucketName配置失败 ", e);
            }

        }


        /// <summary>
        /// One client shared by all static methods and all threads; SetClientByRemoteTime swaps it
        /// out whenever it is called.
        /// </summary>
        private static OssClient client = null;
        const string fileLocation    = "picture1/";
        /// <summary>
        /// Part size for every multipart path. A 2,621,440-byte file gives 2 full parts plus a
        /// remainder of 524,288, so 3 parts.
        /// </summary>
        private const int partSize   = 1024 * 1024; //1MB
        /// <summary>
        /// AsyncPutObject waits on this event and PutObjectCallback sets it. As an auto-reset
        /// event, each Set releases exactly one waiter.
        /// </summary>
        private static AutoResetEvent _event = new AutoResetEvent(false);



        /// <summary>
        /// Intializes a multipart upload
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="objectName"></param>
        /// <returns></returns>
        private static string InitiateMultipartUpload(string bucketName, string objectName)
        {
            // The returned upload id ties the later part uploads and the completion request to
            // this object key.
            var request = new InitiateMultipartUploadRequest(bucketName, objectName);
            var result = client.InitiateMultipartUpload(request);
            return result.UploadId;
        }

        /// <summary>
        /// Uploads multiple parts
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="objectName"></param>
        /// <param name="fileToUpload"></param>
        /// <param name="uploadId"></param>
        /// <param name="partSize"></param>
        /// <returns></returns>
        private static List<PartETag> UploadParts(string bucketName, string objectName, string fileToUpload, string uploadId, int partSize, EventHandler<StreamTransferProgressArgs> CallBack)
        {
            // Part count is the ceiling of fileSize / partSize. An empty file gives zero parts, so
            // the loop sends nothing and an empty ETag list is returned.
            var fi = new FileInfo(fileToUpload);
            var fileSize = fi.Length;
            var partCount = fileSize / partSize;
            if (fileSize % partSize != 0)
            {
                partCount++;
            }

            var partETags = new List<PartETag>();
            // One stream serves every part. Each request seeks to its own offset and reads only
            // PartSize bytes, so the parts go out one at a time in order.
            using (var fs = File.Open(fileToUpload, FileMode.Open))
            {
                for (var i = 0; i < partCount; i++)
                {
                    var skipBytes = (long)partSize * i;
                    fs.Seek(skipBytes, SeekOrigin.Begin);
                    // The last part takes only what remains. With 3 parts of a 2,621,440-byte
                    // file, part 3 starts at 2,097,152 and is 524,288 bytes long.
                    var size = (partSize < fileSize - skipBytes) ? partSize : (fileSize - skipBytes);
                    var request = new UploadPartRequest(bucketName, objectName, uploadId)
                    {
                        InputStream = fs,
                        PartSize = size,
                        PartNumber = i + 1
                    };
                    // The caller's progress handler is attached to every part, so it reports
                    // progress per part rather than for the whole file.
                    request.StreamTransferProgress += CallBack;

                    var result = client.UploadPart(request);
                    // ETags are added in upload order, which is already ascending part order, so
                    // CompleteUploadPart can pass them on unsorted.
                    partETags.Add(result.PartETag);
                    Console.WriteLine("finish {0}/{1}", partETags.Count, partCount);
                }
            }

            return partETags;
        }

        /// <summary>
        /// Context of the concurrent part upload.
        ///     It is the parameter for the callback function of concurrent task.
        /// </summary>
        public class UploadPartContext
        {
            public string BucketName { get; set; }
            public string ObjectName { get; set; }
            public List<PartETag> PartETags { get; set; }
            public string UploadId { get; set; }
            public long TotalParts { get; set; }
            public long CompletedParts { get; set; }
            public object SyncLock { get; set; }
            public ManualResetEvent WaitEvent { get; set; }
        }

        /// <summary>
        /// Wrapper of the part upload above.
        /// </summary>
        public class UploadPartContextWrapper
        {
            public UploadPartContext Context { get; set; }
            public int PartNumber { get; set; }
            public Stream PartStream { get; set; }

            public UploadPartContextWrapper(UploadPartContext context,
                Stream partStream, int partNumber)
            {
                Context = context;
                PartStream = partStream;
                PartNumber = partNumber;
            }
        }


        /// <summary>
        /// Uploads multiple parts asynchronously.
        /// 
        /// The upload duration becomes shorter if using multiple threads.
        /// 
        /// Pay attention to the range of your thread pool. It may throw exception if
        /// exceeding the min/max concurrency of the thread pool.
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="objectName"></param>
        /// <param name="fileToUpload">File to upload</param>
        /// <param name="uploadId"></param>
        /// <param name="partSize"></param>
        private static void AsyncUploadParts(string bucketName, string objectName, string fileToUpload, string uploadId, int partSize)
        {
            // Uses the same part-count arithmetic as UploadParts, but starts every part without
            // waiting and then blocks until the completion callback has completed the whole
            // upload.
            var fi = new FileInfo(fileToUpload);
            var fileSize = fi.Length;
            var partCount = fileSize / partSize;
            if (fileSize % partSize != 0)
            {
                partCount++;
            }

            var ctx = new UploadPartContext()
            {
                BucketName = bucketName,
                ObjectName = objectName,
                UploadId = uploadId,
                TotalParts = partCount,
                CompletedParts = 0,
                SyncLock = new object(),
                PartETags = new List<PartETag>(),
                WaitEvent = new ManualResetEvent(false),
            };

            if (partCount == 0)
            {
                CompleteUploadPart(bucketName, objectName, uploadId, ctx.PartETags);
                return;
            }

            for (var i = 0; i < partCount; i++)
            {
                // Each part gets its own read-only stream with FileShare.Read, so concurrent parts
                // neither share a file position nor block each other. UploadPartCallback closes
                // the stream.
                var fs = new FileStream(fileToUpload, FileMode.Open, FileAccess.Read, FileShare.Read);
                var skipBytes = (long)partSize * i;
                fs.Seek(skipBytes, SeekOrigin.Begin);
                var size = (partSize < fileSize - skipBytes) ? partSize : (fileSize - skipBytes);
                var request = new UploadPartRequest(bucketName, objectName, uploadId)
                {
                    InputStream = fs,
                    PartSize = size,
                    PartNumber = i + 1
                };
                request.StreamTransferProgress += new EventHandler<StreamTransferProgressArgs>(StreamProgressCallback);

                // Tags user data
                var wrapper = new UploadPartContextWrapper(ctx, fs, i + 1);

                // Upload asynchronously
                client.BeginUploadPart(request, UploadPartCallback, wrapper);
            }

            // Blocks the calling thread until UploadPartCallback sets WaitEvent after completing
            // the upload or after a part or the completion request fails.
            ctx.WaitEvent.WaitOne();
        }

        /// <summary>
        /// Callback of async upload.
        /// </summary>
        /// <param name="ar"></param>
        private static void UploadPartCallback(IAsyncResult ar)
        {
            // Runs on an SDK worker thread, once for each finished part.
            var wrapper = (UploadPartContextWrapper)ar.AsyncState;
            var ctx = wrapper.Context;
            UploadPartResult result;
            try
            {
                result = client.EndUploadPart(ar);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                ctx.WaitEvent.Set();
                return;
            }
            finally
            {
                wrapper.PartStream.Close();
            }
            // The lock serializes list and counter updates from parts that finish at the same
            // time, and it ensures that only one callback sees the final count.
            lock (ctx.SyncLock)
            {
                var partETags = ctx.PartETags;
                partETags.Add(new PartETag(wrapper.PartNumber, result.ETag));
                ctx.CompletedParts += 1;
                Console.WriteLine("finish {0}/{1}", ctx.CompletedParts, ctx.TotalParts);

                // Upload part completed
                if (ctx.CompletedParts == ctx.TotalParts)
                {
                    // Parts can finish in any order, so the ETags are sorted by part number before
                    // completion. For example, finishes of 3, 1, 2 are sent as 1, 2, 3.
                    partETags.Sort((e1, e2) => { return e1.PartNumber - e2.PartNumber; });
                    var completeRequest = new CompleteMultipartUploadRequest(ctx.BucketName, ctx.ObjectName, ctx.UploadId);
                    foreach (var partETag in partETags)
                    {
                        completeRequest.PartETags.Add(partETag);
                    }
                    try
                    {
                        var completeResult = client.CompleteMultipartUpload(completeRequest);
                        Console.WriteLine("Async upload multipart result : " + completeResult.Location);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }

                    // Releases the thread waiting in AsyncUploadParts or
                    // AsyncUploadMultipartWithBreakPoint.
                    ctx.WaitEvent.Set();
                }
            }
        }


        /// <summary>
        ///  Completes the multipart upload. Once the parts are uploaded,
        /// this method must be called to complete the multi-upload process
        /// 
        /// </summary>
        /// <param name="bucketName"></param>
        /// <param name="objectName"></param>
        /// <param name="uploadId"></param>
        /// <param name="partETags"></param>
        private static CompleteMultipartUploadResult CompleteUploadPart(string bucketName, string objectName, string uploadId, List<PartETag> partETags)
        {
            // Must run after every part has uploaded. The ETag list must hold each part's ETag,
            // and the caller supplies them in ascending part order.
            var completeMultipartUploadRequest =
                new CompleteMultipartUploadRequest(bucketName, objectName, uploadId);
            foreach (var partETag in partETags)
            {
                completeMultipartUploadRequest.PartETags.Add(partETag);
            }
            var completeMultipartUploadResult =
                 client.CompleteMultipartUpload(completeMultipartUploadRequest);

            return completeMultipartUploadResult;
        }

        /// <summary>
        /// Callback for async PutObject operation.
        /// </summary>
        /// <param name="ar"></param>
        private static void PutObjectCallback(IAsyncResult ar)
        {
            // Ends the SDK's asynchronous put. Any error is only written to the console.
            try
            {
                client.EndPutObject(ar);
                Console.WriteLine(ar.AsyncState as string);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                // Runs on success and on failure, so the thread blocked in AsyncPutObject is
                // always released.
                _event.Set();
            }
        }

        /// <summary>
        /// StreamUploadProgress  Handler
        /// 
        /// Tracks the progress of your uploads
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void StreamProgressCallback(object sender, StreamTransferProgressArgs args)
        {
            // Percentage is integer arithmetic. For example, 524,288 of 1,048,576 bytes prints 50.
            Console.WriteLine("ProgressCallback - Progress: {0}%, TotalBytes:{1}, TransferredBytes:{2} ", args.TransferredBytes * 100 / args.TotalBytes, args.TotalBytes, args.TransferredBytes);
        }

        /// <summary>
        /// Upload an object with remote time
        /// Given file path+name(path+fileName), and folder on OSS(one folder)
        /// 
        /// </summary>
        public static int PutObjectWithRemoteTime(string fileToUpload, string directory, DateTime remoteTime, out string imgUrl)
        {
            // Return codes: 0 on success, -2 for an OSS error, -3 for any other exception.
            imgUrl = "";

            try
            {
                GetBucketName();
                
                // Replaces the shared client with one whose clock is based on remoteTime, so later
                // uploads from any method also sign with that clock.
                SetClientByRemoteTime(remoteTime);
                // Slashes and backslashes are removed from the file name so it cannot add folder
                // levels under the directory.
                var key = Path.Combine(fileLocation, directory, Path.GetFileName(fileToUpload).Replace("/", "").Replace("\\", ""));
                using (var fs = File.Open(fileToUpload, FileMode.Open))
                {
                    var request = new PutObjectRequest(bucketName, key, fs);

                    request.StreamTransferProgress += new EventHandler<StreamTransferProgressArgs>(StreamProgressCallback);

                    ObjectMetadata meta = new ObjectMetadata();
                    //解决oss上文件类别不是图片而是pdf,txt导致云打印时处理异常的bug
                    meta.ContentType = "image/jpeg";
                    request.Metadata = meta;

                    // For an https endpoint, IndexOf returns 5, so bucket + "." is inserted at
                    // index 8, right after the scheme, which puts the bucket in front of the host
                    // name; the key follows after a slash.
                    var schemeEndIndex = endPoint.IndexOf("://");
                    // imgUrl is assigned before PutObject, so after a failure it can already hold
                    // an address; callers must check the return code, not imgUrl.
                    imgUrl = endPoint.Insert(schemeEndIndex + 3, bucketName + ".") + "/" + key;   //網址格式
                    PelveNo.Instance.WriteLog("OssSdk PutObject Before ContentType=" + request?.Metadata?.ContentType);
                    client.PutObject(request);
                    PelveNo.Instance.WriteLog("OssSdk PutObject After ContentType=" + request?.Metadata?.ContentType);
                }
            }
            catch (OssException ex)
            {
                PelveNo.Instance.WriteLog("PutObject Failed with error code: " + ex.ErrorCode + "; Error info: " + ex.Message
                    + ". \nRequestID:" + ex.RequestId + "\tHostID:" + ex.HostId);
                return -2;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("PutObject Failed with Error info: " + ex.Message);
                return -3;

            }
            return 0;
        }

        /// <summary>
        /// Upload an object ignore local time
        /// Given file path+name(path+fileName),and folder on OSS(one folder)
        /// 
        /// </summary>
        public static int PutObjectIgnoreLocalTime(string fileToUpload, string directory, out string imgUrl)
        {
            // Every path below assigns res, giving 0 on success, -1 for an OSS error and -2 for
            // any other exception.
            int res = -999;
            imgUrl = null;
            try
            {
                GetBucketName();
                var key = Path.Combine(fileLocation, directory, Path.GetFileName(fileToUpload));
                using (var fs = File.Open(fileToUpload, FileMode.Open))
                {
                    //忽略过期时间，永久有效
                    var request = new GeneratePresignedUriRequest(bucketName, key, SignHttpMethod.Put)
                    {
                        Expiration = DateTime.Now.AddYears(1000),
                    };
                    var uri = client.GeneratePresignedUri(request);
                    // The object is sent through the signed address. Its content type is then
                    // changed to image/jpeg in a separate metadata call after the upload.
                    client.PutObject(uri, fs);

                    ObjectMetadata meta = new ObjectMetadata();
                    meta.ContentType = "image/jpeg";
                    client.ModifyObjectMeta(bucketName, key, meta, null, null);

                    var schemeEndIndex = endPoint.IndexOf("://");
                    // The address is built as in PutObjectWithRemoteTime, but only after both the
                    // upload and the metadata change have succeeded.
                    imgUrl = endPoint.Insert(schemeEndIndex + 3, bucketName + ".") + "/" + key;   //網址格式
                    res = 0;
                }
            }
            catch (OssException ex)
            {
                res = -1;
                PelveNo.Instance.WriteLog("Failed with error code: " + ex?.ErrorCode + "; Error info: " + ex?.Message
                    + ". \nRequestID:" + ex?.RequestId + "\tHostID:" + ex?.HostId);
            }
            catch (Exception ex)
            {
                res = -2;
                PelveNo.Instance.WriteLog("Failed with error info:" + ex?.Message);
            }
            return res;
        }


        /// <summary>
        /// Puts the object directly under the base folder, with no sub-directory. The stream is
        /// kept open until PutObjectCallback signals _event, because the asynchronous request reads
        /// from it.
        /// </summary>
        public static void AsyncPutObject(string fileToUpload)
        {
            try
            {
                GetBucketName();
                var key = Path.Combine(fileLocation, Path.GetFileName(fileToUpload));
                using (var fs = File.Open(fileToUpload, FileMode.Open))
                {
                    var request = new PutObjectRequest(bucketName, key, fs);
                    request.StreamTransferProgress += new EventHandler<StreamTransferProgressArgs>(StreamProgressCallback);

                    // The request is started asynchronously, but WaitOne then blocks, so to the
                    // caller this method behaves as synchronous.
                    lock (_event)
                    {
                        client.BeginPutObject(request, PutObjectCallback, null);
                        _event.WaitOne();
                    }
                }
            }
            catch (OssException ex)
            {
                Console.WriteLine("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                    ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed with error info: {0}", ex.Message);
            }
        }


        /// <summary>
        /// Runs initiate, sequential part upload and completion in that order. It returns 0 with
        /// location set to the completed object's address, or -1 with location null when the
        /// address is blank or any step throws.
        /// </summary>
        public static int UploadMultipart(string fileToUpload, string directory, EventHandler<StreamTransferProgressArgs> CallBack, out string location)
        {
            int res = -999;
            location = null;
            try
            {

                GetBucketName();
                var key = Path.Combine(fileLocation, directory, Path.GetFileName(fileToUpload));

                //1.初始化一个分块上传事件，并指定分块上传所在的storage bucket和目标文件的key
                var uploadId = InitiateMultipartUpload(bucketName, key);

                //2.逐个上传Multi part
                var partETags = UploadParts(bucketName, key, fileToUpload, uploadId, partSize, CallBack);

                //3.创建完成上传请求，并发出请求
                var result = CompleteUploadPart(bucketName, key, uploadId, partETags);

                Console.WriteLine("Multipart put object:{0} succeeded", fileToUpload);




                // A successful completion that returns no address is still treated as a failure.
                if (string.IsNullOrEmpty(result.Location.Trim()))
                {
                    res = -1;
                    PelveNo.Instance.WriteLog($"OssSdk UploadMultipart: result.Location 为空");
                }
                else
                {
                    location = result.Location;
                    res = 0;
                }
            }
            catch (Exception ex)
            {
                res = -1;
                PelveNo.Instance.WriteLog($"OssSdk UploadMultipart 异常:{ex.Message}");
            }
            return res;
        }

        /// <summary>
        /// Uses the concurrent part path; it blocks until all parts are uploaded and the upload is
        /// completed, and it does not catch exceptions.
        /// </summary>
        public static void AsyncUploadMultipart(string fileToUpload)
        {
            GetBucketName();
            var key = Path.Combine(fileLocation, Path.GetFileName(fileToUpload));

            //1.Intialises a multipart upload event
            var uploadId = InitiateMultipartUpload(bucketName, key);

            //2.Uploads multi parts
            AsyncUploadParts(bucketName, key, fileToUpload, uploadId, partSize);
        }

        /// <summary>
        /// Resumes an unfinished multipart upload for the same key if one exists; otherwise it
        /// starts a new one, then uploads the remaining parts concurrently and blocks until
        /// completion.
        /// </summary>
        public static void AsyncUploadMultipartWithBreakPoint(string fileToUpload)
        {
            GetBucketName();
            var key = Path.Combine(fileLocation, Path.GetFileName(fileToUpload));

            //下面代码list所有未complete的uploadid，是为了展示ListMultipartUploads和ListParts的用法，
            //如果调用方知道uploadid，可以直接用，无需重复获取
            var request = new ListMultipartUploadsRequest(bucketName);
            var listMultipartUploadsResult = client.ListMultipartUploads(request);
            var uploadId = "";
            bool hasUploadId = false;
            // Scans every unfinished upload in the bucket. If several match the key, the last one
            // listed wins.
            foreach (var u in listMultipartUploadsResult.MultipartUploads)
            {
                if (u.Key == key)
                {
                    hasUploadId = true;
                    uploadId = u.UploadId;
                }
            }

            if (!hasUploadId)
            {
                //1.初始化一个分块上传事件
                var requestInitMultipart = new InitiateMultipartUploadRequest(bucketName, key);
                uploadId = client.InitiateMultipartUpload(requestInitMultipart).UploadId;
            }

            var fileToInfo = new FileInfo(fileToUpload);
            var fileSize = fileToInfo.Length;
            var partCount = fileSize / partSize;
            if (fileSize % partSize != 0)
            {
                partCount++;
            }

            var ctx = new UploadPartContext()
            {
                BucketName = bucketName,
                ObjectName = key,
                UploadId = uploadId,
                TotalParts = partCount,
                CompletedParts = 0,
                SyncLock = new object(),
                PartETags = new List<PartETag>(),
                WaitEvent = new ManualResetEvent(false),
            };

            if (hasUploadId)
            {
                //2.如果是断点续传，则首先获取Uploadid，并重新读取已传输的分块数
                var listPartsRequest = new ListPartsRequest(bucketName, key, uploadId);
                var listPartsResult = client.ListParts(listPartsRequest);
                // The parts already sent are counted and skipped below, also where an earlier
                // part is missing.
                foreach (var part in listPartsResult.Parts)
                {
                    ctx.PartETags.Add(new PartETag(part.PartNumber, part.ETag));
                    ctx.CompletedParts += 1;
                }
            }

            if (ctx.CompletedParts == ctx.TotalParts)
            {
                CompleteUploadPart(bucketName, key, uploadId, ctx.PartETags);
                return;
            }

            // The per-part stream, size and numbering rules are the same as in AsyncUploadParts,
            // so the same 1 MB boundaries line up with the parts already uploaded.
            var sentParts = ctx.PartETags.Select(p => p.PartNumber).ToList();
            for (var i = 0; i < partCount; i++)
            {
                if (sentParts.Contains(i + 1))
                    continue;
                var fs = new FileStream(fileToUpload, FileMode.Open, FileAccess.Read, FileShare.Read);
                var skipBytes = (long)partSize * i;
                fs.Seek(skipBytes, SeekOrigin.Begin);
                var size = (partSize < fileSize - skipBytes) ? partSize : (fileSize - skipBytes);
                var uploadPartRequest = new UploadPartRequest(bucketName, key, uploadId)
                {
                    InputStream = fs,
                    PartSize = size,
                    PartNumber = i + 1
                };
                uploadPartRequest.StreamTransferProgress += new EventHandler<StreamTransferProgressArgs>(StreamProgressCallback);

                // Tags user data
                var wrapper = new UploadPartContextWrapper(ctx, fs, i + 1);

                // Upload asynchronously
                client.BeginUploadPart(uploadPartRequest, UploadPartCallback, wrapper);
            }

            ctx.WaitEvent.WaitOne();
        }
    }
}
