// Stand-in for the AvoEx AES Encryptor. By the owner's rule no working decoder is written: this
// stand-in does NOT encrypt or decrypt anything. Encrypt and DecryptString return their input
// unchanged, so the texts that the game hides this way are used as they stand.
namespace AvoEx
{
	public class AesEncryptor
	{
		public static string Encrypt(string plainText)
		{
			return plainText;
		}

		public static string DecryptString(string encryptedText)
		{
			return encryptedText;
		}
	}
}
