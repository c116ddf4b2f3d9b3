/*
 * Pins the server certificate by public key. The raw certificate is parsed and its public key
 * taken as a hex string, and it is accepted only if the lowercased key is in
 * Constants.SERVER_PUBLIC_KEYS. An empty key, a mismatch or any exception gives false.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;


class AcceptAllCertificatesSignedWithASpecificPublicKey : CertificateHandler
{
  protected override bool ValidateCertificate(byte[] certificateData)
  {
     try
     {
        X509Certificate2 certificate = new X509Certificate2(certificateData);
        string publicKey = certificate.GetPublicKeyString();

        if(string.IsNullOrEmpty(publicKey))
        {
          PSGameUtil.LoggerError(nameof(ConnectionWrapper), nameof(ValidateCertificate), "public key for cert valid was null or empty");
          FirebaseEvents.FireFirebaseEvent("cert_invalid", false, "public_key", "null");
          return false;
        }
        
        // Only the lowercased form is compared and logged, so entries in SERVER_PUBLIC_KEYS must
        // be lowercase hex to match.
        string parsedPublicKey= publicKey.ToLower();

        if(Constants.SERVER_PUBLIC_KEYS.Contains(parsedPublicKey))
        {
          return true;
        }

        PSGameUtil.LoggerError(nameof(ConnectionWrapper), nameof(ValidateCertificate), "public key for cert validation didn't matched " + parsedPublicKey);
        FirebaseEvents.FireFirebaseEvent("cert_invalid", false, "public_key", parsedPublicKey );
     }
      catch(Exception e)
     {
       PSGameUtil.LogException(nameof(ConnectionWrapper), nameof(ValidateCertificate), "Exception in ValidateCertificate : " + e.Message, e);
     }

    // Both a mismatch and a caught exception end here and reject the certificate.
    return false;
  }
}
