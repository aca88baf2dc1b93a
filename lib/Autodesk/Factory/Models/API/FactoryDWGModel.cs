using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.Models.API
{
    /// <summary>The factory model of a drawing: its models container sits in the named objects dictionary under ModelsContainerKey.</summary>
    public static class FactoryDWGModel
    {
        public const string ModelsContainerKey = "FACT_MODELS_CONTAINER";

        public static bool HasModelsContainer(Database database)
        {
            using (var tr = database.TransactionManager.StartTransaction())
            {
                var nod = (DBDictionary)tr.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead);
                return nod.Contains(ModelsContainerKey) && !nod.GetAt(ModelsContainerKey).IsErased;
            }
        }
    }
}
