// Stand-in for the Language localization class: texts from the sheet Resources "Localization", JSON {"SHEET":{"KEY":"text"}}.
using UnityEngine;

public static class Language
{
	public const string ResourcePath = "Localization";
	static TextAsset source;
	static JSONObject sheets;

	public static string Get(string key, string sheet)
	{
		TextAsset asset = Resources.Load(ResourcePath) as TextAsset;
		if (asset == null)
		{
			return string.Empty;
		}
		if (asset != source)
		{
			source = asset;
			sheets = new JSONObject(asset.text);
		}
		JSONObject s = key == null || sheet == null ? null : sheets[sheet];
		JSONObject v = s == null ? null : s[key];
		return v == null || v.type != JSONObject.Type.STRING ? string.Empty : v.str;
	}
}
