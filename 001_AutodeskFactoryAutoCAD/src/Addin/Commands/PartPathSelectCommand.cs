/*
 * Base for commands that prompt the user to pick a resource instance in the drawing. While the
 * prompt is active it listens to the editor's rollover, and when the cursor is over resource
 * geometry it shows a tooltip with the resource's display name. The two protected overloads differ
 * only in whether an empty response is allowed and whether the prompt result is returned, and both
 * go through one private method that attaches and detaches the rollover handler.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.AutoCAD.ViewModels;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    /// <summary>
    /// This class is inherited from FactoryAddinCommand class and used as a base
    /// class for all Station Path Select Commands
    /// </summary>
    internal abstract class PartPathSelectCommand : FactoryAddinCommand
    {
        #region [ Private Vars ]
        /// <summary>
        /// Created once per command instance and reused for every rollover.
        /// </summary>
        private NameDescriptionToolTip m_stationTooltip = null;
        #endregion [ Private Vars ]

        internal PartPathSelectCommand(string cmdName, AddinCommandFlags flags)
            : base(flags)
        {
            m_stationTooltip = new NameDescriptionToolTip
            {
                TitleIsBold = true,
                ShowDetails = true,
                ShowSeparator = false,
                TitleAlignment = System.Windows.TextAlignment.Left 
            };
        }

        #region [ Protected Methods ]

        /// <summary>
        /// Disallows an empty response and discards the prompt result, returning only the picked
        /// resource.
        /// </summary>
        protected ResourceInstance SelectResourceWithTooltip(Editor editor, bool enableKeywords, bool enablePickExisting, string promptString)
        {
            PromptEntityResult dummyPromptResult;
            return SelectResourceWithTooltip(editor, promptString, false, enableKeywords, enablePickExisting, out dummyPromptResult);
        }

        /// <summary>
        /// Allows an empty response and returns the prompt result, so callers can tell a keyword or
        /// none from a pick.
        /// </summary>
        protected ResourceInstance SelectResourceWithTooltip(Editor editor, string promptString, bool enableKeywords, bool enablePickExisting, out PromptEntityResult promptResult)
        {
            return SelectResourceWithTooltip(editor, promptString, true, enableKeywords, enablePickExisting, out promptResult);
        }

        /// <summary>
        /// The rollover handler is attached only for the duration of ResourceSelector.Select.
        /// </summary>
        private ResourceInstance SelectResourceWithTooltip(Editor editor, string promptString, bool allowNone, bool enableKeywords, bool enablePickExisting, out PromptEntityResult promptResult)
        {
            editor.Rollover += editor_Rollover;
            var selectedStation = ResourceSelector.Select(editor, promptString, allowNone, enableKeywords, enablePickExisting, out promptResult);
            editor.Rollover -= editor_Rollover;
            return selectedStation;
        }

        /// <summary>
        /// Shows the tooltip for the first highlighted id that is resource geometry with a resource
        /// instance. If rollover tips are turned off, the loop stops before anything is shown, so
        /// found stays false and an open tooltip is closed.
        /// </summary>
        private void editor_Rollover(object sender, RolloverEventArgs e)
        {
            bool found = false;
            foreach (var id in e.Highlighted.GetObjectIds())
            {
                if (DwgResourceIdentifier.IsResourceGeometry(id))
                {
                    var resource = id.ResourceInstance();

                    // Geometry that has no resource instance is skipped, and the search goes on to
                    // the next highlighted id.
                    if (resource == null) continue;

                    if (!AcadApplicationUtils.RolloverTipsEnabled())
                        break;

                    m_stationTooltip.Title = Resources.StationTooltipTitle;
                    m_stationTooltip.Details = resource.DisplayName;
                    found = true;

                    m_stationTooltip.Show();
                    break;
                }
            }

            // Closes the tooltip when the cursor leaves resource geometry, so it does not linger
            // over other objects.
            if (!found && m_stationTooltip.IsOpen())
            {
                m_stationTooltip.Close(true);
            }
        }

        #endregion [ Protected Methods ]
    }
}
