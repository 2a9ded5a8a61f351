/*
 * One store tile that shows an item's thumbnail, its price or required level and its lock state,
 * and opens the color palette when a usable item is clicked.
 */
using UnityEngine;

using IXTEVIO.Models;
using IXTEVIO.Enums;
using IXTEVIO.Controllers;

namespace IXTEVIO.Views
{
	public class StoreItemUI : MonoBehaviour
	{
        public UI2DSprite ThumbnailUnity;
        public UILabel PriceTagLabel;
        public FocusableUI Focusable;
        public GameObject LockSprite;
        UIButton ItemButton;
		/// <summary>
		/// Captured in Init, so a later level change has no effect until Init runs again.
		/// </summary>
		int _userLevel = 1;

		public StoreListingItem Details { get; private set; }
		public CustomizationColorPalette ColorPalette { get; set; }

		void OnEnable()
		{
			if (ColorPalette) {
				ColorPalette.HideColorButtons ();
			}
		}

		void Start()
		{
			if (!ItemButton)
				ItemButton = GetComponent<UIButton> ();
			if (!Focusable)
				Focusable = GetComponent<FocusableUI> ();
		}

		/// <summary>
		/// An item marked Locked starts inactive. When UnlockedLevel is above the user's level, the
		/// lock sprite shows and the label reads the level; for a free item the price tag is
		/// already hidden, so the level text stays hidden too.
		/// </summary>
		public void Init(StoreListingItem details, CustomizationColorPalette colorPalette)
		{
			Details = details;
			ColorPalette = colorPalette;
			_userLevel = UserProgress.CurrentSaved.Level;

			if (details.Price > 0) {
				PriceTagLabel.text = details.Price.ToString ();
			} else {
				PriceTagLabel.cachedTransform.parent.gameObject.SetActive (false);
			}

            Sprite thumb = colorPalette.ThumbnailLoader.GetThumbnailOf(details.ID);
            ThumbnailUnity.sprite2D = thumb;
			if (ItemButton) {
				ItemButton.normalSprite2D = thumb;
			}

			//for view in preview
			bool locked = Details.UnlockedLevel > _userLevel;
			if (locked) {
				LockSprite.SetActive (true);
				PriceTagLabel.text = "Level " + Details.UnlockedLevel;
			}
			bool active = !Details.Locked;
			gameObject.SetActive (active);
		}

		/// <summary>
		/// Shows the tile and hides the lock sprite; StoreItemScrollPanel calls it for owned items
		/// that were marked Locked.
		/// </summary>
		public void ChangeLockSprite()
		{
			gameObject.SetActive (true);
			LockSprite.SetActive (false);
		}

		/// <summary>
		/// The palette opens only when the level is met and the item is not Locked; focus is set
		/// either way.
		/// </summary>
		public void OnButtonClicked()
		{
			if (Details.UnlockedLevel <= _userLevel && !Details.Locked) {
				ColorPalette.ShowColors (Details);
			}
			if (Focusable) {
				Focusable.SetFocus (true);
			}
		}
	}
}
