/*
 * Hosts a user control whose data context copies patient details, already fetched by the shared
 * DravoVelRemoteBusinessDmn singleton, into bindable properties. Each setter raises
 * PropertyChanged, so bound views refresh as Search fills them in. SearchCmd, built in the
 * constructor, runs Search.
 */
using SyreTia.Log;
using DradaRio.Business;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.View.Views.DravoVelRemoteConsult
{
    public partial class DravoVelHome : UserControl
    {
        public DravoVelHome()
        {
            InitializeComponent();
        }
    }

    public class DravoVelHomeDataContext : ObservableObject
    {
        #region 属性
        private string cardNo;//*	string	卡号或人员编码（见注释1）
        private string code;//响应码	string	见5.4说明
        private string msg;//提示信息	string	成功或异常信息
        private string name;//姓名	string	
        private string sex;//性别	string	1:男  2:女  0:未知 9:转换失败
        private string birthday;//出生日期	string	格式:yyyyMMdd
        private string height;//身高	string	格式：X.XX（米）
        private string weight;//体重	string	单位：Kg
        #endregion

        #region get; set;
        public string CardNo { get => cardNo; set { cardNo = value; RaisePropertyChanged(() => CardNo); } }
        public string Code { get => code; set { code = value; RaisePropertyChanged(() => Code); } }
        public string Msg { get => msg; set { msg = value; RaisePropertyChanged(() => Msg); } }
        public string Name { get => name; set { name = value; RaisePropertyChanged(() => Name); } }
        public string Sex { get => sex; set { sex = value; RaisePropertyChanged(() => Sex); } }
        public string Birthday { get => birthday; set { birthday = value; RaisePropertyChanged(() => Birthday); } }
        public string Height { get => height; set { height = value; RaisePropertyChanged(() => Height); } }
        public string Weight { get => weight; set { weight = value; RaisePropertyChanged(() => Weight); } }
        /// <summary>
        /// 已查到用户信息（为 true 时隐藏填写提示）
        /// </summary>
        public bool IsShowSearchTipImageCmd { get => isShowSearchTipImageCmd; set { isShowSearchTipImageCmd = value; RaisePropertyChanged(() => IsShowSearchTipImageCmd); } }
        /// <summary>
        /// Backing field for IsShowSearchTipImageCmd, written only through the property so that the
        /// change notification fires.
        /// </summary>
        private bool isShowSearchTipImageCmd;

        public RelayCommand SearchCmd { get; private set; }
        #endregion

        public DravoVelHomeDataContext()
        {
            // The command has no CanExecute, so it can always run; each run copies the singleton's
            // current values again.
            SearchCmd = new RelayCommand(Search);
        }
        /// <summary>
        /// 显示启动时按卡号与单位编码查到的用户信息
        /// </summary>
        public void Search()
        {
            DravoVelRemoteBusinessDmn dmn = DravoVelRemoteBusinessDmn.Instance;
            CardNo = dmn.CardNo;
            // The flag takes the success result before the check, so the tip binding also reflects
            // a failed lookup.
            IsShowSearchTipImageCmd = dmn.IsGetUserInfoSuccess;
            if (!dmn.IsGetUserInfoSuccess)
            {
                // On failure only the card number, flag and message change. Name, sex, birthday,
                // height and weight keep any values from an earlier successful search.
                Msg = "获取用户信息失败";
                return;
            }
            // Reached only after a successful lookup. Values are copied as-is, with no check of
            // the formats described on the fields.
            Name = dmn.Name;
            Sex = dmn.Sex;
            Birthday = dmn.BirthDay;
            // Height and weight are turned into text with ToString before they are shown.
            Height = dmn.Height.ToString();
            Weight = dmn.Weight.ToString();
        }
    }
}
