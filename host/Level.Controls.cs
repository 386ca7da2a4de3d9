// What the selection, movement and map-view jobs (J6, J7, J16) need in map01 beyond the shared level: the fog of
// war over the map (a beacon lights a spot in the south-east; a campfire in the north-west shows only while own units
// are near), the old GUI's minimap data and the HUD's minimap (bottom-left, 160 pixels a side, 20 from the corner;
// world z runs right to left on it, x upwards), the old GUI's selection portrait, the rock's hover highlight and
// click circle, a camera shake, and a neutral dimetrodon that walks a loop of three waypoints in the north-west
// (18, 84) - (30, 90) - (26, 78) whenever it has stood idle for five seconds.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class LevelScene
    {
        public const string MinimapBlipPath = "Prefabs/GUI/MinimapBlip";
        public const string DimetrodonPath = "Prefabs/Neutral/Dimetrodon";
        public const string DimetrodonGroupPath = "Prefabs/UnitGroups/DimetrodonGroup";
        public static readonly Vector3[] PatrolAt = { new Vector3(18, 0, 84), new Vector3(30, 0, 90), new Vector3(26, 0, 78) };

        static partial void ControlsContent(GameObject tech)
        {
            FogOfWar();
            Interface gui = tech.transform.Find("GUI").GetComponent<Interface>();
            GameObject hud = tech.transform.Find("HUD").gameObject;
            Minimaps(tech, gui, hud);
            // The middle panel's portrait of the selection.
            tech.transform.Find("GUI").gameObject.AddComponent<SelectedPortrait>().Portrait = OldObject(gui, "Portrait");

            // The rock lights up under the pointer and shows its circle when clicked.
            GameObject rock = GameObject.Find("Rock");
            rock.AddComponent<MeshRenderer>();
            rock.AddComponent<HoverHighlight>();
            GameObject circle = Build.Off(Build.Child(rock, "TargetCircle", typeof(Projector)));
            rock.AddComponent<SelectionCircle>().targetCircle = circle;

            // The camera can shake (nothing shakes it at the start); a shake dies away over its last half second.
            Camera.main.gameObject.AddComponent<CameraShake>().reductionThreshold = 0.5f;

            Patrol();
        }

        /// <summary>A neutral, peaceful dimetrodon and the loop of waypoints its group walks when idle.</summary>
        static void Patrol()
        {
            Resources.RegisterPrefab(DimetrodonPath, () =>
            {
                GameObject go = UnitPrefab("Dimetrodon", UnitTypes.Dimetrodon, Faction.None, UnitTasks.Move, life: 30, damage: 0, speed: 0.15f, aggressive: false);
                go.GetComponent<Unit>().neutral = true;
                return go;
            });
            Resources.RegisterPrefab(DimetrodonGroupPath, () => GroupPrefab("DimetrodonGroup", UnitGroupTypes.Dimetrodon, DimetrodonPath, 1, food: 0, minerals: 0, time: 1));

            GameObject path = Build.Root("DimetrodonPath", typeof(Waypoints));
            var waypoints = path.GetComponent<Waypoints>();
            var points = new List<Waypoint>();
            foreach (Vector3 at in PatrolAt)
            {
                var point = Build.Child(path, "Waypoint", typeof(Waypoint)).GetComponent<Waypoint>();
                point.transform.position = at;
                point.Path = waypoints;
                point.howCloseToGo = 2;
                points.Add(point);
            }
            Build.Set(waypoints, "waypoints", points);

            GameObject go = Object.Instantiate(Resources.Load<GameObject>(DimetrodonGroupPath), PatrolAt[0], Quaternion.identity);
            go.name = "DimetrodonGroup";
            UnitGroup group = go.GetComponent<UnitGroup>();
            group.Player = -1;
            group.neutral = true;
            group.CreatedByPlayer = false;
            group.waypoints = waypoints;
        }

        /// <summary>The fog over the map (a 64-texel shadow over 128 x 128 units, projected from above), a beacon
        /// lighting the far south-east, and a campfire by the dimetrodon's haunt, shown only while own units are
        /// near.</summary>
        static void FogOfWar()
        {
            GameObject fog = Build.Root("FogOfWar", typeof(Projector), typeof(FogOfWarGenerator), typeof(FogOfWarArea));
            fog.transform.position = new Vector3(64, 50, 64);
            fog.transform.eulerAngles = new Vector3(90, 0, 0);
            var generator = fog.GetComponent<FogOfWarGenerator>();
            generator.projectorMaterial = Art<Material>("Materials/FogOfWar");
            generator.textureSize = 64;
            generator.worldSize = 64;
            GameObject campfire = Build.Root("Campfire", typeof(ParticleSystem));
            campfire.transform.position = new Vector3(14, 0, 80);
            generator.transparentOrFlareGameObjects = new[] { campfire };
            var area = fog.GetComponent<FogOfWarArea>();
            area.minimapBlackArea = Art<Texture2D>("GUI/Minimap/map01Black");
            area.minimapGreyArea = Art<Texture2D>("GUI/Minimap/map01Grey");

            GameObject beacon = Build.Root("Beacon", typeof(FogOfWarLight));
            beacon.transform.position = new Vector3(100, 0, 16);
            var light = beacon.GetComponent<FogOfWarLight>();
            light.fogOfWarSize = 10;
            light.targetCircleWanted = false;
        }

        /// <summary>The old GUI's minimap (its world size, click area and icon groups; the HUD's minimap takes
        /// over its drawing) and the HUD's minimap: a backdrop, the map image, the camera icon and a container of
        /// blips per kind, in CanvasMinimap's order.</summary>
        static void Minimaps(GameObject tech, Interface gui, GameObject hud)
        {
            GameObject old = Build.Child(tech, "Minimap", typeof(Minimap), typeof(MinimapMouseTeleporter));
            var minimap = old.GetComponent<Minimap>();
            Build.Set(minimap, "centerOfTheWorld", new Vector3(60, 0, 60));
            minimap.sizeOfTheWorld = new Vector3(120, 0, 120);
            minimap.minimapInterfaceObject = OldObject(gui, "MinimapArea", InterfaceType.Button);
            minimap.minimapInterfaceObject.ScaledSize = new Vector3(160, 160, 0);
            Build.Set(minimap, "warningOverwritesTexture", Art<Texture2D>("GUI/Minimap/map01Warnings"));
            Build.Set(minimap, "minimapBackground", Art<Texture2D>("GUI/Minimap/map01"));
            foreach (string group in new[] { "minimapUnitGroup", "minimapNeutral", "minimapEnemy", "minimapBuilding", "minimapBattle" })
                Build.Set(minimap, group, OldGroup(gui, group, "Icon"));
            Build.Set(minimap, "minimapCamera", OldObject(gui, "minimapCamera"));
            Build.Set(minimap, "minimapBattleSprite", "minimapBattle");
            Build.Set(minimap, "mBattleAnimationLength", 8);
            Build.Set(minimap, "mBattleAnimationTime", 0.05f);

            Resources.RegisterPrefab(MinimapBlipPath, () =>
            {
                GameObject blip = new GameObject("Blip", typeof(RectTransform), typeof(Image));
                blip.GetComponent<RectTransform>().sizeDelta = new Vector2(4, 4);
                return blip;
            });
            GameObject map = Build.UI(hud, "Minimap", typeof(CanvasMinimap));
            var rect = map.GetComponent<RectTransform>();
            rect.anchorMin = rect.anchorMax = rect.pivot = Vector2.zero;
            rect.sizeDelta = new Vector2(160, 160);
            rect.anchoredPosition = new Vector2(20, 20);
            foreach (string name in new[] { "Backdrop", "Map" })
            {
                var image = Img(map, name).rectTransform;
                image.anchorMin = image.anchorMax = image.pivot = Vector2.zero;
                image.sizeDelta = rect.sizeDelta;
            }
            var canvasMinimap = map.GetComponent<CanvasMinimap>();
            Build.Set(canvasMinimap, "cameraIcon", Img(map, "CameraIcon").gameObject);
            GameObject blips = Build.UI(map, "Blips");
            for (int i = 0; i < 5; i++) Build.UI(blips, "Blips" + i);
            Build.Set(canvasMinimap, "blipContainers", blips);
            Build.Set(canvasMinimap, "blipPrefab", Load<Image>(MinimapBlipPath));
            var frames = new List<Sprite>();
            for (int i = 0; i < 4; i++) frames.Add(Art<Sprite>("GUI/Minimap/MoveMarker" + i));
            Build.Set(canvasMinimap, "eventMarkerAnimation", frames);
            frames = new List<Sprite>();
            for (int i = 0; i < 4; i++) frames.Add(Art<Sprite>("GUI/Minimap/BattleMarker" + i));
            Build.Set(canvasMinimap, "eventMarkerBattleAnimation", frames);
            // The HUD can be hidden (the minimap stays still meanwhile).
            hud.AddComponent<DisableUI>();
        }
    }
}
