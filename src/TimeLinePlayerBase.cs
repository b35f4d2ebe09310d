using GalaSoft.MvvmLight;
using System;
using System.Windows;

namespace TimeLinePlayerViewModelBaseClass
{
    /// <summary>
    /// The play controls and video outputs that a timeline player offers to its view.
    /// </summary>
    public abstract class TimeLinePlayerBase : ViewModelBase
    {
        public abstract bool IsPlaying { get; }

        public abstract void seekEnd();
        public abstract void playFaster();
        public abstract void playSlower();
        public abstract void playPause();
        public abstract void pause();
        public abstract void stop();

        public abstract UIElement videoOutput1 { get; }
        public abstract UIElement videoOutput2 { get; }

        public abstract bool Video1HasPlayableVideo { get; set; }
        public abstract bool Video2HasPlayableVideo { get; set; }

        /// <summary>
        /// True while the view shows both video outputs, false while it shows only the first.
        /// </summary>
        public bool TwoUpModeVisible
        {
            get { return this.m_TwoUpModeVisible; }
            private set
            {
                this.m_TwoUpModeVisible = value;
                this.RaisePropertyChanged("TwoUpModeVisible");
            }
        }

        protected void invokeTwoUpMode()
        {
            TwoUpModeVisible = true;
        }

        protected void invokeOneUpMode()
        {
            TwoUpModeVisible = false;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);

        private bool m_TwoUpModeVisible = false;
    }
}
