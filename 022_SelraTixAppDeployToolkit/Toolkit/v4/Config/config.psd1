@{
    Toolkit = @{
        # Company name used in the registry and folder paths.
        CompanyName = 'PSAppDeployToolkit'
    }
}
