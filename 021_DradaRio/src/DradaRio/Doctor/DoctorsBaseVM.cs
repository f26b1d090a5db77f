/*
 * Keeps doctor lists for view models. AddDoctorToList adds a doctor, or replaces one with the same
 * account. SortDoctorList copies status and queue size from server status rows onto the matching
 * doctors, then moves those doctors to the front in the order the rows arrive.
 */
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;

namespace DradaRio.Doctor
{
    /// <summary>
    /// 医生列表VM基类：维护医生列表，并按在线状态排序
    /// </summary>
    public class DoctorsBaseVM : ViewModelBase
    {
        /// <summary>
        /// 加入医生列表（已有同账号医生时替换）
        /// </summary>
        protected void AddDoctorToList(List<DoctorInfo> doctors, DoctorInfo di)
        {
            if (doctors == null || di == null) return;
            // Every entry with the same account is removed before the new one is appended, so a
            // replaced doctor ends up at the end of the list.
            if (doctors.FindAll(p => p.account == di.account).Count() > 0)
            {
                doctors.RemoveAll(p => p.account == di.account);
                doctors.Add(di);
            }
            else
                doctors.Add(di);
        }

        /// <summary>
        /// 把在线医生放在前面
        /// </summary>
        /// <param name="infoList">从数据库获取的医生状态列表</param>
        /// <param name="doctors">要排序的医生列表</param>
        protected void SortDoctorList(List<DoctorStatus> infoList, List<DoctorInfo> doctors)
        {
            if (infoList == null || doctors == null) return;
            // Duplicate status rows for one account are collapsed to the first one, so each doctor
            // is moved only once.
            List<DoctorStatus> infoListServer = infoList.GroupBy(p => new { p.account }).Select(c => c.First()).ToList<DoctorStatus>();
            int i = 0;
            foreach (DoctorStatus oinfo in infoListServer)
            {
                var doctor = doctors.Find(d => d.account == oinfo.account);
                if (doctor != null)
                {
                    doctor.status = oinfo.status;
                    // queueCount is the reported queue plus one; for example, a queue of 2 gives
                    // 3.
                    doctor.queueCount = oinfo.queue + 1;
                    doctors.Remove(doctor);
                    // i counts the doctors already moved, and each match is taken out and
                    // reinserted at index i. Example: doctors [A,B,C] with statuses [C,A] puts C
                    // at 0, giving [C,A,B], then A at 1, giving [C,A,B]. Status rows with no
                    // matching doctor do not advance i, and unmatched doctors keep their order
                    // after the moved ones.
                    if (i > doctors.Count)
                        AddDoctorToList(doctors, doctor);
                    else
                        doctors.Insert(i, doctor);
                    ++i;
                }
            }
        }
    }
}
