/*
 * Shows a pivot as three colored axes, X red, Y green and Z blue, built from one
 * CoordinateSystem3d. The constructor stores the document and intensity, then calls Update, which
 * replaces all three AxisTransientHelper objects. SubViewportDraw then asks each helper to draw
 * itself.
 */
using System;

using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using System.Drawing;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    //中心点显示Transient
    public sealed class PivotTransient : IntensityTransient
    {
        //Factory Document
        private readonly FactoryDocument FactoryDocument;

        /// <summary>
        /// 构造函数
        /// </summary>
        public PivotTransient(FactoryDocument doc, CoordinateSystem3d coordinate, double intensity)
            : base(intensity)
        {
            //文档的null检查
            if (doc == null)
                throw new ArgumentNullException("doc");

            //取到Factory的Document对象
            FactoryDocument = doc;

            //设置显示强度
            Intensity = intensity;

            //根据传入的参数，构建用于显示的坐标轴
            Update(coordinate);
        }

        // Native Document
        private Autodesk.AutoCAD.ApplicationServices.Document Document
        {
            get { return FactoryDocument.NativeDocument; }
        }

        //中心点的坐标系
        private CoordinateSystem3d Coordinate
        {
            get;
            set;
        }

        //X轴方向显示transient
        private AxisTransientHelper XAxisTrisent
        {
            get;
            set;
        }

        //Y轴方向显示transient
        private AxisTransientHelper YAxisTrisent
        {
            get;
            set;
        }

        //Z轴方向显示transient
        private AxisTransientHelper ZAxisTrisent
        {
            get;
            set;
        }

        // 根据传入的坐标系，更新坐标轴
        public void Update(CoordinateSystem3d coordinate)
        {
            // Update builds new helpers rather than editing the old ones, so each call fully
            // replaces origin, directions and colors. Nothing here triggers a redraw.
            Coordinate = coordinate;

            //红色X坐标轴Transient
            Autodesk.AutoCAD.Colors.EntityColor color = System2EntityColor(System.Drawing.Color.Red);
            // The X and Y arrows both use the Z axis as their normal. For an orthogonal system
            // their triangles therefore open in the XY plane, since Z×X = Y and Z×Y = -X.
            XAxisTrisent = new AxisTransientHelper(FactoryDocument, Coordinate.Origin, Coordinate.Xaxis, color, coordinate.Zaxis.GetNormal(), Intensity);

            //绿色Y坐标轴Transient
            color = System2EntityColor(System.Drawing.Color.Green);
            YAxisTrisent = new AxisTransientHelper(FactoryDocument, Coordinate.Origin, Coordinate.Yaxis, color, coordinate.Zaxis.GetNormal(), Intensity);

            //蓝色Z坐标轴Transient
            color = System2EntityColor(System.Drawing.Color.Blue);
            // Z cannot serve as its own arrow normal, because the cross product would be zero. X
            // is used instead, so the triangle spreads along X×Z = -Y.
            ZAxisTrisent = new AxisTransientHelper(FactoryDocument, Coordinate.Origin, Coordinate.Zaxis, color, coordinate.Xaxis.GetNormal(), Intensity);
        }

        //填充Transient描画属性
        protected override int SubSetAttributes(DrawableTraits traits)
        {
            // Returning 0 adds no drawable attribute flags.
            return 0;
        }

        //进行各个方向坐标轴的绘制
        protected override void SubViewportDraw(ViewportDraw vd)
        {
            //绘制X轴坐标线段
            XAxisTrisent.Draw(vd);
            // All three helpers are set here, because the constructor calls Update before the
            // object can be drawn.
            YAxisTrisent.Draw(vd);
            ZAxisTrisent.Draw(vd);
        }

        //进行初始化操作
        protected override bool SubWorldDraw(WorldDraw wd)
        {
            //透视变换属性
            wd.Geometry.PushPositionTransform(PositionBehavior.World, Point3d.Origin);

            // Returning false makes the graphics system go on to call SubViewportDraw. That call
            // supplies the ViewportDraw the helpers need for per-view lengths.
            return false;
        }

        protected override void OnDeviceInput(Autodesk.AutoCAD.EditorInput.DeviceInputEventArgs e)
        {
            base.OnDeviceInput(e);
        }

        protected override void OnPointInput(Autodesk.AutoCAD.EditorInput.PointInputEventArgs e)
        {
            base.OnPointInput(e);
        }
    }
}
