// Stands in for the model classes of Microsoft.Graph.Beta (namespace Microsoft.Graph.Beta.Models), which NuGet does
// not serve here: plain properties with the names and types of the real ones, only those 034 and 032 use. Nothing
// is ever read from or written to the Intune service, so no serialization is carried.
using System;
using System.Collections.Generic;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.Models
{
    public class Entity
    {
        public string? Id { get; set; }
        public string? OdataType { get; set; }
    }

    public class DirectoryObject : Entity
    {
    }

    public class Group : DirectoryObject
    {
        public string? DisplayName { get; set; }
        public DateTimeOffset? ExpirationDateTime { get; set; }
    }

    public class Organization : DirectoryObject
    {
        public string? DisplayName { get; set; }
    }

    public class MobileApp : Entity
    {
        public string? DisplayName { get; set; }
        public string? Description { get; set; }
        public string? Publisher { get; set; }
        public string? Developer { get; set; }
        public string? Owner { get; set; }
        public string? Notes { get; set; }
        public string? InformationUrl { get; set; }
        public MimeContent? LargeIcon { get; set; }
        public DateTimeOffset? CreatedDateTime { get; set; }
        public bool? IsAssigned { get; set; }
        public List<MobileAppCategory>? Categories { get; set; }
        public List<MobileAppAssignment>? Assignments { get; set; }
    }

    public class MobileLobApp : MobileApp
    {
        public string? CommittedContentVersion { get; set; }
        public string? FileName { get; set; }
    }

    public class Win32LobApp : MobileLobApp
    {
        public string? SetupFilePath { get; set; }
        public string? DisplayVersion { get; set; }
        public string? InstallCommandLine { get; set; }
        public string? UninstallCommandLine { get; set; }
        public Win32LobAppInstallExperience? InstallExperience { get; set; }
        public WindowsArchitecture? AllowedArchitectures { get; set; }
        public string? MinimumSupportedWindowsRelease { get; set; }
        public List<Win32LobAppRule>? Rules { get; set; }
        public bool? AllowAvailableUninstall { get; set; }
    }

    public class Win32LobAppInstallExperience
    {
        public RunAsAccountType? RunAsAccount { get; set; }
        public Win32LobAppRestartBehavior? DeviceRestartBehavior { get; set; }
        public int? MaxRunTimeInMinutes { get; set; }
    }

    public enum RunAsAccountType
    {
        System,
        User,
    }

    public enum Win32LobAppRestartBehavior
    {
        BasedOnReturnCode,
        Allow,
        Suppress,
        Force,
    }

    [Flags]
    public enum WindowsArchitecture
    {
        None = 1,
        X86 = 2,
        X64 = 4,
        Arm64 = 32,
    }

    public class Win32LobAppRule
    {
        public Win32LobAppRuleType? RuleType { get; set; }
    }

    public enum Win32LobAppRuleType
    {
        Detection,
        Requirement,
    }

    public enum Win32LobAppRuleOperator
    {
        NotConfigured,
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
    }

    public class Win32LobAppRegistryRule : Win32LobAppRule
    {
        public bool? Check32BitOn64System { get; set; }
        public string? KeyPath { get; set; }
        public string? ValueName { get; set; }
        public Win32LobAppRegistryRuleOperationType? OperationType { get; set; }
        public Win32LobAppRuleOperator? Operator { get; set; }
        public string? ComparisonValue { get; set; }
    }

    public enum Win32LobAppRegistryRuleOperationType
    {
        NotConfigured,
        Exists,
        DoesNotExist,
        String,
        Integer,
        Version,
    }

    public class Win32LobAppFileSystemRule : Win32LobAppRule
    {
        public bool? Check32BitOn64System { get; set; }
        public string? Path { get; set; }
        public string? FileOrFolderName { get; set; }
        public Win32LobAppFileSystemOperationType? OperationType { get; set; }
        public Win32LobAppRuleOperator? Operator { get; set; }
        public string? ComparisonValue { get; set; }
    }

    public enum Win32LobAppFileSystemOperationType
    {
        NotConfigured,
        Exists,
        ModifiedDate,
        CreatedDate,
        Version,
        SizeInMB,
    }

    public class Win32LobAppProductCodeRule : Win32LobAppRule
    {
        public string? ProductCode { get; set; }
        public string? ProductVersion { get; set; }
        public Win32LobAppRuleOperator? ProductVersionOperator { get; set; }
    }

    public class MobileAppCategory : Entity
    {
        public string? DisplayName { get; set; }
    }

    public class MobileAppAssignment : Entity
    {
        public InstallIntent? Intent { get; set; }
        public DeviceAndAppManagementAssignmentTarget? Target { get; set; }
    }

    public enum InstallIntent
    {
        Available,
        Required,
        Uninstall,
        AvailableWithoutEnrollment
    }

    public class DeviceAndAppManagementAssignmentTarget
    {
    }

    public class GroupAssignmentTarget : DeviceAndAppManagementAssignmentTarget
    {
        public string? GroupId { get; set; }
    }

    public class ExclusionGroupAssignmentTarget : GroupAssignmentTarget
    {
    }

    public class AllDevicesAssignmentTarget : DeviceAndAppManagementAssignmentTarget
    {
    }

    public class AllLicensedUsersAssignmentTarget : DeviceAndAppManagementAssignmentTarget
    {
    }

    public class Win32LobAppPowerShellScriptRule : Win32LobAppRule
    {
        public string? ScriptContent { get; set; }
        public bool? EnforceSignatureCheck { get; set; }
        public bool? RunAs32Bit { get; set; }
    }

    public class MobileAppContent : Entity
    {
    }

    public class MobileAppContentFile : Entity
    {
        public string? Name { get; set; }
        public long? Size { get; set; }
        public long? SizeEncrypted { get; set; }
        public byte[]? Manifest { get; set; }
        public bool? IsDependency { get; set; }
        public MobileAppContentFileUploadState? UploadState { get; set; }
        public string? AzureStorageUri { get; set; }
        public DateTimeOffset? AzureStorageUriExpirationDateTime { get; set; }
    }

    public enum MobileAppContentFileUploadState
    {
        AzureStorageUriRequestSuccess,
        AzureStorageUriRequestFailed,
        AzureStorageUriRequestTimedOut,
        AzureStorageUriRenewalSuccess,
        AzureStorageUriRenewalFailed,
        AzureStorageUriRenewalTimedOut,
        CommitFileSuccess,
        CommitFileFailed,
        CommitFileTimedOut,
    }

    public class MimeContent
    {
        public string? Type { get; set; }
        public byte[]? Value { get; set; }
    }

    public class FileEncryptionInfo
    {
        public byte[]? EncryptionKey { get; set; }
        public byte[]? MacKey { get; set; }
        public byte[]? InitializationVector { get; set; }
        public byte[]? Mac { get; set; }
        public string? ProfileIdentifier { get; set; }
        public byte[]? FileDigest { get; set; }
        public string? FileDigestAlgorithm { get; set; }
    }

    public class BaseCollectionPaginationCountResponse
    {
        public string? OdataNextLink { get; set; }
    }

    public class MobileAppCollectionResponse : BaseCollectionPaginationCountResponse
    {
        public List<MobileApp>? Value { get; set; }
    }

    public class MobileAppCategoryCollectionResponse : BaseCollectionPaginationCountResponse
    {
        public List<MobileAppCategory>? Value { get; set; }
    }

    /// <summary>
    /// Parsable only so that it can name the type IRequestAdapter.SendAsync returns (032 pages groups that way);
    /// the stand-in adapter never parses a response.
    /// </summary>
    public class GroupCollectionResponse : BaseCollectionPaginationCountResponse, IParsable
    {
        public List<Group>? Value { get; set; }

        public static GroupCollectionResponse CreateFromDiscriminatorValue(IParseNode parseNode) => new();

        public IDictionary<string, Action<IParseNode>> GetFieldDeserializers() =>
            throw new NotSupportedException("The stand-in Graph models are not deserialized: the Intune service is not available here.");

        public void Serialize(ISerializationWriter writer) =>
            throw new NotSupportedException("The stand-in Graph models are not serialized: the Intune service is not available here.");
    }
}
