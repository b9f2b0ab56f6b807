using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using ProtoBuf;

namespace BriroVex.Snapshots
{
    /// <summary>
    /// One capture of the file system and the registry, stored with protobuf-net. The capture and compare engine
    /// (SnapshotService) keeps, around RegistryValue&lt;T&gt;, every path under the captured folders with its size and last write time, and every registry key
    /// under the captured keys with its values.
    /// </summary>
    [ProtoContract]
    public class Snapshot
    {
        [ProtoMember(1)]
        public DateTime CreatedUtc { get; set; }

        [ProtoMember(2)]
        public List<string> FileSystemRoots { get; set; } = new List<string>();

        [ProtoMember(3)]
        public List<string> RegistryRoots { get; set; } = new List<string>();

        [ProtoMember(4)]
        public List<SnapshotFile> Files { get; set; } = new List<SnapshotFile>();

        [ProtoMember(5)]
        public List<SnapshotRegistryKey> RegistryKeys { get; set; } = new List<SnapshotRegistryKey>();

        public void Save(string path)
        {
            using (var stream = File.Create(path))
            {
                Serializer.Serialize(stream, this);
            }
        }

        public static Snapshot Load(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return Serializer.Deserialize<Snapshot>(stream);
            }
        }
    }

    /// <summary>
    /// A file or folder; a folder has no size, and its time is not compared.
    /// </summary>
    [ProtoContract]
    public class SnapshotFile
    {
        [ProtoMember(1)]
        public string Path { get; set; }

        [ProtoMember(2)]
        public bool IsDirectory { get; set; }

        [ProtoMember(3)]
        public long Size { get; set; }

        [ProtoMember(4)]
        public long LastWriteTimeUtcTicks { get; set; }
    }

    /// <summary>
    /// A registry key by its full name ("HKEY_LOCAL_MACHINE\SOFTWARE\..."), with the values it holds.
    /// </summary>
    [ProtoContract]
    public class SnapshotRegistryKey
    {
        [ProtoMember(1)]
        public string Path { get; set; }

        [ProtoMember(2)]
        public List<RegistryValue> Values { get; set; } = new List<RegistryValue>();
    }

    /// <summary>
    /// A registry value's name and kind; the data is in RegistryValue&lt;T&gt;, one subclass per .NET type the
    /// registry returns (string, string[], int, long, byte[]).
    /// </summary>
    [ProtoContract]
    [ProtoInclude(10, typeof(RegistryValue<string>))]
    [ProtoInclude(11, typeof(RegistryValue<string[]>))]
    [ProtoInclude(12, typeof(RegistryValue<int>))]
    [ProtoInclude(13, typeof(RegistryValue<long>))]
    [ProtoInclude(14, typeof(RegistryValue<byte[]>))]
    public abstract class RegistryValue
    {
        [ProtoMember(1)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public RegistryValueKind Kind { get; set; }

        public abstract object Value { get; set; }

        /// <summary>
        /// Null for data of any other type, which the snapshot does not keep.
        /// </summary>
        public static RegistryValue Create(string name, RegistryValueKind kind, object value)
        {
            RegistryValue registryValue;
            switch (value)
            {
                case string _:
                    registryValue = new RegistryValue<string>();
                    break;
                case string[] _:
                    registryValue = new RegistryValue<string[]>();
                    break;
                case int _:
                    registryValue = new RegistryValue<int>();
                    break;
                case long _:
                    registryValue = new RegistryValue<long>();
                    break;
                case byte[] _:
                    registryValue = new RegistryValue<byte[]>();
                    break;
                default:
                    return null;
            }

            registryValue.Name = name;
            registryValue.Kind = kind;
            registryValue.Value = value;
            return registryValue;
        }
    }
}
