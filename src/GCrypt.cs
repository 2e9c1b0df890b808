using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Text encryption of the web packets: AES-256-CBC with PKCS7 padding, the key is the UTF-8 bytes of
/// a 32-character string. A fresh random IV is put before the ciphertext and the whole is carried
/// as base64 text.
/// </summary>
public static class GCrypt
{
	public static string AES_encrypt(string plain, string key)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = Encoding.UTF8.GetBytes(key);
			aes.GenerateIV();
			byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV, PaddingMode.PKCS7);
			byte[] packet = new byte[aes.IV.Length + data.Length];
			Buffer.BlockCopy(aes.IV, 0, packet, 0, aes.IV.Length);
			Buffer.BlockCopy(data, 0, packet, aes.IV.Length, data.Length);
			return Convert.ToBase64String(packet);
		}
	}

	public static string AES_decrypt(string cipher, string key)
	{
		byte[] packet = Convert.FromBase64String(cipher);
		using (Aes aes = Aes.Create())
		{
			aes.Key = Encoding.UTF8.GetBytes(key);
			int ivLength = aes.BlockSize / 8;
			byte[] iv = new byte[ivLength];
			Buffer.BlockCopy(packet, 0, iv, 0, ivLength);
			byte[] data = aes.DecryptCbc(new ReadOnlySpan<byte>(packet, ivLength, packet.Length - ivLength), iv, PaddingMode.PKCS7);
			return Encoding.UTF8.GetString(data);
		}
	}
}
