/*
 * Draws an in-game IMGUI settings window that reads and writes the mod's BepInEx config entries
 * directly through GathererManager.Instance.Config. Update watches the configured toggle key and
 * Escape and flips _isOpen. OnGUI draws only while _isOpen is set: it builds its styles lazily and
 * hands the window body to DrawWindowContents, which picks one of four tab drawers from
 * _activeTab. Category headers and child toggles keep each other in step through
 * DrawCategoryHeader and DrawToggle. The cursor is released while the window is open, and on close
 * it is relocked only when no game screen still needs it.
 */
using System;
using BepInEx.Configuration;
using UnityEngine;
using ValheimGatherer.Configuration;
using ValheimGatherer.Core;

namespace ValheimGatherer.UI
{
    /// <summary>
    /// Lives as a component on the object passed to Attach, and Unity drives it through Awake,
    /// Update, OnGUI and OnDestroy.
    /// </summary>
    public class GathererInGameUI : MonoBehaviour
    {
        /// <summary>
        /// Single live instance. Attach and Awake both assign it, and IsMenuOpen reads it so other
        /// code can ask about the window without holding a reference.
        /// </summary>
        private static GathererInGameUI _instance;
        public static GathererInGameUI Instance => _instance;

        private bool _isOpen;
        /// <summary>
        /// Starting value only, because Awake replaces it with a centered rect of the same 720x520
        /// size.
        /// </summary>
        private Rect _windowRect = new Rect(80, 80, 720, 520);
        /// <summary>
        /// Set by the tab buttons in DrawWindowContents. Values 0-2 pick a tab, and any other value
        /// draws the map tab.
        /// </summary>
        private int _activeTab;
        /// <summary>
        /// Shared by all four tabs, so switching tabs keeps the previous scroll offset.
        /// </summary>
        private Vector2 _scrollPos = Vector2.zero;

        /// <summary>
        /// Built once by InitStyles inside OnGUI. A non-null _winStyle marks the whole set as
        /// ready.
        /// </summary>
        private GUIStyle _winStyle;
        private GUIStyle _headerStyle;
        private GUIStyle _tabStyle;
        private GUIStyle _tabActiveStyle;
        private GUIStyle _sectionStyle;
        private GUIStyle _toggleStyle;
        private GUIStyle _labelStyle;
        private GUIStyle _btnStyle;
        /// <summary>
        /// 1x1 solid textures used as stretched backgrounds. OnDestroy frees them.
        /// </summary>
        private Texture2D _bgTexture;
        private Texture2D _tabActiveTexture;

        /// <summary>
        /// Returns false before any instance exists, so callers need no null check.
        /// </summary>
        public static bool IsMenuOpen => _instance != null && _instance._isOpen;

        public static void Attach(GameObject root)
        {
            // Adds the component only when no instance exists yet, so repeated calls do not stack
            // several windows.
            if (_instance == null)
                _instance = root.AddComponent<GathererInGameUI>();
        }

        private void Awake()
        {
            // AddComponent runs Awake before returning, so _instance already points here when
            // Attach assigns it.
            _instance = this;
            // Centers the window using integer division and keeps it at least 20 px from the
            // top-left. On 1920x1080 this gives x=600 and y=280. On a 640-wide screen, (640-720)/2
            // = -40 is raised to 20.
            _windowRect = new Rect(Mathf.Max(20, (Screen.width - 720) / 2), Mathf.Max(20, (Screen.height - 520) / 2), 720, 520);
        }

        // Central keybind handling so ToggleUiKey and Escape behave consistently
        private void Update()
        {
            var cfg = GathererManager.Instance.Config;
            // Without a config there is no key to compare against, so all key handling waits until
            // the manager has one.
            if (cfg == null)
                return;

            if (Input.GetKeyDown(cfg.ToggleUiKey.Value))
                ToggleMenu();

            // Escape only closes the window and never opens it. Closing drops input focus so the
            // game can take the cursor back.
            if (_isOpen && Input.GetKeyDown(KeyCode.Escape))
            {
                _isOpen = false;
                TakeInputFocus(false);
            }

            // The cursor is unlocked again on every frame while open, not just when opening. That
            // way a lock applied between frames cannot leave the window unclickable.
            if (_isOpen)
            {
                ZCursor.LockState = CursorLockMode.None;
                ZCursor.Show();
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }

        /// <summary>
        /// Public way to flip the open state, which also moves cursor focus to match. Update calls
        /// it when the toggle key is pressed.
        /// </summary>
        public void ToggleMenu()
        {
            _isOpen = !_isOpen;
            TakeInputFocus(_isOpen);
        }

        private void TakeInputFocus(bool focus)
        {
            if (focus)
            {
                // Unlock the cursor so the OnGUI window can be clicked.
                ZCursor.LockState = CursorLockMode.None;
                ZCursor.Show();
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            else
            {
                // Relocks only when the local player exists and no game menu, inventory or map is
                // showing. Otherwise the cursor stays free so that screen remains usable.
                if (Player.m_localPlayer != null && !Menu.IsVisible() && !InventoryGui.IsVisible() && !Minimap.IsOpen())
                {
                    ZCursor.LockState = CursorLockMode.Locked;
                    ZCursor.Hide();
                    Cursor.lockState = CursorLockMode.Locked;
                    Cursor.visible = false;
                }
            }
        }

        private void InitStyles()
        {
            // Every style is created in one pass, so checking one of them tells whether all exist.
            if (_winStyle != null) return;

            _bgTexture = MakeSolidTexture(1, 1, new Color(0.12f, 0.14f, 0.17f, 0.96f));
            _tabActiveTexture = MakeSolidTexture(1, 1, new Color(0.24f, 0.38f, 0.52f, 1f));

            // GUI.skin can only be read inside OnGUI, which is why InitStyles is called from there
            // and not from Awake.
            _winStyle = new GUIStyle(GUI.skin.window);
            _winStyle.normal.background = _bgTexture;
            _winStyle.normal.textColor = new Color(0.95f, 0.85f, 0.55f);
            _winStyle.fontSize = 15;
            _winStyle.fontStyle = FontStyle.Bold;
            _winStyle.alignment = TextAnchor.UpperCenter;
            _winStyle.padding = new RectOffset(14, 14, 28, 14);

            _headerStyle = new GUIStyle(GUI.skin.label);
            _headerStyle.fontSize = 13;
            _headerStyle.fontStyle = FontStyle.Bold;
            _headerStyle.normal.textColor = new Color(0.95f, 0.85f, 0.55f);
            _headerStyle.margin = new RectOffset(0, 0, 10, 4);

            _sectionStyle = new GUIStyle(GUI.skin.label);
            _sectionStyle.fontSize = 12;
            _sectionStyle.fontStyle = FontStyle.Bold;
            _sectionStyle.normal.textColor = new Color(0.55f, 0.85f, 0.95f);
            _sectionStyle.margin = new RectOffset(0, 0, 8, 2);

            _tabStyle = new GUIStyle(GUI.skin.button);
            _tabStyle.fontSize = 12;
            _tabStyle.normal.textColor = Color.white;
            _tabStyle.fixedHeight = 28f;

            // Copies the tab style so the active tab keeps the same height and font size, changing
            // only its background, weight and text color.
            _tabActiveStyle = new GUIStyle(_tabStyle);
            _tabActiveStyle.normal.background = _tabActiveTexture;
            _tabActiveStyle.fontStyle = FontStyle.Bold;
            _tabActiveStyle.normal.textColor = Color.yellow;

            _toggleStyle = new GUIStyle(GUI.skin.toggle);
            _toggleStyle.fontSize = 12;
            _toggleStyle.normal.textColor = new Color(0.9f, 0.9f, 0.9f);
            _toggleStyle.onNormal.textColor = Color.white;

            _labelStyle = new GUIStyle(GUI.skin.label);
            _labelStyle.fontSize = 11;
            _labelStyle.normal.textColor = new Color(0.8f, 0.8f, 0.8f);

            _btnStyle = new GUIStyle(GUI.skin.button);
            _btnStyle.fontSize = 12;
            _btnStyle.fontStyle = FontStyle.Bold;
        }

        private Texture2D MakeSolidTexture(int width, int height, Color col)
        {
            // Fills width*height pixels with one color. Callers pass 1x1, which IMGUI stretches
            // across the whole element.
            Color[] pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = col;
            Texture2D tex = new Texture2D(width, height);
            tex.SetPixels(pixels);
            // Apply uploads the pixel data. Without it, SetPixels has no visible effect.
            tex.Apply();
            return tex;
        }

        private void OnGUI()
        {
            // While closed, nothing is drawn and the cursor is not touched here.
            if (!_isOpen)
                return;

            // Always grab mouse cursor while menu is open
            ZCursor.LockState = CursorLockMode.None;
            ZCursor.Show();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            InitStyles();
            // GUI.Window returns the rect after any drag, and assigning it back is what keeps the
            // window where the user moved it. The same id must be passed to BringWindowToFront so
            // that this window is the one raised.
            _windowRect = GUI.Window(9928374, _windowRect, DrawWindowContents, "Gatherer - Resource Tracking Menu", _winStyle);
            GUI.BringWindowToFront(9928374);
        }

        private void DrawWindowContents(int windowId)
        {
            GathererConfig config = GathererManager.Instance.Config;
            // Returns before BeginVertical, so no layout group is left open when the config is
            // missing.
            if (config == null)
                return;

            GUILayout.BeginVertical();

            // Tabs
            GUILayout.BeginHorizontal();
            // Each button draws with the highlighted style when its index is active. A click only
            // changes _activeTab, and the new tab is drawn from the next pass.
            if (GUILayout.Button("Resources & Categories", _activeTab == 0 ? _tabActiveStyle : _tabStyle)) _activeTab = 0;
            if (GUILayout.Button("General & Pin Settings", _activeTab == 1 ? _tabActiveStyle : _tabStyle)) _activeTab = 1;
            if (GUILayout.Button("Custom Filters & Radar", _activeTab == 2 ? _tabActiveStyle : _tabStyle)) _activeTab = 2;
            // Clearing _isOpen here does not stop the current pass. The rest of the window still
            // draws this frame, and OnGUI skips it from the next.
            if (GUILayout.Button("Close (Esc)", _btnStyle, GUILayout.Width(90))) { _isOpen = false; TakeInputFocus(false); }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Map Icons & Visibility", _activeTab == 3 ? _tabActiveStyle : _tabStyle)) _activeTab = 3;
            GUILayout.EndHorizontal();

            GUILayout.Space(8);

            // ExpandHeight lets the scroll area fill the space between the tab rows and the
            // footer.
            _scrollPos = GUILayout.BeginScrollView(_scrollPos, GUILayout.ExpandHeight(true));

            if (_activeTab == 0)
                DrawResourcesTab(config);
            else if (_activeTab == 1)
                DrawGeneralSettingsTab(config);
            else if (_activeTab == 2)
                DrawFiltersTab(config);
            else
                DrawMapDisplayTab(config);

            GUILayout.EndScrollView();

            GUILayout.Space(6);
            GUILayout.BeginHorizontal();
            GUILayout.Label($"Press {config.ToggleUiKey.Value} or Esc to toggle this menu anytime in-game.", _labelStyle);
            GUILayout.FlexibleSpace();
            // Select All and Deselect All change tracking and mark entries, not visibility. They
            // are hidden on the map tab, which has its own Show All and Hide All.
            if (_activeTab != 3)
            {
                if (GUILayout.Button("Select All", GUILayout.Width(90)))
                    SetAllResources(config, true);
                if (GUILayout.Button("Deselect All", GUILayout.Width(90)))
                    SetAllResources(config, false);
            }
            GUILayout.EndHorizontal();

            GUILayout.EndVertical();
            // The drag area is the top 24 px across any width. It is called last so controls drawn
            // earlier in the window get their clicks first.
            GUI.DragWindow(new Rect(0, 0, 10000, 24));
        }

        /// <summary>
        /// Each category is a header whose toggle sets the category flag and, through its callback,
        /// every mark entry listed for it. Below it are rows of at most three child toggles, each
        /// naming that flag as its parent.
        /// </summary>
        private void DrawResourcesTab(GathererConfig config)
        {
            GUILayout.Label("Categories & Specific Resource Toggles", _headerStyle);
            GUILayout.Label("Select the resources you want to track below. All resources are disabled by default until selected.", _labelStyle);
            GUILayout.Space(6);

            // Mushrooms
            DrawCategoryHeader("Mushrooms", config.TrackMushrooms, (val) => {
                config.MarkRedMushroom.Value = val;
                config.MarkYellowMushroom.Value = val;
                config.MarkBlueMushroom.Value = val;
                config.MarkMagecap.Value = val;
                config.MarkJotunPuffs.Value = val;
                config.MarkSmokePuff.Value = val;
            });
            GUILayout.BeginHorizontal();
            DrawToggle(config.MarkRedMushroom, "Red Mushroom", config.TrackMushrooms);
            DrawToggle(config.MarkYellowMushroom, "Yellow Mushroom", config.TrackMushrooms);
            DrawToggle(config.MarkBlueMushroom, "Blue Mushroom", config.TrackMushrooms);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            DrawToggle(config.MarkMagecap, "Magecap (Mistlands)", config.TrackMushrooms);
            DrawToggle(config.MarkJotunPuffs, "Jotun Puffs (Mistlands)", config.TrackMushrooms);
            DrawToggle(config.MarkSmokePuff, "Smoke Puff (Ashlands)", config.TrackMushrooms);
            GUILayout.EndHorizontal();
            GUILayout.Space(6);

            // Berries
            DrawCategoryHeader("Berries", config.TrackBerries, (val) => {
                // The callback also sets MarkLingonberry, which has no toggle on this tab. Here,
                // only this header and Select/Deselect All change it.
                config.MarkRaspberry.Value = val;
                config.MarkBlueberry.Value = val;
                config.MarkCloudberry.Value = val;
                config.MarkLingonberry.Value = val;
            });
            GUILayout.BeginHorizontal();
            DrawToggle(config.MarkRaspberry, "Raspberries", config.TrackBerries);
            DrawToggle(config.MarkBlueberry, "Blueberries", config.TrackBerries);
            DrawToggle(config.MarkCloudberry, "Cloudberries", config.TrackBerries);
            GUILayout.EndHorizontal();
            GUILayout.Space(6);

            // Herbs & Wild Plants
            DrawCategoryHeader("Herbs & Wild Plants", config.TrackHerbsAndPlants, (val) => {
                config.MarkThistle.Value = val;
                config.MarkDandelion.Value = val;
                config.MarkCarrotSeeds.Value = val;
                config.MarkTurnipSeeds.Value = val;
                config.MarkOnionSeeds.Value = val;
                config.MarkFiddlehead.Value = val;
            });
            GUILayout.BeginHorizontal();
            DrawToggle(config.MarkThistle, "Thistle", config.TrackHerbsAndPlants);
            DrawToggle(config.MarkDandelion, "Dandelion", config.TrackHerbsAndPlants);
            DrawToggle(config.MarkCarrotSeeds, "Carrot Seeds", config.TrackHerbsAndPlants);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            DrawToggle(config.MarkTurnipSeeds, "Turnip Seeds", config.TrackHerbsAndPlants);
            DrawToggle(config.MarkOnionSeeds, "Onion Seeds", config.TrackHerbsAndPlants);
            DrawToggle(config.MarkFiddlehead, "Fiddlehead (Ashlands)", config.TrackHerbsAndPlants);
            GUILayout.EndHorizontal();
            GUILayout.Space(6);

            // Farming Crops (Wild)
            DrawCategoryHeader("Farming Crops (Wild)", config.TrackFarmingCrops, (val) => {
                // MarkKaleSeeds, MarkOatSeeds and MarkTimberwoodCone switch with the category but
                // have no toggle below, unlike Barley and Flax.
                config.MarkBarley.Value = val;
                config.MarkFlax.Value = val;
                config.MarkKaleSeeds.Value = val;
                config.MarkOatSeeds.Value = val;
                config.MarkTimberwoodCone.Value = val;
            });
            GUILayout.BeginHorizontal();
            DrawToggle(config.MarkBarley, "Barley", config.TrackFarmingCrops);
            DrawToggle(config.MarkFlax, "Flax", config.TrackFarmingCrops);
            GUILayout.EndHorizontal();
            GUILayout.Space(6);

            // Ores & Minerals
            DrawCategoryHeader("Ores & Mineral Veins", config.TrackOresAndVeins, (val) => {
                config.MarkCopper.Value = val;
                config.MarkTin.Value = val;
                config.MarkSilver.Value = val;
                config.MarkIronMudpile.Value = val;
                config.MarkObsidian.Value = val;
                config.MarkFlametal.Value = val;
            });
            GUILayout.BeginHorizontal();
            DrawToggle(config.MarkCopper, "Copper Deposit", config.TrackOresAndVeins);
            DrawToggle(config.MarkTin, "Tin Deposit", config.TrackOresAndVeins);
            DrawToggle(config.MarkSilver, "Silver Vein", config.TrackOresAndVeins);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            DrawToggle(config.MarkIronMudpile, "Muddy Scrap Pile (Iron)", config.TrackOresAndVeins);
            DrawToggle(config.MarkObsidian, "Obsidian", config.TrackOresAndVeins);
            DrawToggle(config.MarkFlametal, "Flametal (Ashlands)", config.TrackOresAndVeins);
            GUILayout.EndHorizontal();
            GUILayout.Space(6);

            // Special (POIs & Beehives)
            DrawCategoryHeader("Special POIs & Beehives", config.TrackSpecial, (val) => {
                // Turning Special on or off also sets TrackBeehives, the separate flag that the
                // Wild Beehives toggle below uses as its parent.
                config.TrackBeehives.Value = val;
                config.MarkBeehive.Value = val;
                config.MarkVegvisir.Value = val;
                config.MarkSurtlingSpawner.Value = val;
                config.MarkAncientRoot.Value = val;
            });
            GUILayout.BeginHorizontal();
            // The parent is TrackBeehives, not TrackSpecial. Ticking Wild Beehives switches on
            // TrackBeehives while TrackSpecial stays as it was.
            DrawToggle(config.MarkBeehive, "Wild Beehives", config.TrackBeehives);
            DrawToggle(config.MarkVegvisir, "Vegvisir Runestones", config.TrackSpecial);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            DrawToggle(config.MarkSurtlingSpawner, "Surtling Spawners", config.TrackSpecial);
            DrawToggle(config.MarkAncientRoot, "Ancient Roots (Sap)", config.TrackSpecial);
            GUILayout.EndHorizontal();
        }

        private void DrawMapDisplayTab(GathererConfig config)
        {
            GUILayout.Label("Map Icons & Visibility", _headerStyle);
            GUILayout.Label("Hide/show existing resource pins without changing tracking or sharing.", _labelStyle);
            // No parent entry is passed, so this is a plain toggle that syncs nothing else.
            DrawToggle(config.UseResourceIcons, "Use item icons");
            GUILayout.BeginHorizontal();
            // Show All and Hide All write every entry in ResourceVisibility. The list below draws
            // only entries found for ids in ResourceRegistry.AllDefinitions, in that order.
            if (GUILayout.Button("Show All")) foreach (ConfigEntry<bool> entry in config.ResourceVisibility.Values) entry.Value = true;
            if (GUILayout.Button("Hide All")) foreach (ConfigEntry<bool> entry in config.ResourceVisibility.Values) entry.Value = false;
            GUILayout.EndHorizontal();
            // A definition registered after the config was built has no ResourceVisibility entry
            // and gets no toggle here.
            foreach (ResourceDefinition definition in ResourceRegistry.AllDefinitions)
                if (config.ResourceVisibility.TryGetValue(definition.Id, out ConfigEntry<bool> visibility))
                    DrawToggle(visibility, definition.DisplayName);
            GUILayout.Label("Filters apply to world map and minimap. Other players keep their own visibility choices.", _labelStyle);
        }

        private void DrawGeneralSettingsTab(GathererConfig config)
        {
            GUILayout.Label("General & Cartography Table Settings", _headerStyle);

            // These controls write Value back on every GUI pass, not only on click. The value
            // written stays the same unless the user changed it.
            config.Enabled.Value = GUILayout.Toggle(config.Enabled.Value, " Mod Enabled (Master Toggle)", _toggleStyle);
            config.ShareOnCartographyTable.Value = GUILayout.Toggle(config.ShareOnCartographyTable.Value, " Share On Cartography Table (Synchronize pins with other players via Cartography Table)", _toggleStyle);
            config.ShowHudNotification.Value = GUILayout.Toggle(config.ShowHudNotification.Value, " Show HUD Notifications (Top-left on-screen message when a node is marked)", _toggleStyle);
            config.CleanPinNames.Value = GUILayout.Toggle(config.CleanPinNames.Value, " Clean Pin Names (e.g. 'Copper' instead of 'Copper deposit')", _toggleStyle);

            GUILayout.Space(10);
            GUILayout.Label("Discovery Mode", _sectionStyle);
            GUILayout.BeginHorizontal();
            // The four toggles act as a radio group: only the current mode shows ticked, and only
            // a toggle that returns true sets the mode. Clicking the ticked one returns false and
            // changes nothing, so the mode cannot be cleared from here. Clicking Interact Only
            // while in All returns true for that toggle and sets InteractOnly.
            if (GUILayout.Toggle(config.Mode.Value == DiscoveryMode.InteractAndProximity, " Interact & Proximity Radar (Default)", _toggleStyle))
                config.Mode.Value = DiscoveryMode.InteractAndProximity;
            if (GUILayout.Toggle(config.Mode.Value == DiscoveryMode.InteractOnly, " Interact Only (Classic WoW)", _toggleStyle))
                config.Mode.Value = DiscoveryMode.InteractOnly;
            if (GUILayout.Toggle(config.Mode.Value == DiscoveryMode.InteractAndHover, " Interact & Hover", _toggleStyle))
                config.Mode.Value = DiscoveryMode.InteractAndHover;
            if (GUILayout.Toggle(config.Mode.Value == DiscoveryMode.All, " All Triggers", _toggleStyle))
                config.Mode.Value = DiscoveryMode.All;
            GUILayout.EndHorizontal();

            GUILayout.Space(10);
            GUILayout.Label("Pin Label Prefix", _sectionStyle);
            // The text is stored exactly as typed, including trailing spaces such as the one in
            // '[G] '.
            config.PinNamePrefix.Value = GUILayout.TextField(config.PinNamePrefix.Value, GUILayout.Width(200));
            GUILayout.Label("Optional prefix added before names on the map (e.g. '[G] ' or empty).", _labelStyle);

            GUILayout.Space(10);
            GUILayout.Label("Duplicate Merging Distances (Radius in Meters)", _sectionStyle);
            GUILayout.BeginHorizontal();
            // F0 rounds for display only. A stored 12.6 shows as 13m while the entry keeps 12.6.
            GUILayout.Label($"Herb/Mushroom Radius: {config.HerbMergeRadius.Value:F0}m", GUILayout.Width(170));
            // The slider spans 2 to 30 metres for herbs and mushrooms.
            config.HerbMergeRadius.Value = GUILayout.HorizontalSlider(config.HerbMergeRadius.Value, 2f, 30f, GUILayout.Width(150));
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label($"Ore Deposit Radius: {config.OreMergeRadius.Value:F0}m", GUILayout.Width(170));
            // Ore deposits use a wider range, 5 to 50 metres.
            config.OreMergeRadius.Value = GUILayout.HorizontalSlider(config.OreMergeRadius.Value, 5f, 50f, GUILayout.Width(150));
            GUILayout.EndHorizontal();
        }

        private void DrawFiltersTab(GathererConfig config)
        {
            GUILayout.Label("Advanced Filters & Radar Tuning", _headerStyle);

            GUILayout.Label("Proximity Radar Sweep Radius", _sectionStyle);
            GUILayout.BeginHorizontal();
            GUILayout.Label($"{config.ProximityRadius.Value:F0} meters", GUILayout.Width(100));
            // The radar radius slider spans 5 to 40 metres, shown rounded beside it.
            config.ProximityRadius.Value = GUILayout.HorizontalSlider(config.ProximityRadius.Value, 5f, 40f, GUILayout.Width(200));
            GUILayout.EndHorizontal();

            GUILayout.Space(10);
            GUILayout.Label("Custom Exclude Filter (Blacklist)", _sectionStyle);
            // The filter is stored as one string, commas and spaces included, and this tab does no
            // parsing of it.
            config.CustomExcludeFilter.Value = GUILayout.TextField(config.CustomExcludeFilter.Value);
            GUILayout.Label("Comma-separated prefab or display names to NEVER mark (e.g. 'Copper, Flint, Stone').", _labelStyle);

            GUILayout.Space(10);
            GUILayout.Label("Custom Include Filter (Whitelist / Modded items)", _sectionStyle);
            config.CustomIncludeFilter.Value = GUILayout.TextField(config.CustomIncludeFilter.Value);
            GUILayout.Label("Comma-separated prefab names to ALWAYS mark even from other mods (e.g. 'DragonEgg, GoblinTotem').", _labelStyle);
        }

        /// <summary>
        /// The label shows the state from before this pass's click. The entry is set before
        /// onToggleAll runs, and the callback fires only on an actual change, so child entries are
        /// not rewritten on every repaint. With a null callback, only the category flag changes.
        /// </summary>
        private void DrawCategoryHeader(string title, ConfigEntry<bool> entry, Action<bool> onToggleAll = null)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(title, _sectionStyle);
            GUILayout.FlexibleSpace();
            bool val = GUILayout.Toggle(entry.Value, entry.Value ? "Category: ON " : "Category: OFF", _toggleStyle);
            if (val != entry.Value)
            {
                entry.Value = val;
                if (onToggleAll != null)
                    onToggleAll(val);
            }
            GUILayout.EndHorizontal();
        }

        private void DrawToggle(ConfigEntry<bool> entry, string label, ConfigEntry<bool> parentCategory = null)
        {
            bool cur = entry.Value;
            // A fixed 210 px width lets three toggles fit in a row inside the 720 px window after
            // its 14 px side padding.
            bool next = GUILayout.Toggle(cur, " " + label, _toggleStyle, GUILayout.Width(210));
            if (next != cur)
            {
                // The sync is one-way. Enabling a child forces its parent on, but turning every
                // child off leaves the parent on.
                entry.Value = next;
                // Sync parent category if enabling a child toggle
                if (next && parentCategory != null && !parentCategory.Value)
                    parentCategory.Value = true;
            }
        }

        /// <summary>
        /// Sets all seven category flags, TrackBeehives included, and every mark entry the category
        /// headers touch, including those with no toggle on the resources tab. It leaves Enabled,
        /// visibility and all other settings unchanged.
        /// </summary>
        private void SetAllResources(GathererConfig config, bool val)
        {
            config.TrackMushrooms.Value = val;
            config.TrackBerries.Value = val;
            config.TrackHerbsAndPlants.Value = val;
            config.TrackFarmingCrops.Value = val;
            config.TrackOresAndVeins.Value = val;
            config.TrackBeehives.Value = val;
            config.TrackSpecial.Value = val;

            config.MarkRedMushroom.Value = val;
            config.MarkYellowMushroom.Value = val;
            config.MarkBlueMushroom.Value = val;
            config.MarkMagecap.Value = val;
            config.MarkJotunPuffs.Value = val;
            config.MarkSmokePuff.Value = val;

            config.MarkRaspberry.Value = val;
            config.MarkBlueberry.Value = val;
            config.MarkCloudberry.Value = val;
            config.MarkLingonberry.Value = val;

            config.MarkThistle.Value = val;
            config.MarkDandelion.Value = val;
            config.MarkCarrotSeeds.Value = val;
            config.MarkTurnipSeeds.Value = val;
            config.MarkOnionSeeds.Value = val;
            config.MarkFiddlehead.Value = val;

            config.MarkBarley.Value = val;
            config.MarkFlax.Value = val;
            config.MarkKaleSeeds.Value = val;
            config.MarkOatSeeds.Value = val;
            config.MarkTimberwoodCone.Value = val;

            config.MarkCopper.Value = val;
            config.MarkTin.Value = val;
            config.MarkSilver.Value = val;
            config.MarkIronMudpile.Value = val;
            config.MarkObsidian.Value = val;
            config.MarkFlametal.Value = val;

            config.MarkBeehive.Value = val;
            config.MarkVegvisir.Value = val;
            config.MarkSurtlingSpawner.Value = val;
            config.MarkAncientRoot.Value = val;
        }

        private void OnDestroy()
        {
            // Textures are Unity objects that garbage collection does not free, so both are
            // destroyed explicitly when the component goes away.
            if (_bgTexture != null) Destroy(_bgTexture);
            if (_tabActiveTexture != null) Destroy(_tabActiveTexture);
        }
    }
}
