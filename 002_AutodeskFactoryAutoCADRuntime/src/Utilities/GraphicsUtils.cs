/*
 * Builds a solid-colour image of the given size: one opaque BGRA pixel is written to unmanaged
 * memory, copied into a byte array, and those bytes are repeated across a newly allocated block
 * that ImageBGRA32 wraps.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
 public static class GraphicsUtils
 {
  public static ImageBGRA32 GetFilledRectangleImage(uint width, uint height, EntityColor entityColor)
  {
   if (width < 1) throw new ArgumentOutOfRangeException("width");
   if (height < 1) throw new ArgumentOutOfRangeException("height");

   var pixel = new PixelBGRA32(entityColor.Blue, entityColor.Green, entityColor.Red, 255);

   uint pixelSize = (uint)Marshal.SizeOf(pixel);
   uint pixelCount = width * height;

   var iINt = Marshal.AllocHGlobal((int)pixelSize);

   // On success this block goes to the returned image and is not freed here; the catch frees it
   // only when filling or wrapping fails.
   IntPtr imageData = Marshal.AllocHGlobal((int)(pixelSize * pixelCount));

   try
   {
    Marshal.StructureToPtr(pixel, iINt, false);

    byte[] temp = new byte[pixelSize];

    // Copy to Image byte array
    Marshal.Copy(iINt, temp, 0, (int)pixelSize);

    // Each pass writes one pixel at offset i * pixelSize; a 2 x 3 image gets six copies.
    for (int i = 0; i < pixelCount; ++i)
    {
     Marshal.Copy(temp, 0, imageData + (int)(i * pixelSize), (int)pixelSize);
    }

    var image = new ImageBGRA32(width, height, imageData);
    return image;
   }
   catch
   {
    Marshal.FreeHGlobal(imageData);
    throw;
   }
   finally
   {
    Marshal.FreeHGlobal(iINt);
   }
  }
 }
}
