/*
 * Contract for adding foreign-key definitions to a database and dropping them again.
 */
namespace SelraTix.Database.Services
{
    internal interface IMsiForeignKeyBuilder
    {
        void BuildForeignKeys(MsiDatabase database);
        void DropForeignKeys(MsiDatabase database);
    }
}
