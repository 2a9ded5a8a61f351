// Levels 0 and 1: the splash screen with the objects kept for the whole run, and the initializer.
using System;
using System.Collections.Generic;
using IXTEVIO.Controllers;
using IXTEVIO.Managers;
using IXTEVIO.Models;
using IXTEVIO.Views;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Builds the persistent objects of the first scene and the initializer scene, and dresses hero
    /// bodies. Parts links the sprite groups made in FillSprites to the renderers made in Dress,
    /// because both use the same names.
    /// </summary>
    public static class Boot
    {
        // The renderers of a hero that take their sprites from a sprite group, by name.
        public static readonly Dictionary<ItemTypes, string[]> Parts = new Dictionary<ItemTypes, string[]>
        {
            { ItemTypes.Hair, new[] { "HairFront", "HairBack" } },
            { ItemTypes.Shirt, new[] { "Torso", "ArmL", "ArmR" } },
            { ItemTypes.Gloves, new[] { "HandL", "HandR" } },
            { ItemTypes.Bottom, new[] { "Hip", "LegL", "LegR" } },
            { ItemTypes.Socks, new[] { "SockL", "SockR" } },
            { ItemTypes.Shoes, new[] { "ShoeL", "ShoeR" } },
            { ItemTypes.Eyes, new[] { "EyeL", "EyeR" } },
            { ItemTypes.Mouth, new[] { "Mouth" } },
        };

        #region Level 0

        /// <summary>
        /// Creates the splash UI, a popup manager holding the no-internet and new-version popups
        /// from Home, the game manager, the server timer and a sprite manager stocked with
        /// placeholder sprites.
        /// </summary>
        public static void Level0()
        {
            var root = Make.Go("UI Root");
            Make.Add<SplashScreen>("SplashScreen", root.transform);
            Make.Add<DXPopupManager>("PopupManager", root.transform).PopupList = new[] { Home.NoInternet(root.transform), Home.NewVersion(root.transform) };

            // Both URLs come from the host's server base: the game manager gets it with ver
            // appended, and the timer gets it as it is.
            Make.Add<DXGameManager>("DXGameManager").VersionUrl = Host.Server.BaseUrl + "ver";
            Make.Add<ContinuousServerTimer>("ServerTimer").TimeServerUrl = Host.Server.BaseUrl;
            FillSprites(Make.Add<SpriteManager>("SpriteManager"));
        }

        /// <summary>
        /// Walks the store listing for every item type and both genders and turns each sprite key
        /// into blank art. Types in Parts get a SpriteGroup with one sprite per renderer, other
        /// types get a single sprite, and each list is then handed to its SpriteManager field.
        /// </summary>
        static void FillSprites(SpriteManager sm)
        {
            var parser = new StoreListingParser();
            parser.Parse();
            var singles = new Dictionary<ItemTypes, List<Sprite>>();
            var groups = new Dictionary<ItemTypes, List<SpriteGroup>>();
            // Every type gets its lists before the listing is read, so a type whose listing is
            // null for both genders still yields an empty array below.
            foreach (ItemTypes type in Enum.GetValues(typeof(ItemTypes)))
            {
                singles[type] = new List<Sprite>();
                groups[type] = new List<SpriteGroup>();
                foreach (bool male in new[] { true, false })
                {
                    var items = parser.GetStoreListingOf(type, male);
                    if (items == null) continue;
                    foreach (var item in items)
                    {
                        foreach (string key in Keys(item))
                        {
                            if (Parts.TryGetValue(type, out var parts))
                            {
                                // Keys are unique per type, so a key listed for both genders makes
                                // one group, and the first one found is kept.
                                if (groups[type].Exists(g => g.Name == key)) continue;
                                // Sprites inside a group are named after the renderers, not the
                                // key; for example, a Shirt key gives sprites named Torso, ArmL
                                // and ArmR.
                                groups[type].Add(new SpriteGroup { Name = key, sprites = Array.ConvertAll(parts, Make.Blank) });
                            }
                            else if (!singles[type].Exists(s => s.name == key))
                            {
                                singles[type].Add(Make.Blank(key));
                            }
                        }
                    }
                }
            }

            // The six types with no entry in Parts fill single-sprite arrays, and the eight types
            // in Parts fill the group arrays below, so all fourteen ItemTypes are assigned.
            sm.PreloadedHatSprites = singles[ItemTypes.Hat].ToArray();
            sm.PreloadedGlassesSprite = singles[ItemTypes.Glasses].ToArray();
            sm.PreloadedHeadSprites = singles[ItemTypes.Face].ToArray();
            sm.PreloadedEyebrowSprites = singles[ItemTypes.EyeBrows].ToArray();
            sm.PreloadedNoseSprites = singles[ItemTypes.Nose].ToArray();
            sm.PreloadedMaskSprites = singles[ItemTypes.Mask].ToArray();
            sm.PreloadedHairSpriteGroups = groups[ItemTypes.Hair].ToArray();
            sm.PreloadedTopSpriteGroups = groups[ItemTypes.Shirt].ToArray();
            sm.PreloadedGloveSpriteGroups = groups[ItemTypes.Gloves].ToArray();
            sm.PreloadedBottomSpriteGroups = groups[ItemTypes.Bottom].ToArray();
            sm.PreloadedSockSpriteGroups = groups[ItemTypes.Socks].ToArray();
            sm.PreloadedShoesSpriteGroups = groups[ItemTypes.Shoes].ToArray();
            sm.PreloadedEyesSpriteGroups = groups[ItemTypes.Eyes].ToArray();
            sm.PreloadedMouthSpriteGroups = groups[ItemTypes.Mouth].ToArray();
        }

        // The names the game gives an item's sprites: its id, or its id and each of its colours.
        static IEnumerable<string> Keys(StoreListingItem item)
        {
            if (item.Colors == ItemColors.None)
            {
                yield return item.ID;
                yield break;
            }
            foreach (ItemColors c in Enum.GetValues(typeof(ItemColors)))
            {
                // Each set flag, in ascending bit order, gives the id, a dash and the colour in
                // lower case; for example, ID x with Blue and Red yields x-blue then x-red. None
                // is skipped because zero would pass the mask test for every item.
                if (c != ItemColors.None && (item.Colors & c) == c) yield return item.ID + "-" + c.ToString().ToLower();
            }
        }

        // A hero's body: one renderer per part that FighterCustomization dresses.
        public static FighterCustomization Dress(GameObject go)
        {
            Transform t = go.transform;
            SpriteRenderer Part(string name) => Make.Add<SpriteRenderer>(name, t);
            // Group names each renderer after Parts, so the names match the sprite names in a
            // group; Parts[type] throws for a type that is not in Parts.
            SpriteRenderer[] Group(ItemTypes type) => Array.ConvertAll(Parts[type], Part);
            var f = go.AddComponent<FighterCustomization>();
            // Hat, glasses and mask share HeadWears, in this order.
            f.HeadWears = new[] { Part("Hat"), Part("Glasses"), Part("Mask") };
            f.Hairs = Group(ItemTypes.Hair);
            f.Shirts = Group(ItemTypes.Shirt);
            f.Gloves = Group(ItemTypes.Gloves);
            f.Bottoms = Group(ItemTypes.Bottom);
            f.Socks = Group(ItemTypes.Socks);
            f.Shoes = Group(ItemTypes.Shoes);
            f.Eyes = Group(ItemTypes.Eyes);
            f.Mouth = Group(ItemTypes.Mouth);
            f.Face = Part("Face");
            f.Eyebrow = Part("Eyebrow");
            f.Noes = Part("Nose");
            return f;
        }

        #endregion

        #region Level 1

        /// <summary>
        /// Level 1 holds only the initializer component.
        /// </summary>
        public static void Level1()
        {
            Make.Add<InitializerScene>("Initializer");
        }

        #endregion
    }
}
