/*
 * Extension methods on the AutoCAD Editor that convert points and vectors between the current user
 * coordinate system and world coordinates, and write newline-terminated command-line messages.
 * Each UCS-to-WCS call applies the CurrentUserCoordinateSystem matrix directly.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
namespace Autodesk.Factory.AutoCAD.Runtime
{
    public static class EditorExtensions
    {
        public static Point3d Ucs2Wcs(this Editor editor, Point3d ucsPoint)
        {
            return ucsPoint.TransformBy(editor.CurrentUserCoordinateSystem);
        }
        public static Point3d Wcs2Ucs(this Editor editor, Point3d wcsPoint)
        {
            // Applying the inverse of the UCS matrix maps world coordinates back into the current
            // UCS.
            return wcsPoint.TransformBy(editor.CurrentUserCoordinateSystem.Inverse());
        }
        public static Vector3d Ucs2Wcs(this Editor editor, Vector3d ucsVector)
        {
            return ucsVector.TransformBy(editor.CurrentUserCoordinateSystem);
        }
        public static Vector3d Wcs2Ucs(this Editor editor, Vector3d wcsVector)
        {
            return wcsVector.TransformBy(editor.CurrentUserCoordinateSystem.Inverse());
        }
        public static void WriteLineMessage(this Editor editor, string message)
        {
            editor.WriteMessage(message + "\n");
        }
        public static void WriteLineMessage(this Editor editor, string message, params object[] parameter)
        {
            // The parameters are passed to WriteMessage as format arguments, so braces in message
            // act as placeholders.
            editor.WriteMessage(message + "\n", parameter);
        }
    }
}
