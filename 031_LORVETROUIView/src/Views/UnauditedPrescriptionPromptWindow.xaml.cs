/*
 * Prompt window that reports any left mouse press on it through OnClickPrompt. It never closes
 * itself, and nothing happens if the callback is unset.
 */
using System.Windows;
using System.Windows.Input;
using System;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// UnauditedPrescriptionPromptWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UnauditedPrescriptionPromptWindow : Window
    {
        public Action OnClickPrompt = null;

        public UnauditedPrescriptionPromptWindow()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnClickPrompt?.Invoke();
        }
    }
}
