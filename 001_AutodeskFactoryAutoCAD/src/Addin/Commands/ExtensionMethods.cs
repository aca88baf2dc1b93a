/*
 * Writes a stream's entire content to a file, creating or overwriting it, by rewinding to position
 * zero before copying.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    static class ExtensionMethods
    {
        public static void CopyToFile(this System.IO.Stream inputStream, string outputFilePath)
        {
            using (System.IO.FileStream fs = System.IO.File.Create(outputFilePath))
            {
                inputStream.Position = 0;
                inputStream.CopyTo(fs);
            }
        }
    }
}
