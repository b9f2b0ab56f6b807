/*
 * Injects environment variables into the package's applications through the Package Support
 * Framework. Values under the system and user Environment registry keys are gathered first, and
 * the request's own variables are appended after them. If any exist, every application is passed
 * to PSF and each PSF process gets a new environment-variable fixup holding them all, except PATH.
 */
using SelraTix.Commons;
using SelraTix.Msix.Package;
using SelraTix.Msix.Psf;
using System;
using System.Collections.Generic;
namespace SelraTix.Msix.Builder;
internal class AddEnvironmentVariablesOperation : IMsixBuildOperation
{
    private const string SystemEnvVarKey = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment";
    private const string UserEnvVarKey = "HKEY_CURRENT_USER\\Environment";
    public void Execute(MsixBuildContext context)
    {
        // Without applications there is nothing to attach a fixup to, so the registry is not even
        // read.
        if (context.Manifest.Applications.IsEmpty())
        {
            return;
        }
        context.ProgressCallback.SetMessage("Adding environment variables...");
        // The order is system key, user key, then request values, and nothing is deduplicated: a
        // name found in several sources appears once per source.
        List<SelraTix.Package.EnvVar> envVars = ConvertRegistriesToEnvVar(context);
        if (context.Request.EnvironmentVariables.IsNotEmpty())
        {
            envVars.AddRange(context.Request.EnvironmentVariables);
        }
        if (envVars.IsEmpty())
        {
            return;
        }
        foreach (CT_ApplicationsApplication application in context.Manifest.Applications)
        {
            // Every application is routed through PSF before fixups are added, since the variables
            // are not tied to any one application.
            MsixHelpers.AddPsfApplication(context, application);
        }
        string existingEnvVarFixupPsfDllName = PsfHelpers.GetPsfEnvVarFixupDllName();
        foreach (PsfProcess process in context.PsfConfig.Processes)
        {
            // Each process gets its own fixup object and list, filled with the same entries.
            var psfFixup = new PsfFixup();
            psfFixup.Dll = existingEnvVarFixupPsfDllName;
            psfFixup.Config = new PsfFixupConfig();
            psfFixup.Config.EnvVars = new List<PsfEnvVar>();
            process.Fixups ??= new List<PsfFixup>();
            process.Fixups.Add(psfFixup);
            foreach (var env in envVars)
            {
                // A variable named path, in any casing, is left out of the fixup.
                if (!"path".Equals(env.Name, StringComparison.OrdinalIgnoreCase))
                {
                    PsfEnvVar psfEnvVar = new PsfEnvVar();
                    psfEnvVar.Name = env.Name;
                    psfEnvVar.Value = env.Value;
                    psfEnvVar.Useregistry = "false";
                    psfFixup.Config.EnvVars.Add(psfEnvVar);
                }
            }
        }
    }
    private List<SelraTix.Package.EnvVar> ConvertRegistriesToEnvVar(MsixBuildContext context)
    {
        var result = new List<SelraTix.Package.EnvVar>();
        var systemNode = context.RegistryContext.FindNode(SystemEnvVarKey);
        var systemEnvVars = ConvertRegistriesToEnvVar(systemNode);
        result.AddRange(systemEnvVars);
        var userNode = context.RegistryContext.FindNode(UserEnvVarKey);
        var userEnvVars = ConvertRegistriesToEnvVar(userNode);
        result.AddRange(userEnvVars);
        return result;
    }
    private List<SelraTix.Package.EnvVar> ConvertRegistriesToEnvVar(MsixRegistryTreeNode node)
    {
        var envVars = new List<SelraTix.Package.EnvVar>();
        // A missing key or a key with no values yields an empty list, and a null value stays null
        // rather than becoming text.
        if (node != null && node.Items.IsNotEmpty())
        {
            foreach (var registry in node.Items)
            {
                var envVar = new SelraTix.Package.EnvVar()
                {
                    Name = registry.Name,
                    Value = registry.Value?.ToString(),
                };
                envVars.Add(envVar);
            }
        }
        return envVars;
    }
}
