// Stands in for the data types of the Patch My PC app-catalog SDK (pmpc.appcatbroker.sdk and its generated client,
// pmpc.appcatbroker.client), which no registry serves: plain properties named as 032 uses them.
using System;
using System.Collections.Generic;

namespace pmpc.appcatbroker.sdk.Models
{
    public class Error
    {
        public string Code { get; init; } = string.Empty;
        public string Message { get; init; } = string.Empty;
        public Exception? Exception { get; init; }
    }

    public class Result
    {
        protected Result(Error? error)
        {
            Error = error;
        }

        public Error? Error { get; }
        public bool IsFailure => Error != null;
        public bool IsSuccess => !IsFailure;

        public static Result Success() => new(null);

        public static Result Failure(Error error) => new(error);
    }

    public class Result<T>
    {
        private Result(T? value, Error? error)
        {
            Value = value;
            Error = error;
        }

        public T? Value { get; }
        public Error? Error { get; }
        public bool IsFailure => Error != null;
        public bool IsSuccess => !IsFailure;

        public static Result<T> Success(T value) => new(value, null);

        public static Result<T> Failure(Error error) => new(default, error);

        public Result ToResult() => IsFailure ? Result.Failure(Error!) : Result.Success();
    }

    public class CompanyInfo
    {
        public string CompanyName { get; set; } = string.Empty;
        public string CustomerId { get; set; } = string.Empty;
        public Dictionary<string, object> Metadata { get; set; } = new();
    }

    public enum UploadStage
    {
        GetDownloadMetadata,
        UploadFileToPartner,
    }

    public class UploadProgress
    {
        public UploadStage Stage { get; set; }
        public double OverallPercentComplete { get; set; }
    }

    public class ChunkUploadOptions
    {
        public int MaxChunkConcurrency { get; set; }
        public int MaxFileConcurrency { get; set; }
        public int MaxHashingConcurrency { get; set; }
    }

    public class ApplicationData
    {
        public Guid ProductId { get; set; }
        public Guid UpdateId { get; set; }
    }

    public class ApplicationMetadata
    {
        public string? FolderPath { get; set; }
        public string? PrimaryInstallerFile { get; set; }
        public string? DisplayName { get; set; }
        public string? Description { get; set; }
        public string? Publisher { get; set; }
        public string? Language { get; set; }
        public string? Developer { get; set; }
        public string? Owner { get; set; }
        public string? PrivacyUrl { get; set; }
        public string? InformationalUrl { get; set; }
        public client.InstallationBehavior InstallContext { get; set; }
        public client.RequirementArchitecture Architecture { get; set; }
        public string? CmdArguments { get; set; }
        public string? SilentUninstallArg { get; set; }
        public string? ArpDisplayNameMatch { get; set; }
        public string? ArpVersionMatch { get; set; }
        public string? IconPath { get; set; }
        public string? Notes { get; set; }
        public string? IntuneNotes { get; set; }
        public Guid? MsiProductCode { get; set; }
        public List<string>? ConflictingProcesses { get; set; }
    }

    public class ApplicationUpdateMetadata
    {
        public Guid ProductId { get; set; }
        public Guid UpdateId { get; set; }
        public string? FolderPath { get; set; }
        public string? PrimaryInstallerFile { get; set; }
        public string? CmdArguments { get; set; }
        public string? SilentUninstallArg { get; set; }
        public string? ArpDisplayNameMatch { get; set; }
        public string? ArpVersionMatch { get; set; }
        public Guid? MsiProductCode { get; set; }
        public List<string>? ConflictingProcesses { get; set; }
    }
}

namespace pmpc.appcatbroker.client
{
    public enum InstallationBehavior
    {
        System,
        User,
        UserOrSystem,
    }

    /// <summary>
    /// 032 spells two members both ways (X64 and x64, X86 and x86); the lower-case names are aliases.
    /// </summary>
    public enum RequirementArchitecture
    {
        X64,
        Arm64,
        X64OrArm64,
        X86,
        X64OrX86,
        All,
        x64 = X64,
        x86 = X86,
    }

    public enum UpdateState
    {
        Unknown,
        Completed,
        Cancelled,
        Canceled,
        Audit,
        Declined,
        Void,
    }

    public class ProductFilterRequest
    {
        public string? DisplayNameSearchString { get; set; }
        public string? SortField { get; set; }
        public bool IncludeIconData { get; set; }
    }

    public class ProductFilterResponse
    {
        public List<ProductSummaryDto> Products { get; set; } = new();
    }

    public class ProductSummaryDto
    {
        public Guid? Id { get; set; }
        public Guid? UpdateId { get; set; }
        public string? DisplayName { get; set; }
        public string? Description { get; set; }
        public string? Language { get; set; }
        public string? VendorName { get; set; }
        public string? Version { get; set; }
        public DateTimeOffset? LastUpdated { get; set; }
        public UpdateState? State { get; set; }
        public string? IconBase64 { get; set; }
    }

    public class ProductDetailsDto
    {
        public string? DisplayName { get; set; }
        public string? VendorName { get; set; }
        public string? Language { get; set; }
        public string? Description { get; set; }
        public string? Developer { get; set; }
        public string? Owner { get; set; }
        public string? PrivacyUrl { get; set; }
        public string? InformationUrl { get; set; }
        public string? IconBase64 { get; set; }
        public string? MainFile { get; set; }
        public string? SilentInstallArguments { get; set; }
        public string? SilentUninstallArguments { get; set; }
        public InstallationBehavior? InstallContext { get; set; }
        public RequirementArchitecture? Architecture { get; set; }
        public List<string>? ConflictingProcessList { get; set; }
        public Guid? MsiProductCode { get; set; }
        public string? ArpDisplayNameMatch { get; set; }
        public string? Notes { get; set; }
    }
}

namespace pmpc.cloud.geolocation.api
{
    public class CustomerModel
    {
        public string? Country { get; set; }
    }
}
