/*
 * Maps an XML list of predefined directories. The root holds repeated PredefinedDirectory elements
 * directly, with no wrapping container element. Each entry carries its key, parent, default
 * directory, a 64-bit flag, a source path and nested path elements. The root implements
 * IConfigRoot.
 */
#region Using Directives

using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using SelraTix.Commons.Config;

#endregion

namespace SelraTix.Database.Config
{
    [XmlRoot("PredefinedDirectories")]
    public class PredefinedDirectories : IConfigRoot
    {
        [XmlElement("PredefinedDirectory")]
        public List<PredefinedDirectory> Directories { get; set; }
    }

    [XmlType("PredefinedDirectory")]
    public class PredefinedDirectory
    {
        #region Constructors

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances while reading.
        /// </summary>
        public PredefinedDirectory()
        {
        }

        public PredefinedDirectory(string directory, string directoryParent, string defaultDir)
        {
            Directory = directory;
            Parent = directoryParent;
            DefaultDir = defaultDir;
        }

        #endregion

        #region Properties

        [XmlAttribute("Directory")]
        public string Directory { get; set; }


        [XmlAttribute("Parent")]
        public string Parent { get; set; }


        [XmlAttribute("DefaultDir")]
        public string DefaultDir { get; set; }

        [XmlAttribute("IsX64")]
        public bool IsX64 { get; set; }

        [XmlAttribute("SourcePath")]
        public string SourcePath { get; set; }

        [XmlElement("PredefinedDirectoryPath")]
        public List<PredefinedDirectoryPath> Paths { get; set; }

        #endregion
    }
}
