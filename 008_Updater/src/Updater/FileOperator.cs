/*
 * Copies application files into a Backup folder under the base directory, copies them back for a
 * rollback, and extracts update zip archives. BackUpFile and RollBackFile route folder copies
 * through CopyDirectory. Each file they copy is appended as a source/destination pair to the
 * caller's list when that list is not null. The public bool methods do not throw: they return
 * false and leave the exception message in Error. LatestFileName holds the item most recently
 * processed, which shows where a copy or extraction stopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
namespace Updater
{
    class FileOperator
    {
        private string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        private string error = "";
        private string latestFileName = "";
        /// <summary>
        /// Set only by the catch blocks of BackUpFile, RollBackFile and UnZipFile and never cleared
        /// on success, so read it only after a false result.
        /// </summary>
        public string Error
        {
            get { return error; }
            set { error = value; }
        }
        /// <summary>
        /// Holds the source folder in CopyDirectory, the top-level file in a full backup, or the
        /// zip entry name in UnZipFile.
        /// </summary>
        public string LatestFileName
        {
            get { return latestFileName; }
            set { latestFileName = value; }
        }
        /// <summary>
        /// 拷贝目录及其中的所有文件和子目录
        /// </summary>
        /// <param name="Src">原目录</param>
        /// <param name="Dst">目标目录</param>
        public void CopyDirectory(string Src, string Dst, ref List<FileMoveInfo> backUpFilePaths)
        {
            // Recursively mirrors Src into Dst, overwriting existing files. The separator is
            // appended first because every destination below is built by concatenation: Dst
            // "Backup\bin" plus "a.dll" must become "Backup\bin\a.dll". Dst is created even when
            // Src is empty.
            latestFileName = "";
            if (Dst[Dst.Length - 1] != System.IO.Path.DirectorySeparatorChar)
                Dst += System.IO.Path.DirectorySeparatorChar;
            if (!System.IO.Directory.Exists(Dst))
                System.IO.Directory.CreateDirectory(Dst);
            String[] fileList = System.IO.Directory.GetFileSystemEntries(Src);
            foreach (string file in fileList)
            {
                latestFileName = Src;
                if (System.IO.Directory.Exists(file))
                {
                    CopyDirectory(file, Dst + System.IO.Path.GetFileName(file), ref backUpFilePaths);
                }
                else
                {
                    Copy(file, Dst + System.IO.Path.GetFileName(file), true);
                    if (backUpFilePaths != null)
                    {
                        backUpFilePaths.Add(new FileMoveInfo() { SourcePath = file, DestinationPath = Dst + System.IO.Path.GetFileName(file) });
                    }
                }
            }
        }

        /// 备份文件

        public bool BackUpFile(ref List<FileMoveInfo> backUpFilePaths)
        {
            // There are two modes. When backuplist.txt has at least one line, only those entries
            // are backed up. Otherwise the whole base directory is backed up, minus the excluded
            // folders and Updater.exe. Both modes first delete any earlier Backup folder, so it
            // holds only this run's copies.
            try
            {
                List<string> backUpFileList = this.ReadBackUpList();
                if (backUpFileList != null && backUpFileList.Count > 0)     //按配置文件备份
                {
                    string backupPath = baseDirectory + "Backup\\";
                    if (System.IO.Directory.Exists(backupPath))
                        System.IO.Directory.Delete(backupPath, true);
                    System.IO.Directory.CreateDirectory(backupPath);
                    foreach (string path in backUpFileList)
                    {
                        try
                        {
                            // Each line is a path relative to the base directory; blank lines and
                            // entries that do not exist are skipped.
                            if (path.Length == 0)
                                continue;
                            string srcPath = baseDirectory + path;
                            if (System.IO.File.Exists(srcPath) || System.IO.Directory.Exists(srcPath))
                            {
                                string dstPath = backupPath + path;
                                // A trailing backslash marks a directory to copy recursively;
                                // anything else is a single file whose parent folders are created
                                // inside Backup first.
                                if (path.Substring(path.Length - 1, 1) == "\\")
                                    CopyDirectory(srcPath, dstPath, ref backUpFilePaths);
                                else
                                {
                                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(dstPath));
                                    // Overwrite is off; since Backup was just recreated, this
                                    // fails only for a file already copied earlier in this run,
                                    // and that exception is discarded by the per-entry catch.
                                    Copy(srcPath, dstPath, false);
                                    if (backUpFilePaths != null)
                                    {
                                        backUpFilePaths.Add(new FileMoveInfo() { SourcePath = srcPath, DestinationPath = dstPath });
                                    }
                                }

                            }
                        }
                        catch
                        { }
                    }
                    // Returns true even if some entries failed, because their exceptions were
                    // discarded one by one.
                    return true;
                }
                else       //全部备份
                {
                    latestFileName = "";
                    if (System.IO.Directory.Exists(baseDirectory + "Backup\\"))
                        System.IO.Directory.Delete(baseDirectory + "Backup\\", true);
                    // The folder list is taken after the old Backup is deleted and before the new
                    // one is created, so Backup is never among the folders copied into itself.
                    string[] folds = System.IO.Directory.GetDirectories(baseDirectory);
                    System.IO.Directory.CreateDirectory(baseDirectory + "Backup\\");
                    foreach (string fold in folds)
                    {
                        // Exact string comparison against the base directory plus a name; folders
                        // matched here are not backed up, so RollBackFile never restores them
                        // either.
                        if (baseDirectory + "Update" == fold ||
                            baseDirectory + "LocalDB" == fold ||
                            baseDirectory + "BusinessLog" == fold ||
                            baseDirectory + "TempVideo" == fold ||
                            baseDirectory + "TempVideoJson" == fold ||
                            baseDirectory + "TempVideoUp" == fold ||
                            baseDirectory + "TempMp3" == fold ||
                            baseDirectory + "TempPres" == fold ||
                            baseDirectory + "TempPcPres" == fold ||
                            baseDirectory + "TempEval" == fold ||
                            baseDirectory + "TempRecommand" == fold ||
                            baseDirectory + "TempYiBaoScreenPic" == fold
                            || baseDirectory + "TempAvQuality" == fold
                            || baseDirectory + "DotNet" == fold
                            || baseDirectory + "TempCasePic" == fold
                            )
                            continue;
                        // The last backslash-separated segment is the folder name, e.g.
                        // "C:\App\bin" gives "bin", copied to Backup\bin.
                        string[] split = fold.Split('\\');
                        if (split.Length == 0)
                            continue;
                        string destPath = baseDirectory + "Backup\\" + split[split.Length - 1];
                        CopyDirectory(fold, destPath, ref backUpFilePaths);
                    }
                    string[] files = System.IO.Directory.GetFiles(baseDirectory);
                    foreach (string file in files)
                    {
                        if (System.IO.Path.GetFileName(file) == "Updater.exe")
                            continue;
                        latestFileName = file;
                        string destPath = baseDirectory + "Backup\\" + System.IO.Path.GetFileName(file);
                        Copy(file, destPath, true);
                        if (backUpFilePaths != null)
                        {
                            backUpFilePaths.Add(new FileMoveInfo() { SourcePath = file, DestinationPath = baseDirectory + "Backup\\" + System.IO.Path.GetFileName(file) });
                        }
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// 读取备份名单

        private List<string> ReadBackUpList()
        {
            // Returns null when backuplist.txt is absent; an existing empty file gives an empty
            // list, which BackUpFile also treats as a full backup. Lines are kept as read, blank
            // ones included.
            if (!File.Exists(baseDirectory + "backuplist.txt"))
                return null;
            List<string> list = new List<string>();
            StreamReader reader = new StreamReader(baseDirectory + "backuplist.txt");
            if (reader != null)
            {
                while (!reader.EndOfStream)
                {
                    string fileName = reader.ReadLine();
                    if (fileName != null)
                        list.Add(fileName);
                }
            }
            reader.Close();
            reader.Dispose();
            return list;
        }


        /// 回滚文件

        public bool RollBackFile(ref List<FileMoveInfo> backUpFilePaths)
        {
            try
            {
                // Without a Backup folder there is nothing to restore, and that counts as success.
                string rollbackPath = baseDirectory + "Backup\\";
                if (!System.IO.Directory.Exists(rollbackPath))
                    return true;
                // Each backed-up folder and top-level file is copied over the base directory with
                // overwrite on, except Updater.exe. Files with no copy in Backup stay in place,
                // and the restored pairs are appended to the same list.
                string[] folds = System.IO.Directory.GetDirectories(rollbackPath);
                foreach (string fold in folds)
                {
                    string[] split = fold.Split('\\');
                    if (split.Length == 0)
                        continue;
                    CopyDirectory(fold, baseDirectory + split[split.Length - 1], ref backUpFilePaths);
                }
                string[] files = System.IO.Directory.GetFiles(rollbackPath);
                foreach (string file in files)
                {
                    if (System.IO.Path.GetFileName(file) == "Updater.exe")
                        continue;
                    string destPath = baseDirectory + System.IO.Path.GetFileName(file);
                    Copy(file, destPath, true);
                    if (backUpFilePaths != null)
                    {
                        backUpFilePaths.Add(new FileMoveInfo() { SourcePath = file, DestinationPath = destPath });
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }


        /// 解压文件

        public bool UnZipFile(string zipFile, string destDir)
        {
            try
            {
                // A missing or zero-byte archive returns false without setting Error, so a false
                // result with no new Error points to these checks.
                if (!System.IO.File.Exists(zipFile))
                    return false;
                FileInfo info = new FileInfo(zipFile);
                if (info.Length == 0)
                    return false;
                latestFileName = "";
                using (ZipInputStream s = new ZipInputStream(System.IO.File.OpenRead(zipFile)))
                {
                    ZipEntry theEntry;
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        latestFileName = theEntry.Name;
                        // Resolved before anything is written: an entry resolving outside destDir
                        // throws, the catch below sets Error and returns false, and entries
                        // extracted before it stay on disk.
                        string entryPath = GetEntryPath(destDir, theEntry.Name);
                        string directoryName = Path.GetDirectoryName(theEntry.Name);
                        string fileName = Path.GetFileName(theEntry.Name);
                        string entryDirectory = Path.GetDirectoryName(entryPath);
                        // Folders are created only for entry names with a directory part; an entry
                        // with an empty file name is a pure directory entry and writes nothing
                        // else.
                        if (directoryName.Length > 0 && !Directory.Exists(entryDirectory))
                            Directory.CreateDirectory(entryDirectory);
                        if (fileName != String.Empty)
                        {
                            if (File.Exists(entryPath))
                                File.Delete(entryPath);
                            using (FileStream streamWriter = File.Create(entryPath))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    // ZipInputStream.Read yields only the current entry's bytes
                                    // and 0 at its end, so this loop copies exactly one entry in
                                    // 2048-byte chunks.
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                        streamWriter.Write(data, 0, size);
                                    else
                                        break;
                                }

                            }

                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        private static string GetEntryPath(string destDir, string entryName)
        {
            // basePath is the resolved destDir, or the current directory when destDir is empty.
            // The entry is appended to destDir by concatenation, so destDir needs a trailing
            // separator. With destDir "C:\App\Update\", "..\x.dll" resolves to "C:\App\x.dll",
            // fails the case-insensitive prefix test and throws. "lib\y.dll" resolves to
            // "C:\App\Update\lib\y.dll" and passes.
            string basePath = destDir.Length == 0 ? Path.GetFullPath(".") : Path.GetFullPath(destDir);
            string fullPath = Path.GetFullPath(destDir + entryName);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Zip entry is outside the target directory: " + entryName);
            return fullPath;
        }

        public void Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            File.Copy(sourceFileName, destFileName, overwrite);
        }
    }
    /// <summary>
    /// One copied file: the path it was read from and the path it was written to.
    /// </summary>
    public class FileMoveInfo
    {
        public string SourcePath { get; set; }
        public string DestinationPath { get; set; }
    }
}
