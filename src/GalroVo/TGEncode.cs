/*
 * Turns a string into Base64 by XOR-ing each UTF-8 byte with a repeating key byte and with the
 * previous output byte, and Decode reverses this. Decode only recovers the text when it uses the
 * same key as Encode.
 */
using System;

namespace GalroVo
{
	public class TGEncode
	{
		public TGEncode()
		{
		}
		
		public static string Encode(string param)
		{
			string key = "ENCRYPTION_KEY_PLACEHOLDER";
			// 문자열 -> 바이트 배열 변환
			byte[] srcBytes = System.Text.Encoding.UTF8.GetBytes(param);
			// 키 -> 바이트 배열 변환
			byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(key);
			byte preKey = 0;
			byte cipher = 0;
			int keyLen = keyBytes.Length;
			byte[] output = new byte[srcBytes.Length];
			
			for (int i = 0; i < srcBytes.Length; i++)
			{
				// Output byte i is source[i] XOR key[i mod key length] XOR the previous output
				// byte, which is 0 for the first byte, so each byte depends on all earlier ones.
				cipher = (byte)(((int)srcBytes[i] ^ (int)(keyBytes[i%keyLen])) ^ preKey);
				preKey = cipher;
				output[i] = cipher;
			}
			
			// 바이트 배열 ->base64 변환
			return System.Convert.ToBase64String(output);
		}
		
		public static string Decode(string param)
		{
			string key = "ENCRYPTION_KEY_PLACEHOLDER";
			// base64(문자열) -> 바이트 배열 변환
			byte[] srcBytes = System.Convert.FromBase64String(param);
			// 키 -> 바이트 배열 변환
			byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(key);
			byte preKey = 0;
			byte plain = 0;
			int keyLen = keyBytes.Length;
			byte[] output = new byte[srcBytes.Length];
			
			for (int i = 0; i < srcBytes.Length; i++)
			{
				plain = (byte)(((int)srcBytes[i] ^ keyBytes[i%keyLen]) ^ preKey);
				// The chain uses the incoming cipher byte, matching the output byte the encoder
				// chained on. Example: 0x51 with key 0x10 and chain 0 gives back 0x41.
				preKey = srcBytes[i];
				output[i] = plain;
			}
			
			// 바이트 배열 ->문자열 변환
			return System.Text.Encoding.UTF8.GetString(output);
		}
	}
}
