/*
 * Names the MSI system tables as enum values, one member per table.
 */
namespace SelraTix.Database
{
    public enum MsiSystemTableNames
    {
        _Tables,
        _Streams,
        _Columns,
        _Storages,
    }
}
