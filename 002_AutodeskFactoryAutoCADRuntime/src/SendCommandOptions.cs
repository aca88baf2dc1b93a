namespace Autodesk.Factory.AutoCAD.Runtime
{
    /// <summary>
    /// Options used when sending a command
    /// </summary>
    [System.Flags]
    public enum SendCommandOptions
    {
        /// <summary>
        /// No option
        /// </summary>
        None = 0,
        /// <summary>
        /// Cancel the current command first
        /// </summary>
        CancelCurrent = 1,
        /// <summary>
        /// Activate the target document
        /// </summary>
        ActivateTarget = 2,
        /// <summary>
        /// Wrap up in the active document
        /// </summary>
        WrapUpInActiveDocument = 4,
        /// <summary>
        /// Echo the command
        /// </summary>
        EchoCommand = 8,
        /// <summary>
        /// Default options
        /// </summary>
        Default = ActivateTarget,
        /// <summary>
        /// Default options, cancelling the current command
        /// </summary>
        DefaultWithCancel = CancelCurrent | ActivateTarget,
        /// <summary>
        /// Activate the target and echo the command
        /// </summary>
        ActivateAndEcho = ActivateTarget | EchoCommand,
        /// <summary>
        /// Activate the target and echo the command, cancelling the current command
        /// </summary>
        ActivateAndEchoWithCancel = CancelCurrent | ActivateTarget | EchoCommand,

        // The add-in's names of the same options. Those naming what the host's command queue does anyway or has no switch
        // for (no echo, flushing, error handling, waiting, replay) send the command as it is.
        ActivateDocument = ActivateTarget,
        ActivateDocumentWindow = ActivateTarget,
        ActivateDocumentTab = ActivateTarget,
        ActivateViewport = ActivateTarget,
        KeepFocusOnAcad = ActivateTarget,
        Document = ActivateTarget,
        ActivateDocumentIfDifferentAndWaitUnitlCmdFinished = ActivateTarget,
        CancelPreviousCommand = CancelCurrent,
        ForceExecution = CancelCurrent,
        Ensure = DefaultWithCancel,
        Echo = EchoCommand,
        Silent = None,
        WithoutEcho = None,
        NoEchoAndFlush = None,
        FlushCharStream = None,
        DoNotHandleErrors = None,
        Synchronous = None,
        WaitForPrerequisite = None,
        ActivateInventor = None,
        ClearReplayOnActivatingDocument = None
    }
}
