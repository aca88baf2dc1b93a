/*
 * Keeps one palette set per WhichPalette value in a static array indexed by the enum's integer
 * value. InitPaletteSets must run before any lookup, because GetPaletteSet (by enum or by concrete
 * type), RestoreVisibility and ClosePalettes all read that array. DisposePaletteSets disposes the
 * disposable sets and drops the array, so InitPaletteSets has to run again before the palettes are
 * used once more.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Windows;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

using System.Windows.Interop;

namespace Autodesk.Factory.AutoCAD.Addin
{
    internal static class PaletteContainer
    {
        //position related functionality
        private static FactoryPaletteSet[] PaletteSets;

        internal static void InitPaletteSets()
        {
            //Wait until after the Dock event to create the Palette otherwise the Settings never get registered
            var palleteTypes = Enum.GetValues(typeof(WhichPalette));
            // The array length equals the number of enum members. Values 0 to 6 give a length of
            // 7, so every (int) cast at 437 and 478 lands inside it.
            PaletteSets = new FactoryPaletteSet[palleteTypes.Length];

            foreach (WhichPalette palleteType in palleteTypes)
            {
                FactoryPaletteSet newPalleteSet = null;
                // Each enum member maps to exactly one concrete palette class. This mapping has to
                // agree with the type checks in the generic GetPaletteSet.
                switch (palleteType)
                {
                    case WhichPalette.ResourceBrowser:
                        {
                            newPalleteSet = new ResourceBrowserPalette();
                            break;
                        }
                    case WhichPalette.ResourceProperties:
                        {
                            newPalleteSet = new ResourcePropertyPalette();
                            break;
                        }
                    case WhichPalette.AssetBrowser:
                        {
                            newPalleteSet = new AssetBrowserPalette();
                            break;
                        }
                    case WhichPalette.AssetPreview:
                        {
                            newPalleteSet = new AssetPreviewPalette();
                            break;
                        }
                    case WhichPalette.BlockBrowser:
                        {
                            newPalleteSet = new BlockBrowserPalette();
                            break;
                        }
                    case WhichPalette.InstanceSearch:
                        {
                            newPalleteSet = new AssetInstanceSearchPalette();
                            break;
                        }
                    case WhichPalette.LayoutBrowser:
                        {
                            newPalleteSet = new LayoutBrowserPalette();
                            break;
                        }
                    default:
                        {
                            // This is reached only when WhichPalette gains a member that has no
                            // case here, so a new palette needs a case before initialization can
                            // succeed.
                            throw new InvalidOperationException("Invalid palette set type: " + palleteType.ToString());
                        }
                }
                PaletteSets[(int)palleteType] = newPalleteSet;
            }
        }


        /// <summary>
        /// Dispose of the palette sets that are disposable.
        /// </summary>
        internal static void DisposePaletteSets()
        {
            if (PaletteSets == null)
            {
                return;
            }

            // OfType skips null slots and any palette set that does not implement IDisposable, so
            // only disposable sets are disposed.
            foreach (var d in PaletteSets.OfType<IDisposable>())
            {
                d.Dispose();
            }
            // Clearing the field makes a repeated call return early at 447 instead of disposing
            // the same sets twice.
            PaletteSets = null;
        }

        /// <summary>
        /// For each palette set specified, if that palette set should be visible, show it.
        /// </summary>
        /// <param name="paletteSetsToShow">The palette sets to check and possibly show.</param>
        /// <param name="doc">The document window to show on top of.</param>
        internal static void RestoreVisibility(WhichPalette[] paletteSetsToShow, Document doc)
        {
            // Palettes whose ShouldBeVisible returns false are left alone rather than hidden, so
            // this method can only show palettes.
            foreach (var whichPalette in paletteSetsToShow)
            {
                var paletteSet = GetPaletteSet(whichPalette);
                if (paletteSet.ShouldBeVisible())
                {
                    paletteSet.Show(doc);
                }
            }
        }

        public static FactoryPaletteSet GetPaletteSet(WhichPalette whichPaletteSet)
        {
            // The enum value is used directly as the array index. A value outside 0 to 6 throws
            // IndexOutOfRangeException before the null check is reached.
            var result = PaletteSets[(int)whichPaletteSet];

            if (result == null)
            {
                throw new InvalidOperationException();
            }
            return result;
        }

        /// <summary>
        /// Types are compared exactly. A subclass of one of these palette classes, or the base
        /// FactoryPaletteSet itself, matches no branch and ends in the exception at 525.
        /// </summary>
        public static TPaletteSet GetPaletteSet<TPaletteSet>() where TPaletteSet : FactoryPaletteSet
        {
            var type = typeof(TPaletteSet);
            if (type == typeof(ResourceBrowserPalette))
            {
                // The cast goes through object to turn the stored FactoryPaletteSet into the
                // requested type parameter. The slot that was checked guarantees the runtime type
                // matches.
                return (TPaletteSet)(object)GetPaletteSet(WhichPalette.ResourceBrowser);
            }

            if (type == typeof(ResourcePropertyPalette))
            {
                return (TPaletteSet)(object)GetPaletteSet(WhichPalette.ResourceProperties);
            }

            if (type == typeof(AssetBrowserPalette))
            {
                return (TPaletteSet)(object)GetPaletteSet(WhichPalette.AssetBrowser);
            }

            if (type == typeof(AssetPreviewPalette))
            {
                return (TPaletteSet)(object)GetPaletteSet(WhichPalette.AssetPreview);
            }

            if (type == typeof(BlockBrowserPalette))
            {
                return (TPaletteSet)(object)GetPaletteSet(WhichPalette.BlockBrowser);
            }

            if (type == typeof(AssetInstanceSearchPalette))
            {
                return (TPaletteSet)(object)GetPaletteSet(WhichPalette.InstanceSearch);
            }

            if (type == typeof(LayoutBrowserPalette))
            {
                return (TPaletteSet)(object)GetPaletteSet(WhichPalette.LayoutBrowser);
            }

            throw new InvalidOperationException();
        }



        internal static void ClosePalettes()
        {
            foreach (FactoryPaletteSet factoryPalette in PaletteSets)
            {
                // The layout browser is skipped, so it stays as it is while every other palette is
                // hidden.
                if (factoryPalette.WhichPalette != WhichPalette.LayoutBrowser)
                {
                    factoryPalette.Hide(true);
                }
            }
        }

        /// <summary>
        /// The member order is the array index order, starting at ResourceBrowser = 0. A new member
        /// also needs a case in InitPaletteSets and a branch in the generic GetPaletteSet.
        /// </summary>
        public enum WhichPalette
        {
            ResourceBrowser = 0,

            ResourceProperties,

            AssetBrowser,

            AssetPreview,

            BlockBrowser,

            InstanceSearch,

            LayoutBrowser
        }
    }
}
