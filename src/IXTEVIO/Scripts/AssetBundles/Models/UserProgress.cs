/*
 * Holds one player's progress (name, gender, money, lives, level, experience, win and loss counts,
 * owned and equipped items) and stores it in Google Play Games saved games. Each property setter
 * mirrors a changed value into the base dictionary under a short key, and OnInitialized reads
 * those keys back with starting values. Equipped items are two 14-slot lists, one per gender,
 * indexed by the int value of ItemTypes. The static part keeps one CurrentSaved instance and a
 * shared open save handle. Load opens and reads the "saved-item" slot and then reopens it, and
 * Save commits the bytes plus the played time accrued since the previous save.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using IXTEVIO.Managers;
using IXTEVIO.Enums;

namespace IXTEVIO.Models
{
    public class UserProgress : DictionaryBaseObject
    {
        private string _displayName = null;
        private int _gender;
        private List<object> _ownedItems;
        private List<object> m_equipedItems;
        private List<object> f_equipedItems;
        private ObscuredInt _money = 0;
        /// <summary>
        /// The starting values here are replaced by OnInitialized, which uses its own defaults (for
        /// example 500 money rather than 0).
        /// </summary>
        private ObscuredInt _lives = 5;
        private ObscuredInt _win = 0;
        private ObscuredInt _lose = 0;
        private ObscuredInt _level = 1;
        private ObscuredInt _exp = 0;
        private double _loseLifeTime;
        private List<StoreListingItem> _equipedDetails;

        /// <summary>
        /// The shared current profile; Load, Delete and Close replace it, and Save writes it.
        /// </summary>
        internal static UserProgress CurrentSaved { get; set; }

        /// <summary>
        /// Builds a fresh instance on every access, so callers never share it.
        /// </summary>
        internal static UserProgress Default
        {
            get
            {
                var userProgress = new UserProgress();
                userProgress.Init(string.Empty);
                return userProgress;
            }

        }

        public UserProgress()
        {
        }

        public int Gender
        {
            get
            {
                return _gender;
            }
            set
            {
                // Setters like this one write to the base dictionary only when the value changes.
                // The keys ("ge", "na", "mo", "li", "wi", "lo", "lvl", "xp", "llt") are the ones
                // OnInitialized reads back.
                if (_gender != value)
                {
                    _gender = value;
                    this["ge"] = value;
                }
            }
        }

        public string DisplayName
        {
            get
            {
                // When no name is stored, falls back to the Play Games account name; the fetched
                // name is cached but not written to the dictionary.
                if (string.IsNullOrEmpty(_displayName))
                {
                    _displayName = PlayGamesPlatform.Instance.GetUserDisplayName();
                }

                return _displayName;
            }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    this["na"] = _displayName;
                }
            }
        }

        public ObscuredInt Money {
            get
            {
                return _money;
            }
            set
            {
                if (value != _money)
                {
                    _money = value;
                    this["mo"] = _money;
                }
            }
        }

        public ObscuredInt Lives {
            get
            {
                return _lives;
            }
            set
            {
                if (_lives == value)
                    return;
                _lives = value;
                this["li"] = _lives;
            }
        }

        public ObscuredInt Win {
            get
            {
                return _win;
            }
            set
            {
                if (_win == value)
                    return;
                _win = value;
                this["wi"] = _win;
            }
        }

        public ObscuredInt Lose {
            get
            {
                return _lose;
            }
            set
            {
                if (_lose == value)
                    return;
                _lose = value;
                this["lo"] = _lose;
            }
        }

        public ObscuredInt Level {
            get
            {
                return _level;
            }
            set
            {
                if (_level == value)
                    return;
                _level = value;
                this["lvl"] = _level;
            }
        }

        public ObscuredInt EXP {
            get
            {
                return _exp;
            }
            set
            {
                if (_exp == value)
                    return;
                _exp = value;
                this["xp"] = _exp;
            }
        }

        /// <summary>
        /// Holds -1 when no value is stored (see OnInitialized).
        /// </summary>
        public double LoseLifeTime
        {
            get
            {
                return _loseLifeTime;
            }
            set
            {
                if (_loseLifeTime == value)
                    return;

                _loseLifeTime = value;
                this["llt"] = _loseLifeTime;
            }
        }
        public List<object> OwnedItems
        {
            get
            {
                return _ownedItems;
            }
        }

        public List<object> EquipedItems
        {
            get
            {
                // Picks the female list only for UserGender.Female; every other gender value uses
                // the male list.
                return (Gender == UserGender.Female) ? f_equipedItems : m_equipedItems;
            }
        }

        public List<object> GetEquipedItemList()
        {
            return (_gender == UserGender.Female) ? f_equipedItems : m_equipedItems;
        }

        /// <summary>
        /// Writes into the current gender's list in place; typeId must be below the list's length,
        /// which is 14 for the default lists.
        /// </summary>
        public void EquipItem(string itemId, ItemTypes type)
        {
            int typeId = (int)type;
            var equipedItems = GetEquipedItemList();

            equipedItems[typeId] = itemId;
        }

        public void UnEquipItem(ItemTypes type)
        {
            var equipedItems = GetEquipedItemList();
            int typeId = (int)type;

            // Unequipped slots hold string.Empty, the same marker the default lists use.
            equipedItems[typeId] = string.Empty;
        }

        public bool IsOwnedItem(string itemId)
        {
            // Owned ids come back from storage as objects, so each is compared by its ToString
            // text.
            for (int i = 0; i < _ownedItems.Count; i++)
            {
                var id = _ownedItems[i];
                if (id.ToString() == itemId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the list for the current gender only and stores it under "f_e" or "m_e".
        /// </summary>
        public void SetEquipedItemList(List<object> equipedItems)
        {
            if (_gender == UserGender.Female)
            {
                f_equipedItems = equipedItems;
                this["f_e"] = f_equipedItems;
            }
            else
            {
                m_equipedItems = equipedItems;
                this["m_e"] = m_equipedItems;
            }
        }

        public void AddEquipedItemsToOwnedItems()
        {
            var equipedItems = GetEquipedItemList();
            for (int i = 0; i < equipedItems.Count; i++)
            {
                var equipedId = equipedItems[i];
                // Equipped ids may carry a suffix after '-', as in the defaults. Only the part
                // before the first '-' is recorded as owned, and duplicates are skipped.
                var id = equipedId.ToString().Split('-')[0];
                if (!_ownedItems.Contains(id))
                {
                    _ownedItems.Add(id);
                }
            }
            this["ow"] = _ownedItems;
        }

        public void AddOwnedItem(string itemId)
        {
            if (!_ownedItems.Contains(itemId))
            {
                _ownedItems.Add(itemId);
            }
            // The list is written back even when the id was already owned.
            this["ow"] = _ownedItems;
        }

        public GameState GetInitializationState()
        {
            var state = new GameState();
            state["n"] = DisplayName;
            state["g"] = Gender;
            state["lvl"] = Level;
            // Holds one int per item slot, filled by iterating every ItemTypes value and using its
            // int value as the index.
            var equipState = new int[14];
            var spriteManager = SpriteManager.GetInstance();
            var itemTypes = System.Enum.GetValues(typeof(ItemTypes));
            for (int i = 0; i < itemTypes.Length; i++)
            {
                var itemType = (ItemTypes)itemTypes.GetValue(i);
                var typeId = (int)itemType;
                // These eight types resolve through the group sprite lookup; all others use the
                // single-sprite lookup.
                if (itemType.IsOneOf(ItemTypes.Hair, ItemTypes.Bottom, ItemTypes.Shirt, ItemTypes.Gloves,
                    ItemTypes.Socks, ItemTypes.Shoes, ItemTypes.Mouth, ItemTypes.Eyes))
                    equipState[typeId] = spriteManager.GetEquipedGroupSpriteIndexByName(itemType);
                else
                    equipState[typeId] = spriteManager.GetEquipedSpriteIndexByName(itemType);
            }
            state["c"] = equipState;
            state.Id = -2;
            return state;
        }

        public void SetEquipedItems(ItemTypes type, object modifiedId, bool equiped = true)
        {
            var typeId = (int)type;
            // Goes through EquipedItems, so the current Gender picks the list, and that list is
            // then stored again under its key.
            if (equiped)
                this.EquipedItems[typeId] = modifiedId;
            else
                this.EquipedItems[typeId] = string.Empty;
            if (Gender == UserGender.Female)
                this["f_e"] = f_equipedItems;
            else
                this["m_e"] = m_equipedItems;
        }

        public string GetEquipedItemId(ItemTypes type)
        {
            var typeId = (int)type;
            var itemId = EquipedItems[typeId];
            // Returns null for a null slot; an unequipped slot holds string.Empty and returns
            // that.
            if (itemId == null)
                return null;
            return itemId.ToString();
        }

        public void GetEquipedItemDetails(StoreListingParser parser)
        {
            var equipedItems = GetEquipedItemList();
            // Rebuilt on each call; GetMoneyWithEquipedItems reads this cached list, so call this
            // first.
            _equipedDetails = new List<StoreListingItem>();
            for (int i = 0; i< equipedItems.Count; i++)
            {
                // Slot index i doubles as the ItemTypes value. Entries of "none" are skipped, as
                // are ids the parser has no detail for.
                var itemId = equipedItems[i].ToString().Split('-')[0];
                if (itemId == "none")
                    continue;
                var itemDetail = parser.GetDetailOf(itemId, (ItemTypes)i, Gender == UserGender.Male);
                if (itemDetail != null)
                    _equipedDetails.Add(itemDetail);
            }
        }

        /// <summary>
        /// Returns only the bonus, which is 10% of each equipped item's price truncated per item:
        /// prices 250 and 95 give 25 + 9 = 34. Returns 0 before GetEquipedItemDetails has filled
        /// the list.
        /// </summary>
        public ObscuredInt GetMoneyWithEquipedItems()
        {
            ObscuredInt moneyExtraToAdd = 0;
            if (_equipedDetails != null && _equipedDetails.Count > 0)
            {
                for (int i = 0; i < _equipedDetails.Count; i++)
                {
                    var detail = _equipedDetails[i];
                    moneyExtraToAdd += (int)((float)detail.Price * 0.1f);
                }
            }
            return moneyExtraToAdd;
        }

        protected override void OnInitialized()
        {
            // Reads each field from its short key, passing male, the Play Games name, 5 lives, 500
            // money, level 1, zero counters and -1 for the life timer as the second argument.
            _gender = GetInt("ge", UserGender.Male);
            _displayName = GetString("na", PlayGamesPlatform.Instance.GetUserDisplayName());
            _lives = GetInt("li", 5);
            _money = GetInt("mo", 500);
            _ownedItems = GetList("ow");
            _level = GetInt("lvl", 1);
            _exp = GetInt("xp", 0);
            _win = GetInt("wi", 0);
            _lose = GetInt("lo", 0);
            _loseLifeTime = GetDouble("llt", -1D);
            this.m_equipedItems = GetList("m_e");
            this.f_equipedItems = GetList("f_e");
            // A fresh profile starts owning "none", the id that GetEquipedItemDetails skips.
            if (_ownedItems == null)
            {
                _ownedItems = new List<object>();
                _ownedItems.Add("none");
            }
            // With no stored male outfit, fills all 14 slots with the starting outfit and adds
            // each non-empty id to the owned list before storing the outfit under "m_e".
            if (m_equipedItems == null)
            {
                string[] defaultItems = new string[]
                {
                    string.Empty,
                    string.Empty,
                    "z5DHPA27",
                    string.Empty,
                    "7tPkd6bS",
                    "ap8XXnuF",
                    "GHwEKYNv",
                    "oHhAfqFd",
                    string.Empty,
                    string.Empty,
                    "wN498Xu2-black",
                    string.Empty,
                    string.Empty,
                    string.Empty
                };
                for (int i = 0; i < defaultItems.Length; i++)
                {
                    var ownedItem = defaultItems[i];
                    // Text after the first '-' is dropped, so an id with a colour suffix is owned
                    // under its base id.
                    if (ownedItem != string.Empty)
                        AddOwnedItem(ownedItem.Split('-')[0]);
                }
                m_equipedItems = new List<object>(defaultItems);
                this["m_e"] = m_equipedItems;
            }
            // Same setup for the female outfit, stored under "f_e".
            if (f_equipedItems == null)
            {
                string[] defaultItems = new string[]
                {
                    string.Empty,
                    string.Empty,
                    "98Z3NApC",
                    string.Empty,
                    "7tPkd6bS",
                    "PTXpvnKF",
                    "GHwEKYNv",
                    "lpYXPKWs",
                    "6pfFkuGh-yellow",
                    string.Empty,
                    "DUcuJbfm-blue",
                    string.Empty,
                    string.Empty,
                    string.Empty
                };
                for (int i = 0; i < defaultItems.Length; i++)
                {
                    var ownedItem = defaultItems[i];
                    if (ownedItem != string.Empty)
                        AddOwnedItem(ownedItem.Split('-')[0]);
                }
                f_equipedItems = new List<object>(defaultItems);
                this["f_e"] = f_equipedItems;
            }
        }

        #region Read|Write From|To SavedGame
        /// <summary>
        /// The open handle to the "saved-item" slot, shared by Load, Save and Delete; when it is
        /// null or closed, it must be opened first.
        /// </summary>
        private static ISavedGameMetadata openedMeta = null;
        private static ISavedGameClient SavedGame
        {
            get
            {
                return PlayGamesPlatform.Instance.SavedGame;
            }
        }

        private static void OpenSavedGame(System.Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // Reads from the network only, and on a conflict the original copy is kept.
            SavedGame.OpenWithAutomaticConflictResolution("saved-item",
                GooglePlayGames.BasicApi.DataSource.ReadNetworkOnly,
                ConflictResolutionStrategy.UseOriginal,
                callback);
        }

        /// <summary>
        /// Held statically because LoadSavedState reports through it after the asynchronous read;
        /// it is cleared after each report so it fires once.
        /// </summary>
        private static Callback<bool, bool> SavedGameLoadCallback;
        internal static void Load(Callback<bool, bool> callback = null)
        {
            // A second Load before the first finishes replaces this callback.
            SavedGameLoadCallback = callback;
            if (openedMeta == null || !openedMeta.IsOpen)
            {
                OpenSavedGame((openStatus, openMeta) =>
                {
                    if (openStatus == SavedGameRequestStatus.Success)
                    {
                        openedMeta = openMeta;
                        LoadSavedState();
                    }
                    else
                    {
                        // When the open fails, any existing profile is kept, otherwise Default is
                        // installed, and the callback gets (false, true).
                        if (CurrentSaved == null)
                        {
                            CurrentSaved = Default;
                        }
                        if (callback != null)
                        {
                            callback(false, true);
                            SavedGameLoadCallback = null;
                        }
                    }
                });
            }
            else
            {
                LoadSavedState();
            }
        }

        private static void LoadSavedState()
        {
            // Requires openedMeta to be open; Load sets it before calling here.
            SavedGame.ReadBinaryData(openedMeta, (readStatus, data)
                =>
            {
                if (readStatus == SavedGameRequestStatus.Success)
                {
                    // An empty or missing save gives a Default profile; otherwise the bytes are
                    // parsed into a new instance.
                    if (data == null || data.Length == 0)
                    {
                        CurrentSaved = Default;
                    }
                    else
                    {
                        CurrentSaved = new UserProgress();
                        CurrentSaved.Init(data, false);
                    }

                    if (SavedGameLoadCallback != null)
                    {
                        // The first argument is read success, and the second is whether the save
                        // was empty.
                        SavedGameLoadCallback(true, data == null || data.Length == 0);
                        SavedGameLoadCallback = null;
                    }

                    // Reopens the slot so openedMeta holds a fresh open handle for the next Save.
                    OpenSavedGame(OpenSaveCallback);
                }
                else
                {
                    if (CurrentSaved == null)
                    {
                        CurrentSaved = Default;
                    }
                    if (SavedGameLoadCallback != null)
                    {
                        SavedGameLoadCallback(false, false);
                        SavedGameLoadCallback = null;
                    }
                }
            });
        }

        private static void OpenSaveCallback(SavedGameRequestStatus status, ISavedGameMetadata meta)
        {
            if (status == SavedGameRequestStatus.Success)
            {
                openedMeta = meta;
            }
            else
            {
                openedMeta = null;
            }
        }

        private static Callback<bool> SavedGameUpdateCallback;
        /// <summary>
        /// Adds the seconds played since the last save to the slot's stored total, then commits
        /// CurrentSaved's bytes. For example, 180 s on top of 2 h gives 2 h 3 min.
        /// </summary>
        private static void SaveCurrentState(float currentPlayedTime)
        {
            var currentPlayedTimeSpan = System.TimeSpan.FromSeconds(currentPlayedTime) + openedMeta.TotalTimePlayed;
            var update = new SavedGameMetadataUpdate.Builder()
                .WithUpdatedPlayedTime(currentPlayedTimeSpan)
                .Build();

            SavedGame.CommitUpdate(openedMeta,
                update,
                CurrentSaved.ToBytes(),
                (saveStatus, updatedMeta) => {
                    if (saveStatus == SavedGameRequestStatus.Success)
                    {
                        // After a commit the slot is reopened, as after a read, so the next Save
                        // has an open handle.
                        OpenSavedGame(OpenSaveCallback);
                        if (SavedGameUpdateCallback != null)
                        {
                            SavedGameUpdateCallback(true);
                            SavedGameUpdateCallback = null;
                        }
                    }
                    else if (SavedGameUpdateCallback != null)
                    {
                        SavedGameUpdateCallback(false);
                        SavedGameUpdateCallback = null;
                    }
                });
        }

        /// <summary>
        /// The played-time counter value at the previous save; only the difference is added to the
        /// stored total.
        /// </summary>
        private static float _lastSavedTime;
        internal static void Save(float currentPlayedTime, Callback<bool> callback = null)
        {
            // A missing or unchanged profile is reported as a successful save without touching the
            // network.
            if (CurrentSaved == null || !CurrentSaved.IsDirty)
            {
                if (callback != null)
                    callback(true);
                return;
            }

            SavedGameUpdateCallback = callback;
            if (openedMeta == null || !openedMeta.IsOpen)
            {
                OpenSavedGame((openStatus, openMeta) =>
                {
                    if (openStatus == SavedGameRequestStatus.Success)
                    {
                        openedMeta = openMeta;

                        // For example, a counter of 300 s with 120 s at the last save adds 180 s.
                        var realPlayedTime = currentPlayedTime - _lastSavedTime;
                        _lastSavedTime = currentPlayedTime;

                        SaveCurrentState(realPlayedTime);
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(false);
                        }
                    }
                });
            }
            else
            {
                SaveCurrentState(currentPlayedTime - _lastSavedTime);
                _lastSavedTime = currentPlayedTime;
            }
        }

        internal static void Delete()
        {
            // Clears all PlayerPrefs, including settings such as the "sfx" volume read by
            // WeaponBase.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            if (openedMeta != null && openedMeta.IsOpen)
            {
                // The cloud copy is deleted only when a slot is open. Load then opens it again
                // and, if the read comes back empty, installs Default.
                SavedGame.Delete(openedMeta);
                openedMeta = null;
                Load(null);
            }
        }

        internal static void Close()
        {
            // Resets local state only; nothing is deleted or saved.
            SavedGameLoadCallback = null;
            CurrentSaved = Default;
            openedMeta = null;
        }

        #endregion
    }
}
