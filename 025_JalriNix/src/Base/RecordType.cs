namespace JalriNix.Base
{
    /// <summary>
    /// 咨询记录类型（GetConsultRecordAbstract 的 type）
    /// </summary>
    public enum RecordType
    {
        Drug = 2,
        Copy = 3,
        Assist = 4,
        ThroughTrain = 5,
        PushDrug = 6
    }
}
