/*
 * Code-behind for a WPF dialog that sets the publish view model as its DataContext and hands it
 * the native window handle once loaded. Pressing OK first calls ApplyChanges on the view model,
 * then runs four checks in a fixed order, each of which reports problems in a message box. Only
 * when every check passes does it mark the view model validated and close with a true result.
 * Closing the window by any route clears the block highlighting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Objects;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
	public partial class PublishAssetView : Window
	{
		internal PublishAssetView(Autodesk.Factory.AutoCAD.Addin.ViewModels.PublishAssetViewModel vm)
		{
			InitializeComponent();
			// The ViewModel property reads DataContext back with "as", so it yields null if
			// DataContext is later set to another type.
			ViewModel = vm;
		}

		private void Window_Loaded(object sender, EventArgs e)
		{
			// WindowInteropHelper returns a zero handle until the window's native source exists,
			// so the handle is read here at load rather than in the constructor.
			ViewModel.ViewHandle = new WindowInteropHelper(this).Handle;
		}

		internal PublishAssetViewModel ViewModel
		{
			get { return this.DataContext as PublishAssetViewModel; }
			private set { this.DataContext = value; }

		}

		private void OnOK(object sender, RoutedEventArgs e)
		{
			ViewModel.ApplyChanges();
			// The && chain stops at the first failing check, so the user sees one problem at a
			// time. The OK/Cancel republish question comes only after both name checks pass.
			// ApplyChanges has already run even when a check fails.
			if (ValidateAssetNames() &&
			   ValidateNoAsset_FolderNameCollisions() &&
			   ValidateRepublish() &&
			   ValidateCloudPublish())
			{
				ViewModel.IsValidated = true;
				// Setting DialogResult closes a window shown with ShowDialog; on failure it stays
				// open for edits.
				this.DialogResult = true;
			}
		}

		private void OnCancel(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		private void SelectAll_Checked(object sender, RoutedEventArgs e)
		{
			ViewModel.SelectAllBlocks(true);
		}

		private void SelectAll_Unchecked(object sender, RoutedEventArgs e)
		{
			ViewModel.SelectAllBlocks(false);
		}

		/// <summary>
		/// Only blocks with IsPublish set are counted. HashSet.Add returns false for a repeat, so
		/// names A, B, A, A give the list A, A, and its count of 2 selects the plural warning.
		/// </summary>
		private bool ValidateAssetNames()
		{
			HashSet<string> assetNames = new HashSet<string>();
			
			List<string> duplicateNames = new List<string>();
			foreach (var block in ViewModel.BlockList)
			{
				if (block.IsPublish && !assetNames.Add(block.AssetName))
				{
					duplicateNames.Add(block.AssetName);
				}
			}

			if (duplicateNames.Count == 0)
				return true;

			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append(duplicateNames.Count == 1 ? Properties.Resources.PublishAsset_AssetNameCollision_Warning1 : Properties.Resources.PublishAsset_AssetNameCollision_Warning2);
			sb.Append("\n");
			foreach (var assetName in duplicateNames)
			{
				// Each name goes on its own tab-indented line below a blank line; the other checks
				// use the same layout.
				sb.Append("\n\t").Append(assetName);
			}

			MessageBox.Show(sb.ToString(), Properties.Resources.PublishAsset_Title, MessageBoxButton.OK, MessageBoxImage.Error);
			return false;
		}

		private bool ValidateNoAsset_FolderNameCollisions()
		{
			// Any name the view model reports here blocks publishing; there is no option to
			// overwrite.
			List<string> assetWitFolderNameList = ViewModel.GetAssetsWithFolderNameCollisions();
			if (assetWitFolderNameList.Count == 0)
				return true;

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(assetWitFolderNameList.Count == 1 ? Properties.Resources.PublishAsset_OverwriteFolderMessage1 : Properties.Resources.PublishAsset_OverwriteFolderMessage2);
			sb.Append("\n");
			foreach (var assetName in assetWitFolderNameList)
			{
				sb.Append("\n\t").Append(assetName);
			}
			MessageBox.Show(sb.ToString(), Properties.Resources.PublishAsset_Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
			return false;
		}

		private bool ValidateRepublish()
		{
			List<string> republishedAssets = ViewModel.GetRepublishedAssets();
			if (republishedAssets.Count == 0)
				return true;

			string warning = GetRepublishMessage(republishedAssets);

			// Cancel, or closing the box without choosing OK, returns false, so the dialog stays
			// open.
			if (MessageBox.Show(warning, Properties.Resources.PublishAsset_Title, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.OK) != MessageBoxResult.OK)
				return false;

			return true;
		}

		private bool ValidateCloudPublish()
		{
			// Unlike republishing, duplicates found by the view model are an error with no way to
			// continue.
			List<string> duplicateAssets = ViewModel.GetDuplicateAssets();
			if (duplicateAssets.Count == 0)
				return true;

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(duplicateAssets.Count == 1 ? Properties.Resources.PublishAsset_Duplicate_Warning1 : Properties.Resources.PublishAsset_Duplicate_Warning2);
			sb.Append("\n");
			foreach (var assetName in duplicateAssets)
			{
				sb.Append("\n\t").Append(assetName);
			}

			MessageBox.Show(sb.ToString(), Properties.Resources.PublishAsset_Title, MessageBoxButton.OK, MessageBoxImage.Error);
			return false;
		}

		private void OnWindowClosed(object sender, EventArgs e)
		{
			// Runs however the window closes, OK or Cancel.
			AssetBlockViewModel.RemoveHighlight();
		}

		private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			FactoryHelp.ShowHelp("FACT_PUBLISHASSET");
		}
		
		private string GetRepublishMessage(List<string> republishedAssets)
		{
			System.Text.StringBuilder warning = new System.Text.StringBuilder();
			// A CLOUD target uses its own singular and plural warning texts; every other target
			// uses the general republish texts.
			if (ViewModel.PublishDestinationViewModel.PublishTarget == Autodesk.Factory.Core.AssetPublish.Objects.PublishTargetType.CLOUD)
			{
				warning.Append(republishedAssets.Count == 1 ? Properties.Resources.PublishAsset_RepublishToDMSystem_Warning1 : Properties.Resources.PublishAsset_RepublishToDMSystem_Warning2);
			}
			else
			{
				warning.Append(republishedAssets.Count == 1 ? Properties.Resources.PublishAsset_Republish_Warning1 : Properties.Resources.PublishAsset_Republish_Warning2);
			}
			warning.Append("\n");
			foreach (string assetName in republishedAssets)
			{
				warning.Append("\n\t").Append(assetName);
			}
			return warning.ToString();
		}
	}
}
