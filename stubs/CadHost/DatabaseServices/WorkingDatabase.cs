// Stand-in for the host's working database: the database new objects and system variables go to (the active drawing's unless set).
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class HostApplicationServices
    {
        static Database s_workingDatabase;

        public static Database WorkingDatabase
        {
            get => s_workingDatabase ?? Application.DocumentManager.MdiActiveDocument?.Database;
            set => s_workingDatabase = value;
        }
    }
}
