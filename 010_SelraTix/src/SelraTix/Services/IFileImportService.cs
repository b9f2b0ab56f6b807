/*
 * Declares the file import contract: a collection of path references and settings go in, and a
 * result comes out.
 */
using SelraTix.Commons;


using SelraTix.Database;




using System.Collections.Generic;




namespace SelraTix.Services {
    public interface IFileImportService {
        FileImportResult Import(ICollection<PathReference> sourcePaths, FileImportSettings fileImportSettings);
    }

}
