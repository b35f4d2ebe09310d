/*
 * Checks that getNextSpeed and getPrevSpeed walk the ten speeds listed below one step at a time
 * and stay at the end they reach, and that a speed not in the table leads back to 1.0.
 */
using GSTTimeLinePlayer.ViewModel;
using System.Collections.Generic;
using Xunit;

namespace GSTTimeLinePlayer.Tests
{
    public class PlaySpeedTableTests
    {
        /// <summary>
        /// Ten steps is one more than the nine moves between the ends, so the last step tests the
        /// clamp.
        /// </summary>
        private static List<double> Walk(PlaySpeedTable table, double start, bool faster)
        {
            List<double> speeds = new List<double>();
            double speed = start;
            for (int i = 0; i < 10; i++)
            {
                speed = faster ? table.getNextSpeed(speed) : table.getPrevSpeed(speed);
                speeds.Add(speed);
            }
            return speeds;
        }

        [Fact]
        public void StepsThroughEverySpeedAndClampsAtTheEnds()
        {
            PlaySpeedTable table = new PlaySpeedTable();

            // The ninth step reaches 4.0 and the tenth repeats it.
            Assert.Equal(new List<double> { 0.2, 0.3, 0.4, 0.5, 0.7, 1.0, 1.4, 2.0, 4.0, 4.0 }, Walk(table, 0.1, true));
            Assert.Equal(new List<double> { 2.0, 1.4, 1.0, 0.7, 0.5, 0.4, 0.3, 0.2, 0.1, 0.1 }, Walk(table, 4.0, false));
        }

        [Fact]
        public void SpeedNotInTheTableFallsBackToNormalSpeed()
        {
            PlaySpeedTable table = new PlaySpeedTable();

            Assert.Equal(1.0, table.getNextSpeed(0.25));
            Assert.Equal(1.0, table.getPrevSpeed(8.0));
        }
    }
}
