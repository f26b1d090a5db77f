namespace JalriNix
{
    /// <summary>
    /// PT：2， PTP：1 ，服务端：3， 两网新加的两个：4，5
    /// </summary>
    public enum EntryType
    {
        None = 0,
        ConsultDoctor = 1,
        RecipeCheck = 2,
        ConsultRecord = 3,
        InsuranceAdviser = 4,
        IncludeEphedrineRegister = 5,

        /// <summary>
        /// 1.4.14 增加药品库入口枚举
        /// </summary>
        DrugCenter = 6,

        /// <summary>
        /// 1.50 增加名医入口枚举
        /// </summary>
        FamousDoctor = 7,

        /// <summary>
        /// 1.53 增加雪域入口枚举
        /// </summary>
        TibetanDoctor = 8,

        /// <summary>
        /// 1.57 新增 - 艾康小屋 
        /// </summary>
        CalreTorXiaoWu = 10,
        /// <summary>
        /// 据点药店入口
        /// </summary>
        DtpDrugstore = 11,
        /// <summary>
        /// 精神疾病就诊
        /// </summary>
        MentalDisease = 12,
        //远程复诊
        DravoVelRemote = 13,

        /// <summary>
        /// 第三方处方
        /// </summary>
        ThirdPartyPrescription = 50, // 第三方处方笺

        /// <summary>
        /// 服务端定义的快速取药
        /// </summary>
        QuickPrescription = 101, 
        /// <summary>
        ///  服务端定义的  来华取药 
        /// </summary>
        ForeignPrescription = 111,


        /// <summary>
        ///  服务端定义的 医保处方
        /// </summary>
        MedicalInsurance = 201,
   
        /// <summary>
        /// 医保处方  市医保
        /// </summary>
        MedicarePrescription = 202,

        WelriRenMI = 100001,
        JinagSuMi = 100002,
        ChengDuMI = 100003,
        HuNanMI = 100004,

        /// <summary>
        /// 江苏医保审方处方
        /// </summary>
        JiangSuMiAuditPrescription = 200002,

        AutoVideoConsult = 101001, //免费自动匹配视频咨询

        QuickPres = QuickPrescription,
        ThirdParty = ThirdPartyPrescription,
        DTP = DtpDrugstore,
        NONE = None,
        Doctor = 14,
        手机接方 = 15,
        Client = 16,
        Pharmacist = 17,
        Pharmanit = 18,
        ArtificialService = 19,
        SheBao = 20,
        KYXT = 21,
        KYTAIJI = 22,
        LaoNian = 23,
        Mentality = 24,
        ThirdPartyClient = 25,
        ThirdPartyConsult = 26,
        EntryTypeMedicalInsurance = 27,
        EntryTypeMedicalInsuranceMobile = 28,
        EntryTypeRCLinkageAID = 29,
        GetAuitStatus = 30,
        CONSULT_T186_REQ186 = 31,
        WESTERN = 32,
        HYP = 33,
        CalreTor = 34,
        ZiJunJianGou = 35,
        Clinic_DPConsultDoctor = 36,
        Mental_ConsultDoctor = 37,
        Mental_RealNameConsultDoctor = 38,
        DTP_MedicineAdivceDoctor = 39,
        ConsultPrescriptionUpload = 40,
        LeaveHospital = 41,
    }
}
