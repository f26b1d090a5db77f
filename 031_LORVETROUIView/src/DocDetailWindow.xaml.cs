/*
 * Shows one doctor's details in a modal window laid over its owner, with a consult button whose
 * label and enabled state follow the doctor's status and the shared business entry type. The
 * constructor applies the status-driven state, and Window_Loaded then picks a label for every
 * status except 1. The hiding ShowDialog wraps the content in a dimmed backdrop before showing, so
 * callers must call it through a DocDetailWindow reference. Confirming runs
 * ConsultButtonClickCallBack and closes with a true result; unloading closes any still-active
 * child windows and drops the callback.
 */
using DradaRio;
using LORVETRO.UI.View.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JalriNix;
using DradaRio.Business;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// DocDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DocDetailWindow : Window
    {
        private bool isSpecialDisease = false;
        private string disease;

        UsageOfExpensesWindow expensesWindow;

        ReminderOfArrearsWindow feeReminderWindow;

        PackageFeeReminderWindow usedCountReminderWindow;

        public DoctorInfo DoctorInfo { get; set; }
        /// <summary>
        /// Invoked by btnConsult_Click just before the dialog closes; set to null on unload so the
        /// window no longer holds the caller's delegate.
        /// </summary>
        public Action ConsultButtonClickCallBack;

        public DocDetailWindow(DoctorInfo d, bool isSpecialDisease, string disease)
        {
            InitializeComponent();
            this.DoctorInfo = d;
            // Bindings in the XAML resolve against the window itself, so DoctorInfo is reachable
            // as a binding path.
            DataContext = this;
            // Status 1 keeps the button enabled with its own label, which Window_Loaded leaves
            // alone; status 2 disables the button; any other status keeps the XAML state until
            // Window_Loaded picks a label.
            if (d.status == 1)
            {
                btnConsult.Content = "排队咨询";
            }
            else if (d.status == 2) //忙碌
            {
                btnConsult.IsEnabled = false;
            }
            this.isSpecialDisease = isSpecialDisease;
            this.disease = disease;
        }

        /// <summary>
        /// Static pass-through to the shared ConsultBusinessDmn singleton, so setting it here
        /// changes BusinessType for every other user of that singleton, not only for this window.
        /// </summary>
        public static JalriNix.EntryType Entry
        {
            get
            {
                return ConsultBusinessDmn.Instance.BusinessType;
            }
            set
            {
                ConsultBusinessDmn.Instance.BusinessType = value;
            }
        }

        /// <summary>
        /// Declared with new, so it runs only when called through a DocDetailWindow reference; a
        /// call through a Window reference goes straight to Window.ShowDialog with no backdrop.
        /// </summary>
        new public bool? ShowDialog()
        {

            // The content is pinned to the window's current size before the window is stretched to
            // the owner's size, so the panel keeps its own size instead of growing with the
            // window.
            FrameworkElement fe = this.Content as FrameworkElement;
            fe.Width = this.Width;
            fe.Height = this.Height;
            // Without an explicit owner, the application's main window supplies both the size and
            // the area the backdrop covers.
            if (Owner == null)
            {
                Owner = Application.Current.MainWindow;
            }
            if (Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = Owner.ActualHeight;
                this.Width = Owner.ActualWidth;
            }
            // Semi-transparent black layer the size of the owner; a mouse-up anywhere on it closes
            // the window.
            Border bg = new Border();
            bg.Width = Owner.ActualWidth;
            bg.Height = Owner.ActualHeight;
            bg.Background = Brushes.Black;
            bg.Opacity = 0.3;
            bg.MouseUp += (s, e) =>
            {
                Close();
            };
            // A WPF element can have only one logical parent, so the content is detached from the
            // window before it is added to the grid.
            this.RemoveLogicalChild(fe);
            Grid grid = new Grid();
            grid.Children.Add(bg);
            // Added after the backdrop so it draws on top; because it is a sibling of the border
            // rather than its child, clicks on the panel don't bubble to the backdrop's MouseUp,
            // and only clicks outside the panel close the window.
            grid.Children.Add(fe);
            this.Content = grid;
            return base.ShowDialog();
        }

        #region 咨询
        private void btnConsult_Click(object sender, RoutedEventArgs e)
        {
            if (ConsultButtonClickCallBack != null)
                ConsultButtonClickCallBack();

            // Setting DialogResult closes the window and makes ShowDialog return true; WPF throws
            // InvalidOperationException here if the window was not shown as a dialog.
            this.DialogResult = true;
        }

        #endregion

        #region 关闭窗口

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // The null-conditional makes each check false for a child window that was never
            // created.
            if (expensesWindow?.IsActive == true)
            {
                this.expensesWindow.Close();
            }
            if (feeReminderWindow?.IsActive == true)
            {
                this.feeReminderWindow.Close();
            }
            if (usedCountReminderWindow?.IsActive == true)
            {
                this.usedCountReminderWindow.Close();
            }
            ConsultButtonClickCallBack = null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Keeps the label set in the constructor for status 1; every other status, including
            // the disabled status 2, gets a label chosen by Entry.
            if (DoctorInfo.status == 1)
            {
                return;
            }
            if (Entry == EntryType.DTP)
            {
                this.btnConsult.Content = "咨询药师";
            }
            else
            {
                this.btnConsult.Content = "咨询医生";
            }
        }
    }
}
