// Stand-in for the NGUI UI kit: the widgets the game sets (labels, sprites, textures, anchors). Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally }

	public Flip flip = Flip.Nothing;
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName = "";
}

public class UITexture : UIBasicSprite
{
	public Texture2D mainTexture;
}

public class UIAtlas : MonoBehaviour
{
}

/// <summary>Keeps a widget at an offset relative to the screen; the offset is what the game moves.</summary>
public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset;
}
