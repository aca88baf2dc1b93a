/*
 * Backs one entry in a length-unit menu of an optimization result view. The header is the unit's
 * short display string, and the entry shows as checked when its unit equals the document's
 * analysis length unit. Checking it copies that short string into the parent's TravelDistanceUnit.
 */
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    internal sealed class UnitMenuViewModel : ObservableObject
    {
        #region fields and constructor

        private readonly LengthUnit m_lengthUnit;
        private readonly OptimizationResultViewModel m_parentViewModel;

        public UnitMenuViewModel(LengthUnit lengthUnit, OptimizationResultViewModel parentViewModel)
        {
            m_lengthUnit = lengthUnit;
            m_parentViewModel = parentViewModel;
        }

        #endregion

        #region properties

        public string MenuHeader => m_lengthUnit.ToDisplayStringInShort();

        public bool IsChecked
        {
            get { return m_lengthUnit == m_parentViewModel.FactoryDocument.MeterPreferences.AnalysisLengthUnit; }
            set
            {
                // Unchecking is ignored; only selecting an entry changes the parent.
                if (value)
                {
                    m_parentViewModel.TravelDistanceUnit = m_lengthUnit.ToDisplayStringInShort();
                }
            }
        }

        #endregion
    }
}
