// What the fight, skills, level-up and enemy-AI jobs (J8, J13, J15, J21) need in map01 beyond the shared level.
//
// The player's side: a hunter squad (46, 50) east of the legionnaires, whose shots fly as projectiles (with the
// acid skill, once researched, they eat armour); a turret (50, 28) between the hive and the lizardmen; a medic
// (26, 40) that heals wounded allies near it and lays a healing circle (skill 1); an infestor (20, 40) whose plague,
// undying and rage circles (skills 1-3, from its HUD buttons) work on the lizardmen and the player's units; the hive
// queen (12, 23) west of the hive, who calls a worker out of the ground for 10 food (skill 1) and lays eggs that
// hatch into a legionnaire or hunter squad for 50 (skills 2 and 3). The skill keys are the Options' (F, V, C unless
// rebound). The circle under the pointer has its material; the old GUI shows the selected unit's buff icons. The
// level-up table: a group levels each 100 experience (a lizardman gives 50) up to level 3, +5 life and +1 attack a
// level.
//
// The computer player (the lizardmen, player 1): a hut (100, 56) standing as its hive, a worker (92, 50), two mineral
// veins (112, 40) and (94, 80) within its resource locator, a building place for barracks (86, 66). Its tasks, in order: gather
// with its workers; generate 10 food and 10 minerals each 10 seconds (up to 100 of each); defend the hut with one
// axe squad (building barracks, then training it) posted at (90, 56); attack with the lizardman group a minute in:
// it marches to a rally point (50, 40) by the turret, then hunts the player's units. The units it trains are kept
// in the construction manager's chalatoi worker and axe slots (the types it can train). An AI trigger fires once
// the hut stands.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class LevelScene
    {
        public const string QueenPath = "Prefabs/Units/HiveQueen_Pincers";
        public const string MedicPath = "Prefabs/Units/Medic";
        public const string QueenGroupPath = "Prefabs/UnitGroups/HiveQueen";
        public const string MedicGroupPath = "Prefabs/UnitGroups/Medic";
        public const string HealingCirclePath = "Prefabs/Skills/HealingCircle";
        public const string InfestorPath = "Prefabs/Units/Infestor";
        public const string InfestorGroupPath = "Prefabs/UnitGroups/Infestor";
        public const string PlagueCloudPath = "Prefabs/Skills/PlagueCloud";
        public const string UndyingCloudPath = "Prefabs/Skills/UndyingCloud";
        public const string RageCloudPath = "Prefabs/Skills/RageCloud";
        public const string LegionnaireEggPath = "Prefabs/Skills/LegionnaireEgg";
        public const string HunterEggPath = "Prefabs/Skills/HunterEgg";
        public const string AIWorkerPath = "Prefabs/Enemies/chalatoi_worker01";
        public const string AIAxePath = "Prefabs/Enemies/chalatoi_axe01";
        public const string AIWorkerGroupPath = "Prefabs/UnitGroups/LizardmanWorkerGroup";
        public const string AIAxeGroupPath = "Prefabs/UnitGroups/LizardmanAxeSquad";
        public const string AIHutPath = "Prefabs/Buildings/Lizardmen/hut";
        public const string AIBarracksPath = "Prefabs/Buildings/Lizardmen/barracks";

        public static readonly Vector3 HunterSquadAt = new Vector3(46, 0, 50), TurretAt = new Vector3(50, 0, 28);
        public static readonly Vector3 MedicAt = new Vector3(26, 0, 40), InfestorAt = new Vector3(20, 0, 40), QueenAt = new Vector3(12, 0, 23);
        public static readonly Vector3 AIHutAt = new Vector3(100, 0, 56), AIWorkerAt = new Vector3(92, 0, 50), AIVeinAt = new Vector3(112, 0, 40), AIVein2At = new Vector3(94, 0, 80);
        public static readonly Vector3 AIBarracksAt = new Vector3(86, 0, 66), AIDefendAt = new Vector3(90, 0, 56), AIRallyAt = new Vector3(50, 0, 40);

        static partial void CombatContent(GameObject tech)
        {
            CombatPrefabs();

            // ---- the player's side
            PlayerGroup(HunterGroupPath, HunterSquadAt);
            PlayerBuilding(TurretPath, TurretAt);
            PlayerGroup(MedicGroupPath, MedicAt);
            PlayerGroup(QueenGroupPath, QueenAt);
            PlayerGroup(InfestorGroupPath, InfestorAt);
            // The hole and dust a worker called by the queen digs up through.
            var placement = Camera.main.GetComponent<BuildingPlacement>();
            if (placement.buildingDigHole == null) placement.buildingDigHole = Resources.Load<GameObject>("Prefabs/Effects/BuildingDigHole");
            if (placement.workerDigUpParticle == null) placement.workerDigUpParticle = Resources.Load<GameObject>("Prefabs/Effects/WorkerDigUp");

            // The skill circle is drawn with its own material (its colour shows whether the spot is free).
            GameObject.Find("aoeCircle").transform.Find("Projector").GetComponent<Projector>().material = Art<Material>("Materials/AoeCircle");

            // The old GUI's row of buff icons of the selected unit (aura, healing and its effects).
            GameObject guiObject = tech.transform.Find("GUI").gameObject;
            Resources.Register("Quad", Art<Mesh>("Quad"));
            Resources.Register("LifeBar", Art<Material>("LifeBar"));
            var buffs = guiObject.AddComponent<BuffIconGUI>();
            buffs.gui = guiObject.GetComponent<Interface>();
            buffs.buffIcons = OldGroup(buffs.gui, "BuffIcons", "Buff", "FillTimer", "Stacks");

            // ---- experience and levels
            var levels = tech.transform.Find("LevelupManager").GetComponent<LevelupManager>();
            levels.xpRequirement = 100;
            levels.LevelUps = new LevelupManager.SpecifiedUnitLevelUps[0];
            levels.GenericLevelUps = new[] { LevelRow(2), LevelRow(3) };

            // The construction manager trains the computer player's units from these.
            var construction = tech.transform.Find("UnitConstructionManager").GetComponent<UnitConstructionManager>();
            construction.chalatoi_Worker = Prefab(AIWorkerGroupPath);
            construction.Chalatoi_Axe = Prefab(AIAxeGroupPath);
            construction.hiveQueenUnit = Prefab(QueenGroupPath);
            construction.medicUnit = Prefab(MedicGroupPath);

            EnemyBase();
        }

        static LevelupManager.LevelUpDetails LevelRow(int level)
        {
            return new LevelupManager.LevelUpDetails
            {
                level = level,
                UpStats = new[]
                {
                    new LevelupManager.LevelUpStats { Type = LevelupManager.LevelUpRewardType.Health, Amount = 5 },
                    new LevelupManager.LevelUpStats { Type = LevelupManager.LevelUpRewardType.Attack, Amount = 1 },
                },
            };
        }

        static void CombatPrefabs()
        {
            foreach (string effect in new[] { "BuildingDigHole", "WorkerDigUp" })
                Resources.RegisterPrefab("Prefabs/Effects/" + effect, () => EffectPrefab(effect, 0));
            // The medic's circle heals for ten seconds.
            Resources.RegisterPrefab(HealingCirclePath, () =>
            {
                GameObject circle = new GameObject("HealingCircle", typeof(HealingAoe), typeof(ParticleSystem));
                circle.GetComponent<HealingAoe>().aoeRadius = 8;
                circle.AddComponent<DestroyObjectOnTime>().time = 10;
                return Serialized(circle);
            });

            foreach (string effect in new[] { "EggsLaid", "EggHatch" })
                Resources.RegisterPrefab("Prefabs/Effects/" + effect, () => EffectPrefab(effect, 3f));
            Resources.RegisterPrefab(LegionnaireEggPath, () => EggPrefab("LegionnaireEgg", UnitGroupTypes.LegionnaireSquad));
            Resources.RegisterPrefab(HunterEggPath, () => EggPrefab("HunterEgg", UnitGroupTypes.HunterSquad));

            // The infestor's clouds: the plague seeds itself in the weakest enemy; the undying and rage circles last
            // eight seconds.
            Resources.RegisterPrefab(PlagueCloudPath, () => Serialized(new GameObject("PlagueCloud", typeof(PlagueAoE), typeof(ParticleSystem))));
            Resources.RegisterPrefab(UndyingCloudPath, () =>
            {
                GameObject cloud = new GameObject("UndyingCloud", typeof(UndyingAoE), typeof(ParticleSystem));
                cloud.AddComponent<DestroyObjectOnTime>().time = 8;
                return Serialized(cloud);
            });
            Resources.RegisterPrefab(RageCloudPath, () =>
            {
                GameObject cloud = new GameObject("RageCloud", typeof(EnrageAoE), typeof(ParticleSystem));
                cloud.AddComponent<DestroyObjectOnTime>().time = 8;
                return Serialized(cloud);
            });
            Resources.RegisterPrefab(InfestorPath, () =>
            {
                GameObject go = UnitPrefab("Infestor", UnitTypes.Infestor, Faction.Insectoid, UnitTasks.Move | UnitTasks.RangedAttack,
                    life: 30, damage: 2, speed: 0.1f, aggressive: true);
                var skills = go.AddComponent<UnitSkills>();
                Build.Set(skills, "skills", Skills.Plague | Skills.Undying | Skills.BerserkRage);
                skills.skill1Cooldown = 30;
                skills.skill2Cooldown = 30;
                skills.skill3Cooldown = 40;
                skills.skill1Ready = skills.skill2Ready = skills.skill3Ready = true;
                skills.castRange = skills.castRange2 = skills.castRange3 = 20;
                skills.aoeRadius = 6;
                skills.effect = Resources.Load<GameObject>(PlagueCloudPath);
                skills.effect2 = Resources.Load<GameObject>(UndyingCloudPath);
                skills.effect3 = Resources.Load<GameObject>(RageCloudPath);
                return Serialized(go);
            });
            Resources.RegisterPrefab(InfestorGroupPath, () => GroupPrefab("Infestor", UnitGroupTypes.BasicUnit, InfestorPath, 1, food: 20, minerals: 10, time: 5));

            Resources.RegisterPrefab(MedicPath, () =>
            {
                GameObject go = UnitPrefab("Medic", UnitTypes.Medic, Faction.Insectoid, UnitTasks.Move | UnitTasks.Heal,
                    life: 20, damage: 0, speed: 0.12f, aggressive: false);
                var medic = go.GetComponent<Unit>();
                medic.HealAmount = 3;
                medic.HealingSpeed = 1;
                medic.HealDistance = 4;
                medic.particle1 = Build.Child(go, "HealParticles1", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                medic.particle2 = Build.Child(go, "HealParticles2", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                var skills = go.AddComponent<UnitSkills>();
                Build.Set(skills, "skills", Skills.Heal);
                skills.skill1Cooldown = 40;
                skills.skill1Ready = true;
                skills.castRange = 30;
                skills.aoeRadius = 8;
                skills.effect = Resources.Load<GameObject>(HealingCirclePath);
                return Serialized(go);
            });
            Resources.RegisterPrefab(QueenPath, () =>
            {
                GameObject go = UnitPrefab("HiveQueen", UnitTypes.HiveQueen, Faction.Insectoid, UnitTasks.Move | UnitTasks.Attack,
                    life: 60, damage: 5, speed: 0.1f, aggressive: false);
                var skills = go.AddComponent<UnitSkills>();
                Build.Set(skills, "skills", Skills.Spawn);
                skills.skill1Cooldown = 300;
                skills.skill2Cooldown = 180;
                skills.skill3Cooldown = 180;
                skills.skill1Ready = skills.skill2Ready = skills.skill3Ready = true;
                skills.castRange = 30;
                skills.castRange2 = 20;
                skills.castRange3 = 20;
                skills.aoeRadius = 3;
                // The eggs she lays (skills 2 and 3) hatch into a squad.
                skills.effect = Resources.Load<GameObject>("Prefabs/Effects/EggsLaid");
                skills.effect2 = Resources.Load<GameObject>(LegionnaireEggPath);
                skills.effect3 = Resources.Load<GameObject>(HunterEggPath);
                return Serialized(go);
            });
            Resources.RegisterPrefab(MedicGroupPath, () => GroupPrefab("Medic", UnitGroupTypes.Medic, MedicPath, 1, food: 10, minerals: 5, time: 5));
            Resources.RegisterPrefab(QueenGroupPath, () => GroupPrefab("HiveQueen", UnitGroupTypes.HiveQueen, QueenPath, 1, food: 0, minerals: 0, time: 5));

            // The computer player's units and buildings.
            Resources.RegisterPrefab(AIWorkerPath, () => UnitPrefab("chalatoi_worker01", UnitTypes.Chalatoi_Worker, Faction.Lizardmen,
                UnitTasks.Move | UnitTasks.Attack | UnitTasks.Build | UnitTasks.GatherMinerals | UnitTasks.GatherMeat | UnitTasks.Fishing,
                life: 20, damage: 1, speed: 0.12f, aggressive: false));
            Resources.RegisterPrefab(AIAxePath, () => UnitPrefab("chalatoi_axe01", UnitTypes.Chalatoi_Axe, Faction.Lizardmen,
                UnitTasks.Move | UnitTasks.Attack, life: 30, damage: 3, speed: 0.1f, aggressive: true));
            Resources.RegisterPrefab(AIWorkerGroupPath, () => GroupPrefab("LizardmanWorkerGroup", UnitGroupTypes.Chalatoi_Worker, AIWorkerPath, 1, food: 5, minerals: 0, time: 3));
            Resources.RegisterPrefab(AIAxeGroupPath, () => GroupPrefab("LizardmanAxeSquad", UnitGroupTypes.Chalatoi_Axe, AIAxePath, 2, food: 10, minerals: 0, time: 5));
            Resources.RegisterPrefab(AIHutPath, () => BuildingPrefab("hut", BuildingTypes.Hive, BuildingNames.ChiefHut, 5, 200, food: 0, minerals: 50, popCap: 10,
                new List<UnitGroupTypes> { UnitGroupTypes.Chalatoi_Worker }));
            Resources.RegisterPrefab(AIBarracksPath, () => BuildingPrefab("barracks", BuildingTypes.Barracks, BuildingNames.Barracks, 4, 150, food: 0, minerals: 20, popCap: 0,
                new List<UnitGroupTypes> { UnitGroupTypes.Chalatoi_Axe }));
        }

        /// <summary>An egg the queen lays: a one-cell building of the player that grows the squad for ten seconds,
        /// then hatches it.</summary>
        static GameObject EggPrefab(string name, UnitGroupTypes squad)
        {
            GameObject go = BuildingPrefab(name, BuildingTypes.Eggpod, BuildingNames.Nestling_Mound, 1, 20, food: 0, minerals: 0, popCap: 0, new List<UnitGroupTypes>());
            var egg = go.AddComponent<SpawnEgg>();
            egg.unitType = squad;
            egg.constructionTime = 10;
            egg.effect1 = Resources.Load<GameObject>("Prefabs/Effects/EggHatch");
            egg.hatch = Build.Child(go, "Hatch", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            return Serialized(go);
        }

        // ---- the computer player's base and tasks ---------------------------------------------------------------------

        static void EnemyBase()
        {
            var campaign = GameObject.Find("EnemyAI").GetComponent<CampaignAI>();
            campaign.BuildableUnitGroup = new List<Transform> { Prefab(AIWorkerGroupPath), Prefab(AIAxeGroupPath) };
            campaign.BuildableBuildings = new List<Transform> { Prefab(AIHutPath), Prefab(AIBarracksPath) };

            // The hut stands finished (CampaignAI finishes its pre-built buildings); the worker is its own.
            Building hutBuilding = FinishedBuilding(AIHutPath, AIHutAt);
            hutBuilding.gameObject.name = "LizardmanHut";
            hutBuilding.faction = Faction.Lizardmen;
            ((List<Building>)Build.Get(campaign, "PreBuiltBuildings")).Add(hutBuilding);
            GameObject worker = Object.Instantiate(Resources.Load<GameObject>(AIWorkerGroupPath), AIWorkerAt, Quaternion.identity);
            worker.name = "LizardmanWorkerGroup";
            ((List<UnitGroup>)Build.Get(campaign, "PreBuiltUnitGroups")).Add(worker.GetComponent<UnitGroup>());

            // What it gathers: the two veins by its hut (each a spot for one worker at a time).
            foreach (var vein in new[] { Resource("LizardmanVein", AIVeinAt, new Vector3(3, 2, 3), UnitTasks.GatherMinerals, TargetableTypes.Mineral_Vein, 200),
                Resource("LizardmanVein2", AIVein2At, new Vector3(3, 2, 3), UnitTasks.GatherMinerals, TargetableTypes.Mineral_Vein, 200) })
                vein.AddComponent<UnitCountLimiter>().maxUnitCount = 1;
            GameObject locator = Build.Root("LizardmanResources", typeof(ResourceLocator));
            locator.transform.position = AIHutAt;
            locator.GetComponent<ResourceLocator>().distance = 25;
            campaign.ResourceLocators.Add(locator.GetComponent<ResourceLocator>());

            // Where it builds its barracks (the second of its buildable buildings).
            GameObject place = Build.Root("BarracksLocation", typeof(BuildingGrid), typeof(BuildingLocation));
            place.transform.position = AIBarracksAt;
            var grid = place.GetComponent<BuildingGrid>();
            grid.GridSize = new Vector2(4, 4);
            grid.Size = new Vector3(2, 2, 2);
            grid.walkable = new List<BuildingGridTypes>();
            for (int i = 0; i < 16; i++) grid.walkable.Add(i == 2 ? BuildingGridTypes.WALKABLEIMPORTANT : BuildingGridTypes.NONWALKABLE);
            var location = place.GetComponent<BuildingLocation>();
            location.buildingType = BuildingTypes.Barracks;
            location.buildingInList = 1;
            campaign.BuildingLocations.Add(location);

            // Its tasks.
            var gather = ScriptableObject.CreateInstance<AIGatherResourcesTask>();
            var income = ScriptableObject.CreateInstance<AIGenerateResourcesTask>();
            income.minerals = income.food = 10;
            income.generateResourcesTick = 10;
            income.mineralsCap = income.foodCap = 100;

            var defend = ScriptableObject.CreateInstance<AIDefendBaseTask>();
            defend.unitTypes = new List<UnitGroupTypes> { UnitGroupTypes.Chalatoi_Axe };
            defend.amounts = new List<int> { 1 };
            defend.units = new List<UnitGroup>();
            defend.rallyPoint = Build.Root("DefendPoint");
            defend.rallyPoint.transform.position = AIDefendAt;
            defend.aggroPoint = hutBuilding.gameObject;
            defend.range = 4;
            defend.aggroRange = 30;
            defend.timerToReDo = 30;

            var attack = ScriptableObject.CreateInstance<AIAttackTask>();
            attack.type = AITaskTypes.AttackTask;
            attack.unitTypes = new List<UnitGroupTypes> { UnitGroupTypes.Lizardman_Axe };
            attack.amounts = new List<int> { 1 };
            attack.units = new List<UnitGroup>();
            GameObject rally = Build.Root("AttackRallyPoint");
            rally.transform.position = AIRallyAt;
            attack.rallyPoints = new List<GameObject> { rally };
            attack.rallyPointRanges = new List<float> { 4 };
            attack.timers = new List<float> { 60 };

            GameObject tasks = Build.Child(campaign.gameObject, "Tasks");
            foreach (AITaskBase task in new AITaskBase[] { gather, income, defend, attack })
            {
                task.continueToNextTask = true;
                var mono = tasks.AddComponent<AITaskMono>();
                mono.Task = task;
                campaign.PrimaryObjectives.Add(mono);
            }

            // The computer player's trigger: fires once its hut stands.
            GameObject trigger = Build.Child(campaign.gameObject, "HutReadyTrigger", typeof(BuildingsReadyAICondition), typeof(AIEventTrigger));
            trigger.GetComponent<BuildingsReadyAICondition>().BuildingsList.Add(hutBuilding);
            trigger.GetComponent<AIEventTrigger>().conditions = new List<CampaignAIConditionBase> { trigger.GetComponent<BuildingsReadyAICondition>() };
        }
    }
}
