/*
 * Dispatches consultation entry types to request builders. A lazily created singleton maps each
 * EntryType to a BusinessBaseImp subclass, then either reads its ConsultSDKType or asks it for the
 * request JSON. A new builder is created on every call, so each call reads the singletons' state
 * afresh and no builder state is shared between calls.
 */
using System.Threading;
using BriviNex.Manager.BusiImpFile;
using SyreTia.Log;
using DradaRio.Business;

namespace BriviNex.Manager
{
    public class BusinessDealMng
    {
        private static BusinessDealMng instance;
        private static object SyncRoot = new object();

        /// <summary>
        /// Created on first access while SyncRoot is held; later accesses return the same instance.
        /// </summary>
        public static BusinessDealMng Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        Interlocked.CompareExchange<BusinessDealMng>(ref instance, new BusinessDealMng(), null);
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the builder's SDK type, e.g. 3 for DoctorBusiImp and its shown subclasses or 7
        /// for the insurance audit builder. It returns 9 whenever ConsultBusinessDmn marks the
        /// business as JiangShu insurance, whatever the entry type.
        /// </summary>
        public int GetConsultSDKType(JalriNix.EntryType entryType)
        {
            int sdkType = 0;
            BusinessBaseImp busiImp = GetBusinessImpFactory(entryType);
            if (busiImp != null)
            {
                sdkType = busiImp.ConsultSDKType;
                if (ConsultBusinessDmn.Instance.IsJiangShuInsuranceBusiness)
                {
                    sdkType = 9;
                }
            }
            return sdkType;
        }

        /// <summary>
        /// Builds and serializes the request through the chosen builder, and logs the result before
        /// returning it.
        /// </summary>
        public string GetJsonStr(JalriNix.EntryType entryType)
        {
            string json = null;
            BusinessBaseImp busiImp = GetBusinessImpFactory(entryType);
            if (busiImp != null)
            {
                json = busiImp.GetJsonStr();
            }
            PelveNo.Instance.WriteLog("Consult json=" + json);
            return json;
        }

        /// <summary>
        /// Checks entry types in order and always returns an object, falling back to a plain
        /// BusinessBaseImp for any unmatched type.
        /// </summary>
        private BusinessBaseImp GetBusinessImpFactory(JalriNix.EntryType entryType)
        {
            BusinessBaseImp busiImp = null;
            if (entryType == JalriNix.EntryType.TibetanDoctor)
            {
                busiImp = new TibetanDoctorBusiImp(entryType);
            }
            else if (entryType == JalriNix.EntryType.FamousDoctor)
            {
                busiImp = new FamousDoctorBusiImp(entryType);
            }
            else if (entryType == JalriNix.EntryType.ConsultDoctor)
            {
                busiImp = new ConsultDoctorBusiImp(entryType);
            }
            else if (entryType == JalriNix.EntryType.ConsultRecord)
            {
                busiImp = new ConsultRecordBusiImp(entryType);
            }
            else if (entryType == JalriNix.EntryType.DTP)
            {
                busiImp = new DTPBusiImp(entryType);
            }
            else if (entryType == JalriNix.EntryType.Doctor)
            {
                busiImp = new DoctorBusiImp(entryType);
            }
            else if (entryType == JalriNix.EntryType.QuickPres)
            {
                busiImp = new QuickPrescriptionBusiImp(entryType);
            }
            else if ((int)entryType == 101001)
            {
                busiImp = new QuickPrescriptionBusiImp(JalriNix.EntryType.QuickPres);
            }
            else if (entryType == JalriNix.EntryType.ThirdParty)
            {
                busiImp = new ThirdPartyBusiImp(entryType);
            }
            else if ((int)entryType == 201)
            {
                busiImp = new MedicalInsuranceBusiImp(entryType);
            }
            else if ((int)entryType == 202)
            {
                busiImp = new MedicarePrescriptionBusiImp(entryType);
            }
            else if (entryType == JalriNix.EntryType.MentalDisease)
            {
                busiImp = new MentalDiseaseBusiImp(entryType);
            }
            else if (entryType == JalriNix.EntryType.DravoVelRemote)
            {
                busiImp = new DravoVelRemoteBusiImp(entryType);
            }
            else if ((int)entryType == 200002)
            {
                // Raw value 200002 selects the insurance audit builder, which sends busiType 0.
                busiImp = new JiangSuMiAuditPrescriptionBusiImp(entryType);
            }
            else if ((int)entryType == 100004)
            {
                busiImp = new MedicarePrescriptionBusiImp(entryType);
            }
            else
            {
                busiImp = new BusinessBaseImp(entryType);
            }
            return busiImp;
        }
    }
}
