using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using App.Native;

namespace App
{
	/// <summary>
	/// Passphrase-based string encryption whose key size, iteration count, block size, cipher mode,
	/// padding and offsets are all read from EmbeddedData at run time rather than written as
	/// literals.
	/// </summary>
	internal sealed class StringEncryptor
	{
		/// <summary>
		/// A fresh random salt and IV are drawn on every call, so encrypting the same text twice
		/// with one passphrase gives different output. The key is derived from the passphrase and
		/// salt with PBKDF2.
		/// </summary>
		public static string Encrypt(string plainText, string passPhrase)
		{
			byte[] salt = StringEncryptor.GenerateRandomBytes();
			byte[] iv = StringEncryptor.GenerateRandomBytes();
			byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
			using (Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(passPhrase, salt, EmbeddedData.ReadInt32(5648)))
			{
				byte[] key = rfc2898DeriveBytes.GetBytes(EmbeddedData.ReadInt32(5652));
				using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
				{
					rijndaelManaged.BlockSize = EmbeddedData.ReadInt32(5656);
					rijndaelManaged.Mode = (CipherMode)EmbeddedData.ReadInt32(5660);
					rijndaelManaged.Padding = (PaddingMode)EmbeddedData.ReadInt32(5664);
					using (ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor(key, iv))
					{
						using (MemoryStream memoryStream = new MemoryStream())
						{
							using (CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, (CryptoStreamMode)EmbeddedData.ReadInt32(5668)))
							{
								cryptoStream.Write(plainBytes, EmbeddedData.ReadInt32(5672), plainBytes.Length);
								// The final padded block must be flushed before
								// memoryStream.ToArray is read. Without this, the ciphertext would
								// be cut short.
								cryptoStream.FlushFinalBlock();
								// Output layout is salt, then IV, then ciphertext, Base64-encoded.
								// Decrypt splits its input by this order.
								byte[] allBytes = salt.Concat(iv).Concat(memoryStream.ToArray()).ToArray<byte>();
								memoryStream.Close();
								cryptoStream.Close();
								return Convert.ToBase64String(allBytes);
							}
						}
					}
				}
			}
		}

		public static string Decrypt(string cipherText, string passPhrase)
		{
			// Base64 decoding sits outside the try block, so malformed input throws rather than
			// returning the fallback text.
			byte[] allBytes = Convert.FromBase64String(cipherText);
			// The salt, IV and ciphertext bounds come from EmbeddedData. They must match the
			// lengths GenerateRandomBytes produced when the text was encrypted.
			byte[] salt = allBytes.Take(EmbeddedData.ReadInt32(5676)).ToArray<byte>();
			byte[] iv = allBytes.Skip(EmbeddedData.ReadInt32(5680)).Take(EmbeddedData.ReadInt32(5684)).ToArray<byte>();
			byte[] cipherBytes = allBytes.Skip(EmbeddedData.ReadInt32(5688)).Take(allBytes.Length - EmbeddedData.ReadInt32(5692)).ToArray<byte>();
			using (Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(passPhrase, salt, EmbeddedData.ReadInt32(5696)))
			{
				byte[] key = rfc2898DeriveBytes.GetBytes(EmbeddedData.ReadInt32(5700));
				using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
				{
					rijndaelManaged.BlockSize = EmbeddedData.ReadInt32(5704);
					rijndaelManaged.Mode = (CipherMode)EmbeddedData.ReadInt32(5708);
					rijndaelManaged.Padding = (PaddingMode)EmbeddedData.ReadInt32(5712);
					using (ICryptoTransform cryptoTransform = rijndaelManaged.CreateDecryptor(key, iv))
					{
						using (MemoryStream memoryStream = new MemoryStream(cipherBytes))
						{
							try
							{
								using (CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoTransform, (CryptoStreamMode)EmbeddedData.ReadInt32(5716)))
								{
									// The buffer is sized to the ciphertext length, and count
									// tracks how many plaintext bytes were actually filled.
									byte[] plainBytes = new byte[cipherBytes.Length];
									int count = cryptoStream.Read(plainBytes, EmbeddedData.ReadInt32(5720), plainBytes.Length);
									// A read may return fewer bytes than asked; read on until the end.
									int read = count;
									while (read > 0)
									{
										read = cryptoStream.Read(plainBytes, count, plainBytes.Length - count);
										count += read;
									}
									memoryStream.Close();
									cryptoStream.Close();
									// Only the first count bytes are decoded, so unused zero bytes
									// at the end of the buffer are left out.
									return Encoding.UTF8.GetString(plainBytes, EmbeddedData.ReadInt32(5724), count);
								}
							}
							catch
							{
								// Any failure inside the try block, such as a wrong passphrase
								// causing a padding error, returns StringHolder.Text instead of
								// throwing.
								return StringHolder.Text;
							}
						}
					}
				}
			}
		}

		private static byte[] GenerateRandomBytes()
		{
			// Both salt and IV come from this method, so they share one length.
			byte[] randomBytes = new byte[EmbeddedData.ReadInt32(5728)];
			using (RNGCryptoServiceProvider rngCryptoServiceProvider = new RNGCryptoServiceProvider())
			{
				rngCryptoServiceProvider.GetBytes(randomBytes);
			}
			return randomBytes;
		}
	}
}
