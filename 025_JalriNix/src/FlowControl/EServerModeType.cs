namespace LORVETRO.Flow.FlowControl
{
    /// <summary>
    /// Server types of the URL list the server sends (pc!pcGetRemoteUrl.action, UrlRes.type);
    /// MainWindow.GetUrlInfo routes each entry by it.
    /// </summary>
    public enum EServerModeType
    {
        DispatcherServer = 1,
        FileServer = 2,
        NewDispatcherServer = 3,
        PrescriptionServer = 4,
        WXServer = 5,
        StatServer = 6,
        RegistrationServer = 7,
        WCOAServer = 8,
        KDXFServer = 9,
        ComplianceGetTokenService = 10,
        ComplianceService = 11,
        BrameDexWebService = 12,
        DTPService = 13,
        DTPTransferService = 14,
        StoreRemoteConfigService = 15,
        GetRemoteServerTimeService = 16,
        ERPService = 17,
        DrugSelection = 18,
        AKANGUOREMOTEURLQRCODE = 19,
        ThirdPartyPrescription = 20,
        MISERVICE = 21,
        DravoVelRemoteWebService = 22,
        MedicarePrescription = 23,
        YiBao = 24,
        FTHuNanMIService = 25,
    }
}
