using SelraTix.Services;
using Xunit;

namespace SelraTix.Tests.MsiEditor;

/// <summary>
/// The arguments a new editor process gets (035 Services/ProcessManager): the main window opens the
/// files named by FilePathParam.
/// </summary>
public class CommandLineParametersTests
{
    [Fact]
    public void ParametersWrittenForANewProcessAreReadBack()
    {
        var manager = new ProcessManager();
        var parameters = new ProcessParameters();
        parameters.Add(ProcessParameters.FilePathParam, new[] { @"C:\Packages\app.msi", @"C:\Packages\app.mst" });

        var readBack = manager.ArrayToParams(new[] { manager.ParamToString(parameters) });

        Assert.Equal(new[] { @"C:\Packages\app.msi", @"C:\Packages\app.mst" }, readBack[ProcessParameters.FilePathParam]);
    }

    [Fact]
    public void APlainPathIsNoParameter()
    {
        var readBack = new ProcessManager().ArrayToParams(new[] { @"C:\Packages\app.msi" });

        Assert.Empty(readBack[ProcessParameters.FilePathParam]);
    }
}
