using System;
using System.IO;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.DwgUtils;

namespace Autodesk.Factory.Models.RealDWG.Core
{
    /// <summary>
    /// Preferences of one kind for a drawing. Saving keeps them in the drawing (dictionary FACT_PREFERENCES, an entry per
    /// kind) and in the user's preferences folder; a drawing without its own gets the user's last saved ones, else the defaults.
    /// </summary>
    public abstract class FactoryPreferences
    {
        const string DictionaryName = "FACT_PREFERENCES";

        Database m_database;

        /// <summary>Raised after preferences are saved, with the drawing's database as sender.</summary>
        public static event EventHandler FactoryPreferencesUpdated = delegate { };

        static string UserFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Factory", "Preferences");

        public static bool HasPreferences<T>(Database database) where T : FactoryPreferences =>
            DrawingData.Read(database, DictionaryName, typeof(T).Name) != null;

        public static T CreateInstance<T>(Database database) where T : FactoryPreferences, new()
        {
            var file = Path.Combine(UserFolder, typeof(T).Name + ".xml");
            var text = DrawingData.Read(database, DictionaryName, typeof(T).Name) ?? (File.Exists(file) ? File.ReadAllText(file) : null);
            var preferences = text == null ? new T() : (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(text));
            preferences.m_database = database;
            preferences.OnLoaded();
            return preferences;
        }

        /// <summary>The defaults of a new drawing, whatever the drawing or the user saved.</summary>
        public static T GetDefaults<T>(Database database) where T : FactoryPreferences, new()
        {
            var preferences = new T();
            preferences.m_database = database;
            preferences.OnLoaded();
            return preferences;
        }

        /// <summary>The defaults the 2012 release worked with, for drawings made before preferences were kept in them.</summary>
        public static T Get2012Defaults<T>(Database database) where T : FactoryPreferences, new()
        {
            var preferences = new T();
            preferences.m_database = database;
            preferences.OnLoaded();
            return preferences;
        }

        /// <summary>A copy of these preferences, for the same drawing; changing it leaves these as they are.</summary>
        public object Clone()
        {
            var writer = new StringWriter();
            var serializer = new XmlSerializer(GetType());
            serializer.Serialize(writer, this);
            var copy = (FactoryPreferences)serializer.Deserialize(new StringReader(writer.ToString()));
            copy.m_database = m_database;
            copy.OnLoaded();
            return copy;
        }

        /// <summary>Called once the preferences are read or made: lets them complete what they must hold.</summary>
        protected virtual void OnLoaded() { }

        public void Save()
        {
            var writer = new StringWriter();
            new XmlSerializer(GetType()).Serialize(writer, this);
            DrawingData.Write(m_database, DictionaryName, GetType().Name, writer.ToString());
            Directory.CreateDirectory(UserFolder);
            File.WriteAllText(Path.Combine(UserFolder, GetType().Name + ".xml"), writer.ToString());
            FactoryPreferencesUpdated(m_database, EventArgs.Empty);
        }
    }
}
