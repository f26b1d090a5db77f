/*
 * Wraps calls to one remote JSON service behind a lazily created single instance, whose
 * constructor reads the service URL from configuration. Most public methods fill a request object
 * with the method and service names the server dispatches on, plus a fixed device string. Each
 * request goes through PostHttpData, and the outcome becomes an integer code (usually 0 for
 * success and negatives for failures) or a bool. PostHttpData compresses and base64-encodes the
 * JSON and signs it with an MD5 over sorted key=value pairs built by CreateLinkString1. It decodes
 * the reply into the caller's ref object only when the envelope says success. AddConsult chains
 * the most calls: a store lookup, the order, then one or two payment URL requests turned into QR
 * images.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Media.Imaging;
using SyreTia.Log;
using Newtonsoft.Json;

#endregion

namespace JalriNix.BrameDex.Common
{
    public class BrameDexWebService
    {
        /// <summary>
        /// Static and public, yet filled only by the private constructor, so it is null until
        /// GetInstance has run once; every request in this class goes to this one URL.
        /// </summary>
        public static string service_url;

        private BrameDexWebService()
        {
            service_url = AppNetConfigSetting.GetValue("BrameDexWebService");
        }

        private HttpWebService web_service = new HttpWebService();

        private static BrameDexWebService instance = null;

        /// <summary>
        /// Creates the instance on first use and returns the same one afterwards; that first call
        /// is what reads the URL setting.
        /// </summary>
        public static BrameDexWebService GetInstance()
        {
            if (instance == null)
                instance = new BrameDexWebService();
            return instance;
        }

        //登录(code,url,password)
        public int Login(LoginParam loginParam, ref LoginResponse response)
        {
            // loginParam is sent unchanged, so its routing and device fields must already be
            // filled. response must be non-null on entry, because a thrown or non-success reply
            // leaves it as passed and its result is read below.
            try
            {
                PostHttpData<LoginResponse>(service_url, loginParam, ref response);
            }
            catch (Exception e)
            {
                return -1;
            }

            // 0 for "success", -2 for any other result, -1 earlier if sending or decoding threw.
            if (response.result == "success") return 0;
            else return -2;
        }

        //账号注册
        public int Register(Register registerParam, ref RegisterResponse response)
        {
            // Overwrites the routing and device fields, so callers only supply the account data.
            registerParam.Method = "regUser";
            registerParam.Service = "userService";
            registerParam.SC = "ZENLAVIA_WIN";
            registerParam.VDeviceNumber = "ZENLAVIA_WIN";
            try
            {
                PostHttpData(service_url, registerParam, ref response);
            }
            catch (Exception e)
            {
                return -1;
            }

            // -2 when the server did not report success, 0 only when a user also came back, -3 for
            // success without one.
            if (response.result != "success")
            {
                return -2;
            }
            if (response.user != null)
            {
                return 0;
            }
            return -3;
        }

        //预约咨询医生列表 
        public int GetTibetanDoctors(ref List<TibetanDoctor> doctors)
        {
            int ret;
            // Requests rows from 0 up to 100 through MIN_ROWS and MAX_ROWS, both sent as strings.
            DoctorListParam doctorListParam = new DoctorListParam();
            doctorListParam.MaxRows = "100";
            doctorListParam.MinRows = "0";
            doctorListParam.SC = "ZENLAVIA_WIN";
            doctorListParam.VdeviceNumber = "ZENLAVIA_WIN";
            doctorListParam.Method = "getStaff";
            doctorListParam.Sevice = "consultService";
            DoctorListResponse doctorListResponse = new DoctorListResponse();
            try
            {
                PostHttpData(service_url, doctorListParam, ref doctorListResponse);
            }
            catch (Exception e)
            {
                App.OSSLog.Error("得到医生列表失败," + e.Message);
                return -1;
            }
            // doctors is replaced only on success; on -2 the caller's list is left untouched.
            if (doctorListResponse.result == "success")
            {
                doctors = doctorListResponse.stafflist;
                ret = 0;
            }
            else
            {
                ret = -2;
            }
            // -1 has already been logged and returned, so this logs only the -2 case.
            if (ret != 0 && ret != -1)
            {
                App.OSSLog.Error(string.Format("得到医生列表失败,{0}", ret));
            }
            return ret;
        }

        //得到医生排班
        public int GetSchedule1(DateTime start, int number, string doctorId, ref ObservableCollection<ScheduleViewItem1> scheduleViewItems)
        {
            // ret keeps the last failure code and is never reset to 0, so one failing day makes
            // the whole call non-zero even though every day still gets an item.
            int ret = 0;
            string[] temp_week = { "星期一", "星期二", "星期三", "星期四", "星期五", "星期六", "星期日" };
            // Sends one getStaffDuty request per day, so number days cost number round trips; a
            // failed day's item keeps AMChecked and PMChecked at 0 and Id at its default.
            for (var i = 0; i < number; i++)
            {
                ScheduleViewItem1 viewItem = new ScheduleViewItem1
                {
                    AMChecked = 0,
                    PMChecked = 0
                };
                DoctorDutyParam doctorDutyParam = new DoctorDutyParam();
                string dutyDate = start.AddDays(i).ToString("yyyy-MM-dd");
                // Today's date is sent as "0" rather than as a date string; its display date is
                // rebuilt from DateTime.Now below.
                if (dutyDate == DateTime.Now.ToString("yyyy-MM-dd"))
                {
                    dutyDate = "0";
                }
                doctorDutyParam.DutyDate = dutyDate;
                doctorDutyParam.StaffId = doctorId;
                doctorDutyParam.IsLoadDuty = "1";
                doctorDutyParam.SC = "ZENLAVIA_WIN";
                doctorDutyParam.VDeviceNumber = "ZENLAVIA_WIN";
                doctorDutyParam.Method = "getStaffDuty";
                doctorDutyParam.Service = "consultService";
                DoctorDutyResponse doctorDutyResponse = new DoctorDutyResponse();
                try
                {
                    PostHttpData(service_url, doctorDutyParam, ref doctorDutyResponse);
                }
                catch (Exception e)
                {
                    // The result check below still runs on the untouched response after this, so
                    // ret becomes -2 unless that result reads "success".
                    App.OSSLog.Error($"获取医生排班失败. i={i},e.message={e.Message}");
                    ret = -1;
                }

                if (doctorDutyResponse.result == "success")
                {
                    viewItem.Id = i;
                    if (dutyDate == "0")
                    {
                        viewItem.ScheduleDate = DateTime.Now.ToString("MM-dd");
                    }
                    else
                    {
                        // Drops the year: a "yyyy-MM-dd" string becomes "MM-dd" by cutting after
                        // the first '-'.
                        viewItem.ScheduleDate = dutyDate.Substring(dutyDate.IndexOf('-') + 1);
                    }

                    // DayOfWeek numbers Sunday as 0, so it is moved to 7; subtracting 1 then maps
                    // Monday (1) to index 0 and Sunday (7) to index 6 of the Monday-first
                    // temp_week.
                    int dayOfWeek = Convert.ToInt32(start.AddDays(i).DayOfWeek);
                    if (dayOfWeek == 0)
                    {
                        dayOfWeek = 7;
                    }
                    viewItem.Week = temp_week[dayOfWeek - 1];

                    // A period counts as available only when its name is the morning ("上午") or
                    // afternoon ("下午") label and DutyUseNum is above 0; if several entries match
                    // one period, the last one wins.
                    foreach (var doctorDutyInfo in doctorDutyResponse.StaffDutyList)
                    {
                        if (doctorDutyInfo.PeriodName == "上午" && doctorDutyInfo.DutyUseNum > 0)
                        {
                            viewItem.AMChecked = 1;
                            viewItem.AmDutyInfo = doctorDutyInfo;
                        }
                        if (doctorDutyInfo.PeriodName == "下午" && doctorDutyInfo.DutyUseNum > 0)
                        {
                            viewItem.PMChecked = 1;
                            viewItem.PmDutyInfo = doctorDutyInfo;
                        }
                    }
                }
                else
                {
                    ret = -2;
                }
                // Appends to the caller's collection, which must already exist; earlier contents
                // are kept.
                scheduleViewItems.Add(viewItem);
            }
            return ret;
        }

        //提交订单
        public int AddConsult(string userId, string phone, string coupon, DoctorDutyInfo DoctorDutyInfo, string date, TibetanDoctor doctor, ref BrameDexOrderInfo OrderInfo)
        {
            // Return codes by stage: -1000 for anything thrown while building the request, -1/-2
            // for the store lookup, -3 for the order post, -4 for a null reply, -41 to -46 for
            // coupon or full-booking messages, -7 for another non-success, and -5, -6, -22, -23 or
            // -998 in the payment stage.
            AddConsultParam param = new AddConsultParam();
            AddConsultResponse response = new AddConsultResponse();
            try
            {
                // DoctorDutyInfo supplies the department, staff and video duty ids; if it is null,
                // the exception lands in the outer catch as -1000.
                param.DepId = DoctorDutyInfo.DutyDepId.ToString();
                param.StaffId = DoctorDutyInfo.DutyStaffId.ToString();
                param.StaffName = DoctorDutyInfo.StaffName;
                param.VVideoDutyId = DoctorDutyInfo.VideoDutyId.ToString();
                // The store's orgId becomes VFromOrgId; without it the order is not sent.
                APPMWebService.storeID store = new APPMWebService.storeID();
                try
                {
                    APPMWebService.GetInstance().GetTJStoreId(ref store);
                }
                catch (Exception e)
                {
                    App.OSSLog.Error("获取药店Id失败" + e.Message);
                    return -1;
                }
                if (store == null || String.IsNullOrEmpty(store.orgId))
                {
                    App.OSSLog.Error("获取药店Id失败 store == null || string.IsNullOrEmpty(store.orgId)");
                    return -2;
                }
                try
                {
                    // A null doctor leaves OrgId null, and an empty coupon is sent as null rather
                    // than as an empty string.
                    if (doctor != null)
                    {
                        param.OrgId = doctor.OrgId.ToString();
                    }
                    else
                    {
                        param.OrgId = null;
                    }
                    param.VFromOrgId = store.orgId;
                    if (!String.IsNullOrEmpty(coupon))
                    {
                        param.VDiscountCode = coupon;
                    }
                    else
                    {
                        param.VDiscountCode = null;
                    }
                    param.UserId = userId;
                    param.UserPhone = phone;
                    param.ConsultType = "8";
                    param.SC = "ZENLAVIA_WIN";
                    param.VDeviceNumber = "ZENLAVIA_WIN";
                    param.ConsultCon = "在线视频咨询";
                    param.Method = "addConsult";
                    param.Sevice = "consultService";
                    // The true flag makes PostHttpData log the request JSON, which includes the
                    // user id and phone.
                    PostHttpData(service_url, param, ref response, true);
                }
                catch (Exception e)
                {
                    App.OSSLog.Error("提交订单失败" + "@param.ConsultCon:" + param.ConsultCon + "@param.DepId:" + param.DepId + "@param.StaffId:" + param.StaffId + "@param.StaffName:" + param.StaffName + param.OrgId + "@param.OrgId:" + "@param.VFromOrgId:" + param.VFromOrgId + "@param.VDiscountCode:" + param.VDiscountCode + "@param.VVideoDutyId" + param.VVideoDutyId + "@param.UserId" + param.UserId + "@param.UserPhone" + param.UserPhone + "@param.ConsultType" + param.ConsultType + "@param.SC" + param.SC + "@param.VDeviceNumber" + param.VDeviceNumber + "@param.Method" + param.Method + "@param.Sevice" + param.Sevice + e.Message);
                    return -3;
                }

            }
            catch (Exception e)
            {
                App.OSSLog.Error("增加订单失败" + e.Message);
                return -1000;
            }
            if (response == null)
            {
                return -4;
            }
            // Coupon messages are matched by substring in a fixed order, and the first hit wins:
            // not existing -41, invalid -42, occupied -43, used -44, expired -45. A coupon message
            // matching none of these falls through to the later checks.
            if (response.Info != null && response.Info.IndexOf("优惠券") != -1)
            {
                if (response.Info.IndexOf("不存在") != -1)
                    return -41;
                if (response.Info.IndexOf("失效") != -1)
                    return -42;
                if (response.Info.IndexOf("占用") != -1)
                    return -43;
                if (response.Info.IndexOf("使用") != -1)
                    return -44;
                if (response.Info.IndexOf("过期") != -1)
                    return -45;
            }
            // -46 when the message says this doctor's appointments are full.
            if (response.Info != null && response.Info.IndexOf("该医生预约已满") != -1)
                return -46;
            try
            {
                if (response.result.Equals("success"))
                {
                    OrderInfo.Phone = param.UserPhone;
                    OrderInfo.Price = (float)response.Data.Amount;
                    OrderInfo.OldPrice = (float)response.Data.OldAmount;
                    // The discount is the difference of the two amounts, for example OldAmount 50
                    // and Amount 30 give 20.
                    OrderInfo.Preferential = OrderInfo.OldPrice - OrderInfo.Price;
                    // PayNum[1] is read for every successful order, free ones included, so a reply
                    // with fewer than two pay numbers throws and ends in -998.
                    OrderInfo.TransNoWeixin = response.Data.PayNum[1].ToString();
                    OrderInfo.TransSrc = response.Data.TransSrc;
                    OrderInfo.VDeviceNumber = "ZENLAVIA_WIN";
                    OrderInfo.DutyDate = date;
                    // types is how many payment URLs to request: 2 normally, 1 when Amount is 0 or
                    // less, in which case the single request uses PayWayCode "free".
                    int types = 2;
                    if (response.Data.Amount <= 0)
                    {
                        types = 1;
                    }
                    int types_num = 0;
                    // Both slots start as new responses, so a failed request still leaves a
                    // non-null object whose Url is checked later.
                    PayQrCodeResponse[] they = new PayQrCodeResponse[2]
                    {
                    new PayQrCodeResponse(),
                    new PayQrCodeResponse()
                    };
                    try
                    {
                        for (int i = 0; i < types; i++)
                        {
                            PayQrCodeParam payParam = new PayQrCodeParam();
                            // Each payment request carries the same amount, body, subject and
                            // TransSrc; only PayNum and PayWayCode change with the slot index.
                            payParam.Amount = response.Data.Amount.ToString();
                            payParam.Body = response.Data.Body;
                            payParam.PayNum = response.Data.PayNum[i];
                            if (types == 2)
                            {
                                payParam.PayWayCode = response.Data.PayWayCode[i];
                            }
                            else
                            {
                                payParam.PayWayCode = "free";
                            }
                            payParam.Subject = response.Data.Subject;
                            payParam.TransSrc = response.Data.TransSrc.ToString();
                            payParam.TransSrcType = response.Data.TransSrcType;

                            payParam.SC = "ZENLAVIA_WIN";
                            payParam.VDeviceNumber = "ZENLAVIA_WIN";
                            payParam.Mrthod = "payUrl";
                            payParam.Service = "payService";
                            PayQrCodeResponse payResponse = new PayQrCodeResponse();
                            try
                            {
                                // types_num counts successful requests. A failure in slot 1
                                // returns -5 only when slot 0 also failed, so one working payment
                                // URL is enough to continue.
                                PostHttpData(service_url, payParam, ref payResponse);
                                they[i] = payResponse;
                                types_num++;
                            }
                            catch (Exception e)
                            {
                                App.OSSLog.Error("获取太极ft预约咨询支付Url失败" + e.Message);
                                if (i == 1 && types_num < 1)
                                    return -5;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        App.OSSLog.Error("获得支付链接失败" + e.Message);
                        return -23;
                    }
                    // A free order returns 0 here without building any QR image.
                    if (types == 1)
                        return 0;
                    // -6 when neither request produced a URL.
                    if (they[0].Url == null && they[1].Url == null)
                    {
                        return -6;
                    }
                    // k follows the slot index: slot 0's URL becomes CodeUrlZhiFuBao at 180 by 180
                    // with one icon, and slot 1's becomes CodeUrl at 150 by 150 with the other. A
                    // slot without a URL is skipped, but k still advances.
                    int k = 0;
                    foreach (var t in they)
                    {
                        if (t.Url != null)
                        {
                            try
                            {
                                if (k == 1)
                                {
                                    Uri uri = new Uri(@"pack://application:,,,/Home/Image/wx_pay.png", UriKind.RelativeOrAbsolute);
                                    BitmapImage img_uri = new BitmapImage(uri);
                                    using (System.Drawing.Image bitmap = BitmapImage2Bitmap(img_uri))
                                    {
                                        OrderInfo.CodeUrl = QrcodeHelper.CreateIconQrcode(they[1].Url, bitmap, 150, 150);
                                    }
                                }
                                else
                                {
                                    Uri uri = new Uri(@"pack://application:,,,/BrameDex/Image/zhifubao1.png", UriKind.RelativeOrAbsolute);
                                    BitmapImage img_uri = new BitmapImage(uri);
                                    using (System.Drawing.Image bitmap = BitmapImage2Bitmap(img_uri))
                                    {
                                        OrderInfo.CodeUrlZhiFuBao = QrcodeHelper.CreateIconQrcode(they[0].Url, bitmap, 180, 180);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure loading either icon or building either QR image
                                // returns -22, even if the other slot already succeeded.
                                App.OSSLog.Error("获得二维码icon图片失败" + ex.Message);
                                return -22;
                            }

                        }
                        k++;
                    }
                    return 0;
                }
                else
                {
                    App.OSSLog.Error("response.result != 'success':" + response.Info);
                    return -7;
                }
            }
            catch (Exception e)
            {
                App.OSSLog.Error("获得支付链接失败" + e.Message);
                return -998;
            }
        }

        //检查支付状态
        public bool CheckPayStatus(string TransSrc, string DeviceNumber)
        {
            // Asks getPayRec for a record of TransSrc with status "S". The result is true only
            // when the call completes and result is "success", and false on an exception or any
            // other result.
            CheckPayParam param = new CheckPayParam();
            param.TransSrc = TransSrc;
            param.TransStatus = "S";
            param.SC = "ZENLAVIA_WIN";
            param.VDeviceNumber = "ZENLAVIA_WIN";
            param.Method = "getPayRec";
            param.Service = "appConsultService";
            CheckPayResponse response = new CheckPayResponse();

            try
            {
                PostHttpData(service_url, param, ref response);
            }
            catch (Exception e)
            {
                App.OSSLog.Error("检查药品支付失败," + e.Message);
                return false;
            }
            if (response != null && response.result == "success")
            {
                return true;
            }
            return false;
        }

        //查询手机号码用户安全信息
        public int CheckPhone1(string phone, ref CheckPhoneData userData)
        {
            // Looks up the account for phone with user type "1". Returns 0 with userData replaced,
            // -3 when success carries no userInfo, -2 for non-success and -1 when the call throws.
            CheckPhoneNumber checkPhoneParam = new CheckPhoneNumber();
            checkPhoneParam.LogonAcct = phone;
            checkPhoneParam.UserTypeId = "1";
            checkPhoneParam.SC = "ZENLAVIA_WIN";
            checkPhoneParam.VDeviceNumber = "ZENLAVIA_WIN";
            checkPhoneParam.Method = "checkUserOn";
            checkPhoneParam.Service = "userService";
            CheckPhoneResponse checkPhoneResponse = new CheckPhoneResponse();

            try
            {
                PostHttpData(service_url, checkPhoneParam, ref checkPhoneResponse);
            }
            catch (Exception e)
            {
                App.OSSLog.Error("预约咨询号码验证失败," + e.Message);
                return -1;
            }
            if (checkPhoneResponse != null && checkPhoneResponse.result == "success")
            {
                if (checkPhoneResponse.userInfo != null)
                {
                    userData = checkPhoneResponse.userInfo;
                    return 0;
                }
                return -3;
            }
            return -2;
        }

        /// <summary>
        ///     检查预约咨询状态
        /// </summary>
        public int CheckDutyStatus(string userId, string userPhone, string doctorId, ref List<DutyConsultItem> Items)
        {
            int ret = 998;
            DutyConsultResponse responset = new DutyConsultResponse();

            // Requests rows 0 to 20 of the user's consult records, with StaffId set only when
            // doctorId is non-empty.
            DutyConsultParam param = new DutyConsultParam();
            param.UserId = userId;
            if (!String.IsNullOrEmpty(doctorId))
            {
                param.StaffId = doctorId;
            }
            else
            {
                param.StaffId = null;
            }
            param.MaxRows = "20";
            param.MinRows = "0";
            param.UserPhone = userPhone;
            param.SC = "ZENLAVIA_WIN";
            param.VDeviceNumber = "ZENLAVIA_WIN";
            param.Method = "getConsultRecords";
            param.Service = "consultService";
            DutyConsultResponse dutyConsultResponse = new DutyConsultResponse();
            try
            {
                PostHttpData(service_url, param, ref dutyConsultResponse);
            }
            catch (Exception e)
            {
                App.OSSLog.Error("获取预约咨询记录失败:" + e.Message);
                return -1;
            }
            responset = dutyConsultResponse;
            // Checks run in order: -2 for no success, -4 for a missing list, -3 for an empty one
            // (logging the server's info text), and only then is Items replaced.
            if (dutyConsultResponse == null || dutyConsultResponse.result != "success")
            {
                return -2;
            }
            if (dutyConsultResponse.consultList == null)
            {
                return -4;
            }
            if (!(dutyConsultResponse.consultList.Count > 0))
            {
                if (dutyConsultResponse.info != null)
                    App.OSSLog.Error("获取预约咨询记录失败:" + dutyConsultResponse.info);
                else
                    App.OSSLog.Error("获取预约咨询记录失败:" + "+ dutyConsultResponse.info=null");
                return -3;
            }
            Items = dutyConsultResponse.consultList;
            return 0;
        }

        //获得医生信息
        public int GetDoctor(string doctorId, ref DoctorInfoResponse doctorInfoResponse)
        {
            // Has no try block, so network or decoding errors reach the caller. The result is 0
            // whenever nothing is thrown, and doctorInfoResponse is left as passed if the reply is
            // not a success.
            DoctorInfoParam docInfoParam = new DoctorInfoParam();
            docInfoParam.StaffId = doctorId;
            docInfoParam.Method = "getStaffDetail";
            docInfoParam.Service = "consultService";
            docInfoParam.SC = "ZENLAVIA_WIN";
            docInfoParam.VdeviceNumber = "ZENLAVIA_WIN";
            PostHttpData(service_url, docInfoParam, ref doctorInfoResponse);
            return 0;
        }
        //得到远程队列信息
        public int GetCallQueue(ConsultQueueUp param, ref ConsultQueueUpResponse response)
        {
            // -1 on an exception, -2 when the reply is missing or not a success, otherwise 0.
            try
            {
                PostHttpData(service_url, param, ref response);
            }
            catch (Exception e)
            {
                App.OSSLog.Error("得到排队信息失败," + e.Message);
                return -1;
            }
            if (response == null || response.result != "success")
            {
                return -2;
            }
            return 0;
        }

        //增加远程队列信息
        public int AddToQueue(CallQueue param, CallQueueResponse response)
        {
            try
            {
                PostHttpData(service_url, param, ref response);
            }
            catch (Exception e)
            {
                App.OSSLog.Error("预约咨询号码验证失败," + e.Message);
                return -1;
            }
            if (response == null || response.result != "success")
            {
                return -2;
            }
            return 0;
        }

        //咨询状态修改
        public int ConsultStatus(ConsultStatus consult, ref ConsultStatusResponse response)
        {
            try
            {
                // GetData1 does not catch, so exceptions become -1 here; 0 only means the call
                // completed, because the reply's result is not checked.
                GetData1(consult, ref response);
            }
            catch (Exception e)
            {
                App.OSSLog.Error("咨询状态修改失败," + e.Message);
                return -1;
            }
            return 0;
        }
        //获得处方信息
        public int GetPrescriptionInfo(GetPrescriptionInfo param, ref PrescriptionInfo response)
        {
            // The lower-case method and service fields select the server handler for this request.
            param.method = "getPrescriptsByConsult";
            param.service = "consultService";           
            return GetData(param, ref response);
        }
        //获得处方订单信息
        public int AddPrescriptionsOrder(AddPrescriptionOrder param, ref PrescriptionOrder response)
        {
            param.method = "addOrderPrescription";
            param.service = "consultService";
            param.SC = "ZENLAVIA_WIN";
            param.VDeviceNumber = "ZENLAVIA_WIN";

            return GetData(param, ref response);
        }
        //获得处方订单支付地址
        public int GetPrescriptionPayUrl(GetPrescriptionPayUrl param, ref PrescriptionPayUrl response)
        {
            param.method = "payUrl";
            param.service = "payService";
            return GetData(param, ref response);
        }
        //获得处方药物种类
        public int GetDrugType(ref DrugTypeResponse response)
        {
            DrugTypeParam param = new DrugTypeParam();
            param.method = "getDrugType";
            param.service = "consultService";
            return GetData(param, ref response);
        }
        //post获得数据
        public int GetData<T1, T2>(T1 param, ref T2 response)
        {
            // Returns -1 when sending or decoding throws and 0 otherwise. The reply's result is
            // not inspected, and a non-success envelope leaves response as passed.
            try
            {
                PostHttpData<T2>(service_url, param, ref response);
            }
            catch (Exception e)
            {
                App.OSSLog.Error("获取信息失败," + e.Message);
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Same path as GetData, but exceptions propagate to the caller.
        /// </summary>
        public void GetData1<T1, T2>(T1 param, ref T2 response)
        {
            PostHttpData<T2>(service_url, param, ref response);
        }

        /// <summary>
        /// Sends the request body {secret, param, keyId} and fills ResponseData from the decoded
        /// reply only when its result is "success". Exceptions from the network, JSON, base64 or
        /// decompression steps propagate to the caller.
        /// </summary>
        public void PostHttpData<T>(string url, object lp, ref T ResponseData, bool IsWriteLog=false)
        {
            //1 将数据序列化为json
            string jsonParam = JsonConvert.SerializeObject(lp);
            //2 对json进行压缩
            var compressBytes = GZipHelper.CompressBytes(System.Text.Encoding.UTF8.GetBytes(jsonParam));
            //3 对压缩数据Base64编码
            string requestParam = Convert.ToBase64String(compressBytes);
            //4.1 sign md5
            Dictionary<string, object> sourceMap = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonParam);
            // The signature is taken over the JSON re-read as a dictionary, so the signed pairs
            // are exactly the keys the serializer wrote, taken before compression.
            string signStr = this.CreateLinkString1(sourceMap);
            // A fixed prefix string goes in front of the sorted pair string; the 16-byte MD5 hash
            // then becomes a 24-character base64 string in secret.
            byte[] signMD5 =  EncryptWithMD5(System.Text.Encoding.UTF8.GetBytes("SIGN_SALT_PLACEHOLDER" +signStr));
            //4.2 sign base64 encode
            string sign = Convert.ToBase64String(signMD5);
            Dictionary<String, object> dict = new Dictionary<String, object>();
            dict.Add("secret", sign.Trim());
            dict.Add("param", requestParam.Trim());
            dict.Add("keyId", "test");
            string json = JsonConvert.SerializeObject(dict);
            if (IsWriteLog)
            {
                // Logs the readable request JSON, not the compressed and encoded body.
                PelveNo.Instance.WriteLog("太极接口 param json url=" + url + ",json=" + jsonParam + " ");
            }
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.ContentType = "application/x-www-form-urlencoded";
            req.Method = "POST";
            // ReadWriteTimeout limits stream reads and writes to 3000 ms; waiting for the response
            // itself falls under HttpWebRequest's separate Timeout.
            req.ReadWriteTimeout = 3000;
            byte[] params_json = System.Text.Encoding.UTF8.GetBytes(json);
            using (System.IO.Stream requestStream = req.GetRequestStream())
            {
                requestStream.Write(params_json, 0, params_json.Length);
                requestStream.Close();
            }
            //请求
            using (Stream streamResponse = req.GetResponse().GetResponseStream())
            {
                StreamReader reader = new StreamReader(streamResponse);
                string responseJson = reader.ReadToEnd();
                // The reply is an envelope whose data is the base64 text of the compressed JSON;
                // the anonymous type pulls out only result and data as strings.
                var temp = new { result = "", data = "" };
                temp = JsonConvert.DeserializeAnonymousType(responseJson, temp);
                // On any other result, ResponseData is not touched and nothing is thrown, so
                // callers see whatever their object held before.
                if (temp.result == "success")
                {
                    byte[] gzipBytes = Convert.FromBase64String(temp.data);
                    byte[] jsonBytes = GZipHelper.Decompress(gzipBytes);
                    var dataJson = System.Text.Encoding.UTF8.GetString(jsonBytes);
                    ResponseData = JsonConvert.DeserializeObject<T>(dataJson);
                } 
                else
                {
                    App.OSSLog.Error("TaiJiwebservice.PostHttpData 获取数据失败");
                }
            }
        }

        //排序
        private string CreateLinkString(Dictionary<String, object> map)
        {
            List<KeyValuePair<string, object>> list = map.ToList();
            list.Sort(delegate (KeyValuePair<string, object> k1, KeyValuePair<string, object> k2)
            {
                return string.Compare(k1.Key, k2.Key, StringComparison.Ordinal);
            });

            string pyram = "";
            //写入签名
            for (int i = 0; i < list.Count; i++)
            {
                var tem = list[i];
                string val = "";
                if (tem.Value.GetType() == typeof(string))
                {
                    val = tem.Value.ToString();
                }
                else if (tem.Value.GetType() == typeof(System.Windows.Documents.List))
                {
                    var s0 = JsonConvert.SerializeObject(tem.Value);
                    var temp = JsonConvert.DeserializeObject<List<object>>(s0);
                    val = temp.ToString();
                }
                else if (tem.Value.GetType() == typeof(Dictionary<string, object>))
                {
                    var s2 = JsonConvert.SerializeObject(tem.Value);
                    var temp = JsonConvert.DeserializeObject<Dictionary<string, object>>(s2);
                    val = temp.ToString();
                }
                else
                {
                    val = tem.Value.ToString();
                }
                if (i == list.Count - 1)
                {
                    pyram += tem.Key + "=" + tem.Value;
                }
                else
                {
                    pyram += tem.Key + "=" + tem.Value + "&";
                }
            }

            return pyram;
        }

        /// <summary>
        /// Builds the string that is signed: pairs sorted by key with ordinal comparison, written
        /// as key=value and joined with '&amp;', without a trailing '&amp;'. Ordinal order puts
        /// upper-case keys before lower-case ones, so the doctor-list request gives
        /// MAX_ROWS=100&amp;MIN_ROWS=0&amp;SC=...&amp;V_DEVICE_NUMBER=...&amp;method=getStaff&amp;service=consultService.
        /// </summary>
        private string CreateLinkString1(Dictionary<String, object> map)
        {
            List<KeyValuePair<string, object>> list = map.ToList();
            list.Sort(delegate (KeyValuePair<string, object> k1, KeyValuePair<string, object> k2)
            {
                return string.Compare(k1.Key, k2.Key, StringComparison.Ordinal);
            });

            string pyram = "";
            //写入签名
            for (int i = 0; i < list.Count; i++)
            {
                var tem = list[i];
                string val = "";
                // A null value is written as the literal key=null, so the pair still appears in
                // the signed string.
                if (tem.Value != null)
                {
                    if (tem.Value.GetType() == typeof(string))
                    {
                        val = tem.Value.ToString();
                    }
                    else if (tem.Value.GetType() == typeof(System.Windows.Documents.List))
                    {
                        var s0 = JsonConvert.SerializeObject(tem.Value);
                        var temp = JsonConvert.DeserializeObject<List<object>>(s0);
                        val = temp.ToString();
                    }
                    else if (tem.Value.GetType() == typeof(Dictionary<string, object>))
                    {
                        var s2 = JsonConvert.SerializeObject(tem.Value);
                        var temp = JsonConvert.DeserializeObject<Dictionary<string, object>>(s2);
                        val = temp.ToString();
                    }
                    else
                    {
                        // Values of any other type, such as numbers, use their ToString text.
                        val = tem.Value.ToString();
                    }
                    if (i == list.Count - 1)
                    {
                        pyram += tem.Key + "=" + val;
                    }
                    else
                    {
                        pyram += tem.Key + "=" + val + "&";
                    }
                }
                else
                {
                    if (i == list.Count - 1)
                    {
                        pyram += tem.Key + "=null";
                    }
                    else
                    {
                        pyram += tem.Key + "=null&";
                    }

                }
            }

            return pyram;
        }


        //加密md5
        private byte[] EncryptWithMD5(byte[] source)
        {
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            return md5.ComputeHash(source);
        }


        /// <summary>
        ///     BitmapImage to Bitmap (BitmapImage到Bitmap转换)
        /// </summary>
        public static System.Drawing.Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            // Round-trips through BMP bytes in memory. The final copy is made because a Bitmap
            // read from a stream needs that stream kept open; copying lets both the stream and
            // temp be disposed here. The caller owns and disposes the returned bitmap.
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                using (System.Drawing.Bitmap temp = new System.Drawing.Bitmap(outStream))
                {
                    return new System.Drawing.Bitmap(temp);
                }
            }
        }

        /// <summary>
        /// The caller owns the returned Bitmap, which keeps the file at filePath locked until it is
        /// disposed.
        /// </summary>
        public static System.Drawing.Bitmap GetImageStream(string filePath)
        {
            MemoryStream ms = new MemoryStream();
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(filePath);
            return bitmap;
        }
    }
}
