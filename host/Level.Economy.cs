// What the gathering, building, training, research and HUD jobs (J9-J12, J17) need in map01 beyond the shared level:
// a finished worker den of the player west of the hive (12, 32), where the insectoids' upgrades are researched
// (the worker den prefab offers them); a block of mineable rock (40, 46) that a worker cracks and clears; and the
// HUD's floating life and construction bars with the old GUI's panels (resources, tooltip, unit and building
// commands, build menu, unit training, research) and their bars' prefabs.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class LevelScene
    {
        public static readonly Vector3 WorkerDenAt = new Vector3(12, 0, 32), MineWallAt = new Vector3(40, 0, 46);

        static partial void EconomyContent(GameObject tech)
        {
            // The worker den researches what the hive's insectoids use.
            Building den = Load<Building>(WorkerDenPath);
            den.hasUpgrades = true;
            den.upgradeableUpgrades = new List<UpgradeTypes> { UpgradeTypes.AttackUp, UpgradeTypes.DefenseUp, UpgradeTypes.WaspGet,
                UpgradeTypes.MedicGet, UpgradeTypes.DiveGet, UpgradeTypes.RhinoGet, UpgradeTypes.RessGet };
            Building placed = PlayerBuilding(WorkerDenPath, WorkerDenAt);
            // Its models of the upgrades show one by one.
            var displayer = Build.Child(placed.buildingBody.gameObject, "UpgradeModels", typeof(UpgradeDisplayer)).GetComponent<UpgradeDisplayer>();
            for (int i = 0; i < 3; i++) displayer.UpgradeGameObjects.Add(Build.Child(displayer.gameObject, "Upgrade" + i));

            MineWalls();
            HudBars(tech);
            OldPanels(tech);
        }

        // ---- the HUD ------------------------------------------------------------------------------------------------

        public const string LifeBarPath = "Prefabs/GUI/LifeBar";
        public const string ConstructionBarPath = "Prefabs/GUI/ConstructionBar";

        /// <summary>The bars over groups and buildings: the old GUI's bar groups (HealthBars, ConstructionBars) place
        /// them on the screen, the HUD's managers draw a life bar and an eight-part progress bar at each place. And the
        /// building panel's queue icons, which cancel what they show.</summary>
        static void HudBars(GameObject tech)
        {
            Interface gui = tech.transform.Find("GUI").GetComponent<Interface>();
            var healthBars = Build.Child(tech, "HealthBars", typeof(HealthBars)).GetComponent<HealthBars>();
            healthBars.healthBarInterfaceObject = OldGroup(gui, "HealthBar", "HPBack", "HPFore");
            var constructionBars = Build.Child(tech, "ConstructionBars", typeof(ConstructionBars)).GetComponent<ConstructionBars>();
            constructionBars.constructionBarInterfaceObject = OldGroup(gui, "ConstructionBar", "ConsBack", "piece1", "piece2", "piece3", "piece4",
                "piece5", "piece6", "piece7", "piece8", "ConsFore");

            Resources.RegisterPrefab(LifeBarPath, () =>
            {
                GameObject bar = new GameObject("LifeBar", typeof(RectTransform), typeof(CanvasLifeBar));
                bar.GetComponent<RectTransform>().sizeDelta = new Vector2(40, 5);
                bar.GetComponent<CanvasLifeBar>().Bar = Bar(bar, "Bar");
                return PassClicks(bar);
            });
            Resources.RegisterPrefab(ConstructionBarPath, () =>
            {
                GameObject bar = new GameObject("ConstructionBar", typeof(RectTransform), typeof(CanvasConstructionBar));
                GameObject parts = Build.UI(bar, "Parts");
                for (int i = 0; i < 8; i++) Img(parts, "Part" + i);
                bar.GetComponent<CanvasConstructionBar>().PartContainer = parts.transform;
                return PassClicks(bar);
            });
            // A click on a queued unit or upgrade cancels it.
            HUDManager hud = tech.transform.Find("HUD/HUDManager").GetComponent<HUDManager>();
            for (int i = 0; i < hud.queueImages.Length; i++)
            {
                int index = i;
                hud.queueImages[i].image.gameObject.AddComponent<Button>().onClick.AddListener(() => hud.CancelInQueue(index));
            }

            GameObject canvas = tech.transform.Find("HUD").gameObject;
            var lifeBars = Build.UI(canvas, "LifeBars", typeof(CanvasLifeBarManager)).GetComponent<CanvasLifeBarManager>();
            lifeBars.LifeBarPrefab = Resources.Load<GameObject>(LifeBarPath);
            lifeBars.AllyColor = Color.green;
            lifeBars.EnemyColor = Color.red;
            lifeBars.NeutralColor = Color.yellow;
            Build.UI(canvas, "ConstructionBars", typeof(CanvasConstructionBarManager)).GetComponent<CanvasConstructionBarManager>().ConstructionBarPrefab =
                Resources.Load<GameObject>(ConstructionBarPath);
        }

        /// <summary>A bar drawn over the world lets clicks through to what is under it.</summary>
        static GameObject PassClicks(GameObject bar)
        {
            foreach (Graphic graphic in bar.GetComponentsInChildren<Graphic>(true)) graphic.raycastTarget = false;
            return bar;
        }

        /// <summary>The old GUI's panels beside the middle one: the stock, the tooltip box, the unit commands (whose
        /// keys hold, stop and send home), the building's demolish button and training bar, the build menu, the
        /// unit training buttons and the research buttons.</summary>
        static void OldPanels(GameObject tech)
        {
            GameObject guiObject = tech.transform.Find("GUI").gameObject;
            Interface gui = guiObject.GetComponent<Interface>();
            InterfaceObject Button(string name) => OldObject(gui, name, InterfaceType.Button);

            var resources = guiObject.AddComponent<ResourceGUI>();
            foreach (string field in new[] { "foodAmount", "moneyAmount", "popCapAmount", "dnaAmount" })
                Build.Set(resources, field, OldObject(gui, field, InterfaceType.Text));

            var tooltip = guiObject.AddComponent<TooltipGUI>();
            Build.Set(tooltip, "TooltipBackground", OldObject(gui, "TooltipBackground"));
            Build.Set(tooltip, "TooltipText", OldObject(gui, "TooltipText", InterfaceType.Text));

            var construction = guiObject.AddComponent<BuildingConstructionGUI>();
            construction.hiveBuilding = Prefab(HivePath);
            construction.barracksBuilding = Prefab(BarracksPath);
            construction.workerdenBuilding = Prefab(WorkerDenPath);
            construction.turretBuilding = Prefab(TurretPath);
            construction.burrowBuildings = new[] { Prefab(BurrowPath), Prefab(BurrowPath), Prefab(BurrowPath), Prefab(BurrowPath) };
            foreach (string field in new[] { "barracksButton", "hiveButton", "workerdenButton", "buildButton", "turretButton", "burrowButton" })
                Build.Set(construction, field, Button(field));
            construction.testi = tech.transform.Find("Advisor").GetComponent<AdvisorAudio>();

            var buildingCommands = guiObject.AddComponent<BuildingCommandsGUI>();
            Build.Set(buildingCommands, "destroyBuildingButton", Button("destroyBuildingButton"));
            var bar = Build.Child(guiObject, "UnitUnderConstructionBar", typeof(GUIBar)).GetComponent<GUIBar>();
            Build.Set(bar, "piecesGroup", OldGroup(gui, "UnitUnderConstructionPieces", "Piece"));
            Build.Set(bar, "testMode", false);
            Build.Set(buildingCommands, "unitUnderConstructionBar", bar);

            var unitCommands = guiObject.AddComponent<UnitCommandsGUI>();
            foreach (string field in new[] { "stopButton", "holdButton", "backtoHiveButton", "attackMoveButton" })
                Build.Set(unitCommands, field, Button(field));
            unitCommands.bcGUI = construction;
            unitCommands.bcomGUI = buildingCommands;

            var training = guiObject.AddComponent<UnitConstructionGUI>();
            foreach (string field in new[] { "workerButton", "hiveQueenButton", "legionnaireButton", "hunterButton", "medicButton", "waspButton",
                "avatarButton", "rhinoButton", "cancelBuildButton" })
                Build.Set(training, field, Button(field));

            GameObject researchObject = Build.Child(guiObject, "Research", typeof(AudioSource));
            var research = researchObject.AddComponent<UpgradesGUI>();
            foreach (string field in new[] { "attackUpButton", "defenseUpButton", "waspGetButton", "medicGetButton", "rhinoGetButton", "acidGetButton",
                "diveGetButton", "ressGetButton" })
                Build.Set(research, field, Button(field));
            research.upAttSound = Art<AudioClip>("Audio/GUI/UpgradeAttack");
            research.upDefSound = Art<AudioClip>("Audio/GUI/UpgradeDefense");
        }

        /// <summary>A network of one mineable block, 4 units a side (WallSize 0.4): the piece a worker is sent to
        /// (Targetable layer, task Mine, with the renderer the crack shows on), its materials and effects.</summary>
        static void MineWalls()
        {
            Resources.RegisterPrefab("Prefabs/Effects/MiningDust", () => EffectPrefab("MiningDust", 0));
            Resources.RegisterPrefab("Prefabs/Effects/WallCrumble", () => EffectPrefab("WallCrumble", 3f));
            GameObject go = Build.Root("MineWalls", typeof(MineWallNetwork));
            var network = go.GetComponent<MineWallNetwork>();
            network.WallSize = 0.4f;
            network.normalMaterial = Art<Material>("Materials/MineWall");
            network.highlightMaterial = Art<Material>("Materials/MineWallHighlight");
            network.crackMaterial = Art<Material>("Materials/MineWallCrack");
            network.miningParticle = Resources.Load<GameObject>("Prefabs/Effects/MiningDust");
            network.wallRemovedParticle = Resources.Load<GameObject>("Prefabs/Effects/WallCrumble");

            GameObject block = Build.Child(go, "WallBlock", typeof(MineWall));
            block.transform.position = MineWallAt;
            GameObject piece = Build.Child(block, "Rock", typeof(BoxCollider), typeof(MeshRenderer), typeof(TargetDetails));
            piece.layer = TargetableLayer;
            var box = piece.GetComponent<BoxCollider>();
            box.size = new Vector3(4, 3, 4);
            box.center = new Vector3(0, 1.5f, 0);
            piece.GetComponent<MeshRenderer>().material = network.normalMaterial;
            piece.GetComponent<TargetDetails>().task = UnitTasks.Mine;
        }
    }
}
