using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    // The selection, movement and map-view jobs (J6, J7, J16) played in map01 from the host, and the rules they rest
    // on. The camera starts at (34, 30, 4) looking north; the start cutscene is skipped with Space.
    public class ControlsTests
    {
        readonly List<string> errors = new List<string>();

        /// <summary>Starts map01, skips the start cutscene and runs the script, collecting errors meanwhile.</summary>
        void Start(params string[] script)
        {
            GameRun.Start(errors, "map01", NewDataDir("controls-tests-"), SkipStartCutscene.Concat(script).ToArray(), 20000);
        }

        /// <summary>Goes on playing the started level with more input.</summary>
        void Play(params string[] script) { GameRun.Play(errors, script); }

        static List<Unit> Own(UnitTypes type) { return GameData.players[0].GetUnits().Where(u => u.UnitType == type).ToList(); }

        /// <summary>Where the middle of the camera's view meets the floor.</summary>
        static Vector3 LookedAt()
        {
            Transform cam = Camera.main.transform;
            return cam.position + cam.forward * (-cam.position.y / cam.forward.y);
        }

        /// <summary>Whether the fog texel over a world point is lit (as the generator maps 2 world units to a texel).</summary>
        static float Fog(Vector3 at)
        {
            FogOfWarGenerator fog = FogOfWarGenerator.Instance;
            int x = (int)(fog.textureSize * at.x / (fog.worldSize * 2)), y = (int)(fog.textureSize * at.z / (fog.worldSize * 2));
            return fog.shadow.GetPixel(x, y).r;
        }

        // ---- J6 select units ---------------------------------------------------------------------------------------

        [Fact]
        public void J6_ClickBoxControlGroupAndDoubleClickPickTheUnits()
        {
            // A click on the worker at (34, 0, 20) selects it alone; the HUD and the old portrait show a worker.
            Start("mouse 960 312", "wait", "press Mouse0", "wait 20");
            List<Unit> workers = Own(UnitTypes.Worker), legionnaires = Own(UnitTypes.Legionnaire);
            Unit clicked = workers.First(w => Flat(w.transform.position, new Vector3(34, 0, 20)) < 0.5f);
            Assert.Equal(new HiveObject[] { clicked }, UnitSelection.selectedUnits);
            Assert.True(clicked.Selected);
            Assert.Equal("Worker", HUDManager.Instance.UnitNameText.text);
            Assert.True(HUDManager.Instance.SingleInfo.activeSelf);
            InterfaceObject portrait = GameObject.Find("_Tech/GUI").GetComponent<SelectedPortrait>().Portrait;
            Assert.Equal("portraitMiner", portrait.SpriteName);
            Assert.True(portrait.Active);

            // A box dragged round the three workers selects the three of them; the HUD lists their groups.
            Play("mouse 880 580", "wait", "down Mouse0", "wait 2", "mouse 1100 260", "wait 2", "up Mouse0", "wait 20");
            Assert.Equal(workers.OrderBy(w => w.GetInstanceID()), UnitSelection.selectedUnits.Cast<Unit>().OrderBy(w => w.GetInstanceID()));
            Assert.True(HUDManager.Instance.MultiInfo.activeSelf);
            Assert.Equal(3, HUDManager.Instance.UnitGrid.transform.childCount);

            // Ctrl+1 keeps them as group 1; a click on a legionnaire selects its squad; 1 brings the workers back.
            Play("down LeftControl", "press Alpha1", "wait 2", "up LeftControl", "wait 5", "mouse 851 698", "wait", "press Mouse0", "wait 20");
            Assert.Equal(legionnaires.OrderBy(w => w.GetInstanceID()), UnitSelection.selectedUnits.Cast<Unit>().OrderBy(w => w.GetInstanceID()));
            Assert.Equal("portraitLegionnaire", portrait.SpriteName);
            Play("press Alpha1", "wait 20");
            Assert.Equal(workers.OrderBy(w => w.GetInstanceID()), UnitSelection.selectedUnits.Cast<Unit>().OrderBy(w => w.GetInstanceID()));
            Assert.All(legionnaires, l => Assert.False(l.Selected));

            // After a click on the squad, a double click on the worker selects every own worker nearby, and no other.
            Play("mouse 851 698", "wait", "press Mouse0", "wait 30", "mouse 960 312", "wait", "press Mouse0", "wait 3", "press Mouse0", "wait 20");
            Assert.Equal(workers.OrderBy(w => w.GetInstanceID()), UnitSelection.selectedUnits.Cast<Unit>().OrderBy(w => w.GetInstanceID()));
            NoErrors(errors);
        }

        [Fact]
        public void BoxSelect_TakesOnlyOwnUnitsWhenEnemiesAreInTheBox()
        {
            // The fog lifted over the whole map (as the fog cheat does), so the lizardmen can be seen and clicked.
            Start("wait 5");
            FogOfWarGenerator.Instance.manualDisable = FogOfWarGenerator.Instance.fogOfWarDisabled = FogOfWarGenerator.Instance.showAllUnits = true;
            Play("wait 60");
            List<Unit> lizardmen = GameData.players[1].GetUnits().Where(u => u.UnitType == UnitTypes.Lizardman_Axe).ToList();
            Assert.All(lizardmen, l => Assert.False(l.fogOfWardisabled));

            // A box from the legionnaires to the lizardmen at (62, 0, 46) takes the legionnaires, not the enemies.
            Play(MouseAt(new Vector3(27, 0, 40)), "wait", "down Mouse0", "wait 2", MouseAt(new Vector3(66, 0, 32)), "wait 2", "up Mouse0", "wait 5");
            Assert.All(Own(UnitTypes.Legionnaire), l => Assert.Contains(l, UnitSelection.selectedUnits));
            Assert.All(lizardmen, l => Assert.False(l.Selected));
            Assert.All(UnitSelection.selectedUnits, u => Assert.Equal(0, u.Player));

            // A click on an enemy selects it alone (it can be looked at, not ordered).
            Play(MouseAt(lizardmen[0].transform.position + Vector3.up), "wait", "press Mouse0", "wait 5");
            Assert.Equal(lizardmen[0].Group.Units.Cast<HiveObject>().OrderBy(u => u.GetInstanceID()), UnitSelection.selectedUnits.OrderBy(u => u.GetInstanceID()));
            NoErrors(errors);
        }

        [Fact]
        public void ControlGroups_EveryDigitKeepsAGroup_ShiftAddsAndAnEmptyGroupKeepsTheSelection()
        {
            List<string> log = new List<string>();
            Application.LogCallback record = (text, stack, type) => log.Add(text);
            Application.logMessageReceived += record;
            try
            {
                // The worker at (34, 0, 20) saved under 9 (the last digit), then shift+9 adds the legionnaires.
                Start("mouse 960 312", "wait", "press Mouse0", "wait 5", "down LeftControl", "press Alpha9", "wait 2", "up LeftControl", "wait 5",
                    "mouse 851 698", "wait", "press Mouse0", "wait 5", "down LeftShift", "press Alpha9", "wait 2", "up LeftShift", "wait 5");
                Unit worker = Own(UnitTypes.Worker).First(w => Flat(w.transform.position, new Vector3(34, 0, 20)) < 0.5f);
                var expected = new HiveObject[] { worker }.Concat(Own(UnitTypes.Legionnaire)).OrderBy(u => u.GetInstanceID()).ToList();
                Assert.Equal(expected, UnitSelection.Instance.controlGroups[9].OrderBy(u => u.GetInstanceID()));
                Assert.True(worker.partOfControlGroup[9]);

                // Group 4 is empty: its key leaves the selection as it is. 9 selects the worker and the squad.
                Play("press Alpha4", "wait 5");
                Assert.Contains("Group 4 is empty", log);
                Assert.Equal(Own(UnitTypes.Legionnaire).Count, UnitSelection.selectedUnits.Count);
                Play("press Alpha9", "wait 5");
                Assert.Equal(expected, UnitSelection.selectedUnits.OrderBy(u => u.GetInstanceID()));
            }
            finally { Application.logMessageReceived -= record; }
            NoErrors(errors);
        }

        // ---- J7 move -----------------------------------------------------------------------------------------------

        [Fact]
        public void J7_RightClickSendsTheSquadAlongAPathRoundTheRock()
        {
            // The legionnaires at (30, 0, 36) are sent to (54, 0, 34): the straight way runs through the rock at
            // (44, 0, 34), 6 x 6 units, whose A* nodes are blocked.
            Start("mouse 851 698", "wait", "press Mouse0", "wait 5", "mouse 1507 641", "wait", "press Mouse1", "wait 3");
            List<Unit> squad = Own(UnitTypes.Legionnaire);
            Assert.All(squad, u => Assert.IsType<MoveTask>(u.CurrentTask));
            Assert.False(AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(new Vector3(44, 0, 34))].walkable);

            float furthestOffLine = 0;
            for (int frame = 0; frame < 400; frame++)
            {
                EngineLoop.Step();
                foreach (Unit u in squad)
                {
                    Vector3 p = u.transform.position;
                    Assert.False(Mathf.Abs(p.x - 44) < 3 && Mathf.Abs(p.z - 34) < 3, "a legionnaire walked into the rock at " + p);
                    if (p.x > 41 && p.x < 47) furthestOffLine = Mathf.Max(furthestOffLine, Mathf.Abs(p.z - 34));
                }
            }
            // They went round the rock's side and all stand at the spot, their orders done, pushed apart where they touched.
            Assert.True(furthestOffLine >= 3, "passed the rock only " + furthestOffLine + " off its middle");
            Assert.All(squad, u => Assert.True(Flat(u.transform.position, new Vector3(54, 0, 34)) < 3, "legionnaire at " + u.transform.position));
            Assert.All(squad, u => Assert.False(u.HasTasks()));
            foreach (Unit u in squad)
                Assert.All(squad.Where(o => o != u), o => Assert.True(Flat(u.transform.position, o.transform.position) > 0.9f * u.UnitSize,
                    "legionnaires at " + u.transform.position + " and " + o.transform.position));
            NoErrors(errors);
        }

        [Fact]
        public void MoveOrders_OntoTheRockEndBesideIt_AndShiftQueuesTheNextOrder()
        {
            // Ordered onto the rock itself, the squad goes to the walkable ground nearest the clicked node.
            // The rock lights up under the pointer and shows its circle for the click on it.
            Start("mouse 851 698", "wait", "press Mouse0", "wait 5", "mouse 1244 681", "wait", "press Mouse1", "wait 3");
            Renderer rock = Object.FindObjectOfType<SelectionCircle>().GetComponent<Renderer>();
            Assert.Equal("Unlit/Texture", rock.material.shader.name);
            Assert.True(Object.FindObjectOfType<SelectionCircle>().targetCircle.activeSelf);
            Play("wait 300");
            Assert.NotEqual("Unlit/Texture", rock.material.shader.name);
            List<Unit> squad = Own(UnitTypes.Legionnaire);
            foreach (Unit u in squad)
            {
                Vector3 p = u.transform.position;
                Assert.False(u.HasTasks());
                Assert.True(Mathf.Abs(p.x - 44) < 7 && Mathf.Abs(p.z - 34) < 7, "legionnaire at " + p);
                Assert.True(AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(p)].walkable, "legionnaire on a blocked node at " + p);
            }
            Assert.False(Object.FindObjectOfType<SelectionCircle>().targetCircle.activeSelf);

            // With shift held, a second order waits behind the first: the squad passes (34, 0, 40), then (26, 0, 46).
            Play(MouseAt(new Vector3(34, 0, 40)), "wait", "press Mouse1", "wait 20", "down LeftShift", MouseAt(new Vector3(26, 0, 46)), "wait", "press Mouse1", "wait 3", "up LeftShift", "wait");
            Assert.All(squad, u => Assert.Equal(2, u.GetAllCurrentTasks().Count));
            bool passedFirst = false;
            for (int frame = 0; frame < 400; frame++)
            {
                EngineLoop.Step();
                passedFirst |= squad.All(u => u.GetAllCurrentTasks().Count == 1) && squad.All(u => Flat(u.transform.position, new Vector3(34, 0, 40)) < 3);
            }
            Assert.True(passedFirst);
            Assert.All(squad, u => Assert.True(Flat(u.transform.position, new Vector3(26, 0, 46)) < 3, "legionnaire at " + u.transform.position));
            NoErrors(errors);
        }

        [Fact]
        public void Pathfinding_ATargetWithNoGroundNearEndsTheSearch_AndOnlyTheNewestSearchCompletes()
        {
            Start("wait 5");
            AStarPathfinding agent = Own(UnitTypes.Legionnaire)[0].pathfindingAgent;
            // Amid blocked ground, with no walkable node near it, the search ends at once and says so.
            Vector3 blocked = new Vector3(100, 0, 100);
            foreach (AStarNode node in AStarMapGenerator.Nodes) if (Flat(node.landPosition, blocked) < 16) node.walkable = false;
            Collect(errors, () => agent.SetPath(blocked));
            Play("wait");
            Assert.True(agent.completed);
            Assert.False(agent.findingPath);
            Assert.Contains("Could not find path", Assert.Single(errors));
            errors.Clear();

            // A search paused between its steps and then replaced by a newer one leaves completed to the newer one.
            AStarMapGenerator.Instance.DijkstraAlgorithm = true; // no heuristic: a search spreads over many frames
            agent.SetPath(new Vector3(110, 0, 20));
            Play("wait 2");
            Assert.False(agent.completed);
            Vector3 second = new Vector3(60, 0, 110);
            agent.SetPath(second);
            Assert.True(RunUntil(errors, () => agent.completed, 2000));
            Assert.Equal(AStarMapGenerator.GetNodeByVector(second), agent.nodePath.Last().index);
            NoErrors(errors);
        }

        [Fact]
        public void Patrol_AnIdleNeutralGroupWalksItsWaypointLoopInOrder()
        {
            Start("wait 5");
            Unit dimetrodon = GameData.players[2].GetUnits().Single(u => u.UnitType == UnitTypes.Dimetrodon);
            Waypoints path = GameObject.Find("DimetrodonPath").GetComponent<Waypoints>();
            List<Waypoint> points = path.GetWaypoints();
            Assert.Same(points[1], points[0].NextWaypoint);
            Assert.Same(points[0], points[2].NextWaypoint);

            // Idle for five seconds it starts patrolling from the nearest waypoint (where it stands) to the next ones.
            // (A waypoint is reached on its A* node.)
            var visits = new List<int>();
            for (int frame = 0; frame < 700; frame++)
            {
                EngineLoop.Step();
                for (int i = 0; i < points.Count; i++)
                {
                    Vector3 node = AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(points[i].transform.position)].landPosition;
                    if (Flat(dimetrodon.transform.position, node) < 2.5f && (visits.Count == 0 || visits[visits.Count - 1] != i)) visits.Add(i);
                }
            }
            Assert.IsType<WaypointTask>(dimetrodon.CurrentTask);
            Assert.True(visits.Count >= 4, "visited " + string.Join(",", visits));
            for (int i = 1; i < visits.Count; i++) Assert.Equal((visits[i - 1] + 1) % 3, visits[i]);
            NoErrors(errors);
        }

        // ---- the pointer on the UI ------------------------------------------------------------------------------------

        [Fact]
        public void Pointer_HudButtonsShowTheirOwnTooltips_AClickLeavesTheCamera_AndIsBlockedWhileAKeyIsAwaited()
        {
            // The hive selected, the pointer over its worker button and then over its (passive) healing button.
            Start();
            GameData.players[0].food += 5;
            Play(Click(new Vector3(24, 2, 24)));
            string Over(string path)
            {
                Vector2 centre = UnityEngine.UI.GraphicRaycaster.ScreenRect((RectTransform)GameObject.Find(path).transform).center;
                return "mouse " + centre.x + " " + centre.y;
            }
            TMPro.TextMeshProUGUI tip = TooltipObjectScript.Instance.transform.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>();
            Play(Over(Grid + "0/Button"), "wait 2");
            Assert.StartsWith("Worker", tip.text);
            Play(Over(Grid + "18/Button"), "wait 2");
            Assert.StartsWith("Heals and resurrects", tip.text);

            // A click on a HUD button leaves the pointer on it, and the camera where it was.
            Vector3 camera = Camera.main.transform.position;
            Play("click " + Grid + "0/Button", "wait 60");
            Assert.Equal(1, ((Building)UnitSelection.selectedUnits[0]).unitsList.Count);
            Assert.Equal(camera, Camera.main.transform.position);

            // While a key binding of the pause menu's options listens, a click on the panel's close button does nothing.
            const string Options = "GenericCanvas/CanvasOptions(Clone)/";
            Play("press Escape", "wait 2", "click GenericCanvas/PauseMenu/Menu/Buttons/OptionsButton", "wait 2",
                "click " + Options + "Options/TabButtons/ControlsTab", "wait 2",
                "click " + Options + "Options/Controls/KeybindContainer/Content/KeybindButton1", "wait 2",
                "click " + Options + "CloseButton", "wait 5");
            Assert.True(GameObject.Find(Options) != null);
            NoErrors(errors);
        }

        // ---- J16 map view ------------------------------------------------------------------------------------------

        [Fact]
        public void J16_FogLiftsRoundOwnUnits_TheMinimapMarksThemAndMovesTheCamera_TheCameraPansZoomsAndStaysInBounds()
        {
            Start("wait 60");
            // The fog is lifted round the hive and the units and over the beacon's spot, and lies over the far north
            // where the neutral dimetrodon and the campfire are hidden.
            Assert.Equal(1f, Fog(new Vector3(24, 0, 24)));
            Assert.Equal(1f, Fog(new Vector3(30, 0, 36)));
            Assert.Equal(1f, Fog(new Vector3(100, 0, 16)));
            Assert.Equal(0.4f, Fog(new Vector3(18, 0, 84)), 2);
            Assert.Equal(0.4f, Fog(new Vector3(110, 0, 110)), 2);
            Assert.True(GameData.players[2].GetUnits().Single(u => u.UnitType == UnitTypes.Dimetrodon).fogOfWardisabled);
            Assert.Null(GameObject.Find("Campfire"));

            // The minimap (160 pixels from (20, 20); world z runs right to left, x upwards) has a blip on each own
            // group and the hive, none for the hidden dimetrodon, and the camera icon where the camera is.
            Transform minimap = GameObject.Find("_Tech/HUD/Minimap").transform;
            List<Vector3> ownBlips = minimap.Find("Blips/FriendlyUnits").Cast<Transform>().Where(b => b.gameObject.activeSelf).Select(b => b.position).ToList();
            foreach (UnitGroup group in GameData.players[0].GetUnitGroups().Where(g => g.UnitGroupType == UnitGroupTypes.Worker || g.UnitGroupType == UnitGroupTypes.LegionnaireSquad))
                Assert.Contains(ownBlips, b => Vector2.Distance(b, new Vector2(20 + 160 * (1 - group.transform.position.z / 120), 20 + 160 * group.transform.position.x / 120)) < 1);
            Assert.Contains(minimap.Find("Blips/FriendlyBuildings").Cast<Transform>(), b => b.gameObject.activeSelf && Vector2.Distance(b.position, new Vector2(148, 52)) < 1);
            Assert.DoesNotContain(minimap.Find("Blips/Neutral").Cast<Transform>(), b => b.gameObject.activeSelf);
            Assert.True(Vector2.Distance(new Vector2(20 + 160 * (1 - 4 / 120f), 20 + 160 * 34 / 120f), minimap.Find("CameraIcon").position) < 0.5f);

            // W pans north, the pointer at the right edge pans east, the wheel zooms in.
            Vector3 start = Camera.main.transform.position;
            Play("down W", "wait 30", "up W", "wait 20");
            Assert.True(Camera.main.transform.position.z > start.z + 30);
            Assert.Equal(start.x, Camera.main.transform.position.x, 1);
            Play("mouse 1919 540", "wait 30", "mouse 960 540", "wait 20");
            Assert.True(Camera.main.transform.position.x > start.x + 30);
            Play("scroll 1", "wait 60");
            Assert.Equal(42f, Camera.main.fieldOfView, 0);

            // Held south for long, the camera stops at the bounds' edge (z = -10).
            Play("down S", "wait 90", "up S", "wait 20");
            Assert.InRange(Camera.main.transform.position.z, -10f, -9f);

            // A click on the middle of the minimap brings the middle of the map (60, 0, 60) into view.
            Play("mouse 100 100", "wait", "press Mouse0", "wait 60");
            Assert.True(Flat(LookedAt(), new Vector3(60, 0, 60)) < 1.5f, "the camera looks at " + LookedAt());
            NoErrors(errors);
        }

        [Fact]
        public void Camera_PannedDiagonallyIntoAnEdgeSlidesAlongIt()
        {
            Start("down S", "wait 60", "up S", "wait 20");
            Vector3 atEdge = Camera.main.transform.position;
            Assert.InRange(atEdge.z, -10f, -9f);
            // South-east against the south edge: the camera keeps the edge and moves east.
            Play("down S", "down D", "wait 30", "up S", "up D", "wait 20");
            Assert.True(Camera.main.transform.position.x > atEdge.x + 5, "the camera stopped at " + Camera.main.transform.position);
            Assert.InRange(Camera.main.transform.position.z, -10f, -9f);
            NoErrors(errors);
        }

        [Fact]
        public void Minimap_RightClickSendsTheSelectionThere_AndTheFogLiftsWhereItGoes()
        {
            // The legionnaires selected, a right click on the minimap at (20, 0, 70) in the fogged north-west sends
            // them there and marks the spot.
            Start("wait 40", "mouse 851 698", "wait", "press Mouse0", "wait 5", "mouse " + (20 + 160 * (1 - 70 / 120f)) + " " + (20 + 160 * 20 / 120f), "wait", "press Mouse1", "wait 2");
            Transform blips = GameObject.Find("_Tech/HUD/Minimap/Blips").transform;
            Assert.Contains(blips.Cast<Transform>(), t => t.name == "EventMarker");
            List<Unit> squad = Own(UnitTypes.Legionnaire);
            Assert.All(squad, u => Assert.IsType<MoveTask>(u.CurrentTask));
            Unit dimetrodon = GameData.players[2].GetUnits().Single(u => u.UnitType == UnitTypes.Dimetrodon);
            Assert.True(dimetrodon.fogOfWardisabled);
            Assert.Equal(0.4f, Fog(new Vector3(20, 0, 70)), 2);

            // There the fog lifts round them, the campfire shows, and the dimetrodon is seen (for good, being
            // neutral) and marked on the minimap. The marker has played out.
            Play("wait 450");
            Assert.All(squad, u => Assert.True(Flat(u.transform.position, new Vector3(20, 0, 70)) < 3, "legionnaire at " + u.transform.position));
            Assert.Equal(1f, Fog(new Vector3(20, 0, 70)));
            Assert.NotNull(GameObject.Find("Campfire"));
            Assert.False(dimetrodon.fogOfWardisabled);
            Assert.True(dimetrodon.fogOfWarVisibleForever);
            Assert.Contains(blips.Find("Neutral").Cast<Transform>(), b => b.gameObject.activeSelf);
            Assert.DoesNotContain(blips.Cast<Transform>(), t => t.name == "EventMarker");
            NoErrors(errors);
        }
    }
}
