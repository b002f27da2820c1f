/*
 * Shows a draggable help window that pages through four background images with back and next
 * buttons, wrapping around at either end. The constructor fills strUri by UI culture and shows the
 * first image. Both navigation handlers update the shared stepNow counter and toggle the two
 * navigatetxt elements. They then load strUri[stepNow - 1] into the reused ImageBrush on the grid.
 * A hyperlink handler starts a process for the clicked link.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using System.Globalization;

namespace RalroRa
{
    /// <summary>
    /// HelpDlg.xaml 的交互逻辑
    /// </summary>
    public partial class HelpDlg : Window
    {
        //获取当前操作系统语言类型
        private string lang;

        private ImageBrush brush;

        //对应介绍页图片路径

        private string[] strUri;

        public HelpDlg()
        {
            InitializeComponent();
            lang =System.Globalization.CultureInfo.CurrentUICulture.Name;

            brush = new ImageBrush();

            // Only indices 0 to 3 are filled and read, through stepNow - 1 with stepNow from 1 to
            // 4.
            strUri = new string[5];

            // Both branches store the same four help images, so the help pages look the same in
            // every culture.
            if (lang.Equals("zh-CN"))
            {
                strUri[0] =
            "pack://application:,,,/RalroRa;component/resources/help1.jpg";
                strUri[1] =
                  "pack://application:,,,/RalroRa;component/resources/help2.jpg";
                strUri[2] = 
                  "pack://application:,,,/RalroRa;component/resources/help3.jpg";
                strUri[3] = 
                  "pack://application:,,,/RalroRa;component/resources/help4.jpg";
               
            }
            else
            {
                strUri[0] =
           "pack://application:,,,/RalroRa;component/resources/help1.jpg";
                strUri[1] =
                  "pack://application:,,,/RalroRa;component/resources/help2.jpg";
                strUri[2] =
                  "pack://application:,,,/RalroRa;component/resources/help3.jpg";

                strUri[3] =
                  "pack://application:,,,/RalroRa;component/resources/help4.jpg";

            }

            brush.ImageSource = new BitmapImage(
         new Uri(strUri[0], UriKind.RelativeOrAbsolute));

            grdGuide.Background = brush;
        }

        /// <summary>
        /// Current help page, 1 to 4. It starts at 1 to match the image set in the constructor.
        /// </summary>
        private int stepNow = 1;

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // The cases keep navigatetxt1 shown on page 1 and navigatetxt2 shown on page 4, hiding
            // each one when leaving that page. Back from 1 wraps to 4, so it hides the first
            // element and shows the second.
            switch (stepNow)
            {
                case 1:
                    stepNow = 4;
                    navigatetxt1.Visibility = Visibility.Hidden;
                    navigatetxt2.Visibility = Visibility.Visible;
                    break;
                case 2:
                    stepNow = 1;
                    navigatetxt1.Visibility = Visibility.Visible;
                    break;
                case 3:
                    stepNow = 2;
                    break;
                case 4:
                    stepNow = 3;
                    navigatetxt2.Visibility = Visibility.Hidden;
                    break;
          }
            brush.ImageSource = new BitmapImage(
                    new Uri(strUri[stepNow - 1], UriKind.RelativeOrAbsolute));

            grdGuide.Background = brush;
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Next from 4 wraps to 1 and resets both text elements to their page-1 state. Example:
            // next at 3 sets 4, shows navigatetxt2 and loads strUri[3] (help4.jpg).
            switch (stepNow)
            {
                case 1:
                    stepNow = 2;
                    navigatetxt1.Visibility = Visibility.Hidden;
                    break;
                case 2:
                    stepNow = 3;
                    break;
                case 3:
                    stepNow = 4;
                    navigatetxt2.Visibility = Visibility.Visible;
                    break;
                case 4:
                    stepNow = 1;
                    navigatetxt1.Visibility = Visibility.Visible;
                    navigatetxt2.Visibility=  Visibility.Hidden;
                    break;
                
            }
            brush.ImageSource = new BitmapImage(
                 new Uri(strUri[stepNow - 1], UriKind.RelativeOrAbsolute));

            grdGuide.Background = brush;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
           this.Close();
        }

        /// <summary>
        /// Dragging with the left button moves the window; other buttons are ignored.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Starts a process from the link's absolute URI. Setting Handled stops WPF from processing
        /// the navigation request any further.
        /// </summary>
        private void hlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
