/*
 * Inserts the content of an asset group drawing into the active drawing, one or more times in one
 * command. GetFileName picks a .dwg either through a Windows dialog or through the command line,
 * depending on FILEDIA. OnExecute locks the document, reads the file into a side database and
 * validates it, then inserts that database as a new block definition named with a fresh GUID. It
 * then loops a BlockRefJig preview: the user picks a point and then an angle. Each accepted
 * placement copies the source's asset instances into the drawing with the preview's transform. A
 * cancel ends the loop, aborting everything if nothing was placed, otherwise erasing the temporary
 * definition and committing.
 */
namespace Autodesk.Factory.AutoCAD.Addin.Commands
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;
    using Autodesk.AutoCAD.ApplicationServices;
    using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
    using AcDb = Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using AcGeom = Autodesk.AutoCAD.Geometry;
    using AcGs = Autodesk.AutoCAD.GraphicsSystem;
    using AcGi = Autodesk.AutoCAD.GraphicsInterface;
    using Autodesk.Factory.AutoCAD.Addin.Objects;
    using Autodesk.Factory.AutoCAD.Addin.Properties;
    using Autodesk.Factory.AutoCAD.Core.Utilities;
    using Autodesk.Factory.AutoCAD.Runtime;
    using Autodesk.Factory.AutoCAD.Runtime.Objects;
    using Autodesk.Factory.Common.Dwg;
    using Autodesk.Factory.Core.Misc;
    using Autodesk.Factory.Core.Settings;
    using Autodesk.Factory.Core.Wpf.Dialogs;
    using Autodesk.Factory.DwgUtils;
    using Autodesk.Factory.FactoryHost;

    internal sealed class PlaceGroupCommand : FactoryAddinCommand
    {
        public const string COMMAND_STRING = "FACT_InsertGroup";

        public PlaceGroupCommand()
            : base(AddinCommandFlags.AutoCreateFactoryDocument)
        {
            this.CommandString = COMMAND_STRING;
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod(GROUP_NAME, COMMAND_STRING, Autodesk.AutoCAD.Runtime.CommandFlags.NoPaperSpace | Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor)]
        public override void ACADEntryPoint()
        {
            this.Execute();
        }

        override protected bool OnCanExecute()
        {
            // Both ribbon flags must hold, so insertion is disabled outside model space and while
            // NotInPlaceEditXRef is false.
            if (FactoryAddin.RibbonViewModel.NotInPlaceEditXRef && FactoryAddin.RibbonViewModel.InModelSpace)
            {
                return true;
            }
            return false;
        }

        override protected void OnExecute(FactoryDocument factoryDoc)
        {
            Document doc = factoryDoc.NativeDocument;

            // The file is chosen before the document is locked or a transaction is started; a null
            // or empty result ends the command with no changes.
            string fullEntityName = GetFileName(doc);
            if (string.IsNullOrEmpty(fullEntityName))
            {
                return;
            }

            using (doc.LockDocument("FACT_PlaceAssetGroup"))
            {
                using (AcDb.Transaction trans = doc.TransactionManager.StartTransaction())
                {
                    AcDb.Database dest = doc.Database;
                    // The side database starts empty and is linked to no document; ReadDwgFile
                    // fills it. It stays open through the whole placement loop because
                    // CopyAssetInstances reads from it on every placement.
                    using (AcDb.Database src = new AcDb.Database(false, true))
                    {
                        // The file is opened read-only with sharing allowed and no password; the
                        // true argument allows code-page conversion.
                        src.ReadDwgFile(fullEntityName, AcDb.FileOpenMode.OpenForReadAndAllShare, true, null);

                        // Validate whether the selected file is a valid asset group file or not
                        // If not, just abort everything and return back
                        if (!InsertAssetGroupUtils.ValidateSelectedFile(src))
                        {
                            trans.Abort();
                            return;
                        }

                        // Database.Insert copies the whole source drawing into a new block table
                        // record. The GUID name cannot clash with an existing block, and the
                        // returned id is that record's id.
                        AcDb.ObjectId id = dest.Insert(Guid.NewGuid().ToString(), src, true);

                        // A null or invalid id aborts the transaction, so nothing from the source
                        // file stays in the drawing.
                        if (id.IsNull || !id.IsValid)
                        {
                            trans.Abort();
                            return;
                        }

                        AcDb.BlockTableRecord graphicsEntity = trans.GetObject(id, AcDb.OpenMode.ForWrite) as AcDb.BlockTableRecord;
                        // Taking the units from the source's INSUNITS lets each preview reference
                        // compute a UnitFactor that scales the group into the drawing's units.
                        // JigGroup applies that factor.
                        graphicsEntity.Units = src.Insunits;
                        graphicsEntity.Explodable = false;

                        // Used only when each placement's transform is turned into the matrix
                        // handed to CopyAssetInstances.
                        double destGlobalScaleFactor = DatabaseUtilities.GetUnitsConversionFactor(dest);

                        // isCancelled stops the loop; isInProgress records that at least one
                        // placement was made, which decides between abort and commit on cancel.
                        bool isCancelled = false;
                        bool isInProgress = false;

                        // jig cycle
                        while (!isCancelled)
                        {
                            // Each pass builds a fresh preview reference at the origin; the using
                            // block disposes it after it has been erased.
                            using (AcDb.BlockReference jigReference = new AcDb.BlockReference(AcGeom.Point3d.Origin, id))
                            {
                                // The preview reference is added to the drawing inside the open
                                // transaction so the jig can draw and move it.
                                AssetUtils.AddBlockReference(dest, jigReference, trans);

                                this.JigGroup(doc.Editor, jigReference, out isCancelled);
                                if (isCancelled)
                                {
                                    // The preview is erased in both branches; the placed content
                                    // comes only from CopyAssetInstances, not from the reference.
                                    jigReference.Erase();
                                    // For example, a cancel at the very first prompt leaves
                                    // isInProgress false and aborts, removing the GUID block
                                    // definition. A cancel after one placement leaves the loop and
                                    // commits.
                                    if (!isInProgress)
                                    {
                                        trans.Abort();
                                        return;
                                    }
                                }
                                else
                                {
                                    // The copy uses the preview's final BlockTransform, with
                                    // position, rotation and unit scale, converted to a matrix
                                    // with the drawing's units factor.
                                    using (new WaitCursor())
                                    {
                                        //importded the asset group from file and added them to destination layout model
                                        Host.FactoryDataModelHandler.CopyAssetInstances(src, dest, MatrixUtil.ConvertToMatrix3D(jigReference.BlockTransform, destGlobalScaleFactor));
                                    }

                                    jigReference.Erase();
                                    // Queued so the copied content is drawn before the next
                                    // preview starts.
                                    doc.TransactionManager.QueueForGraphicsFlush();
                                    isInProgress = true;
                                }
                            }
                        }

                        // The GUID-named definition served only the previews, so it is erased
                        // before the commit and only the copied assets remain.
                        graphicsEntity.Erase();
                        trans.Commit();
                    }
                }
            }
        }

        private string GetFileName(Document doc)
        {
            // FILEDIA equal to 1 opens a Windows dialog; any other value uses a command-line file
            // prompt.
            short fileDialog = (short)AcApp.GetSystemVariable("FILEDIA");
            if (fileDialog == 1)
            {
                using (OpenFileDialog insertSelectionDialog = new OpenFileDialog())
                {
                    insertSelectionDialog.Title = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.InsertGroup_FileDialog_Caption;
                    insertSelectionDialog.Filter = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.SelectDwgFileFilter;
                    insertSelectionDialog.FilterIndex = 1;
                    insertSelectionDialog.FileName = string.Empty;
                    insertSelectionDialog.ShowHelp = true;
                    // The dialog's Help button calls OnHelp, which opens help for this command's
                    // string.
                    insertSelectionDialog.HelpRequest += new EventHandler(OnHelp);

                    // Settings are re-read so the folder last used by any session is the starting
                    // folder.
                    ContentSettings.CurrentSettings.Read();
                    string initDirectory = ContentSettings.CurrentSettings.InsertAssetGroupDirectory;
                    // The stored folder is used only when it is set and still exists; otherwise
                    // the dialog chooses its own start folder.
                    if (!string.IsNullOrEmpty(initDirectory) && Directory.Exists(initDirectory))
                    {
                        insertSelectionDialog.InitialDirectory = initDirectory;
                    }

                    // The dialog reopens after an invalid choice; Cancel leaves the loop and the
                    // method returns null.
                    while (insertSelectionDialog.ShowDialog(new WindowWrapper(AcApp.MainWindow.Handle)) == DialogResult.OK)
                    {
                        // The extension test ignores case, so "Group.DWG" passes while
                        // "Group.dxf", or a path that no longer exists, shows the invalid-file
                        // message.
                        if (!(insertSelectionDialog.FileName.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase)) ||
                                !File.Exists(insertSelectionDialog.FileName))
                        {
                            System.Windows.MessageBox.Show(Autodesk.Factory.Core.Properties.Resource.InsertAssetGroup_InvalidFile, Autodesk.Factory.Core.Properties.Resource.InsertAssetGroup_Title, MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        }
                        else
                        {
                            string curFileDir = Path.GetDirectoryName(insertSelectionDialog.FileName);
                            // The stored folder is written only when it differs, ignoring case,
                            // from the one the dialog started in, so picking again from the same
                            // folder writes nothing.
                            if (!string.IsNullOrEmpty(curFileDir) && string.Compare(curFileDir, initDirectory, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                ContentSettings.CurrentSettings.SetInsertAssetGroupDirectory(curFileDir);
                            }

                            return insertSelectionDialog.FileName;
                        }
                    }
                }
            }
            else
            {
                // The leading newline starts the prompt on a fresh command line, and
                // PreferCommandLine keeps the input there rather than in a dialog.
                PromptOpenFileOptions prompt = new PromptOpenFileOptions("\n" + Autodesk.Factory.AutoCAD.Addin.Properties.Resources.InsertGroup_FileName_Prompt);
                prompt.PreferCommandLine = true;
                prompt.DialogCaption = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.InsertGroup_FileDialog_Caption;
                prompt.Filter = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.SelectDwgFileFilter;
                prompt.FilterIndex = 1;

                Editor editor = doc.Editor;
                PromptFileNameResult fileResult = editor.GetFileNameForOpen(prompt);
                // The prompt repeats until the trimmed text names an existing file or the prompt
                // does not return OK. Only existence is tested here; the extension is not checked.
                while (fileResult.Status == PromptStatus.OK)
                {
                    string fileName = fileResult.StringResult.Trim();
                    if (File.Exists(fileName))
                    {
                        return fileName;
                    }
                    else
                    {
                        editor.WriteLineMessage(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Import_FileNameInvalid);
                        fileResult = editor.GetFileNameForOpen(prompt);
                    }
                }
            }

            // Reached when the user cancels either prompt.
            return null;
        }

        private void OnHelp(object sender, EventArgs e)
        {
            FactoryHelp.ShowHelp(COMMAND_STRING);
        }

        /// <summary>
        /// Runs two drags on the same jig, first the insertion point and then the angle around it.
        /// isCancelled is true if either drag ends with any status other than OK, including a
        /// cancel at the angle step after a point was picked.
        /// </summary>
        private void JigGroup(Editor editor, AcDb.BlockReference blkref, out bool isCancelled)
        {
            // Create the jig
            AcGeom.Scale3d scale = new AcGeom.Scale3d(blkref.UnitFactor);
            // Scaling by UnitFactor draws the group in the drawing's units; a group in millimetres
            // placed in a metre drawing gets a factor of 0.001.
            blkref.ScaleFactors = scale;

            BlockRefJig jg = new BlockRefJig(editor, blkref);
            // Applies the starting transform once so the preview is drawn correctly before the
            // first drag.
            jg.DoUpdate();

            // Counter 0 makes Sampler ask for a point; the switch to 1 after a successful first
            // drag makes it ask for an angle.
            jg.SetPromptCounter(0);
            PromptResult pr = editor.Drag(jg);
            if (pr.Status == PromptStatus.OK)
            {
                jg.SetPromptCounter(1);
                pr = editor.Drag(jg);
            }

            isCancelled = pr.Status != PromptStatus.OK;
        }
    }

    /// <summary>
    /// An EntityJig that places a block reference with a position and a rotation about the UCS Z
    /// axis. The prompt counter chooses which of the two values Sampler acquires, and Update
    /// rebuilds the reference's transform from both.
    /// </summary>
    internal sealed class BlockRefJig : EntityJig
    {
        /// <summary>
        /// Starts at the origin and is also the base point of the angle prompt.
        /// </summary>
        private AcGeom.Point3d m_Position;
        /// <summary>
        /// Rotation in radians around the UCS Z axis through m_Position; it stays 0 until the angle
        /// step.
        /// </summary>
        private double m_Angle;
        /// <summary>
        /// Only 0 or 1 are ever stored, through SetPromptCounter.
        /// </summary>
        private int m_PromptCounter;

        /// <summary>
        /// The UCS is captured once at construction, so a UCS change during the jig is not picked
        /// up.
        /// </summary>
        private AcGeom.Matrix3d m_Ucs;
        private Editor m_Editor;

        public BlockRefJig(Editor editor, AcDb.BlockReference blockReference)
            : base(blockReference)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            m_Editor = editor;

            m_Position = new AcGeom.Point3d();

            m_Ucs = editor.CurrentUserCoordinateSystem;
        }

        public bool DoUpdate()
        {
            return this.Update();
        }

        override protected SamplerStatus Sampler(JigPrompts prompts)
        {
            if (prompts == null)
            {
                throw new ArgumentNullException("prompts");
            }

            // Selects the value being dragged: 0 for the insertion point, 1 for the rotation
            // angle.
            switch (m_PromptCounter)
            {
                case 0:
                    {
                        // No keywords are offered, so the point prompt takes only a point, Enter
                        // or Escape.
                        JigPromptPointOptions jig = Autodesk.Factory.AutoCAD.Runtime.Utilities.AcadPromptUtil.CreatePromptOptions<JigPromptPointOptions>(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.BlockReferenceJig_Point_Prompt2, new string[0], new string[0], new char[0]);
                        jig.UserInputControls = UserInputControls.NullResponseAccepted |
                                                 UserInputControls.NoZeroResponseAccepted |
                                                 UserInputControls.NoNegativeResponseAccepted |
                                                 UserInputControls.Accept3dCoordinates;

                        PromptPointResult res = prompts.AcquirePoint(jig);
                        AcGeom.Point3d tempPoint = res.Value;

                        // An unchanged point returns NoChange, so Update and the redraw are
                        // skipped.
                        if (tempPoint == m_Position)
                        {
                            return SamplerStatus.NoChange;
                        }

                        m_Position = tempPoint;

                        // The position is stored before this check, so even a cancel leaves the
                        // last sampled point in m_Position.
                        if (res.Status == PromptStatus.Cancel)
                        {
                            return SamplerStatus.Cancel;
                        }

                        return SamplerStatus.OK;
                    }
                case 1:
                    {
                        // The leading newline starts the angle prompt on a fresh command line.
                        JigPromptAngleOptions jig = new JigPromptAngleOptions("\n" + Autodesk.Factory.AutoCAD.Addin.Properties.Resources.BlockReferenceJig_Rotation_Prompt);
                        jig.UserInputControls = UserInputControls.NullResponseAccepted |
                                                UserInputControls.NoNegativeResponseAccepted |
                                                UserInputControls.Accept3dCoordinates |
                                                UserInputControls.GovernedByUCSDetect |
                                                UserInputControls.UseBasePointElevation;
                        jig.Cursor = CursorType.RubberBand;
                        jig.UseBasePoint = true;
                        // The rubber band is drawn from the chosen insertion point, so the angle
                        // is measured around where the group was placed.
                        jig.BasePoint = m_Position;
                        // Pressing Enter without moving accepts a rotation of 0.
                        jig.DefaultValue = 0;

                        PromptDoubleResult res = prompts.AcquireAngle(jig);
                        // An unchanged angle returns NoChange, so no update or redraw follows.
                        if (m_Angle == res.Value)
                        {
                            return SamplerStatus.NoChange;
                        }

                        m_Angle = res.Value;

                        if (res.Status == PromptStatus.Cancel)
                        {
                            return SamplerStatus.Cancel;
                        }

                        return SamplerStatus.OK;
                    }
            }

            // Reached only for counter values other than 0 and 1, which SetPromptCounter never
            // stores.
            return SamplerStatus.NoChange;
        }

        /// <summary>
        /// Rebuilds the reference's placement from scratch on each sample: it resets to identity,
        /// moves to the UCS position, then rotates about the UCS Z axis and applies the UCS matrix.
        /// </summary>
        override protected bool Update()
        {
            AcDb.BlockReference blkref = (AcDb.BlockReference)Entity;
            // Promotes the reference to write mode, since its transform and normal are about to
            // change.
            blkref.UpgradeOpen();

            blkref.Normal = AcGeom.Vector3d.ZAxis;

            AcGeom.Scale3d savedScale = blkref.ScaleFactors;
            // Transforming by the inverse BlockTransform resets position, rotation and scale, so
            // the scale is saved first and put back afterwards.
            blkref.TransformBy(blkref.BlockTransform.Inverse());
            blkref.ScaleFactors = savedScale;

            // The stored point is converted to UCS coordinates and applied as a plain displacement
            // from the origin.
            AcGeom.Point3d ucsPosition = m_Editor.Wcs2Ucs(m_Position);
            AcGeom.Matrix3d matMove = AcGeom.Matrix3d.Displacement(new AcGeom.Vector3d(ucsPosition.X, ucsPosition.Y, ucsPosition.Z));
            blkref.TransformBy(matMove);

            // Rotates by m_Angle about the UCS Z axis through m_Position, then post-multiplies by
            // the captured UCS matrix before applying the result.
            AcGeom.Matrix3d matRotation = AcGeom.Matrix3d.Rotation(m_Angle, m_Ucs.CoordinateSystem3d.Zaxis, m_Position);
            blkref.TransformBy(matRotation.PostMultiplyBy(m_Ucs));

            Document doc = m_Editor.Document;
            AcGs.View currentView = Autodesk.Factory.AutoCAD.Runtime.Utilities.DocumentUtilities.GetCurrentView(doc);
            // Only for a custom visual style is the graphics flush queued and the screen refreshed
            // explicitly on every update.
            if (currentView != null && currentView.VisualStyle != null && currentView.VisualStyle.Type == AcGi.VisualStyleType.Custom)
            {
                doc.TransactionManager.QueueForGraphicsFlush();
                m_Editor.UpdateScreen();
            }

            // The result is always true, whatever the view state.
            return true;
        }

        public void SetPromptCounter(int count)
        {
            // Any other value is ignored and the counter keeps its previous value.
            if (count == 0 || count == 1)
            {
                m_PromptCounter = count;
            }
        }
    }
}
