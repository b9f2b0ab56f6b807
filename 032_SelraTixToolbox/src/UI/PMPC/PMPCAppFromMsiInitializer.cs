  using SelraTix.Database;
  namespace SelraTix.Toolbox.UI.PMPC;
  
  // ReSharper disable once SuggestVarOrType_Elsewhere
  internal class PMPCAppFromMsiInitializer : PMPCAppFromMsiDatabaseInitializer
  {
      protected override async Task<MsiDatabase> OpenDatabaseAsync(string path)
      {
          return await Task.Run(() =>
          {
              var fileExtension = Path.GetExtension(path);
              // The search stops after two matches because it only needs to know whether the
              // folder holds more than one file of this type.
              var filesCount = Directory.EnumerateFiles(Path.GetDirectoryName(path), $"*{fileExtension}", SearchOption.TopDirectoryOnly).Take(2).Count();
              if (filesCount > 1)
              {
                  // This cancels initialization because every file in the folder gets uploaded, so
                  // a second installer would go up with it.
                  throw new PMPCAppInitializationCancelledException($"Multiple {fileExtension.TrimStart('.').ToUpper()} files were detected in the folder. " +
                                                                    $"Please ensure that there is only one {fileExtension.TrimStart('.').ToUpper()} file in the folder. " +
                                                                    $"Please note that all files in the same folder will be uploaded to Northwind Catalog.");
              }
              var dataBase = new MsiDatabase();
              // The database is opened inside the background task so the file access stays off the
              // UI thread.
              dataBase.OpenDatabase(path, null);
              return dataBase;
          });
      }
  }
