using SelraTix.Database;
using SelraTix.Tests.DatabaseEngine;
using SelraTix.UI.Upgrade;
using Xunit;

// The upgrade editor model's file imports these 035 namespaces, whose types are not compiled in here.
namespace SelraTix.Events { }
namespace SelraTix.Properties { }
namespace SelraTix.ViewModels { }

namespace SelraTix.Tests.MsiEditor
{
    [Collection("MsiDatabase")]
    public class EditorModelTests
    {
        [Fact]
        public void UpgradeFlagSetAgainOrClearedAgainKeepsOtherBits()
        {
            using var db = new TemplateDatabase();
            MsiDataRow row = MsiDatabaseUtils.FindOrInitPredefinedTable("Upgrade").CreateRow();
            row["Attributes"].Value = 2;
            var model = new UpgradeEditorModel(row);

            model.IsDetectOnly = true;
            model.IsIgnoreRemoveFailure = false;

            Assert.Equal(2, row["Attributes"].Value);
        }
    }
}
