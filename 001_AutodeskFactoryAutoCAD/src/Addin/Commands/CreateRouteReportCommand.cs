/*
 * Turns a route optimization result and a table of stations into an XML report. ReportResult
 * copies the result's figures and rounds each one to two decimals. It converts the travel distance
 * from meters into the document's analysis length unit and divides power consumption by 60.
 * DoubleWithUnits pairs a number with a unit label. OptimizationReport writes the serialized
 * result first, then a Stations element with one Station child per table row. Only writing is
 * supported: ReadXml and the parameterless DoubleWithUnits constructor both throw
 * NotSupportedException.
 */
using System.Data;
using System.Globalization;
using System.Windows;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Core.Wpf.Dialogs;
using Autodesk.Factory.Utils;
using Autodesk.Factory.Utils.Exceptions;
using Autodesk.Factory.Utils.Misc;
using Math = System.Math;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    [XmlRoot("OptimizationResult")]
    public class ReportResult
    {
        public ReportResult()
        {
            // required to serialize
        }

        public ReportResult(FactoryDocument doc, OptimizationResult optimizationResult)
        {
            FileName = optimizationResult.FileName;
            // No unit conversion is applied here, so PathTime is rounded as given and labeled with
            // the minutes display string.
            TransportationTime = new DoubleWithUnits((GetRoundValue(optimizationResult.PathTime)), TimeUnit.Minutes.ToDisplayString());
            TransportationCost = GetRoundValue(optimizationResult.PathCost);
            ProductionCost = GetRoundValue(optimizationResult.ProductionCost);
            TotalCost = GetRoundValue(optimizationResult.TotalCost);
            
            // The distance is read as meters and converted before rounding, so the two decimals
            // are in the unit the user sees.
            double travelDist = PropertyUnitConverter.Convert(optimizationResult.TravelDistance, LengthUnit.Meter,
                doc.MeterPreferences.AnalysisLengthUnit);
            TravelDistance = new DoubleWithUnits(GetRoundValue(travelDist),
                doc.MeterPreferences.AnalysisLengthUnit.ToDisplayStringInShort());
            // The raw consumption is divided by 60 before rounding, so 150 becomes 2.5 and 100
            // becomes 1.67. The result is labeled with the KilowatPerHour resource string.
            TotalEnergyConsumption = new DoubleWithUnits(GetRoundValue(optimizationResult.PowerConsumption / 60),
                Resources.KilowatPerHour);
        }

        public string FileName { get; set; }
        public DoubleWithUnits TransportationTime { get; set; }
        public double TransportationCost { get; set; }
        public double ProductionCost { get; set; }
        public double TotalCost { get; set; }
        public DoubleWithUnits TravelDistance { get; set; }
        public DoubleWithUnits TotalEnergyConsumption { get; set; }

        /// <summary>
        /// Math.Round with no mode rounds midpoints to even, so 0.125 becomes 0.12 and not 0.13.
        /// </summary>
        internal static double GetRoundValue(double value)
        {
            return Math.Round(value, 2);
        }
    }

    /// <summary>
    /// The number serializes as the element's text and the unit as its Units attribute, giving an
    /// element such as TravelDistance with Units set to the unit label and text 12.5.
    /// </summary>
    public class DoubleWithUnits
    {
        public DoubleWithUnits()
        {
            // this constructor is used for deserializing, which we won't be doing here.
            throw new System.NotSupportedException();    
        }

        internal DoubleWithUnits(double value, string units)
        {
            Value = value;
            Units = units;
        }

        [XmlText]
        public double Value { get; set; }
        
        [XmlAttribute]
        public string Units { get; set; }
    }

    [XmlRoot("OptimizationReport")]
    public class OptimizationReport : IXmlSerializable
    {
        /// <summary>
        /// Callers define the columns and add rows. Each column name is written as an XML element
        /// name, so it must be a valid XML name or the writer will reject it.
        /// </summary>
        private DataTable m_stations = new DataTable("stations") { Locale = CultureInfo.CurrentCulture };

        public ReportResult Result { get; set; }

        public DataTable Stations
        {
            get
            {
                return m_stations;
            }
        }

        /// <summary>
        /// IXmlSerializable expects null here; no schema is provided.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            throw new System.NotSupportedException();    
        }

        private void WriteCell(XmlWriter writer, string elementname, object value)
        {
            writer.WriteStartElement(elementname);
            writer.WriteValue(value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Columns and ItemArray are walked with one shared index. The row must therefore come from
        /// Stations so that its values line up with the column names.
        /// </summary>
        private void WriteDataRow(XmlWriter writer, DataRow row)
        {
            int i = 0;
            foreach (var col in Stations.Columns)
            {
                string colName = ((DataColumn)col).ColumnName;
                WriteCell(writer, colName, row.ItemArray[i++]);
            }
        }

        /// <summary>
        /// The caller's serializer writes the outer OptimizationReport element. This method fills
        /// it with the OptimizationResult element first and then the Stations list, in that order.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer s = new XmlSerializer(typeof(ReportResult));
            s.Serialize(writer, Result);
            
            writer.WriteStartElement("Stations");
            foreach (DataRow row in Stations.Rows)
            {
                writer.WriteStartElement("Station");
                WriteDataRow(writer, row);
                writer.WriteEndElement(); //row
            }
            writer.WriteEndElement(); //Stations
        }
    }
}
