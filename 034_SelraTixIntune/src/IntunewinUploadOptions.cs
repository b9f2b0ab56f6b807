/*
 * Holds settable values: a Kiota access token provider, a concurrency limit that defaults to the
 * processor count, and two transfer sizes.
 */
using System;
using Microsoft.Kiota.Abstractions.Authentication;

namespace SelraTix.Intune;

public class IntunewinUploadOptions
{
    public IAccessTokenProvider AccessTokenProvider { get; set; }

    public int MaximumConcurrency { get; set; } = Environment.ProcessorCount;

    /// <summary>
    /// 8 * 1024 * 1024 is 8,388,608 bytes (8 MiB), the same default as the maximum size.
    /// </summary>
    public long InitialTransferSize { get; set; } = 8 * 1024 * 1024;

    public long MaximumTransferSize { get; set; } = 8 * 1024 * 1024;
}
