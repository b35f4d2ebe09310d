/*
 * A view model drives one or two media player hosts, a top one and a bottom one used only in
 * two-up mode, so that they follow a shared timeline, and reports their playback position back to
 * it. Timeline messages, keyed to the project token, feed the latest segment media and offsets
 * into the Latest properties. Then seek and play copy these into the Current properties, reload a
 * host when its media changed or a sync happened, and set each host's position relative to its
 * segment offset. While playing, a 100 ms dispatcher timer reads the active host's position, adds
 * its segment offset and sends it back as a position message. The supporting types order media
 * items by end time and step the play speed through a fixed table.
 */
using CMTimeManaged;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GSTPlayerHost;
using PDNModel.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using TimelineControl.Messages;

namespace GSTTimeLinePlayer.ViewModel
{
    using TimeLinePlayerViewModelBaseClass;
    using Media2GES = Dictionary<string, MediaItem>;
    using MediaState = String;

    public class Layer2GES : Dictionary<string, int>
    {

    }
    /// <summary>
    /// Describes a media item placed on a layer, with a start time and duration kept as CMTime
    /// values, ordered by when it ends.
    /// </summary>
    public class MediaItem : IComparable
    {
        public int layer { get; set; }
        private int _index;
        private CMTime _startTime;
        private CMTime _duration;

        public int index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
        public CMTime startTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }
        public CMTime duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
            }
        }
        /// <summary>
        /// Converts both CMTime values to seconds as value divided by timescale and adds them. For
        /// example, start 3000/1000 and duration 1500/1000 give 3.0 + 1.5 = 4.5.
        /// </summary>
        public double endTime
        {
            get
            {
                return ((double)_startTime.value / _startTime.timescale) + ((double)duration.value / _duration.timescale);
            }
        }
        /// <summary>
        /// Sorts items by ascending end time. The argument must be a MediaItem, because the as cast
        /// yields null otherwise and reading its endTime then throws.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            MediaItem item = (obj as MediaItem);
            // The other item ends later, so this item sorts first. Equal end times compare as 0.
            if (item.endTime > this.endTime)
            {
                return -1;
            }
            else if (item.endTime == this.endTime)
            {
                return 0;
            }
            return 1;
        }
    }
    public class Media2Ges : Media2GES { }
    /// <summary>
    /// Holds the speeds one step up and one step down from a given speed in the table.
    /// </summary>
    public class PlaySpeedItem
    {
        public double nextSpeed { get; set; }
        public double prevSpeed { get; set; }

        public PlaySpeedItem(double _nextSpeed, double _prevSpeed)
        {
            nextSpeed = _nextSpeed;
            prevSpeed = _prevSpeed;
        }
    }

    /// <summary>
    /// Fixed ladder of play speeds from 0.1 to 4.0. Each key maps to its neighbours, and the two
    /// ends map to themselves: 4.0 steps up to 4.0 and 0.1 steps down to 0.1.
    /// </summary>
    public class PlaySpeedTable : Dictionary<double, PlaySpeedItem>
    {
        /// <summary>
        /// Fallback returned by both lookups when the current speed is not an exact key.
        /// </summary>
        public double defaultSpeed { get { return 1.0; } }

        public PlaySpeedTable()
        {
            Add(0.1, new PlaySpeedItem(0.2, 0.1));
            Add(0.2, new PlaySpeedItem(0.3, 0.1));
            Add(0.3, new PlaySpeedItem(0.4, 0.2));
            Add(0.4, new PlaySpeedItem(0.5, 0.3));
            Add(0.5, new PlaySpeedItem(0.7, 0.4));
            Add(0.7, new PlaySpeedItem(1.0, 0.5));
            Add(1.0, new PlaySpeedItem(1.4, 0.7));
            Add(1.4, new PlaySpeedItem(2.0, 1.0));
            Add(2.0, new PlaySpeedItem(4.0, 1.4));
            Add(4.0, new PlaySpeedItem(4.0, 2.0));
        }

        /// <summary>
        /// The lookup needs an exact double key match. For example, 1.0 gives 1.4, then 2.0, then
        /// 4.0, then stays at 4.0. A speed such as 0.6 that is not in the table falls back to 1.0.
        /// </summary>
        public double getNextSpeed(double currentSpeed)
        {
            PlaySpeedItem item;
            if (TryGetValue(currentSpeed, out item))
            {
                return item.nextSpeed;
            }
            return defaultSpeed;
        }
        /// <summary>
        /// Mirrors getNextSpeed. For example, 1.0 gives 0.7, then 0.5, and an unknown speed falls
        /// back to 1.0.
        /// </summary>
        public double getPrevSpeed(double currentSpeed)
        {
            PlaySpeedItem item;
            if (TryGetValue(currentSpeed, out item))
            {
                return item.prevSpeed;
            }
            return defaultSpeed;
        }
    }

    public class TimelinePlayerViewModel : TimeLinePlayerBase, IDisposable
    {
        /// <summary>
        /// The timer tick sets PlayingString while no host is playing and PausedString while one
        /// is. playPause starts playback only when the state equals PlayingString.
        /// </summary>
        public const MediaState PlayingString = "4";
        public const MediaState PausedString = ";";

        public TimelinePlayerViewModel(PDNModel.Interfaces.IPDNProject project)
        {
            // Starts in the state in which playPause will start playback.
            PlayerStateString = PlayingString;
            HostWindowVisible = false;
            BlackWindowVisible = false;
            // enabled gates whether setting Position performs a seek.
            enabled = true;
            currentPlaySpeed = 1.0;
            m_SpeedTable = new PlaySpeedTable();
            m_Project = project;
            currentLayer = null;
            lastPositionSent = 0x01; // to avoid comparison with 0       

            PlayerIsValid = false;
            this.m_InTwoUpMode = false;

            // The maximum values make the first track selection message differ from the remembered
            // pair, unless it carries those exact values.
            lastTrackSelected = Int64.MaxValue;
            lastDisplaySelected = Int32.MaxValue;

            this.m_PlayerHost = new TwoUpPlayer();
            this.m_PlayerHost2 = new TwoUpPlayer();

            // All five handlers are registered with the project as token, so only messages sent
            // with the same project token reach them.
            Messenger.Default.Register<TrackSelectMessage>(this, project, HandleTrackSelectMessage);
            Messenger.Default.Register<TimelinePositionChanged>(this, project, HandlePositionChangedMessage);
            Messenger.Default.Register<TimelinePositionDetailMessage>(this, project, HandlePositionDetailMessage);
            Messenger.Default.Register<SyncStateChanged>(this, project, HandleSyncState);
            Messenger.Default.Register<TwoUpModeChangingMessage>(this, project, HandleTwoUpMode);


            // Both hosts are reset and made ready, then paused, before any media is loaded.
            this.ResetPlayer();
            this.pause();

            // The timer is created here but started only by play. Dispose(true) stops it.
            m_TimelinePositionUpdateTimer = new DispatcherTimer();
            m_TimelinePositionUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);	// 100ms (10/sec)
            m_TimelinePositionUpdateTimer.Tick += new EventHandler(TimelinePositionUpdateTimer_Tick);

            // With lastPositionSent at 0, a first tick that reads position 0 sends no message.
            this.lastPositionSent = 0;

        }

        /// <summary>
        /// Raises a change notification so bound views pick up the new state string.
        /// </summary>
        public string PlayerStateString
        {
            get { return this.m_PlayerStateString; }
            set
            {
                m_PlayerStateString = value;
                this.RaisePropertyChanged("PlayerStateString");
            }
        }

        public bool PlayerIsValid
        {
            get { return this.m_PlayerIsValid; }
            set { this.m_PlayerIsValid = value; }
        }


        /// <summary>
        /// Reflects the last timer tick only. It is not queried from the hosts directly.
        /// </summary>
        public override bool IsPlaying
        {
            get { return this.m_IsPlaying; }
        }

        public bool HostWindowVisible
        {
            get { return this.m_HostWindowVisible; }
            set
            {
                this.m_HostWindowVisible = value;
                this.RaisePropertyChanged("HostWindowVisible");
            }
        }

        public bool BlackWindowVisible
        {
            get { return this.m_BlackWindowVisible; }
            set
            {
                this.m_BlackWindowVisible = value;
                this.RaisePropertyChanged("BlackWindowVisible");
            }
        }

        public double currentPlaySpeed { get; set; }


        /// <summary>
        /// Setting Position seeks only while enabled, but the stored value is updated either way.
        /// HandlePositionDetailMessage sets Position, and the timer tick writes the backing field
        /// directly so that it does not seek.
        /// </summary>
        public UInt64 Position
        {
            get { return this.m_Position; }
            set
            {
                if (enabled)
                {
                    this.seek(value);
                }
                this.m_Position = value;
            }
        }

        /// <summary>
        /// The Current properties describe what the hosts have loaded. They are replaced by the
        /// Latest properties in seek and play.
        /// </summary>
        private UInt64 CurrentSegmentOffsetTop { get; set; }
        private UInt64 CurrentSegmentOffsetBottom { get; set; }

        private PDNModel.Interfaces.IPDNMedia CurrentSegmentMediaTop { get; set; }
        private PDNModel.Interfaces.IPDNMedia CurrentSegmentMediaBottom { get; set; }

        /// <summary>
        /// The Latest properties hold the most recent segment media and offsets from a timeline
        /// detail message, whether or not they are loaded yet.
        /// </summary>
        private UInt64 LatestSegmentOffsetTop { get; set; }
        private UInt64 LatestSegmentOffsetBottom { get; set; }
        private PDNModel.Interfaces.IPDNMedia LatestSegmentMediaTop { get; set; }
        private PDNModel.Interfaces.IPDNMedia LatestSegmentMediaBottom { get; set; }
        private PDNModel.Interfaces.IPDNMediaBin currentLayer
        {
            get
            {
                return this.m_CurrentLayer;
            }
            set
            {
                this.m_CurrentLayer = value;
            }
        }

        public override void seekEnd()
        {
            this.pause();
        }

        /// <summary>
        /// Only changes the stored speed value through the table lookup.
        /// </summary>
        public override void playFaster()
        {
            currentPlaySpeed = m_SpeedTable.getNextSpeed(currentPlaySpeed);
        }

        public override void playSlower()
        {
            currentPlaySpeed = m_SpeedTable.getPrevSpeed(currentPlaySpeed);
        }

        private void ResetPlayer()
        {
            ResetPlayer(this.m_PlayerHost);
            ResetPlayer(this.m_PlayerHost2);
        }

        /// <summary>
        /// Resets and readies one host. A nonzero result from Ready is reported in a message box,
        /// but PlayerIsValid is already set to true.
        /// </summary>
        private void ResetPlayer(TwoUpPlayer playerHost)
        {

            if (playerHost == null)
            {
                return;
            }

            playerHost.ResetPlayer();
            this.PlayerIsValid = true;

            Int32 result = playerHost.Ready();
            if (result != 0)
            {
                System.Windows.MessageBox.Show("Could not set initial pause after reset");
            }
        }


        /// <summary>
        /// Reloads each host whose segment media changed or after a sync, then positions it and
        /// resumes playback when the other host is playing.
        /// </summary>
        public void seek(UInt64 seekPos)
        {
            // The top host is torn down before the new media and offset are adopted.
            // SetupPlayerHost reads CurrentSegmentMediaTop, so it must follow the assignments.
            if ((CurrentSegmentMediaTop != LatestSegmentMediaTop) || wasSynced)
            {
                Cleanup(this.m_PlayerHost);
                CurrentSegmentMediaTop = LatestSegmentMediaTop;
                CurrentSegmentOffsetTop = LatestSegmentOffsetTop;
                SetupPlayerHost(true);
            }

            // The bottom media and offset are recorded even outside two-up mode, but the bottom
            // host is only cleaned up and loaded while in two-up mode.
            if ((CurrentSegmentMediaBottom != LatestSegmentMediaBottom) || wasSynced)
            {
                if (m_InTwoUpMode)
                {
                    Cleanup(this.m_PlayerHost2);
                }
                CurrentSegmentMediaBottom = LatestSegmentMediaBottom;
                CurrentSegmentOffsetBottom = LatestSegmentOffsetBottom;
                if (m_InTwoUpMode)
                {
                    SetupPlayerHost(false);
                }
            }


            if (CurrentSegmentMediaTop != null)
            {
                // Timeline positions are converted to segment-relative positions by subtracting
                // the segment offset. For example, seekPos 5000 with offset 2000 gives 3000.
                UInt64 targetPosition = seekPos - CurrentSegmentOffsetTop;
                // Right after a sync, the host is placed at the segment offset itself instead of
                // at seekPos minus the offset.
                if (wasSynced)
                {
                    targetPosition = CurrentSegmentOffsetTop;
                }
                m_PlayerHost.SetPosition(targetPosition);

                // The && binds tighter than ?:, so the bottom host is only queried in two-up mode
                // with bottom media loaded. Otherwise bothPlaying is false.
                bool bothPlaying = m_InTwoUpMode && (CurrentSegmentMediaBottom != null) ? m_PlayerHost2.IsPlaying() : false;

                // The top host resumes after a seek only when the bottom host is still playing.
                if (bothPlaying)
                {
                    Int32 result = m_PlayerHost.Play();

                    if (result != 0)
                    {
                        System.Windows.MessageBox.Show("Could not start PlayState.");
                        // Returning early here leaves wasSynced set, so the next seek or play
                        // reloads both segments again.
                        return;
                    }
                }
            }

            if (m_InTwoUpMode && (CurrentSegmentMediaBottom != null))
            {
                UInt64 targetPosition = seekPos - CurrentSegmentOffsetBottom;
                if (wasSynced)
                {
                    targetPosition = CurrentSegmentOffsetBottom;
                }
                m_PlayerHost2.SetPosition(targetPosition);
                // The bottom host resumes only when top media is loaded and the top host is
                // playing.
                bool bothPlaying = (CurrentSegmentMediaTop != null) ? m_PlayerHost.IsPlaying() : false;

                if (bothPlaying)
                {
                    Int32 result = m_PlayerHost2.Play();

                    if (result != 0)
                    {
                        System.Windows.MessageBox.Show("Could not start PlayState for bottom player.");
                        return;
                    }
                }
            }
            // Clearing the flag here ends the reload-and-position-at-offset behaviour started by
            // HandleSyncState.
            if (wasSynced)
            {
                wasSynced = false;
            }
        }

        /// <summary>
        /// Starts playback when the state string equals PlayingString, which the timer sets while
        /// nothing plays. Otherwise it pauses.
        /// </summary>
        public override void playPause()
        {
            if (PlayerStateString.CompareTo(PlayingString) == 0)
            {
                this.play();
            }
            else
            {
                this.pause();
            }
        }

        /// <summary>
        /// Loads the Current segment media into the chosen host and leaves it paused. The bottom
        /// host is skipped outside two-up mode.
        /// </summary>
        private void SetupPlayerHost(bool top)
        {
            if (!top && !m_InTwoUpMode)
            {
                return;
            }

            // The top flag selects both the host and the matching Current media, so the two always
            // stay paired.
            TwoUpPlayer playerHost = top ? m_PlayerHost : m_PlayerHost2;
            PDNModel.Interfaces.IPDNMedia segmentMedia = top ? CurrentSegmentMediaTop : CurrentSegmentMediaBottom;

            if (segmentMedia == null)
            {
                return;
            }

            // Segments with a null media or a path that is not an absolute URI are left unloaded,
            // and the host keeps whatever state Cleanup left it in.
            Uri mediaUri;
            // The media path must be an absolute URI. Otherwise the segment is not loaded.
            if (!Uri.TryCreate(segmentMedia.FirstMediaPath, UriKind.Absolute, out mediaUri))
            {
                return;
            }
            playerHost.LoadMedia(mediaUri.AbsoluteUri);

            // following line must be executed or audio won't play...
            playerHost.Ready();
            // The host is paused after loading, so loading alone never starts playback.
            playerHost.Pause();

            // Notifies that the host's output element should be reread by bound views.
            if (top)
            {
                this.RaisePropertyChanged("videoOutput1");
            }
            else
            {
                this.RaisePropertyChanged("videoOutput2");
            }
        }

        /// <summary>
        /// Adopts any newer segment media, starts each host that has media, and starts the position
        /// timer only if every Play call succeeded.
        /// </summary>
        public void play()
        {

            // Only the media is adopted here. The segment offsets are copied from the Latest
            // values in seek alone.
            if ((LatestSegmentMediaTop != CurrentSegmentMediaTop) || wasSynced)
            {
                if (LatestSegmentMediaTop != null)
                {
                    CurrentSegmentMediaTop = LatestSegmentMediaTop;
                    SetupPlayerHost(true);
                }
            }
            // CurrentSegmentMediaBottom is assigned even outside two-up mode, where
            // SetupPlayerHost then returns without loading it.
            if ((LatestSegmentMediaBottom != CurrentSegmentMediaBottom) || wasSynced)
            {
                if (LatestSegmentMediaBottom != null)
                {
                    CurrentSegmentMediaBottom = LatestSegmentMediaBottom;
                    SetupPlayerHost(false);
                }
            }
            if (wasSynced)
            {
                wasSynced = false;
            }

            if (CurrentSegmentMediaTop != null)
            {

                Int32 result = m_PlayerHost.Play();

                if (result != 0)
                {
                    System.Windows.MessageBox.Show("Could not start PlayState.");
                    return;
                }
            }
            if (m_InTwoUpMode && CurrentSegmentMediaBottom != null)
            {
                Int32 result = m_PlayerHost2.Play();

                if (result != 0)
                {
                    System.Windows.MessageBox.Show("Could not start PlayState for bottom player.");
                    return;
                }
            }

            // The timer is what turns host playback into timeline position messages and state
            // string updates.
            m_TimelinePositionUpdateTimer.Start();
        }

        /// <summary>
        /// Pauses both hosts regardless of two-up mode. The static helper skips a null host.
        /// </summary>
        public override void pause()
        {
            pause(m_PlayerHost);
            pause(m_PlayerHost2);
        }

        private static void pause(TwoUpPlayer playerHost)
        {
            if (playerHost == null)
            {
                return;
            }

            // The host's playing flag is cleared only when Pause returns 0. On failure it is left
            // as it was.
            Int32 result = playerHost.Pause();
            if (result != 0)
            {
                System.Windows.MessageBox.Show("Error Pausing");
                return;
            }

            playerHost.setIsPlaying(false);
        }

        // we need a separate cleanup function because we need to be
        // able to screen out some messages to the child window
        // at a higher level so we don't get notifications when we are not expecting them.
        public override void Cleanup()
        {
            Cleanup(m_PlayerHost);
            if (m_InTwoUpMode)
            {
                Cleanup(m_PlayerHost2);
            }
        }

        /// <summary>
        /// After tearing a host down, raises the matching output property so bound views reread its
        /// window element.
        /// </summary>
        private void Cleanup(TwoUpPlayer playerHost)
        {
            if (playerHost == null)
            {
                return;
            }

            playerHost.Cleanup();

            if (playerHost == m_PlayerHost)
            {
                this.RaisePropertyChanged("videoOutput1");
            }
            else if (playerHost == m_PlayerHost2)
            {
                this.RaisePropertyChanged("videoOutput2");
            }
        }

        /// <summary>
        /// Stops the top host, and the bottom one in two-up mode, then announces timeline position
        /// 0 to listeners under the project token.
        /// </summary>
        public override void stop()
        {
            stop(m_PlayerHost);
            if (m_InTwoUpMode)
            {
                stop(m_PlayerHost2);
            }
            TimelineControl.Messages.TimelinePositionInfo positionDetail = new TimelineControl.Messages.TimelinePositionInfo(this, 0);
            TimelineControl.Messages.TimelinePositionChanged msg = new TimelineControl.Messages.TimelinePositionChanged(positionDetail);
		    Messenger.Default.Send<TimelineControl.Messages.TimelinePositionChanged>(msg, m_Project);
        }

        private static void stop(TwoUpPlayer playerHost)
        {
            if (playerHost == null)
            {
                return;
            }

            playerHost.Stop();
            playerHost.setIsPlaying(false);
        }

        /// <summary>
        /// Exposes the top host's window element for display, or null when there is no host.
        /// </summary>
        public override UIElement videoOutput1
        {
            get
            {
                if (m_PlayerHost != null)
                {
                    return m_PlayerHost.window1;
                }
                return null;
            }
        }

        public override UIElement videoOutput2
        {
            get
            {
                if (m_PlayerHost2 != null)
                {
                    return m_PlayerHost2.window1;
                }
                return null;
            }
        }
        /// <summary>
        /// After a sync change, the hosts are cleaned up and the flag makes the next seek or play
        /// reload both segments and position them at their offsets.
        /// </summary>
        private void HandleSyncState(SyncStateChanged msg)
        {
            this.Cleanup();
            wasSynced = true;
        }
        /// <summary>
        /// Only the top host is paused before the mode switch, and the flag is updated after the
        /// base class mode call.
        /// </summary>
        private void HandleTwoUpMode(TwoUpModeChangingMessage msg)
        {
            pause(this.m_PlayerHost);
            if (msg.IsTwoUpModeOn)
            {
                engageTwoUpMode();
                m_InTwoUpMode = true;
            }
            else
            {
                engageOneUpMode();
                m_InTwoUpMode = false;
            }
        }
        private void engageTwoUpMode()
        {
            invokeTwoUpMode();
        }
        /// <summary>
        /// Tearing down the second host and clearing its Current media means that a later return to
        /// two-up mode sees the Latest bottom media as changed and reloads it.
        /// </summary>
        private void engageOneUpMode()
        {
            invokeOneUpMode();
            this.Cleanup(this.m_PlayerHost2);
            this.CurrentSegmentMediaBottom = null;
        }

        private void HandlePositionChangedMessage(TimelineControl.Messages.TimelinePositionChanged msg)
        {

        }
        /// <summary>
        /// Messages this instance sent itself are ignored. Others always update the Latest segment
        /// data.
        /// </summary>
        private void HandlePositionDetailMessage(TimelineControl.Messages.TimelinePositionDetailMessage msg)
        {
	        if (msg.PositionDetail.Sender != this)
	        {
		        LatestSegmentMediaTop = msg.PositionDetail.SegmentMediaTop;
		        LatestSegmentOffsetTop = msg.PositionDetail.SegmentOffsetTop;
		        LatestSegmentMediaBottom = msg.PositionDetail.SegmentMediaBottom;
		        LatestSegmentOffsetBottom = msg.PositionDetail.SegmentOffsetBottom;

		        // A seek, through the Position setter, happens only when the position differs from
		        // the last one this player reported or a segment's media changed. For example, an
		        // echo of position 5000 after this player sent 5000, with the same media, triggers
		        // no seek.
		        if (msg.PositionDetail.Position != lastPositionSent ||
			        (LatestSegmentMediaTop != this.CurrentSegmentMediaTop) ||
			        (LatestSegmentMediaBottom != this.CurrentSegmentMediaBottom))
		        {
			        this.Position = msg.PositionDetail.Position;
		        }
	        }
        }

        /// <summary>
        /// this function is used to updating the state of the timeline 
        /// in which reflects the upper play result
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimelinePositionUpdateTimer_Tick(Object sender, EventArgs e)
        {
            // Recomputes IsPlaying from the hosts on each tick. The top host wins when both are
            // playing, so its offset is the one used.
            m_IsPlaying = false;
            TwoUpPlayer curHost = null;
	        UInt64 curOffset = 0;


            if ((this.m_PlayerHost != null) && this.m_PlayerHost.IsPlaying())
            {
                m_IsPlaying = true;
                curHost = this.m_PlayerHost;
                curOffset = CurrentSegmentOffsetTop;
            }
            else if (m_InTwoUpMode && (this.m_PlayerHost2 != null) && this.m_PlayerHost2.IsPlaying())
            {
                m_IsPlaying = true;
                curHost = this.m_PlayerHost2;
                curOffset = CurrentSegmentOffsetBottom;
            }

            // when nothing is playing return
            if (IsPlaying == false)
            {
                PlayerStateString = PlayingString;
                // when nothing is playing return (so we don't send unnecessary messages)
                return;

            }
            else
            {
                PlayerStateString = PausedString;
            }

            // when something is playing send a state message

            UInt64 position = curHost.GetPosition() + curOffset;

            // The reported timeline position is the host position plus its segment offset, for
            // example 3000 + 2000 = 5000. A position equal to the last one sent produces no
            // message.
            if (position == lastPositionSent)
            {
                // only send position messages if we are in a new time segment
                return;
            }


            // The backing field is written directly so that the Position setter's seek is not
            // triggered by the player's own progress.
            lastPositionSent = position;
            m_Position = position;
            TimelineControl.Messages.TimelinePositionInfo positionDetail = new TimelineControl.Messages.TimelinePositionInfo(this, position);

            TimelineControl.Messages.TimelinePositionChanged msg = new TimelineControl.Messages.TimelinePositionChanged(positionDetail);
            Messenger.Default.Send<TimelineControl.Messages.TimelinePositionChanged>(msg, m_Project);
        }

        // this is called from the converter
        public TimeSpan TimelinePosition
        {
            get { return this.timelinePosition; }
            set { this.timelinePosition = value; this.RaisePropertyChanged("TimelinePosition"); }
        }


        public override bool Video1HasPlayableVideo
        {
            get { return this.m_Video1HasPlayableVideo; }
            set { this.m_Video1HasPlayableVideo = value; }
        }

        public override bool Video2HasPlayableVideo
        {
            get { return this.m_Video2HasPlayableVideo; }
            set { this.m_Video2HasPlayableVideo = value; }
        }

        /// <summary>
        /// A repeated selection of the same track and display pair is ignored. A new pair is
        /// remembered and pauses playback.
        /// </summary>
        private void HandleTrackSelectMessage(TimelineControl.Messages.TrackSelectMessage msg)
        {
            if ((msg.TrackSelected == this.lastTrackSelected) && (msg.Display == this.lastDisplaySelected))
            {
                // ignore this message
                return;
            };

            this.lastTrackSelected = msg.TrackSelected;
            this.lastDisplaySelected = msg.Display;

            this.pause();  // shouldn't affect anything if nothing is playing
        }


        private void OnProjectCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private void OnBinCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private void mediaObject_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {

        }

        private void OnAddBin(PDNModel.Interfaces.IPDNMediaBin bin)
        {
        }

        private void OnDeleteBin(PDNModel.Interfaces.IPDNMediaBin bin)
        {
        }

        private void setTrackVolume(double GainDB, PDNModel.Interfaces.IPDNMediaBin currentBin)
        {
            // Returns at once while the player is not valid.
            if (m_PlayerIsValid == false)
            {
                return;
            }
        }

        /// <summary>
        /// Reacts to gain and mute changes on a bin. Sender is expected to be a media bin, since
        /// the as cast yields null otherwise.
        /// </summary>
        private void OnBinPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (this.PlayerIsValid == false)
            {
                return;
            }

            PDNModel.Interfaces.IPDNMediaBin bin = (sender as PDNModel.Interfaces.IPDNMediaBin);

            switch (e.PropertyName)
            {
		        case "Gain_dB":
			        {
				        // Bins with no media are skipped. A gain change is applied only while the
				        // bin is unmuted.
				        if(bin.MediaSet.Count == 0)
		                {
					        return;
		                }
			            // mute is not configurable at the bin level
			            if (bin.IsMute == false)
			            {
                            this.setTrackVolume(bin.Gain_dB, bin);
			            }
			            break;
			        }
		        case "IsMute":
			        {
                        // A mute toggle reapplies the bin's gain whenever the bin has media,
                        // whether it was muted or unmuted.
                        if(bin.MediaSet.Count != 0)                 
				        {
                            this.setTrackVolume(bin.Gain_dB, bin);
				        }
				        break;
			        }
		        default:
			        break;
            }	// switch
        }

        #region IDisposable Support
        /// <summary>
        /// The finalizer passes false, so it only marks the object disposed and touches no managed
        /// state.
        /// </summary>
        ~TimelinePlayerViewModel()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Handlers are removed and the position timer is stopped only when disposing is true.
        /// The finalizer just marks the object disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {

                    // Unsubscribes from every media bin and the project. m_Project is the project
                    // passed to the constructor and must still be reachable here.
                    foreach (PDNModel.Interfaces.IPDNMediaBin bin in this.m_Project.MediaBins)
                    {
                        bin.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnBinCollectionChanged);
                    }
                    this.m_Project.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnProjectCollectionChanged);

                    Messenger.Default.Unregister<TimelineControl.Messages.TrackSelectMessage>(this, m_Project, HandleTrackSelectMessage);
                    Messenger.Default.Unregister<TimelineControl.Messages.TimelinePositionChanged>(this, m_Project, HandlePositionChangedMessage);
                    Messenger.Default.Unregister<TimelineControl.Messages.TimelinePositionDetailMessage>(this, m_Project, HandlePositionDetailMessage);
                    Messenger.Default.Unregister<TimelineControl.Messages.SyncStateChanged>(this, m_Project, HandleSyncState);
                    Messenger.Default.Unregister<TimelineControl.Messages.TwoUpModeChangingMessage>(this, HandleTwoUpMode);
                    m_TimelinePositionUpdateTimer.Stop();
                }
                disposed = true;
            }
        }

        #endregion


        /// <summary>
        /// Set to true in the constructor and not changed elsewhere in this class. It controls
        /// whether the Position setter seeks.
        /// </summary>
        private Boolean enabled;
        private PDNModel.Interfaces.IPDNProject m_Project = null;
        private PlaySpeedTable m_SpeedTable;


        private TwoUpPlayer m_PlayerHost = null;
        private TwoUpPlayer m_PlayerHost2 = null;

        // the bin for the current layer--not permanent
        private PDNModel.Interfaces.IPDNMediaBin m_CurrentLayer;

        private DispatcherTimer m_TimelinePositionUpdateTimer;
        /// <summary>
        /// Last timeline position sent by the timer tick. It is used both to suppress duplicate
        /// sends and to recognise echoed positions in HandlePositionDetailMessage.
        /// </summary>
        private UInt64 lastPositionSent;
        private Boolean m_HostWindowVisible;
        private Boolean m_PlayerIsValid;

        private string m_PlayerStateString;

        private TimeSpan timelinePosition;

        private long lastTrackSelected;
        private int lastDisplaySelected;

        private bool m_InTwoUpMode = false;
        private bool m_Video1HasPlayableVideo = true;
        private bool m_Video2HasPlayableVideo = true;

        /// <summary>
        /// Written only by the timer tick.
        /// </summary>
        Boolean m_IsPlaying = false;

        Boolean m_BlackWindowVisible = false;

        UInt64 m_Position = 0;

        /// <summary>
        /// Set by HandleSyncState and cleared by seek or play after they reload the segments.
        /// </summary>
        Boolean wasSynced = false;

        private Boolean disposed = false;
    }

}
