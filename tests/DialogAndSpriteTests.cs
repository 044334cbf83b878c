// DialogManager in the main menu, and a Sprite through Easy Save 2 with ES2_Sprite.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public class DialogAndSpriteTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "t9-ui-" + Guid.NewGuid().ToString("N"));

	public DialogAndSpriteTests()
	{
		EngineHost.Reset();
		EngineHost.SetPaths(dir, Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
	}

	public void Dispose()
	{
		EngineHost.Reset();
		try
		{
			Directory.Delete(dir, true);
		}
		catch (IOException)
		{
		}
	}

	[Fact]
	public void ShowOpensTheDialogSizedToItsTextAndAClickReportsTheButtonIndex()
	{
		Game.Setup(dir); // the main menu holds the dialogs
		DialogManager dm = DialogManager.Instance;

		int pressed = -1;
		dm.Show("Sell this item?\nFor 5 souls", DialogManager.DialogType.Decision, i => pressed = i);
		GameObject open = dm.DicisionDialog;
		Assert.True(open.activeSelf);
		Assert.False(dm.ConfirmDialog.activeSelf);
		var label = open.transform.GetChild(2).GetComponent<UILabel>();
		Assert.Equal("Sell this item?\nFor 5 souls", label.text);
		Assert.Equal((15 * label.fontSize, 2 * label.fontSize), (label.width, label.height)); // longest line x font size, lines x font size
		Game.Wait(0.3f);
		Assert.Equal(Vector3.one, open.transform.localScale); // its scale tween played

		Assert.True(Game.Click("Decision No"));
		Assert.Equal(4, pressed);
		Assert.False(open.activeSelf);

		dm.Show("Sold", DialogManager.DialogType.Confirm, i => pressed = i);
		Assert.True(dm.ConfirmDialog.activeSelf);
		Assert.False(dm.DicisionDialog.activeSelf);
		Assert.True(Game.Click("Confirm OK"));
		Assert.Equal(3, pressed);

		// A copy that never registered leaves the manager in place when it is destroyed.
		UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(dm.gameObject));
		Game.Wait(0.1f);
		Assert.Same(dm, DialogManager.Instance);
	}

	[Fact]
	public void SpriteSavedAndLoadedKeepsTextureRectPivotPixelsPerUnitAndName()
	{
		RuntimeHelpers.RunClassConstructor(typeof(ES2_Sprite).TypeHandle); // loads the assembly where Easy Save 2 finds the type
		var pixels = Enumerable.Range(0, 8).Select(i => new Color32((byte)(i * 30), 7, (byte)(255 - i), 255)).ToArray();
		var texture = new Texture2D(4, 2) { name = "atlas" };
		texture.SetPixels32(pixels);
		Sprite sprite = Sprite.Create(texture, new Rect(1, 0, 3, 2), new Vector2(0.25f, 1f), 50f);
		sprite.name = "hero icon";
		var settings = new ES2Settings("Sprites");

		ES2.Save(sprite, "Sprites?tag=icon", settings);
		var back = ES2.Load<Sprite>("Sprites?tag=icon", settings);

		Assert.Equal("hero icon", back.name);
		Assert.Equal(("atlas", 4, 2), (back.texture.name, back.texture.width, back.texture.height));
		Assert.Equal(pixels, back.texture.GetPixels32());
		Assert.Equal(new Rect(1, 0, 3, 2), back.rect);
		Assert.Equal(0.25f, back.pivot.x, 4);
		Assert.Equal(1f, back.pivot.y, 4);
		Assert.Equal(50f, back.pixelsPerUnit, 3);
	}
}
