using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// The way a link runs on the drawing: from the station of its operation to the station of the
    /// next one (or back, when reversed), directly or along its explicit path. Two links that run the
    /// same way are drawn as one line.
    /// </summary>
    public sealed class ConnectionPathInfo : IEquatable<ConnectionPathInfo>
    {
        public ConnectionPathInfo(OperationConnection operationConnection, bool reversed)
        {
            var start = operationConnection.StartOperation.Use(op => op.PrimaryResource);
            var end = operationConnection.EndOperation.IsNull ? ObjectId<Resource>.Null : operationConnection.EndOperation.Use(op => op.PrimaryResource);
            From = reversed ? end : start;
            To = reversed ? start : end;
            Path = operationConnection.ExplicitPath;
        }

        public ObjectId<Resource> From { get; private set; }

        public ObjectId<Resource> To { get; private set; }

        public ObjectId<Polyline> Path { get; private set; }

        public bool Equals(ConnectionPathInfo other)
        {
            return other != null && From == other.From && To == other.To && Path == other.Path;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ConnectionPathInfo);
        }

        public override int GetHashCode()
        {
            return From.GetHashCode() ^ (To.GetHashCode() * 31) ^ Path.GetHashCode();
        }
    }
}
