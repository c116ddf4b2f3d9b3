using System;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;

class AcceptAllCertificates : CertificateHandler
{
    private readonly string host;

    public AcceptAllCertificates(string host)
    {
        this.host = host;
    }

    /// <summary>
    /// Accepts a certificate only if a chain can be built and it is issued for the host;
    /// revocation is not checked, and any exception rejects it.
    /// </summary>
    protected override bool ValidateCertificate(byte[] certificateData)
    {
        try
        {
            X509Certificate2 certificate = new X509Certificate2(certificateData);
            X509Chain chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            return chain.Build(certificate) && certificate.MatchesHostname(host);
        }
        catch (Exception)
        {
            return false;
        }
    }
}
