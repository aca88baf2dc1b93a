/*
 * Builds the right-click menu AutoCAD shows for block references, rebuilding it from the pickfirst
 * selection on every popup. A single asset instance gets properties, find-in-library and variant
 * items when its family id is known, plus select and replace items in any case. A single non-asset
 * block gets asset-builder and replace items when its definition can be published. Several objects
 * get properties only if all are assets, and replace only if all are block references. Most items
 * send a FACT command to the active document. Variant switching passes an
 * AssetVariantsReplacementContext to the replacement command through document user data under
 * UserDataKey.
 */
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Runtime;
using BlockReference = Autodesk.AutoCAD.DatabaseServices.BlockReference;
using FactoryCore = Autodesk.Factory.Core.Main.FactoryCore;

using Autodesk.AutoCAD.Windows;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using System;
using System.Drawing;
using Autodesk.AutoCAD.DatabaseServices;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.Core.AssetService.Objects;
using Autodesk.Factory.Core.Main;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    internal sealed class FactoryBlockReferenceContextMenu
    {
        /// <summary>
        /// Shared by Attach and Detach, so both register and remove against the same class object.
        /// </summary>
        private static readonly RXClass BlockReferenceClass = RXObject.GetClass(typeof(BlockReference));
        private static ContextMenuExtension _blockRefContextMenu;
        /// <summary>
        /// Document user-data key that carries the variant context between menu building, item
        /// clicks and the replacement command.
        /// </summary>
        internal const string UserDataKey = "FACT_AssetVariantReplacement";

        /// <summary>
        /// Creates the extension on first use and registers it for block references; the menu stays
        /// empty until a popup fills it.
        /// </summary>
        internal static void Attach()
        {
            if (_blockRefContextMenu == null)
            {
                _blockRefContextMenu = new ContextMenuExtension();
            }
            Application.AddObjectContextMenuExtension(BlockReferenceClass, _blockRefContextMenu);

            _blockRefContextMenu.Popup += (sender, e) =>
            {
                // Drops the previous popup's items so the menu always matches the current
                // selection.
                _blockRefContextMenu.MenuItems.Clear();
                ObjectId[] objIds = null;
                GetCurrentSelectedObjectIds(out objIds);

                // With no OK pickfirst selection, no Factory menu is shown.
                if (objIds == null)
                {
                    return;
                }

                // Stays null unless some case applies. The helpers create it on demand, and only a
                // non-null parent is added to the menu.
                MenuItem parentMenu = null;

                if (objIds.Length == 1)
                {
                    if (DwgAssetIdentifier.IsAssetInstance(objIds[0]))
                    {
                        parentMenu = AddIndicatorContextMenu.CreateMenuItem(Resources.FactoryGroup_Context_Menu_Title);

                        ObjectId<BlockReference> id = new ObjectId<BlockReference>(objIds[0]);

                        Guid family = DwgAssetIdentifier.GetAssetFamilyById(id);
                        // Properties, find-in-library and variants require a known family id;
                        // select and replace are added either way.
                        if (family != Guid.Empty)
                        {
                            AttachFactoryPropertiesContextMenu(parentMenu);

                            AttachFindInLibraryContextMenu(parentMenu);

                            Family assetFamily = FactoryCore.AssetDataService.SearchResult(family);
                            // SearchResult can return null; the variants submenu is then skipped,
                            // as it is for families without variants.
                            if (assetFamily != null && assetFamily.HasVariants)
                            {
                                AttachVariantsContextMenu(DwgAssetIdentifier.GetAssetActiveVariantByReferenceId(id), assetFamily, id, parentMenu);
                            }
                        }

                        AttachSelectContextMenu(parentMenu);
                        AttachReplaceContextMenu(parentMenu);
                    }
                    else
                    {
                        // Reads the block definition in a short transaction, committed after
                        // reading, to ask whether it can be published; a selected object that is
                        // not a block reference leaves the flag false.
                        bool canBePublished = false;
                        using (Transaction trans = objIds[0].Database.TransactionManager.StartTransaction())
                        {
                            var blockReference = trans.GetObject(objIds[0], OpenMode.ForRead) as BlockReference;
                            if (blockReference != null)
                            {
                                canBePublished = AssetBuilderUtil.BlockCanBePublished(trans.GetObject(blockReference.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord);
                            }

                            trans.Commit();
                        }

                        if (canBePublished)
                        {
                            // Creates the group item the first time it is needed in this branch.
                            parentMenu = parentMenu ?? AddIndicatorContextMenu.CreateMenuItem(Resources.FactoryGroup_Context_Menu_Title);
                            AttachAssetBuilderContextMenu(parentMenu);
                            AttachReplaceContextMenu(parentMenu);
                        }
                    }
                }
                else if (objIds.Length > 1)
                {
                    // True only when every selected object is an asset instance.
                    if (!objIds.Any(id => !DwgAssetIdentifier.IsAssetInstance(id)))
                    {
                        parentMenu = AttachFactoryPropertiesContextMenu(parentMenu);
                    }

                    // True only when every selected object's class is BlockReference.
                    if (!objIds.Any(id => id.ObjectClass != RXObject.GetClass(typeof(BlockReference))))
                    {
                        parentMenu = AttachReplaceContextMenu(parentMenu);
                    }
                }

                if (parentMenu != null)
                {
                    _blockRefContextMenu.MenuItems.Add(parentMenu);
                }
            };
        }

        /// <summary>
        /// Reads the active document's implied (pickfirst) selection and leaves objIds null when
        /// the prompt status is not OK.
        /// </summary>
        private static void GetCurrentSelectedObjectIds(out ObjectId[] objIds)
        {
            objIds = null;
            var selection = Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied();
            if (selection.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                return;
            }

            objIds = selection.Value.GetObjectIds();
        }

        /// <summary>
        /// Creates the parent when null and returns it, so callers can chain. The click runs
        /// _FACT_ReplaceWithAsset silently rather than replacing anything here.
        /// </summary>
        private static MenuItem AttachReplaceContextMenu(MenuItem parentMenu)
        {
            if (parentMenu == null)
            {
                parentMenu = AddIndicatorContextMenu.CreateMenuItem(Resources.FactoryGroup_Context_Menu_Title);
            }

            MenuItem subMenu = AddIndicatorContextMenu.CreateMenuItem(Resources.ContextMenu_ReplaceWithAsset, Resources.FactoryReplaceWithAsset);
            subMenu.Click += (send, ev) =>
            {
                Document activeDoc = Application.DocumentManager.MdiActiveDocument;
                activeDoc.SendCommandToExecute(@"_FACT_ReplaceWithAsset", SendCommandOptions.Silent);
            };
            parentMenu.MenuItems.Add(subMenu);

            return parentMenu;
        }

        /// <summary>
        /// Same create-if-null pattern as AttachReplaceContextMenu; the click runs
        /// _FACT_Properties.
        /// </summary>
        private static MenuItem AttachFactoryPropertiesContextMenu(MenuItem parentMenu)
        {
            if (parentMenu == null)
            {
                parentMenu = AddIndicatorContextMenu.CreateMenuItem(Resources.FactoryGroup_Context_Menu_Title);
            }

            MenuItem subMenu = AddIndicatorContextMenu.CreateMenuItem(Resources.CommandProperty_ResourcePropertyPaletteCommand_Name,
                                                                      Resources.properties);
            subMenu.Click += (send, ev) =>
            {
                Document activeDoc = Application.DocumentManager.MdiActiveDocument;
                activeDoc.SendCommandToExecute(@"_FACT_Properties", SendCommandOptions.Silent);
            };
            parentMenu.MenuItems.Add(subMenu);

            return parentMenu;
        }

        /// <summary>
        /// Expects a non-null parent. The click reads the selection again rather than using the
        /// popup's ids. It returns quietly unless exactly one asset instance with a family id is
        /// selected. Otherwise it opens the asset browser first and then sends the family id with
        /// DoFindInLibrary.
        /// </summary>
        private static void AttachFindInLibraryContextMenu(MenuItem parentMenu)
        {
            MenuItem subMenu = AddIndicatorContextMenu.CreateMenuItem(Resources.ContextMenu_FindInLibrary, Resources.FactoryFindInLibrary);
            subMenu.Click += (send, ev) =>
            {
                ObjectId[] objIds = null;
                GetCurrentSelectedObjectIds(out objIds);
                if (objIds == null || objIds.Length != 1)
                {
                    return;
                }

                if (!DwgAssetIdentifier.IsAssetInstance(objIds[0]))
                {
                    return;
                }

                ObjectId<BlockReference> assetId = new ObjectId<BlockReference>(objIds[0]);
                if (ObjectId.Null == assetId)
                {
                    return;
                }

                Guid assetFamily = DwgAssetIdentifier.GetAssetFamilyById(assetId);
                if (Guid.Empty == assetFamily)
                {
                    return;
                }

                new AssetBrowserCommand().ACADEntryPoint();
                FactoryCore.Messenger.NotifyColleagues(MessageTokens.DoFindInLibrary, null, assetFamily);
            };
            parentMenu.MenuItems.Add(subMenu);
        }

        /// <summary>
        /// Adds a Select submenu holding two items, each of which sends its own selection command.
        /// </summary>
        private static void AttachSelectContextMenu(MenuItem parentMenu)
        {
            if (parentMenu == null)
            {
                throw new ArgumentNullException(@"parentMenu");
            }

            MenuItem subMenu = AddIndicatorContextMenu.CreateMenuItem(Resources.ContextMenu_Select);
            parentMenu.MenuItems.Add(subMenu);

            MenuItem subSubMenu1 = AddIndicatorContextMenu.CreateMenuItem(Resources.ContextMenu_SelectSameConfiguration,
                                                                          Resources.SelectSameConfiguration);
            subSubMenu1.Click += (send, ev) =>
            {
                Document activeDoc = Application.DocumentManager.MdiActiveDocument;
                activeDoc.SendCommandToExecute(@"_FACT_SelectSameConfiguration", SendCommandOptions.Silent);
            };
            subMenu.MenuItems.Add(subSubMenu1);

            MenuItem subSubMenu2 = AddIndicatorContextMenu.CreateMenuItem(Resources.ContextMenu_SelectSameAsset, Resources.SelectSameAsset);
            subSubMenu2.Click += (send, ev) =>
            {
                Document activeDoc = Application.DocumentManager.MdiActiveDocument;
                activeDoc.SendCommandToExecute(@"_FACT_SelectSameAsset", SendCommandOptions.Silent);
            };
            subMenu.MenuItems.Add(subSubMenu2);
        }

        /// <summary>
        /// Unregisters the extension from block references; the extension object is kept for a
        /// later Attach.
        /// </summary>
        internal static void Detach()
        {
            Application.RemoveObjectContextMenuExtension(BlockReferenceClass, _blockRefContextMenu);
        }

        /// <summary>
        /// Adds one item per family variant. While building, the item whose id matches the active
        /// variant is checked, and a context naming that variant is stored in the document. If
        /// activeVariantId is null, no item matches, so none is checked and no context is stored.
        /// </summary>
        private static void AttachVariantsContextMenu(Guid? activeVariantId, Family family, ObjectId<BlockReference> id, MenuItem parentMenu)
        {
            if (family == null)
                throw new ArgumentNullException(@"family");
            if (id.IsNull)
                throw new ArgumentNullException(@"id");
            if (parentMenu == null)
                throw new ArgumentNullException(@"parentMenu");

            // Captured when the menu is built; the click handlers use it to read the selected
            // block name and to store the context.
            Document activeDoc = Application.DocumentManager.MdiActiveDocument;
            MenuItem subMenu = AddIndicatorContextMenu.CreateMenuItem(Resources.Asset_Variant_Context_Menu_Title);
            foreach (Variant variant in family.Variants)
            {
                MenuItem subSubMenu = AddIndicatorContextMenu.CreateMenuItem(variant.VariantName);
                if (activeVariantId == variant.ID)
                {
                    AssetVariantsReplacementContext context = new AssetVariantsReplacementContext
                    {
                        AssetFamily = family,
                        OriginalAssetId = id,
                        ReplacingVariantName = variant.VariantName,
                    };

                    activeDoc.SetValue<AssetVariantsReplacementContext>(UserDataKey, context);
                    subSubMenu.Checked = true;
                }

                // The handler captures this popup's id, family and activeDoc, and hands the
                // clicked item to ReplaceVariant once a matching context is stored.
                subSubMenu.Click += (send, ev) =>
                {
                    var context = Application.DocumentManager.MdiActiveDocument.GetValue<AssetVariantsReplacementContext>(UserDataKey);
                    // No active variant was matched for this asset while building the menu: the
                    // currently selected block name stands in as the variant being replaced.
                    if (context == null || !id.Equals(context.OriginalAssetId))
                    {
                        string blockReferenceName = GetSelectBlockReferenceName(activeDoc);
                        context = new AssetVariantsReplacementContext
                       {
                            AssetFamily = family,
                            OriginalAssetId = id,
                            ReplacingVariantName = blockReferenceName,
                        };
                        activeDoc.SetValue<AssetVariantsReplacementContext>(UserDataKey, context);
                    }
                    ReplaceVariant((MenuItem)send);
                };
                subMenu.MenuItems.Add(subSubMenu);
            }
            parentMenu.MenuItems.Add(subMenu);
        }

        /// <summary>
        /// Returns without action when no context exists or when the clicked text equals the stored
        /// replacing name, for example when the checked item is clicked. Otherwise it records the
        /// new variant name and refreshes the replacing name and asset id from the current
        /// selection. It then stores the context back under UserDataKey and runs
        /// _FACT_AssetVariantReplacement.
        /// </summary>
        private static void ReplaceVariant(MenuItem subMenu)
        {
            var context = Application.DocumentManager.MdiActiveDocument.GetValue<AssetVariantsReplacementContext>(UserDataKey);
            if (context == null)
            {
                return;
            }

            if (context.ReplacingVariantName == subMenu.Text)
            {
                return;
            }

            context.NewVariantName = subMenu.Text;
            Document activeDoc = Application.DocumentManager.MdiActiveDocument;
            var blockReferenceName = GetSelectBlockReferenceName(activeDoc);
            // After this, ReplacingVariantName holds the selected block's name, not the variant
            // name used in the comparison above.
            context.ReplacingVariantName = blockReferenceName;
            context.OriginalAssetId = GetSelectBlockReferenceId(activeDoc);
            activeDoc.SetValue<AssetVariantsReplacementContext>(UserDataKey, context);
            Application.DocumentManager.MdiActiveDocument.SendCommandToExecute("_FACT_AssetVariantReplacement", SendCommandOptions.Silent);
        }

        /// <summary>
        /// Expects a parent; the click calls AssetBuilderUtil.DoEnterAssetBuilderCommand directly
        /// instead of sending a command string.
        /// </summary>
        private static void AttachAssetBuilderContextMenu(MenuItem parentMenu)
        {
            if (parentMenu == null)
            {
                throw new ArgumentNullException(@"parentMenu");
            }

            // The icon is scaled to 16x16 here and again inside CreateMenuItem.
            var icon = new Icon(Resources.CreatAsset, new Size(16, 16));
            MenuItem subMenu = AddIndicatorContextMenu.CreateMenuItem(Resources.BlockBrowser_EnterAssetBuilder, icon);
            subMenu.Click += (send, ev) =>
            {
                AssetBuilderUtil.DoEnterAssetBuilderCommand();
            };

            parentMenu.MenuItems.Add(subMenu);
        }

        /// <summary>
        /// Returns the name of the first selected object, opened read-only in its own transaction
        /// and cast to BlockReference. It returns an empty string when the selection status is not
        /// OK or the selection is empty.
        /// </summary>
        private static string GetSelectBlockReferenceName(Document activeDoc)
        {
            string blockReferenceName = string.Empty;
            PromptSelectionResult selectionResult = activeDoc.Editor.SelectImplied();
            if (selectionResult == null)
                return string.Empty;

            SelectionSet set = null;
            if (selectionResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                set = selectionResult.Value;

            if (set == null)
                return string.Empty;

            ObjectId[] objIds = set.GetObjectIds();

            if (objIds.Count() == 0)
                return string.Empty;

            using (Transaction trans = activeDoc.TransactionManager.StartTransaction())
            {
                BlockReference br = (BlockReference)trans.GetObject(objIds[0], OpenMode.ForRead);
                if (br != null)
                {
                    blockReferenceName = br.Name;
                }

                trans.Commit();
            }

            return blockReferenceName;
        }

        /// <summary>
        /// Same selection checks as GetSelectBlockReferenceName, but returns
        /// ObjectId&lt;BlockReference&gt;.Null instead of an empty string. It wraps the first id
        /// without opening the object.
        /// </summary>
        private static ObjectId<BlockReference> GetSelectBlockReferenceId(Document activeDoc)
        {
            PromptSelectionResult selectionResult = activeDoc.Editor.SelectImplied();
            if (selectionResult == null)
                return ObjectId<BlockReference>.Null;

            SelectionSet set = null;
            if (selectionResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                set = selectionResult.Value;

            if (set == null)
                return ObjectId<BlockReference>.Null;

            ObjectId[] objIds = set.GetObjectIds();

            if (objIds.Count() == 0)
                return ObjectId<BlockReference>.Null;

            return new ObjectId<BlockReference>(objIds[0]);
        }
    }
}
