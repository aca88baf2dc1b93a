// The native calls behind the data model's members of the wrappers: names, a station's identifier,
// an operation's station, parts and links, the container's resource root.
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using FactoryNative;
using static FactoryNative.Native;

internal unsafe partial class Module1
{
    /// <summary>
    /// Looks the record up in NativeObjects by the pointer's address, the same key
    /// NativeObjects.Add returned in General.NewObjectTree. The display name accessors go through
    /// this base Record view.
    /// </summary>
    internal static Record Rec(FactObject* p) => CadHost.NativeObjects.Get<Record>((System.IntPtr)p);
    internal static string getDisplayName(FactObject* p) => Rec(p).DisplayName;
    /// <summary>
    /// A null name is stored as the empty string.
    /// </summary>
    internal static void setDisplayName(FactObject* p, string value) => Rec(p).DisplayName = value ?? "";

    internal static string getIdentifier(FactResource* p) => R(p).Identifier;
    /// <summary>
    /// A null identifier is stored as the empty string, the same as display names.
    /// </summary>
    internal static void setIdentifier(FactResource* p, string value) => R(p).Identifier = value ?? "";
    /// <summary>
    /// Returns whether the child id was in Children. The child's Parent, set by addResource, is
    /// left as it was.
    /// </summary>
    internal static bool removeResource(FactResource* p, ObjectId child) => R(p).Children.Remove(child);
    internal static ObjectId getParent(FactResource* p) => R(p).Parent;

    internal static ObjectId getPrimaryResource(FactOperation* p) => R(p).PrimaryResource;
    internal static void setPrimaryResource(FactOperation* p, ObjectId value) => R(p).PrimaryResource = value;
    internal static ObjectId getPreviousOperation(FactOperation* p) => R(p).PreviousOperation;
    internal static void setPreviousOperation(FactOperation* p, ObjectId value) => R(p).PreviousOperation = value;
    internal static ObjectId getRootOperation(FactOperation* p) => R(p).RootOperation;
    internal static void setRootOperation(FactOperation* p, ObjectId value) => R(p).RootOperation = value;
    /// <summary>
    /// These are the lists that addPart extends.
    /// </summary>
    internal static AcDbObjectIdArray* getInputParts(FactOperation* p) => Ids(R(p).InputParts);
    internal static AcDbObjectIdArray* getOutputParts(FactOperation* p) => Ids(R(p).OutputParts);

    /// <summary>Adds a part once: a part already listed stays where it is.</summary>
    internal static void addPart(AcDbObjectIdArray* parts, ObjectId part)
    {
        // The list is searched with Contains before anything is appended, so order is
        // first-insertion order. With [A, B], adding A leaves [A, B] and adding C gives [A, B, C].
        List<ObjectId> list = R(parts);
        if (!list.Contains(part)) list.Add(part);
    }

    /// <summary>
    /// The link's target is kept in the connection record's NextOperation; reading it needs no
    /// write check.
    /// </summary>
    internal static ObjectId getLinkedOperation(Fact.OperationConnection* p) => R(p).NextOperation;
    /// <summary>
    /// Goes through W, so AssertWrite checks the containing operation before the field changes.
    /// </summary>
    internal static void setLinkedOperation(Fact.OperationConnection* p, FactOperation* op, ObjectId value) => W(p, op).NextOperation = value;
    internal static ObjectId getExplicitPath(Fact.OperationConnection* p) => R(p).ExplicitPath;
    internal static void setExplicitPath(Fact.OperationConnection* p, FactOperation* op, ObjectId value) => W(p, op).ExplicitPath = value;

    internal static ObjectId GetContainerResourceRoot(FactContainer* p) => R(p).ResourceRoot;
    internal static void SetContainerResourceRoot(FactContainer* p, ObjectId value) => R(p).ResourceRoot = value;
}
