using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LicenseManagerForRvt.Helpers;

/// <summary>
/// The license file's format: AES-256-CBC, a random IV in front of the cipher text, the whole
/// written as base64 text.
/// </summary>
public static class EncryptHelper
{
    private const string Passphrase = "YOUR_ENCRYPTION_KEY";

    private static byte[] Key()
    {
        using var sha = SHA256.Create();
        return sha.ComputeHash(Encoding.UTF8.GetBytes(Passphrase));
    }

    public static string EncryptString(string text)
    {
        using var aes = Aes.Create();
        aes.Key = Key();
        aes.GenerateIV();
        using var encryptor = aes.CreateEncryptor();
        var plain = Encoding.UTF8.GetBytes(text);
        var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);

        var output = new byte[aes.IV.Length + cipher.Length];
        Buffer.BlockCopy(aes.IV, 0, output, 0, aes.IV.Length);
        Buffer.BlockCopy(cipher, 0, output, aes.IV.Length, cipher.Length);
        return Convert.ToBase64String(output);
    }

    public static string DecryptFileToString(string path)
    {
        var data = Convert.FromBase64String(File.ReadAllText(path).Trim());
        using var aes = Aes.Create();
        aes.Key = Key();
        var iv = new byte[aes.BlockSize / 8];
        Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
        aes.IV = iv;
        using var decryptor = aes.CreateDecryptor();
        var plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
        return Encoding.UTF8.GetString(plain);
    }
}
