// Stands in for WiX DTF's Session, CustomActionData, FeatureInfo and CustomActionAttribute
// (Microsoft.Deployment.WindowsInstaller), which are not served on NuGet. There is no installer engine here:
// Session.Create gives a session over an open database for hosts and tests (properties from the Property table,
// features from the Feature table, log and messages kept in lists); engine calls say plainly they are not available.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }

    public sealed class Session : IDisposable
    {
        private const string NoEngine = " is not available here: there is no Windows Installer engine on this machine.";

        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

        private Session(Database database)
        {
            Database = database;
            Features = new FeatureInfoCollection(new List<FeatureInfo>());
            TableCollection tables = database?.Tables;
            if (tables != null && tables.Contains("Property"))
            {
                ReadRows("SELECT `Property`, `Value` FROM `Property`", rec => _properties[rec.GetString(1)] = rec.GetString(2));
            }
            if (tables != null && tables.Contains("Feature"))
            {
                var features = new List<FeatureInfo>();
                ReadRows("SELECT `Feature` FROM `Feature`", rec => features.Add(new FeatureInfo(rec.GetString(1))));
                Features = new FeatureInfoCollection(features);
            }
        }

        /// <summary>A session over an open database (or none), as a custom action host would give one.</summary>
        public static Session Create(Database database)
        {
            return new Session(database);
        }

        public static Session FromHandle(IntPtr handle, bool ownsHandle)
        {
            throw new NotSupportedException("Wrapping an installer session handle" + NoEngine);
        }

        public Database Database { get; }

        /// <summary>The session's properties; an unset property reads as "", setting null or "" removes it.</summary>
        public string this[string property]
        {
            get => _properties.TryGetValue(property, out string value) ? value : string.Empty;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _properties.Remove(property);
                }
                else
                {
                    _properties[property] = value;
                }
            }
        }

        /// <summary>The CustomActionData property, parsed.</summary>
        public CustomActionData CustomActionData => new CustomActionData(this["CustomActionData"]);

        public FeatureInfoCollection Features { get; }

        /// <summary>Every line written with Log, in order.</summary>
        public List<string> LogLines { get; } = new List<string>();

        /// <summary>Every message sent with Message: its type and the record's fields 0..n as text.</summary>
        public List<KeyValuePair<InstallMessage, string[]>> Messages { get; } = new List<KeyValuePair<InstallMessage, string[]>>();

        public void Log(string msg)
        {
            LogLines.Add(msg);
            Console.WriteLine(msg);
        }

        public void Log(string format, params object[] args)
        {
            Log(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>Records the message; there is no user interface to answer it, so the result is None.</summary>
        public MessageResult Message(InstallMessage messageType, Record record)
        {
            string[] fields = Enumerable.Range(0, record.FieldCount + 1).Select(record.GetString).ToArray();
            Messages.Add(new KeyValuePair<InstallMessage, string[]>(messageType, fields));
            Console.WriteLine(messageType + ": " + string.Join(" | ", fields));
            return MessageResult.None;
        }

        /// <summary>A formatted string with each [Property] replaced by its value ("" if unset); other [...] forms stay as they are.</summary>
        public string Format(string format)
        {
            return Regex.Replace(format, @"\[([A-Za-z_][A-Za-z0-9_.]*)\]", match => this[match.Groups[1].Value]);
        }

        /// <summary>The value in the package's Property table (not the session's), "" if absent.</summary>
        public string GetProductProperty(string property)
        {
            if (Database == null || !Database.Tables.Contains("Property"))
            {
                return string.Empty;
            }
            using Record key = new Record(1);
            key.SetString(1, property);
            using View view = Database.OpenView("SELECT `Value` FROM `Property` WHERE `Property` = ?");
            view.Execute(key);
            using Record rec = view.Fetch();
            return rec?.GetString(1) ?? string.Empty;
        }

        public bool EvaluateCondition(string condition)
        {
            throw new NotSupportedException("Evaluating installer conditions" + NoEngine);
        }

        public void DoAction(string action)
        {
            throw new NotSupportedException("Running installer actions" + NoEngine);
        }

        /// <summary>Ends the session; the database stays with whoever opened it.</summary>
        public void Close()
        {
        }

        public void Dispose()
        {
            Close();
        }

        private void ReadRows(string sql, Action<Record> read)
        {
            using View view = Database.OpenView(sql);
            view.Execute();
            for (Record rec = view.Fetch(); rec != null; rec = view.Fetch())
            {
                read(rec);
                rec.Close();
            }
        }
    }

    public class FeatureInfo
    {
        internal FeatureInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>The product is not installed here, so every feature is Absent.</summary>
        public InstallState CurrentState { get; } = InstallState.Absent;

        /// <summary>Unknown until a state is requested.</summary>
        public InstallState RequestState { get; set; } = InstallState.Unknown;
    }

    public sealed class FeatureInfoCollection : IEnumerable<FeatureInfo>
    {
        private readonly List<FeatureInfo> _features;

        internal FeatureInfoCollection(List<FeatureInfo> features)
        {
            _features = features;
        }

        public int Count => _features.Count;

        public FeatureInfo this[string feature] => _features.FirstOrDefault(f => f.Name == feature);

        public IEnumerator<FeatureInfo> GetEnumerator() => _features.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>DTF's CustomActionData: "key=value;key=value", a ';' inside a value doubled.</summary>
    public sealed class CustomActionData
    {
        private readonly List<KeyValuePair<string, string>> _data = new List<KeyValuePair<string, string>>();

        public CustomActionData(string keyValueList)
        {
            string text = keyValueList ?? string.Empty;
            int start = 0;
            while (start < text.Length)
            {
                int end = text.IndexOf(';', start);
                while (end >= 0 && end + 1 < text.Length && text[end + 1] == ';')
                {
                    end = text.IndexOf(';', end + 2);
                }
                if (end < 0)
                {
                    end = text.Length;
                }
                string item = text.Substring(start, end - start);
                int equals = item.IndexOf('=');
                string key = (equals < 0 ? item : item.Substring(0, equals)).Trim();
                string value = equals < 0 ? null : item.Substring(equals + 1).Replace(";;", ";");
                if (key.Length > 0)
                {
                    _data.RemoveAll(e => e.Key == key);
                    _data.Add(new KeyValuePair<string, string>(key, value));
                }
                start = end + 1;
            }
        }

        /// <summary>The value of a key, null if absent or given without '='.</summary>
        public string this[string key] => _data.FirstOrDefault(e => e.Key == key).Value;

        /// <summary>The data written back in the same format; an entry given without '=' stays without it.</summary>
        public override string ToString()
        {
            var text = new StringBuilder();
            foreach (KeyValuePair<string, string> entry in _data)
            {
                if (text.Length > 0)
                {
                    text.Append(';');
                }
                text.Append(entry.Key);
                if (entry.Value != null)
                {
                    text.Append('=').Append(entry.Value.Replace(";", ";;"));
                }
            }
            return text.ToString();
        }
    }
}
