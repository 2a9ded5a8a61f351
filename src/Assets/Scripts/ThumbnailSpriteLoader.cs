/*
 * Loads every sprite under each named Resources path into one flat array, one path per frame in a
 * coroutine, and looks sprites up by name.
 */
using System.Collections;
using UnityEngine;

public class ThumbnailSpriteLoader : MonoBehaviour
{
	private Sprite[] LoadedSprites;

    public string[] TextureNames;
    public int SpriteCount;

    public void Load()
    {
		StartCoroutine(LowHicupLoading());
    }

	IEnumerator LowHicupLoading()
	{
		// SpriteCount must be at least the total number of sprites across all paths, or CopyTo
		// throws ArgumentException; any extra slots stay null.
		LoadedSprites = new Sprite[SpriteCount];
		int cursor = 0;
		for (int i = 0; i < TextureNames.Length; i++) {
			string textureName = TextureNames[i];
			Sprite[] sprites = Resources.LoadAll<Sprite>(textureName);
			sprites.CopyTo (LoadedSprites, cursor);
			cursor += sprites.Length;
			yield return new WaitForEndOfFrame ();
		}
	}

    void OnDestroy()
    {
    }

	/// <summary>
	/// Call only after loading completes: LoadedSprites is null before Load, and slots not yet
	/// filled are null, so reading sprite.name would throw.
	/// </summary>
	public Sprite GetThumbnailOf(string thumbName)
    {
		for (int i = 0; i < LoadedSprites.Length; i++)
        {
			Sprite sprite = LoadedSprites[i];
			if (sprite.name == thumbName)
            {
                return sprite;
            }
        }

        return null;
    }

}
