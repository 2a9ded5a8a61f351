// The arena scenes (levels 3 and up, one per map): what Unity's editor placed in each of them.
using System.Collections.Generic;
using IXTEVIO.Controllers;
using IXTEVIO.Enums;
using IXTEVIO.Managers;
using IXTEVIO.Models;
using IXTEVIO.Views;
using Thinksquirrel.CShake;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Builds the arena scene entirely from code. It creates a MultiplayerManager and fills its
    /// fields with the camera rig, four male and four female fighter templates, the hazards, the
    /// pickups and the HUD.
    /// </summary>
    public static class Arena
    {
        #region Layout

        // Layers as the scripts name them.
        const int Human = 8, Ground = 9, Item = 13, NegativeFx = 14;

        // The HUD's camera works in pixels (orthographic size = half the screen height), far from the arena.
        static readonly Vector3 HudOrigin = new Vector3(10000, 0, 0);

        /// <summary>
        /// GameOver hands this array to ChatButtonScrollView.Messages as the texts of the fast-chat
        /// buttons.
        /// </summary>
        static readonly string[] FastChat = { "Good game!", "Well played!", "Hello!", "Ha ha ha!", "Oops!", "Rematch?" };

        #endregion

        /// <summary>
        /// Host.Start registers this for every map scene. Sections run in order: the manager comes
        /// first so later sections can fill its fields, and Hud runs before anything that parents
        /// to its root or needs its camera.
        /// </summary>
        public static void Build()
        {
            var mm = Make.Go("MultiplayerManager").AddComponent<MultiplayerManager>();
            // hudCamera becomes the event camera of every touch-driven control below: the leave
            // button, the game input and the game over screen.
            var hud = Hud(out Camera hudCamera);

            #region Camera

            var camGo = Make.Go("Main Camera");
            camGo.tag = "MainCamera";
            // Sitting at z = -10, the camera looks at the scene at z = 0. Both follow bounds use
            // the same z, so following only moves it in x and y.
            camGo.transform.position = new Vector3(0, 3, -10);
            var cam = camGo.AddComponent<Camera>();
            cam.orthographic = true;
            // A size of 6 shows 12 units of height. From y = 3 that spans -3 to 9, with the
            // ground's top edge at y = 0.
            cam.orthographicSize = 6;
            var follow = camGo.AddComponent<CameraFollow>();
            follow.MinBound = new Vector3(-12, 3, -10);
            follow.MaxBound = new Vector3(12, 8, -10);
            follow.FocusFOV = 3.5f;
            follow.SlowestMotionTimeScale = 0.1f;
            // The shake component lives on the camera object itself, so CameraFollow holds both
            // the follow and the shake for the manager.
            follow.CamShake = camGo.AddComponent<CameraShake>();
            camGo.AddComponent<CameraCulling>();
            mm.GameCamera = follow;

            #endregion

            #region Fighters

            // Index i holds the fighter with order i + 1. Each therefore draws on its own sorting
            // layer, Character-1 to Character-4, in both arrays.
            mm.MalePrefabs = new GameObject[4];
            mm.FemalePrefabs = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                mm.MalePrefabs[i] = Fighter("Male" + (i + 1), true, i + 1);
                mm.FemalePrefabs[i] = Fighter("Female" + (i + 1), false, i + 1);
            }

            var arrow = Make.Go("ArrowPointer");
            arrow.AddComponent<SpriteRenderer>().sprite = Make.Blank("Arrow");
            mm.ArrowPrefab = arrow.AddComponent<ArrowPointing>();
            // Like every template built here (fighters, pooled effects, chat item), the arrow is
            // passed to Engine.Prefab after it is assembled.
            Engine.Prefab(arrow);

            mm.HeadIndicatorUIs = new HeadIndicatorUI[4];
            for (int i = 0; i < 4; i++)
            {
                // Four indicator slots sit 110 HUD pixels apart at x = -560, -450, -340, -230 and
                // y = 300, each created inactive.
                var head = Inactive("HeadIndicator" + (i + 1), hud, new Vector2(-560 + i * 110, 300)).AddComponent<HeadIndicatorUI>();
                head.Customization = Dress(head.transform, "HUD");
                // Dress ran before this renderer existed, so Status keeps its own sorting layer
                // instead of "HUD". It starts hidden.
                head.Status = Art("Status", head.transform, "Dead");
                head.Status.gameObject.SetActive(false);
                mm.HeadIndicatorUIs[i] = head;
            }

            // Left spawns span x -14 to -6 and right spawns span 6 to 14, both at y = 1, just
            // above the ground's top edge.
            mm.SpawnEndPoints = new[] { Spawn("Left", -14, -6), Spawn("Right", 6, 14) };

            #endregion

            #region Level objects

            // The ground is 48 wide and 2 high around y = -1, so it covers x -24 to 24 with its
            // top at y = 0. The walls at x = ±23 are 2 wide and reach from y -2 to 12.
            Block("Ground", Ground, new Vector2(0, -1), new Vector2(48, 2));
            Block("WallLeft", 0, new Vector2(-23, 5), new Vector2(2, 14));
            Block("WallRight", 0, new Vector2(23, 5), new Vector2(2, 14));

            // Arguments are the position, the throw force and the damage. Every pickup is a 1×1
            // block resting half a unit up, on the ground.
            Weapon<HeavyObject>("Crate", new Vector2(2, 0.5f), new Vector2(8, 6), 20);
            var rock = Weapon<HeavyObject>("Rock", new Vector2(-9, 0.5f), new Vector2(10, 4), 25);
            rock.Breakable = false;
            // Bomb satisfies the HeavyObject constraint of Weapon, so it gets the same pickup
            // setup plus a blast radius of 3.
            var bomb = Weapon<Bomb>("Bomb", new Vector2(-2, 0.5f), new Vector2(9, 7), 40);
            bomb.ExplosionRadius = 3;

            // The mine is 0.8×0.2 centred at y = 0.1, so it lies flat on the ground from y 0 to
            // 0.2. It is the only one-shot hazard here.
            var mine = Danger<Landmine>("Landmine", new Vector2(-4, 0.1f), new Vector2(0.8f, 0.2f), 50, NegativeBuffs.FleshExplode, true);
            // The explosion is an inactive particle child of the mine, not an FXItem.
            mine.ExplosionEffect = Particles("Explosion", mine.transform, false);

            // Centred at y = 2 with a height of 4, the stream covers y 0 to 4, floor to above a
            // fighter's head.
            var stream = Danger<ElectricityStream>("ElectricityStream", new Vector2(18, 2), new Vector2(1, 4), 30, NegativeBuffs.Shock, false);
            // the stream sparks once a second
            var invoker = stream.gameObject.AddComponent<MethodInvoker>();
            // Fx creates the sparks inactive, so they are switched on here. "Show" is the method
            // name listed for the invoker to call on this FXItem.
            invoker.Target = Fx("Sparks", stream.transform, false);
            invoker.Target.gameObject.SetActive(true);
            invoker.Methods = new[] { "Show" };

            var flatter = Make.Go("FlatterMachine").AddComponent<FlatterMachine>();
            flatter.transform.position = new Vector3(-18, 4, 0);
            flatter.gameObject.AddComponent<SpriteRenderer>().sprite = Make.Blank("FlatterMachine");
            flatter.animator = flatter.gameObject.AddComponent<Animator>();
            // The animator is added but left disabled, and the audio source loops.
            flatter.animator.enabled = false;
            flatter.Audio = Audio(flatter.gameObject, true);
            flatter.FlatterLeg = Danger<TriggerDamageObjects>("FlatterLeg", new Vector2(-18, 1), new Vector2(2, 2), 60, NegativeBuffs.BleedHead, false);
            // Passing true keeps the leg at its world position (-18, 1), a local offset of (0, -3)
            // under the machine.
            flatter.FlatterLeg.transform.SetParent(flatter.transform, true);
            // The leg is built like any hazard but starts with damage turned off.
            flatter.FlatterLeg.AllowDamage = false;
            // The machine is the only object in the manager's sync list.
            mm.SyncMonList = new LocalSyncMono[] { flatter };

            // Jumper and Stair are triggers on layer 0 with a CullableGameObject. Jumper
            // additionally gets an Animator.
            var jumper = Trigger("Jumper", new Vector2(10, 0.25f), new Vector2(1.5f, 0.5f)).AddComponent<Jumper>();
            jumper.gameObject.AddComponent<Animator>();
            Trigger("Stair", new Vector2(-10, 1), new Vector2(3, 2)).AddComponent<Stair>();

            var fx = Make.Go("FXManager").AddComponent<FXManager>();
            // Each asset pairs a pooled, active template with a count: three explosions, five
            // blood bursts and five dust clouds.
            fx.FXAssetList = new[] { Pooled("Explosion", 3), Pooled("Blood", 5), Pooled("Dust", 5) };

            #endregion

            #region HUD

            // The label starts with empty text at 120 HUD pixels above centre.
            mm.GameLabel = Label("GameLabel", hud, "", new Vector2(0, 120));
            // Both the UIButton and the DXButton2 call OnLeaveButtonClicked on the manager. The
            // second is driven through the HUD camera and the 160×60 pixel collider.
            var leave = Button("LeaveButton", hud, "Leave", mm, "OnLeaveButtonClicked", new Vector2(560, 310));
            var leaveTouch = leave.gameObject.AddComponent<DXButton2>();
            leaveTouch.EventCamera = hudCamera;
            leaveTouch.OnClick = new EventDelegate(mm, "OnLeaveButtonClicked");
            leave.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(160, 60);
            // The button starts hidden, and the manager keeps only its GameObject.
            leave.gameObject.SetActive(false);
            mm.LeaveButton = leave.gameObject;

            // The popup is centred and inactive. Yes calls LeaveThisRoom and No calls
            // OnCancelButtonClicked on the manager.
            var leavePopup = Inactive("LeavePopup", hud, Vector2.zero);
            Label("Message", leavePopup.transform, "Leave the match?", new Vector2(0, 60));
            Button("LeaveYesButton", leavePopup.transform, "Yes", mm, "LeaveThisRoom", new Vector2(-100, -40));
            Button("LeaveNoButton", leavePopup.transform, "No", mm, "OnCancelButtonClicked", new Vector2(100, -40));
            mm.LeavePopup = leavePopup;

            mm.GInput = GameInput(hud, hudCamera);

            var sound = Make.Go("SoundManager").AddComponent<SoundManager>();
            // Two sources share one object: music loops, while effects do not.
            sound.MusicSource = Audio(sound.gameObject, true);
            sound.SoundSource = Audio(sound.gameObject, false);
            sound.Musics = Clips("Background", "GameOver");
            sound.Sounds = Clips("Fight", "One", "Two", "Three", "Win", "Lose", "Finish");
            mm.SoundManager_ = sound;

            var ads = Make.Go("AdsManager").AddComponent<AdsManager>();
            ads.UnityAdsId = "1000000";
            ads.AdColonyAdsId = "app0000000000000000";
            ads.VungleAdsId = "com.FenmeVia.WrathOfFighters";
            ads.AdColonyZoneIds = new[] { "vz-interstitial", "vz-reward" };

            mm.GameOverUI = GameOver(hud, hudCamera, mm);

            Home.Connectivity(hud);
            // The popup manager lists a single popup, the no-internet one that Home builds under
            // this HUD.
            Make.Add<DXPopupManager>("PopupManager", hud).PopupList = new[] { Home.NoInternet(hud) };

            // kept across scenes once there (it calls DontDestroyOnLoad)
            if (!Object.FindObjectOfType<FPSCounter>())
            {
                var fps = Make.Go("FPSCounter");
                // The counter sits at HUD pixel offset (-600, -340), towards the lower left. Its
                // Text lives on the same object.
                fps.transform.position = HudOrigin + new Vector3(-600, -340, 0);
                fps.AddComponent<FPSCounter>().FPSText = fps.AddComponent<UnityEngine.UI.Text>();
            }

            #endregion
        }

        #region Fighter

        // A fighter prefab: the root keeps the fighter and its name/HP card; the fighter faces left at rotation 0.
        static GameObject Fighter(string name, bool male, int order)
        {
            // Only root is turned into a prefab. The fighter and its card are siblings under it,
            // and the card follows the fighter through FollowPlayer rather than through the
            // hierarchy.
            var root = Make.Go(name);
            var go = Make.Go("Fighter", root.transform);
            go.layer = Human;
            var t = go.transform;
            // The fighter falls at four times the project's gravity.
            go.AddComponent<Rigidbody2D>().gravityScale = 4;
            var body = go.AddComponent<BoxCollider2D>();
            body.size = new Vector2(1, 2);
            var feet = Make.Add<BoxCollider2D>("Feet", t);
            feet.size = new Vector2(0.8f, 0.4f);
            // The 0.8×0.4 feet box is offset by -0.8, so it spans y -1.0 to -0.6. That puts its
            // bottom on the body's bottom edge and on the GroundChecker at y = -1.
            feet.offset = new Vector2(0, -0.8f);
            go.AddComponent<Animator>();
            var sorter = go.AddComponent<SortLayerHelper>();
            sorter.LayerName = "Character-" + order;
            sorter.SortOrder = order;

            var fc = go.AddComponent<FighterController>();
            fc.IsMale = male;
            fc.OrderId = order;
            fc.Colliders = new Collider2D[] { body, feet };
            fc.HorizonWallCheckBoxSize = new Vector2(0.2f, 1.6f);
            // Because the fighter faces left at rotation 0, this 0.2-wide box spans x -0.7 to
            // -0.5, just outside the body's left edge at -0.5.
            fc.HorizonWallCheckOffset = new Vector2(-0.6f, 0);
            fc.GroundChecker = Point("GroundChecker", t, 0, -1);
            fc.Pivot = Point("Pivot", t, 0, 0);
            fc.Body = Point("Body", t, 0, 0);
            fc.Customization = Dress(fc.Body, sorter.LayerName);
            // Dress only re-layers renderers that already exist, so the skin, added afterwards, is
            // given the character layer here.
            Art("Skin", fc.Body, male ? "MaleSkin" : "FemaleSkin").sortingLayerName = sorter.LayerName;

            // The negative x offsets put every attack box in front of a left-facing fighter. For
            // example, the punch box is 0.6×0.6 centred at (-0.9, 0.3).
            fc.PunchDetector = Detector("PunchDetector", t, -0.9f, 0.3f, 0.6f, 0.6f);
            fc.KickDetector = Detector("KickDetector", t, -1, -0.4f, 0.8f, 0.6f);
            fc.KneeDetector = Detector("KneeDetector", t, -0.8f, -0.2f, 0.6f, 0.6f);
            fc.JumpKickDetector = Detector("JumpKickDetector", t, -0.9f, -0.6f, 0.8f, 0.8f);
            fc.OtherPlayerDetector = Detector("OtherPlayerDetector", t, -1, 0, 1, 1.8f);
            fc.ShortWeaponPlacement = Point("ShortWeaponPlacement", t, -0.6f, 0.1f);
            fc.MeleeWeaponPlacement = Point("MeleeWeaponPlacement", t, -0.6f, 0.2f);
            // A lifted heavy object is held 1.6 above the centre, over the head.
            fc.HeavyObjectPlacement = Point("HeavyObjectPlacement", t, 0, 1.6f);
            fc.ThrowableWeaponPlacement = Point("ThrowableWeaponPlacement", t, -0.5f, 0.5f);

            // touched by the burning or shocked fighters (layer 14)
            var aura = Make.Go("NegativeBuffCollider", t);
            aura.layer = NegativeFx;
            var auraBox = aura.AddComponent<BoxCollider2D>();
            // At 1.2×2.2 the trigger is slightly larger than the 1×2 body. It is not in Colliders,
            // only in BodyCollider.
            auraBox.size = new Vector2(1.2f, 2.2f);
            auraBox.isTrigger = true;
            fc.BodyCollider = auraBox;

            var audio = Make.Go("Audio", t);
            // The three non-looping sources share one Audio child.
            fc.InteruptableAudio = Audio(audio, false);
            fc.UnInteruptableAudio = Audio(audio, false);
            fc.DieClipAudioSource = Audio(audio, false);
            fc.KickClips = Clips("Kick1", "Kick2");
            fc.PunchClips = Clips("Punch1", "Punch2");
            // Indices follow this name list, from c[0] Hurt to c[10] Combo2Hit. Inserting or
            // reordering a name shifts every assignment below it.
            var c = Clips("Hurt", "Dizzy", "RunDizzy", "Run", "Jump", "JumpKick", "RunKick", "Throw", "PickUp", "Swing", "Combo2Hit");
            fc.HurtClip = c[0]; fc.DizzyClips = c[1]; fc.RunDizzyClip = c[2]; fc.RunClip = c[3];
            fc.JumpClip = c[4]; fc.JumpKickClip = c[5]; fc.RunKickClip = c[6]; fc.ThrowClip = c[7];
            fc.PickUpWeaponClip = c[8]; fc.WeaponSwingClip = c[9]; fc.Combo2HitClip = c[10];

            // The array order is Burn, Shock, BleedSide, and each effect starts inactive.
            fc.NegativeEffects = new[] { Fx("Burn", t, false), Fx("Shock", t, false), Fx("BleedSide", t, false) };
            // Effects passed true get AutoRotateParticle, so they turn with the fighter.
            fc.PunchEffect = Fx("PunchEffect", t, true);
            fc.Punch2Effect = Fx("Punch2Effect", t, true);
            fc.KickEffect = Fx("KickEffect", t, true);
            fc.JumpKickEffect = Fx("JumpKickEffect", t, true);
            fc.GroundPoundEffect = Fx("GroundPoundEffect", t, false);
            fc.GroundPoundImpactEffect = Fx("GroundPoundImpactEffect", t, false);
            fc.HitEffect = Fx("HitEffect", t, true);
            fc.CoughBloodEffect = Fx("CoughBloodEffect", t, false);
            fc.HeadBloodBurstEffect = Fx("HeadBloodBurstEffect", t, false);
            fc.FleshExplodeEffect = Fx("FleshExplodeEffect", t, false);
            fc.MiniShockEffect = Fx("MiniShockEffect", t, false);
            // The death effect is a bare particle object without an FXItem.
            fc.DieEffect = Particles("DieEffect", t, false);

            var card = Make.Go("ProfileUI", root.transform);
            card.SetActive(false);
            var profile = card.AddComponent<ParticipantProfileUI>();
            profile.NameLabel = Label("Name", card.transform, "", new Vector2(0, 0.4f));
            // The HP bar starts full (1). The name label has empty text until set, and the whole
            // card starts inactive.
            profile.HPBar = Make.Add<UIProgressBar>("HPBar", card.transform);
            profile.HPBar.value = 1;
            var followCard = card.AddComponent<FollowPlayer>();
            // The card follows the Fighter child, not root, at 1.6 above its pivot.
            followCard.player = t;
            followCard.offset = new Vector3(0, 1.6f, 0);
            fc.ProfileUI = profile;

            return Engine.Prefab(root);
        }

        // The hero's look (the renderers the customization dresses), drawn on the given sorting layer.
        static FighterCustomization Dress(Transform parent, string layer)
        {
            // GetComponentsInChildren(true) includes inactive children, so every renderer already
            // under parent, including ones Boot.Dress created, takes the sorting layer.
            var customization = Boot.Dress(parent.gameObject);
            foreach (var r in parent.GetComponentsInChildren<SpriteRenderer>(true))
            {
                r.sortingLayerName = layer;
            }
            return customization;
        }

        static AbstractDamageDetector Detector(string name, Transform parent, float x, float y, float w, float h)
        {
            // The box is BoxSize wide and high around the point placed at (x, y) under parent.
            var d = Point(name, parent, x, y).gameObject.AddComponent<AbstractDamageDetector>();
            d.BoxSize = new Vector2(w, h);
            return d;
        }

        // An effect: a particle system the fighter shows and stops, inactive until shown.
        static FXItem Fx(string name, Transform parent, bool turnsWithParent)
        {
            // Particles are always created inactive here. Only the rotate option varies between
            // effects.
            var go = Particles(name, parent, false);
            if (turnsWithParent)
            {
                go.AddComponent<AutoRotateParticle>();
            }
            var item = go.AddComponent<FXItem>();
            item.Alias = name;
            return item;
        }

        static FXAsset Pooled(string alias, int count)
        {
            // Unlike Fx, a pooled template has no parent and stays active. Alias carries the name
            // it is registered under.
            var go = Particles(alias, null, true);
            var item = go.AddComponent<FXItem>();
            item.Alias = alias;
            Engine.Prefab(go);
            return new FXAsset { Prefab = item, Count = count };
        }

        #endregion

        #region Level objects

        static SpawnPoints Spawn(string name, float fromX, float toX)
        {
            var spawn = Make.Go("Spawn" + name).transform;
            // Each spawn root sits at the world origin, so the points' local x and y (for example
            // -14 and 1) are also world positions.
            return new SpawnPoints { StartPoint = Point("StartPoint", spawn, fromX, 1), EndPoint = Point("EndPoint", spawn, toX, 1) };
        }

        static GameObject Block(string name, int layer, Vector2 at, Vector2 size)
        {
            var go = Make.Go(name);
            go.layer = layer;
            go.transform.position = at;
            go.AddComponent<BoxCollider2D>().size = size;
            // Every block gets a box collider of the given size and a placeholder sprite named
            // after the block.
            go.AddComponent<SpriteRenderer>().sprite = Make.Blank(name);
            return go;
        }

        static GameObject Trigger(string name, Vector2 at, Vector2 size)
        {
            var go = Block(name, 0, at, size);
            // The collider becomes a trigger on layer 0, so fighters pass through it instead of
            // landing on it.
            go.GetComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<CullableGameObject>();
            return go;
        }

        // Something to pick up (layer 13, tagged so that the fighter lifts it) and throw.
        static T Weapon<T>(string name, Vector2 at, Vector2 throwForce, short damage) where T : HeavyObject
        {
            var go = Block(name, Item, at, new Vector2(1, 1));
            // The HeavyObject tag, the Item layer and a dynamic Rigidbody2D are added to every
            // pickup, Bomb included.
            go.tag = "HeavyObject";
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<CullableGameObject>();
            var w = go.AddComponent<T>();
            w.ThrowForce = throwForce;
            w.Damage = damage;
            w.BrokeParticle = Particles("Broken", go.transform, false);
            // The impact sound is a single clip named after the weapon plus "Impact", for example
            // "CrateImpact".
            w.ImpactSFX = Clips(name + "Impact")[0];
            return w;
        }

        static T Danger<T>(string name, Vector2 at, Vector2 size, short damage, NegativeBuffs buff, bool oneShot) where T : DangerObject
        {
            // Hazards reuse Trigger, so they are layer-0 trigger boxes with culling. Damage, buff
            // and one-shot mode are set on the T component.
            var d = Trigger(name, at, size).AddComponent<T>();
            d.Damage = damage;
            d.NegativeBuff = buff;
            d.OneShot = oneShot;
            return d;
        }

        #endregion

        #region HUD and input

        static Transform Hud(out Camera camera)
        {
            var root = Make.Go("UI Root").transform;
            // The HUD root sits at HudOrigin, and its camera sits 10 units in front of the root.
            root.position = HudOrigin;
            var go = Make.Go("UICamera", root);
            go.transform.localPosition = new Vector3(0, 0, -10);
            camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            // Half the screen height makes one world unit one pixel. On a 720-pixel screen the
            // size is 360, showing y from -360 to 360 around the root.
            camera.orthographicSize = Screen.height / 2f;
            // Depth-only clearing keeps the colour already drawn, so the HUD is drawn over the
            // main camera's picture.
            camera.clearFlags = CameraClearFlags.Depth;
            return root;
        }

        // The touch pad: a thumbstick and two buttons, anchored to the screen's lower corners.
        static GameObject GameInput(Transform hud, Camera camera)
        {
            // The input object starts inactive, and everything under it is hidden with it.
            var go = Inactive("GameInput", hud, Vector2.zero);
            var input = go.AddComponent<DXGameInput>();
            input.EventCamera = camera;
            var stick = Pad("ThumbStick", go.transform, camera, new Vector2(0.12f, 0.2f));
            input.ThumbStickButton = stick.AddComponent<DXThumbstick>();
            input.ActionButton = PadButton("ActionButton", go.transform, camera, new Vector2(0.9f, 0.2f), ButtonName.Action);
            input.JumpButton = PadButton("JumpButton", go.transform, camera, new Vector2(0.78f, 0.2f), ButtonName.Jump);
            var inputs = go.AddComponent<GameInputs>();
            inputs.thumbstick = input.ThumbStickButton;
            // The handler list starts empty, and the button handlers are not added to it here.
            inputs.Handlers = new List<ButtonHandler>();
            return go;
        }

        static DXButton PadButton(string name, Transform parent, Camera camera, Vector2 anchor, ButtonName button)
        {
            var go = Pad(name, parent, camera, anchor);
            go.AddComponent<ButtonHandler>().Name = button;
            var b = go.AddComponent<DXButton>();
            // ButtonHandler gets the enum value and DXButton its string name, both from the same
            // ButtonName.
            b.ButtonName = button.ToString();
            return b;
        }

        static GameObject Pad(string name, Transform parent, Camera camera, Vector2 anchor)
        {
            var go = Make.Go(name, parent);
            var h = camera.orthographicSize;
            var w = h * Screen.width / Screen.height;
            // Anchors run 0 to 1 across the screen and map to -w..w and -h..h. On 1280×720, h =
            // 360 and w = 640, so (0.12, 0.2) lands at (-486.4, -216) from HudOrigin.
            go.transform.position = HudOrigin + new Vector3((anchor.x * 2 - 1) * w, (anchor.y * 2 - 1) * h, 0);
            go.AddComponent<SpriteRenderer>().sprite = Make.Blank(name);
            // The touch area is 140×140 HUD pixels. The anchor component is given the same anchor
            // and camera.
            go.AddComponent<BoxCollider2D>().size = new Vector2(140, 140);
            var a = go.AddComponent<DXPositionAnchor>();
            a.AnchorPoint = anchor;
            a.ActiveCamera = camera;
            return go;
        }

        static GameOverScreen GameOver(Transform hud, Camera camera, MultiplayerManager mm)
        {
            var screen = Inactive("GameOverScreen", hud, Vector2.zero).AddComponent<GameOverScreen>();
            var t = screen.transform;
            screen.EventCamera = camera;
            // The black screen is a sibling of the game over screen under the HUD root, not its
            // child, so it can be shown while the screen itself is inactive.
            screen.BlackScreen = Inactive("BlackScreen", hud, Vector2.zero);
            screen.BlackScreen.AddComponent<UISprite>().spriteName = "Black";
            screen.TitleLabel = Label("TitleLabel", t, "", new Vector2(0, 300));
            screen.ReceivedMoneyLabel = Label("ReceivedMoneyLabel", t, "", new Vector2(-120, -200));
            screen.TotalMoneyLabel = Label("TotalMoneyLabel", t, "0", new Vector2(60, -200));
            screen.LivesLabel = Label("LivesLabel", t, "", new Vector2(260, -200));
            screen.CountDownUILabel = Label("CountDownLabel", t, "", new Vector2(0, -260));

            screen.UserInfoUIs = new GameObject[4];
            // Slot i holds two cards: the male card at index i and the female card at index i + 4.
            // The slots sit 300 pixels apart, from x = -450 to 450.
            screen.CharacterUIs = new UserInfoUI[8];
            screen.BubbleChats = new BubbleChat[4];
            for (int i = 0; i < 4; i++)
            {
                var slot = Inactive("Player" + (i + 1), t, new Vector2(-450 + i * 300, 40));
                screen.UserInfoUIs[i] = slot;
                screen.CharacterUIs[i] = Home.Card("Male", slot.transform);
                screen.CharacterUIs[i + 4] = Home.Card("Female", slot.transform);
                // Each slot's chat bubble sits 200 pixels above the slot and starts hidden.
                var bubble = Inactive("BubbleChat", slot.transform, new Vector2(0, 200)).AddComponent<BubbleChat>();
                bubble.MessageUILabel = Label("Message", bubble.transform, "", Vector2.zero);
                screen.BubbleChats[i] = bubble;
            }

            var reward = Inactive("RewardPopup", t, Vector2.zero).AddComponent<RewardPopup>();
            reward.RewardLabel = Label("RewardLabel", reward.transform, "", Vector2.zero);
            screen.RewardPopup = reward;

            // Exit calls the manager's LeaveThisRoom, while Ads and Chat call methods on the
            // screen.
            screen.ExitButton = Button("ExitButton", t, "Exit", mm, "LeaveThisRoom", new Vector2(-540, -310)).gameObject;
            screen.AdsButton = Button("AdsButton", t, "Watch a video", screen, "OnAdsButtonClicked", new Vector2(540, -310)).gameObject;
            var chatButton = Button("ChatButton", t, "Chat", screen, "OnChatButtonClicked", new Vector2(540, -220));
            var chatToggle = chatButton.gameObject.AddComponent<DXToggleButton>();
            chatToggle.EventCamera = camera;
            chatToggle.OnTurnOnCallback = new EventDelegate(screen, "OnChatButtonClicked");
            // Turning the toggle on and turning it off both call the same method, so every flip
            // calls OnChatButtonClicked.
            chatToggle.OnTurnOffCallback = new EventDelegate(screen, "OnChatButtonClicked");
            foreach (var b in new[] { screen.ExitButton, screen.AdsButton, chatButton.gameObject })
            {
                Focusable(b);
                // Each of the three buttons gets a focus border and a 160×60 pixel collider.
                b.AddComponent<BoxCollider2D>().size = new Vector2(160, 60);
            }

            // fast chat: a scroll view of message buttons in a panel the chat button shows and hides
            var panel = Inactive("ChatPanel", t, new Vector2(420, 0));
            var scroll = Make.Add<UIScrollView>("ChatScrollView", panel.transform);
            var chat = scroll.gameObject.AddComponent<ChatButtonScrollView>();
            chat.Grid = Make.Add<UIGrid>("Grid", scroll.transform);
            chat.Grid.arrangement = UIGrid.Arrangement.Vertical;
            // Vertical arrangement with 60-pixel cells stacks the messages one per row.
            chat.Grid.cellHeight = 60;
            chat.CenterOnChild = chat.Grid.gameObject.AddComponent<UICenterOnChild>();
            chat.Messages = FastChat;
            chat.OnItemClicked = new EventDelegate(screen, "OnMessageButtonClicked");
            // With no parent and no target, this template has no click handler. Clicks reach the
            // screen through OnItemClicked instead.
            var item = Button("ChatItem", null, "", null, null, Vector2.zero);
            // the first message takes the pad's focus when the list opens
            item.gameObject.AddComponent<UIKeyNavigation>().startsSelected = true;
            chat.ButtonPrefab = Focusable(item.gameObject);
            // The item is made a prefab only after it is fully built and focusable.
            Engine.Prefab(item.gameObject);
            screen.ChatbuttonScrollView = chat;
            return screen;
        }

        // Pad and keyboard focus: a border sprite shown while focused.
        static FocusableUI Focusable(GameObject go)
        {
            var f = go.AddComponent<FocusableUI>();
            // The border is a child sprite named "Focus" using the sprite "Focus".
            f.focusSprite = Make.Add<UISprite>("Focus", go.transform);
            f.focusSprite.spriteName = "Focus";
            return f;
        }

        static UIButton Button(string name, Transform parent, string text, MonoBehaviour target, string method, Vector2 at)
        {
            var b = Make.Add<UIButton>(name, parent);
            b.transform.localPosition = at;
            b.gameObject.AddComponent<UISprite>().spriteName = "Button";
            Label("Label", b.transform, text, Vector2.zero);
            // Unity's bool conversion makes a null target skip the delegate, leaving a button
            // without an onClick entry.
            if (target)
            {
                b.onClick.Add(new EventDelegate(target, method));
            }
            return b;
        }

        static UILabel Label(string name, Transform parent, string text, Vector2 at)
        {
            // Home.Label creates the label, and the position is applied locally under parent.
            var l = Home.Label(name, parent, text);
            l.transform.localPosition = at;
            return l;
        }

        #endregion

        #region Helpers

        static GameObject Inactive(string name, Transform parent, Vector2 at)
        {
            var go = Make.Go(name, parent);
            // The position is set before deactivating. The object stays inactive until code shows
            // it.
            go.transform.localPosition = at;
            go.SetActive(false);
            return go;
        }

        static Transform Point(string name, Transform parent, float x, float y)
        {
            var t = Make.Go(name, parent).transform;
            // The point sits at (x, y) relative to parent, or at world (x, y) when parent is null.
            t.localPosition = new Vector3(x, y, 0);
            return t;
        }

        static SpriteRenderer Art(string name, Transform parent, string art)
        {
            var r = Make.Add<SpriteRenderer>(name, parent);
            // A null art name leaves the renderer without a sprite.
            if (art != null)
            {
                r.sprite = Make.Blank(art);
            }
            return r;
        }

        static GameObject Particles(string name, Transform parent, bool active)
        {
            var go = Make.Go(name, parent);
            go.AddComponent<ParticleSystem>();
            // Callers choose the state: inactive for effects under a fighter or object, active for
            // pooled templates.
            go.SetActive(active);
            return go;
        }

        static AudioSource Audio(GameObject go, bool loop)
        {
            var a = go.AddComponent<AudioSource>();
            a.loop = loop;
            return a;
        }

        // Missing sounds: silent clips named after what they stand for.
        static AudioClip[] Clips(params string[] names)
        {
            var clips = new AudioClip[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                // Each clip is one sample on one channel at 44100 Hz and is not streamed. The
                // array keeps the order of names, which Fighter's indexing relies on.
                clips[i] = AudioClip.Create(names[i], 1, 1, 44100, false);
            }
            return clips;
        }

        #endregion
    }
}
