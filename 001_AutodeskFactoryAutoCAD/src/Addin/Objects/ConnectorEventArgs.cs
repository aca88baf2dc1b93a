using System;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    /// <summary>The connector a connector event (a click, the mouse entering or leaving it) is about.</summary>
    public class ConnectorEventArgs : EventArgs
    {
        public ConnectorEventArgs(Connector connector)
        {
            Connector = connector;
        }

        public Connector Connector { get; }
    }
}
