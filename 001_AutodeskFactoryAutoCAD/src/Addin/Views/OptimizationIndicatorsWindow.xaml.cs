/*
 * Code-behind for a window that builds its markup-defined content in either constructor, and calls
 * the base class's SetFocusToParent whenever the radial indicator control raises its
 * settings-hidden event.
 */
using System;

using Autodesk.Factory.AutoCAD.Addin.ViewModels;
using Autodesk.Factory.AutoCAD.AddinUtils.API.Windows;

using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
	internal partial class OptimizationIndicatorsWindow : OptimizationIndicatorsWindowBase
	{
		public OptimizationIndicatorsWindow()
		{
			InitializeComponent();
		}

		public OptimizationIndicatorsWindow(Autodesk.AutoCAD.Windows.Window acadMDIWindow, IntPtr owner)
		{
			InitializeComponent();
		}

		private void RadialIndicatorControl_SettingsHidden(Object sender, EventArgs e)
		{
			SetFocusToParent();
		}
	}

}
