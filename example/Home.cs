// Level 2, the home scene: the menu, the popup manager with its 16 popups and what they reference.
using IXTEVIO.Managers;
using IXTEVIO.Models;
using IXTEVIO.Views;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Builds the home scene in code, with each object under a UI root, and exposes the popups and
    /// cards that Boot reuses. Popups start inactive, and buttons are wired to their targets'
    /// methods by name.
    /// </summary>
    public static class Home
    {
        /// <summary>
        /// Number of maps voted on in the lobby, with one vote label each.
        /// </summary>
        public const int Maps = 3;

        /// <summary>
        /// Types whose store panel gets a male and a female grid; every other type gets one shared
        /// grid.
        /// </summary>
        static readonly ItemTypes[] Gendered =
        {
            ItemTypes.Face, ItemTypes.Eyes, ItemTypes.Mouth, ItemTypes.Shirt,
            ItemTypes.Gloves, ItemTypes.Bottom, ItemTypes.Socks, ItemTypes.Shoes
        };

        #region Scene

        /// <summary>
        /// Builds the menu, lives, connectivity, loading, ads and alert objects, then the popup
        /// manager with its sixteen popups. The hero popup is made first because the main menu and
        /// Hero both need the same instance.
        /// </summary>
        public static void Build()
        {
            Transform r = Make.Go("UI Root").transform;

            var menu = Make.Add<HomeScreenMenu>("HomeScreenMenu", r);
            menu.Audio = menu.gameObject.AddComponent<AudioSource>();
            menu.Audio.loop = true;
            menu.Audio.Play(); // the background music plays on awake
            menu.thumbnailLoader = Make.Add<ThumbnailSpriteLoader>("ThumbnailLoader", r);
            menu.thumbnailLoader.TextureNames = new string[0]; // no thumbnail art in Resources: items show none

            var lives = Make.Add<LivesManager>("LivesManager", r);
            Connectivity(r);

            var loading = Make.Add<LoadingIndicator>("LoadingIndicator", r);
            Label("LoadingLabel", loading.transform, "Loading...");
            loading.topLeft = new Vector2(-1, 1);
            loading.topRight = new Vector2(1, 1);
            loading.bottomLeft = new Vector2(-1, -1);
            loading.bottomRight = new Vector2(1, -1);

            var ads = Make.Add<AdsManager>("AdsManager", r);
            ads.UnityAdsId = "1000000";
            ads.AdColonyAdsId = "app0000000000000000";
            ads.VungleAdsId = "com.FenmeVia.WrathOfFighters";
            ads.AdColonyZoneIds = new[] { "vz-interstitial", "vz-reward" };

            AlertDialog(r);

            var manager = Make.Add<DXPopupManager>("PopupManager", r);
            var heroPopup = Popup<HeroCustomizationPopup>("HeroPopup", r);
            // Settings receives menu.Audio, so its background music source is the one started
            // above. Hero fills in the popup made before this list rather than creating a new one.
            manager.PopupList = new DXPopup[]
            {
                NoInternet(r), SignIn<SignInRequestPopup>("SignInPopup", r), Gender(r), MainMenu(r, lives, heroPopup),
                GameMode(r), Hero(heroPopup), Leaderboard(r), NewVersion(r), Settings(r, menu.Audio), Lobby(r),
                SignIn<FBSignInRequestPopup>("FBSignInPopup", r), Popup<Popups>("RedeemPopup", r), NotEnoughPower(r, lives),
                Reward(r), Rate(r), Popup<Popups>("AboutPopup", r)
            };
        }

        #endregion

        #region Popups

        // The connectivity manager with its wifi icon, hidden while connected.
        public static ConnectivityManager Connectivity(Transform r)
        {
            // The wifi icon is a sibling under the root, not a child of the manager, so hiding it
            // leaves the manager active. Its button sits on the icon's own object and calls the
            // icon's OnWifiButtonClicked.
            var connectivity = Make.Add<ConnectivityManager>("ConnectivityManager", r);
            connectivity.WifiIcon = Make.Add<WifiIcon>("WifiIcon", r);
            connectivity.WifiIcon.wifiButton = Wire(connectivity.WifiIcon.gameObject.AddComponent<UIButton>(), connectivity.WifiIcon, "OnWifiButtonClicked");
            Label("WifiLabel", connectivity.WifiIcon.transform, "No connection");
            connectivity.WifiIcon.gameObject.SetActive(false);
            return connectivity;
        }

        /// <summary>
        /// Public so that Boot.Level0 can give the splash popup manager this same popup.
        /// </summary>
        public static DXPopup NoInternet(Transform r)
        {
            var p = Popup<NoInternetPopup>("NoInternetPopup", r);
            Button("RetryButton", p, "OnRetryButtonClicked");
            return p;
        }

        public static DXPopup NewVersion(Transform r)
        {
            var p = Popup<NewVersionPopup>("NewVersionPopup", r);
            Button("UpdateButton", p, "OnExitButtonClicked");
            return p;
        }

        /// <summary>
        /// Shared by both sign-in popups, since T only needs to be a SignInRequestPopup. The
        /// signing-in label serves as the loading screen and starts hidden.
        /// </summary>
        static T SignIn<T>(string name, Transform r) where T : SignInRequestPopup
        {
            var p = Popup<T>(name, r);
            p.LoadingScreen = Label("SigningIn", p.transform, "Signing in...").gameObject;
            p.LoadingScreen.SetActive(false);
            Button("SignInButton", p, "OnSignInButtonClicked");
            Button("ExitButton", p, "OnExitButtonClicked");
            return p;
        }

        static DXPopup Gender(Transform r)
        {
            var p = Popup<SelectGenderPopup>("GenderPopup", r);
            Button("MaleButton", p, "OnMaleButtonClicked");
            Button("FemaleButton", p, "OnFemaleButtonClicked");
            p.BackButton = Button("BackButton", p, "OnBackKeyPressed").gameObject;
            return p;
        }

        static DXPopup MainMenu(Transform r, LivesManager lives, HeroCustomizationPopup hero)
        {
            var p = Popup<MainMenuPopup>("MainMenu", r);
            p.MoneyLabel = Label("MoneyLabel", p.transform);
            // The lives label sits inside the main menu, but it is assigned to the LivesManager
            // passed in from Build.
            lives.livesText = Label("LivesLabel", p.transform);
            p.Customization = hero;
            p.AdsButton = Button("AdsButton", p, "OnWatchAdButtonClicked").gameObject;
            p.AdsButton.SetActive(false);
            p.ResetLivesButton = Button("ResetLivesButton", p, "ResetLives").gameObject;
            Button("PlayButton", p, "OnPlayButtonClicked");
            Button("HeroButton", p, "OnHeroButtonClicked");
            Button("LeaderboardButton", p, "OnLeaderboardButtonClicked");
            Button("RedeemButton", p, "OnRedeemCodeButtonClicked");
            Button("AchievementsButton", p, "OnAcheivementButtonClicked");
            Button("SettingsButton", p, "OnSettingButtonClicked");
            return p;
        }

        static DXPopup GameMode(Transform r)
        {
            var p = Popup<SelectGameModePopup>("GameModePopup", r);
            Button("1v1Button", p, "On1v1ButtonClicked");
            Button("1v2Button", p, "On1v2ButtonClicked");
            Button("1v3Button", p, "On1v3ButtonClicked");
            return p;
        }

        static DXPopup Settings(Transform r, AudioSource music)
        {
            var p = Popup<SettingPopup>("SettingsPopup", r);
            p.SoundButton = Toggle("SoundButton", p, "OnSoundToggleButtonClicked", "Sound");
            p.MusicButton = Toggle("MusicButton", p, "OnMusicToggleButtonClicked", "Music");
            p.BackgroundMusicSource = music;
            Button("AboutButton", p, "OnAboutButtonClicked");
            Button("FacebookButton", p, "OnFindUsOnFacebookButtonClicked");
            Button("SwitchHeroButton", p, "OnSwitchHeroeButtonClicked");
            Button("LogOutButton", p, "OnLogOutButtonClicked");
            return p;
        }

        /// <summary>
        /// Puts a UIButton and a ToggleUIButton on one object. For the name Sound it makes SoundOn
        /// reading "Sound: on" and a hidden SoundOff reading "Sound: off", which matches
        /// ToggleUIButton starting in the on state.
        /// </summary>
        static ToggleUIButton Toggle(string name, SettingPopup p, string method, string what)
        {
            var t = Button(name, p, method).gameObject.AddComponent<ToggleUIButton>();
            t.OnLook = Label(what + "On", t.transform, what + ": on").gameObject;
            t.OffLook = Label(what + "Off", t.transform, what + ": off").gameObject;
            t.OffLook.SetActive(false);
            return t;
        }

        static DXPopup NotEnoughPower(Transform r, LivesManager lives)
        {
            var p = Popup<NotEnoughPowerPopup>("NotEnoughPowerPopup", r);
            // Shares the same LivesManager that owns the main menu's lives label.
            p._livesManager = lives;
            p.LivesLabel = Label("PowerLivesLabel", p.transform);
            return p;
        }

        static DXPopup Reward(Transform r)
        {
            var p = Popup<RewardPopup>("RewardPopup", r);
            p.RewardLabel = Label("RewardLabel", p.transform, "+1");
            Button("OkButton", p, "OnBackKeyPressed");
            return p;
        }

        static DXPopup Rate(Transform r)
        {
            var p = Popup<RateAndReviewPopup>("RatePopup", r);
            Button("RateButton", p, "OnRateButtonClicked");
            Button("LaterButton", p, "OnBackKeyPressed");
            return p;
        }

        /// <summary>
        /// Each label is a child of its button, so the loop below hides the buttons through the
        /// labels' parents. The dialog is not a DXPopup and stays out of the popup list.
        /// </summary>
        static void AlertDialog(Transform r)
        {
            var d = Make.Add<DXAlertDialog>("AlertDialog", r);
            d.yesLabel = Label("YesLabel", Button("YesButton", d, "OnYesButtonClicked").transform, "Yes");
            d.noLabel = Label("NoLabel", Button("NoButton", d, "OnNoButtonClicked").transform, "No");
            d.okLabel = Label("OkLabel", Button("OkButton", d, "OnOkButtonClicked").transform, "OK");
            foreach (var l in new[] { d.yesLabel, d.noLabel, d.okLabel }) l.cachedTransform.parent.gameObject.SetActive(false);
        }

        #endregion

        #region Leaderboards

        /// <summary>
        /// Builds the own-score row inside the popup, a score row prefab kept out of the scene, a
        /// scroll view with a centred grid, and a friends board nested inside the popup.
        /// </summary>
        static DXPopup Leaderboard(Transform r)
        {
            var p = Popup<LeaderboardPopup>("LeaderboardPopup", r);
            p.InfoLabel = Label("InfoLabel", p.transform);
            p.Item = ScoreItem(Make.Go("MyScore", p.transform));
            p.Item.IsMine = true;
            // The prefab is made without a parent and, unlike the own-score row, gets a focus
            // sprite and takes part in focusing.
            var prefab = ScoreItem(Make.Go("ScoreItem"));
            prefab.focusSprite = Make.Add<UISprite>("Focus", prefab.transform);
            prefab.IgnoreFocusable = false;
            p.ScoreItemPrefab = Prefab(prefab);
            var view = Make.Add<UIScrollView>("ScoreView", p.transform);
            p.Grid = Make.Add<UIGrid>("ScoreGrid", view.transform);
            p.CenterOnChild = p.Grid.gameObject.AddComponent<UICenterOnChild>();
            p.ShareButton = Button("ShareButton", p, "OnShareButtonClicked").gameObject;
            Button("InviteButton", p, "OnInviteButtonClicked");

            // The friends board is itself a popup, inactive inside the leaderboard, with five
            // ready rows named Friend1 to Friend5.
            var friends = Popup<DXLeaderboardUI>("FriendsBoard", p.transform);
            friends.ErrorLabel = Label("FriendsError", friends.transform);
            friends.ScoreGrid = Make.Go("FriendsGrid", friends.transform).transform;
            for (int i = 1; i <= 5; i++) ScoreItem(Make.Go("Friend" + i, friends.ScoreGrid));
            Button("RefreshButton", friends, "OnRefreshButtonClicked");
            Button("FriendsInviteButton", friends, "OnInviteButtonClicked");
            Button("CloseButton", friends, "Hide");
            // Its open button is placed on the leaderboard instead, because a button inside the
            // inactive board would be inactive too. CloseButton calls Hide on the board.
            Button("FriendsButton", friends, "Show", p.transform);
            return p;
        }

        /// <summary>
        /// Adds the row component to go and gives it a picture, a medal and four labels. Rows
        /// ignore focus unless the caller turns it back on.
        /// </summary>
        static LeaderboardScoreItem ScoreItem(GameObject go)
        {
            var item = go.AddComponent<LeaderboardScoreItem>();
            Transform t = item.transform;
            item.IgnoreFocusable = true;
            item.ImageSprite = Make.Add<UI2DSprite>("Picture", t);
            item.MedalSprite = Make.Add<UISprite>("Medal", t);
            item.RankLabel = Label("Rank", t);
            item.NameLabel = Label("Name", t);
            item.WinLabel = Label("Wins", t);
            item.LoseLabel = Label("Losses", t);
            return item;
        }

        #endregion

        #region Hero customization

        /// <summary>
        /// Fills in the hero popup built in Build with two dressed bodies, profile labels and a
        /// name input, a nine-button colour palette, and one store panel per item type that is
        /// opened by its icon under OriginGroup.
        /// </summary>
        static DXPopup Hero(HeroCustomizationPopup p)
        {
            Transform t = p.transform;
            p.MyMaleCharacter = Boot.Dress(Make.Go("MaleHero", t));
            p.MyFemaleCharacter = Boot.Dress(Make.Go("FemaleHero", t));
            p.MoneyLabel = Label("HeroMoneyLabel", t);
            p.TotalCostLabel = Label("TotalCostLabel", t, "0");
            p.LevelLabel = Label("LevelLabel", t);
            p.XPBar = Make.Add<UIProgressBar>("XPBar", t);
            p.DisplayNameInput = Make.Add<UIInput>("NameInput", t);
            p.DisplayNameInput.label = Label("NameLabel", p.DisplayNameInput.transform);
            Button("NameOkButton", p, "OnSubmitProfileName");
            p.ApplyButton = Button("ApplyButton", p, "OnApplyButtonClicked").gameObject;
            p.OriginGroup = Make.Go("OriginGroup", t);
            p.DisplayingGroup = Make.Go("DisplayingGroup", t);

            var palette = Make.Add<CustomizationColorPalette>("ColorPalette", p.DisplayingGroup.transform);
            palette.Customization = p;
            p.ColorPallete = palette;
            // Nine colour buttons, each hidden, calling the palette's OnColorButtonClicked with
            // itself as the argument; for example, the first button is named Color1 and passes
            // Color1.
            palette.Buttons = new ColorButton[9];
            for (int i = 0; i < palette.Buttons.Length; i++)
            {
                var b = Make.Add<ColorButton>("Color" + (i + 1), palette.transform);
                b.gameObject.AddComponent<UISprite>();
                b.Button = Wire(b.gameObject.AddComponent<UIButton>(), palette, "OnColorButtonClicked", b);
                b.gameObject.SetActive(false);
                palette.Buttons[i] = b;
            }

            // One item prefab is shared by every panel.
            var item = StoreItemPrefab();
            // ScrollViews follows the value order of ItemTypes, so with 14 types, index 0 is Hat
            // and index 13 is Mask.
            var types = (ItemTypes[])System.Enum.GetValues(typeof(ItemTypes));
            palette.ScrollViews = new GameObject[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                var panel = Make.Add<StoreItemScrollPanel>(types[i] + "View", p.DisplayingGroup.transform);
                panel.ItemPrefab = item;
                panel.Types = new[] { types[i] };
                panel.ColorPalette = palette;
                panel.ScrollView = panel.gameObject.AddComponent<UIScrollView>();
                bool gendered = System.Array.IndexOf(Gendered, types[i]) >= 0;
                // For gendered types the grid order is male, then female.
                panel.Grids = gendered
                    ? new[] { Grid("MaleGrid", panel.transform), Grid("FemaleGrid", panel.transform) }
                    : new[] { Grid("Grid", panel.transform) };
                palette.ScrollViews[i] = panel.gameObject;
                // The icon button lives in OriginGroup and passes the panel's GameObject to
                // OnCustomizeIconClicked; the panel itself starts hidden.
                Button(types[i] + "Icon", p, "OnCustomizeIconClicked", p.OriginGroup.transform, panel.gameObject);
                panel.gameObject.SetActive(false);
            }
            // Only OriginGroup shows at first, because the palette and all the panels sit in the
            // hidden DisplayingGroup.
            p.DisplayingGroup.SetActive(false);
            return p;
        }

        static UIGrid Grid(string name, Transform parent)
        {
            var g = Make.Add<UIGrid>(name, parent);
            g.gameObject.AddComponent<UICenterOnChild>();
            return g;
        }

        /// <summary>
        /// Builds the store item with a thumbnail, a price tag label, a hidden lock, a focus sprite
        /// and a click that calls the item's OnButtonClicked, then turns it into a prefab.
        /// </summary>
        static StoreItemUI StoreItemPrefab()
        {
            var item = Make.Add<StoreItemUI>("StoreItem");
            Transform t = item.transform;
            item.ThumbnailUnity = Make.Add<UI2DSprite>("Thumbnail", t);
            item.PriceTagLabel = Label("Price", Make.Go("PriceTag", t).transform);
            item.LockSprite = Make.Add<UISprite>("Lock", t).gameObject;
            item.LockSprite.SetActive(false);
            item.Focusable = item.gameObject.AddComponent<FocusableUI>();
            item.Focusable.focusSprite = Make.Add<UISprite>("Focus", t);
            Wire(item.gameObject.AddComponent<UIButton>(), item, "OnButtonClicked");
            return Prefab(item);
        }

        #endregion

        #region Lobby

        /// <summary>
        /// Builds the waiting and lobby groups, four male and four female player cards, and a
        /// hidden vote panel with Maps labels, named Map1Votes to Map3Votes.
        /// </summary>
        static DXPopup Lobby(Transform r)
        {
            var p = Popup<LobbyPopup>("LobbyPopup", r);
            p.StatusLabel = Label("StatusLabel", p.transform);
            p.TipLabel = Label("TipLabel", p.transform);
            p.waitingUIGroup = Make.Go("Waiting", p.transform);
            p.lobbyUIGroup = Make.Go("Lobby", p.transform);
            Transform lobby = p.lobbyUIGroup.transform;
            p.MaleUserInfoUIs = new UserInfoUI[4];
            p.FemaleUserInfoUIs = new UserInfoUI[4];
            // Cards are made in pairs, so MaleCard1 to MaleCard4 and FemaleCard1 to FemaleCard4
            // sit at matching indexes in the two arrays.
            for (int i = 0; i < 4; i++)
            {
                p.MaleUserInfoUIs[i] = Card("MaleCard" + (i + 1), lobby);
                p.FemaleUserInfoUIs[i] = Card("FemaleCard" + (i + 1), lobby);
            }
            p.MapSelectionPanel = Make.Add<VoteMapPanel>("VotePanel", lobby);
            p.MapSelectionPanel.VoteLabels = new UILabel[Maps];
            for (int i = 0; i < Maps; i++) p.MapSelectionPanel.VoteLabels[i] = Label("Map" + (i + 1) + "Votes", p.MapSelectionPanel.transform);
            p.MapSelectionPanel.gameObject.SetActive(false);
            return p;
        }

        /// <summary>
        /// The hero object gets both the dressed body from Boot.Dress and an Animator, and the card
        /// starts hidden.
        /// </summary>
        public static UserInfoUI Card(string name, Transform parent)
        {
            var c = Make.Add<UserInfoUI>(name, parent);
            Transform t = c.transform;
            c.NameLabel = Label("Name", t);
            c.LevelLabel = Label("Level", t);
            c.EXPLabel = Label("EXP", t);
            var hero = Make.Go("Hero", t);
            c.Customization = Boot.Dress(hero);
            c.CharacterAnimator = hero.AddComponent<Animator>();
            c.gameObject.SetActive(false);
            return c;
        }

        #endregion

        #region Widgets

        /// <summary>
        /// Creates the popup component on a new child object and deactivates it, so every popup
        /// built here starts hidden.
        /// </summary>
        public static T Popup<T>(string name, Transform parent) where T : DXPopup
        {
            var p = Make.Add<T>(name, parent);
            p.gameObject.SetActive(false);
            return p;
        }

        // A button whose click calls target.method (with arg as its parameter); a child of the target unless a parent is given.
        public static UIButton Button(string name, MonoBehaviour target, string method, Transform parent = null, Object arg = null)
        {
            // With no parent given, the button becomes a child of the target and is hidden along
            // with it. FriendsButton passes the leaderboard as its parent so that it stays
            // clickable while the friends board is hidden.
            return Wire(Make.Add<UIButton>(name, parent ?? target.transform), target, method, arg);
        }

        /// <summary>
        /// Adds to onClick without clearing it. arg is tested with UnityEngine.Object's truth
        /// check, so a null or destroyed object is skipped; otherwise it becomes the delegate's
        /// first parameter under the object's name.
        /// </summary>
        static UIButton Wire(UIButton b, MonoBehaviour target, string method, Object arg = null)
        {
            var d = new EventDelegate(target, method);
            if (arg) d.parameters[0] = new EventDelegate.Parameter(arg, arg.name);
            b.onClick.Add(d);
            return b;
        }

        // A prefab: an asset outside the scene, that gets no messages; Instantiate gives live copies.
        static T Prefab<T>(T c) where T : Component
        {
            Engine.Prefab(c.gameObject);
            return c;
        }

        /// <summary>
        /// Creates a UILabel on a new child object; the text defaults to empty.
        /// </summary>
        public static UILabel Label(string name, Transform parent, string text = "")
        {
            var l = Make.Add<UILabel>(name, parent);
            l.text = text;
            return l;
        }

        #endregion
    }
}
