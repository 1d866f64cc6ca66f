using System.Windows;

namespace GaltaRa.AIManager.View
{
    /// <summary>
    /// A small progress window: a message and a progress bar the controller sets while loading.
    /// </summary>
    public partial class LoadingWindow : Window
    {
        public LoadingWindow()
        {
            InitializeComponent();
        }

        internal void initProgressBar(int min, int max, int value)
        {
            this.progressBar.Minimum = min;
            this.progressBar.Maximum = max;
            this.progressBar.Value = value;
        }

        internal void setMessage(string message)
        {
            this.textBlockMessage.Text = message;
        }
    }
}
