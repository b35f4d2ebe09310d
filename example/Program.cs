using GalaSoft.MvvmLight.Messaging;
using GSTTimeLinePlayer.ViewModel;
using PDNModel.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using TimelineControl.Messages;

namespace GSTTimeLinePlayer.Example
{
    /// <summary>
    /// The host application's project: its bins, and the token of every message it exchanges
    /// with the player.
    /// </summary>
    public class ExampleProject : ObservableCollection<IPDNMediaBin>, IPDNProject
    {
        public IList<IPDNMediaBin> MediaBins
        {
            get { return this; }
        }
    }

    public class ExampleMedia : IPDNMedia
    {
        public ExampleMedia(string firstMediaPath)
        {
            FirstMediaPath = firstMediaPath;
        }

        public string FirstMediaPath { get; private set; }
    }

    /// <summary>
    /// Does the host application's part: builds the player for a project, puts a media file under
    /// the timeline's position, plays it for a second while printing the positions the player
    /// reports, then speeds up, stops and disposes the player.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: dotnet run --project example -- <absolute media path>");
                return;
            }

            ExampleProject project = new ExampleProject();
            TimelinePlayerViewModel player = new TimelinePlayerViewModel(project);

            Messenger.Default.Register<TimelinePositionChanged>(project, project, msg =>
            {
                Console.WriteLine("Position: " + msg.PositionDetail.Position + " ms");
            });

            // The timeline stands at 2000 ms, inside a segment of the media that starts at 1000 ms.
            TimelinePositionInfo positionDetail = new TimelinePositionInfo(project, 2000);
            positionDetail.SegmentMediaTop = new ExampleMedia(args[0]);
            positionDetail.SegmentOffsetTop = 1000;
            Messenger.Default.Send(new TimelinePositionDetailMessage(positionDetail), project);

            player.playPause();

            // The player's position timer needs the dispatcher running; this frame ends after a second.
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherTimer endTimer = new DispatcherTimer();
            endTimer.Interval = TimeSpan.FromSeconds(1);
            endTimer.Tick += (sender, e) =>
            {
                endTimer.Stop();
                frame.Continue = false;
            };
            endTimer.Start();
            Dispatcher.PushFrame(frame);

            player.playFaster();
            Console.WriteLine("Play speed: " + player.currentPlaySpeed);

            player.stop();
            player.Dispose();
        }
    }
}
