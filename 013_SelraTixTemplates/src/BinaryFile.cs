/*
 * Pairs a file name with its bytes so a template's Binaries folder can be filled from memory.
 */
namespace SelraTix.Templates
{
    public class BinaryFile
    {
        public BinaryFile(string name, byte[] data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }        
        public byte[] Data { get; }
    }
}
