/*
 * Holds a three-coordinate point for data binding and raises PropertyChanged, with the
 * coordinate's name, only when a coordinate's value really changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Autodesk.Factory.Utils.Wpf
{
    /// <summary>A point views bind to: each coordinate tells when it changes.</summary>
    public class ObservablePoint : INotifyPropertyChanged
    {
        double m_x, m_y, m_z;

        /// <summary>
        /// The constructor sets the fields directly, so it raises no events.
        /// </summary>
        public ObservablePoint(double x, double y, double z)
        {
            m_x = x;
            m_y = y;
            m_z = z;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public double X { get => m_x; set => Set(ref m_x, value); }
        public double Y { get => m_y; set => Set(ref m_y, value); }
        public double Z { get => m_z; set => Set(ref m_z, value); }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setting X raises "X". The test
        /// is exact equality: setting the same value raises nothing, but NaN never equals itself
        /// and raises every time.
        /// </summary>
        void Set(ref double field, double value, [CallerMemberName] string name = null)
        {
            if (field == value) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
