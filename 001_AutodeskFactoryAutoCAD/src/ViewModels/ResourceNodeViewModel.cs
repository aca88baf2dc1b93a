/*
 * Tree node for one ResourceInstance in the resource browser. Construction requires an instance
 * and names the node after its display name, and LoadChildren builds the node's subtree
 * recursively. Selecting a node collects the drawing object ids of every selected resource node in
 * the Resources browser and makes them the editor's implied selection. Add, Edit, Copy, Delete and
 * Redefine each send a station command to AutoCAD. CanDelete blocks deletion when a selected
 * resource is used by an operation or lies on a locked layer, and the node image comes from the
 * resource class's image path, with a built-in default when loading fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Browser;
using Autodesk.Factory.Core.Properties;
using Autodesk.Factory.DwgUtils;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

using System.Collections.Generic;


namespace Autodesk.Factory.AutoCAD.ViewModels
{
   internal sealed class ResourceNodeViewModel : FactoryNodeViewModel
   {

      public ResourceInstance ResourceInstance
      {
         // Null when the node's data object is not a ResourceInstance.
         get { return DataObject as ResourceInstance; }
      }

      public ResourceNodeViewModel(ResourceInstance instance, BrowserNodeViewModel parent, FactoryDocument doc)
          : base(instance, parent, doc)
      {
         // The base constructor has already received the instance when this null check throws.
         if (instance == null)
         {
            throw new ArgumentNullException("instance");
         }

         Name = instance.DisplayName;
      }

      public override ImageSource ImageSource
      {
         get
         {
            // Each read builds a new image through GetImageSource.
            return GetImageSource(ResourceInstance);
         }
      }

      protected override void AddContextMenuItems(ContextMenuItemCollection items)
      {
         // Menu order: Redefine first, then the base items, then Properties last.
         items.Add(Resources.StationRedefine,
            new RelayCommand(new Action(RedefineStation)),
            helpInformation: StringResources.ResourceBrowser_ResourceRedefinedTooltip);
         base.AddContextMenuItems(items);

         items.Add(Resources.BrowserProperties,
            new RelayCommand(new Action(ShowProperty)),
            helpInformation: StringResources.ResourceBrowser_PropertiesTooltip);
      }

      protected override bool EnableAddContextMenuCommand()
      {
         // Add and Edit are switched off in the base menu. Editing stays reachable through
         // Redefine, which sends the same edit command.
         return false;
      }

      protected override bool EnableEditContextMenuCommand()
      {
         return false;
      }

      protected override bool EnableCopyContextMenuCommand()
      {
         // Copy stays enabled and sends the copy-station command.
         return true;
      }
      protected override FactoryDocumentBrowserViewModel FactoryDocumentBrowserViewModel
      {
         get
         {
            // Looks up the Resources-tab browser from the document on each access. It is null when
            // that browser is not a FactoryDocumentBrowserViewModel.
            return FactoryDocument.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Resources) as FactoryDocumentBrowserViewModel;
         }
      }


      public override void LoadChildren()
      {
         // Appends to Children without clearing it first. Recursion depth follows the instance
         // hierarchy.
         foreach (var ins in ResourceInstance.ChildInstances)
         {
            var node = new ResourceNodeViewModel(ins, this, FactoryDocument);
            node.LoadChildren();
            Children.Add(node);
         }
      }

      // Selected node
      public override void NodeSelected()
      {
         // Runs base selection first, then highlights every selected node in the browser, not just
         // this one. Nodes without a resource or without 2D data are skipped, so with two selected
         // resources where one has no 2D data, only the other's entities are highlighted.
         var nativeDocument = FactoryDocument.NativeDocument;
         var editor = nativeDocument.Editor;
         base.NodeSelected();
         using (nativeDocument.Database.TransactionManager.StartTransaction())
         {
            var listIds = new List<ObjectId>();
            foreach (var node in FactoryDocumentBrowserViewModel.SelectedNodes)
            {
               var resource = node.DataObject as ResourceInstance;
               if (resource == null)
               {
                  continue;
               }
               var repData = resource.Representation2DData;
               if (repData != null)
               {
                  listIds.AddRange(DwgResourceEntity.GetObjectIdsFromRepresentationData(repData));
               }
            }

            // Sets the collected ids as the editor's implied selection; the array is empty when no
            // selected resource has 2D data.
            editor.SetImpliedSelection(listIds.ToArray()); // Hightlight the selected resources
            editor.UpdateScreen();
         }

         // The selection is reported through the static helper only after the drawing has been
         // updated.
         OnFactoryObjectSelected(this, ResourceInstance);
      }
      // New resource node
      protected override void Add()
      {
         // Each of these actions sends a station command with the flags that activate the document
         // and its window.
         FactoryDocument.SendCommandToExecute("_FACT_CreateStation", SendCommandOptions.ActivateDocument | SendCommandOptions.ActivateDocumentWindow);
      }

      // Edit resource node
      protected override void Edit()
      {
         FactoryDocument.SendCommandToExecute("_FACT_EditStation", SendCommandOptions.ActivateDocument | SendCommandOptions.ActivateDocumentWindow);
      }

      protected override void Delete()
      {
         FactoryDocument.SendCommandToExecute("_FACT_DeleteStation", SendCommandOptions.ActivateDocument | SendCommandOptions.ActivateDocumentWindow);
      }

      protected override bool CanDelete()
      {
         // Returns true at once when the document is disposed or this node is not the last
         // selected item, so only the last selected node checks the whole selection. Example:
         // select R1, then R2; R2 checks both, and if R1 is used by a root operation the result is
         // false.
         if(FactoryDocument.IsDisposed || this != FactoryDocumentBrowserViewModel.LastSelectedItem)
            return true;

         foreach (BrowserNodeViewModel browserNode in FactoryDocumentBrowserViewModel.SelectedNodes)
         {
            var node = browserNode as ResourceNodeViewModel;
            if (node == null)
            {
               continue;
            }
            if (ResourceDeleteCommand.IsResourceReferencedByOperation(
               node.ResourceInstance, FactoryDocument.ResourceService.FactoryModel.ModelsContainer.RootOperationInstances))
            {
               return false;
            }

            // Deletion is also refused when any 2D entity of a selected resource lies on a locked
            // layer.
            if (LayerUtilities.IsAnyEntityOnLockedLayer(
                   DwgResourceEntity.GetObjectIdsFromRepresentationData(node.ResourceInstance.Representation2DData)))
            {
               return false;
            }
         }

         return true;
      }

      protected override string DeleteToolTip()
      {
         // Returns the text for the case where the station cannot be deleted.
         return Resources.StationCannotDeleteToolTip;
      }

      protected override void Copy()
      {
         FactoryDocument.SendCommandToExecute("_FACT_CopyStation", SendCommandOptions.ActivateDocument | SendCommandOptions.ActivateDocumentWindow);
      }

      // Redefine Resource
      private void RedefineStation()
      {
         // Sends the same edit-station command as Edit.
         FactoryDocument.SendCommandToExecute("_FACT_EditStation", SendCommandOptions.ActivateDocument | SendCommandOptions.ActivateDocumentWindow);
      }

      #region
      /// <summary>
      /// The image used when the image could not be found
      /// </summary>
      static private ImageSource DefaultImageSource
      {
         get
         {
            // A new bitmap is created from BuiltInImages.DefaultUri on each access.
            return new System.Windows.Media.Imaging.BitmapImage(BuiltInImages.DefaultUri);
         }
      }
      /// <summary>
      /// Get the image of the specified resource
      /// </summary>
      /// <param name="resInstance">resource instance</param>
      static private ImageSource GetImageSource(ResourceInstance resInstance)
      {
         if (resInstance == null)
         {
            throw new ArgumentNullException("resInstance");
         }

         // The path must be absolute. A relative path makes the Uri constructor throw before the
         // try block, and only an IOException while loading falls back to the default image.
         var imageUri = new Uri(resInstance.Class.ImageFullPath, UriKind.Absolute);
         try
         {
            return new System.Windows.Media.Imaging.BitmapImage(imageUri);
         }
         catch (IOException)
         {
            return DefaultImageSource;
         }
      }
      #endregion
   }

}
