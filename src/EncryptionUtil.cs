/*
 * Encrypts a string into AES-CBC bytes and decrypts such bytes back into a string, choosing the
 * key and IV from a shared map by a number the caller supplies. Both methods take ts modulo the
 * map's size and use the entry at that position. Bytes therefore decrypt only when DecryptData
 * gets the same ts that Encrypt used and the map keeps the same order. Failures inside the cipher
 * work are logged and come back as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class EncryptionUtil : MonoBehaviour
{
    public static byte[] Encrypt(string dataToEncrypt, long ts)
    {
        byte[] dataToEncryptBytes = null;
        long noOfIVkeys = PSConstants.ENCRYPTION_KEY_IV_MAP.Count;
        // The remainder picks the map position: with 4 entries and ts 10, keyId is 2, which is the
        // third entry.
        var keyId = ts % noOfIVkeys;

        if (keyId >= noOfIVkeys)
        {
            PSGameUtil.LoggerError("Encryption", "Encrypt", "Encrypt keyID: " + keyId + " provided is greater than noOfKeys: " + noOfIVkeys);
            return null;
        }
        KeyValuePair<string, string> kvp = PSConstants.ENCRYPTION_KEY_IV_MAP.ElementAt((int)keyId);
        try 
        {
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;
                // The entry's key text becomes the AES key and its value is read as a Base64 IV.
                // The key text must encode to 16, 24 or 32 UTF-8 bytes and the IV must decode to
                // 16 bytes, or the setter throws and the method returns null.
                aesAlg.Key = Encoding.UTF8.GetBytes(kvp.Key);
                aesAlg.IV = Convert.FromBase64String(kvp.Value);

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor();

                // Create the streams used for encryption.
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter writer = new StreamWriter(cryptoStream))
                        {
                            writer.Write(dataToEncrypt);
                        }
                        // This runs only after the writer is disposed, because closing it flushes
                        // the CryptoStream and writes the final padded block that the array must
                        // contain.
                        dataToEncryptBytes = memoryStream.ToArray();
                    }
                }
            }
        }
        catch (Exception e)
        {
            // The exception is swallowed, so the method returns the initial null.
            PSGameUtil.LogException("Encryption", "Encrypt", "Encryption Failed, Reason: ", e);
        }
        return dataToEncryptBytes;
    }

    public static string DecryptData(byte[] dataToDecrypt, long ts)
    {
        string dataDecrypted = null;
        
         var noOfIVkeys = PSConstants.ENCRYPTION_KEY_IV_MAP.Count;
        var keyId = ts % noOfIVkeys;

        if (keyId >= noOfIVkeys)
        {
            PSGameUtil.LoggerError("Encryption", "DecryptData", "DecryptData keyID: " + keyId + " provided is greater than noOfKeys: " + noOfIVkeys);
            return null;
        }
        KeyValuePair<string, string> kvp = PSConstants.ENCRYPTION_KEY_IV_MAP.ElementAt((int)keyId);

        try
        {
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;
                aesAlg.Key = Encoding.UTF8.GetBytes(kvp.Key);
                aesAlg.IV = Convert.FromBase64String(kvp.Value);

                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream memoryStream = new MemoryStream(dataToDecrypt))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader reader = new StreamReader(cryptoStream))
                        {
                            // A different ts or altered bytes usually fail padding removal here
                            // and throw, which the catch turns into a null result.
                            dataDecrypted = reader.ReadToEnd();
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            PSGameUtil.LogException("Encryption", "DecryptData", "Decryption Failed, Reason: ", e);
        }
        // This logs length 0 both for a failed decrypt and for an empty plaintext.
        PSGameUtil.LoggerUtil("Encryption", "Decrypted text length :" + (dataDecrypted == null ? 0 : dataDecrypted.Length));
        return dataDecrypted;
    }

}
