/*
 * Compares the time from GetServerTime with the local clock. If they are more than timeSpan apart
 * in either direction, DoInitWork passes that time to DoTiming and returns DoTiming's result. If
 * they are close enough, it returns true. Any exception is logged at DEBUG level and reported as
 * false.
 */
using System;
using SyreTia.Log;

namespace LORVETRO.APP.Init.InitWorkers
{
    public class TimingInitWorker : IInitWorker
    {
        /// <summary>
        /// The allowed gap between the two clocks is 0 hours, 10 minutes, 0 seconds.
        /// </summary>
        TimeSpan timeSpan = new TimeSpan(0, 10, 0);

        public bool DoInitWork()
        {
            try
            {
                DateTime serTime = GetServerTime();
                if (!IsLocalTimeLegal(serTime))
                {
                    return DoTiming(serTime);
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("TimingInitWorker 异常： " + ex.Message, PelveNoTypeEnum.DEBUG);
                return false;
            }
        }

        private DateTime GetServerTime()
        {
            DateTime serTime = DateTime.Now ;
            serTime = serTime.AddHours(2);
            return serTime;
        }


        /// <summary>
        /// Returns true when the absolute gap is at most timeSpan. A gap of exactly ten minutes is
        /// legal because the test is strictly greater. For example, serTime 10:25 with now at 10:10
        /// gives 15 minutes, so the result is false.
        /// </summary>
        private bool IsLocalTimeLegal(DateTime serTime)
        {
            if (serTime >= DateTime.Now)
            {
                if (serTime.Subtract(DateTime.Now) > timeSpan)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                if (DateTime.Now.Subtract(serTime) > timeSpan)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        private bool DoTiming(DateTime serTime)
        {
            return false;
        }
    }
}
