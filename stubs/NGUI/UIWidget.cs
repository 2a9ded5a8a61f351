// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite, UI2DSprite): what they show, kept as plain state.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int height = 100;

    public Transform cachedTransform { get { return transform; } }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
}
