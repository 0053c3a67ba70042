using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Brarenix.DraneVel.Common
{
    /// <summary>
    /// A spinning ring shown while something is searched for; it spins from the time it is loaded
    /// until StopAnimation.
    /// </summary>
    public partial class LoadingAnimation : UserControl
    {
        public LoadingAnimation()
        {
            InitializeComponent();
            Loaded += (sender, e) => StartAnimation();
        }

        /// <summary>
        /// Starts (or restarts) the spinning.
        /// </summary>
        public void StartAnimation()
        {
            ((Storyboard)Resources["Spin"]).Begin(this, true);
        }

        /// <summary>
        /// Stops the spinning.
        /// </summary>
        public void StopAnimation()
        {
            ((Storyboard)Resources["Spin"]).Stop(this);
        }
    }
}
