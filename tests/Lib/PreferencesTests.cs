/*
 * Operation preferences saved into a drawing must stay with it after it is written to file and
 * read back, apart from the value saved in another new drawing. The file also checks cost-rate and
 * length unit conversions. Saving writes the user's preferences file as well, so the test puts
 * that file back afterwards.
 */
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Models.RealDWG.Core;
using Xunit;

public class PreferencesTests
{
    /// <summary>
    /// Creates the database's preferences, sets the part quantity and saves them; both callers
    /// ignore the returned instance.
    /// </summary>
    static OperationPreferences Saved(Database db, double quantity)
    {
        var preferences = FactoryPreferences.CreateInstance<OperationPreferences>(db);
        preferences.PartQuantity = quantity;
        preferences.Save();
        return preferences;
    }

    [Fact]
    public void ADrawingKeepsItsOwnPreferencesThroughSaveAndOpen()
    {
        // Saving also writes the user's preferences file; it is put back as it was afterwards.
        var userFile = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Factory", "Preferences", "OperationPreferences.xml");
        // Null records that the file did not exist, so finally deletes it instead of rewriting it.
        var userText = File.Exists(userFile) ? File.ReadAllText(userFile) : null;
        try { SavedAndOpened(); }
        finally { if (userText == null) File.Delete(userFile); else File.WriteAllText(userFile, userText); }
    }

    static void SavedAndOpened()
    {
        var path = Path.GetTempFileName();
        var first = new Database(true, true);
        Assert.False(FactoryPreferences.HasPreferences<OperationPreferences>(first));
        Saved(first, 5);
        first.SaveAs(path, DwgVersion.Current);
        // After this save a new drawing reports 7, while the file saved with 5 must still read 5.
        Saved(new Database(true, true), 7);

        var opened = new Database(false, true);
        opened.ReadDwgFile(path, FileOpenMode.OpenForReadAndAllShare, false, null);
        Assert.True(FactoryPreferences.HasPreferences<OperationPreferences>(opened));
        Assert.Equal(5, FactoryPreferences.CreateInstance<OperationPreferences>(opened).PartQuantity);
        Assert.Equal(7, FactoryPreferences.CreateInstance<OperationPreferences>(new Database(true, true)).PartQuantity);
    }

    [Fact]
    public void CostRatesPerDayCountTheWorkingHoursOfADay()
    {
        // 10 in the internal unit becomes 80 per day with 8 working hours, so that unit is per
        // hour; 30 per minute is 0.5 per second; 1 foot is 30.48 cm.
        Assert.Equal(80, PropertyUnitConverter.Convert(10, CostRate.InternalUnit, CostRateUnit.PerDay, 8));
        Assert.Equal(0.5, PropertyUnitConverter.Convert(30, CostRateUnit.PerMinute, CostRateUnit.PerSecond, 8));
        Assert.Equal(30.48, PropertyUnitConverter.Convert(1, LengthUnit.Feet, LengthUnit.Centimeters), 9);
    }
}
