  using System.Collections.Immutable;
  using SelraTix.Commons;
  using SelraTix.Database;
  using SelraTix.Database.Services;
  using pmpc.appcatbroker.client;
  
  namespace SelraTix.Toolbox.UI.PMPC;
  
  internal abstract class PMPCAppFromMsiDatabaseInitializer : IPMPCAppInitializer
  {
      /// <summary>
      /// Shortcut targets with these names are left out of the conflicting-process list.
      /// </summary>
      private static readonly HashSet<string> IgnoredProcesses = ["java", "cmd", "msiexec", "explorer"];
      
      protected abstract Task<MsiDatabase> OpenDatabaseAsync(string path);
      
      public async Task InitAsync(PMPCApp app)
      {
          // The database is closed in the finally block even when reading its properties throws.
          var database = await OpenDatabaseAsync(app.FullPath);
          try
          {
              await SetAppInfo(app, database);
          }
          finally
          {
              database.Close();
          }
      }
      
      private static async Task<PMPCApp> SetAppInfo(PMPCApp app, MsiDatabase database)
      {
          var propertyTable = database.FindTable("Property");
          // A missing Property table leaves the name null. A missing or duplicate row yields null
          // only if GetSingleResult returns null in those cases.
          app.GeneralInfo.Name = propertyTable?.FindRows().Where("Property", "ProductName").GetSingleResult()?["Value"].ValueAsString().Trim();
          app.GeneralInfo.Vendor = propertyTable?.FindRows().Where("Property", "Manufacturer").GetSingleResult()?["Value"].ValueAsString().Trim();
          app.Deployment.PrimaryInstallerFile = Path.GetFileName(database.MsiFilePath);
          app.Deployment.Architecture = GetArchitecture(database.SummaryInfo.Platform);
          app.GeneralInfo.Language = GetLanguage(propertyTable?.FindRows().Where("Property", "ProductLanguage").GetSingleResult()?["Value"].ValueAsString().Trim());
          app.GeneralInfo.Description = database.SummaryInfo.Comments;
          app.GeneralInfo.InformationUrl = propertyTable?.FindRows().Where("Property", "ARPURLINFOABOUT").GetSingleResult()?["Value"].ValueAsString().Trim();
          app.Deployment.InstallContext = InstallationBehavior.System;
          var allUsers = propertyTable?.FindRows().Where("Property", "ALLUSERS").GetSingleResult()?["Value"].ValueAsString().Trim();
          // ALLUSERS values of 1 or 2 keep a system install. Any other value, including absent or
          // empty, means a per-user install.
          if (allUsers is not ("1" or "2"))
          {
              app.Deployment.InstallContext = InstallationBehavior.User;
          }
          app.Deployment.SilentInstallParams = "/qn";
          // For a transform, FullPath is moved to the base MSI. The install arguments apply the
          // transform by its own file name, which was read before FullPath changed.
          if (database.IsTransform)
          {
              app.FullPath = database.MsiFilePath;
              app.Deployment.SilentInstallParams = $"/qn TRANSFORMS=\"{app.FileName}\"";
          }
          app.Deployment.SilentUninstallParams = string.Empty;
          // The detection name is prefilled from the product name and can be edited later through
          // the detection dialog.
          app.Detection.AppsAndFeaturesName = app.GeneralInfo.Name;
          app.Detection.Version = propertyTable?.FindRows().Where("Property", "ProductVersion").GetSingleResult()?["Value"].ValueAsString().Trim();
          await SetLogo(app, database, propertyTable);
          app.Deployment.IsProductCodeRequired = true;
          app.Deployment.MsiProductCode = propertyTable?.FindRows().Where("Property", "ProductCode").GetSingleResult()?["Value"].ValueAsString().Trim();
          // Process names come back without an extension, so ".exe" is added to each one.
          app.Deployment.ConflictingProcesses = MsiShortcutUtils.GetShortcutTargetExecutables(database, IgnoredProcesses)
              .Select(processName => $"{processName}.exe")
              .ToArray();
          return app;
      }
      
      private static RequirementArchitecture GetArchitecture(string appArchitecture)
      {
          // Only the summary platforms Intel64 and x64 map to x64. Everything else, including
          // null, is treated as x86.
          return appArchitecture?.Trim() switch
          {
              "Intel64" => RequirementArchitecture.x64,
              "x64" => RequirementArchitecture.x64,
              _ => RequirementArchitecture.x86
          };
      }
      
      private static string GetLanguage(string languageCode)
      {
          // This maps ProductLanguage LCID strings to language tags. Unknown codes, neutral "0"
          // and null all fall back to "en".
          return languageCode switch
          {
              "1078" => "af",
              "1052" => "sq",
              "1118" => "am",
              "5121" => "ar",
              "15361" => "ar",
              "3073" => "ar",
              "2049" => "ar",
              "11265" => "ar",
              "13313" => "ar",
              "12289" => "ar",
              "4097" => "ar",
              "6145" => "ar",
              "8193" => "ar",
              "16385" => "ar",
              "1025" => "ar",
              "10241" => "ar",
              "7169" => "ar",
              "14337" => "ar",
              "9217" => "ar",
              "1067" => "hy",
              "1101" => "as",
              "1069" => "eu",
              "1059" => "be",
              "2117" => "bn",
              "1093" => "bn",
              "5146" => "bs",
              "1026" => "bg",
              "1109" => "my",
              "1027" => "ca",
              "3076" => "zh-HK",
              "5124" => "zh",
              "2052" => "zh-CN",
              "4100" => "zh",
              "1050" => "hr",
              "4122" => "hr",
              "1029" => "cs",
              "1030" => "da",
              "1125" => "dv",
              "2067" => "nl",
              "1043" => "nl",
              "3081" => "en-AU",
              "10249" => "en-BZ",
              "4105" => "en-CA",
              "9225" => "en-029",
              "15369" => "en-HK",
              "16393" => "en-IN",
              "14345" => "en-ID",
              "6153" => "en-IE",
              "8201" => "en-JM",
              "17417" => "en-MY",
              "5129" => "en-NZ",
              "13321" => "en-PH",
              "18441" => "en-SG",
              "7177" => "en-ZA",
              "11273" => "en-TT",
              "2057" => "en-GB",
              "1033" => "en-US",
              "12297" => "en-ZW",
              "1061" => "et",
              "1071" => "mk",
              "1080" => "fo",
              "1035" => "fi",
              "2060" => "fr",
              "11276" => "fr",
              "3084" => "fr",
              "12300" => "fr",
              "9228" => "fr",
              "1036" => "fr-FR",
              "15372" => "fr",
              "5132" => "fr",
              "13324" => "fr",
              "6156" => "fr",
              "14348" => "fr",
              "58380" => "fr",
              "8204" => "fr",
              "10252" => "fr",
              "4108" => "fr",
              "7180" => "fr",
              "1084" => "gd",
              "1110" => "gl",
              "1079" => "ka",
              "3079" => "de",
              "1031" => "de-DE",
              "5127" => "de",
              "4103" => "de",
              "2055" => "de",
              "1032" => "el",
              "1140" => "gn",
              "1095" => "gu",
              "1128" => "ha",
              "1037" => "he",
              "1081" => "hi",
              "1038" => "hu",
              "1039" => "is",
              "1136" => "ig",
              "1057" => "id",
              "1117" => "iu",
              "1040" => "it-IT",
              "2064" => "it",
              "1041" => "ja-JP",
              "1099" => "kn",
              "1137" => "kr",
              "1120" => "ks",
              "2144" => "ks",
              "1087" => "kk",
              "1042" => "ko-KR",
              "1088" => "ky",
              "1108" => "lo",
              "1142" => "la",
              "1062" => "lv",
              "1063" => "lt",
              "2110" => "ms",
              "1086" => "ms",
              "1100" => "ml",
              "1082" => "mt",
              "1153" => "mi",
              "1104" => "mn",
              "2128" => "mn",
              "1121" => "ne",
              "2145" => "ne",
              "1044" => "nb-NO",
              "2068" => "nn",
              "1096" => "or",
              "1138" => "om",
              "1123" => "ps",
              "1065" => "fa",
              "1045" => "pl-PL",
              "1046" => "pt-BR",
              "2070" => "pt-PT",
              "1094" => "pa",
              "2118" => "pa",
              "1131" => "qu",
              "2155" => "qu",
              "3179" => "qu",
              "1048" => "ro",
              "2072" => "ro",
              "1049" => "ru",
              "2073" => "ru",
              "1103" => "sa",
              "3098" => "sr",
              "2074" => "sr",
              "1113" => "sd",
              "2137" => "sd",
              "1115" => "si",
              "1051" => "sk",
              "1060" => "sl",
              "1143" => "so",
              "11274" => "es-AR",
              "13322" => "es-CL",
              "9226" => "es",
              "5130" => "es",
              "7178" => "es",
              "12298" => "es",
              "17418" => "es",
              "4106" => "es",
              "18442" => "es",
              "58378" => "es",
              "2058" => "es-MX",
              "19466" => "es",
              "6154" => "es",
              "15370" => "es",
              "10250" => "es",
              "20490" => "es",
              "3082" => "es-ES",
              "1034" => "es-ES",
              "21514" => "es-ES",
              "14346" => "es",
              "8202" => "es",
              "1089" => "sw",
              "1053" => "sv-SE",
              "2077" => "sv",
              "1064" => "tg",
              "1097" => "ta",
              "1092" => "tt",
              "1098" => "te",
              "1054" => "th",
              "2129" => "bo",
              "1105" => "bo",
              "2163" => "ti",
              "1139" => "ti",
              "1073" => "ts",
              "1074" => "tn",
              "1055" => "tr",
              "1090" => "tk",
              "1152" => "ug",
              "1058" => "uk",
              "2080" => "ur",
              "1056" => "ur",
              "2115" => "uz",
              "1091" => "uz",
              "1075" => "ve",
              "1066" => "vi",
              "1106" => "cy",
              "1076" => "xh",
              "1085" => "yi",
              "1130" => "yo",
              "1077" => "zu",
              "0" => "en",   // Language neutral
              _ => "en"      // Default to English if not found
          };
      }
      
      private static async Task SetLogo(PMPCApp app, MsiDatabase database, MsiDataTable propertyTable)
      {
          var iconName = propertyTable?.FindRows().Where("Property", "ARPPRODUCTICON").GetSingleResult()?["Value"].ValueAsString();
          // Without an ARPPRODUCTICON property there is no logo to extract, so the caller's logo
          // is left unset.
          if (iconName.IsEmpty()) return;
          
          var icon = (database.FindTable("Icon")?.FindRows().Where("Name", iconName).GetSingleResult()?["Data"].Value);
          if (icon is Stream iconStream)
          {
              // This code owns the icon stream from the Icon table and disposes it here.
              using (iconStream)
              {
                  // Only the first image in the icon, at index 0, is extracted.
                  using var iconImageStream = await Task.Run(() => IconExtractor.ExtractIconAsStream(iconStream, 0));
                  if (iconImageStream is not null)
                  {
                      var iconImageStreamArray = IconExtractor.ImageToPngWithSignatureCorrection(iconImageStream.ToArray());
                      app.GeneralInfo.Logo = MemoryLogoSource.Create(iconImageStreamArray);
                  }
              }
          }
      }
  }
