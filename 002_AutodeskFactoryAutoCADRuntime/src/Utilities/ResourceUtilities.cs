/*
 * Helpers for resources, routes, assets and BIM connectors in a factory drawing. They give a
 * copied resource a unique name, check names against a length limit and a set of forbidden
 * characters, and build tooltip content. For resources, routes and BIM connectors, each property
 * becomes a small XML Property element through GetPropertyXMLItemText. These elements are joined
 * line by line and placed into the PropertyTooltipTemplate resource together with a title. Asset
 * tooltips take another path: names, values and check-mark flags are gathered into parallel
 * collections and passed to AnnotationPopupUtil.ShowPopup, and a second group of custom properties
 * is added only when progressive tooltip display is on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcRuntime = Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.Models;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Models.RealDWG.Core;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.Core.AssetChaining;
using Autodesk.Factory.AutoCAD.Core;
using Autodesk.Factory.AutoCAD.Core.Utilities;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.Core.Data.FactoryDataModel;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Common.Dwg;
using Autodesk.Factory.FactoryHost;
using Autodesk.Factory.Core.BIM;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
    public static class ResourceUtilities
    {
        #region "Private Members"
        /// <summary>
        /// This is the inclusive upper length limit that IsValidName checks, so a name of exactly
        /// 128 characters passes.
        /// </summary>
        private const Int32 MaxNameLength = 128;
        /// <summary>
        /// Generates the copied resource name based on current information.  
        /// </summary>
        /// <param name="rootChildren">The root children.</param>
        /// <param name="resourceInstance">The resource instance.</param>
        /// <param name="resourceName">Name of the resource.</param>
        /// <param name="copiedTimes">The copied times.</param>
        /// <returns>
        /// System.String.
        /// </returns>
        private static string SetCopiedResourceName(IEnumerable<DatabaseServices.ObjectId<Resource>> rootChildren,
            ResourceInstance resourceInstance,
            String resourceName,
            int copiedTimes)
        {
            // Builds a candidate copy name and recurses with a higher count until no sibling has
            // that display name. An empty string comes back when the base name is empty or the
            // instance has no Class. For example, copying "Press" when a sibling already has the
            // first-copy name retries with count 2 in the NthCopyOfX form. If that name is taken
            // too, it tries 3, and so on.
            String copiedResourceName = String.Empty;

            if(String.IsNullOrEmpty(resourceName))
            {
                return copiedResourceName;
            }
             
            if(resourceInstance.Class == null)
            {
                return copiedResourceName;
            }

            // Count 1 uses the FirstCopyOfX format with only the name. Higher counts use
            // NthCopyOfX and pass the count before the name as format arguments.
            if(copiedTimes == 1)
            {
                copiedResourceName = String.Format(
                    CultureInfo.CurrentCulture,
                    Properties.Resources.FirstCopyOfX,
                    resourceName);
            }
            else
            {
                copiedResourceName = String.Format(
                    CultureInfo.CurrentCulture,
                    Properties.Resources.NthCopyOfX,
                    copiedTimes,
                    resourceName);
            }

            // Each sibling is opened through Use to read its DisplayName. The comparison is exact
            // and case-sensitive, so a sibling whose name differs only by case does not count as a
            // clash.
            foreach (var childId in rootChildren)
            {
                if (childId.Use(child => child.DisplayName) == copiedResourceName)
                {
                    ++copiedTimes;
                    // The recursive call rescans every sibling from the start, because the new
                    // name could match one that was already passed. After it returns, break ends
                    // this scan, since the recursion's result has already been checked against all
                    // siblings.
                    copiedResourceName = SetCopiedResourceName(rootChildren, resourceInstance, resourceName, copiedTimes);
                    break;
                }
            }

            return copiedResourceName;
        }
        #endregion //Private Members

        #region "Public Members"
        /// <summary>
        /// Sets the name of the copied resource.
        /// </summary>
        /// <param name="rootChildren">The root children.</param>
        /// <param name="resourceInstance">The resource instance.</param>
        /// <returns>
        /// System.String.
        /// </returns>
        /// <exception cref="ArgumentNullException">resourceInstance</exception>
        public static string SetCopiedResourceName(this IEnumerable<DatabaseServices.ObjectId<Resource>> rootChildren,
            ResourceInstance resourceInstance)
        {
            // Entry point as an extension on the sibling list. It uses the instance's own
            // DisplayName as the base and starts the count at 1, so the first candidate always
            // uses the first-copy wording.
            if (resourceInstance == null)
            {
                throw new ArgumentNullException("resourceInstance");
            }
            String resourceName = resourceInstance.DisplayName;

            return SetCopiedResourceName(rootChildren, resourceInstance, resourceName, 1);
        }

        /// <summary>
        /// Gets the resource entity by resource instance.
        /// </summary>
        /// <param name="factoryDoc">The factory document.</param>
        /// <param name="resourceInstance">The resource instance.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">
        /// factoryDoc
        /// or
        /// resourceInstance
        /// </exception>
        public static
            DwgResourceEntity GetResourceEntityByResourceInstance(
            FactoryDocument factoryDoc,
            ResourceInstance resourceInstance)
        {
            if (factoryDoc == null)
            {
                throw new ArgumentNullException("factoryDoc");
            }

            if (resourceInstance == null)
            {
                throw new ArgumentNullException("resourceInstance");
            }

            // Each call builds a new entity wrapper that pairs the instance with the Database of
            // the factory document's native AutoCAD document.
            return new DwgResourceEntity(
                resourceInstance,
                factoryDoc.NativeDocument.Database);
        }

        public static void ConnectorModified(ObjectId connectorId)
        {

        }

        //ProstProcess does not support "<", ">", "/", "\", "\"", "'", ":", ";", "?", "*", "|", "," and "=", ";" , "`" for name value.
        static char[] InvalidNameChars =
          new char[]{ '<', '>',';', '/', '\\', '\"', '\'', ':', '?', '*', '|',
                            ',', '=', '`'};

        /// <summary>
        /// Name values the is valid.
        /// </summary>
        /// <param name="name">Name of the.</param>
        /// <returns></returns>
        public static bool IsValidName(this String name)
        {
            // The name must have 1 to MaxNameLength characters and none of InvalidNameChars. For
            // example, "Line A" passes, while "A/B" and an empty string fail. A null string throws
            // NullReferenceException because Length is read directly.
            return name.Length > 0 && name.Length <= MaxNameLength && name.IndexOfAny(InvalidNameChars) < 0;
        }

        /// <summary>
        /// get tooltip string for a resource
        /// </summary>
        /// <param name="resourcePreferences"></param>
        /// <param name="resourceInstance"></param>
        /// <returns></returns>
        internal static string GetTooltipStringForResource(ResourcePreferences resourcePreferences, ResourceInstance resourceInstance)
        {
            // Builds one XML line each for setup cost rate, processing cost rate, uptime and
            // energy consumption rate, in that order. Each stored value is converted from its
            // internal unit to the unit set in the preferences, and the unit's display text is
            // appended.
            String title = String.Empty;

            StringBuilder sb = new StringBuilder();

            // station setup cost rate
            var setupCostRateUnitText = resourcePreferences.SetupCostRate.Unit.ToDisplayString();
            // The cost rate conversions also pass HoursPerDay from the preferences, while the
            // energy rate conversion below does not.
            var setupCostRateInDisplayUnit = PropertyUnitConverter.Convert(resourceInstance.SetupCostRate,
                CostRate.InternalUnit,
                resourcePreferences.SetupCostRate.Unit, resourcePreferences.HoursPerDay);
            sb.AppendLine(GetPropertyXMLItemText(Properties.Resources.StationSetupCostRate, setupCostRateInDisplayUnit, setupCostRateUnitText));

            // station processing cost rate
            var processingCostRateUnitText = resourcePreferences.ProcessingCostRate.Unit.ToDisplayString();
            var processingCostRateInDisplayUnit = PropertyUnitConverter.Convert(resourceInstance.ProcessingCostRate,
                CostRate.InternalUnit,
                resourcePreferences.ProcessingCostRate.Unit, resourcePreferences.HoursPerDay);
            sb.AppendLine(GetPropertyXMLItemText(Properties.Resources.StationProcessingCostRate, processingCostRateInDisplayUnit, processingCostRateUnitText));

            // uptime
            var uptime = resourceInstance.PercentUptime;
            // Uptime is shown as stored, with a literal "%" appended and no unit conversion.
            sb.AppendLine(GetPropertyXMLItemText(Properties.Resources.StationUptime, uptime, "%"));

            // station energy consumption rate
            var energyCostRateUnitText = resourcePreferences.EnergyConsumptionCostRate.Unit.ToDisplayString();
            var energyCostRateInDisplayUnit = PropertyUnitConverter.Convert(resourceInstance.EnergyConsumptionRate,
                EnergyConsumptionRate.InternalUnit,
                resourcePreferences.EnergyConsumptionCostRate.Unit);
            sb.AppendLine(GetPropertyXMLItemText(Properties.Resources.StationEnergyConsumptionCostRate, energyCostRateInDisplayUnit, energyCostRateUnitText));

            // return result string
            String toolTipString = Properties.Resources.PropertyTooltipTemplate.Replace(
                "#PropertiesPlaceholder#", sb.ToString());
            // The title is the station lead text, a space and the instance's display name,
            // formatted with the invariant culture. It replaces TitlePlaceHolder, while the joined
            // property lines go into #PropertiesPlaceholder#.
            title = String.Format(CultureInfo.InvariantCulture,
                                 "{0} {1}",
                                 Properties.Resources.StationTitileLead,
                                 resourceInstance.DisplayName);
            return toolTipString.Replace("TitlePlaceHolder", title);
        }

        /// <summary>
        /// get tooltip string for a route
        /// </summary>
        /// <param name="routePolylineId"></param>
        /// <returns></returns>
        internal static string GetTooltipStringForRoute(ObjectId routePolylineId)
        {
            // ObjectId.GetObject opens through the database's top transaction, so a transaction
            // must be active when this runs. The cast throws if the id is not a Polyline.
            Polyline line = (Polyline)routePolylineId.GetObject(AcDb.OpenMode.ForRead);
            ChainRouteDescriptor decriptor = AutoCADAssetChainUtils.GetRouteIntelligence(line);

            StringBuilder sb = new StringBuilder();

            // Asset type
            sb.AppendLine(GetPropertyXMLItemText(Properties.Resources.AssetChain_ToolTip_PropertyName_Type, Properties.Resources.AssetChainingRoute));
            // Width
            double width = line.GetEndWidthAt(0);
            // The width is the end width of the polyline's first segment, in drawing units.
            // Dividing by the feet-to-drawing-units factor gives feet; for example, width 24 with
            // a factor of 12 is 2 feet.
            double feetToInsunits = DatabaseUtilities.GetFeetToInsunitsConversionFactor(routePolylineId.Database);
            double widthInFeet = width / feetToInsunits;
            // USCS shows the width in feet, because converting feet to feet leaves the number as
            // it is. SI shows centimeters. Any other UnitType adds no width line, so the tooltip
            // then lists only the asset type.
            switch (AssetConfiguration.UnitType)
            {
                case UnitType.USCS:
                    String widthUnitText = LengthUnit.Feet.ToDisplayStringInShort();
                    var widthInCADUnit = PropertyUnitConverter.Convert(widthInFeet, LengthUnit.Feet, LengthUnit.Feet);
                    sb.AppendLine(GetPropertyXMLItemText(Properties.Resources.AssetChainingWidth, widthInCADUnit, widthUnitText));
                    break;
                case UnitType.SI:
                    String widthCMUnitText = LengthUnit.Centimeters.ToDisplayStringInShort();
                    var widthCMInCADUnit = PropertyUnitConverter.Convert(widthInFeet, LengthUnit.Feet, LengthUnit.Centimeters);
                    sb.AppendLine(GetPropertyXMLItemText(Properties.Resources.AssetChainingWidth, widthCMInCADUnit, widthCMUnitText));
                    break;
            }

            // The route's title is the Name of the chain route descriptor read from the polyline.
            return Properties.Resources.PropertyTooltipTemplate.Replace(
                "#PropertiesPlaceholder#", sb.ToString()).Replace("TitlePlaceHolder", decriptor.Name);
        }

        /// <summary>
        /// display the property tooltip for an asset
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="objectId"></param>
        internal static void DisplayTooltipForAsset(Transaction transaction, ObjectId objectId)
        {
            // The asset family is looked up from the object id. If the family, the instance model
            // or its property model cannot be found, the method returns without showing a popup.
            var familyId = DwgAssetIdentifier.GetAssetFamilyById(objectId);
            var family = FactoryCore.AssetDataService.SearchResult(familyId);
            if (family == null)
            {
                return;
            }

            family.InitPropertiesEvaluator();

            // get asset instance
            BlockReference blockReference = (BlockReference)transaction.GetObject(objectId, AcDb.OpenMode.ForRead);
            if (blockReference == null)
            {
                return;
            }

            var blockReferenceModel = FactoryHost.Host.FactoryDataModelHandler.GetAssetInstanceModel(blockReference);
            if (blockReferenceModel == null)
            {
                return;
            }

            // get data
            var assetInstancePropertyModel = blockReferenceModel.InstanceProperties;
            if (assetInstancePropertyModel == null)
            {
                return;
            }

            // propNames, propValues and propCheckMarkDowns are parallel by index: one entry each
            // per shown annotation. The second pair holds custom properties and stays empty unless
            // progressive display is enabled.
            Collection<String> propNames = new Collection<String>();
            Collection<String> propValues = new Collection<String>();
            Collection<bool> propCheckMarkDowns = new Collection<bool>();

            Collection<String> propNames2nd = new Collection<String>();
            Collection<String> propValues2nd = new Collection<String>();

            AttachAnnoationOnToolTip(assetInstancePropertyModel, propNames, propValues, propCheckMarkDowns);

            // The progressive flag and both delays come from the shared tooltip settings and go
            // straight to the popup, so the popup follows the application's tooltip timing.
            var settings = Autodesk.Windows.ComponentManager.ToolTipSettings;
            if(settings.IsProgressiveDisplayEnabled)
            {
                AttachInstancePropertiesOnToolTip(assetInstancePropertyModel, propNames2nd, propValues2nd);
            }
         
            AnnotationPopupUtil.ShowPopup(family.DisplayName, propNames, propValues, propCheckMarkDowns, propNames2nd, propValues2nd, settings.IsProgressiveDisplayEnabled ,settings.InitialShowDelay, settings.ProgressiveDisplayDelay);
        }

        static void AttachAnnoationOnToolTip(FactoryAssetInstancePropertyModel instancePropertyModel,
                                    Collection<String> propNames, 
                                    Collection<String> propValues,
                                    Collection<bool> propCheckMarkDowns)
        {
            // The four annotation values are attached in a fixed order: descriptor, extended
            // descriptor, asset tag and extended asset tag. Each is added with the check mark set
            // to true. Values that are empty are skipped, so the popup lists only annotations that
            // have a value.
            if(instancePropertyModel == null)
            {
                return;
            }
            
            //
            // Descriptor / Extended Descriptor / Asset Tag / Extended Asset Tag
            //
            AttachPropertyOnToolTip(Autodesk.Factory.Core.Properties.Resource.Annotation_Descriptor_Tag, instancePropertyModel.DescriptorResult, propNames, propValues, true, propCheckMarkDowns);
            AttachPropertyOnToolTip(Autodesk.Factory.Core.Properties.Resource.Annotation_Extended_Descriptor, instancePropertyModel.DescriptorExtResult, propNames, propValues, true, propCheckMarkDowns);
            AttachPropertyOnToolTip(Autodesk.Factory.Core.Properties.Resource.Annotation_AssetTag, instancePropertyModel.AssetTagResult,propNames,propValues, true, propCheckMarkDowns);
            AttachPropertyOnToolTip(Autodesk.Factory.Core.Properties.Resource.Annotation_Extended_AssetTag, instancePropertyModel.AssetTagExtResult, propNames, propValues, true, propCheckMarkDowns);
        }

        static void AttachInstancePropertiesOnToolTip(FactoryAssetInstancePropertyModel instancePropertyModel, 
                                                Collection<String> propNames2nd,
                                                Collection<String> propValues2nd)
        {
            if (instancePropertyModel == null)
            {
                return;
            }

            // The custom property group is requested with false. A null group means no second-tier
            // lines are added.
            var customPropGroup = instancePropertyModel.CustomPropertiesGroup(false);
            if (customPropGroup == null)
            {
                return;
            }
       
            foreach (var prop in customPropGroup.Properties)
            {
                // Each expression result is turned into its current-culture form according to its
                // data type and listed under the property's invariant name. No check-mark
                // collection is passed, so none is recorded for this group.
                var value = Property.ConvertToCurrentCultureRepresentation(prop.ExpressionResult, prop.DataType);
                AttachPropertyOnToolTip(prop.InvariantName, value, propNames2nd, propValues2nd, false);
            }
        }

        static void AttachPropertyOnToolTip(String propertyName,
                                           String propertyValue,
                                            Collection<String> propNames,
                                            Collection<String> propValues,
                                            bool CheckMark = false,
                                            Collection<bool> propCheckMarkDowns = null)
        {
            // A null or empty value adds nothing to any collection, which keeps names, values and
            // check marks aligned by index.
            if (String.IsNullOrEmpty(propertyValue))
            {
                return;
            }

            propNames.Add(propertyName);
            propValues.Add(propertyValue);

            // A check mark is recorded only when the caller supplies the collection, which the
            // annotation path does and the custom-property path does not.
            if(propCheckMarkDowns != null)
            {
                propCheckMarkDowns.Add(CheckMark);
            }
        }

        /// <summary>
        /// get tooltip string for a bim connector
        /// </summary>
        /// <param name="objectId"></param>
        /// <returns></returns>
        internal static string GetTooltipStringForBIMConnector(ObjectId objectId)
        {
            // Reads the object's xdata for the FACT_ACAD_ANNOTATION application and looks for an
            // ASCII string value that directly follows a value equal to "BIMConnector". That
            // string is deserialized into a BIMConnector and formatted. For example, in [...,
            // "BIMConnector", serialized] the second item produces the tooltip. If several such
            // pairs exist, the last one is used. GetObject needs an active top transaction.
            DBObject dbObj = objectId.GetObject(AcDb.OpenMode.ForRead);
            string tooltipStr = string.Empty;
            // Any exception during the scan or deserialization is caught, and the result is
            // whatever was built so far, usually an empty string.
            try
            {
                ResultBuffer resBuf = dbObj.GetXDataForApplication("FACT_ACAD_ANNOTATION");
                if (resBuf != null)
                {
                    var typedValues = resBuf.AsArray();
                    TypedValue? prevValue = null;
                    foreach (var tv in typedValues)
                    {
                        if (tv.TypeCode == (int)DxfCode.ExtendedDataAsciiString && prevValue != null)
                        {
                            // prevValue.Value.Value unwraps the nullable TypedValue and then reads
                            // its payload. Equals on a payload that is not a string returns false,
                            // so only the string marker matches.
                            if (prevValue.Value.Value.Equals("BIMConnector"))
                            {
                                string serializeBIMConnector = tv.Value as string;
                                if (!string.IsNullOrEmpty(serializeBIMConnector))
                                {
                                    BIMConnector bimconnector = Utils.SerializableUtil.
                                        DeserializeFromString<BIMConnector>(serializeBIMConnector);
                                    if (bimconnector != null)
                                    {
                                        tooltipStr = GetTooltipStringForBIMConnector(bimconnector);

                                    }

                                }
                            }
                        }
                        // Keeping the previous value lets the next iteration check whether it
                        // comes right after the marker.
                        prevValue = tv;
                    }

                }
            }
            catch (Exception)
            {
            
            }
            return tooltipStr;
        }

        static string GetTooltipStringForBIMConnector(BIMConnector connector)
        {
            if (connector == null)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            String title = String.Empty;

            // Each property pair of the connector becomes one XML line. The connector's
            // DefinitionTypeText becomes the title. With no properties, the template is still
            // filled, with an empty property block.
            foreach (var pair in connector.ConnectorProperties())
            {
                sb.AppendLine(GetPropertyXMLItemText(pair.Key, pair.Value));
            }

            if (sb != null)
            {
                title = Properties.Resources.PropertyTooltipTemplate.Replace(
                "#PropertiesPlaceholder#", sb.ToString());
                title = title.Replace("TitlePlaceHolder", connector.DefinitionTypeText);
            }
            return title;

        }
        #endregion //Public Members

        #region "Helper"
        /// <summary>
        /// get a formatted XML string ready to be used in duima popup
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue">raw string value for a property, oly double value need to be overloaded with unit</param>
        /// <param name="unitText"></param>
        /// <returns></returns>
        internal static string GetPropertyXMLItemText(string propertyName, double propertyValue, string unitText)
        {
            // The numeric overload rounds the value and appends the unit through GetPropertyValue,
            // then wraps it the same way as the string overload.
            return GetPropertyXMLItemText(propertyName, GetPropertyValue(propertyValue, unitText));
        }

        /// <summary>
        /// get a formatted XML string ready to be used in duima popup
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="valueString"></param>
        /// <returns></returns>
        internal static string GetPropertyXMLItemText(string propertyName, string valueString)
        {
            // The value is placed inside CDATA, so characters such as "<" or "&" in it need no
            // escaping. The name is inserted as given into the Name attribute.
            return String.Format(CultureInfo.InvariantCulture, "<Property Name=\"{0}\"><Property.Value><![CDATA[{1}]]></Property.Value></Property>", propertyName, valueString);
        }

        /// <summary>
        /// get property value for showing in the popup
        /// </summary>
        /// <param name="propertyValue"></param>
        /// <param name="unitText"></param>
        /// <returns></returns>
        internal static string GetPropertyValue(double propertyValue, string unitText)
        {
            // The value is rounded to five decimals, formatted in the current culture and followed
            // by the unit with no space. For example, 12.3456789 with "%" gives "12.34568%" in an
            // English culture. A null or empty unit leaves just the number.
            double value = Math.Round(propertyValue, 5);
            string valueString = value.ToString(CultureInfo.CurrentCulture);
            if (!String.IsNullOrEmpty(unitText))
            {
                valueString += unitText;
            }
            return valueString;
        }

        #endregion //Helper
    }
}
