// Stand-in for the JSONObject JSON class: a JSON value that parses, is built field by field and prints compact JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public float n;
	public string str;
	public bool b;
	public List<JSONObject> list;
	public List<string> keys;

	public int Count { get { return list == null ? 0 : list.Count; } }

	public JSONObject()
	{
	}
	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.ARRAY || t == Type.OBJECT)
		{
			list = new List<JSONObject>();
		}
		if (t == Type.OBJECT)
		{
			keys = new List<string>();
		}
	}
	public JSONObject(float f)
	{
		type = Type.NUMBER;
		n = f;
	}
	public JSONObject(bool v)
	{
		type = Type.BOOL;
		b = v;
	}
	/// <summary>
	/// Malformed text throws FormatException in this stub, unlike the JSONObject library, which
	/// logs a warning instead of throwing.
	/// </summary>
	public JSONObject(string json)
	{
		int p = 0;
		JSONObject v = Parse(json ?? "", ref p);
		SkipWs(json ?? "", ref p);
		if (p < (json ?? "").Length)
		{
			throw new FormatException("JSON: trailing text at " + p);
		}
		type = v.type;
		n = v.n;
		str = v.str;
		b = v.b;
		list = v.list;
		keys = v.keys;
	}

	public static JSONObject CreateStringObject(string s)
	{
		return new JSONObject { type = Type.STRING, str = s };
	}
	static JSONObject Of(JSONObject v)
	{
		return v ?? new JSONObject();
	}

	public JSONObject this[int index]
	{
		get { return list[index]; }
		set { list[index] = Of(value); }
	}
	public JSONObject this[string name]
	{
		get
		{
			int i = IndexOf(name);
			return i < 0 ? null : list[i];
		}
		set { SetField(name, value); }
	}

	int IndexOf(string name)
	{
		return type == Type.OBJECT ? keys.IndexOf(name) : -1;
	}
	public bool HasField(string name)
	{
		return IndexOf(name) >= 0;
	}

	public void Add(JSONObject v)
	{
		if (type != Type.ARRAY && type != Type.OBJECT)
		{
			type = Type.ARRAY;
			list = new List<JSONObject>();
		}
		if (type == Type.OBJECT)
		{
			keys.Add(list.Count.ToString());
		}
		list.Add(Of(v));
	}
	public void Add(float v)
	{
		Add(new JSONObject(v));
	}
	public void Add(string v)
	{
		Add(CreateStringObject(v));
	}

	// Adds the pair at the end (an array turns into an object keyed by index); a repeated name is appended too.
	public void AddField(string name, JSONObject v)
	{
		if (type != Type.OBJECT)
		{
			keys = new List<string>();
			if (type == Type.ARRAY)
			{
				for (int i = 0; i < list.Count; i++)
				{
					keys.Add(i.ToString());
				}
			}
			else
			{
				list = new List<JSONObject>();
			}
			type = Type.OBJECT;
		}
		keys.Add(name);
		list.Add(Of(v));
	}
	public void AddField(string name, float v)
	{
		AddField(name, new JSONObject(v));
	}
	public void AddField(string name, bool v)
	{
		AddField(name, new JSONObject(v));
	}
	public void AddField(string name, string v)
	{
		AddField(name, CreateStringObject(v));
	}

	public void SetField(string name, JSONObject v)
	{
		int i = IndexOf(name);
		if (i >= 0)
		{
			list[i] = Of(v);
		}
		else
		{
			AddField(name, v);
		}
	}
	public void SetField(string name, float v)
	{
		SetField(name, new JSONObject(v));
	}

	public void Clear()
	{
		if (list != null)
		{
			list.Clear();
		}
		if (keys != null)
		{
			keys.Clear();
		}
	}

	public override string ToString()
	{
		var sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	void Print(StringBuilder sb)
	{
		switch (type)
		{
			case Type.NULL:
				sb.Append("null");
				break;
			case Type.BOOL:
				sb.Append(b ? "true" : "false");
				break;
			case Type.NUMBER:
				if (float.IsNaN(n) || float.IsInfinity(n))
				{
					sb.Append("null");
				}
				else if (n == Math.Floor(n) && Math.Abs(n) < 1e15)
				{
					sb.Append(((long)n).ToString(CultureInfo.InvariantCulture));
				}
				else
				{
					sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
				}
				break;
			case Type.STRING:
				Quote(sb, str);
				break;
			case Type.ARRAY:
				sb.Append('[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
					{
						sb.Append(',');
					}
					list[i].Print(sb);
				}
				sb.Append(']');
				break;
			case Type.OBJECT:
				sb.Append('{');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
					{
						sb.Append(',');
					}
					Quote(sb, keys[i]);
					sb.Append(':');
					list[i].Print(sb);
				}
				sb.Append('}');
				break;
		}
	}

	static void Quote(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s ?? "")
		{
			switch (c)
			{
				case '"':
					sb.Append("\\\"");
					break;
				case '\\':
					sb.Append("\\\\");
					break;
				case '\n':
					sb.Append("\\n");
					break;
				case '\r':
					sb.Append("\\r");
					break;
				case '\t':
					sb.Append("\\t");
					break;
				default:
					if (c < ' ')
					{
						sb.Append("\\u").Append(((int)c).ToString("x4"));
					}
					else
					{
						sb.Append(c);
					}
					break;
			}
		}
		sb.Append('"');
	}

	static void SkipWs(string s, ref int p)
	{
		while (p < s.Length && char.IsWhiteSpace(s[p]))
		{
			p++;
		}
	}

	static JSONObject Parse(string s, ref int p)
	{
		SkipWs(s, ref p);
		if (p >= s.Length)
		{
			throw new FormatException("JSON: unexpected end");
		}
		char c = s[p];
		if (c == '{')
		{
			var o = new JSONObject(Type.OBJECT);
			p++;
			SkipWs(s, ref p);
			if (p < s.Length && s[p] == '}')
			{
				p++;
				return o;
			}
			while (true)
			{
				SkipWs(s, ref p);
				string k = ParseString(s, ref p);
				SkipWs(s, ref p);
				Expect(s, ref p, ':');
				o.AddField(k, Parse(s, ref p));
				SkipWs(s, ref p);
				if (p < s.Length && s[p] == ',')
				{
					p++;
					continue;
				}
				Expect(s, ref p, '}');
				return o;
			}
		}
		if (c == '[')
		{
			var a = new JSONObject(Type.ARRAY);
			p++;
			SkipWs(s, ref p);
			if (p < s.Length && s[p] == ']')
			{
				p++;
				return a;
			}
			while (true)
			{
				a.list.Add(Parse(s, ref p));
				SkipWs(s, ref p);
				if (p < s.Length && s[p] == ',')
				{
					p++;
					continue;
				}
				Expect(s, ref p, ']');
				return a;
			}
		}
		if (c == '"')
		{
			return CreateStringObject(ParseString(s, ref p));
		}
		if (Word(s, ref p, "true"))
		{
			return new JSONObject(true);
		}
		if (Word(s, ref p, "false"))
		{
			return new JSONObject(false);
		}
		if (Word(s, ref p, "null"))
		{
			return new JSONObject();
		}
		int start = p;
		while (p < s.Length && "+-0123456789.eE".IndexOf(s[p]) >= 0)
		{
			p++;
		}
		if (p == start)
		{
			throw new FormatException("JSON: unexpected '" + c + "' at " + p);
		}
		return new JSONObject(float.Parse(s.Substring(start, p - start), NumberStyles.Float, CultureInfo.InvariantCulture));
	}

	static bool Word(string s, ref int p, string w)
	{
		if (string.CompareOrdinal(s, p, w, 0, w.Length) != 0)
		{
			return false;
		}
		p += w.Length;
		return true;
	}

	static void Expect(string s, ref int p, char c)
	{
		if (p >= s.Length || s[p] != c)
		{
			throw new FormatException("JSON: expected '" + c + "' at " + p);
		}
		p++;
	}

	static string ParseString(string s, ref int p)
	{
		Expect(s, ref p, '"');
		var sb = new StringBuilder();
		while (true)
		{
			if (p >= s.Length)
			{
				throw new FormatException("JSON: unterminated string");
			}
			char c = s[p++];
			if (c == '"')
			{
				return sb.ToString();
			}
			if (c != '\\')
			{
				sb.Append(c);
				continue;
			}
			char e = s[p++];
			switch (e)
			{
				case 'n':
					sb.Append('\n');
					break;
				case 'r':
					sb.Append('\r');
					break;
				case 't':
					sb.Append('\t');
					break;
				case 'b':
					sb.Append('\b');
					break;
				case 'f':
					sb.Append('\f');
					break;
				case 'u':
					sb.Append((char)Convert.ToInt32(s.Substring(p, 4), 16));
					p += 4;
					break;
				default:
					sb.Append(e);
					break;
			}
		}
	}
}
