/*
 * Contract for classifying search signatures and adding registry-backed property searches.
 */
namespace SelraTix.Services
{

    public interface IAppSearchService
    {
        AppSearchType GetAppSearchType(string signatureValue);

        void CreateRegistryAppSearchForProperty(string propertyName);
    }
}
