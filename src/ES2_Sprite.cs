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
		Sprite sprite = (Sprite)data;
		writer.Write<Texture2D>(sprite.texture);
		writer.Write<Rect>(sprite.rect);
		// Pivot as a 0..1 fraction of the sprite: a bounds center of 0 gives 0.5, and a center at
		// -extents gives 1.
		float pivot_x = (-sprite.bounds.center.x/sprite.bounds.extents.x)/2f + 0.5f ;
		float pivot_y = (-sprite.bounds.center.y/sprite.bounds.extents.y)/2f+ 0.5f ;
		writer.Write<Vector2>(new Vector2(pivot_x,pivot_y));
		// A rect 64 pixels wide over 0.64 world units gives 100 pixels per unit.
		writer.Write<float>( sprite.textureRect.width/ sprite.bounds.size.x);// the sanpping to pixel  per unit;
		writer.Write<string>(sprite.name);
	}

	// Implement this function to Read your type from ES2Reader.
	public override object Read(ES2Reader reader) 
	{
		// Arguments are evaluated left to right, so the read order matches the write order above.
		// Changing either side breaks saved data.
		Sprite sprite = Sprite.Create( reader.Read<Texture2D>(), reader.Read<Rect>(),reader.Read<Vector2>(),reader.Read<float>());
		sprite.name = reader.Read<string>();return sprite;
	}
}
