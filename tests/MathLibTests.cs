using System;
using System.Drawing;
using MathLib;
using Xunit;

namespace Tests
{
    public class MathLibTests
    {
        [Fact]
        public void GetDistanceIsEuclidean()
        {
            Assert.Equal(5.0, Math2D.GetDistance(new Point(1, 2), new Point(4, 6)));
            Assert.Equal(5.0, Math2D.GetDistance(new PointF(-1, -2), new PointF(2, 2)), 5);
        }

        [Fact]
        public void RotateTurnsAboutTheCentreAndTruncatesOrRounds()
        {
            PointF turned = Math2D.RotateF(new PointF(20, 10), new PointF(10, 10), Math2D.ToRadians(90));
            Assert.Equal(10, turned.X, 3);
            Assert.Equal(20, turned.Y, 3);
            Assert.Equal(new Point(10, 20), Math2D.Rotate(new PointF(20, 10), new PointF(10, 10), (float)Math.PI / 2));
            Assert.Equal(180f, Math2D.ToDegrees((float)Math.PI), 3);
        }
    }
}
