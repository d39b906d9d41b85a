/*
 * Writes a script as a plain header line followed by DES-encrypted ASCII text, and reads that form
 * back. Both methods build the DES key and the IV from the same ASCII bytes of Key, so a file
 * decrypts only with the Key it was written with.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BelbeNix.BullScript
{
	public class Encryption
	{
		internal static string EncryptionHeader = "!Encrypted BullScript File";
		internal static string Key = "KEY_HERE";

		internal static void WriteEncryptedScript(string script, string path)
		{
			FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
			TextWriter tw = new StreamWriter(fs);
			tw.WriteLine(EncryptionHeader);
			// Flushing before the crypto stream is opened keeps the header as plain text ahead of
			// the ciphertext.
			tw.Flush();

			SymmetricAlgorithm desDSA = new DESCryptoServiceProvider();
			desDSA.Key = Encoding.ASCII.GetBytes(Key);
			desDSA.IV = Encoding.ASCII.GetBytes(Key);
			CryptoStream encStream = new CryptoStream(fs, desDSA.CreateEncryptor(), CryptoStreamMode.Write);

			byte[] enc = Encoding.ASCII.GetBytes(script);
			encStream.Write(enc, 0, enc.Length);
			encStream.Close();
			fs.Close();
		}

		internal static string Decrypt(Stream stream)
		{
			BinaryReader br = new BinaryReader(stream);
			// Skip over the header bytes
			int headerLength = Encoding.Default.GetByteCount(EncryptionHeader + Environment.NewLine);
			// The skipped count covers the newline that WriteLine added, so decryption begins at
			// the first ciphertext byte.
			br.ReadBytes(headerLength);

			SymmetricAlgorithm desDSA = new DESCryptoServiceProvider();
			desDSA.Key = Encoding.ASCII.GetBytes(Key);
			desDSA.IV = Encoding.ASCII.GetBytes(Key);
			CryptoStream decStream = new CryptoStream(stream, desDSA.CreateDecryptor(), CryptoStreamMode.Read);
			StreamReader sr = new StreamReader(decStream);
			string script  = sr.ReadToEnd();
			sr.Close();
			// The caller's stream is closed too, so it cannot be reused after this call.
			stream.Close();

			return script;
		}
	}
}
