/*
 * Keeps sprite tables that persist across scenes and are filled in the Inspector, and finds the
 * index of a sprite or sprite group by name. Item types are routed to either a flat sprite array
 * or a group array, and the equipped lookups pass the saved equipped item id in as that name.
 * Every lookup returns -1 for an empty name, an unmatched name or an unmapped type.
 */
using UnityEngine;
using IXTEVIO.Models;

/// <summary>
/// Serializable so that arrays of named sprite sets can be filled in the Inspector.
/// </summary>
[System.Serializable]
public class SpriteGroup
{
	public string Name;
	public Sprite[] sprites;
}

public class SpriteManager : MonoBehaviour {
	/// <summary>
	/// Only GetInstance assigns this, from a scene search on first use.
	/// </summary>
	private static SpriteManager _instance;

	public SpriteGroup[] PreloadedHairSpriteGroups;
	public SpriteGroup[] PreloadedTopSpriteGroups;
	public SpriteGroup[] PreloadedGloveSpriteGroups;
	public SpriteGroup[] PreloadedBottomSpriteGroups;
	public SpriteGroup[] PreloadedSockSpriteGroups;
	public SpriteGroup[] PreloadedShoesSpriteGroups;
	public SpriteGroup[] PreloadedEyesSpriteGroups;
	public SpriteGroup[] PreloadedMouthSpriteGroups;

	public Sprite[] PreloadedHatSprites;
	public Sprite[] PreloadedGlassesSprite;
	public Sprite[] PreloadedHeadSprites;
	public Sprite[] PreloadedEyebrowSprites;
	public Sprite[] PreloadedNoseSprites;
	public Sprite[] PreloadedMaskSprites;

	public static SpriteManager GetInstance()
	{
		// Unity's object truth test also treats a destroyed instance as missing, so the scene is
		// searched again.
		if (!_instance)
		{
			_instance = GameObject.FindObjectOfType<SpriteManager>();
		}
		return _instance;
	}

	void Awake()
	{
		// Keeps the tables across scene loads so the cached instance stays valid.
		GameObject.DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Linear search returning the first sprite whose name matches, so duplicate names resolve to
	/// the lowest index.
	/// </summary>
	public int GetSpriteIndexByName(Sprite[] target, string spriteName)
	{
		if (string.IsNullOrEmpty(spriteName))
		{
			return -1;
		}

		for (int i = 0; i < target.Length; i++)
		{
			Sprite sprite = target[i];
			if (sprite.name == spriteName)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Same first-match search as above, over group names.
	/// </summary>
	public int GetGroupSpriteIndexByName(SpriteGroup[] target, string groupName)
	{
		if (string.IsNullOrEmpty(groupName))
		{
			return -1;
		}

		for (int i = 0; i < target.Length; i++)
		{
			SpriteGroup grp = target[i];
			if (grp.Name == groupName)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Handles flat-sprite item types only; grouped types such as Hair fall to the default and give
	/// -1.
	/// </summary>
	public int GetSpriteIndexByName(ItemTypes type, string spriteName)
	{
		switch (type)
		{
		case ItemTypes.Hat:
			return GetSpriteIndexByName(PreloadedHatSprites, spriteName);
		case ItemTypes.Glasses:
			return GetSpriteIndexByName(PreloadedGlassesSprite, spriteName);
		case ItemTypes.Face:
			return GetSpriteIndexByName(PreloadedHeadSprites, spriteName);
		case ItemTypes.EyeBrows:
			return GetSpriteIndexByName(PreloadedEyebrowSprites, spriteName);
		case ItemTypes.Nose:
			return GetSpriteIndexByName(PreloadedNoseSprites, spriteName);
		case ItemTypes.Mask:
			return GetSpriteIndexByName(PreloadedMaskSprites, spriteName);
		default:
			return -1;
		}
	}

	/// <summary>
	/// Counterpart for grouped types; flat types such as Hat return -1 here.
	/// </summary>
	public int GetGroupSpriteIndexByName(ItemTypes type, string groupName)
	{
		switch (type)
		{
		case ItemTypes.Hair:
			return GetGroupSpriteIndexByName(PreloadedHairSpriteGroups, groupName);
		case ItemTypes.Shirt:
			return GetGroupSpriteIndexByName(PreloadedTopSpriteGroups, groupName);
		case ItemTypes.Gloves:
			return GetGroupSpriteIndexByName(PreloadedGloveSpriteGroups, groupName);
		case ItemTypes.Bottom:
			return GetGroupSpriteIndexByName(PreloadedBottomSpriteGroups, groupName);
		case ItemTypes.Socks:
			return GetGroupSpriteIndexByName(PreloadedSockSpriteGroups, groupName);
		case ItemTypes.Shoes:
			return GetGroupSpriteIndexByName(PreloadedShoesSpriteGroups, groupName);
		case ItemTypes.Eyes:
			return GetGroupSpriteIndexByName(PreloadedEyesSpriteGroups, groupName);
		case ItemTypes.Mouth:
			return GetGroupSpriteIndexByName(PreloadedMouthSpriteGroups, groupName);
		default:
			return -1;
		}
	}

	public int GetEquipedSpriteIndexByName(ItemTypes type)
	{
		// The equipped item id doubles as the sprite name, so ids and sprite names must match.
		return GetSpriteIndexByName(type, UserProgress.CurrentSaved.GetEquipedItemId(type));
	}

	public int GetEquipedGroupSpriteIndexByName(ItemTypes type)
	{
		return GetGroupSpriteIndexByName(type, UserProgress.CurrentSaved.GetEquipedItemId(type));
	}

	/// <summary>
	/// Editor context-menu action that inserts a hyphen after the eighth character of each Top and
	/// Bottom group name, so "abcdefgh123" becomes "abcdefgh-123".
	/// </summary>
	[ContextMenu("Replace Names with IDs")]
	public void ReplaceNamesWithIds()
	{
		StoreListingParser p = new StoreListingParser();
		p.Parse();

		for (int i = 0; i < PreloadedTopSpriteGroups.Length; i++)
		{
			SpriteGroup grp = PreloadedTopSpriteGroups[i];
			// Names shorter than eight characters throw ArgumentOutOfRangeException, and a second
			// run adds another hyphen, giving "abcdefgh--123".
			string prefix = grp.Name.Substring(0, 8);
			string suffix = grp.Name.Substring(8, grp.Name.Length - 8);
			grp.Name = prefix + "-" + suffix;
		}

		for (int i = 0; i < PreloadedBottomSpriteGroups.Length; i++)
		{
			SpriteGroup grp = PreloadedBottomSpriteGroups[i];
			string prefix = grp.Name.Substring(0, 8);
			string suffix = grp.Name.Substring(8, grp.Name.Length - 8);
			grp.Name = prefix + "-" + suffix;
		}
	}
}
