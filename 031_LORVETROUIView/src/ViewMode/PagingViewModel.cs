/*
 * Holds paging state for a list view: current page, total pages and page size. Setting
 * TotalItemNumber derives TotalPage from pageSize and returns to page 1. The home, previous and
 * next commands move CurrentPage within 1..TotalPage. pageSize must be set before TotalItemNumber,
 * or the page count is not recomputed.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace LORVETRO.UI.View.ViewMode
{
	/// <summary>
	/// 界面显示捆绑VM
	/// </summary>
	public class PagingViewModel : ViewModelBase
	{
		public PagingViewModel()
		{
			#region 命令
			//分页 首页
			HomeCommand = new RelayCommand(() =>
			{
				OnClickHomeBtn();
			});
			//分页 上一页
			PrevCommand = new RelayCommand(() =>
			{
				OnClickPrevBtn();
			});
			//分页 下一页
			NextCommand = new RelayCommand(() =>
			{
				OnClickNextBtn();
			});
			RefreshCommand = new RelayCommand(() =>
			{
				OnClickRefreshBtn();

			});
			#endregion
		}

		#region 命令
		public RelayCommand HomeCommand { get; set; }
		public RelayCommand PrevCommand { get; set; }
		public RelayCommand NextCommand { get; set; }
		public RelayCommand RefreshCommand { get; set; }

		/// <summary>
		/// 当前页，从1开始
		/// </summary>
		private int currentPage = 1;
		public int CurrentPage
		{
			get { return currentPage; }
			set
			{
				currentPage = value;
				RaisePropertyChanged(() => CurrentPage);
			}
		}

		/// <summary>
		/// 总页数
		/// </summary>
		private int totalPage = 1;
		public int TotalPage
		{
			get { return totalPage; }
			set
			{
				totalPage = value;
				RaisePropertyChanged(() => TotalPage);
			}
		}
		/// <summary>
		/// Items per page. While it is 0, setting TotalItemNumber leaves TotalPage and CurrentPage
		/// unchanged.
		/// </summary>
		public int pageSize;
		/// <summary>
		/// 总数据量
		/// </summary>
		private int totalItemNumber;
		public int TotalItemNumber
		{
			get
			{
				return totalItemNumber;
			}
			set
			{
				totalItemNumber = value;
				if (this.pageSize != 0)
				{
					//设置页数
					int m = 0;

					// Rounds up to whole pages. For example, 25 items with pageSize 10 gives 25 /
					// 10 + 1 = 3 pages, and 20 items gives exactly 2.
					if (totalItemNumber % pageSize == 0)
					{
						m = totalItemNumber / pageSize;
					}
					else
					{
						m = totalItemNumber / pageSize + 1;
					}
					// An empty list still shows one page, so 0 items gives TotalPage 1.
					if (m == 0)
						m = 1;
					TotalPage = m;
					CurrentPage = 1;
				}
				RaisePropertyChanged(() => TotalItemNumber);
			}
		}

		/// <summary>
		/// 首页
		/// </summary>
		public void OnClickHomeBtn()
		{
			CurrentPage = 1;
		}

		/// <summary>
		/// 上一页
		/// </summary>
		public void OnClickPrevBtn()
		{
			// Stops at page 1, so CurrentPage never drops below 1 through this command.
			if (CurrentPage <= 1)
			{
				return;
			}
			CurrentPage = CurrentPage - 1;

		}

		/// <summary>
		/// 下一页
		/// </summary>
		public void OnClickNextBtn()
		{
			// Compares against the backing field. Paging stops at the last page computed from
			// TotalItemNumber.
			if (CurrentPage >= totalPage) return;
			CurrentPage = CurrentPage + 1;

		}

		/// <summary>
		///刷新
		/// </summary>
		public void OnClickRefreshBtn()
		{
		}

		#endregion

	}
}
