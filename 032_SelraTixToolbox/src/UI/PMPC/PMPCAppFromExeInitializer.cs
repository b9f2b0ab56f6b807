  using System.Diagnostics;
  using System.Security.Cryptography.X509Certificates;
  using System.Text.RegularExpressions;
  using SelraTix.Commons;
  using SelraTix.Toolbox.Helpers;
  using pmpc.appcatbroker.client;
  namespace SelraTix.Toolbox.UI.PMPC;
  
  // ReSharper disable once SuggestVarOrType_Elsewhere
  internal partial class PMPCAppFromExeInitializer : IPMPCAppInitializer
  {
      public async Task InitAsync(PMPCApp app)
      {
          var filePath = app.FullPath;
          var fileVersionInfo = await Task.Run(() => FileVersionInfo.GetVersionInfo(filePath));
          var is64bitAppName = Match.Empty;
          try
          {
              using var x509Certificate = await Task.Run(() => X509Certificate.CreateFromSignedFile(filePath));
              var regex = CompanyNameRegex();
              var match = regex.Match(x509Certificate.Subject);
              if (match.Success)
              {
                  // Match.Groups: 1 is value inside parentheses, Index 0 is full match
                  app.GeneralInfo.Vendor = match.Groups[1].Value.Trim('"').Trim();
              }
          }
          catch
          {
              // This fallback runs only when the certificate read fails. A signed file whose
              // subject has no CN leaves the vendor unset.
              if (fileVersionInfo.LegalCopyright.IsNotEmpty())
              {
                  app.GeneralInfo.Vendor = CopyrightRegEx().Replace(fileVersionInfo.LegalCopyright, string.Empty).Trim();
              }
          }
          
          app.Deployment.PrimaryInstallerFile = app.FileName;
          app.Detection.Version = fileVersionInfo.ProductVersion?.Trim();
          app.GeneralInfo.Language = fileVersionInfo.Language?.Trim();
          if (fileVersionInfo.ProductName.IsNotEmpty())
          {
              app.GeneralInfo.Name = fileVersionInfo.ProductName?.Trim();
              // This result is kept so that a product name containing x64 or 64-bit can push the
              // architecture to x64 further down.
              is64bitAppName = X64Regex().Match(app.GeneralInfo.Name);
          }
          if (app.GeneralInfo.Name.IsEmpty())
          {
              app.GeneralInfo.Name = Path.GetFileNameWithoutExtension(filePath);
          }
          // ProductVersion is preferred and FileVersion is used only when it is empty. If both are
          // empty, the version is whatever was assigned above, which may be null.
          if (fileVersionInfo.ProductVersion.IsNotEmpty())
          {
              app.Detection.Version = fileVersionInfo.ProductVersion?.Trim();
          }
          else if (fileVersionInfo.FileVersion.IsNotEmpty())
          {
              app.Detection.Version = fileVersionInfo.FileVersion?.Trim();
          }
          app.Deployment.Architecture = RequirementArchitecture.x86;
          // The checks are ordered cheapest first. The binary header check runs only when neither
          // the file name nor the product name shows 64-bit.
          if (X64Regex().Match(Path.GetFileName(filePath)).Success || is64bitAppName.Success || FileSystemHelpers.Is64bit(filePath))
          {
              app.Deployment.Architecture = RequirementArchitecture.x64;
          }
          app.Deployment.InstallContext = InstallationBehavior.System;
          app.GeneralInfo.Logo = await Task.Run(() => FileLogoSource.Create(filePath));
      }
      
      [GeneratedRegex("CN=([^,]+)")]
      private static partial Regex CompanyNameRegex();
      
      [GeneratedRegex(@"(?:Copyright|\(c\)|©|All\s+rights\s+reserved\.?|\d{4}-20\d{2}|20\d{2}|(?<!Inc)\.)", RegexOptions.IgnoreCase, "en-US")]
      private static partial Regex CopyrightRegEx();
      
      /// <summary>
      /// This pattern is case-sensitive, so "X64" or "Win64" in a name does not match.
      /// </summary>
      [GeneratedRegex(@"x64|64.*bit|win64")]
      private static partial Regex X64Regex();
  }
