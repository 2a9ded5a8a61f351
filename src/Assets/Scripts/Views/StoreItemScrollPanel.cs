/*
 * Builds the store's scrollable item grids from StoreListingParser data and keeps them in step
 * with what the user owns. Start fills every grid and alternates gender: grid 0 uses male lists,
 * grid 1 female, and so on. OnEnable then shows only the grid that matches the saved gender when
 * there are two or more grids, and refreshes owned items. Update turns UICenterOnChild on for
 * controller input and off again on touch.
 */
using System.Collections.Generic;

using IXTEVIO.Models;
using IXTEVIO.Controllers;

using UnityEngine;

namespace IXTEVIO.Views
{
    public class StoreItemScrollPanel : MonoBehaviour
    {
        public StoreItemUI ItemPrefab;
        public UIGrid[] Grids;
        public ItemTypes[] Types;
        public CustomizationColorPalette ColorPalette;
        public UIScrollView ScrollView;

        /// <summary>
        /// One list of spawned StoreItemUI per grid, indexed like Grids; Init appends to the list
        /// at _activeGridIndex.
        /// </summary>
        List<StoreItemUI>[] gridItems;

        UICenterOnChild[] _centerOnChild;
        int _activeGridIndex;
        bool _usingController;
        bool _initalized;

        void OnEnable()
        {
            // Unity calls OnEnable before Start, while _initalized is still false, so the first
            // call does nothing and Start calls it again. With two or more grids, only grids 0 and
            // 1 are toggled.
            if(Grids.Length > 1 && _initalized)
            {
                bool male = UserProgress.CurrentSaved.Gender == UserGender.Male;
                if (male)
                {
                    Grids[0].gameObject.SetActive(true);
                    Grids[1].gameObject.SetActive(false);
                    _activeGridIndex = 0;
                }
                else
                {
                    Grids[0].gameObject.SetActive(false);
                    Grids[1].gameObject.SetActive(true);
                    _activeGridIndex = 1;
                }

                UpdateActiveGridItems();
            }
            else if (_initalized)
            {
                _activeGridIndex = 0;

                Grids[0].gameObject.SetActive(true);

                UpdateActiveGridItems();
            }
        }

        /// <summary>
        /// Focuses the first item, then hides the price tag of each owned item and unlocks and
        /// shows any that were marked Locked. An empty list for the active grid makes items[0]
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateActiveGridItems()
        {
            UserProgress up = UserProgress.CurrentSaved;

            List<StoreItemUI> items = gridItems[_activeGridIndex];
            if (items[0] && items[0].Focusable)
            {
                items[0].Focusable.SetFocus(true);
            }

            for (int i = 0; i < items.Count; i++)
            {
                StoreItemUI item = items[i];
                string id = item.Details.ID;
                if (up.IsOwnedItem(id))
                {
                    item.PriceTagLabel.cachedTransform.parent.gameObject.SetActive(false);
                    if (item.Details.Locked)
                    {
                        // Details is the parser's own StoreListingItem, so clearing Locked here
                        // changes the shared entry as well.
                        item.Details.Locked = false;
                        item.ChangeLockSprite();
                    }
                }
            }
        }

        void Start()
        {
            bool male = true;

            StoreListingParser p = ColorPalette.Customization.DataParser;
            gridItems = new List<StoreItemUI>[Grids.Length];
            _centerOnChild = new UICenterOnChild[Grids.Length];
            for (int gridIdx = 0; gridIdx < Grids.Length; gridIdx++)
            {
                UIGrid grid = Grids[gridIdx];
                UICenterOnChild centerOnChild = grid.GetComponent<UICenterOnChild>();
				_centerOnChild [gridIdx] = centerOnChild;
				if (centerOnChild)
					centerOnChild.enabled = false;
				gridItems [gridIdx] = new List<StoreItemUI>();
                // Set to the grid being built because Init adds items to gridItems at this index.
                _activeGridIndex = gridIdx;
                for (int typeIdx = 0; typeIdx < Types.Length; typeIdx++)
                {
                    ItemTypes type = Types[typeIdx];
                    // The list is the parser's own, so the Insert below also adds "none" to the
                    // data that GetDetailOf and GetPriceOf search.
                    List<StoreListingItem> items = p.GetStoreListingOf(type, male);
                    if(items != null)
                    {
                        //in this project, we allow the null value for the non-basic items, so
                        //I should insert that value to somewhere, right here
                        if(type == ItemTypes.Mask || type == ItemTypes.Glasses ||
                            type == ItemTypes.Gloves ||
                            type == ItemTypes.Socks ||
                            type == ItemTypes.Hair ||
                            type == ItemTypes.Shoes ||
                            type == ItemTypes.Hat ||
                            (type == ItemTypes.Shirt && male))
                        {
                            // Adds a free "none" entry at index 0 for the listed types, and for
                            // Shirt only while building male grids.
                            StoreListingItem detail = new StoreListingItem();
                            detail.Type = type;
                            detail.ID = "none";
                            detail.UnlockedLevel = 1;
                            detail.Colors = ItemColors.None;
                            detail.Price = 0u;
                            items.Insert(0, detail);
                        }

                        Init(items, grid);
                    }
                }
                // Flips gender for the next grid, so even indexes are male and odd ones female.
                male = !male;
            }

            _initalized = true;
            OnEnable();
        }

		void Update()
		{
			if (_centerOnChild != null) {
				// Any touch turns centering off. With no touches, a raw axis value of exactly 1
				// (right or up) turns it on, while -1 does not.
				if (_usingController && Input.touchCount > 0) {
					_usingController = false;
					for(int i = 0; i < _centerOnChild.Length; i++)
						_centerOnChild[i].enabled = false;
				} else if (!_usingController && Input.touchCount == 0) {
					if (Input.GetAxisRaw ("Horizontal") == 1f || Input.GetAxisRaw ("Vertical") == 1f) {
						_usingController = true;
						for(int i = 0; i < _centerOnChild.Length; i++)
							_centerOnChild[i].enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// Spawns one StoreItemUI per entry, hides the price tag of owned items, links each item's
		/// focus to the grid's UICenterOnChild, parents it under the grid and then focuses the
		/// first item. Entries marked Locked are deactivated by StoreItemUI.Init.
		/// </summary>
		public void Init(List<StoreListingItem> itemList, UIGrid grid)
        {
            UserProgress up = UserProgress.CurrentSaved;
            UICenterOnChild centerOnChild = grid.GetComponent<UICenterOnChild> ();
			StoreItemUI firstItem = null;
			for (int i = 0; i < itemList.Count; i ++) {
				StoreListingItem detail = itemList [i];
				StoreItemUI item = Instantiate (ItemPrefab) as StoreItemUI;
				item.Init (detail, ColorPalette);
				if (!firstItem) {
					firstItem = item;
				}
                gridItems[_activeGridIndex].Add(item);

				if (up.IsOwnedItem (detail.ID)) {
					item.PriceTagLabel.cachedTransform.parent.gameObject.SetActive (false);
				}

				Transform itemTrans = item.transform;
				if (centerOnChild) {
					item.Focusable.centerOfChild = centerOnChild;
				}
				AddItemToGrid (itemTrans, grid);
			}
			if (firstItem && firstItem.Focusable) {
				firstItem.Focusable.SetFocus (true);
			}
			grid.enabled = true;
		}

        /// <summary>
        /// The added UIDragScrollView makes drags on an item scroll ScrollView; local scale is
        /// reset to one after parenting.
        /// </summary>
        void AddItemToGrid(Transform itemTrans, UIGrid grid)
        {
            itemTrans.gameObject.AddComponent<UIDragScrollView>().scrollView = ScrollView;
            grid.AddChild(itemTrans);
            itemTrans.localScale = Vector3.one;
        }
    }
}
