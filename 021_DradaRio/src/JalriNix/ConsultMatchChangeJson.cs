/*
 * A plain data holder with three auto-properties, new_account, queued and reason, and no logic.
 */
using SyreTia.DataDefine.Entity.Diagnosis;
using SyreTia.DataDefine.Entity.Dosage;

namespace JalriNix
{
    public class ConsultMatchChangeJson
    {
        public string new_account{get;set;}
        public int queued{get;set;}
        public string reason{get;set;}
    }
}
