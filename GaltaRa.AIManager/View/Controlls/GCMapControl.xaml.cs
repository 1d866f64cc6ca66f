/*
 * Shows an image loaded from a URL and lets the user copy that URL to the clipboard. setURL stores
 * the URL before loading it, so copying still works when the image fails to load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using GaltaRa.AIManager.Classes.Util;

namespace GaltaRa.AIManager.View.Controlls
{
    /// <summary>
    /// Interaction logic for GCMapControl.xaml
    /// </summary>
    public partial class GCMapControl : UserControl
    {

        private String url;

        public GCMapControl()
        {
            InitializeComponent();
        }

        public void setURL(String url){
            this.url = url;
            // A malformed URL throws from the Uri constructor; the URL and error are logged, and
            // the previous image stays.
            try
            {
                this.imageGCMapFlightplan.Source = new BitmapImage(new Uri(url));
            }
            catch (Exception e)
            {
                AIManagerLogger.log(url);
                AIManagerLogger.logStackTrace(e.Message);
                AIManagerLogger.logStackTrace(e.StackTrace);
            }
        }

        private void CopyGCMapURL_Clicked(object sender, RoutedEventArgs e)
        {
            // Passing true keeps the URL on the clipboard after the application exits.
            System.Windows.Forms.Clipboard.SetDataObject(this.url, true);
        }
    }
}
