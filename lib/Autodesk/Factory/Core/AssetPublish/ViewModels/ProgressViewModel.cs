using System;
using System.Threading;
using System.Windows.Input;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.Core.AssetPublish.ViewModels
{
    /// <summary>
    /// The progress of a run over several objects (a publish): the step under way, how far the run has come (0 to 1), how
    /// many objects are done of how many, and Cancel (through the run's token source, while the run lets it be cancelled).
    /// </summary>
    public class ProgressViewModel : ObservableObject
    {
        string m_stepMessage;
        double m_progress;
        int m_numObjectsComplete, m_totalObjects;
        bool m_cancellable = true, m_showObjectsCompleteMessage = true;

        public ProgressViewModel()
        {
            CancelCommand = new RelayCommand(() => CancelTokenSource?.Cancel(), () => Cancellable && CancelTokenSource != null);
        }

        /// <summary>The source of the run's cancellation token.</summary>
        public CancellationTokenSource CancelTokenSource { get; set; }

        public ICommand CancelCommand { get; }

        public bool Cancellable
        {
            get { return m_cancellable; }
            set { m_cancellable = value; OnPropertyChanged(nameof(Cancellable)); }
        }

        public string StepMessage
        {
            get { return m_stepMessage; }
            set { m_stepMessage = value; OnPropertyChanged(nameof(StepMessage)); }
        }

        /// <summary>How far the run has come, from 0 to 1.</summary>
        public double Progress
        {
            get { return m_progress; }
            private set { m_progress = value; OnPropertyChanged(nameof(Progress)); }
        }

        /// <summary>Moves the progress on by a share of the whole (it stops at 1).</summary>
        public void StepProgressForward(double increaseRatio) => Progress = Math.Min(1.0, Progress + increaseRatio);

        public int TotalObjects
        {
            get { return m_totalObjects; }
            set { m_totalObjects = value; OnPropertyChanged(nameof(TotalObjects)); OnPropertyChanged(nameof(ObjectsCompleteMessage)); }
        }

        public int NumObjectsComplete
        {
            get { return m_numObjectsComplete; }
            set { m_numObjectsComplete = value; OnPropertyChanged(nameof(NumObjectsComplete)); OnPropertyChanged(nameof(ObjectsCompleteMessage)); }
        }

        /// <summary>Whether the view shows how many objects are done.</summary>
        public bool ShowObjectsCompleteMessage
        {
            get { return m_showObjectsCompleteMessage; }
            set { m_showObjectsCompleteMessage = value; OnPropertyChanged(nameof(ShowObjectsCompleteMessage)); }
        }

        /// <summary>How many objects are done of how many, e.g. "2 of 5".</summary>
        public string ObjectsCompleteMessage => string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} of {1}", NumObjectsComplete, TotalObjects);
    }
}
