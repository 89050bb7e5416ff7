/*
 * Carries left and right meter levels to PlaybackMeterOccurred handlers. The values are fixed by
 * the internal constructor, since both setters are protected.
 */
using System;

namespace Weldelix.AudioFramework.Interfaces
{
    public class PlaybackMeterEventArgs : EventArgs
    {
        #region Member Declarations

        private double _leftChannelLevel;
        private double _rightChannelLevel;

        #endregion

        #region properties

        /// <summary>
        /// BassMixer fills both levels in decibels: 0 at full scale and negative below it.
        /// </summary>
        public double LeftChannelLevel
        {
            get { return _leftChannelLevel; }
            protected set { _leftChannelLevel = value; }
        }

        public double RightChannelLevel
        {
            get { return _rightChannelLevel; }
            protected set { _rightChannelLevel = value; }
        }

        #endregion

        #region constructors

        internal PlaybackMeterEventArgs(double leftChannelLevel, double rightChannelLevel)
        {
            this.LeftChannelLevel = leftChannelLevel;
            this.RightChannelLevel = rightChannelLevel;
        }

        #endregion
    }
}
