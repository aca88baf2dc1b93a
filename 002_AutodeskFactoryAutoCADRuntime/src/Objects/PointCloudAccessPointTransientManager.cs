/*
 * Keeps one on-screen transient marker set per point cloud in a document's model space, built from
 * the scan origins of that cloud's valid sub-scans. The constructor builds markers for point
 * clouds that already exist and then subscribes to database and document events. Appended, erased
 * and modified point cloud entities add, remove or rebuild their entry in a map from each
 * access-point collection to its transient. REGEN and view changes redraw every transient, and
 * Dispose unsubscribes and erases them all.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Factory.AutoCAD.DatabaseExtension;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.Utils.PointCloud;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Factory.AutoCAD.Core;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    public class PointCloudAccessPointTransientManager : PointCloudAccessPointManager, IDisposable
    {
        private FactoryDocument m_document;

        /// <summary>
        /// Each key is the access-point collection for one point cloud entity, and each value is
        /// the transient that draws it. Lookups by entity do a linear search over the keys,
        /// comparing PointCloudEntity with the entity's ObjectId.
        /// </summary>
        private IDictionary<PointCloudAccessPoints, PointCloudAccessPointTransient> MapPointCloudAccessPoints { get; set; }

        private TransientManager m_transientMgr;

        public FactoryDocument FactoryDocument { get { return m_document; } }

        public Document Document { get { return m_document == null ? null : m_document.NativeDocument; } }
        /// <summary>
        /// Returns the live key collection of the map, not a copy, and null once the map has been
        /// cleared or disposed.
        /// </summary>
        public override ICollection<PointCloudAccessPoints> ActiveAccessPoints
        {
            get
            {
                if (MapPointCloudAccessPoints == null) return null;
                return MapPointCloudAccessPoints.Keys;
            }
        }

        /// <summary>
        /// True as soon as any access point of any tracked cloud has an existing RCC file at its
        /// ScanPath. It is false when the map is null or no scan file is found.
        /// </summary>
        public bool HasIndicator
        {
            get
            {
                if (MapPointCloudAccessPoints == null)
                {
                    return false;
                }

                foreach (var pcIndicator in MapPointCloudAccessPoints)
                {
                    var pcAps = pcIndicator.Key;
                    foreach (var ap in pcAps)
                    {
                        if (PointCloudAccessPointsUtils.IsRCCFileExist(ap.ScanPath)) return true;
                    }
                }

                return false;
            }
        }

        public PointCloudAccessPoint HoveredAccessPoint { get; set; }
        public PointCloudAccessPoints HoveredAccessPoints { get; set; }

        /// <summary>
        /// The order matters: the map and transient manager must exist before
        /// EnumerateExistingPointClouds, which adds entries and transients. Events are hooked only
        /// afterwards, so the first pass is not repeated by event handlers.
        /// </summary>
        public PointCloudAccessPointTransientManager(FactoryDocument doc)
        {
            m_document = doc;
            MapPointCloudAccessPoints = new Dictionary<PointCloudAccessPoints, PointCloudAccessPointTransient>();
            m_transientMgr = TransientManager.CurrentTransientManager;
            EnumerateExistingPointClouds();
            Start();
        }

        /// <summary>
        /// Clouds that fail the suitability check get no entry. If the sub-scan query returns null,
        /// no entry is made either. Sub-scans whose access point can't be created are skipped, so a
        /// cloud can still get a transient with fewer points or none.
        /// </summary>
        private void OnPointCloudAppended(PointCloudEx pcEntity)
        {
            if (null == pcEntity) throw new ArgumentNullException("pcEntity");

            if (false == PointCloudAccessPointsUtils.IsPointCloudSuitable(pcEntity))
            {
                return;
            }

            var accessPoints = new PointCloudAccessPoints();
            accessPoints.PointCloudEntity = pcEntity.ObjectId;
            accessPoints.PointCloudFilePath = pcEntity.ActiveFileName;

            var validSubScans = PointCloudAccessPointsUtils.GetValidSubScans(pcEntity, false);
            if (validSubScans == null) return;
            foreach (var subScan in validSubScans)
            {
                var apoint = CreatePointCloudAccessPoint(pcEntity, subScan.Guid);
                if (apoint != null)
                {
                    accessPoints.Add(apoint);
                }
            }

            var transient = new PointCloudAccessPointTransient(this, accessPoints);
            MapPointCloudAccessPoints[accessPoints] = transient;
            this.AddNewTransient(transient);
        }

        /// <summary>
        /// Erases and disposes the transient before dropping the map entry, since the transient is
        /// only reachable through the map. An entity with no entry is ignored.
        /// </summary>
        private void OnPointCloudErased(PointCloudEx pcEntity)
        {
            if (null == pcEntity) throw new ArgumentNullException("pcEntity");

            var pair = MapPointCloudAccessPoints.Keys.FirstOrDefault(i => (ObjectId)i.PointCloudEntity == pcEntity.ObjectId);
            if (null != pair)
            {
                var transient = MapPointCloudAccessPoints[pair];
                ClearTransient(transient);
                MapPointCloudAccessPoints.Remove(pair);
                pair = null;
            }
        }

        /// <summary>
        /// Clears and refills the existing key collection in place, so the map entry and the
        /// collection given to the transient at creation keep the same identity. If the sub-scan
        /// query returns null, the collection stays empty and the transient is not updated.
        /// </summary>
        private void OnPointCloudModified(PointCloudEx pcEntity)
        {
            if (null == pcEntity) throw new ArgumentNullException("pcEntity");

            var pair = MapPointCloudAccessPoints.Keys.FirstOrDefault(i => (ObjectId)i.PointCloudEntity == pcEntity.ObjectId);
            if (null != pair)
            {
                pair.Clear();

                var validSubScans = PointCloudAccessPointsUtils.GetValidSubScans(pcEntity, false);
                if (validSubScans == null) return;
                foreach (var subScan in validSubScans)
                {
                    var apoint = CreatePointCloudAccessPoint(pcEntity, subScan.Guid);
                    if (apoint != null)
                    {
                        pair.Add(apoint);
                    }
                }

                var transient = MapPointCloudAccessPoints[pair];
                UpdateTransient(transient);
            }
        }

        /// <summary>
        /// Returns null when the cloud is not loaded or when any step throws, so callers only need
        /// a null check.
        /// </summary>
        private PointCloudAccessPoint CreatePointCloudAccessPoint(PointCloudEx pcEntity, string scanGuid)
        {
            if (null == pcEntity) throw new ArgumentNullException("pcEntity");
            if (string.IsNullOrEmpty(scanGuid)) throw new ArgumentNullException("scanGuid");

            try
            {
                if (false == PointCloudInteropUtils.IsPointCloudLoaded(pcEntity))
                {
                    return null;
                }

                // The scan origin is transformed by the entity's Ecs matrix, placing the marker
                // where the cloud sits in the drawing rather than in the scan's own coordinates.
                var apoint = new PointCloudAccessPoint
                {
                    ScanOrigin = PointCloudInteropUtils.GetScanOrigin(pcEntity, scanGuid).TransformBy(pcEntity.Ecs),
                    ScanPath = GetScanPath(pcEntity, scanGuid),
                };
                // For a scan path ending in scan01.rcs, ScanName becomes scan01.
                apoint.ScanName = Path.GetFileNameWithoutExtension(apoint.ScanPath);
                apoint.ScanId = scanGuid;

                return apoint;
            }
            catch (System.Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Opens the cloud's definition object read-only in a short transaction to read the path
        /// for one scan GUID.
        /// </summary>
        private String GetScanPath(PointCloudEx pcEntity, string scanGuid)
        {
            if (null == pcEntity) throw new ArgumentNullException("pcEntity");
            if (scanGuid == null) throw new ArgumentNullException("scanGuid");

            using (var trans = Document.Database.TransactionManager.StartTransaction())
            {
                var pcddex = trans.GetObject(pcEntity.PointCloudDefExId, OpenMode.ForRead) as PointCloudDefEx;
                var ret = pcddex.getRcsFilePath(scanGuid);

                trans.Commit();
                return ret;
            }
        }

        /// <summary>
        /// Does nothing without a document. All model-space clouds are opened in one read
        /// transaction and passed through the same path as newly appended ones.
        /// </summary>
        protected void EnumerateExistingPointClouds()
        {
            if (this.Document == null)
                return;

            var pointClouds = PointCloudUtils.GetPointCloudsInModelSpace(this.Document.Database);
            using (var trans = this.Document.Database.TransactionManager.StartTransaction())
            {
                foreach (var ptcloudId in pointClouds)
                {
                    var uds = trans.GetObject(ptcloudId, OpenMode.ForRead) as PointCloudEx;
                    OnPointCloudAppended(uds);
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// Only REGEN triggers a refresh of all transients. Every other command is ignored.
        /// </summary>
        void m_document_CommandEnded(object sender, CommandEventArgs e)
        {
            if (e.GlobalCommandName != "REGEN")
            {
                return;
            }
            using (var trans = this.Document.TransactionManager.StartTransaction())
            {
                this.UpdateTransients();
                trans.Commit();
            }
        }

        /// <summary>
        /// Skips work when there is nothing to draw and ignores view changes from other documents.
        /// After updating, the editor screen is refreshed so the markers show at once.
        /// </summary>
        void m_document_ViewChanged(object sender, EventArgs e)
        {
            if (this.MapPointCloudAccessPoints == null || this.MapPointCloudAccessPoints.Count == 0)
            {
                return;
            }

            Document doc = sender as Document;
            if (doc == this.Document)
            {
                this.UpdateTransients();
                doc.Editor.UpdateScreen();
            }
        }
        /// <summary>
        /// Guarded by m_document, which is set to null at the end, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_document != null)
            {
                Stop();
                m_transientMgr = null;
                MapPointCloudAccessPoints = null;
                m_document = null;
            }
        }

        /// <summary>
        /// Every handler added here is removed in Stop. The two lists must be kept in step, or the
        /// handlers stay attached after disposal.
        /// </summary>
        private void Start()
        {
            this.Document.CommandEnded += m_document_CommandEnded;
            this.Document.Database.ObjectErased += OnObjectErased;
            this.Document.Database.ObjectAppended += OnObjectAppended;
            this.Document.Database.ObjectModified += OnObjectModified;
            this.Document.ViewChanged += m_document_ViewChanged;
        }

        /// <summary>
        /// Hide runs first, so the transients are erased and the map is set to null before the
        /// handlers are detached.
        /// </summary>
        private void Stop()
        {
            this.Hide();

            this.Document.CommandEnded -= m_document_CommandEnded;
            this.Document.Database.ObjectErased -= OnObjectErased;
            this.Document.Database.ObjectAppended -= OnObjectAppended;
            this.Document.Database.ObjectModified -= OnObjectModified;
            this.Document.ViewChanged -= m_document_ViewChanged;
        }

        public void Show(bool bClearTransients = false)
        {
        }

        public void Hide()
        {
            this.ClearTransients();
        }

        private void OnObjectErased(object sender, ObjectErasedEventArgs e)
        {
            var pcEntity = e.DBObject as PointCloudEx;
            if (null == pcEntity)
            {
                return;
            }

            // The active document's command name tells an unerase from UNDO or MREDO apart from
            // other unerases.
            var mgdDoc = AcadApp.DocumentManager.MdiActiveDocument;
            var cmd = mgdDoc.CommandInProgress;

            //modify the point cloud, just 1 scan, the point cloud will be erased (OnObjectErased) and appended (OnObjectAppeneded). So, it needs to call OnPointCloudModified to update

            if (e.Erased) //new erasures, including modify (just one scan, might erase the point cloud on OnObjectErased)
            {
                OnPointCloudErased(pcEntity);
            }
            else //Erased flag is false means this action is an unerase
            {
                var com = cmd as string;
                if (com == "UNDO" || com == "MREDO") //(just one scan, no erasure, but becoming erased for modification on OnObjectErased), so the command should be undo or mremove
                {
                    //The operation that redelivers the same point cloud has downside, especially when the point cloud instance is from recap deliver. The point cloud entity deliverred will be different, and will lead to the duplications.
                    OnPointCloudAppended(pcEntity);
                }
            }
        }

        /// <summary>
        /// Non-point-cloud objects are ignored. Point clouds go through the same suitability check
        /// as at startup.
        /// </summary>
        private void OnObjectAppended(object sender, ObjectEventArgs e)
        {
            var pcEntity = e.DBObject as PointCloudEx;
            if (null == pcEntity)
            {
                return;
            }

            OnPointCloudAppended(pcEntity);
        }

        private void OnObjectModified(object sender, ObjectEventArgs e)
        {
            var pcEntity = e.DBObject as PointCloudEx;
            if (null == pcEntity)
            {
                return;
            }

            // Only objects flagged as modified cause the cloud's access points to be rebuilt.
            if (false == e.DBObject.IsModified)
            {
                return;
            }

            OnPointCloudModified(pcEntity);
        }

        /// <summary>
        /// Builds a new empty collection on each read, and the same empty collection is passed to
        /// add, update and erase calls alike.
        /// </summary>
        protected IntegerCollection Viewports
        {
            get
            {
                return new IntegerCollection();
            }
        }

        /// <summary>
        /// The transient is drawn in DirectShortTerm mode, with the subdrawing mode value and
        /// viewport collection passed as given.
        /// </summary>
        public void AddNewTransient(PointCloudAccessPointTransient transient)
        {
            m_transientMgr.AddTransient(transient, TransientDrawingMode.DirectShortTerm,
                128, Viewports);
        }

        /// <summary>
        /// Redraws the transient of every tracked cloud, so it expects the map to be non-null.
        /// </summary>
        public void UpdateTransients()
        {
            foreach (var pair in this.MapPointCloudAccessPoints.Values)
            {
                this.UpdateTransient(pair);
            }
        }

        public void UpdateTransient(PointCloudAccessPointTransient transient)
        {
            if (null == transient)
            {
                throw new ArgumentNullException("transient is null");
            }

            m_transientMgr.UpdateTransient(transient, Viewports);
        }

        /// <summary>
        /// Erases every transient and then sets the map to null rather than emptying it. Members
        /// that read the map treat null as having nothing to show.
        /// </summary>
        public void ClearTransients()
        {
            foreach (var pair in this.MapPointCloudAccessPoints.Values)
            {
                this.ClearTransient(pair);
            }
            this.MapPointCloudAccessPoints = null;
        }

        /// <summary>
        /// Removes the transient from the transient manager before disposing it, so the manager
        /// never keeps a disposed object.
        /// </summary>
        public void ClearTransient(PointCloudAccessPointTransient transient)
        {
            if (null == transient)
            {
                throw new ArgumentNullException("transient is null");
            }

            m_transientMgr.EraseTransient(transient, Viewports);
            transient.Dispose();
        }
    }
}
