/*
 * Defines the contract shared by detection rule view models: a label and a summary for display,
 * plus conversion to the toolkit package rule and to a Graph Win32 app rule.
 * INotifyPropertyChanged lets bound views refresh Description, and MapOperator gives implementers
 * one shared translation of operator keys.
 */
using System.ComponentModel;

namespace SelraTix.Toolbox.UI.Detection;

public interface IAppDetectionRule : INotifyPropertyChanged
{
    string DisplayValue { get; }
    string Description { get; }

    /// <summary>For a PackageInfo representation</summary>
    SelraTix.AppDeployToolkit.Detection.IAppDetectionRule ToPackageInfoDetectionRule();

    /// <summary>For a Win32LobApp representation</summary>
    Microsoft.Graph.Beta.Models.Win32LobAppRule ToWin32LobAppRule();

    /// <summary>
    /// Only implementers can call this, being protected static; a null or unrecognised key falls to
    /// the discard and returns NotConfigured, so "Between" or null both yield NotConfigured.
    /// </summary>
    protected static Microsoft.Graph.Beta.Models.Win32LobAppRuleOperator? MapOperator(string operatorKey)
    {
        return operatorKey switch
        {
            "Equals" => Microsoft.Graph.Beta.Models.Win32LobAppRuleOperator.Equal,
            "NotEqualTo" => Microsoft.Graph.Beta.Models.Win32LobAppRuleOperator.NotEqual,
            "GreaterThanOrEqualTo" => Microsoft.Graph.Beta.Models.Win32LobAppRuleOperator.GreaterThanOrEqual,
            "GreaterThan" => Microsoft.Graph.Beta.Models.Win32LobAppRuleOperator.GreaterThan,
            "LessThanOrEqualTo" => Microsoft.Graph.Beta.Models.Win32LobAppRuleOperator.LessThanOrEqual,
            "LessThan" => Microsoft.Graph.Beta.Models.Win32LobAppRuleOperator.LessThan,
            _ => Microsoft.Graph.Beta.Models.Win32LobAppRuleOperator.NotConfigured
        };
    }
}
