namespace Autodesk.Factory.Core.Wpf.Themes
{
    /// <summary>The palette theme the product's views take their look from; the host add-in supplies it.</summary>
    public interface IPaletteTheme
    {
        bool IsDark { get; }
    }

    /// <summary>Holds the palette theme in use.</summary>
    public static class PaletteThemes
    {
        public static IPaletteTheme CurrentTheme { get; set; }
    }
}
