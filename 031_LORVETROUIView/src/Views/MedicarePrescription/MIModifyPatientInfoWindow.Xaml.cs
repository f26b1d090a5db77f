/*
 * Lets the user correct the patient name and ID card number stored on the UserInfoDmn singleton.
 * ShowDialog lays a dimmed backdrop over the owner, prefills both boxes from the singleton and
 * marks the window modal. ConfirmBtn_Click validates the trimmed input, writes it back, logs it
 * and ends the window. A caller can set IdentityError before showing the window so that the
 * message appears on load, and unloading clears it.
 */
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.User;
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.View.Views.MedicarePrescription
{
    public partial class MIModifyPatientInfoWindow : Window
    {
        /// <summary>
        /// Decides how confirmation ends. The window sets DialogResult when it was opened through
        /// this class's ShowDialog and otherwise calls plain Close, because DialogResult can only
        /// be set on a window shown as a dialog.
        /// </summary>
        public bool IsModal { get; set; }

        public string IdentityError;

        public MIModifyPatientInfoWindow()
        {
            InitializeComponent();
            
            // The owner is set here as well, so a window shown without this ShowDialog still has
            // one.
            Owner = Owner ?? System.Windows.Application.Current.MainWindow;
        }

        public new bool? ShowDialog()
        {
            var x = Content as FrameworkElement;
            x.Width = Width;
            x.Height = Height;
            // Reserves 110 units below the form inside the full-size grid.
            x.Margin = new Thickness(0,0,0,110);
           
            Owner = Owner ?? System.Windows.Application.Current.MainWindow;

            if (this.Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }

            var blackBackGround = new Border
            {
                Width = this.Owner.ActualWidth,
                Height = this.Owner.ActualHeight,
                Background = System.Windows.Media.Brushes.Black,
                Opacity = 0.3,
            };

            // Clicking the dimmed area closes the window without setting DialogResult, so
            // ShowDialog returns false, the same as cancel or close.
            blackBackGround.MouseDown += new System.Windows.Input.MouseButtonEventHandler((s, e) =>
            {
                this.Close();
            });

            this.RemoveLogicalChild(x);
            var grid = new Grid();
            grid.Children.Add(blackBackGround);
            grid.Children.Add(x);
            Content = grid;
            this.IsModal = true;
            // Prefilling here means each showing starts from the singleton's current values, not
            // from earlier edits left in the boxes.
            this.idCardNoTextBox.Text = UserInfoDmn.Instance.IDCardNo;
            this.nameTextBox.Text = UserInfoDmn.Instance.custName;
            return base.ShowDialog();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            errorPrompt.Text = "";
            IdentityError = null;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            // Checks stop at the first failure, so the prompt shows one message at a time. Values
            // are trimmed before they are checked and before they are saved.
            if (string.IsNullOrEmpty(nameTextBox.Text.Trim()))
            {
                errorPrompt.Text = "名字不能为空";
                return;
            }
            if (!IDCardNoHelper.IsCorrectFormat(idCardNoTextBox.Text.Trim()))
            {
                errorPrompt.Text = "身份证号错误";
                return;
            }

            // The singleton changes only after both checks pass; cancelling leaves it untouched.
            UserInfoDmn.Instance.IDCardNo = idCardNoTextBox.Text.Trim();
            UserInfoDmn.Instance.custName = nameTextBox.Text.Trim();

            PelveNo.Instance.WriteLog($"全国医保修改个人信息，姓名:{UserInfoDmn.Instance.custName}，身份证号:{UserInfoDmn.Instance.IDCardNo}", PelveNoTypeEnum.Debug);

            if (IsModal)
            {
                DialogResult = true;
            }
            else
            {
                Close();
            }
        }

        private void Window_Initialized(object sender, System.EventArgs e)
        {
            errorPrompt.Text = "";
        }

        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SubInputStringWhenTooLong(nameTextBox, 20);
        }

        private void IdCardNoTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SubInputStringWhenTooLong(idCardNoTextBox, 18);
        }

        /// <summary>
        /// Cuts input to the limit, which is 20 for the name and 18 for the ID. Text longer than
        /// the limit after trimming is replaced by its first limit characters, so 19 characters
        /// become 18. Setting Text raises TextChanged again, but the second pass finds the text
        /// within the limit and returns. Text at or under the limit is left untrimmed.
        /// </summary>
        private void SubInputStringWhenTooLong(TextBox textBox,int limitLnegth)
        {
            if (string.IsNullOrEmpty(textBox.Text.Trim()) || textBox.Text.Trim().Length <= limitLnegth)
            {
                return;
            }
            textBox.Text = textBox.Text.Trim().Substring(0, limitLnegth);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Shows any message a caller set before loading; Window_Unloaded clears both the
            // prompt and the field afterwards.
            errorPrompt.Text = this.IdentityError;
        }
    }
}
