/*
 * Feeds queued command-line input to the distance measuring helper, then checks what it reports
 * through an ICommandCallbacks and that the measuring flag is cleared afterwards.
 */
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.Core.Data.Interfaces;
using CadHost;
using Xunit;

namespace Tests.Part002
{
    public class MeasureUtilitiesTests
    {
        /// <summary>
        /// Keeps the last result passed to Done and answers "invalid" as the result that marks a
        /// failed measure.
        /// </summary>
        class Callback : ICommandCallbacks
        {
            public string Result;
            public string InvalidResult => "invalid";
            public void Done(string result) => Result = result;
        }

        [Fact]
        public void DistanceBetweenTwoPickedPointsIsReportedAndEnterReportsInvalid()
        {
            var callback = new Callback();
            CommandLine.Enqueue("0,0", "3,4");
            MeasureUtilities.PropertyMeasureDistance(callback);
            // From (0,0) to (3,4) the distance is 5, compared as text in the current culture's
            // number format.
            Assert.Equal(5.0.ToString(System.Globalization.CultureInfo.CurrentCulture), callback.Result);
            // An empty answer to the second point ends the measure with the callback's invalid
            // result.
            CommandLine.Enqueue("1,1", "");
            MeasureUtilities.PropertyMeasureDistance(callback);
            Assert.Equal("invalid", callback.Result);
            Assert.False(MeasureUtilities.IsMeasuring);
        }

        [Fact]
        public void RequestWhileMeasuringEndsThePendingPromptInstead()
        {
            // The flag is set by hand, as if a measure were already waiting at a prompt.
            MeasureUtilities.IsMeasuring = true;
            Assert.Equal(-1.0, MeasureUtilities.GetMeasureDistance());
            Assert.False(MeasureUtilities.IsMeasuring);
            Assert.Equal("", CommandLine.Prompt(""));
        }
    }
}
