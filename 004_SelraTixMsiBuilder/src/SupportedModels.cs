/*
 * Declares the builder's result and search-type enums, the import-error callback and the service
 * and build-operation interfaces. Build operations come in two shapes: one writes into a
 * BuilderContext and returns nothing, the other returns a value built from it. AppSearchType.None
 * shares Error's underlying value, so the two compare equal.
 */
using SelraTix.Package;
using System.Collections.Generic;

namespace SelraTix.Msi.Builder {
    public enum BuildResult {
        Successful,
        Skipped,
        Cancelled,
        NoFilesAdded
    }

    public enum AppSearchType {
        File,
        Directory,
        Registry,
        Error,
        // An entry whose type is not known yet: no locator row matches it.
        None = Error
    }

    public delegate bool HandleFileImportErrorsCallback(IReadOnlyCollection<FileImportError> errors);

    public interface IAppSearchService {
        AppSearchType GetAppSearchType(string signatureValue);
        
        void CreateRegistryAppSearchForProperty(string propertyName);

        void RemoveRegistryAppSearchForProperty(string propertyName);

        bool IsAddPropertyToAppSearchChecked(IEnumerable<string> propertyList);

        /// <summary>
        /// Overload that takes the property itself and the build context.
        /// </summary>
        void CreateRegistryAppSearchForProperty(MsiProperty property, BuilderContext context);
    }

    internal interface IMsiBuildOperation {
        void Build(BuilderContext context);
    }
    /// <summary>
    /// Same contract as the non-generic form, but the operation returns its result to the caller.
    /// </summary>
    internal interface IMsiBuildOperation<T> {
        T Build(BuilderContext context);
    }

    public interface IFileImportService {
        FileImportResult ImportFiles(MsiPackage package, MsiBuildSettings msiBuildSettings);
    }

    internal interface IRegistryImportProvider {
        void Import(RegistryImportContext importContext);
    }

    public interface IRegistryImportService {
        void Import(IEnumerable<RegistryImportItem> importItems);
    }
}
