/*
 * Draws one coordinate axis as transient graphics: a colored line from Origin along Axis, with a
 * filled triangular arrowhead at its end. Draw turns the fixed lengths AxisLength and ArrowLength
 * into world lengths through GetWcsLength at ReferencePoint, then calls DrawAxisLine and
 * DrawAxisArrow. The arrow's tip falls on the line's end point, and its body lies back along the
 * line. Both drawing methods change the viewport's shared sub-entity traits and put them back
 * before they return.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// 坐标轴transient的绘制类
    /// </summary>
    public sealed class AxisTransientHelper
    {
        //定义坐标轴的长度
        private double AxisLength = 100;
        //定义箭头的长度
        private double ArrowLength = 20;

        //取到Factory的Document对象
        private readonly FactoryDocument FactoryDocument;

        //用于i进行坐标轴显示长度的参考点
        private Point3d ReferencePoint = new Point3d(1, 1, 1);

        // 构造函数：设置文档，原点位置，坐标轴位置，坐标轴的颜色，箭头方向
        public AxisTransientHelper(FactoryDocument doc, Point3d origin, Vector3d axis, EntityColor color, Vector3d arrowNormal, double intensity)
        {
            //文档的null检查
            if (doc == null)
                throw new ArgumentNullException("doc");

            //取到Factory的Document对象
            FactoryDocument = doc;

            //设置成员变量的值
            Origin = origin;
            // Only the direction of Axis matters: the line and the arrow both use Axis.GetNormal()
            // scaled by the world length, so its magnitude is dropped.
            Axis = axis;
            Color = color;
            // The triangle spreads along ArrowNormal × Axis. A vector parallel to Axis gives a
            // zero cross product, and the arrow collapses to a line.
            ArrowNormal = arrowNormal;
        }

        // Native Document
        private Document Document
        {
            get { return FactoryDocument.NativeDocument; }
        }

        #region 属性
        //坐标轴的原点
        private Point3d Origin
        {
            get;
            set;
        }

        //坐标轴的位置
        private Vector3d Axis
        {
            get;
            set;
        }

        //箭头指示方
        private Vector3d ArrowNormal
        {
            get;
            set;
        }

        //坐标轴的颜色
        private EntityColor Color
        {
            get;
            set;
        }
        #endregion

        // 绘制坐标轴
        public void Draw(ViewportDraw vd)
        {
            //绘制坐标线
            DrawAxisLine(vd, Origin, Axis);

            //根据参考要素的大小，计算出坐标轴全局大小
            double wcsLength = vd.GetWcsLength(ReferencePoint, AxisLength);

            //计算箭头要素的起点位置
            Point3d arrowBottomPoint = Origin.Add(wcsLength * Axis.GetNormal());

            //根据参考要素的大小，计算出箭头的全局长度
            double arrowLength = vd.GetWcsLength(ReferencePoint, ArrowLength);

            //绘制箭头要素
            DrawAxisArrow(vd, arrowBottomPoint, Axis, ArrowNormal, arrowLength);
        }

        //绘制坐标轴主体部分
        private void DrawAxisLine(ViewportDraw vd, Point3d origin, Vector3d axis)
        {
            //根据参考要素的大小，计算出坐标轴全局大小
            double wcsLength = vd.GetWcsLength(ReferencePoint, AxisLength);

            //计算坐标轴的末端点
            Point3d endPoint = origin.Add(wcsLength * axis.GetNormal());

            //绘制坐标线
            DrawAxisLine(vd, origin, endPoint);
        }

        //补充绘制两个起始点之间的直线
        private void DrawAxisLine(ViewportDraw vd, Point3d startPoint, Point3d endPoint)
        {
            //构建两点间的点集
            Point3dCollection line = new Point3dCollection()
            {
                startPoint,
                endPoint,
            };

            //取得当前颜色
            EntityColor currentColor = vd.SubEntityTraits.TrueColor;
            // Line weight is saved along with color because both are set on the shared
            // SubEntityTraits. Restoring them keeps later drawing in the same viewport call from
            // inheriting this line's 0.30 weight.
            LineWeight currentLineWeight = vd.SubEntityTraits.LineWeight;

            //将传入的颜色值设置为当前颜色
            vd.SubEntityTraits.TrueColor = Color;
            vd.SubEntityTraits.LineWeight = LineWeight.LineWeight030;

            //根据点集绘制直线
            vd.Geometry.Polyline(line, UnitNormal, IntPtr.Zero);

            //还原进入时的颜色值
            vd.SubEntityTraits.TrueColor = currentColor;
            vd.SubEntityTraits.LineWeight = currentLineWeight;
        }

        //绘制坐标轴箭头部分
        private void DrawAxisArrow(ViewportDraw vd, Point3d position, Vector3d direction, Vector3d arrowNormal, double length)
        {
            //忽略长度为0的情况
            if (direction.IsZeroLength())
                return;

            //取得当前颜色
            EntityColor currentColor = vd.SubEntityTraits.TrueColor;
            FillType currentFillType = vd.SubEntityTraits.FillType;

            //将传入的颜色值设置为当前颜色
            vd.SubEntityTraits.TrueColor = Color;
            // FillAlways makes the three-point Polygon render as a solid triangle rather than an
            // outline.
            vd.SubEntityTraits.FillType = FillType.FillAlways;

            //获取箭头方向的标准化向量
            Vector3d vNormal = direction.GetNormal();

            //箭头所指的法线方向
            Vector3d vPerpendicular = arrowNormal.CrossProduct(vNormal);

            //计算箭头的两边的位置值
            vPerpendicular = (length / 6) * vPerpendicular;
            // Example: Axis along X, ArrowNormal Z, world arrow length 20. vNormal becomes
            // (20,0,0) and vPerpendicular becomes Z×X = Y scaled to (0,3.33,0). The cross product
            // is not normalized, so the width also shrinks as ArrowNormal tilts toward the
            // direction.
            vNormal = length * vNormal;

            // The base centre is found by going back from the tip. With the tip at (100,0,0) it is
            // (80,0,0), so the arrow covers the last 20 units of the line.
            Point3d bottomPoint = position.Subtract(vNormal);

            // This gives corners (80,3.33,0) and (80,-3.33,0). The half-width is length/6, so the
            // base is one third as wide as the arrow is long.
            Point3d point1 = bottomPoint.Add(vPerpendicular);
            Point3d point2 = bottomPoint.Subtract(vPerpendicular);

            using (Point3dCollection points = new Point3dCollection() { point1, point2, position })
            {
                //根据点集绘制箭头
                vd.Geometry.Polygon(points);
            }

            //还原进入时的颜色值
            vd.SubEntityTraits.TrueColor = currentColor;
            vd.SubEntityTraits.FillType = currentFillType;
        }

        /// <summary>
        /// Every axis line passes this fixed +Z normal to Polyline, whatever direction the axis
        /// points.
        /// </summary>
        private static readonly Vector3d UnitNormal = new Vector3d(0, 0, 1);
    }
}
