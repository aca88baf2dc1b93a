/*
 * Holds the bindable values for a station indicator. Setting the station name, indicator value,
 * safe angle or warning angle raises PropertyChanged, while the Resource object id is a plain
 * property with no change notification.
 */
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;
using Autodesk.AutoCAD.DatabaseServices;
using System;


namespace Autodesk.Factory.AutoCAD.ViewModels
{
   internal sealed class StationIndicatorControlViewModel : ObservableObject
   {

      /// <summary>
      /// Setting this raises no change notification, so bindings do not see later changes.
      /// </summary>
      public ObjectId Resource { get; set; }

      private string m_stationName;
      public string StationName
      {
         get { return m_stationName; }
         set
         {
            m_stationName = value;
            OnPropertyChanged("StationName");
         }
      }

      private double m_indicatorValue;
      public double IndicatorValue
      {
         get { return m_indicatorValue; }
         set
         {
            // The set value is scaled by 100 and rounded with Math.Round's default
            // round-half-to-even: 0.256 gives 26 and 0.125 gives 12. The getter returns the scaled
            // value, so reading it and setting it back scales it again.
            m_indicatorValue = Math.Round(value * 100);
            OnPropertyChanged("IndicatorValue");
         }
      }

      private double m_safeAngle;

      public double SafeAngle
      {
         get
         {
            return m_safeAngle;
         }
         set
         {
            m_safeAngle = value;
            OnPropertyChanged("SafeAngle");
         }
      }

      private double m_warningAngle;

      public double WarningAngle
      {
         get { return m_warningAngle; }
         set {
            m_warningAngle = value;
            OnPropertyChanged("WarningAngle");
         }
      }


      public StationIndicatorControlViewModel()
      {
         
      }

      
   }
}
