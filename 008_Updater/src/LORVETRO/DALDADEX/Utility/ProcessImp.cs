/*
 * Keeps an application's state in a two-byte shared memory block named by MemeryName. Byte 0 marks
 * the program as running and byte 1 marks it as busy. Each setter changes the local buffer and
 * then writes the whole buffer back. Each query first reads the block into that same buffer and
 * then tests it. A static lock serializes these read-modify-write steps among the instances in
 * this process.
 */
namespace LORVETRO.DALDADEX.Utility
{
    using LORVETRO.DALDADEX.Utility;

    /// <summary>
    /// 程序运行实现类
    /// </summary>
    public class ProcessImp : IProcessMonitor
    {
        /// <summary>
        /// 共享内存
        /// </summary>
        private readonly ShareMemery _shareMemery;

        /// <summary>
        /// 共享内存名称
        /// </summary>
        private readonly string MemeryName = "Global\\FtWorkStationMappingObject";

        /// <summary>
        /// 共享数据
        /// </summary>
        private byte[] _shareData = new byte[2];

        /// <summary>
        /// 锁对象
        /// </summary>
        private static object lockObj = new object();

        public ProcessImp()
        {
            // The block is sized from _shareData, so both bytes are always read and written
            // together.
            this._shareMemery = new ShareMemery();
            this._shareMemery.Init(MemeryName, this._shareData.Length);
        }

        /// <summary>
        /// 设置运行中
        /// </summary>
        public void SetAppRuning()
        {
            lock (lockObj)
            {
                // Only byte 0 is set here; byte 1 keeps whatever the local buffer last held, from
                // an earlier setter or read.
                this._shareData[0] = 1;               
                WriteData();
            }
        }
        /// <summary>
        /// 设置正在工作
        /// </summary>
        public void SetAppWorking()
        {
            lock (lockObj)
            {
                this._shareData[0] = 1;
                this._shareData[1] = 1;                
                WriteData();
            }
        }
        /// <summary>
        /// 设置空闲
        /// </summary>
        public void SetAppFree()
        {
            lock (lockObj)
            {
                this._shareData[0] = 1;
                this._shareData[1] = 0;               
                WriteData();
            }
        }

        /// <summary>
        /// 程序是否正在运行
        /// </summary>
        /// <returns>0：正在运行；1：已关闭</returns>
        public int AppIsRuning()
        {
            lock (lockObj)
            {
                ReadData();
                if (this._shareData[0] == 1)
                {
                    // The convention is inverted: 0 means running and 1 means closed.
                    return 0;
                }
                return 1;
            }
        }
        /// <summary>
        /// 程序是否正在工作
        /// </summary>
        /// <returns>
        /// 0：正在运行中；1：繁忙；-2：已退出；</returns>
        public int AppIsWorking()
        {
            lock (lockObj)
            {
                ReadData();
                if (this._shareData[0] == 1)
                {
                    // Byte 1 is only checked when byte 0 shows running, e.g. bytes {1,1} give 1,
                    // {1,0} give 0, and {0,x} give -2.
                    if (this._shareData[1] == 1)
                    {
                        return 1;
                    }
                    return 0;
                }
                else
                {
                    return -2;
                }

            }
        }
        /// <summary>
        /// 设置程序已关闭
        /// </summary>
        public void SetAppClosed()
        {
            lock (lockObj)
            {
                this._shareData[0] = 0;
                this._shareData[1] = 0;               
                WriteData();
            }
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        private void ReadData()
        {
            // Overwrites the local buffer, so a later setter starts from the shared values rather
            // than from this instance's last writes.
            this._shareMemery.Read(ref this._shareData, 0, this._shareData.Length);
        }
        /// <summary>
        /// 写入数据
        /// </summary>
        private void WriteData()
        {
            this._shareMemery.Write(this._shareData, 0, this._shareData.Length);
        }
    }
}
