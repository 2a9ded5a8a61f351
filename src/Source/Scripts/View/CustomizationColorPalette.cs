/*
 * Shows the color choices for the store item being customized and holds the selected item and
 * color for HeroCustomizationPopup. ShowColors treats the item's ItemColors as a flag set. It
 * walks the enum values other than None, fills one ColorButton per flag the item has and hides the
 * rest. It then preselects the first shown color and asks the popup to redraw. A swatch click
 * changes the selected color and redraws; ClearSelection resets both selections when the popup
 * backs out.
 */
using UnityEngine;
using IXTEVIO.Models;
using System;

namespace IXTEVIO.Views
{
    public class CustomizationColorPalette : MonoBehaviour
    {

        #region Methods

            public ThumbnailSpriteLoader ThumbnailLoader
            {
                get
                {
                    if (_thumbnailLoader == null)
                    {
                        _thumbnailLoader = FindObjectOfType<ThumbnailSpriteLoader>();
                    }
                    return _thumbnailLoader;
                }
            }

            private void InitColorList()
            {
                // Built once from the enum's values without None, in enum order, which is also the
                // order the swatches appear in.
                if (this._colorList == null)
                {
                    Array colorValues = Enum.GetValues(typeof(ItemColors));
                    // One slot fewer than the enum has values, for the single None that is
                    // skipped; for example, nine values give eight slots.
                    _colorList = new ItemColors[colorValues.Length - 1];
                    int index = 0;
                    for (int i = 0; i < colorValues.Length; i++)
                    {
                        ItemColors c = (ItemColors)colorValues.GetValue(i);
                        if (c == ItemColors.None)
                        {
                            continue;
                        }
                        _colorList[index++] = c;
                    }
                }
            }

            public void HideColorButtons()
            {
                for (int i = 0 ; i < Buttons.Length ; i++)
                {
                    Buttons[i].gameObject.SetActive(false);
                }
            }

            public void ShowColors(StoreListingItem item)
            {
                ItemColors colors = item.Colors;
                SelectedItem = item;

                if (colors != ItemColors.None)
                {
                    InitColorList();

                    int index = 0;
                    for (int i = 0; i < _colorList.Length; i++)
                    {
                        ItemColors color = _colorList[i];

                        // Bitwise test: with colors = Red|Blue, Red passes because (Red|Blue) &
                        // Red == Red, while Green fails.
                        if ((colors & color) == color)
                        {
                            ColorButton button = Buttons[index++];
                            button.SetColor(color);
                        }
                    }

                    // Buttons past the shown colors are hidden so swatches from a previously
                    // selected item do not stay visible.
                    for (; index < Buttons.Length; index++)
                    {
                        ColorButton button = Buttons[index];
                        button.gameObject.SetActive(false);
                    }
                }
                else
                {
                    HideColorButtons();
                }

                // Buttons[0] holds the first color filled in the loop, so it becomes the default
                // choice; an item with no colors selects None.
                SelectedColor = colors != ItemColors.None ? Buttons[0].CurrentColor : ItemColors.None;
                Customization.UpdateCustomization();
            }

            public void OnColorButtonClicked(ColorButton sender)
            {
                SelectedColor = sender.CurrentColor;
                Customization.UpdateCustomization();
            }

            public void HideAllScrollViewsExcept(GameObject scrollView)
            {
                for (int i = 0; i < ScrollViews.Length; i++)
                {
                    GameObject v = ScrollViews[i];
                    if (v == scrollView)
                    {
                        continue;
                    }
                    v.SetActive(false);
                }

            }

            /// <summary>
            /// Clears both selections without hiding any buttons; UpdateCustomization does nothing
            /// until ShowColors sets an item again.
            /// </summary>
            internal void ClearSelection()
            {
                SelectedColor = ItemColors.None;
                SelectedItem = null;
            }

        #endregion
        //**********************//

        #region Properties

        public StoreListingItem SelectedItem { get; private set; }
        public ItemColors SelectedColor { get; private set; }

        public HeroCustomizationPopup Customization;
        public ColorButton[] Buttons;
        public GameObject[] ScrollViews;

        private ItemColors[] _colorList;
        private ThumbnailSpriteLoader _thumbnailLoader;

        #endregion
        //**********************//
    }
}
