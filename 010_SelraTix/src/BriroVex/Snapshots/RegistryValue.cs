/*
 * A protobuf-serialized registry value whose object-typed Value reads and writes the strongly
 * typed TypedValue, stored as field 2.
 */
using ProtoBuf;

namespace BriroVex.Snapshots
{
    [ProtoContract]
    public class RegistryValue<T> : RegistryValue
    {
        #region Properties

        [ProtoMember(2)]
        public new T TypedValue { get; set; }

        public override object Value
        {
            get => TypedValue;
            set => TypedValue = (T)value;
        }
        #endregion
    }
}
