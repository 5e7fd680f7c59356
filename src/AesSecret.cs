/*
 * Turns text into a marked, compressed and encrypted Base64 string and back. EncryptString takes
 * the UTF-8 bytes and deflates them at level 9 with ZLibCompress. It then encrypts them with
 * Rijndael under a key and IV derived from the two constants, Base64-encodes the result and
 * prepends m_signal. DecryptString reverses those steps and returns any string lacking the
 * m_signal prefix unchanged, so plain text passes straight through.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;

using UnityEngine;
using ComponentAce.Compression.Libs.zlib;

public class AesSecret
{
	#region 密钥定义（32位 aes key）
	//在客户端加密和服务器端保持同步
	private const string m_key = "YOUR_AES_KEY";
	private const string m_vector = "YOUR_AES_IV";
	/// <summary>
	/// Marker prepended to every encrypted string; DecryptString checks for it to tell ciphertext
	/// from plain input.
	/// </summary>
	private const string m_signal = "Too Yong,Too Simple";

	public static byte[] ZLibDecompress(byte[] srcDat)
	{
		using (MemoryStream ms = new MemoryStream())
		{
			// A ZOutputStream built without a compression level inflates what is written to it, so
			// the decompressed bytes land in ms; disposing it first flushes the last output before
			// ToArray.
			using (ZOutputStream os = new ZOutputStream(ms))
			{
				os.Write(srcDat, 0, srcDat.Length);
			}

			return ms.ToArray();
		}
	}
	#endregion

	public static byte[] ZLibCompress(byte[] srcDat)
	{
		using (MemoryStream ms = new MemoryStream())
		{
			// Passing level 9 makes ZOutputStream deflate at maximum compression, which
			// ZLibDecompress undoes.
			using (ZOutputStream os = new ZOutputStream(ms, 9))
			{
				os.Write(srcDat, 0, srcDat.Length);
			}

			return ms.ToArray();
		}
	}
	#region 加密函数
	/// <summary>
	/// 加密方法
	/// </summary>
	/// <param name="data">要加密的文字</param>
	/// <returns>返回加密后的字符</returns>
	public static string EncryptString(string data)
	{
		Byte[] byteSource;
		byteSource = Encoding.UTF8.GetBytes(data);
		byteSource = ZLibCompress(byteSource);


		// The key is padded with spaces to 32 characters and its first 32 UTF-8 bytes are taken,
		// giving a 256-bit AES key; a 10-character ASCII key gets 22 trailing spaces, while
		// non-ASCII characters take several bytes and push the cut earlier in the text.
		Byte[] keyArray = new Byte[32];
		Array.Copy(Encoding.UTF8.GetBytes(m_key.PadRight(keyArray.Length)), keyArray, keyArray.Length);

		// The IV is built the same way but cut to 16 bytes, one AES block.
		Byte[] vectorArray = new Byte[16];
		Array.Copy(Encoding.UTF8.GetBytes(m_vector.PadRight(vectorArray.Length)), vectorArray, vectorArray.Length);

		byte[] cipherBytes = null;
		Rijndael rijndael = Rijndael.Create();


		try
		{

			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (CryptoStream cStream = new CryptoStream(memoryStream, rijndael.CreateEncryptor(keyArray, vectorArray), CryptoStreamMode.Write))
				{
					cStream.Write(byteSource, 0, byteSource.Length);
					// FlushFinalBlock writes the padded last block; reading memoryStream before it
					// would lose the tail of the ciphertext.
					cStream.FlushFinalBlock();
					cipherBytes = memoryStream.ToArray();
				}
			}

		}
		catch
		{
			cipherBytes = null;
		}
		return m_signal + Convert.ToBase64String(cipherBytes);
	}
	#endregion

	#region 解密函数
	/// <summary>
	/// 解密方法
	/// </summary>
	/// <param name="strSource">要解密的文字</param>
	/// <returns>返回解密后的字符</returns>
	public static string DecryptString(string strSource)
	{
		if (!strSource.StartsWith(m_signal))
		{
			// Input without the marker is treated as already plain text.
			return strSource;
		}
		strSource =	strSource.Remove(0, m_signal.Length);
		Byte[] cipherText = Convert.FromBase64String(strSource);


		Byte[] keyArray = new Byte[32];
		Array.Copy(Encoding.UTF8.GetBytes(m_key.PadRight(keyArray.Length)), keyArray, keyArray.Length);

		Byte[] vectorArray = new Byte[16];
		Array.Copy(Encoding.UTF8.GetBytes(m_vector.PadRight(vectorArray.Length)), vectorArray, vectorArray.Length);

		byte[] decrypted = null;

		try
		{

			Rijndael rijndael = Rijndael.Create();

			using (MemoryStream memoryStream = new MemoryStream(cipherText))
			{
				using (CryptoStream cStream = new CryptoStream(memoryStream, rijndael.CreateDecryptor(keyArray, vectorArray), CryptoStreamMode.Read))
				{
					using (MemoryStream tempMem = new MemoryStream())
					{
						byte[] tem = new byte[1024];
						int rCnt = 0;
						// The decryptor is drained in 1024-byte chunks because the plain length is
						// only known once the padding is removed.
						while ((rCnt = cStream.Read(tem, 0, tem.Length)) > 0)
						{
							tempMem.Write(tem, 0, rCnt);
						}
						decrypted = tempMem.ToArray();
					}
				}

				// Decompression follows decryption, mirroring EncryptString, which compressed
				// before encrypting.
				decrypted = ZLibDecompress(decrypted);
			}
		}
		catch
		{
			UnityEngine.Debug.LogError("配置解密出错");
		}



		return Encoding.UTF8.GetString(decrypted);
	}
	#endregion


}
