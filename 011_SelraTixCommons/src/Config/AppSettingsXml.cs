/*
 * Holds application settings as a name-to-object dictionary for data-contract serialization; a new
 * instance starts with an empty dictionary.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SelraTix.Commons.Config
{
    [DataContract]
    public class AppSettingsXml : IConfigRoot
    {
        // ReSharper disable once CollectionNeverUpdated.Global
        [DataMember] public IDictionary<string, object> Settings { get; set; } = new Dictionary<string, object>();
    }
}
