namespace Pyramid {
    using System.IO;
    using System.Web;
    using System.Xml.Serialization;

    /// <summary>Inställningar för loggningen av anrop.</summary>
    public class LogSettings {
        /// <summary>
        /// Serializes Save calls within this process. Load takes no lock.
        /// </summary>
        static object saveLock = new object();

        /// <summary>Global inställning, laddad från inställningsfilen.</summary>
        public static LogSettings Default = Load();

        /// <remarks>Filen ligger i App_Data.</remarks>
        const string filename = "~/App_Data/logsettings.xml";

        /// <summary>Om true loggas anropen i loggdatabasen.</summary>
        public bool EnableLogging;

        /// <summary>Ska meddelandena vara med i webservicedatabasen? Medför en ökning av databasfilen med storleken på alla meddelanden sedan EnableLogging aktiverades.</summary>
        public bool AlsoLogRequestAndResponseContent;

        LogSettings() { }

        /// <summary>
        /// Runs from the static initializer on first use of the type. MapPath needs
        /// HttpContext.Current, so that first use must happen inside a request. A missing file
        /// gives both flags false; any other read or parse error propagates out of the initializer.
        /// </summary>
        static LogSettings Load() {
            // Finns det ingen fil returneras defaults.
            try {
                using (var file = File.OpenRead(HttpContext.Current.Server.MapPath(filename))) {
                    var serializer = new XmlSerializer(typeof (LogSettings));
                    return (LogSettings) serializer.Deserialize(file);
                }
            } catch (FileNotFoundException) {
                return new LogSettings();
            }
        }

        public void Save() {
            lock (saveLock) {
                using (var file = File.Create(HttpContext.Current.Server.MapPath(filename))) {
                    var namespaces = new XmlSerializerNamespaces();
                    // The empty prefix mapping keeps the xsi and xsd declarations out of the file.
                    namespaces.Add("", "");

                    var serializer = new XmlSerializer(this.GetType());
                    serializer.Serialize(file, this, namespaces);
                }
            }
        }
    }
}
