// Stand-in for 2D Toolkit (tk2d): text mesh that keeps its text, colours, scale and anchor, and estimates its size.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Text shown by a tk2d font. Nothing is drawn; the size estimates use a fixed width per character
/// (characterWidth) and a fixed line height (lineHeight), in local units before scale.
/// </summary>
public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] TextAnchor _anchor = TextAnchor.LowerLeft;
	[SerializeField] int _maxChars = 16;
	[SerializeField] int _wordWrapWidth;

	/// <summary>Stand-in font metrics used by the size estimates.</summary>
	public float characterWidth = 16f;
	public float lineHeight = 32f;

	/// <summary>Times the (absent) mesh was committed.</summary>
	public int CommitCount { get; private set; }

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}

	public Color color { get { return _color; } set { _color = value; } }

	public Vector3 scale { get { return _scale; } set { _scale = value; } }

	public TextAnchor anchor { get { return _anchor; } set { _anchor = value; } }

	/// <summary>Most characters the mesh shows; longer text is cut (see FormattedText).</summary>
	public int maxChars { get { return _maxChars; } set { _maxChars = Mathf.Max(0, value); } }

	/// <summary>Line width (local units) past which words wrap; 0 turns wrapping off.</summary>
	public int wordWrapWidth { get { return _wordWrapWidth; } set { _wordWrapWidth = value; } }

	/// <summary>What the mesh shows: styling codes removed, wrapped, cut to maxChars.</summary>
	public string FormattedText
	{
		get
		{
			string shown = string.Join("\n", Layout(_text));
			return shown.Length > _maxChars ? shown.Substring(0, _maxChars) : shown;
		}
	}

	public void Commit() { CommitCount++; }

	/// <summary>Width and height of the text in local units after scale.</summary>
	Vector2 GetMeshDimensionsForString(string str)
	{
		List<string> lines = Layout(str ?? "");
		int longest = 0;
		foreach (string line in lines) { longest = Mathf.Max(longest, line.Length); }
		return new Vector2(longest * characterWidth * Mathf.Abs(_scale.x), lines.Count * lineHeight * Mathf.Abs(_scale.y));
	}

	/// <summary>Local bounds the string would have, placed around the origin by the anchor.</summary>
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		Vector2 size = GetMeshDimensionsForString(str);
		int a = (int)_anchor;                // Upper*, Middle*, Lower* rows; *Left, *Center, *Right columns
		float cx = (0.5f - (a % 3) * 0.5f) * size.x;
		float cy = ((a / 3) * 0.5f - 0.5f) * size.y;
		return new Bounds(new Vector3(cx, cy, 0f), new Vector3(size.x, size.y, 0f));
	}

	/// <summary>Splits the text into displayed lines: inline styling codes removed and words wrapped at wordWrapWidth.</summary>
	List<string> Layout(string str)
	{
		str = StripStyling(str);
		var lines = new List<string>();
		foreach (string raw in str.Split('\n'))
		{
			if (_wordWrapWidth <= 0 || characterWidth <= 0f) { lines.Add(raw); continue; }
			int perLine = Mathf.Max(1, Mathf.FloorToInt(_wordWrapWidth / characterWidth));
			var line = new StringBuilder();
			foreach (string word in raw.Split(' '))
			{
				string w = word;
				if (line.Length > 0 && line.Length + 1 + w.Length > perLine) { lines.Add(line.ToString()); line.Clear(); }
				while (w.Length > perLine) { lines.Add(w.Substring(0, perLine)); w = w.Substring(perLine); }
				if (line.Length > 0) { line.Append(' '); }
				line.Append(w);
			}
			lines.Add(line.ToString());
		}
		return lines;
	}

	/// <summary>Removes tk2d styling codes: ^cRGBA, ^CRRGGBBAA, ^gRGBARGBA, ^GRRGGBBAARRGGBBAA; ^^ is a caret.</summary>
	static string StripStyling(string str)
	{
		var sb = new StringBuilder(str.Length);
		for (int i = 0; i < str.Length; i++)
		{
			if (str[i] == '^' && i + 1 < str.Length)
			{
				char code = str[i + 1];
				int skip = code == 'c' ? 4 : code == 'C' ? 8 : code == 'g' ? 8 : code == 'G' ? 16 : -1;
				if (code == '^') { sb.Append('^'); i++; continue; }
				if (skip > 0) { i += 1 + skip; continue; }
			}
			sb.Append(str[i]);
		}
		return sb.ToString();
	}
}
