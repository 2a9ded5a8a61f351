/*
 * Character customization screen that previews equipment changes on the player's male or female
 * model and charges for them only when applied. OnEnable snapshots the saved equipped-item list.
 * UpdateCustomization, called by the color palette, draws the selected item and color on the
 * model. It then compares each slot of the live equipped list with the snapshot and records a
 * price in _debts for each changed slot holding an item the player does not own. Apply checks
 * connectivity and funds, deducts the total, marks items owned, saves and takes a new snapshot;
 * backing out of the detail view restores the snapshot instead.
 */
using IXTEVIO.Managers;
using IXTEVIO.Models;
using GooglePlayGames;
using System.Collections.Generic;
using UnityEngine;

namespace IXTEVIO.Views
{

    public class HeroCustomizationPopup : DXPopup
    {

        #region Properties

        public StoreListingParser DataParser { get; set; }
        public StoreItemScrollPanel ActivePanel { get; set; }

        /// <summary>
        /// Read on every access, so it follows UserProgress.CurrentSaved, which can be null before
        /// a save is loaded.
        /// </summary>
        private UserProgress _currentSaved
        {
            get
            {
                return UserProgress.CurrentSaved;
            }
        }

        #endregion
        //**********************//

        //**********************//
        #region Methods

        private void OnEnable()
        {
            // With no save loaded this returns early, leaving the snapshot and labels from any
            // earlier opening.
            if (_currentSaved == null)
            {
                return;
            }

            // backup for exit without submit
            _validEquipedItems = new List<object>(_currentSaved.GetEquipedItemList());

            // Only the model matching the saved gender is activated and initialized;
            // UpdateCustomization and the back key pick the same model by the same test.
            if (_currentSaved.Gender == UserGender.Female)
            {
                MyMaleCharacter.gameObject.SetActive(false);
                MyFemaleCharacter.gameObject.SetActive(true);

                MyFemaleCharacter.Init();
            }
            else
            {
                MyFemaleCharacter.gameObject.SetActive(false);
                MyMaleCharacter.gameObject.SetActive(true);

                MyMaleCharacter.Init();
            }

            MoneyLabel.text = _currentSaved.Money.ToString();
            DisplayNameInput.value = _currentSaved.DisplayName;
            DisplayNameInput.label.text = _currentSaved.DisplayName;
            // Apply stays hidden until UpdateCustomization records a change.
            ApplyButton.SetActive(false);
        }

        // Use this for initialization
        void Start()
        {
            // One debt entry per equipped-list index; UpdateCustomization writes _debts[i] for
            // each index, so 14 has to cover every index the list returns.
            _debts = new int[14];
            
            // Init EXP Bar
            int level = (int)_currentSaved.Level;
            int exp = (int)_currentSaved.EXP;

            // The next-level threshold is level*100 plus 125 per full ten levels. Level 23 needs
            // 2300 + 2*125 = 2550, so 1275 EXP fills the bar halfway.
            int nextLevelExp = level * 100 + (level / 10) * 125;

            LevelLabel.text = level.ToString();
            XPBar.value = (float)exp / nextLevelExp;
        }

        /// <summary>
        /// Sum of per-slot prices; a slot is 0 when it matches the snapshot or holds an owned item.
        /// </summary>
        private int GetDebt()
        {
            int debt = 0;
             for(int i = 0 ; i < _debts.Length; i++)
             {
                debt+=_debts[i];
             }
            return debt;
        }

        #endregion
        //**********************//

        //**********************//
        #region Events

        public void OnApplyButtonClicked()
        {
            ConnectivityManager cm = ConnectivityManager.Instance;
            // When offline, or when no ConnectivityManager exists, nothing is bought and popup 0
            // is shown instead.
            if (cm && cm.IsConnectedToInternet)
            {
                int debt = GetDebt();

                // When money is short nothing happens: the debts, the preview and the Apply button
                // stay as they are.
                if ((int)_currentSaved.Money >= debt)
                {
                    _currentSaved.Money = (int)_currentSaved.Money - debt;
                    _debts = new int[14];       //Clear
                    // The applied list becomes the new snapshot, so later comparisons and back
                    // navigation start from it.
                    _validEquipedItems = new List<object>(_currentSaved.GetEquipedItemList());
                    _currentSaved.AddEquipedItemsToOwnedItems();

                    // Runs after the money and owned-item changes above so the save includes them.
                    UserProgress.Save(Time.realtimeSinceStartup);

                    TotalCostLabel.text = "0";
                    MoneyLabel.text = _currentSaved.Money.ToString();

                    if (ActivePanel)
                    {
                        // Lets the open item panel redraw after ownership changed.
                        ActivePanel.UpdateActiveGridItems();
                    } 
                    ApplyButton.SetActive(false);
                }
            }
            else if (Manager)
            {
                Manager.ShowPopup(0);
            }
        }


        /// <summary>
        /// Switches from the overview group to the detail group and stores the panel inside the
        /// chosen target as ActivePanel for refreshes after Apply.
        /// </summary>
        public void OnCustomizeIconClicked(GameObject targetToShow)
        {
            OriginGroup.SetActive(false);
            DisplayingGroup.SetActive(true);
            targetToShow.SetActive(true);

            ColorPallete.HideAllScrollViewsExcept(targetToShow);

            ActivePanel = targetToShow.GetComponentInChildren<StoreItemScrollPanel>();
        }

        /// <summary>
        /// Every back press drops pending costs. In the detail view it also restores the snapshot,
        /// clears the palette and redraws the model; otherwise it closes through the base popup
        /// behaviour.
        /// </summary>
        public override void OnBackKeyPressed()
        {
            _debts = new int[14];       //Clear
            TotalCostLabel.text = "0";
            ApplyButton.SetActive(false);

            if (DisplayingGroup.activeInHierarchy)
            {
                // Backup the slot
                if (_validEquipedItems != null)
                {
                    _currentSaved.SetEquipedItemList(_validEquipedItems);
                    // The snapshot is replaced by a copy, so it is no longer the same list object
                    // that was just passed to SetEquipedItemList.
                    _validEquipedItems = new List<object>(_validEquipedItems);
                }
                ColorPallete.ClearSelection();

                // Recover the hero
                FighterCustomization hero = _currentSaved.Gender == UserGender.Female ? MyFemaleCharacter : MyMaleCharacter;
                // Initialized again after the restore so the model shows the saved equipment
                // instead of the preview.
                hero.Init();

                DisplayingGroup.SetActive(false);
                OriginGroup.SetActive(true);
            }
            else
            {
                base.OnBackKeyPressed();
            }
        }

        /// <summary>
        /// Called by the palette after any item or color selection; with no selected item it does
        /// nothing.
        /// </summary>
        public void UpdateCustomization()
        {
            if (ColorPallete.SelectedItem == null)
            {
                return;
            }

            ApplyButton.SetActive(true);

            StoreListingItem item = ColorPallete.SelectedItem;
            ItemColors color = ColorPallete.SelectedColor;

            string itemKey = item.ID;

            if (color != ItemColors.None)
            {
                // A colored variant gets a lowercase suffix, so item "h01" in Red becomes
                // "h01-red".
                itemKey += "-" + color.ToString().ToLower();
            }

            bool isFemale = UserProgress.CurrentSaved.Gender == UserGender.Female;

            ItemTypes type = item.Type;

            FighterCustomization target = isFemale ? MyFemaleCharacter : MyMaleCharacter;

            // Any type without its own case goes to UpdateMask.
            switch (type)
            {
                case ItemTypes.Hat:
                    target.UpdateHat(itemKey);
                    break;
                case ItemTypes.Hair:
                    target.UpdateHairset(itemKey);
                    break;
                case ItemTypes.Face:
                    target.UpdateFace(itemKey);
                    break;
                case ItemTypes.EyeBrows:
                    target.UpdateEyebrows(itemKey);
                    break;
                case ItemTypes.Eyes:
                    target.UpdateEyes(itemKey);
                    break;
                case ItemTypes.Nose:
                    target.UpdateNose(itemKey);
                    break;
                case ItemTypes.Mouth:
                    target.UpdateMouth(itemKey);
                    break;
                case ItemTypes.Shirt:
                    target.UpdateTop(itemKey);
                    break;
                case ItemTypes.Gloves:
                    target.UpdateGloves(itemKey);
                    break;
                case ItemTypes.Glasses:
                    target.UpdateGlasses(itemKey);
                    break;
                case ItemTypes.Bottom:
                    target.UpdateBottom(itemKey);
                    break;
                case ItemTypes.Socks:
                    target.UpdateSocks(itemKey);
                    break;
                case ItemTypes.Shoes:
                    target.UpdateShoes(itemKey);
                    break;
                default:
                    target.UpdateMask(itemKey);
                    break;
            }

            // Refresh Cost count and debt count
            if (_validEquipedItems != null)
            {
                // Update EquipedItemList without commit
                var c = _currentSaved.GetEquipedItemList();
                // Slots are matched by position, and index i is also cast to ItemTypes for the
                // price lookup, so the equipped list's order must follow ItemTypes.
                for (int i = 0; i < c.Count; i++)
                {
                    object o = c[i];
                    object old = _validEquipedItems[i];
                    // The operands are of type object, so this compares references: a slot counts
                    // as changed when it holds a different object than the snapshot.
                    if (o != old)
                    {
                        // Drops the color suffix to get the base ID ("h01-red" gives "h01"), so
                        // ownership and price are per item, not per color.
                        string slotID = o.ToString().Split('-')[0];
                        if (!_currentSaved.IsOwnedItem(slotID))
                        {
                            _debts[i] = DataParser.GetPriceOf(slotID, (ItemTypes)i, _currentSaved.Gender == UserGender.Male);
                        }
                        else
                        {
                            _debts[i] = 0;
                        }
                    }
                    else
                    {
                        _debts[i] = 0;
                    }
                }

                int debt = GetDebt();
                // Shown as a negative amount: debts of 200 and 50 show "-250".
                TotalCostLabel.text = (debt == 0 ? "0" : "-" + debt);
            }

        }

        public void OnSubmitProfileName()
        {
            string displayName = DisplayNameInput.value;
            if (string.IsNullOrEmpty(displayName))
            {
                // An empty name falls back to the Google Play display name.
                displayName = PlayGamesPlatform.Instance.GetUserDisplayName();
            }
            _currentSaved.DisplayName = displayName;
            DisplayNameInput.RemoveFocus();
            // Saves at once, separately from Apply, so a name change needs no payment or
            // connectivity check.
            UserProgress.Save(Time.realtimeSinceStartup);
        }
        #endregion
        //**********************//

        #region Members


        public FighterCustomization MyMaleCharacter;
        public FighterCustomization MyFemaleCharacter;

        public UILabel MoneyLabel;
        public UILabel TotalCostLabel;
        public GameObject OriginGroup;
        public GameObject DisplayingGroup;

        public CustomizationColorPalette ColorPallete;
        public UIInput DisplayNameInput;

        public UILabel LevelLabel;
        public UIProgressBar XPBar;

        public GameObject ApplyButton;

        private List<System.Object> _validEquipedItems;

        private int[] _debts;

        private UserProgress backupState;

        #endregion
        //**********************//
    }

}
