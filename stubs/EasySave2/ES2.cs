// Stand-in for Easy Save 2 (ES2, ES2Settings, ES2Type, ES2Writer, ES2Reader): "file?tag=key" values, one file per name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class ES2Settings
{
	/// <summary>
	/// Only File exists in this stub, while Easy Save 2 also offers other save locations, such as
	/// PlayerPrefs.
	/// </summary>
	public enum SaveLocation { File }
	public enum OptimizeMode { Fast, LowMemory }
	public enum EncryptionType { AES128, Obfuscate }

	public string filename;
	public SaveLocation saveLocation = SaveLocation.File;
	public OptimizeMode optimizeMode = OptimizeMode.Fast;
	public bool encrypt;
	public EncryptionType encryptionType = EncryptionType.AES128;
	public string encryptionPassword = "";

	public ES2Settings(string filename)
	{
		this.filename = filename;
	}
}

// Writes and reads one custom type; ES2 finds every subclass in the loaded assemblies by reflection.
public abstract class ES2Type
{
	public Type type;
	public byte key;
	protected ES2Type(Type type)
	{
		this.type = type;
	}
	public abstract void Write(object data, ES2Writer writer);
	public abstract object Read(ES2Reader reader);

	static Dictionary<Type, ES2Type> registry = new Dictionary<Type, ES2Type>();
	static int scannedAssemblies;

	internal static ES2Type For(Type t)
	{
		ES2Type es2;
		if (registry.TryGetValue(t, out es2))
		{
			return es2;
		}
		var assemblies = AppDomain.CurrentDomain.GetAssemblies();
		if (assemblies.Length != scannedAssemblies)
		{
			scannedAssemblies = assemblies.Length;
			foreach (var a in assemblies)
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (System.Reflection.ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (var c in types)
				{
					if (c != null && !c.IsAbstract && typeof(ES2Type).IsAssignableFrom(c) && c.GetConstructor(Type.EmptyTypes) != null)
					{
						var inst = (ES2Type)Activator.CreateInstance(c);
						registry[inst.type] = inst;
					}
				}
			}
		}
		if (registry.TryGetValue(t, out es2))
		{
			return es2;
		}
		throw new NotSupportedException("ES2: no ES2Type for " + t);
	}
}

public class ES2Writer
{
	readonly BinaryWriter w;
	internal ES2Writer(BinaryWriter w)
	{
		this.w = w;
	}

	public void Write<T>(T data)
	{
		WriteObject(data, typeof(T));
	}

	void WriteObject(object o, Type t)
	{
		if (t == typeof(int))
		{
			w.Write((int)o);
		}
		else if (t == typeof(float))
		{
			w.Write((float)o);
		}
		else if (t == typeof(bool))
		{
			w.Write((bool)o);
		}
		else if (t == typeof(long))
		{
			w.Write((long)o);
		}
		else if (t == typeof(string))
		{
			w.Write(o != null);
			if (o != null)
			{
				w.Write((string)o);
			}
		}
		else if (t == typeof(Vector2))
		{
			var v = (Vector2)o;
			w.Write(v.x);
			w.Write(v.y);
		}
		else if (t == typeof(Rect))
		{
			var r = (Rect)o;
			w.Write(r.x);
			w.Write(r.y);
			w.Write(r.width);
			w.Write(r.height);
		}
		else if (t == typeof(Texture2D))
		{
			var tex = (Texture2D)o;
			w.Write(tex != null);
			if (tex == null)
			{
				return;
			}
			w.Write(tex.name ?? "");
			w.Write(tex.width);
			w.Write(tex.height);
			foreach (var c in tex.GetPixels32())
			{
				w.Write(c.r);
				w.Write(c.g);
				w.Write(c.b);
				w.Write(c.a);
			}
		}
		else
		{
			w.Write(o != null);
			if (o != null)
			{
				ES2Type.For(t).Write(o, this);
			}
		}
	}
}

public class ES2Reader
{
	readonly BinaryReader r;
	internal ES2Reader(BinaryReader r)
	{
		this.r = r;
	}

	public T Read<T>()
	{
		return (T)ReadObject(typeof(T));
	}

	object ReadObject(Type t)
	{
		if (t == typeof(int))
		{
			return r.ReadInt32();
		}
		if (t == typeof(float))
		{
			return r.ReadSingle();
		}
		if (t == typeof(bool))
		{
			return r.ReadBoolean();
		}
		if (t == typeof(long))
		{
			return r.ReadInt64();
		}
		if (t == typeof(string))
		{
			return r.ReadBoolean() ? r.ReadString() : null;
		}
		if (t == typeof(Vector2))
		{
			return new Vector2(r.ReadSingle(), r.ReadSingle());
		}
		if (t == typeof(Rect))
		{
			return new Rect(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		}
		if (t == typeof(Texture2D))
		{
			if (!r.ReadBoolean())
			{
				return null;
			}
			string name = r.ReadString();
			var tex = new Texture2D(r.ReadInt32(), r.ReadInt32());
			tex.name = name;
			var pixels = new Color32[tex.width * tex.height];
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = new Color32(r.ReadByte(), r.ReadByte(), r.ReadByte(), r.ReadByte());
			}
			tex.SetPixels32(pixels);
			return tex;
		}
		return r.ReadBoolean() ? ES2Type.For(t).Read(this) : null;
	}
}

public static class ES2
{
	const int SaltSize = 16;
	const int Iterations = 10000;

	public static void Save<T>(T data, string identifier, ES2Settings settings)
	{
		string file;
		string tag;
		Parse(identifier, settings, out file, out tag);
		var ms = new MemoryStream();
		using (var bw = new BinaryWriter(ms, Encoding.UTF8, true))
		{
			new ES2Writer(bw).Write(data);
		}
		byte[] value = ms.ToArray();
		if (settings.encrypt)
		{
			value = Encrypt(value, settings.encryptionPassword);
		}
		var tags = ReadFile(file);
		tags[tag] = value;
		WriteFile(file, tags);
	}

	public static T Load<T>(string identifier, ES2Settings settings)
	{
		string file;
		string tag;
		Parse(identifier, settings, out file, out tag);
		byte[] value;
		if (!ReadFile(file).TryGetValue(tag, out value))
		{
			throw new KeyNotFoundException("ES2: no tag '" + tag + "' in " + file);
		}
		if (settings.encrypt)
		{
			value = Decrypt(value, settings.encryptionPassword);
		}
		using (var br = new BinaryReader(new MemoryStream(value), Encoding.UTF8))
		{
			return new ES2Reader(br).Read<T>();
		}
	}

	public static bool Exists(string identifier, ES2Settings settings)
	{
		string file;
		string tag;
		Parse(identifier, settings, out file, out tag);
		return ReadFile(file).ContainsKey(tag);
	}

	// "EncryptedData?tag=mp" -> file "EncryptedData", tag "mp"; an empty file part takes the settings' file name.
	static void Parse(string identifier, ES2Settings settings, out string file, out string tag)
	{
		int q = identifier.IndexOf('?');
		file = q < 0 ? identifier : identifier.Substring(0, q);
		tag = "";
		if (q >= 0)
		{
			foreach (var part in identifier.Substring(q + 1).Split('&'))
			{
				if (part.StartsWith("tag="))
				{
					tag = part.Substring(4);
				}
			}
		}
		if (file.Length == 0)
		{
			file = settings.filename;
		}
	}

	public static string FilePath(string file)
	{
		return Path.Combine(Application.persistentDataPath, file);
	}

	// File layout: int count, then per tag: string tag, int length, value bytes.
	static Dictionary<string, byte[]> ReadFile(string file)
	{
		// The file layout read and written here is this stub's own, so a file saved by Easy Save 2
		// itself can't be read by this stub, nor one saved by this stub by Easy Save 2.
		var tags = new Dictionary<string, byte[]>();
		byte[] bytes;
		if (!File.Exists(FilePath(file)))
		{
			return tags;
		}
		bytes = File.ReadAllBytes(FilePath(file));
		using (var br = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8))
		{
			for (int i = br.ReadInt32(); i > 0; i--)
			{
				string tag = br.ReadString();
				tags[tag] = br.ReadBytes(br.ReadInt32());
			}
		}
		return tags;
	}

	static void WriteFile(string file, Dictionary<string, byte[]> tags)
	{
		var ms = new MemoryStream();
		using (var bw = new BinaryWriter(ms, Encoding.UTF8, true))
		{
			bw.Write(tags.Count);
			foreach (var kv in tags)
			{
				bw.Write(kv.Key);
				bw.Write(kv.Value.Length);
				bw.Write(kv.Value);
			}
		}
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath(file))));
		File.WriteAllBytes(FilePath(file), ms.ToArray());
	}

	// AES-128-CBC with a PBKDF2 (SHA-256) key from the password; the stored value is salt + IV + ciphertext.
	static byte[] Encrypt(byte[] plain, string password)
	{
		byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
		using (var aes = Aes.Create())
		{
			aes.Key = Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, Iterations, HashAlgorithmName.SHA256, 16);
			aes.GenerateIV();
			byte[] cipher = aes.EncryptCbc(plain, aes.IV);
			var result = new byte[SaltSize + 16 + cipher.Length];
			salt.CopyTo(result, 0);
			aes.IV.CopyTo(result, SaltSize);
			cipher.CopyTo(result, SaltSize + 16);
			return result;
		}
	}

	static byte[] Decrypt(byte[] stored, string password)
	{
		using (var aes = Aes.Create())
		{
			aes.Key = Rfc2898DeriveBytes.Pbkdf2(password ?? "", stored.AsSpan(0, SaltSize), Iterations, HashAlgorithmName.SHA256, 16);
			return aes.DecryptCbc(stored.AsSpan(SaltSize + 16), stored.AsSpan(SaltSize, 16));
		}
	}
}
