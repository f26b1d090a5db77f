/*
 * Message placed on a processing queue, made of a QueueDataType, a delay in seconds and an untyped
 * payload. The constructors chain, so the full one sets all three fields. Delay blocks the calling
 * thread for the requested time, capped at one minute.
 */
using JalriNix;

namespace LORVETRO.UI.View.Mode
{
    /// <summary>
    /// 队列数据类型
    /// </summary>
    public class QueueData
    {
        /// <summary> 消息类型 </summary>
        public QueueDataType type;
        /// <summary> 相对当前的延时时间(负数为马上执行，单位为秒.);</summary>
        public int delayTimeSec;
        /// <summary> 消息数据</summary>
        public object data;

        /// <summary>
        /// The parameterless and type-only constructors leave delayTimeSec at 0, which Delay treats
        /// as no wait.
        /// </summary>
        public QueueData() { }
        public QueueData(QueueDataType t) { type = t; }
        public QueueData(QueueDataType t, int delay) { type = t; this.delayTimeSec = delay; }
        public QueueData(QueueDataType type, int delayTimeSec, object data) :this(type, delayTimeSec)
        {
            this.data = data;
        }

        /// <summary>
        /// 延时
        /// </summary>
        public void Delay()
        {
            //延时为负数，马上执行，保护线程在延时1分钟后不再执行
            if (delayTimeSec > 0)
            {
                //延时1分钟
                if (delayTimeSec > 60) delayTimeSec = 60;

                // delayTimeSec is clamped in place, so a value of 90 becomes 60 and sleeps 60000
                // ms, and any later call also sees 60.
                System.Threading.Thread.Sleep(delayTimeSec * 1000); //延时的造成的是当前消息处理线程阻塞,要非阻塞,使用定时器的可以看看DispatcherTimer机制
            }
        }
    }
}
