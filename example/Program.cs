using System;

namespace App.Example
{
	// Usage: Example.exe encrypt PASSPHRASE TEXT | Example.exe decrypt PASSPHRASE CIPHERTEXT
	internal static class Program
	{
		private static void Main(string[] args)
		{
			if (args[0] == "encrypt")
			{
				Console.WriteLine(StringEncryptor.Encrypt(args[2], args[1]));
			}
			else
			{
				Console.WriteLine(StringEncryptor.Decrypt(args[2], args[1]));
			}
		}
	}
}
