// The native calls behind the process model's members that 001 uses: operation and transportation types, and taking
// jobs, products and parts out of the container and their parents.
using Autodesk.AutoCAD.DatabaseServices;
using FactoryNative;
using static FactoryNative.Native;

internal unsafe partial class Module1
{
    internal static string getOperationType(FactOperation* p) => R(p).OperationType;
    internal static void setOperationType(FactOperation* p, string value) => R(p).OperationType = value ?? "";
    internal static string getTransportationType(Fact.OperationConnection* p) => R(p).TransportationType;
    internal static void setTransportationType(Fact.OperationConnection* p, FactOperation* op, string value) => W(p, op).TransportationType = value ?? "";
    internal static bool removeOperationRoot(FactContainer* p, ObjectId operation) => R(p).OperationRoots.Remove(operation);
    internal static bool removeProductRoot(FactContainer* p, ObjectId product) => R(p).ProductRoots.Remove(product);
    internal static bool removeChild(FactProduct* p, ObjectId child) => R(p).Children.Remove(child);
    internal static string getIdentifier(FactProduct* p) => R(p).Identifier;
    internal static void setIdentifier(FactProduct* p, string value) => R(p).Identifier = value ?? "";
}
