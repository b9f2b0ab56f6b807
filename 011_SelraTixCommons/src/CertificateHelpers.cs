/*
 * Locates and loads X.509 certificates and reports which hash algorithm a certificate's signature
 * uses. Thumbprint lookups search the current user's personal store first, then the local
 * machine's, each through the store-specific overload that opens the store read-only. File loading
 * wraps the X509Certificate2 constructors, and the hash name is found by matching against a fixed
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SelraTix.Commons;

public static class CertificateHelpers
{
    public static X509Certificate2 FindCertificateByThumbprint(this string thumbprint)
    {
        return FindCertificateByThumbprint(thumbprint, out _, out _);
    }

    /// <summary>
    /// The out values name the store searched last: the one holding the match, or LocalMachine/My
    /// when nothing was found. If neither search finds a certificate and either search threw, the
    /// latest exception is raised; two empty searches return null.
    /// </summary>
    public static X509Certificate2 FindCertificateByThumbprint(
        this string thumbprint,
        out StoreName storeName,
        out StoreLocation storeLocation
    )
    {
        X509Certificate2 certificate = null;
        Exception saveException = null;

        storeName = StoreName.My;
        storeLocation = StoreLocation.CurrentUser;

        try
        {
            certificate = FindCertificateByThumbprint(thumbprint, storeName, storeLocation);
        }
        catch (Exception e)
        {
            saveException = e;
        }

        if (certificate == null)
        {
            try
            {
                storeName = StoreName.My;
                storeLocation = StoreLocation.LocalMachine;

                certificate = FindCertificateByThumbprint(thumbprint, storeName, storeLocation);
            }
            catch (Exception e)
            {
                saveException = e;
            }
        }

        if (certificate == null && saveException != null)
        {
            throw saveException;
        }

        return certificate;
    }

    public static X509Certificate2 FindCertificateByThumbprint(
        this string thumbprint,
        StoreName storeName,
        StoreLocation storeLocation
    )
    {
        using var store = new X509Store(storeName, storeLocation);
        store.Open(OpenFlags.ReadOnly);

        // Find already filters by thumbprint; the extra case-insensitive equality check keeps only
        // exact matches, and the first one, or null, is returned. validOnly false means expired or
        // untrusted certificates are included.
        return store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false)
                    .Cast<X509Certificate2>()
                    .Where(
                        cert => thumbprint.Equals(
                            cert.Thumbprint,
                            StringComparison.OrdinalIgnoreCase
                        )
                    )
                    .FirstOrDefault();
    }

    public static X509Certificate2 ReadCertificate(this string path, SecureString password)
    {
        return new X509Certificate2(path, password);
    }

    public static X509Certificate2 ReadCertificate(this string path, string password)
    {
        return new X509Certificate2(path, password);
    }

    /// <summary>
    /// For a certificate file without password, e.g. a PFX exported with none.
    /// </summary>
    public static X509Certificate2 ReadCertificate(this string path)
    {
        return new X509Certificate2(path);
    }

    private static readonly IReadOnlyList<string> SupportedHashingAlgos = new List<string>
    {
        HashAlgorithmName.MD5.Name,
        HashAlgorithmName.SHA1.Name,
        HashAlgorithmName.SHA256.Name,
        HashAlgorithmName.SHA384.Name,
        HashAlgorithmName.SHA512.Name
    }.AsReadOnly();

    /// <summary>
    /// Returns the first list entry contained, ignoring case, in the signature algorithm's friendly
    /// name, e.g. sha256RSA gives SHA256; null when none matches.
    /// </summary>
    public static string GetHashingAlgorithmName(this X509Certificate2 certificate)
    {
        return
            SupportedHashingAlgos
                .Where(algo => certificate.SignatureAlgorithm.FriendlyName.Contains(algo, StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();
    }
}
