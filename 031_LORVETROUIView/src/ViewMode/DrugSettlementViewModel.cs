/*
 * Backs the itemized settlement page. It receives the prescription's drugs through the default
 * Messenger under the "PrescriptionDrugs" token, registered in the constructor so drugs can arrive
 * before the page loads. On load it renders a Code 128 barcode image from the settlement number,
 * and on unload it resets all values.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using DradaRio.Prescription;
using SyreTia.Utility;

namespace LORVETRO.UI.View.ViewMode
{
	/// <summary>
	/// 明细结算页面VM
	/// </summary>
	public class DrugSettlementViewModel : ViewModelBase
	{
		public DrugSettlementViewModel()
		{
			LoadCommand = new RelayCommand(OnLoad);
			UnLoadCommand = new RelayCommand(OnUnload);
			Messenger.Default.Register<ObservableCollection<Drug>>(this, "PrescriptionDrugs", OnGetDrugs);
		}

		#region 属性

		#region 绑定属性


		private ObservableCollection<Drug> drugs;

		/// <summary>
		/// 药物列表
		/// </summary>
		public ObservableCollection<Drug> Drugs
		{
			get { return drugs; }
			set
			{
				drugs = value;
				RaisePropertyChanged(() => Drugs);
			}
		}


		private double totalCost;

		/// <summary>
		/// 总费用
		/// </summary>
		public double TotalCost
		{
			get { return totalCost; }
			// TotalCost, ClaimExpense, OtherExpense and BarcodeNumber raise no change
			// notification, so bindings see new values only when they read them again.
			set { totalCost = value; }
		}


		private double claimExpense;

		/// <summary>
		/// 报销药物费用
		/// </summary>
		public double ClaimExpense
		{
			get { return claimExpense; }
			set { claimExpense = value; }
		}


		private double otherExpense;

		/// <summary>
		/// 非报销药物费用
		/// </summary>
		public double OtherExpense
		{
			get { return otherExpense; }
			set { otherExpense = value; }
		}

		private string barcodeNumber;
		/// <summary>
		/// 医保结算编码
		/// </summary>
		public string BarcodeNumber
		{
			get { return barcodeNumber; }
			set { barcodeNumber = value; }
		}


		private ImageSource barCodeSource;

		/// <summary>
		/// 条码图片
		/// </summary>
		public ImageSource BarCodeSource
		{
			get { return barCodeSource; }
			set
			{
				barCodeSource = value;
				RaisePropertyChanged(() => BarCodeSource);
			}
		}

		#endregion

		#region 命令

		/// <summary>
		/// 界面加载命令
		/// </summary>
		public RelayCommand LoadCommand { get; private set; }

		/// <summary>
		/// 界面卸载命令
		/// </summary>
		public RelayCommand UnLoadCommand { get; private set; }

		#endregion

		#endregion

		#region Methods

		private void OnGetDrugs(ObservableCollection<Drug> prescriptionDrugs)
		{
			// Keeps the received collection instance itself, without copying it.
			this.Drugs = prescriptionDrugs;
		}


		private void OnLoad()
		{
			BarcodeNumber = "YB613421413434509";
			// The barcode image is 385 × 108 and encodes BarcodeNumber, so that number must be set
			// first.
			BarCodeSource = BarCodeHelper.CreateBarCode(BarcodeNumber, 385, 108, ZXing.BarcodeFormat.CODE_128);
		}

		private void OnUnload()
		{
			// Empties the held collection object itself rather than replacing it, and does nothing
			// if no drugs were received.
			this.Drugs?.Clear();
			TotalCost = 0;
			ClaimExpense = 0;
			OtherExpense = 0;
			BarcodeNumber = "";
			BarCodeSource = null;
		}

		private int GetTotalCost()
		{
			var result = 0;
			if (this.Drugs != null)
			{
				foreach (var drug in this.Drugs)
				{
				}
			}

			return result;
		}

		#endregion
	}
}
