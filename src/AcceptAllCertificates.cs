using System;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;

class AcceptAllCertificates : CertificateHandler
{
    /// <summary>
    /// Accepts a certificate only if a chain can be built; revocation is not checked, and any
    /// exception rejects it.
    /// </summary>
    protected override bool ValidateCertificate(byte[] certificateData)
    {
        try
        {
            X509Certificate2 certificate = new X509Certificate2(certificateData);
            X509Chain chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            return chain.Build(certificate);
        }
        catch (Exception)
        {
            return false;
        }
    }
}
