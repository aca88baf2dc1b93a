using System;
using System.Collections.Generic;

namespace Autodesk.Factory.Utils.PointCloud
{
    /// <summary>A scan position of a point cloud: where the scanner stood (a point of the host), its scan file, name and id.</summary>
    public class PointCloudAccessPoint
    {
        public object ScanOrigin { get; set; }
        public string ScanPath { get; set; }
        public string ScanName { get; set; }
        public string ScanId { get; set; }
    }

    /// <summary>The scan positions of one point cloud entity (an id of the host) and its file.</summary>
    public class PointCloudAccessPoints : List<PointCloudAccessPoint>
    {
        public object PointCloudEntity { get; set; }
        public string PointCloudFilePath { get; set; }
    }

    public class PointCloudAccessPointEventArgs : EventArgs
    {
        public PointCloudAccessPointEventArgs(PointCloudAccessPoint accessPoint, object pointCloudEntity, string pointCloudFilePath)
        {
            AccessPoint = accessPoint;
            PointCloudEntity = pointCloudEntity;
            PointCloudFilePath = pointCloudFilePath;
        }

        public PointCloudAccessPoint AccessPoint { get; }
        public object PointCloudEntity { get; }
        public string PointCloudFilePath { get; }
    }

    /// <summary>Keeps the scan positions shown in a drawing and tells listeners when the user clicks or hovers one.</summary>
    public abstract class PointCloudAccessPointManager
    {
        public abstract ICollection<PointCloudAccessPoints> ActiveAccessPoints { get; }

        public event EventHandler<PointCloudAccessPointEventArgs> AccessPointClicked;
        public event EventHandler<PointCloudAccessPointEventArgs> AccessPointMouseEnter;
        public event EventHandler<PointCloudAccessPointEventArgs> AccessPointMouseLeave;

        public void FireOnAccessPointClickEvent(PointCloudAccessPointEventArgs e) => AccessPointClicked?.Invoke(this, e);

        public void FireOnAccessPointMouseEnter(PointCloudAccessPointEventArgs e) => AccessPointMouseEnter?.Invoke(this, e);

        public void FireOnAccessPointMouseLeave(PointCloudAccessPointEventArgs e) => AccessPointMouseLeave?.Invoke(this, e);
    }
}
