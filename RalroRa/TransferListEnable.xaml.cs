/*
 * Modal yes/no window: the constructor shows it with ShowDialog, so it returns only after the
 * window closes, and the caller then reads okret.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalroRa
{
    /// <summary>
    /// TransferListEnable.xaml 的交互逻辑
    /// </summary>
    public partial class TransferListEnable : Window
    {
        /// <summary>
        /// True only after button1; button2, or closing the window any other way, leaves it false.
        /// </summary>
        public Boolean okret = false;

        public TransferListEnable(String extstr)
        {
            InitializeComponent();
            this.label2.Content = extstr;
            this.ShowDialog();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            okret = true;
            this.Close();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            okret = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
 
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
 
        }
    }
}
