/*
 * Wraps one named memory-mapped region that several processes can share by name. Init must succeed
 * before Read or Write will do anything. It attaches to an existing region or creates one, maps a
 * view of the requested size, and keeps that size for the bounds checks. Read and Write copy raw
 * bytes at a byte offset and report range errors as -1 instead of throwing.
 */
using System;
using System.IO.MemoryMappedFiles;

namespace LORVETRO.DALDADEX.Utility
{
    /// <summary>
    /// 命名共享内存：按名称打开或创建，按偏移读写字节
    /// </summary>
    public class ShareMemery
    {
        /// <summary>
        /// 共享内存对象
        /// </summary>
        private MemoryMappedFile _mappedFile;

        /// <summary>
        /// 共享内存视图
        /// </summary>
        private MemoryMappedViewAccessor _accessor;

        /// <summary>
        /// 共享内存大小
        /// </summary>
        private long _size;

        /// <summary>
        /// 打开已有的共享内存，没有则创建
        /// </summary>
        /// <returns>0：成功；-1：失败</returns>
        public int Init(string name, long size)
        {
            try
            {
                try
                {
                    // An existing region is opened first; a region is created with the given size
                    // only when no region of that name exists.
                    _mappedFile = MemoryMappedFile.OpenExisting(name, MemoryMappedFileRights.ReadWrite);
                }
                catch (System.IO.FileNotFoundException)
                {
                    _mappedFile = MemoryMappedFile.CreateOrOpen(name, size);
                }
                // The view spans bytes 0 up to size; if it cannot be mapped at that size, the
                // exception ends in the -1 branch and the fields keep their old values.
                _accessor = _mappedFile.CreateViewAccessor(0, size);
                _size = size;
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// 从共享内存 offset 处读取 length 字节到 data
        /// </summary>
        /// <returns>0：成功；-1：未初始化或越界</returns>
        public int Read(ref byte[] data, int offset, int length)
        {
            // Example with size 1024: offset 1000 and length 24 reach 1024 and pass, while length
            // 25 reaches 1025 and returns -1. data must hold at least length bytes, otherwise
            // ReadArray throws and this method does not catch it.
            if (_accessor == null || offset < 0 || offset + length > _size)
            {
                return -1;
            }
            _accessor.ReadArray(offset, data, 0, length);
            return 0;
        }

        /// <summary>
        /// 把 data 的 length 字节写入共享内存 offset 处
        /// </summary>
        /// <returns>0：成功；-1：未初始化或越界</returns>
        public int Write(byte[] data, int offset, int length)
        {
            // The same range rule as Read applies, and the bytes are taken from the start of data.
            if (_accessor == null || offset < 0 || offset + length > _size)
            {
                return -1;
            }
            _accessor.WriteArray(offset, data, 0, length);
            // Flush runs after every write, so each call commits its bytes before it returns.
            _accessor.Flush();
            return 0;
        }
    }
}
