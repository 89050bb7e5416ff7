/*
 * Holds a list of control points and evaluates a piecewise-linear curve through them at a given
 * position. Subclasses supply, through ValueAt, the value returned where no segment covers the
 * position, and Create builds the subclass matching a case-insensitive type name. Points are
 * handed out only as an array copy, so callers cannot change the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Weldelix.AudioFramework.Interfaces;

namespace Weldelix.AudioFramework.Envelope
{
    public abstract class AudioEnvelope : IAudioEnvelope
    {
        private readonly List<PointF> _controlPoints = new List<PointF>();
        private bool _enabled = true;
        public bool Enabled {
            get {
                return _enabled;
            }
            set {
                _enabled = value;
            }
        }

        protected AudioEnvelope ()
        {
            // Two identical points at x 0 and level 1: position 0 yields 1 through the
            // vertical-segment case, and any other position yields the subclass default.
            _controlPoints.Add (new PointF (0, 1.0f));
            _controlPoints.Add (new PointF (0, 1.0f));
        }

        protected AudioEnvelope (int numPoints)
        {
            // A flat zero line from 0 to numPoints; for numPoints 100, any x from 0 to 100 gives
            // 0.
            _controlPoints.Add (new PointF (0, 0));
            _controlPoints.Add (new PointF (numPoints, 0));
        }

        protected AudioEnvelope (IEnumerable<PointF> points)
        {
            _controlPoints.AddRange (points);
        }

        protected AudioEnvelope (IAudioEnvelope e)
        {
            // Copies the source's points into a new list that replaces the field initializer's
            // list.
            _controlPoints = new List<PointF> (e.Points);
            Enabled = e.Enabled;
        }

        public PointF[] Points {
            get {
                return _controlPoints.ToArray ();
            }
        }

        public int PointCount {
            get {
                return _controlPoints.Count;
            }
        }

        public abstract double ValueAt (double position);

        /// <summary>
        /// Unknown names throw NotSupportedException carrying the name, and a null name throws on
        /// ToUpperInvariant.
        /// </summary>
        public static AudioEnvelope Create (string typeName, bool enabled, IEnumerable<PointF> points)
        {
            switch (typeName.ToUpperInvariant ()) {
            case "VOLUME":
                return new VolumeEnvelope (points) {
                    Enabled = enabled
                };
            case "PANNING":
                return new PanningEnvelope (points) {
                    Enabled = enabled
                };
            }

            throw new NotSupportedException (typeName);
        }

        /// <summary>
        /// Walks the segments in list order and uses the first whose closed X range contains x, so
        /// at a shared point the left segment wins; for points (0,0) and (10,1), x 5 gives 0.5.
        /// Fewer than two points, or an x outside every segment, gives defaultY.
        /// </summary>
        protected static double GetPointOnEnvelope (double x, IAudioEnvelope e, double defaultY)
        {
            var points = e.Points;
            if (e.PointCount >= 2) {
                var firstPoint = points [0];

                for (var i = 1; i < points.Length; i++) {
                    var secondPoint = points [i];
                    if (firstPoint.X <= x && x <= secondPoint.X) {

                        return GetPointOnLine (x, firstPoint, secondPoint);

                    } else {
                        // Advances so the next pass tests the segment starting at this point.
                        firstPoint = secondPoint;
                    }
                }
            }

            return defaultY;
        }

        #region Utilities

        /// <summary>
        /// Evaluates the line through a and b at x using slope m and intercept c; a vertical
        /// segment returns b.Y. For a (2,1) and b (4,3), m is 1 and c is -1, so x 3 gives 2.
        /// </summary>
        private static double GetPointOnLine (double x, PointF a, PointF b)
        {
            double deltaX = b.X - a.X;
            if (deltaX == 0) {
                return b.Y;
            }

            var deltaY = b.Y - a.Y;
            var m = deltaY / deltaX;
            var c = a.Y - (m * a.X);
            return (m * x) + c;
        }

        #endregion
    }
}
