using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Shared.Tests;

/// <summary>
/// A self-signed server certificate for 127.0.0.1, trusted while the tests run: Shared/trust.runsettings
/// points OpenSSL's certificate folder (SSL_CERT_DIR) of the test host at a folder of its own, where
/// the certificate is written before the first connection.
/// </summary>
public sealed class TrustedCertificate : IDisposable
{
    private readonly string _trustFile;
    public X509Certificate2 Certificate { get; }

    public TrustedCertificate()
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(san.Build());
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        Certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));

        var folder = Environment.GetEnvironmentVariable("SSL_CERT_DIR") ?? throw new InvalidOperationException("SSL_CERT_DIR is set by Shared/trust.runsettings");
        Directory.CreateDirectory(folder);
        _trustFile = Path.Combine(folder, $"standin-{Guid.NewGuid():N}.pem");
        File.WriteAllText(_trustFile, Certificate.ExportCertificatePem());
    }

    public void Dispose()
    {
        File.Delete(_trustFile);
    }
}
