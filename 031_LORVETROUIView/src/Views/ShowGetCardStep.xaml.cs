/*
 * Shows a six-step image guide paged three items at a time, with a button that returns home.
 * ShowGetCardStep builds a single GetCardData in InitResource and binds it as the DataContext.
 * GetCardData keeps the full list in AllItems, and its Load, Prev and Next commands copy the
 * current page's slice into PageItems. The CurrentPage setter keeps the page within 1..TotalPage,
 * and TotalPage is derived from the item count when TotalItemCount is assigned.
 */
using SyreTia.Log;
using LORVETRO.UI.StepNode;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;


namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// ShowGetCardStep.xaml 的交互逻辑
    /// </summary>
    public partial class ShowGetCardStep : StepNodeBase
    {

        /// <summary>
        /// Created on the first InitResource and reused afterwards, so the items are added only
        /// once.
        /// </summary>
        GetCardData data;

        public ShowGetCardStep()
        {
            InitializeComponent();
        }

        public override void InitResource()
        {

            if (data == null)
            {

                data = new GetCardData();
                // Accepted because totalPage starts at 1.
                data.CurrentPage = 1;
                data.AllItems.Add(new GetCardStepItem { Index = 1, Titel = "点击“领取您的健康金”", Url = "pack://SiteOfOrigin:,,,/Image/MedicalInsurance/1@2x.png" });
                data.AllItems.Add(new GetCardStepItem { Index = 2, Titel = "微信授权", Url = "pack://SiteOfOrigin:,,,/Image/MedicalInsurance/2@2x.png" });
                data.AllItems.Add(new GetCardStepItem { Index = 3, Titel = "点击“去支付”", Url = "pack://SiteOfOrigin:,,,/Image/MedicalInsurance/3@2x.png" });
                data.AllItems.Add(new GetCardStepItem { Index = 4, Titel = "关联手机验证", Url = "pack://SiteOfOrigin:,,,/Image/MedicalInsurance/4@2x.png" });
                data.AllItems.Add(new GetCardStepItem { Index = 5, Titel = "设置密码", Url = "pack://SiteOfOrigin:,,,/Image/MedicalInsurance/5@2x.png" });
                data.AllItems.Add(new GetCardStepItem { Index = 6, Titel = "医保电子凭证", Url = "pack://SiteOfOrigin:,,,/Image/MedicalInsurance/6@2x.png" });

                // Must be assigned after the items are added. With six items and three per page,
                // this gives two pages.
                data.TotalItemCount = data.AllItems.Count;
            }
            // Rebinding the same instance on every InitResource keeps the current page across
            // visits.
            this.DataContext = data;


        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Leaves the guide through the base class's home request.
            OnGoHomeRequest();
        }
    }

    public class GetCardData : ObservableObject
    {

        /// <summary>
        /// Items per page. Changing it after TotalItemCount has been set does not recompute
        /// TotalPage.
        /// </summary>
        public int pageNumber = 3;
        private int currentPage = 1;
        private int totalPage = 1;

        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                // Values outside 1..totalPage are dropped without raising a notification.
                if (value > 0 && value <= totalPage)
                {
                    currentPage = value;
                    this.RaisePropertyChanged(() => CurrentPage);
                }
            }
        }
        public int TotalPage
        {
            get { return totalPage; }
            set
            {
                // Non-positive values are dropped, but the change notification is still raised.
                if (value > 0)
                {
                    totalPage = value;
                }
                this.RaisePropertyChanged(() => TotalPage);
            }
        }

        /// <summary>
        /// Write-only; computes the number of pages by rounding up. For example 7 items gives 7/3+1
        /// = 3 pages and 6 items gives 2. A count of 0 tries to set TotalPage to 0, which the
        /// setter rejects.
        /// </summary>
        public int TotalItemCount
        {
            set
            {
                if (value >= 0)
                {
                    if (value % pageNumber == 0)
                        TotalPage = value / pageNumber;
                    else
                        TotalPage = value / pageNumber + 1;
                }
            }
        }


        private ObservableCollection<GetCardStepItem> allItems;
        public ObservableCollection<GetCardStepItem> AllItems
        {
            get
            {
                // Created on first read, so items can be added without using the setter.
                if (allItems == null)
                {
                    allItems = new ObservableCollection<GetCardStepItem>();
                }

                return allItems;
            }
            set
            {
                // A null value keeps the existing collection but still raises the notification.
                if (value != null)
                {
                    allItems = value;
                }
                this.RaisePropertyChanged(() => AllItems);
            }
        }
        private ObservableCollection<GetCardStepItem> pageItems;
        public ObservableCollection<GetCardStepItem> PageItems
        {
            get
            {
                if (pageItems == null)
                {
                    pageItems = new ObservableCollection<GetCardStepItem>();
                }
                return pageItems;
            }

            set
            {
                if (value != null)
                {
                    pageItems = value;
                }
                this.RaisePropertyChanged(() => PageItems);
            }
        }
        /// <summary>
        /// These commands are assigned in the constructor and are meant for binding from the view.
        /// </summary>
        public RelayCommand PrevCommand
        {
            get;
            set;
        }
        public RelayCommand NextCommand
        {
            get;
            set;
        }
        public RelayCommand LoadCommand
        {
            get;
            set;
        }

        public GetCardData()
        {
            PrevCommand = new RelayCommand(OnClickPrevBtn);
            NextCommand = new RelayCommand(OnClickNextBtn);
            LoadCommand = new RelayCommand(OnLoad);
        }
        /// <summary>
        /// 点击导航向左箭头按钮处理
        /// </summary>

        public void OnClickPrevBtn()
        {
            // On page 1 the decrement tries 0, which the setter rejects, so the same page is
            // reloaded.
            if (CurrentPage > 0)
            {
                CurrentPage--;
                GetPageItem();
            }
            else
            {
                return;
            }

        }
        /// <summary>
        /// 点击导航向右箭头按钮处理
        /// </summary>

        public void OnClickNextBtn()
        {
            // On the last page the condition fails and nothing happens.
            if (CurrentPage < totalPage)
            {
                CurrentPage++;
                GetPageItem();
            }
            else
            {
                return;
            }
        }
        /// <summary>
        /// 窗体加载完毕后执行的方法
        /// </summary>
        public void OnLoad()
        {
            // Resets to page 1 on each load and fills PageItems for it.
            CurrentPage = 1;
            GetPageItem();
        }
        /// <summary>
        /// 根据当前的页码获得需要显示的数据
        /// </summary>
        private void GetPageItem()
        {
            try
            {

                // For example, page 2 skips three items and takes items 4 to 6.
                IEnumerable<GetCardStepItem> temp = AllItems.Skip((CurrentPage - 1) * pageNumber).Take(pageNumber);
                // Assigning a new collection raises PageItems' change notification, so the bound
                // list refreshes.
                this.PageItems = new ObservableCollection<GetCardStepItem>(temp);
            }
            catch (System.Exception ex)
            {
                // Errors are written to the console and PageItems keeps its previous contents.
                Console.WriteLine(ex.Message);
            }


        }
    }
    /// <summary>
    /// 分页的数据单位
    /// </summary>
    public class GetCardStepItem : ObservableObject
    {


        /// <summary>
        /// One guide entry. Each setter raises a change notification so bound text and images
        /// update.
        /// </summary>
        private int index;
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
                this.RaisePropertyChanged(() => Index);

            }
        }
        private string title;
        /// <summary>
        /// The Titel property is backed by the title field.
        /// </summary>
        public string Titel
        {
            get { return title; }
            set
            {
                title = value;
                this.RaisePropertyChanged(() => Titel);
            }
        }
        private string url;
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
                this.RaisePropertyChanged(() => Url);
            }
        }

    }
}
