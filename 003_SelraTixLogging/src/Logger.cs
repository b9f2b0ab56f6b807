/*
 * Configures log4net and exposes a shared logger through static methods. A caller first runs one
 * of the Configure overloads, which can store a log file name and a short version string as
 * log4net global properties and then load an XML configuration from an embedded resource or from
 * bytes. The static Debug, Info, Warn and Error shortcuts then write through one shared logger
 * named "application".
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Util;
using log4net.Config;

namespace SelraTix.Logging
{
    public class Logger
    {
        /// <summary>
        /// Shared by every static shortcut method below.
        /// </summary>
        private static readonly ILog Default = LogManager.GetLogger("application");

        public static void Configure(string logFileName, Version version)
        {
            // These are set before XmlConfigurator runs so the properties already exist when
            // log4net reads the configuration.
            GlobalContext.Properties["logFileName"] = logFileName;
            GlobalContext.Properties["version"] = FormatVersion(version);

            using (MemoryStream stream = new MemoryStream())
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                // If no resource has this name, the call returns null and the CopyTo below throws.
                Stream log4NetConfigFile = assembly.GetManifestResourceStream("SelraTix.Logging.log4net.xml");

                log4NetConfigFile.CopyTo(stream);

                // reset stream position before passing in to Configure 
                stream.Position = 0;

                XmlConfigurator.Configure(stream);
            }
        }

        /// <summary>
        /// Sets no global properties, so values stored by an earlier Configure call stay in place.
        /// </summary>
        public static void Configure(byte[] config)
        {
            using (MemoryStream stream = new MemoryStream(config))
            {
                XmlConfigurator.Configure(stream);
            }
        }

        public static void Configure(byte[] config, Version version)
        {
            GlobalContext.Properties["version"] = FormatVersion(version);

            using (MemoryStream stream = new MemoryStream(config))
            {
                XmlConfigurator.Configure(stream);
            }
        }

        public static ILog GetLogger(string loggerName)
        {
            return LogManager.GetLogger(loggerName);
        }


        public static void Debug(string message)
        {
            Default.Debug(message);
        }
        public static void Info(string message)
        {
            Default.Info(message);
        }
        public static void Warn(string message)
        {
            Default.Warn(message);
        }
        public static void Warn(string message, Exception e)
        {
            Default.Warn(message, e);
        }
        public static void Error(string message)
        {
            Default.Error(message);
        }
        public static void Error(string message, Exception e)
        {
            Default.Error(message, e);
        }
        public static bool IsDebugEnabled()
        {
            return Default.IsDebugEnabled;
        }
        private static string FormatVersion(Version version)
        {
            return version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString();
        }
    }
}
