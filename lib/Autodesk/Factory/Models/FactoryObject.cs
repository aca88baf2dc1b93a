using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.Models
{
    /// <summary>An object of the factory model (a station, a product, a job) kept in a drawing under its id, named for the user.</summary>
    public abstract class FactoryObject
    {
        public abstract ObjectId Id { get; }

        public ObjectId ObjectId => Id;

        public abstract string DisplayName { get; set; }
    }
}
