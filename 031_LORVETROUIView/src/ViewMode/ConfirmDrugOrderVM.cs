/*
 * Shows and submits a DTP drug order built from the current prescription. On load it reads
 * function config from APPMWebService into the shared RequestCachData singleton, filters the drug
 * list to the prescription's drugs, asks the DTP service for a delivery mode and recomputes the
 * total. Submit checks the phone numbers and the delivery mode, sends an addOrder request and
 * reports the outcome through Messenger tokens. The view model shares state with other code
 * through the RequestCachData, PrescriptionData and DTPBusinessDmn singletons, and several
 * properties read from them directly.
 */
using DradaRio.Business;
using DradaRio.Prescription;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.DTP.Entries.RequestEntry;
using LORVETRO.Trade.DTP.Entries.ResponeEntry;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using LORVETRO.UI.View.Mode;
using LORVETRO.Trade;
using SyreTia.Utility;

namespace LORVETRO.UI.View.ViewMode
{
	/// <summary>
	/// 确认订单VM
	/// </summary>
	public class ConfirmDrugOrderVM : ViewModelBase
	{

		public ConfirmDrugOrderVM()
		{
		}

		#region 门店名称
		public string ChainName
		{
			get
			{
				// An empty or null chain name is logged and shown as "", never as null.
				if (string.IsNullOrEmpty(RequestCachData.Instance.chainName))
				{
					SyreTia.Log.PelveNo.Instance.WriteLog("获取药店连锁名失败");
					return "";
				}
				return RequestCachData.Instance.chainName;
			}
			set
			{
				// The setter writes to the shared cache, so other readers of RequestCachData see
				// the new name as well.
				RequestCachData.Instance.chainName = value;
				RaisePropertyChanged(() => ChainName);
			}
		}

		/// <summary>
		/// 门店名称
		/// </summary>
		public string DrugStoreName => RequestCachData.Instance.storeName;
		#endregion

		#region 订单日期
		private DateTime dateTime = DateTime.Now;

		/// <summary>
		/// 订单日期
		/// </summary>
		public DateTime DateTime
		{
			get { return dateTime; }
			set
			{
				dateTime = value;
				RaisePropertyChanged(() => DateTime);
			}
		}
		#endregion

		#region 处方编码
		/// <summary>
		/// 处方编码
		/// </summary>
		public string SerialNumber => PrescriptionData.Instance.TaskId;
		#endregion

		#region 患者姓名
		/// <summary>
		/// 患者姓名
		/// </summary>
		public string PatientName => PrescriptionData.Instance.PatientName;
		#endregion

		#region 联系手机号
		private string patientPhone;
		/// <summary>
		/// 联系手机号
		/// </summary>
		public string PatientPhone
		{
			get { return patientPhone; }
			set
			{
				patientPhone = value;
				RaisePropertyChanged(() => PatientPhone);
			}
		}
		#endregion

		#region 药剂师姓名
		/// <summary>
		/// 药剂师姓名
		/// </summary>
		public string PharmacistName => PrescriptionData.Instance.Pharmacist;
		#endregion

		#region 药店报单人手机号
		private string drugStorePhone;
		/// <summary>
		/// 药店报单人手机号
		/// </summary>
		public string DrugStorePhone
		{
			get { return drugStorePhone; }
			set
			{
				drugStorePhone = value;
				RaisePropertyChanged(() => DrugStorePhone);
			}
		}
		#endregion

		#region 配送方式
		/// <summary>
		/// 配送方式
		/// </summary>
		public DeliveryMode DeliveryType
		{
			// The delivery mode is stored in the DTPBusinessDmn singleton. Setting it recomputes
			// TotalPrice, because the dispatch fee is part of the total.
			get { return DTPBusinessDmn.Instance.DeliveryType; }
			set
			{
				DTPBusinessDmn.Instance.DeliveryType = value;
				GetTotalPrice();
				RaisePropertyChanged(() => DeliveryType);
			}
		}
		#endregion

		#region 总费用

		private double totalPrice;
		/// <summary>
		///总费用
		/// </summary>
		public double TotalPrice
		{
			get { return totalPrice; }
			set
			{
				totalPrice = value;
				RaisePropertyChanged(() => TotalPrice);
			}
		}
		#endregion

		#region 药品信息
		private ObservableCollection<ConfirmDrugItem> drugs;
		/// <summary>
		/// 药品信息
		/// </summary>
		public ObservableCollection<ConfirmDrugItem> Drugs
		{
			get { return drugs; }
			set
			{
				drugs = value;
				GetTotalPrice();
				RaisePropertyChanged(() => Drugs);
			}
		}
		#endregion
		#region 命令

		#region 确定
		private RelayCommand submitCommand;
		/// <summary>
		/// 确定
		/// </summary>
		public RelayCommand SubmitCommand
		{
			get { return submitCommand ?? (submitCommand = new RelayCommand(() => { SubmitOrder(); })); }
		}
		#endregion

		#region 取消
		private RelayCommand cancleCommand;
		/// <summary>
		/// 取消
		/// </summary>
		public RelayCommand CancleCommand
		{
			get { return cancleCommand ?? (cancleCommand = new RelayCommand(() => { })); }
		}
		#endregion


		#region 界面Load
		private RelayCommand loadCommand;
		/// <summary>
		/// 界面Load
		/// </summary>
		public RelayCommand LoadCommand
		{
			get
			{
				return loadCommand ?? (loadCommand = new RelayCommand(() =>
				{
					load();
				}));
			}
		}
		#endregion

		#region 界面UnLoad

		private RelayCommand unloadCommand;
		/// <summary>
		/// 界面UnLoad
		/// </summary>
		public RelayCommand UnloadCommand
		{
			get
			{
				return unloadCommand ?? (unloadCommand = new RelayCommand(() =>
				{

				}));
			}
		}
		#endregion

		#region 获取配送方式
		private RelayCommand getDeliveryTypeCommand;
		/// <summary>
		/// 获取配送方式
		/// </summary>
		public RelayCommand GetDeliveryTypeCommand
		{
			get
			{
				return getDeliveryTypeCommand ?? (getDeliveryTypeCommand = new RelayCommand(() =>
				{
					GetDeliveryType();
				}));
			}
		}
		#endregion
		#endregion

		#region Methods

		/// <summary>
		/// 清除Data的静态数据，释放对象。
		/// </summary>
		private void DataClear()
		{
		}

		/// <summary>
		/// 计算总价
		/// </summary>
		private void GetTotalPrice()
		{
			// Total = sum of Price × PurchaseQuantity plus the dispatch fee. For example, 12.5 × 2
			// + 8 × 1 with a fee of 10 gives 43.
			var totalPrice = 0.0;
			if (Drugs != null && Drugs.Count > 0)
			{
				foreach (var item in Drugs)
				{
					totalPrice += (item.Price * item.PurchaseQuantity);
				}
			}
			if (DeliveryType != null)
			{
				totalPrice += DeliveryType.dispatchPrice;
			}
			// Assigned through the property so that bindings are notified.
			TotalPrice = totalPrice;
		}


		/// <summary>
		/// 提交订单
		/// </summary>
		private void SubmitOrder()
		{
			//提交订单
			var tradeService = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as LORVETRO.Trade.Interface.ITradeInterface;
			// The checks run in a fixed order: patient phone, store phone, delivery mode. The
			// first one that fails sends its message on "dtpAddOrderFailed" and stops the submit.
			if (string.IsNullOrEmpty(PatientPhone))
			{
				Messenger.Default.Send("请填写联系手机号", "dtpAddOrderFailed");
				return;
			}
			if (string.IsNullOrEmpty(DrugStorePhone))
			{
				Messenger.Default.Send("请填写药店报单员手机号", "dtpAddOrderFailed");
				return;
			}

			if (DeliveryType == null)
			{
				Messenger.Default.Send("请选择配送方式", "dtpAddOrderFailed");
				return;
			}

			var req = new addOrderReq()
			{
				region = GetRegion(RequestCachData.Instance?.storeAddress),
				mobile = DrugStorePhone,
				linkWay = PatientPhone,
				userName = PatientName,
				dispathId = DeliveryType.dispatchid,
				dispatchName = DeliveryType.dispatchname,
				dispathPrice = DeliveryType.dispatchPrice,
				chainId = RequestCachData.Instance.chainId,
				storeId = RequestCachData.Instance.storeID,
				busiId = SerialNumber,
				drugs = GetDrugs()
			};
			var respone = new addOrderRsp();
			try
			{
				// ExcTrade fills the response by ref. A resultCode of 0 is success. Otherwise the
				// server's msg is used, or a generic text when msg is empty. If the response is
				// null, no message is sent at all.
				tradeService.ExcTrade("DTPTransferService", "addOrder", req, ref respone);
				if (respone != null)
				{
					if (respone.resultCode == 0)
					{
						Messenger.Default.Send(respone.result, "dtpAddOrderSusscess");
					}
					else if (!string.IsNullOrEmpty(respone?.msg))
					{
						Messenger.Default.Send(respone.msg, "dtpAddOrderFailed");
					}
					else
					{
						Messenger.Default.Send("提交订单失败", "dtpAddOrderFailed");
					}
				}
			}
			catch (Exception ex)
			{
				SyreTia.Log.PelveNo.Instance.WriteLog("DTP,提交订单失败", ex);
				Messenger.Default.Send("提交订单失败！", "dtpAddOrderFailed");
			}
		}


		/// <summary>
		///  获取订单药品列表
		/// </summary>
		/// <returns></returns>
		private List<model> GetDrugs()
		{
			// Maps each displayed drug to one order line. The market price is sent as text.
			var models = new List<model>();
			foreach (var item in Drugs)
			{
				var model = new model();
				model.goodsId = item.Id;
				model.firm = item.FactoryName;
				model.goodsNum = item.PurchaseQuantity;
				model.optionId = item.SpecificationID;
				model.spec = item.Specification;
				model.productPrice = item.Price;
				model.title = item.DrugName;
				model.marketprice = item.Marketprice.ToString();
				models.Add(model);
			}
			return models;
		}

		/// <summary>
		/// 界面load处理
		/// </summary>
		private void load()
		{
			// Must run first, because it refreshes chainName and storeAddress, which ChainName and
			// GetRegion read.
			GetConfig();
			ChainName = RequestCachData.Instance.chainName;
			var drugs = PrescriptionData.Instance.Drugs;

			ObservableCollection<ConfirmDrugItem> listDrugs = new ObservableCollection<ConfirmDrugItem>();
			// Filters the existing Drugs collection rather than building new items. Only items
			// whose Id string equals a prescription DrugId are kept, and each takes that entry's
			// DrugNum as its quantity. If either list is null or empty, Drugs becomes an empty
			// collection. An item that matches two prescription entries is added twice.
			if (drugs != null && drugs.Count > 0 && this.Drugs != null && this.Drugs.Count > 0)
			{
				foreach (var drug in drugs)
				{
					foreach (var item in this.Drugs)
					{
						if (item.Id.Equals(drug.DrugId.ToString()))
						{
							item.PurchaseQuantity = Convert.ToInt32(drug.DrugNum);
							listDrugs.Add(item);
						}
					}
				}
			}
			// Assigning Drugs recomputes the total before the delivery request, which then uses
			// this filtered list.
			Drugs = listDrugs;
			GetDeliveryType();

			// These properties read the PrescriptionData singleton, so they are refreshed here by
			// hand.
			RaisePropertyChanged(() => PatientName);
			RaisePropertyChanged(() => SerialNumber);
			RaisePropertyChanged(() => PharmacistName);
		}



		/// <summary>
		/// 获取配送方式
		/// </summary>
		private void GetDeliveryType()
		{
			try
			{
				var tradeService = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as LORVETRO.Trade.Interface.ITradeInterface;
				var req = new pre_sel_clerkReq();
				var products = new List<Product>();
				foreach (var item in this.Drugs)
				{
					var product = new Product();
					// Drug and specification ids must parse as int. A value that does not parse
					// ends in the catch block with a generic failure message.
					product.goodsId = int.Parse(item.Id);
					product.optionId = int.Parse(item.SpecificationID);
					product.goodsNum = item.PurchaseQuantity;
					products.Add(product);
				}
				req.productList = products;
				req.region = GetRegion(RequestCachData.Instance?.storeAddress);
				var rsp = new pre_sel_clerkRsp();
				tradeService.ExcTrade("DTPService", "pre_sel_clerk", req, ref rsp);
				if (rsp != null)
				{
					// Code "200" with data sets DeliveryType, which also recomputes the total.
					// "200" without data falls through to the last branch and forwards the server
					// msg. "301" and "304" get fixed user messages.
					if (rsp?.code == "200" && rsp.data != null)
					{
						DeliveryType = rsp?.data;
						Messenger.Default.Send(rsp?.msg, "DTPsel_clerkSuccess");
					}
					else if (rsp?.code == "301")
					{
						Messenger.Default.Send("收货地址信息不全，请联系设备维护人员", "DTPsel_clerkFaild");
						SyreTia.Log.PelveNo.Instance.WriteLog("ConfirmDrugOrderVM.cs GetDeliveryType rsp?.msg=" + rsp?.msg);
					}
					else if (rsp?.code == "304")
					{
						Messenger.Default.Send("该地区不支持冷链配送,无法配送药品", "DTPsel_clerkFaild");
						SyreTia.Log.PelveNo.Instance.WriteLog("ConfirmDrugOrderVM.cs GetDeliveryType rsp?.msg=" + rsp?.msg);
					}
					else
					{
						Messenger.Default.Send(rsp?.msg, "DTPsel_clerkFaild");
						SyreTia.Log.PelveNo.Instance.WriteLog("ConfirmDrugOrderVM.cs GetDeliveryType rsp?.msg=" + rsp?.msg);
					}
				}
				else
				{
					Messenger.Default.Send("获取配送方式失败", "DTPsel_clerkFaild");
					SyreTia.Log.PelveNo.Instance.WriteLog("ConfirmDrugOrderVM.cs GetDeliveryType rsp == null");
				}
			}
			catch (Exception ex)
			{
				SyreTia.Log.PelveNo.Instance.WriteLog("DTP,获取药品详情失败", ex);
				Messenger.Default.Send("获取配送方式失败", "DTPsel_clerkFaild");
			}
		}

		/// <summary>
		/// 获取功能配置
		/// </summary>
		/// <returns></returns>
		private int GetFunctionConfig(ref List<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.KeyValue> configInfo)
		{
			var tradeService = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as LORVETRO.Trade.Interface.ITradeInterface;
			var req = new GetConfigReq()
			{
				tokenId = RequestCachData.Instance.tokenId,
				ver__ = RequestCachData.Instance.version,
				flavor__ = RequestCachData.Instance.flavor,
				macId__ = RequestCachData.Instance.MacId,
				os__ = RequestCachData.Instance.OS
			};
			// The result object is filled by ref. Its resultCode is returned as an int, and -1 is
			// returned when an exception is caught.
			var result = new LORVETRO.Trade.Imp.Result<List<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.KeyValue>>();

			try
			{
				tradeService.ExcTrade("APPMWebService", "GetFunctionConfig", req, ref result);
				if (result != null)
				{
					// configInfo is replaced only when a result came back, so the caller's list
					// stays null otherwise.
					configInfo = result.result;
				}
				return Convert.ToInt32(result.resultCode);
			}
			catch (Exception ex)
			{
				SyreTia.Log.PelveNo.Instance.WriteLog(ex.Message);
				return -1;
			}

		}


		/// <summary>
		/// 获取本地配置
		/// </summary>
		private void GetConfig()
		{
			//获取APPM配置文件
			List<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.KeyValue> configs = null;
			try
			{
				// The return code is ignored; only the returned list is used.
				GetFunctionConfig(ref configs);
				//设备配送地址和药店连锁

				if (configs != null)
				{
					foreach (var item in configs)
					{
						// Only the "chain" and "storeAddress" keys are copied into the cache. A
						// key that appears again overwrites the earlier value.
						if (item.key == "chain")
						{
							RequestCachData.Instance.chainName = item.strValue;
						}
						else if (item.key == "storeAddress")
						{
							RequestCachData.Instance.storeAddress = item.strValue;
						}
					}
				}
			}
			catch (Exception ex)
			{
				SyreTia.Log.PelveNo.Instance.WriteLog(ex.Message);
			}
		}


		/// <summary>
		/// 替换region
		/// </summary>
		private Region GetRegion(string str)
		{
			var region = new Region();
			if (!string.IsNullOrEmpty(str))
			{
				// Double quotes are removed and the text trimmed before extraction. The first
				// three parts become province, city and county, while address keeps the original,
				// unstripped string. For null or empty input the Region is returned with no fields
				// set.
				var collection = SyreTia.Utility.AddressExtraction.GetAddressFromString(str.Replace("\"", "").Trim());
				if (collection != null)
				{
					region.province = collection[0];
					region.city = collection[1];
					region.county = collection[2];
					region.address = str;
				}
			}
			return region;
		}
		#endregion
	}
}
