/*
 * Prompts the user in the AutoCAD editor to pick an entity that belongs to a resource and returns
 * the matching ResourceInstance. Select loops until the pick is a resource geometry with an
 * instance, or until the prompt ends with a status other than OK. In the second case it returns
 * null and leaves the raw prompt result in the out parameter for the caller. The keywords Path and
 * Reuse are public constants, so a caller can compare a keyword answer against them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcEd = Autodesk.AutoCAD.EditorInput;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.Models;

namespace Autodesk.Factory.AutoCAD.Runtime.Utilities
{
    public static class ResourceSelector
    {
        public const String NewPathKeyWord = "Path";
        public const String PickExistingPathKeyWord = "Reuse";

        /// <summary>
        /// Select the specified resource.
        /// </summary>
        /// <returns>The ResourceInstance</returns>
        public static ResourceInstance Select(AcEd.Editor editor, String prompt)
        {
            AcEd.PromptEntityResult promptResult;
            // This is a plain pick with None and keywords disabled; the prompt result is thrown
            // away.
            return Select(editor, prompt, false, false, false, out promptResult);
        }

        /// <summary>
        /// Select the specified resource.
        /// </summary>
        /// <returns>The ResourceInstance</returns>
        public static ResourceInstance Select(AcEd.Editor editor, String prompt, bool allowNone, bool enableKeywords, bool enablePickExisting, out AcEd.PromptEntityResult promptResult)
        {
            // The out parameter is set first so that it holds a value on every return path.
            promptResult = null;
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }
            String wrongTypeMessage = "\n" + Properties.Resources.SelectEntityNotStation;

            while(true)
            {
                // Clear selection set.
                editor.SetImpliedSelection(new AcDb.ObjectId[0]);
                // Clearing the implied selection and redrawing removes any highlight left by an
                // earlier pick before the user is prompted again.
                editor.UpdateScreen();

                //Set the options.
                List<String> keywords = new List<string>();
                List<String> descriptions = new List<String>();
                List<Char> hotKeys = new List<char>();
                // Reuse is offered only when Path is offered too. Keywords, descriptions and hot
                // keys are added at the same list index, so 'P' pairs with Path and 'R' pairs with
                // Reuse.
                if(enableKeywords)
                {
                    keywords.Add(NewPathKeyWord);
                    descriptions.Add(Properties.Resources.CreateConnectionNewPath);
                    hotKeys.Add('P');
                    if(enablePickExisting)
                    {
                        keywords.Add(PickExistingPathKeyWord);
                        descriptions.Add(Properties.Resources.CreateConnectionPickExistingPath);
                        hotKeys.Add('R');
                    }
                }
                var options = AcadPromptUtil.CreatePromptOptions<AcEd.PromptEntityOptions>(prompt, keywords.ToArray(), descriptions.ToArray(), hotKeys.ToArray());
                options.AllowNone = allowNone;

                // Get the prompt result.
                // If the user presses ESC or cancels the command somehow, return.
                AcEd.PromptEntityResult result = editor.GetEntity(options);
                promptResult = result;
                // Cancel, Escape, an empty answer and a keyword answer all give a non-OK status
                // and return null. The caller reads promptResult to tell them apart.
                if (result.Status != AcEd.PromptStatus.OK)
                {
                    return null;
                }

                AcDb.ObjectId resourceInstrationID = result.ObjectId;
                // A pick that is not resource geometry writes the message and loops back to prompt
                // again.
                if(!DwgResourceIdentifier.IsResourceGeometry(resourceInstrationID))
                {
                    editor.WriteMessage(wrongTypeMessage);
                    continue;
                }

                ResourceInstance rstInstance = resourceInstrationID.ResourceInstance();
                // Recognized geometry with no resolvable instance also loops back to the prompt,
                // but without a message.
                if (rstInstance != null)
                {
                    // All 2D geometry ids of the instance become the implied selection, so the
                    // whole resource stays highlighted after the method returns.
                    if (rstInstance.Representation2DData.ObjectIds.Any())
                    {
                        // Highlight this resource in editor.
                        var geometryIDs = rstInstance.Representation2DData.ObjectIds;
                        editor.SetImpliedSelection(geometryIDs.ToArray());
                        editor.UpdateScreen();
                    }

                    return rstInstance;
                }
            }
        }
    }
}
