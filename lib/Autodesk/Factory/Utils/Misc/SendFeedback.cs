using System.Diagnostics;

namespace Autodesk.Factory.Utils.Misc
{
    /// <summary>Feedback on the product, sent by e-mail.</summary>
    public static class SendFeedback
    {
        const string FeedbackAddress = "mailto:feedback@vendor.example?subject=Feedback";

        /// <summary>Opens a new e-mail message to the product's feedback address: the address is handed to the operating system.</summary>
        public static void Execute()
        {
            Process.Start(FeedbackAddress);
        }
    }
}
