/*
 * Keeps one PivotTransient per caller-supplied identity string and redraws the transients when the
 * view changes. AddPivotGraphic either updates the pivot already mapped to that identity, or
 * creates and registers a new one and records its Id. The constructor hooks ViewChanged on the
 * current document, and ClearTransients empties both collections and unhooks the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    //用于进行中心点显示Transient的管理
    public sealed class PivotTransientManager : TransientIntensityManager
    {
        //用于管理中心点文档对应矩阵
        private Dictionary<string, ObjectId> pivotDictionary = new Dictionary<string, ObjectId>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public PivotTransientManager(FactoryDocument doc)
            : base(doc)
        {
            //获取当前显示的最前文档对象
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.CurrentDocument.ViewChanged += Document_ViewChanged;
        }

        //清除Transient
        public override void ClearTransients()
        {
            //基类的清除处理
            base.ClearTransients();
            // The dictionary is cleared along with the base list, so no identity keeps an Id of a
            // removed transient. Afterwards the same identity creates a fresh pivot.
            pivotDictionary.Clear();

            //获取当前显示的最前文档对象
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.CurrentDocument.ViewChanged -= Document_ViewChanged;
        }

        //增加中心要素显示Transient
        public ObjectId AddPivotGraphic(string identity, CoordinateSystem3d coordinate, double intensity = 1)
        {
            ObjectId objId;

            // Example: a first call with "A" creates a pivot and stores its Id. A second call with
            // "A" only moves that pivot to the new coordinate and returns the same Id; its
            // intensity argument is ignored.
            if (pivotDictionary.TryGetValue(identity, out objId))
            {
                //找到对应的中心点指示器信息，进行信息更新
                UpdatePivot(objId, coordinate);
            }
            else
            {
                //未找到对应的中心点指示器信息，新增中心点指示器信息
                objId = AddPivotInternal(coordinate, intensity);
                pivotDictionary.Add(identity, objId);
            }

            return objId;
        }

        //Transient增加实现
        private ObjectId AddPivotInternal(CoordinateSystem3d coordinate, double intensity)
        {
            //构造中心点Transient
            PivotTransient pivotTransient = new PivotTransient(FactoryDocument, coordinate, intensity);

            //将当前graphic显示到Transient上
            AddTransient(pivotTransient);

            // This Id is the key UpdatePivot later uses to find the transient in
            // TransientGraphics.
            return pivotTransient.Id;
        }

        //修改Transient的坐标系配置
        public void UpdatePivot(ObjectId objectId, CoordinateSystem3d coordinate)
        {
            var selPivot = TransientGraphics.FirstOrDefault(p => p.Id == objectId);
            // An Id not found among the managed transients is ignored without error.
            if (selPivot == null)
            {
                return;
            }

            (selPivot as PivotTransient).Update(coordinate);
        }

        // We need to redrawn the transient manually with the ViewChanged event
        private void Document_ViewChanged(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = sender as Autodesk.AutoCAD.ApplicationServices.Document;
            // Transients are recomputed before UpdateScreen, so the refreshed screen shows axes
            // sized for the new view.
            UpdateAllTransients();
            doc.Editor.UpdateScreen();
        }
    }
}
