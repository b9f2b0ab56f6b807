using System;
using System.IO;
using System.Linq;
using BriroVex;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Templates;

namespace BriroVexCL.Commands
{
    /// <summary>
    /// applyTemplate -msi &lt;path&gt; -template &lt;name&gt;: applies a template of the user's template folder
    /// (%AppData%\SelraTix\Templates, the MSI editor's) to the MSI with TemplateService and saves it.
    /// </summary>
    public class ApplyTemplateCommand : CLCommand
    {
        private static readonly CommandLineArg MsiParam = new CommandLineArg("-msi");
        private static readonly CommandLineArg TemplateParam = new CommandLineArg("-template");

        public override string CommandName => "applyTemplate";

        public override void Execute(string[] args)
        {
            var msiPath = GetParamValue(args, MsiParam);
            var templateName = GetParamValue(args, TemplateParam);
            if (!File.Exists(msiPath))
            {
                throw new ExceptionWithReadKey($"File does not exist: \"{msiPath}\"");
            }

            // TemplateService reads the template folder (binaries, PowerShell properties) from the registered manager.
            var templatePath = DependencyManager.Find<MrpFilesAndDirectories>().TemplatesPath;
            var templateConfigManager = new TemplateConfigManager(templatePath);
            if (DependencyManager.Find<TemplateConfigManager>() == null)
            {
                DependencyManager.Register(templateConfigManager);
            }

            var template = templateConfigManager.GetTemplateConfigs().FirstOrDefault(config => config.TemplateName.Equals(templateName));
            if (template == null)
            {
                throw new ExceptionWithReadKey($"Template \"{templateName}\" does not exist in \"{templatePath}\"");
            }

            MsiDatabaseManager.OpenDatabase(msiPath);
            try
            {
                DependencyManager.Find<TemplateService>().ApplyTemplate(template);
                MsiDatabaseManager.GetDatabase().Save();
            }
            finally
            {
                MsiDatabaseManager.CloseDatabase();
            }

            Console.WriteLine($"Template \"{templateName}\" applied to \"{msiPath}\"");
        }
    }
}
