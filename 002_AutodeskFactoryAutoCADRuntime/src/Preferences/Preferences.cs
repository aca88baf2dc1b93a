namespace Autodesk.Factory.AutoCAD.Runtime.Preferences
{
    /// <summary>
    /// Codes used to identify an options that has changed
    /// </summary>
    public enum OptionChangeCode
    {
        /// <summary>
        /// The value for a preference choice has changed (e.g. the transportation time)
        /// </summary>
        Value = 0,
        /// <summary>
        /// The unit used to display preference data (e.g. min, hrs)
        /// </summary>
        Unit,
        /// <summary>
        /// The transportation type was changed
        /// </summary>
        TransportationTypeChanged,
        /// <summary>
        /// The operation data was changed
        /// </summary>
        OperationTypeChanged,
        /// <summary>
        /// The selection mode is now Top down
        /// </summary>
        TopDownSelected,
        /// <summary>
        /// The Selection mode is now Bottom up
        /// </summary>
        BottomUpSelected,
        /// <summary>
        /// An operation type is renamed.
        /// </summary>
        OperationTypeRenamed,
        /// <summary>
        /// A transportation type is renamed
        /// </summary>
        TransportationTypeRenamed,

        /// <summary>
        /// A new transportation type is added
        /// </summary>
        TransportationTypeAdded,
        /// <summary>
        /// A new Operation type is added
        /// </summary>
        OperationTypeAdded,
        /// <summary>
        /// A transportation type is deleted
        /// </summary>
        TransportationTypeDeleted,
        /// <summary>
        /// An Operation Type is deleted
        /// </summary>
        OperationTypeDeleted,

        // The add-in's names of the same codes.
        OperationTypeRename = OperationTypeRenamed,
        TransportationTypeRename = TransportationTypeRenamed,
        NewTransportationType = TransportationTypeAdded,
        NewOperationType = OperationTypeAdded,
        DeleteTransportationType = TransportationTypeDeleted,
        DeleteOperationType = OperationTypeDeleted
    }

    /// <summary>
    /// Provide an information about the kind of data selected for edition
    /// </summary>
    public enum EditingDataType
    {
        /// <summary>
        /// The currently edited data is a transportation type during edition
        /// </summary>
        eTransportationType,

        /// <summary>
        /// The currently edited data is an operation type.
        /// </summary>
        eOperationType,

        /// <summary>
        /// The current document is edited.
        /// </summary>
        eGlobal,

        // The add-in's names of the same kinds: the options dialog edits a type (TransportationType, OperationType) or the
        // global defaults (MachineProcessing); the property palette shows a link's trip (Trip), an operation (Operation) or
        // the global values (Transportation).
        TransportationType = eTransportationType,
        Trip = eTransportationType,
        OperationType = eOperationType,
        Operation = eOperationType,
        MachineProcessing = eGlobal,
        Transportation = eGlobal
    }

    /// <summary>
    /// Bit flags, so several preference changes can be reported in one value. The names match
    /// OptionChangeCode members but the numbers differ, so a plain cast between the two enums gives
    /// the wrong member.
    /// </summary>
    [System.Flags]
    public enum OptionChangeTypes
    {
        /// <summary>
        /// Zero means nothing changed, and it is the default value of a field of this type.
        /// </summary>
        None = 0,
        /// <summary>
        /// Each new member needs the next unused power of two, so that combined values stay
        /// distinct. For example, OperationTypeRenamed | TransportationTypeAdded is 9.
        /// </summary>
        OperationTypeRenamed = 1,

        OperationTypeAdded = 2,

        TransportationTypeRenamed = 4,
        TransportationTypeAdded = 8,

        OperationTypeDeleted = 16,
        TransportationTypeDeleted = 32,

        // The add-in's names of the same flags.
        NoChanged = None,
        RenameOperation = OperationTypeRenamed,
        AddOperation = OperationTypeAdded,
        RenameTransportation = TransportationTypeRenamed,
        AddTransportation = TransportationTypeAdded,
        DeleteOperation = OperationTypeDeleted,
        DeleteTransportation = TransportationTypeDeleted,
    }

    /// <summary>
    /// BottomUp is 0 and is therefore the default value. Reordering these members changes any value
    /// stored as a number.
    /// </summary>
    public enum FactorySelectionMode
    { BottomUp, TopDown }
}
