/*
 * Dresses a fighter's sprite rig from fourteen equipped-item indices, read either from the saved
 * progress through SpriteManager or from a GameState's "c" string list. Each index points into one
 * of SpriteManager's preloaded arrays. Hat, glasses, mask, face, eyebrows and nose set a single
 * renderer, while hair, shirt, gloves, bottom, socks, shoes, eyes and mouth go through
 * ChangeSprites, which pairs renderers with sprites by name. The public Update overloads change
 * one slot: they look up the new index, record the choice with EquipItem, then redraw that slot.
 */
using UnityEngine;
using System.Collections.Generic;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
    public class FighterCustomization : MonoBehaviour
    {
        /// <summary>
        /// Renderer sets for group slots. A renderer is shown only when its GameObject name equals
        /// the name of a sprite in the chosen SpriteGroup. HeadWears instead holds single slots by
        /// position: 0 hat, 1 glasses, 2 mask.
        /// </summary>
        public SpriteRenderer[] HeadWears;
        public SpriteRenderer[] Hairs;
        public SpriteRenderer[] Shirts;
        public SpriteRenderer[] Gloves;
        public SpriteRenderer[] Bottoms;
        public SpriteRenderer[] Socks;
        public SpriteRenderer[] Shoes;
        public SpriteRenderer[] Eyes;
        public SpriteRenderer[] Mouth;
        public SpriteRenderer Face;
        public SpriteRenderer Eyebrow;
        public SpriteRenderer Noes;

        /// <summary>
        /// Slot indices into SpriteManager's preloaded arrays, starting at -1. For hat, glasses,
        /// mask, hair, shirt, gloves, socks and shoes, -1 means nothing equipped, which hides those
        /// renderers.
        /// </summary>
        private int _hairSetIndex = -1;
        private int _hatIndex = -1;
        private int _glassesIndex = -1;
        private int _maskIndex = -1;
        private int _faceIndex = -1;
        private int _eyebrowIndex = -1;
        private int _eyeIndex = -1;
        private int _noseIndex = -1;
        private int _mouthIndex = -1;
        private int _shirtIndex = -1;
        private int _glovesIndex = -1;
        private int _socksIndex = -1;
        private int _shoesIndex = -1;
        private int _bottomIndex = -1;

        /// <summary>
        /// Fetched from SpriteManager.GetInstance() on every access rather than cached.
        /// </summary>
        private SpriteManager sprManager
        {
            get { return SpriteManager.GetInstance(); }
        }

        private UserProgress currentSaved
        {
            get { return UserProgress.CurrentSaved; }
        }

        public void Init()
        {
            // Without saved progress the indices keep their current values, and Init(null) draws
            // whatever they hold.
            if (currentSaved != null)
            {
                _hatIndex = sprManager.GetEquipedSpriteIndexByName(ItemTypes.Hat);
                _hairSetIndex = sprManager.GetEquipedGroupSpriteIndexByName(ItemTypes.Hair);
                _faceIndex = sprManager.GetEquipedSpriteIndexByName(ItemTypes.Face);
                _glassesIndex = sprManager.GetEquipedSpriteIndexByName(ItemTypes.Glasses);
                _eyebrowIndex = sprManager.GetEquipedSpriteIndexByName(ItemTypes.EyeBrows);
                _eyeIndex = sprManager.GetEquipedGroupSpriteIndexByName(ItemTypes.Eyes);
                _noseIndex = sprManager.GetEquipedSpriteIndexByName(ItemTypes.Nose);
                _mouthIndex = sprManager.GetEquipedGroupSpriteIndexByName(ItemTypes.Mouth);
                _shirtIndex = sprManager.GetEquipedGroupSpriteIndexByName(ItemTypes.Shirt);
                _glovesIndex = sprManager.GetEquipedGroupSpriteIndexByName(ItemTypes.Gloves);
                _bottomIndex = sprManager.GetEquipedGroupSpriteIndexByName(ItemTypes.Bottom);
                _socksIndex = sprManager.GetEquipedGroupSpriteIndexByName(ItemTypes.Socks);
                _shoesIndex = sprManager.GetEquipedGroupSpriteIndexByName(ItemTypes.Shoes);
                _maskIndex = sprManager.GetEquipedSpriteIndexByName(ItemTypes.Mask);
            }

            // Passing null skips parsing, so only the redraw runs, using the indices just read.
            Init(null);
        }

        public void Init(GameState state)
        {
            if (state != null)
            {
                // The list must hold at least 14 numeric strings in this fixed order: hat, hair,
                // face, glasses, eyebrows, eyes, nose, mouth, shirt, gloves, bottom, socks, shoes,
                // mask. A shorter list throws when indexed, and a non-number throws in int.Parse.
                // For example, "3" at position 1 selects hair group 3.
                List<string> cs = state.GetStringList("c");
                _hatIndex = int.Parse(cs[0]);
                _hairSetIndex = int.Parse(cs[1]);
                _faceIndex = int.Parse(cs[2]);
                _glassesIndex = int.Parse(cs[3]);
                _eyebrowIndex = int.Parse(cs[4]);
                _eyeIndex = int.Parse(cs[5]);
                _noseIndex = int.Parse(cs[6]);
                _mouthIndex = int.Parse(cs[7]);
                _shirtIndex = int.Parse(cs[8]);
                _glovesIndex = int.Parse(cs[9]);
                _bottomIndex = int.Parse(cs[10]);
                _socksIndex = int.Parse(cs[11]);
                _shoesIndex = int.Parse(cs[12]);
                _maskIndex = int.Parse(cs[13]);
            }

            // Each Update call reads only its own index and writes only its own renderers.
            UpdateHairset();
            UpdateMask();
            UpdateTop();
            UpdateFace();
            UpdateGloves();
            UpdateEyes();
            UpdateEyebrows();
            UpdateMouth();
            UpdateNose();

            UpdateSocks();
            UpdateShoes();
            UpdateBottom();
            UpdateHat();
            UpdateGlasses();
        }

        /// <summary>
        /// For each renderer, scans the group for a sprite whose name equals the renderer's
        /// GameObject name, then shows and assigns the first match. For example, with group sprites
        /// "ArmL" and "ArmR", a renderer named "ArmL" gets that sprite, while one named "Torso" is
        /// cleared and deactivated. A null group clears and hides every renderer.
        /// </summary>
        private void ChangeSprites(SpriteRenderer[] renderers, SpriteGroup sprGroup)
        {
            foreach (SpriteRenderer spriteRenderer in renderers)
            {
                bool isFind = false;
                if (sprGroup != null)
                {
                    foreach (Sprite spr in sprGroup.sprites)
                    {
                        if (spr.name == spriteRenderer.name)
                        {
                            spriteRenderer.gameObject.SetActive(true);
                            spriteRenderer.sprite = spr;
                            isFind = true;
                            break;
                        }
                    }
                }
                // spr not found, consider it invalid
                if (isFind == false)
                {
                    spriteRenderer.sprite = null;
                    spriteRenderer.gameObject.SetActive(false);
                }
            }
        }

        // glasses
        private void UpdateGlasses()
        {
            // HeadWears[1] is the glasses slot. An index of -1 gives a null sprite, and the
            // GameObject stays active only while a sprite is set.
            Sprite spr = _glassesIndex == -1 ? null : sprManager.PreloadedGlassesSprite[_glassesIndex];
            HeadWears[1].gameObject.SetActive(spr != null);
            HeadWears[1].sprite = spr;
        }

        /// <summary>
        /// Resolves the name to an index, stores the choice in UserProgress.CurrentSaved, which
        /// must be set here, then redraws. Every public Update overload below follows this same
        /// three-step order.
        /// </summary>
        public void UpdateGlasses(string spriteName)
        {
            _glassesIndex = sprManager.GetSpriteIndexByName(ItemTypes.Glasses, spriteName);
            currentSaved.EquipItem(spriteName, ItemTypes.Glasses);
            UpdateGlasses();
        }

        // End - glasses

        // Hat
        private void UpdateHat()
        {
            // The hat occupies HeadWears[0].
            Sprite spr = _hatIndex == -1 ? null : sprManager.PreloadedHatSprites[_hatIndex];
            HeadWears[0].gameObject.SetActive(spr != null);
            HeadWears[0].sprite = spr;
        }

        public void UpdateHat(string spriteName)
        {
            _hatIndex = sprManager.GetSpriteIndexByName(ItemTypes.Hat, spriteName);
            currentSaved.EquipItem(spriteName, ItemTypes.Hat);
            UpdateHat();
        }
        //End - Hat

        // mask
        private void UpdateMask()
        {
            // The mask occupies HeadWears[2], so HeadWears needs at least three entries.
            Sprite spr = _maskIndex == -1 ? null : sprManager.PreloadedMaskSprites[_maskIndex];
            HeadWears[2].gameObject.SetActive(spr != null);
            HeadWears[2].sprite = spr;
        }

        public void UpdateMask(string spriteName)
        {
            _maskIndex = sprManager.GetSpriteIndexByName(ItemTypes.Mask, spriteName);
            currentSaved.EquipItem(spriteName, ItemTypes.Mask);
            UpdateMask();
        }
        // End - mask

        // Hair Set
        private void UpdateHairset()
        {
            // A hair index of -1 passes a null group, which hides every hair renderer.
            SpriteGroup group = _hairSetIndex == -1 ? null : sprManager.PreloadedHairSpriteGroups[_hairSetIndex];
            ChangeSprites(Hairs, group);
        }

        public void UpdateHairset(string groupName)
        {
            _hairSetIndex = sprManager.GetGroupSpriteIndexByName(ItemTypes.Hair, groupName);
            currentSaved.EquipItem(groupName, ItemTypes.Hair);
            UpdateHairset();
        }

        // End - Hair Set

        // Top
        private void UpdateTop()
        {
            SpriteGroup group = _shirtIndex == -1 ? null : sprManager.PreloadedTopSpriteGroups[_shirtIndex];
            ChangeSprites(Shirts, group);
        }

        public void UpdateTop(string groupName)
        {
            _shirtIndex = sprManager.GetGroupSpriteIndexByName(ItemTypes.Shirt, groupName);
            currentSaved.EquipItem(groupName, ItemTypes.Shirt);
            UpdateTop();
        }
        // End - Top

        // Gloves
        private void UpdateGloves()
        {
            SpriteGroup group = _glovesIndex == -1 ? null : sprManager.PreloadedGloveSpriteGroups[_glovesIndex];
            ChangeSprites(Gloves, group);
        }

        public void UpdateGloves(string groupName)
        {
            _glovesIndex = sprManager.GetGroupSpriteIndexByName(ItemTypes.Gloves, groupName);
            currentSaved.EquipItem(groupName, ItemTypes.Gloves);
            UpdateGloves();
        }
        // End - Gloves

        // Bottom
        private void UpdateBottom()
        {
            // Unlike socks or shoes there is no -1 branch here: the bottom index must already
            // point inside PreloadedBottomSpriteGroups.
            SpriteGroup group = sprManager.PreloadedBottomSpriteGroups[_bottomIndex];
            ChangeSprites(Bottoms, group);
        }

        public void UpdateBottom(string groupName)
        {
            _bottomIndex = sprManager.GetGroupSpriteIndexByName(ItemTypes.Bottom, groupName);
            currentSaved.EquipItem(groupName, ItemTypes.Bottom);
            UpdateBottom();
        }
        // End - Bottom

        // Socks
        private void UpdateSocks()
        {
            SpriteGroup group = _socksIndex == -1 ? null : sprManager.PreloadedSockSpriteGroups[_socksIndex];
            ChangeSprites(Socks, group);
        }

        public void UpdateSocks(string groupName)
        {
            _socksIndex = sprManager.GetGroupSpriteIndexByName(ItemTypes.Socks, groupName);
            currentSaved.EquipItem(groupName, ItemTypes.Socks);
            UpdateSocks();
        }
        // End - Socks

        // Shoes
        private void UpdateShoes()
        {
            SpriteGroup group = _shoesIndex == -1 ? null : sprManager.PreloadedShoesSpriteGroups[_shoesIndex];
            ChangeSprites(Shoes, group);
        }

        public void UpdateShoes(string groupName)
        {
            _shoesIndex = sprManager.GetGroupSpriteIndexByName(ItemTypes.Shoes, groupName);
            currentSaved.EquipItem(groupName, ItemTypes.Shoes);
            UpdateShoes();
        }
        // End - Shoes

        // Face
        private void UpdateFace()
        {
            // Face, eyebrow and nose each use one renderer that is never deactivated. The stored
            // index must be a valid position in its array.
            Sprite[] sprites = sprManager.PreloadedHeadSprites;
            Face.sprite = sprites[_faceIndex];
        }

        public void UpdateFace(string spriteName)
        {
            _faceIndex = sprManager.GetSpriteIndexByName(ItemTypes.Face, spriteName);
            currentSaved.EquipItem(spriteName, ItemTypes.Face);
            UpdateFace();
        }
        // End - Face

        // Eyebrows
        private void UpdateEyebrows()
        {
            Sprite[] sprites = sprManager.PreloadedEyebrowSprites;
            Eyebrow.sprite = sprites[_eyebrowIndex];
        }

        public void UpdateEyebrows(string spriteName)
        {
            _eyebrowIndex = sprManager.GetSpriteIndexByName(ItemTypes.EyeBrows, spriteName);
            currentSaved.EquipItem(spriteName, ItemTypes.EyeBrows);
            UpdateEyebrows();
        }
        // End - Eyebrows

        // Eyes
        private void UpdateEyes()
        {
            // Eyes and mouth also index without a -1 branch, so their indices must be valid group
            // positions.
            SpriteGroup group = sprManager.PreloadedEyesSpriteGroups[_eyeIndex];
            ChangeSprites(Eyes, group);
        }

        public void UpdateEyes(string groupName)
        {
            _eyeIndex = sprManager.GetGroupSpriteIndexByName(ItemTypes.Eyes, groupName);
            currentSaved.EquipItem(groupName, ItemTypes.Eyes);
            UpdateEyes();
        }
        // End - Eyes

        // Noes
        private void UpdateNose()
        {
            // Same single-renderer rule as the face: the sprite changes, but the nose object's
            // active state is never touched.
            Noes.sprite = sprManager.PreloadedNoseSprites[_noseIndex];
        }

        public void UpdateNose(string spriteName)
        {
            _noseIndex = sprManager.GetSpriteIndexByName(ItemTypes.Nose, spriteName);
            currentSaved.EquipItem(spriteName, ItemTypes.Nose);
            UpdateNose();
        }
        // End - Noes

        // Mouth
        private void UpdateMouth()
        {
            SpriteGroup group = sprManager.PreloadedMouthSpriteGroups[_mouthIndex];
            ChangeSprites(Mouth, group);
        }

        public void UpdateMouth(string groupName)
        {
            _mouthIndex = sprManager.GetGroupSpriteIndexByName(ItemTypes.Mouth, groupName);
            currentSaved.EquipItem(groupName, ItemTypes.Mouth);
            UpdateMouth();
        }
        // End - Mouth
    }
}
