/*
 * Turns a UIButton into a swatch for one ItemColors value: SetColor records the color, picks a
 * sprite and tint, then activates the button. Plain colors use a white sprite tinted to the color,
 * with Blue drawn as cyan and any value not listed as yellow. Rainbow uses a multicolor sprite
 * left untinted. CustomizationColorPalette reads CurrentColor back when the swatch is clicked.
 */
using UnityEngine;
using IXTEVIO.Models;

namespace IXTEVIO.Views
{
    public class ColorButton : MonoBehaviour
    {
        public ItemColors CurrentColor { get; private set; }


        public void SetColor(ItemColors color)
        {
            CurrentColor = color;
            Color spriteColor;

            if (color != ItemColors.Rainbow)
            {
                Button.normalSprite = "white_c";
                switch (color)
                {
                    case ItemColors.Black:
                        spriteColor = Color.black;
                        break;
                    case ItemColors.Blue:
                        spriteColor = Color.cyan;
                        break;
                    case ItemColors.Green:
                        spriteColor = Color.green;
                        break;
                    case ItemColors.Orange:
                        spriteColor = new Color(1f, 0.51f, 0f);
                        break;
                    case ItemColors.Purple:
                        spriteColor = new Color(0.5f, 0f, 0.5f);
                        break;
                    case ItemColors.Red:
                        spriteColor = Color.red;
                        break;
                    case ItemColors.White:
                        spriteColor = Color.white;
                        break;
                    default:
                        spriteColor = Color.yellow;
                        break;
                }
            }
            else
            {
                Button.normalSprite = "multi_c";
                spriteColor = Color.white;
            }

            // Normal and hover colors get the same tint, so hovering does not change how the
            // swatch looks.
            Button.defaultColor = spriteColor;
            Button.hover = spriteColor;

            Button.gameObject.SetActive(true);
        }

        public UIButton Button;
    }
}
