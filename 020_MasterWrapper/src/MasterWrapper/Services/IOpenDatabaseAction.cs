/*
 * One step of opening a database; OpenDatabaseService runs each supported step in ascending Order.
 */
using SelraTix.Commons;

namespace MasterWrapper.Services;

interface IOpenDatabaseAction
{
    void Execute(OpenDatabaseFiles files, ProgressCallback progress);

    bool IsSupported(OpenDatabaseFiles files);

    int Order();
}
