/*
 * Loads an XML configuration, embedded as a resource byte array, into one static AppConfig object
 * and answers lookup queries from it. Initialize must run before GetLookupValues, which reads the
 * static instance directly. A second Initialize call throws instead of reloading, so the loaded
 * configuration stays fixed for the process.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SelraTix.Database.Resources;

#endregion

namespace SelraTix.Database.Config
{
    [XmlRoot("AppConfig")]
    public class AppConfig
    {
        [XmlArray("PredefinedTables")]
        public List<PredefinedTable> PredefinedTables { get; set; }
        
        [XmlArray("Lookups")]
        public List<Lookup> Lookups { get; set; }
    }

    public class AppConfigManager
    {
        #region Properties

        private static AppConfig AppConfig { get; set; }

        #endregion

        #region Methods

        public static void Initialize()
        {
            if (AppConfig != null)
            {
                throw new InvalidOperationException("Config is already initialized.");
            }
            
            XmlSerializer serializer = new XmlSerializer(typeof(AppConfig));
            using (MemoryStream memStream = new MemoryStream(Database.Resources.Resources.AppConfig))
            {
                AppConfig = (AppConfig)serializer.Deserialize(memStream);
            }
        }

        public static IEnumerable<LookupValue> GetLookupValues(string lookupName)
        {
            // SingleOrDefault throws if two lookups share a name. An unknown name yields null
            // rather than an empty sequence, through the null-conditional operator.
            return AppConfig.Lookups
                .SingleOrDefault(x => x.Name.Equals(lookupName))?
                .LookupValues;
        }

        #endregion
    }
}
