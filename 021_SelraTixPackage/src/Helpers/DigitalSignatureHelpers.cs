/*
 * Loads the X509 certificate behind each kind of digital signature and writes details found along
 * the way back onto the signature object. ToX509Certificate2 dispatches on the signature subtype
 * to extension methods. These read a file with a password, search certificate stores by
 * thumbprint, load or create a self-signed test certificate, or get the Azure Artifact Signing
 * certificate. For Azure, the code signs a small test hash and takes the leaf of the returned
 * chain. Several of these methods set HashAlgorithm or StoreLocation on their argument, so calling
 * them changes the signature object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Azure.CodeSigning;
using Azure.CodeSigning.Models;
using Azure.Identity;

using SelraTix.Commons;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensions.Msal;

namespace SelraTix.Package.Helpers;

public static class DigitalSignatureHelpers
{
	/// <summary>
	/// Returns null for a null signature or for a subtype not handled below.
	/// </summary>
	public static X509Certificate2 ToX509Certificate2(DigitalSignature digitalSignature)
	{
		if (digitalSignature == null)
		{
			return null;
		}

		X509Certificate2 certificate = null;

		if (digitalSignature is PathAndPasswordSignature pathAndPassword)
		{
			certificate = pathAndPassword.GetPathAndPasswordCertificate();
		}
		else if (digitalSignature is ThumbprintSignature thumbprint)
		{
			certificate = thumbprint.GetThumbprintCertificate();
		}
		else if (digitalSignature is AzureArtifactSigningSignature azureArtifactSigning)
		{
			certificate = azureArtifactSigning.GetAzureArtifactSigningCertificate();
		}
		else if (digitalSignature is TestCertificateSignature withTestCertificate)
		{
			certificate = withTestCertificate.GetTestCertificate();
		}

		return certificate;
	}

	/// <summary>
	/// Test certificates use one fixed file name in the package output directory, so packages built
	/// into the same directory share one file.
	/// </summary>
	public static string GetTestCertificatePath(BasePackage package)
	{
		return Path.Combine(package.OutputDirectory, "Self-signed certificate (for testing only).pfx");
	}

	/// <summary>
	/// Five minutes; it bounds the start of an Azure signing request below.
	/// </summary>
	public static TimeSpan GetSigningTimeout()
	{
		return TimeSpan.FromMinutes(5);
	}

	public static X509Certificate2 GetPathAndPasswordCertificate(this PathAndPasswordSignature fromPathAndPassword)
	{
		var result = fromPathAndPassword.CertificatePath.ReadCertificate(fromPathAndPassword.CertificatePassword);

		// Reading the certificate also records its hash algorithm on the signature.
		fromPathAndPassword.HashAlgorithm = result.GetHashingAlgorithmName();

		return result;
	}

	public static X509Certificate2 GetThumbprintCertificate(this ThumbprintSignature fromThumbprint)
	{
		X509Certificate2 result;
		StoreLocation storeLocation;

		// Without a stored location, all locations are searched, and the one where the certificate
		// was found is written back. Later calls then search only the My store at that location.
		if (fromThumbprint.StoreLocation.HasValue == false)
		{
			result = fromThumbprint.Thumbprint.FindCertificateByThumbprint(out _, out StoreLocation foundStoreLocation);
			storeLocation = foundStoreLocation;
		}
		else
		{
			storeLocation = fromThumbprint.StoreLocation.Value;
			result = fromThumbprint.Thumbprint.FindCertificateByThumbprint(StoreName.My, storeLocation);
		}

		fromThumbprint.StoreLocation = storeLocation;
		fromThumbprint.HashAlgorithm = result.GetHashingAlgorithmName();

		return result;
	}

	public static X509Certificate2 GetTestCertificate(this TestCertificateSignature withTestCertificate)
	{
		X509Certificate2 result;

		// An existing file is reused as it is, so a certificate created earlier keeps its old
		// subject even if Subject has changed since.
		if (File.Exists(withTestCertificate.Path))
		{
			result = new X509Certificate2(withTestCertificate.Path);
		}
		else
		{
			using var ecdsa = ECDsa.Create();

			// CertificateRequest is reached by reflection from the assembly that holds
			// RSACertificateExtensions, through its constructor taking a subject, an ECDsa key and
			// a hash algorithm.
			var type = typeof(RSACertificateExtensions).Assembly.GetType("System.Security.Cryptography.X509Certificates.CertificateRequest");
			var constructor = type.GetConstructor(new Type[] { typeof(string), typeof(ECDsa), typeof(HashAlgorithmName) });

			var request = constructor.Invoke(new object[] { withTestCertificate.Subject, ecdsa, HashAlgorithmName.SHA256 });
			var method = type.GetMethod("CreateSelfSigned");

			// The certificate is valid from now for 30 days. It is then exported as PFX to Path,
			// and the directory is created first if needed.
			result = (X509Certificate2)method.Invoke(request, [DateTimeOffset.Now, DateTimeOffset.Now.AddDays(30)]);

			string testCertificateDirectoryPath = Path.GetDirectoryName(withTestCertificate.Path);
			if (!string.IsNullOrEmpty(testCertificateDirectoryPath) && !Directory.Exists(testCertificateDirectoryPath))
			{
				Directory.CreateDirectory(testCertificateDirectoryPath);
			}

			File.WriteAllBytes(withTestCertificate.Path, result.Export(X509ContentType.Pfx));
		}

		return result;
	}

	public static X509Certificate2 GetAzureArtifactSigningCertificate(this AzureArtifactSigningSignature withArtifactSigning, CancellationToken cancellationToken = default)
	{
		// Each credential kind not listed in Credentials is excluded, so DefaultAzureCredential
		// tries only the listed kinds. The default list from its provider holds only
		// EnvironmentCredential.
		DefaultAzureCredentialOptions credentialOptions = new()
		{
			ExcludeEnvironmentCredential = withArtifactSigning.Credentials.Contains(AzureArtifactSigningCredentials.EnvironmentCredential) == false,
			ExcludeManagedIdentityCredential = withArtifactSigning.Credentials.Contains(AzureArtifactSigningCredentials.ManagedIdentityCredential) == false,
			ExcludeWorkloadIdentityCredential = withArtifactSigning.Credentials.Contains(AzureArtifactSigningCredentials.WorkloadIdentityCredential) == false,
			ExcludeSharedTokenCacheCredential = withArtifactSigning.Credentials.Contains(AzureArtifactSigningCredentials.SharedTokenCacheCredential) == false,
			ExcludeVisualStudioCredential = withArtifactSigning.Credentials.Contains(AzureArtifactSigningCredentials.VisualStudioCredential) == false,
			ExcludeAzureCliCredential = withArtifactSigning.Credentials.Contains(AzureArtifactSigningCredentials.AzureCliCredential) == false,
			ExcludeAzurePowerShellCredential = withArtifactSigning.Credentials.Contains(AzureArtifactSigningCredentials.AzurePowerShellCredential) == false,
			ExcludeAzureDeveloperCliCredential = withArtifactSigning.Credentials.Contains(AzureArtifactSigningCredentials.AzureDeveloperCliCredential) == false,
			ExcludeInteractiveBrowserCredential = withArtifactSigning.Credentials.Contains(AzureArtifactSigningCredentials.InteractiveBrowserCredential) == false,
		};
		// The credential and the client each retry a failed request at most once.
		credentialOptions.Retry.MaxRetries = 1;

		DefaultAzureCredential authority = new(credentialOptions);

		CertificateProfileClientOptions clientOptions = new(CertificateProfileClientOptions.ServiceVersion.V2022_06_15_preview);
		clientOptions.Diagnostics.IsTelemetryEnabled = false;
		clientOptions.Diagnostics.IsLoggingEnabled = false;
		clientOptions.Diagnostics.IsLoggingContentEnabled = false;
		clientOptions.Retry.MaxRetries = 1;

		var client = new CertificateProfileClient(authority, new Uri(withArtifactSigning.Endpoint), clientOptions);

		//Recommended test payload
		////https://github.com/Azure/azure-sdk-for-net/blob/main/sdk/trustedsigning/Azure.Security.CodeSigning/tests/CertificateProfileClientLiveTests.cs
		var shouldBeSigned = Encoding.UTF8.GetBytes("'ping!'");
		using SHA256 sha256 = SHA256.Create();
		// A fixed payload is hashed with SHA-256 and signed with RS256 so that the service returns
		// the signing certificate chain. The signature then proves that the leaf's key matches.
		var hashForSigning = sha256.ComputeHash(shouldBeSigned);

		SignRequest request = new(SignatureAlgorithm.RS256, hashForSigning);

		var signingTimeout = GetSigningTimeout();
		var timeoutCancellationTokenSource = new CancellationTokenSource();

		// A caller's token cancels the internal source, which is the token the request actually
		// observes.
		if (cancellationToken != CancellationToken.None)
		{
			cancellationToken.Register(timeoutCancellationTokenSource.Cancel);
		}

		var cloudHsmOperationTask = client.StartSignAsync(
					withArtifactSigning.CodeSigningAccountName,
					withArtifactSigning.CertificateProfileName,
					request,
					withArtifactSigning.CorrelationId,
					cancellationToken: timeoutCancellationTokenSource.Token); //Cancellation token here for good measure

		var timeoutTask = Task.Delay(signingTimeout);

		// Blocks until either the start request or the five-minute delay finishes. An index of 1
		// means the delay finished first, so the request is cancelled.
		var anyTask = Task.WaitAny(cloudHsmOperationTask, timeoutTask);

		if (anyTask == 1)
		{
			timeoutCancellationTokenSource.Cancel();
		}

		// Result throws if the start task was cancelled or failed. WaitForCompletion takes no
		// token, so the timeout covers only starting the request.
		var cloudHsmOperation = cloudHsmOperationTask.Result.WaitForCompletion();

		SignStatus result = cloudHsmOperation.Value;

		var certificates = new X509Certificate2Collection();
		certificates.Import(result.SigningCertificate);

		var issuers = new HashSet<string>(certificates.OfType<X509Certificate2>().Select(cert => cert.Issuer));

		var cert = certificates.OfType<X509Certificate2>().FirstOrDefault(cert => !issuers.Contains(cert.Subject));

		if (cert == null)
		{
			throw new InvalidOperationException("Unable to locate leaf certificate.");
		}

		// Checks the service's signature over the test hash with the leaf's RSA key, using PKCS#1
		// and SHA-256. A mismatch throws.
		var verified = cert.GetRSAPublicKey().VerifyHash(hashForSigning, result.Signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

		if (!verified)
		{
			throw new System.Security.Cryptography.CryptographicException("Invalid signature.");
		}

		return cert;
	}

	/// <summary>
	/// Use this method for testing - to mimic "user logout"
	/// </summary>
	public static async Task SignOutFromAzureArtifactSigning()
	{
		// Opens the persistent MSAL token cache under LocalApplicationData\.IdentityService,
		// attaches it to a client application and removes every account it lists. A null account
		// list is skipped.
		var cacheDirectory = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
			".IdentityService"
		);

		var storageCreationProperties = new StorageCreationPropertiesBuilder("msal.cache.cae", cacheDirectory)
			.Build();

		var app = PublicClientApplicationBuilder.Create("00000000-0000-0000-0000-000000000000").Build();

		var cacheHelper = await MsalCacheHelper.CreateAsync(storageCreationProperties);
		cacheHelper.RegisterCache(app.UserTokenCache);

		var accounts = await app.GetAccountsAsync();
		if (accounts != null)
		{
			foreach (var account in accounts)
			{
				await app.RemoveAsync(account);
			}
		}
	}
}
