/*
 * Shows a consultation's prescription page in an embedded browser and lets the user switch between
 * it and a registration record, or go on to a purchase window. A SearchPicRsp arrives over the
 * MvvmLight messenger on the "ShowPrescription" token and is stored under a lock. If the window is
 * already loaded it is shown at once; otherwise Window_Loaded shows it, so the message may arrive
 * before or after loading. The registration is removed in OnClosed. The file also holds the value
 * converters that the view binds row indexes, flags, sex codes, ages and optional objects through.
 */
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;

namespace LORVETRO.UI.View.Views.ChronicDiseasesReDiagnosis
{
	/// <summary>
	/// ConsultDetails.xaml 的交互逻辑
	/// </summary>
	public partial class ConsultDetails : Window
	{
		/// <summary>
		/// Static, so one lock is shared by every ConsultDetails instance. Monitor locks are
		/// re-entrant, so code that already holds it, such as the messenger handler, can still go
		/// through the locked property accessors.
		/// </summary>
		private static object SyncRoot = new object();

		private SearchPicRsp PrescriptionRsp;
		public SearchPicRsp prescriptionRsp
		{
			get
			{
				lock (SyncRoot)
				{
					return PrescriptionRsp;
				}
			}
			set
			{
				lock (SyncRoot)
				{
					PrescriptionRsp = value;
				}
			}
		}


		public ConsultDetails()
		{
			InitializeComponent();
			// The handler runs on whatever thread sends the message. If the window isn't loaded
			// yet, the response is only stored, and Window_Loaded displays it later.
			Messenger.Default.Register<SearchPicRsp>(this, "ShowPrescription", (preRsp) =>
			 {
				 lock (SyncRoot)
				 {
					 prescriptionRsp = preRsp;
					 if (!string.IsNullOrEmpty(prescriptionRsp?.url) && IsLoaded)
					 {
						 ShowPrescription();
					 }
				 }
			 });

		}

        private bool IsFirst = true;
		private void RadioButton_Checked(object sender, RoutedEventArgs e)
		{
            if (this.IsLoaded)
            {
                // The forms host is shrunk to zero size instead of being hidden. The second
                // handler gives it the prescription area's width and height again.
                prescription.Visibility = Visibility.Hidden;
                windowsFormsHost.Width = 0;
                windowsFormsHost.Height = 0;
                RegistrationRecord.Visibility = Visibility.Visible;
            }
		}

		private void RadioButton_Checked_1(object sender, RoutedEventArgs e)
		{
            if (this.IsLoaded)
            {
                RegistrationRecord.Visibility = Visibility.Hidden;
                prescription.Visibility = Visibility.Visible;
                windowsFormsHost.Width = prescription.Width;
                windowsFormsHost.Height = prescription.Height;
            }
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
                lock (SyncRoot)
                {
                    if (!string.IsNullOrEmpty(prescriptionRsp?.url))
                    {
                        ShowPrescription();
                    }
                }
			}
			catch (Exception ex)
			{
				PelveNo.Instance.WriteLog(ex, PelveNoTypeEnum.Medical);
			}
		}

		/// <summary>
		/// Hides Window.Show with new, so the default owner is applied only when Show is called
		/// through a ConsultDetails reference. An owner set beforehand is kept.
		/// </summary>
		public new void Show()
		{
			Owner = Owner ?? Application.Current.MainWindow;
			base.Show();
		}

		RegisterForPurchase buyWindow;
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// An earlier purchase window is closed only if it is still the active window. The new
			// one gets the response that is current at click time, and then this window closes.
			if (buyWindow != null && buyWindow.IsActive)
			{
				buyWindow.Close();
			}
			buyWindow = new RegisterForPurchase(prescriptionRsp);
			buyWindow.Show();

			Close();
		}

		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void ShowPrescription()
		{
			try
			{
				if (!string.IsNullOrEmpty(prescriptionRsp?.url))
				{
					string strBaseDir = AppDirectory.GetBaseDir(true);
					string state = "";
					//status 默认为-1，0为没有审核，1为审核通过，2不通过，
					if (prescriptionRsp.status == 0)
					{
						// Statuses 0, 100 and 200 each send a text on the ShowModalErrorPrompt
						// token. None of them returns early, so the url is still opened below for
						// every status.
						Messenger.Default.Send("处方未审核!", "ShowModalErrorPrompt");
                        state = null;
                    }
					else if (prescriptionRsp.status == 1)
					{
						state = strBaseDir + "Image//PrescriptionStatus//Pass.png";
					}
					else if (prescriptionRsp.status == 2)
					{
						state = strBaseDir + "Image//PrescriptionStatus//NotPass.png";
					}
					else if (prescriptionRsp.status == 100)
					{
						Messenger.Default.Send("处方无症状描述、或年龄超出限制!", "ShowModalErrorPrompt");
                        state = null;
                    }
					else if (prescriptionRsp.status == 200)
					{
						Messenger.Default.Send("处方没有推荐药品!", "ShowModalErrorPrompt");
                        state = null;
                    }
                    if (string.IsNullOrEmpty(state) || !File.Exists(state))
                    {
                        state = null;
                    }
					// new Uri throws on a malformed url; the catch below logs it and nothing is
					// displayed.
					Uri uri = new Uri(prescriptionRsp?.url);
					webService.Navigate(uri);
				}
				else
				{
					PelveNo.Instance.WriteLog("ConsultDetails ShowPrescription string.IsNullOrEmpty(prescriptionRsp?.url)", PelveNoTypeEnum.Medical);
				}
			}
			catch (Exception ex)
			{
				PelveNo.Instance.WriteLog(ex, PelveNoTypeEnum.Medical);
			}
		}
 
		private void closeBtn_Click(object sender, RoutedEventArgs e)
		{
            Close();
            // Sends a null string on the ConsultDetailsClear token after closing, for whatever
            // listeners registered that token.
            Messenger.Default.Send<string>(null, "ConsultDetailsClear"); 
        }

		protected override void OnClosed(EventArgs e)
		{
			// Removes the registration made in the constructor, so later ShowPrescription messages
			// no longer reach this window.
			Messenger.Default.Unregister<SearchPicRsp>(this, "ShowPrescription");
			base.OnClosed(e);
		}
	}
	/// <summary>
	/// 行序号转为奇偶类型
	/// </summary>
	public class RowIndexToOddEven : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// A value that isn't a boxed int throws and falls to -1, the same as a negative
				// index. For example, 4 gives 0 and 7 gives 1.
				int i = (int)value;
				if (i < 0)
				{
					return (int)-1;
				}
				else if (i % 2 == 0)
				{
					return (int)0;
				}
				else
				{
					return (int)1;
				}
			}
			catch (Exception ex)
			{
				return (int)-1;
			}

		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// 挂号集合(SearchPicModuleEntry)中的出诊标志（registerFlag）来控制购买按钮（RegisterButton）的显示，
	/// 只有registerFlag为1（出诊）的情况显示购买按钮，其它的情况不显示
	/// </summary>
	public class RegisterFlagToVisibility : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// Only a boxed int equal to 1 shows the element. Null or any other type throws
				// into the catch and collapses it.
				int i = (int)value;
				if (i == 1)
				{
					return Visibility.Visible;
				}
				else
				{
					return Visibility.Collapsed;
				}
			}
			catch (Exception ex)
			{
				return Visibility.Collapsed;
			}

		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	public class SexConvert : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// A null value throws here and yields an empty string. Codes other than "1" and
				// "2" pass through as their own text.
				string temp = value.ToString();
				if (!string.IsNullOrEmpty(temp))
				{
					if (temp == "1")
					{
						return "男";
					}
					else if (temp == "2")
					{
						return "女";
					}
					else
					{
						return temp;
					}
				}

			}
			catch (Exception ex)
			{

			}
			return "";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	public class AgeConvert : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				// The value is read as a count of months; null or a non-double makes the cast
				// throw and returns an empty string. For example, 8 gives months only, 15 gives 1
				// year 3 months, and 30 gives 2 years with the leftover months dropped.
				int age = (int)(value as double?);
				//不足1岁，显示 X月
				if (age < 12)
				{
					return age + "个月";
				}
				else if (age >= 24)
				{
					return age / 12 + "岁";
				}
				else
				{
					int temp = age / 12;
					int temp1 = age % 12;
					return $"{temp}岁 {temp1}个月";
				}
			}
			catch (Exception ex)
			{

			}
			return "";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// 是否将控件隐藏()
	///   如果val的值不为null，将Visibility设为显示；否则设为隐藏模式。其中Visibility.Collapsed表示控件隐藏并且不被布局系统考虑；Visibility.Hidden表示控件虽然不可见，但是它占据它的位置空间。 
	/// </summary>
	public class ObjectToVisibleConvert : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				return Visibility.Visible;
			}
			return Visibility.Hidden;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
