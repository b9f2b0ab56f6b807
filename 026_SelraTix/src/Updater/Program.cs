/*
 * Entry point that picks a mode from the command line. With no arguments it runs as a Windows
 * service hosting Scheduler. With -updater it runs one update for the session id in the next
 * argument and turns any failure into an exit code. With -modify-config it sets properties on
 * UpdaterConfig sections from section.key=value arguments.
 */
using SelraTix.Updater.Api;
using SelraTix.Updater.Api.Config;
using System;
using System.Linq;
using System.Reflection;
using System.ServiceModel;

using System.ServiceProcess;
using System.Threading.Tasks;

namespace SelraTix.Updater
{
    internal static class Program
    {
        internal static async Task<int> Main(string[] args)
        {
            if (args.Length == 0)
            {
                ServiceBase.Run(new Scheduler());
            }
            else if (args.Contains("-updater"))
            {
                if (args.Length < 2)
                {
                    throw new ArgumentException("Arg value is missing.");
                }

                try
                {
                    // args[1] is read as the session id wherever -updater appears in args.
                    await new Updater(args[1]).Launch();
                }
                catch (Exception exception)
                {
                    // A service fault's type becomes the process exit code, which Scheduler reads
                    // after WaitForExit to decide whether to stop, retry soon, or wait the normal
                    // interval; any other exception maps to UnknownError.
                    if (exception is FaultException<UpdaterServiceFault> updaterFault)
                    {
                        return (int)updaterFault.Detail.Type;
                    }

                    return (int)UpdaterServiceFaultType.UnknownError;
                }
            }
            else if (args.Contains("-modify-config"))
            {
                if (args.Length < 2)
                {
                    throw new ArgumentException("Arg value is missing.");
                }

                // Example: Scheduling.Enabled=true gives section Scheduling, key Enabled and value
                // "true". A pair without '=' sets a string key to null, and bool.Parse throws on
                // null or on text other than true/false. Text after a second '.' or '=' is
                // dropped.
                foreach (string keyValuePair in args.Skip(1))
                {
                    string[] sectionAndKey = keyValuePair.Split('.');
                    if (sectionAndKey.Length < 2)
                    {
                        throw new ArgumentException("Invalid value.");
                    }

                    string sectionName = sectionAndKey[0];
                    string[] keyAndValue = sectionAndKey[1].Split('=');
                    string keyName = keyAndValue[0];
                    string value = keyAndValue.Length > 1 ? keyAndValue[1] : null;

                    // A fresh UpdaterConfig is created for each argument. Sections and keys are
                    // found by property name through reflection, and only string and bool keys are
                    // assigned; properties of other types are skipped silently.
                    var config = new UpdaterConfig();
                    if ((config.GetType().GetProperty(sectionName) ?? throw new ArgumentException("Invalid section name.")).GetValue(config) is not IniFileSection section)
                    {
                        throw new ArgumentException("Invalid section name.");
                    }

                    PropertyInfo property = (section.GetType().GetProperty(keyName) ?? throw new ArgumentException("Invalid key."));

                    if (property.PropertyType == typeof(string))
                    {
                        property.SetValue(section, value);
                    }
                    else if (property.PropertyType == typeof(bool))
                    {
                        property.SetValue(section, bool.Parse(value));
                    }
                }
            }

            return default;
        }
    }
}
