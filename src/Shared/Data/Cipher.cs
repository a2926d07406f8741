using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Shared.Utils;

namespace Shared.Data
{
	/// <summary>
	/// Encrypts the secrets (password, PIN) kept in the app's settings: AES with a random IV per value, as base64, with a random key
	/// made for this installation and kept apart from the settings, in its own file in the app's folder.
	/// </summary>
	public static class Cipher
	{
		private static readonly string keyFileName = "settings.key";

		/// <summary>
		/// A value to encrypt or decrypt and where the result goes.
		/// </summary>
		public class Transformation
		{
			/// <summary>
			/// Creates a transformation of <paramref name="value"/> whose result is passed to <paramref name="setter"/>.
			/// </summary>
			public Transformation(string value, Action<Optional<string>> setter)
			{
				Value = value;
				Setter = setter;
			}

			/// <summary>
			/// Gets the value to transform.
			/// </summary>
			public string Value { get; }

			/// <summary>
			/// Gets the function receiving the result (not set if the value is null or can't be decrypted).
			/// </summary>
			public Action<Optional<string>> Setter { get; }
		}

		/// <summary>
		/// Encrypts the value of each transformation and passes the result to its setter.
		/// </summary>
		public static void Encrypt(IEnumerable<Transformation> transformations)
		{
			foreach (var transformation in transformations)
			{
				transformation.Setter(Encrypt(transformation.Value));
			}
		}

		/// <summary>
		/// Decrypts the value of each transformation and passes the result to its setter.
		/// </summary>
		public static void Decrypt(Transformation[] transformations)
		{
			foreach (var transformation in transformations)
			{
				transformation.Setter(Decrypt(transformation.Value));
			}
		}

		/// <summary>
		/// Gets the key of this installation, made on first use.
		/// </summary>
		private static byte[] Key()
		{
			var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), keyFileName);
			if (File.Exists(path))
			{
				return File.ReadAllBytes(path);
			}

			var key = new byte[32];
			using (var random = RandomNumberGenerator.Create())
			{
				random.GetBytes(key);
			}
			FileUtils.TryOverride(path, target => target.Write(key, 0, key.Length));
			return key;
		}

		private static Optional<string> Encrypt(string value)
		{
			if (value == null)
			{
				return new Optional<string>();
			}

			using (var aes = Aes.Create())
			{
				aes.Key = Key();
				aes.GenerateIV();
				var plain = Encoding.UTF8.GetBytes(value);
				var encrypted = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
				var result = new byte[aes.IV.Length + encrypted.Length];
				aes.IV.CopyTo(result, 0);
				encrypted.CopyTo(result, aes.IV.Length);
				return Convert.ToBase64String(result);
			}
		}

		private static Optional<string> Decrypt(string value)
		{
			try
			{
				var data = value == null ? null : Convert.FromBase64String(value);
				if (data == null || data.Length < 32 || data.Length % 16 != 0)
				{
					return new Optional<string>();
				}

				using (var aes = Aes.Create())
				{
					aes.Key = Key();
					var iv = new byte[16];
					Array.Copy(data, iv, iv.Length);
					aes.IV = iv;
					return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16));
				}
			}
			catch (FormatException)
			{
				return new Optional<string>();
			}
			catch (CryptographicException)
			{
				return new Optional<string>();
			}
		}
	}
}
