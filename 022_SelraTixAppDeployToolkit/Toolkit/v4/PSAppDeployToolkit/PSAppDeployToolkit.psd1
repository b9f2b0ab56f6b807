@{
    # Toolkit module manifest; the project reads its version from ModuleVersion.
    RootModule = 'PSAppDeployToolkit.psm1'
    ModuleVersion = '4.1.8'
    Author = 'PSAppDeployToolkit'
    Description = 'Enterprise application deployment toolkit.'
    PowerShellVersion = '5.1'
}
