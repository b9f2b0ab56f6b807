/*
 * Internal contract with one method that imports through a supplied context and returns nothing.
 */
namespace SelraTix.Services;

interface IRegistryImportProvider
{
    void Import(RegistryImportContext importContext);
}
