using System;
using Xunit;

namespace App.Tests
{
	public class StringEncryptorTests
	{
		// "hello" encrypted once with the passphrase "pw".
		private const string HelloUnderPw = "7B909cAyRJ4Qzj52izN7tACGfOsy4K2oSq04k67iJ8a+0b1dGq/6FGu3o1WYh1v6lIAksV/i+FKeVuInwsKK5hnPKy9SgbKJ9EOJ5gLnDmPrNcYhCwq/OCcnuIZtctLx";

		[Fact]
		public void EncryptGivesSaltIvAndCiphertextAndDiffersOnEachCall()
		{
			string first = StringEncryptor.Encrypt("hello", "pw");
			string second = StringEncryptor.Encrypt("hello", "pw");
			// A 32-byte salt, a 32-byte IV and one 32-byte block of ciphertext.
			Assert.Equal(96, Convert.FromBase64String(first).Length);
			Assert.NotEqual(first, second);
		}

		[Fact]
		public void DecryptGivesTheTextBack()
		{
			foreach (string text in new string[] { "", "Grüße, 日本語", "a text that is longer than one block of thirty-two bytes" })
			{
				Assert.Equal(text, StringEncryptor.Decrypt(StringEncryptor.Encrypt(text, "pass phrase"), "pass phrase"));
			}
		}

		[Fact]
		public void DecryptGivesStringHolderTextForWrongPassphraseOrAlteredData()
		{
			Assert.Equal("hello", StringEncryptor.Decrypt(StringEncryptorTests.HelloUnderPw, "pw"));
			Assert.Equal(StringHolder.Text, StringEncryptor.Decrypt(StringEncryptorTests.HelloUnderPw, "other"));
			byte[] altered = Convert.FromBase64String(StringEncryptor.Encrypt("a text that is longer than one block of thirty-two bytes", "pw"));
			// The last byte of the first ciphertext block sets the last padding byte of the second.
			altered[95] ^= 0xFF;
			Assert.Equal(StringHolder.Text, StringEncryptor.Decrypt(Convert.ToBase64String(altered), "pw"));
		}

		[Fact]
		public void DecryptThrowsForInvalidBase64()
		{
			Assert.Throws<FormatException>(() => StringEncryptor.Decrypt("not base64!", "pw"));
		}
	}
}
