namespace LORVETRO.Trade.YiBaoService.Entries
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    //响应体(JSON）：
    //{
    //    "resultCode": 100, // 100-成功，其他-服务错误码
    //    "message": "请求成功",  //请求描述
    //    "result": { //查询结果
    //        "fixmedinsCode": "",//固定医疗机构医药机构代码
    //        "doctors": [  //医师数据
    //            {
    //                "account": "",//医师账号
    //                "status": 1,//状态  1:正常(可用)，0:禁用，2：审核中
    //                "queue": "0",//排队人数
    //                "weight": "3",//权重
    //                "groupWeight": "1",//组权重
    //                "regNo": "",//注册编号
    //                "profession": "执业助理医师",//专业类别
    //                "deptName": "内科",//科室名称
    //                "level": "一级",//处方级别
    //                "sex": "男",//性别(男/女)
    //                "profile": "医师简介",//医师简介
    //                "identityCard": "",//身份证号
    //                "avatar":"",//头像路径（完整路径，直接展示或下载）
    //                "type": "1",//医师类型
    //                "drSignPic": "",//医师电子签名图片路径（完整路径，直接展示或下载）
    //                "pause": "0",//暂停接诊  0:未暂停  1：已暂停
    //                "insuranceCode": "",//保险编号
    //                "certNo": "",//执业证号
    //                "regPic": "",//护照证件照地址
    //                "title": 1,//职称
    //                "titleName": "医师",//职称-中文
    //                "name": "",//医师姓名
    //                "certPic": "",//执业证证件照地址
    //                "jobType": "1",//医师类别
    //                "hospitalId": 100 //机构ID
    //}
    //],
    //"baseDoctors": [
    //                "账号"
    //]
    //}
    //}

    [DataContract]
    public class GetYibaoHospitalDoctorsData<Doctor>
    {
        /// <summary>
        /// 固定医疗机构医药机构代码
        /// </summary>
        [DataMember(Name = "fixmedinsCode")]
        public string fixmedinsCode { get; set; }

        /// <summary>
        /// 医师数据
        /// </summary>
        [DataMember(Name = "doctors")]
        public List<Doctor> doctors { get; set; }

        [DataMember(Name = "baseDoctors")]
        public List<string> baseDoctors { get; set; }
    }
}
