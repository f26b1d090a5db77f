/*
 * Runs OssSdk uploads against a local folder. The constructor points the OssLocalFolder setting at
 * a fresh temporary folder and reads the bucket name, falling back to a default. Dispose clears
 * the setting and deletes the folder, and xUnit does this after each test because it builds a new
 * instance for every test. Stored maps an object key to its file under folder/bucket, so each test
 * can compare stored bytes with the source picture.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Aliyun.OSS;
using LORVETRO.UI.View;
using SyreTia.Utility;
using Xunit;

namespace Tests
{
    /// <summary>
    /// OssSdk (031), which the picture-upload screens use, through the OSS stand-in: the objects land in
    /// the folder the setting OssLocalFolder of function.config names, and OssSdk gives back the address
    /// it would have on the service.
    /// </summary>
    public class OssSdkTests : IDisposable
    {
        private const string Host = "oss-cn-hangzhou.aliyuncs.com";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "oss-" + Guid.NewGuid().ToString("N"));
        private readonly string bucket;

        public OssSdkTests()
        {
            AppFunctionConfigSetting.SetValue("OssLocalFolder", folder);
            string name = AppFunctionConfigSetting.GetValue("OssBucketName");
            bucket = string.IsNullOrWhiteSpace(name) ? "demo-picture" : name;
        }

        public void Dispose()
        {
            AppFunctionConfigSetting.SetValue("OssLocalFolder", "");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private static string Picture(int size)
        {
            string path = Path.Combine(Path.GetTempPath(), "pic-" + Guid.NewGuid().ToString("N") + ".jpg");
            // Each byte is i*7 truncated to a byte, so the content changes along the file and a
            // part written at the wrong offset shows up in the byte comparison.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray());
            return path;
        }

        private string Stored(string key)
        {
            // The key is split on both separators because keys built with Path.Combine mix "/"
            // with the platform separator, and either form must give the same file.
            return Path.Combine(new[] { folder, bucket }.Concat(key.Split('/', '\\')).ToArray());
        }

        [Fact]
        public void APictureIsPutAndItsAddressGivenBack()
        {
            string pic = Picture(5000);
            string url;

            // A return value of 0 means success here, and the address comes back through url.
            int ret = OssSdk.PutObjectWithRemoteTime(pic, "20240102", DateTime.Now, out url);

            Assert.Equal(0, ret);
            string key = Path.Combine("picture1/", "20240102", Path.GetFileName(pic));
            Assert.Equal("https://" + bucket + "." + Host + "/" + key, url);
            Assert.Equal(File.ReadAllBytes(pic), File.ReadAllBytes(Stored(key)));
        }

        [Fact]
        public void AnUnfinishedUploadIsResumedAndAnEmptyFileUploaded()
        {
            // Part 2 of 3 already went up in an earlier run; parts 1 and 3 are still missing.
            string pic = Picture(2 * 1024 * 1024 + 500);
            string key = Path.Combine("picture1/", Path.GetFileName(pic));
            // The client uses the same bucket and key that OssSdk derives from the file name, so
            // the multipart upload it finds to resume is this one.
            var client = new OssClient("https://" + Host, "", "", null);
            string uploadId = client.InitiateMultipartUpload(new InitiateMultipartUploadRequest(bucket, key)).UploadId;
            using (var fs = File.OpenRead(pic))
            {
                // With 2 MiB + 500 bytes and 1 MiB parts, part 1 covers 0 to 1 MiB, part 2 covers
                // 1 to 2 MiB, and part 3 holds the last 500 bytes. Seeking to 1 MiB with PartSize
                // 1 MiB therefore uploads exactly part 2.
                fs.Seek(1024 * 1024, SeekOrigin.Begin);
                client.UploadPart(new UploadPartRequest(bucket, key, uploadId) { InputStream = fs, PartSize = 1024 * 1024, PartNumber = 2 });
            }

            // Wait returns false after 20 seconds, so an upload that never finishes fails the test
            // instead of hanging it.
            Assert.True(Task.Run(() => OssSdk.AsyncUploadMultipartWithBreakPoint(pic)).Wait(20000));
            Assert.Equal(File.ReadAllBytes(pic), File.ReadAllBytes(Stored(key)));

            string empty = Picture(0);
            Assert.True(Task.Run(() => OssSdk.AsyncUploadMultipart(empty)).Wait(20000));
            Assert.Empty(File.ReadAllBytes(Stored(Path.Combine("picture1/", Path.GetFileName(empty)))));
        }
    }
}
