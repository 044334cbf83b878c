using UnityEngine;
using System.ComponentModel;

/// <summary>
/// Easy Save 2 type handler that stores a Sprite as its texture, rect, pivot, pixels per unit and
/// name.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class ES2_Sprite : ES2Type 
{
	public ES2_Sprite() : base(typeof(Sprite)){key = 31;} // You can change this to a different key (byte) if you want.
	
	// Implement this function to Write your type to ES2Writer.
	public override void Write(object data, ES2Writer writer) 
	{
		Sprite S = (Sprite)data;
		writer.Write<Texture2D>(S.texture);
		writer.Write<Rect>(S.rect);
		// Pivot as a 0..1 fraction of the sprite: a bounds center of 0 gives 0.5, and a center at
		// -extents gives 1.
		float pivot_x = (-S.bounds.center.x/S.bounds.extents.x)/2f + 0.5f ;
		float pivot_y = (-S.bounds.center.y/S.bounds.extents.y)/2f+ 0.5f ;
		writer.Write<Vector2>(new Vector2(pivot_x,pivot_y));
		// A rect 64 pixels wide over 0.64 world units gives 100 pixels per unit.
		writer.Write<float>( S.textureRect.width/ S.bounds.size.x);// the sanpping to pixel  per unit;
		writer.Write<string>(S.name);
	}

	// Implement this function to Read your type from ES2Reader.
	public override object Read(ES2Reader reader) 
	{
		// Arguments are evaluated left to right, so the read order matches the write order above.
		// Changing either side breaks saved data.
		Sprite S = Sprite.Create( reader.Read<Texture2D>(), reader.Read<Rect>(),reader.Read<Vector2>(),reader.Read<float>());
		S.name = reader.Read<string>();return S;
	}
}
