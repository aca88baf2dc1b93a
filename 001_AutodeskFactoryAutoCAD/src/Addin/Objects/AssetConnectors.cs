using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using KDTree;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>
    /// AssetConnectors class used to show the connectors of asset dynamic block entities.
    /// It manages the creation, management, updating and matching of all connectors
    /// in a drawing.
    /// </summary>
    public class AssetConnectors
    {
        /// <summary>
        /// The editor the connectors are shown in.
        /// </summary>
        Editor m_editor;

        /// <summary>
        /// The dynamic block being dragged.
        /// </summary>
        BlockReference m_dragingBlock;

        /// <summary>
        /// Whether or not connectors should be drawn.
        /// </summary>
        bool m_showConnectors;

        /// <summary>
        /// Raised when a connector was clicked.
        /// </summary>
        public event EventHandler<ConnectorEventArgs> ConnectorClicked;

        /// <summary>
        /// Raised when the mouse entered a connector's area.
        /// </summary>
        public event EventHandler<ConnectorEventArgs> ConnectorOnMouseEnter;

        /// <summary>
        /// Raised when the mouse left a connector's area.
        /// </summary>
        public event EventHandler<ConnectorEventArgs> ConnectorOnMouseLeave;

        /// <summary>
        /// The list of static (visible) connectors.
        /// </summary>
        List<Connector> m_staticConnectors = new List<Connector>();

        /// <summary>
        /// The list of dynamic (hidden) connectors, that belong to the 
        /// dynamic block being moved.
        /// </summary>
        List<Connector> m_dynamicConnectors = new List<Connector>();

        /// <summary>
        /// A list of all connectors read from the model space.
        /// </summary>
        List<Connector> m_allConnectors = new List<Connector>();

        /// <summary>
        /// A KDTree used to keep a hierarchical list of connectors as they are read
        /// so that we can quickly match objects that are connected to one another.
        /// </summary>
        KDTree.KDTree<Connector> m_kdTree = new KDTree.KDTree<Connector>(3);

        /// <summary>
        /// Temporary dictionary used to cache connector positions relative to the
        /// current block.
        /// </summary>
        private Dictionary<ObjectId, ConnectorsData> m_blockTableIdToConnectosData =
            new Dictionary<ObjectId, ConnectorsData>();

        /// <summary>
        /// Constructor for the AssetConnectors class.
        /// </summary>
        /// <param name="jigBlock">A dynamic block added to the dwg as a BlockReference.</param>
        public AssetConnectors(Editor editor, BlockReference jigBlock)
        {
           // The editor and dragged block must be set before ParseConnectors runs, because parsing
           // compares each inner block with m_dragingBlock and sorts connectors into the dynamic
           // or static lists.
           m_editor = editor;
           m_dragingBlock = jigBlock;

           ConnectorsData data = ConnectorUtils.GetConnectorsData(m_dragingBlock);
           // A block with no connector transforms, or with no connector data at all, turns drawing
           // and updating of connectors off for the whole session.
           m_showConnectors = (data != null) ? data.Transforms.Count > 0 : false;

           // Every connector in model space is read once here, so connectors on equipment placed
           // after construction are not known to this instance.
           ParseConnectors(m_editor.Document.Database);
        }

        /// <summary>
        /// Fires the ConnectorClicked event.
        /// </summary>
        /// <param name="connector">The connector which was clicked.</param>
        public void FireConnectorClickEvent(Connector connector)
        {
            // Copying the delegate first means a handler that unsubscribes on another thread
            // between the null check and the call cannot cause a null reference.
            EventHandler<ConnectorEventArgs> temp = ConnectorClicked;
            if (temp != null)
            {
                temp(this, new ConnectorEventArgs(connector));
            }
        }

        /// <summary>
        /// Fires the ConnectorMouseEnter event.
        /// </summary>
        /// <param name="connector">The connector upon whom the mouse entered.</param>
        public void FireConnectorMouseEnter(Connector connector)
        {
            EventHandler<ConnectorEventArgs> temp = ConnectorOnMouseEnter;
            if (temp != null)
            {
                temp(this, new ConnectorEventArgs(connector));
            }
        }

        /// <summary>
        /// Fires the ConnectorMouseLeave event.
        /// </summary>
        /// <param name="connector">The connector who the mouse left.</param>
        public void FireConnectorMouseLeave(Connector connector)
        {
            EventHandler<ConnectorEventArgs> temp = ConnectorOnMouseLeave;
            if (temp != null)
            {
                temp(this, new ConnectorEventArgs(connector));
            }
        }

        /// <summary>
        /// Whether or not connectors should be drawn.
        /// </summary>
        public bool ShowConnectors
        {
            get
            {
                return m_showConnectors;
            }
            set
            {
                m_showConnectors = value;
            }
        }

        /// <summary>
        /// The list of static (visible) connectors.
        /// </summary>
        public List<Connector> StaticConnectors
        {
            get
            {
                return m_staticConnectors;
            }
        }

        /// <summary>
        /// The list of dynamic (hidden) connectors, that belong to the 
        /// dynamic block being moved.
        /// </summary>
        public List<Connector> DynamicConnectors
        {
            get
            {
                return m_dynamicConnectors;
            }
        }

        /// <summary>
        /// Draws all the static connectors in the model space.
        /// </summary>
        public void DrawTargetConnectors()
        {
            // When connectors are hidden, nothing is drawn, even if the static list has entries.
            if (!m_showConnectors)
            {
                return;
            }

            m_staticConnectors.ForEach(n => n.Draw());
        }

        /// <summary>
        /// Draws the Dynamic connectors.
        /// </summary>
        public void DrawDynamicConnectors()
        {
            // This method ignores m_showConnectors, unlike the other draw, update and clear
            // methods, so callers decide whether dynamic connectors are drawn.
            m_dynamicConnectors.ForEach(n => n.Draw());
        }

        /// <summary>
        /// Updates the Dynamic Connectors. Used after any changes to the parent 
        /// transformations of the dynamic block.
        /// </summary>
        public void UpdateDynamicConnectors()
        {
            if (!m_showConnectors)
            {
                return;
            }

            m_dynamicConnectors.ForEach(n => n.Update());
        }

        /// <summary>
        /// Clears all the static and dynamic connectors from the model space.
        /// </summary>
        public void ClearConnectors()
        {
            // When connectors are hidden, nothing is cleared, because nothing was drawn.
            if (!m_showConnectors)
            {
                return;
            }

            m_staticConnectors.ForEach(n => n.Clear());
            ClearDynamicConnectors();
        }

        /// <summary>
        /// Converts a pixel distance to an AutoCAD model space distance.
        /// </summary>
        /// <param name="pixels">The pixel distance input.</param>
        /// <returns>The computed distance in AutoCAD model space from the given pixel distance.</returns>
        private double PixelsToDistance(int pixels) 
        {
           // The distance between two screen points a given number of pixels apart, converted to
           // world points, gives the model length of that many pixels at the current zoom.
           System.Drawing.Point zeroPoint = new System.Drawing.Point(0, 0);
           System.Drawing.Point pickPoint = new System.Drawing.Point(0, pixels);
           Point3d zeroPointInModel = m_editor.PointToWorld(zeroPoint, 0);
           Point3d pickPointInModel = m_editor.PointToWorld(pickPoint, 0);
           return pickPointInModel.DistanceTo(zeroPointInModel);
        }

        /// <summary>
        /// Tries to match a currently dynamic connector with a static connector in the model space.
        /// </summary>
        /// <returns>A pair of connectors, the first of which is the source connector and the second
        /// would be the target connector.</returns>
        public Tuple<Connector, Connector> TryMatchConnector()
        {
            foreach (Connector rConnector in m_dynamicConnectors)
            {
                // Get the current connector position.
                double[] point = rConnector.WCS.Translation.ToArray();

                Connector matchedConnector = null;

                // Get the best candidate connectors (including dynamic connectors since we
                // will be dragging them all). No need to sort the connectors as we are using
                // the maxCount parameter in NearestNeighbors to only take the closest one.
                double radius = PixelsToDistance(FactoryApplication.AppPreferences.SnapTolerance);
                // The tree search radius is squared here because the radius argument is compared
                // against squared distance. For example, a tolerance of 0.5 model units is passed
                // as 0.25.
                NearestNeighbour<Connector> neighbours = m_kdTree.NearestNeighbors(point, 100, radius * radius);
                while (neighbours.MoveNext())
                {
                   // Dynamic connectors and connectors that were removed as connected pairs are
                   // also stored in the tree, so only entries still in the static list count as
                   // snap targets.
                   if (m_staticConnectors.Contains(neighbours.Current))
                   {
                     matchedConnector = neighbours.Current;
                     break;
                   }
                }

                // The first dynamic connector, in list order, that has a static target nearby
                // wins, even if a later dynamic connector has a closer target.
                if (matchedConnector != null)
                {
                    return new Tuple<Connector, Connector>(rConnector, matchedConnector);
                }
            }

            // Null means no dynamic connector is within the snap tolerance of any static
            // connector.
            return null;
        }

        /// <summary>
        /// Copies the current WCS values of connectors to the CahedWCS member of each connector.
        /// The data will be compared against the result of TryApplyConnectorRotation.
        /// Any connector that's connected will have the same CachedWCS value as the WCS property.
        /// </summary>
        public void CacheCurrentConnectorsWCS()
        {
            // Call this before a move or rotation so that GetConnectedConnector can still find
            // pairs by their old positions after the WCS values change.
            m_allConnectors.ForEach(n => n.CachedWCS = n.WCS);
        }

        /// <summary>
        /// Returns the list of all connectors from the model space.
        /// </summary>
        public List<Connector> AllConnectors()
        {
            return m_allConnectors;
        }

        /// <summary>
        /// Returns all the connected top-level blocks to the given top-level block.
        /// </summary>
        /// <param name="blockRef">The block reference to search from.</param>
        /// <param name="trans">Optional transaction.</param>
        /// <returns>List of operated objects.</returns>
        public List<BlockReference> GetConnectedTopBlocks(BlockReference blockRef, Transaction trans)
        {
            List<BlockReference> blockRefs = new List<BlockReference>();
            List<Connector> connections = GetConnectedConnectors(blockRef, trans);
            foreach (Connector connection in connections)
            { 
                // Element 0 of a containing block stack is the top-level block in model space, and
                // each top block appears only once in the result.
                BlockReference topBlock = connection.ContainingBlockStack[0];
                if(!blockRefs.Contains(topBlock))
                {
                    blockRefs.Add(topBlock);
                }
            }

            return blockRefs;
        }

        /// <summary>
        /// Returns all the connected connectors starting from a given block reference.
        /// </summary>
        /// <param name="topBlockRef">The top-level block to start from.</param>
        /// <returns>List of operated objects.</returns>
        public List<Connector> GetConnectedConnectors(BlockReference topBlockRef, Transaction trans)
        {
            List<Connector> connectedConnectors = new List<Connector>();
            List<BlockReference> handledBlockRefs = new List<BlockReference>();

            // handledBlockRefs stops the recursion from revisiting blocks that are linked in a
            // loop.
            FindConnectors(topBlockRef, handledBlockRefs, connectedConnectors, trans);

            return connectedConnectors;
        }

        /// <summary>
        /// Finds all the connectors that belong to a given Top-Level Block Reference.
        /// </summary>
        /// <param name="topBlockRef">The Block Reference to search for connectors.</param>
        /// <returns>The list of connectors that belong to the given block.</returns>
        public IEnumerable<Connector> GetConnectorsOnBlock(BlockReference topBlockRef, Transaction trans)
        {
            // A connector belongs to the block only when its whole containing stack matches one of
            // the block's inner stacks, compared element by element by object id.
            List<List<BlockReference>> innerBlockReferences = ConnectorUtils.GetInnerBlockStacks(topBlockRef, trans);
            return this.AllConnectors().Where(c =>
            {
                List<BlockReference> conBlock = c.ContainingBlockStack;
                bool found = false;
                foreach (List<BlockReference> irf in innerBlockReferences)
                {
                    // Stacks of different depth cannot match, so the length check comes before any
                    // element comparison.
                    if (irf.Count == conBlock.Count)
                    {
                        bool same = true;
                        for (int i = 0; i < irf.Count; i++)
                        {
                            if (irf[i].Id != conBlock[i].Id)
                            {
                                same = false;
                                break;
                            }
                        }

                        if (same)
                        {
                            found = true;
                            break;
                        }
                    }
                }

                return found;
            });
        }

        /// <summary>
        /// Recursive helper function that finds all connectors belonging to a Top-Level Block and adds
        /// them to the connectedConnectors list.
        /// </summary>
        /// <param name="topBlockRef">The block to start from.</param>
        /// <param name="handledBlockRefs">A list of blocks already handled by this method so far. Necessary to eliminate duplicates.</param>
        /// <param name="connectedConnectors">An input\output list  where discovered connectors are appended.</param>
        private void FindConnectors(BlockReference topBlockRef, List<BlockReference> handledBlockRefs, List<Connector> connectedConnectors, 
            Transaction trans)
        {
            // Returning early when the block has already been handled keeps each top block from
            // being searched more than once and ends the recursion on cyclic links.
            if (handledBlockRefs.Contains(topBlockRef))
            {
                return;
            }
            handledBlockRefs.Add(topBlockRef);

            // Where is evaluated lazily, so the filter runs twice, once for each loop below.
            var connectorsOfBlock = GetConnectorsOnBlock(topBlockRef, trans);
            foreach (Connector rNewConnector in connectorsOfBlock)
            {
                if (!connectedConnectors.Contains(rNewConnector))
                {
                    connectedConnectors.Add(rNewConnector);
                }
            }

            foreach (Connector rNewConnector in connectorsOfBlock)
            {
                // Get the connected connector.
                Connector connectedConnector = GetConnectedConnector(rNewConnector);
                // Only a partner that has not been seen yet leads into its top block, so each link
                // is followed once.
                if (connectedConnector != null && !connectedConnectors.Contains(connectedConnector))
                {
                    connectedConnectors.Add(connectedConnector);

                    // Continue with the owner block.
                    BlockReference connectedTopBlockRef = connectedConnector.ContainingBlockStack[0];
                    FindConnectors(connectedTopBlockRef, handledBlockRefs,
                        connectedConnectors, trans);
                }
            }
        }

        /// <summary>
        /// Tests if two connectors are connected or not.
        /// </summary>
        /// <param name="source">The first connector.</param>
        /// <param name="target">The second connector.</param>
        /// <param name="useCached">Whether to use the CachedWCS property or the WCS one.</param>
        /// <returns>True if the two connectors are connected, False otherwise.</returns>
        private static bool IsConnected(Connector source, Connector target, bool useCached)
        {
            // With a tolerance of 0.01, positions closer than 0.01 drawing units, which is 10 mm
            // if the drawing is in metres, count as the same place.
            Tolerance position_tolereance = new Tolerance(0.01, 0.01);

            // 0.001 (~0.06) Degrees
            double axis_tolerance = 0.001;

            // Test if their position is not more than 10 mm apart.
            var wcs1 =  useCached ? source.CachedWCS : source.WCS;
            var wcs2 =  useCached ? target.CachedWCS : target.WCS;

            Vector3d position = wcs1.Translation;
            
            if (position.IsEqualTo(wcs2.Translation, position_tolereance))
            {
                // Test if their axis are opposite and have 0.001 degrees angular distance at most.
                position = wcs1.CoordinateSystem3d.Xaxis;
                // Mating connectors face each other, so their X and Y axes must point in opposite
                // directions while their Z axes point the same way.
                if (position.GetAngleTo(-wcs2.CoordinateSystem3d.Xaxis) < axis_tolerance)
                {
                    position = wcs1.CoordinateSystem3d.Yaxis;
                    if (position.GetAngleTo(-wcs2.CoordinateSystem3d.Yaxis) < axis_tolerance)
                    {
                        position = wcs1.CoordinateSystem3d.Zaxis;
                        return position.GetAngleTo(wcs2.CoordinateSystem3d.Zaxis) < axis_tolerance;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the connector that sources's connector is connected to.
        /// </summary>
        /// <param name="source">source Connector</param>
        /// <returns>The matching connector of source.</returns>
        public Connector GetConnectedConnector(Connector source)
        {
            // This lookup uses cached positions, so it finds pairs as they were when
            // CacheCurrentConnectorsWCS last ran, not as they are now.
            double[] point = source.CachedWCS.Translation.ToArray();

            // Get the source connector's two closest neighbours. Because of overlapping geometry with door frames for 
            // example, source might be returned and we need a second element (index 1) to test against instead of (index 0).
            NearestNeighbour<Connector> neighbours = m_kdTree.NearestNeighbors(point, 2, 0.001);                 
            while (neighbours.MoveNext()) 
            {
               // The source connector itself is in the tree and may be returned as a neighbour, so
               // it is skipped here.
               if ((neighbours.Current != source) && IsConnected(source, neighbours.Current, true))
               {
                  return neighbours.Current;
               }
            }
            
            return null;
        }

        private void ClearDynamicConnectors()
        {
            m_dynamicConnectors.ForEach(n => n.Clear());
        }

        private ConnectorsData GetConnectorsMatrixWithCache(BlockReference block)
        {
            if (block == null)
            {
                return null;
            }

            ConnectorsData connectorMatrices = null;
            // The cache is keyed by block object id, so data for a block is read only once per
            // parse.
            if (m_blockTableIdToConnectosData.ContainsKey(block.ObjectId))
            {
                connectorMatrices = m_blockTableIdToConnectosData[block.ObjectId];
            }
            else
            {
                connectorMatrices = ConnectorUtils.GetConnectorsData(block);
                // A null result is stored in the cache too, so a block without connector data is
                // not read again.
                m_blockTableIdToConnectosData[block.ObjectId] = connectorMatrices;
            }

            return connectorMatrices;
        }

        private bool FuzzyEqual(double d1, double d2)
        {
            // With this absolute tolerance, scale factors of 1.0000005 and 1.0 count as equal.
            const double tolerance = 0.000001;
            return (Math.Abs(d1 - d2) <= tolerance);
        }

        /// <summary>
        /// Recurses the given database in search for connectors.
        /// </summary>
        /// <param name="database">Database to recurse through.</param>
        public void ParseConnectors(Database database)
        {
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }

            using (Transaction trans = database.TransactionManager.StartTransaction())
            {
                double dUnitFactor = DatabaseUtilities.GetUnitsConversionFactor(database);
                BlockTable bt = (BlockTable)trans.GetObject(database.BlockTableId, OpenMode.ForRead);
                BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                                
                foreach (ObjectId id in modelSpace)
                {
                    // Only block references directly in model space are examined, and any other
                    // entity type is skipped.
                    if(id.IsValid && (id.ObjectClass == RXObject.GetClass(typeof(BlockReference))))
                    {
                        BlockReference reference = (BlockReference)trans.GetObject(id, OpenMode.ForRead);

                        // AutoCAD's Unit-Factor property doesnt always follow the ScaleFactors
                        // property of BlockReferences, thier values doesnt reflect on each other
                        // some times.
                        if (DwgAssetIdentifier.IsAssetInstance((DBObject)reference))
                        {
                            Scale3d cor = reference.ScaleFactors; double d = reference.UnitFactor;
                            // A connector is only created for a uniformly scaled block whose scale
                            // also equals its unit factor. Blocks that are scaled differently
                            // along different axes produce no connectors.
                            if (FuzzyEqual(cor.X, cor.Y) && FuzzyEqual(cor.X, cor.Z) && FuzzyEqual(cor.Y, cor.Z) && FuzzyEqual(cor.X, d))
                            {
                                // Get the connectors belonging to the block. This contains all the transforms
                                // from every connector belonging to this block. However if a connector is
                                // on a static parent attribute (for example if it's a linear asset on
                                // a Level for example), then we need to use the parent's transform as well.
                                // We'll have double transformations in such cases (one from the connectorsMatrix and
                                // one from the parentMatrix), however the relative connector data in connectorsMatrix
                                // is one Identity. We'll cache these block table records as they might appear more than
                                // once and to improve performance, because we will only read each connectors matrix
                                // one time instead of the number of times this block exists in the drawing.
                                // See PO: 122169

                                var tuples = ConnectorUtils.GetInnerAssetBlockReferences(reference, trans);
                                foreach (Tuple<BlockReference, List<BlockReference>, Matrix3d> tuple in tuples)
                                {
                                    ConnectorsData connectorMatrices = GetConnectorsMatrixWithCache(tuple.Item1);

                                    if (connectorMatrices != null)
                                    {
                                        for (int i = 0; i < connectorMatrices.Transforms.Count; ++i)
                                        {
                                            var trans1 = connectorMatrices.Transforms[i];
                                            // Next, we're iterating through the matrices and we got three noticeable cases:
                                            List<BlockReference> containingBlockStack = new List<BlockReference>();
                                            // A connector's stack lists the outer blocks first and
                                            // its own block last.
                                            containingBlockStack.AddRange(tuple.Item2);
                                            containingBlockStack.Add(tuple.Item1);
                                            Connector connector = new Connector(this, containingBlockStack, trans1, dUnitFactor);
                                            connector.ParentTransform = tuple.Item3;
                                            m_allConnectors.Add(connector);

                                            // 1- The current connector belongs to the Dynamic Block:
                                            // Dynamic connectors move with the mouse, so we need to keep a tally on them.
                                            if (tuple.Item1 == m_dragingBlock)
                                            {
                                                connector.ConnectorColor = connectorMatrices.Colors[i];
                                                connector.IsStatic = false;
                                                m_dynamicConnectors.Add(connector);
                                            }
                                            else
                                            {
                                                // 2- This connector doesnt belong to the dynamic block and
                                                // isn't connected to another connector:
                                                // We need to test if it's an extra connector added at the same location
                                                // of another connector. If it is, we shouldn't keep biggieback connectors
                                                // on top of each other, so we need to delete the one existing in the list then.

                                                // 3- This connector doesnt belong to the dynamic block and
                                                // is connected to another connector:
                                                // We remove one of them from static connectors and add no connectors from the pair.
                                                // (based on if(!alreadyExited...) statement at the end.
                                               
                                                connector.ConnectorColor = connectorMatrices.Colors[i];
                                                connector.IsStatic = true;

                                                // Test if it is in a very close place to another static connector.
                                                // No need to sort the connectors as we are using
                                                // the maxCount parameter in NearestNeighbour to only take the closest one.
                                                double[] point = connector.WCS.Translation.ToArray();

                                                // Test if this point is connected to any other connectors, use radius search
                                                // since there are static connectors with no dynamic connectors to match them.
                                                Connector alreadyExistingClosestStaticConnector = null;
                                                // This searches with a squared radius of 0.001,
                                                // which means points within about 0.03 units, before
                                                // the new point is added, so the connector cannot
                                                // find itself.
                                                NearestNeighbour<Connector> neighbours = m_kdTree.NearestNeighbors(point, 1, 0.001);
                                                while (neighbours.MoveNext())
                                                {
                                                   alreadyExistingClosestStaticConnector = neighbours.Current;
                                                   break;
                                                }

                                                // Every static connector enters the tree, including
                                                // ones removed from the static list, so later
                                                // lookups can still find either half of a pair.
                                                m_kdTree.AddPoint(point, connector);

                                                // Case 2:
                                                bool isConnected = false;
                                                if (alreadyExistingClosestStaticConnector != null)
                                                {
                                                    // We passed false to specify no comparison in their cached field since
                                                    // we want to test their current position.
                                                    isConnected = IsConnected(alreadyExistingClosestStaticConnector, connector, false);
                                                }
                                                
                                                if (isConnected)
                                                {
                                                    // When the new connector mates with the existing
                                                    // one, both leave the static list: the existing one
                                                    // is removed and the new one is never added.
                                                    m_staticConnectors.Remove(alreadyExistingClosestStaticConnector);
                                                }
                                                else
                                                {
                                                    m_staticConnectors.Add(connector);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // This dictionary is only a temporary one and should be cleared so that we don't hold
                // any open database record in memory.
                m_blockTableIdToConnectosData.Clear();

                trans.Commit();
            }
        }
    }
}
