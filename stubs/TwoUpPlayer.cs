// Stand-in for GSTPlayerHost.TwoUpPlayer, the GStreamer video player host, which is a renderer
// and is not rebuilt here. It renders nothing: it keeps the loaded media, whether it plays and
// the position in milliseconds, so the view model's calls have something to act on.
using System;
using System.Windows;
using System.Windows.Controls;

namespace GSTPlayerHost
{
    public class TwoUpPlayer
    {
        /// <summary>
        /// A blank placeholder where the real host shows its video.
        /// </summary>
        public UIElement window1 { get; } = new Border();

        public void ResetPlayer()
        {
            Cleanup();
        }

        public Int32 Ready()
        {
            return 0;
        }

        public Int32 LoadMedia(string uri)
        {
            Cleanup();
            m_Uri = uri;
            return 0;
        }

        /// <summary>
        /// Fails with -1 when no media is loaded.
        /// </summary>
        public Int32 Play()
        {
            if (m_Uri == null)
            {
                return -1;
            }
            setIsPlaying(true);
            return 0;
        }

        public Int32 Pause()
        {
            setIsPlaying(false);
            return 0;
        }

        public void Stop()
        {
            setIsPlaying(false);
            m_Position = 0;
        }

        public void SetPosition(UInt64 position)
        {
            m_Position = position;
            m_PlayStart = DateTime.UtcNow;
        }

        /// <summary>
        /// The position set last plus the milliseconds played since then.
        /// </summary>
        public UInt64 GetPosition()
        {
            if (!m_IsPlaying)
            {
                return m_Position;
            }
            return m_Position + (UInt64)(DateTime.UtcNow - m_PlayStart).TotalMilliseconds;
        }

        public bool IsPlaying()
        {
            return m_IsPlaying;
        }

        public void setIsPlaying(bool isPlaying)
        {
            SetPosition(GetPosition());
            m_IsPlaying = isPlaying;
        }

        public void Cleanup()
        {
            Stop();
            m_Uri = null;
        }

        private string m_Uri = null;
        private bool m_IsPlaying = false;
        private UInt64 m_Position = 0;
        private DateTime m_PlayStart;
    }
}
