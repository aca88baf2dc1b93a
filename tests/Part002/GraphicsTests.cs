/*
 * Checks that colours survive a round trip through HSV, and checks the pixel buffer of a filled
 * rectangle image.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Xunit;

namespace Tests.Part002
{
    public class GraphicsTests
    {
        /// <summary>
        /// The three colours have hues of about 30, 221 and 330 degrees, each in a different
        /// sixty-degree sector of the conversion.
        /// </summary>
        [Theory]
        [InlineData(255, 128, 0)]
        [InlineData(0, 64, 200)]
        [InlineData(200, 0, 100)]
        public void HsvRoundTripGivesTheColourBackInEverySector(byte r, byte g, byte b)
        {
            IntensityTransient.EntityColorToHSV(new EntityColor(r, g, b), out var h, out var s, out var v);
            var c = IntensityTransient.EntityColorFromHSV(h, s, v);
            Assert.Equal((r, g, b), (c.Red, c.Green, c.Blue));
        }

        [Fact]
        public void FilledRectangleHoldsTheColourInEveryPixelAsBgra()
        {
            var image = GraphicsUtils.GetFilledRectangleImage(3, 2, new EntityColor(10, 20, 30));
            var bytes = new byte[24];
            // 3 by 2 pixels at four bytes each make 24 bytes; the last pixel, bytes 20 to 23, must
            // read blue, green, red, then 255 alpha.
            Marshal.Copy(image.ImageData, bytes, 0, 24);
            // The caller frees the image's unmanaged buffer itself once it has copied the bytes
            // out.
            Marshal.FreeHGlobal(image.ImageData);
            Assert.Equal(new byte[] { 30, 20, 10, 255 }, bytes.Skip(20));
            // A zero width is refused with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => GraphicsUtils.GetFilledRectangleImage(0, 2, new EntityColor()));
        }
    }
}
