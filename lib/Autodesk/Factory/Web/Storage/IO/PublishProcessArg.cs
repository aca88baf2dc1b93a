namespace Autodesk.Factory.Web.Storage.IO
{
    /// <summary>Moves a progress bar on by a share of the whole (0 to 1), with the data its caller handed on.</summary>
    public delegate void StepForwardProgressDelegate(double increaseRatio, object callbackData);

    /// <summary>What a caller hands a publishing run besides the asset itself (nothing more is asked of it here).</summary>
    public class PublishProcessArg
    {
    }
}
