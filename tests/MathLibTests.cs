/*
 * Checks Math2D's distance, rotation and angle conversion, and reaches the Bits.ToBinary helper by
 * reflection from the same assembly.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using MathLib;
using Xunit;

namespace Tests
{
    public class MathLibTests
    {
        [Fact]
        public void GetDistanceIsEuclidean()
        {
            // (1,2) and (4,6) differ by 3 and 4, so the distance is 5; the float pair is compared
            // to 5 decimals.
            Assert.Equal(5.0, Math2D.GetDistance(new Point(1, 2), new Point(4, 6)));
            Assert.Equal(5.0, Math2D.GetDistance(new PointF(-1, -2), new PointF(2, 2)), 5);
        }

        [Fact]
        public void RotateTurnsAboutTheCentreAndTruncatesOrRounds()
        {
            // The offset (10,0) from the centre, turned 90 degrees, becomes (0,10), so the point
            // lands at (10,20).
            PointF turned = Math2D.RotateF(new PointF(20, 10), new PointF(10, 10), Math2D.ToRadians(90));
            Assert.Equal(10, turned.X, 3);
            Assert.Equal(20, turned.Y, 3);
            Assert.Equal(new Point(10, 20), Math2D.Rotate(new PointF(20, 10), new PointF(10, 10), (float)Math.PI / 2));
            Assert.Equal(180f, Math2D.ToDegrees((float)Math.PI), 3);
        }

        [Fact]
        public void ToBinaryWritesEveryBitOfALongMostSignificantFirst()
        {
            MethodInfo toBinary = typeof(Math2D).Assembly.GetType("MathLib.Bits").GetMethod("ToBinary");
            // One byte per bit, most significant first: 5 in four bits is 0101.
            Assert.Equal(new byte[] { 0, 1, 0, 1 }, (byte[])toBinary.Invoke(null, new object[] { 5L, 4 }));
            // Bit 40 comes out first and bit 0 last; a sum of 2 shows that no other bit is set.
            byte[] bits = (byte[])toBinary.Invoke(null, new object[] { (1L << 40) + 1, 41 });
            Assert.Equal(1, bits[0]);
            Assert.Equal(1, bits[40]);
            Assert.Equal(2, bits.Sum(b => b));
        }
    }
}
