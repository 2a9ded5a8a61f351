// Stand-in for NGUI's UIButton and UIPlaySound: the OnClick message runs the button's delegates and plays its sound.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public Color defaultColor = Color.white;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);

    [SerializeField] private string _normalSprite;
    [SerializeField] private Sprite _normalSprite2D;

    public string normalSprite
    {
        get { return _normalSprite; }
        set
        {
            _normalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite) sprite.spriteName = value;
        }
    }

    public Sprite normalSprite2D
    {
        get { return _normalSprite2D; }
        set
        {
            _normalSprite2D = value;
            UI2DSprite sprite = GetComponent<UI2DSprite>();
            if (sprite) sprite.sprite2D = value;
        }
    }

    /// <summary>
    /// Unlike NGUI, which sets UIButton.current while the delegates run, this stub has no current
    /// button to set.
    /// </summary>
    void OnClick()
    {
        if (enabled) EventDelegate.Execute(onClick);
    }
}

public class UIPlaySound : MonoBehaviour
{
    public enum Trigger { OnClick, Custom }

    public AudioClip audioClip;
    public Trigger trigger = Trigger.OnClick;
    public float volume = 1f;

    void OnClick()
    {
        if (trigger != Trigger.OnClick || !enabled || !audioClip) return;
        AudioSource source = GetComponent<AudioSource>();
        if (!source) source = gameObject.AddComponent<AudioSource>();
        source.PlayOneShot(audioClip, volume);
    }
}
