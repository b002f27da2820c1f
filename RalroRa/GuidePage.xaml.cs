/*
 * Shows a draggable guide window that steps through eight background images picked for the current
 * UI culture. The constructor fills strUri with either the Chinese or the English pack URIs. It
 * then shows the first image, or goes straight to the last page with only the enter-now button
 * when App.Config.LastVersionDate is set. btnNext_Click and btnBack_Click change the shared
 * stepNow counter, load strUri[stepNow - 1] into the one reused ImageBrush and assign it again as
 * the grid background. Button visibility changes at the ends: back is collapsed on returning to
 * page 1, and next gives way to enter-now on page 8.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Windows.Media.Imaging;
using System.Globalization;

namespace RalroRa
{
    /// <summary>
    /// GuidePage.xaml 的交互逻辑
    /// </summary>
    public partial class GuidePage : Window
    {
        //获取当前操作系统语言类型
        private string lang;

        private ImageBrush brush;
        
        //对应介绍页图片路径

        private string[] strUri;

        public GuidePage()
        {
            InitializeComponent();

            // Name is a culture tag such as "zh-CN". Only an exact match selects the Chinese
            // images, so "zh-TW" or "en-US" get the English set.
            lang = System.Globalization.CultureInfo.CurrentUICulture.Name;

            brush = new ImageBrush();

            // There are eight slots, one per guide page, indexed by stepNow - 1, so step 1 reads
            // strUri[0] and step 8 reads strUri[7].
            strUri = new string[8];

            if (lang.Equals("zh-CN"))
            {
                strUri[0] =
            "pack://application:,,,/RalroRa;component/resources/page1.png";
                strUri[1] =
                   "pack://application:,,,/RalroRa;component/resources/page2.png";
                strUri[2] =
                    "pack://application:,,,/RalroRa;component/resources/page3.png";

                strUri[3] = 
                    "pack://application:,,,/RalroRa;component/resources/page4.png";

                strUri[4] =
                    "pack://application:,,,/RalroRa;component/resources/page5.png";

                strUri[5] =
                    "pack://application:,,,/RalroRa;component/resources/page6.png";

                strUri[6] =
                    "pack://application:,,,/RalroRa;component/resources/page7.png";

                strUri[7] =
                    "pack://application:,,,/RalroRa;component/resources/page8.png";

                // The enter-now button image is localized together with the pages.
                imgEnternow.Source = new BitmapImage(
                    new Uri("pack://application:,,,/RalroRa;component/resources/Enternow.png", UriKind.RelativeOrAbsolute));
            }
            else 
            {
                strUri[0] =
                   "pack://application:,,,/RalroRa;component/resources/page1e.png";
                strUri[1] =
                   "pack://application:,,,/RalroRa;component/resources/page2e.png";

                strUri[2] = 
                    "pack://application:,,,/RalroRa;component/resources/page3e.png";
                strUri[3] =
                    "pack://application:,,,/RalroRa;component/resources/page4e.png";
                strUri[4] =
                    "pack://application:,,,/RalroRa;component/resources/page5e.png";
                strUri[5] =
                    "pack://application:,,,/RalroRa;component/resources/page6e.png";
                strUri[6] =
                    "pack://application:,,,/RalroRa;component/resources/page7e.png";
                strUri[7] =
                    "pack://application:,,,/RalroRa;component/resources/page8e.png";


                imgEnternow.Source = new BitmapImage(
                  new Uri("pack://application:,,,/RalroRa;component/resources/Enternowe.png", UriKind.RelativeOrAbsolute));

            }

            // When LastVersionDate holds any non-blank text, the guide opens on the last page
            // image and hides back and next, leaving enter-now as the only step control; otherwise
            // it starts on page one.
            if (!String.IsNullOrWhiteSpace(App.Config.LastVersionDate))
            {
                if (lang.Equals("zh-CN"))
                {
                    brush.ImageSource = new BitmapImage(
                  new Uri("pack://application:,,,/RalroRa;component/resources/page8.png", UriKind.RelativeOrAbsolute));
                }
                else 
                {
                    brush.ImageSource = new BitmapImage(
                       new Uri("pack://application:,,,/RalroRa;component/resources/page8e.png", UriKind.RelativeOrAbsolute));
                }

                btnBack.Visibility = Visibility.Collapsed;
                btnNext.Visibility = Visibility.Collapsed;
                btnEnternow.Visibility = Visibility.Visible;
            }
            else 
            {
                brush.ImageSource = new BitmapImage(
               new Uri(strUri[0], UriKind.RelativeOrAbsolute));

            }

            // The brush is created once and reused; each handler replaces its ImageSource and
            // assigns it to the grid again.
            grdGuide.Background = brush;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Current page, 1 to 8, shared by both navigation handlers. It starts at 1 to match
        /// strUri[0], the image set in the constructor.
        /// </summary>
        private int stepNow = 1;

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Each case moves one page earlier, and step 1 wraps to 8.
            switch (stepNow)
            {
                case 1:
                    stepNow = 8;
                    break;
                case 2:
                    stepNow = 1;
                    // Back is collapsed on returning to page 1, and btnNext_Click shows it again
                    // when leaving that page.
                    btnBack.Visibility = Visibility.Collapsed;
                    break;
                case 3:
                    stepNow = 2;
                    break;
                case 4:
                    stepNow = 3;
                    break;
                case 5:
                    stepNow = 4;
                    break;
                case 6:
                    stepNow = 5;
                    break;
                case 7:
                    stepNow = 6;
                    break;
                case 8:
                    stepNow = 7;
                    // Leaving the last page restores next and hides enter-now, undoing what
                    // btnNext_Click does on reaching page 8.
                    btnNext.Visibility = Visibility.Visible;
                    btnEnternow.Visibility = Visibility.Hidden;
                    break;
            }
            // The image is loaded after the switch, so it follows the updated stepNow; for
            // example, back from step 3 sets 2 and loads strUri[1].
            brush.ImageSource = new BitmapImage(
                    new Uri(strUri[stepNow - 1], UriKind.RelativeOrAbsolute));

            grdGuide.Background = brush;

        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            switch (stepNow)
            {
                case 1:
                    btnBack.Visibility = Visibility.Visible;
                    stepNow = 2;
                    break;
                case 2:
                    stepNow = 3;
                    break;
                case 3:
                    stepNow = 4;
                    break;
                case 4:
                    stepNow = 5;
                    break;
                case 5:
                    stepNow = 6;
                    break;
                case 6:
                    stepNow = 7;
                    break;
                case 7:
                    // Example: next at step 7 sets 8, loads strUri[7] (page8 or page8e) and swaps
                    // the next button for enter-now.
                    stepNow = 8;
                    btnNext.Visibility = Visibility.Collapsed;
                    btnEnternow.Visibility = Visibility.Visible;
                    break;
                case 8:
                    stepNow = 1;
                    break;
            }
            brush.ImageSource = new BitmapImage(
                    new Uri(strUri[stepNow - 1], UriKind.RelativeOrAbsolute));

            grdGuide.Background = brush;
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // DragMove only works while the left button is held, so the check ignores other
            // buttons; this lets the window be moved by dragging the grid.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

    }

}
