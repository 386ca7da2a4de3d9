// What the boss, the god's special skill and the behemoth (jobs J13, J15) need in map01 beyond the shared level.
//
// The boss: a giant crab (84, 16) in the south-east, away from the rest, of no player (the neutral side's slot) and
// the Chalatoi's kind, so it fights the player's units that come within 12 of it. While it fights, each eight
// seconds (the first three seconds after it starts) it slams the ground round it: three circles of 4 (more than 8
// apart, within 8 of it on each axis) that hit everyone not of its kind in them for 8 a second and a half later. Of
// its two swings the second cleaves: its trail sweeps and every unit of the player within 9 of its target (and 12 of
// it) takes half its damage instead of the target alone.
// The god's special: a glowing button on the HUD (the god's gift, available from the start, once) shows a circle of
// 20 under the pointer; a left click on the ground lays a blessing there that heals the player's units in it (5 a
// second for ten seconds), a right click puts it off.
// The behemoth (10, 44), west of the fishing pool: a slow ranged unit of the player that attacks with the six
// nestlings on its back (two a shot: they fly at the target, spit once, roll back and land again); a nestling more
// costs 10 food (skill 2), skill 1 swaps it to melee. The level-up table has its own rows for it: +20% life at level 2,
// +2 attack at level 3.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class LevelScene
    {
        public const string CrabBossPath = "Prefabs/Enemies/Crab_Boss";
        public const string CrabSlamPath = "Prefabs/Skills/CrabSlam";
        public const string GodSpecialPath = "Prefabs/Skills/GodBlessing";
        public const string BehemothPath = "Prefabs/Units/Behemoth";
        public const string BehemothGroupPath = "Prefabs/UnitGroups/Behemoth";
        public const string NestlingPath = "Prefabs/Units/Nestling";
        public static readonly Vector3 CrabBossAt = new Vector3(84, 0, 16), BehemothAt = new Vector3(10, 0, 44);

        static partial void ExtraContent(GameObject tech)
        {
            ExtraPrefabs();

            // The boss, placed on its own (it makes its group; the save keeps it and its skills with the level's other
            // placed ones).
            GameObject boss = Object.Instantiate(Resources.Load<GameObject>(CrabBossPath), CrabBossAt, Quaternion.identity);
            boss.name = "Crab_Boss";
            boss.GetComponent<Unit>().Player = -1;

            // The behemoth.
            UnitGroup behemoth = PlayerGroup(BehemothGroupPath, BehemothAt);
            var levels = tech.transform.Find("LevelupManager").GetComponent<LevelupManager>();
            levels.LevelUps = new[]
            {
                new LevelupManager.SpecifiedUnitLevelUps
                {
                    UnitType = UnitTypes.Behemoth,
                    levelUps = new[]
                    {
                        new LevelupManager.LevelUpDetails { level = 2, UpStats = new[] { new LevelupManager.LevelUpStats { Type = LevelupManager.LevelUpRewardType.HealthPerc, Amount = 0.2f } } },
                        new LevelupManager.LevelUpDetails { level = 3, UpStats = new[] { new LevelupManager.LevelUpStats { Type = LevelupManager.LevelUpRewardType.Attack, Amount = 2 } } },
                    },
                },
            };
            tech.transform.Find("UnitConstructionManager").GetComponent<UnitConstructionManager>().behemothUnit = Prefab(BehemothGroupPath);
            GameObject preplaced = GameObject.Find("_Preplaced");
            preplaced.GetComponent<PreplacedUnitsList>().placedUnits.Add(boss.GetComponent<Unit>());
            preplaced.GetComponent<PreplacedBossSkillsList>().placedBossSkills.Add(boss.GetComponent<BossSkills>());
            preplaced.GetComponent<PreplacedUnitGroupsList>().placedGroups.Add(behemoth);

            GodSpecial(tech);
        }

        static void ExtraPrefabs()
        {
            // The crab's slam: a circle (its projector sized by the crab) that hits a second and a half after it falls.
            Resources.RegisterPrefab(CrabSlamPath, () =>
            {
                GameObject slam = new GameObject("CrabSlam", typeof(AoeSkill), typeof(ParticleSystem));
                var aoe = slam.GetComponent<AoeSkill>();
                aoe.damage = 8;
                aoe.damageDelay = 1.5f;
                aoe.radius = 4;
                Build.Child(slam, "Projector", typeof(Projector)).GetComponent<Projector>().material = Art<Material>("Materials/CrabSlam");
                return Serialized(slam);
            });
            Resources.RegisterPrefab(CrabBossPath, () =>
            {
                GameObject go = UnitPrefab("Crab_Boss", UnitTypes.Crab_Boss, Faction.Chalatoi, UnitTasks.Move | UnitTasks.Attack,
                    life: 200, damage: 6, speed: 0.08f, aggressive: true);
                // Its two swings (the second cleaves).
                AnimationHandler handler = go.GetComponent<AnimationHandler>();
                AnimationClass attack = handler.Animations.Find(a => a.type == AnimationTypes.Attack);
                attack.animations = new List<HAnimationClip>();
                foreach (string name in new[] { "cb_attack01", "cb_attack02" })
                {
                    var clip = new AnimationClip { name = name };
                    handler.animation.AddClip(clip, name);
                    attack.animations.Add(new HAnimationClip { clip = clip, animationTime = 50 });
                }
                var skills = go.AddComponent<BossSkills>();
                skills.skill1Cooldown = 8;
                skills.skillRange = 8;
                skills.hitRadius = 4;
                skills.hitAmount = 3;
                skills.aoeCircle = Resources.Load<GameObject>(CrabSlamPath);
                // The cleave's trail sweeps from one claw to the other.
                GameObject cleaveObject = Build.Child(go, "Cleave", typeof(Cleave));
                var cleave = cleaveObject.GetComponent<Cleave>();
                cleave.p1 = Build.Child(cleaveObject, "ClawLeft");
                cleave.p1.transform.localPosition = new Vector3(-2, 1, 2);
                cleave.p2 = Build.Child(cleaveObject, "ClawRight");
                cleave.p2.transform.localPosition = new Vector3(2, 1, 2);
                cleave.trail = Build.Child(cleaveObject, "Trail", typeof(TrailRenderer));
                cleave.trail.transform.localPosition = cleave.p1.transform.localPosition;
                cleave.trail.GetComponent<TrailRenderer>().enabled = false;
                return Serialized(go);
            });

            // The god's blessing.
            Resources.RegisterPrefab(GodSpecialPath, () =>
            {
                GameObject blessing = new GameObject("GodBlessing", typeof(HealingAoe), typeof(ParticleSystem));
                blessing.GetComponent<HealingAoe>().aoeRadius = 20;
                blessing.AddComponent<DestroyObjectOnTime>().time = 10;
                return Serialized(blessing);
            });

            // A nestling: a small flier of the player that counts for no population.
            Resources.RegisterPrefab(NestlingPath, () =>
            {
                GameObject go = UnitPrefab("Nestling", UnitTypes.Nestling, Faction.Insectoid, UnitTasks.Move | UnitTasks.RangedAttack,
                    life: 5, damage: 3, speed: 0.2f, aggressive: true);
                go.AddComponent<NestlingStatus>().ReturnDistance = 4;
                var nestling = go.GetComponent<Unit>();
                nestling.Player = 0;
                nestling.dontCountForPopulation = true;
                nestling.RangedAttackDistance = 8;
                return Serialized(go);
            });
            Resources.RegisterPrefab(BehemothPath, () =>
            {
                GameObject go = UnitPrefab("Behemoth", UnitTypes.Behemoth, Faction.Insectoid, UnitTasks.Move | UnitTasks.RangedAttack,
                    life: 100, damage: 5, speed: 0.1f, aggressive: true);
                go.GetComponent<Unit>().specialProj = Resources.Load<GameObject>(NestlingPath);
                // Its back (the first child) holds the six spots where nestlings sit, each shown while filled.
                go.AddComponent<BehemothStatus>();
                GameObject back = Build.Child(go, "Back");
                back.transform.SetAsFirstSibling();
                for (int i = 0; i < 6; i++)
                {
                    GameObject spot = Build.Child(back, "NestlingSpot" + i, typeof(BehemothSpawnPoint));
                    spot.transform.localPosition = new Vector3(i % 2 == 0 ? -0.6f : 0.6f, 2.5f, -0.8f * (i / 2));
                    Build.Set(spot.GetComponent<BehemothSpawnPoint>(), "spawnVisible", Build.Child(spot, "Nestling"));
                }
                var skills = go.AddComponent<UnitSkills>();
                Build.Set(skills, "skills", Skills.AttackSwap | Skills.SpawnNestling);
                skills.skill1Ready = skills.skill2Ready = true;
                return Serialized(go);
            });
            Resources.RegisterPrefab(BehemothGroupPath, () => GroupPrefab("Behemoth", UnitGroupTypes.Behemoth, BehemothPath, 1, food: 40, minerals: 20, time: 10));
        }

        /// <summary>The old GUI's skill panel (it holds the god's special and places it) and the HUD's glowing button
        /// that starts it.</summary>
        static void GodSpecial(GameObject tech)
        {
            GameObject guiObject = tech.transform.Find("GUI").gameObject;
            Interface gui = guiObject.GetComponent<Interface>();
            var skills = guiObject.AddComponent<UnitSkillsGUI>();
            foreach (string field in new[] { "skill1", "skill2", "skill3", "skill4", "specialSkill" })
                Build.Set(skills, field, OldObject(gui, field, InterfaceType.Button));
            foreach (string field in new[] { "skill1Cd", "skill2Cd", "skill3Cd" })
                Build.Set(skills, field, OldObject(gui, field, InterfaceType.Text));
            skills.effect = Resources.Load<GameObject>(GodSpecialPath);
            skills.specialAvail = true;

            HUDManager hud = tech.GetComponentInChildren<HUDManager>();
            GameObject button = Build.UI(hud.gameObject, "GodSpecialButton", typeof(Image), typeof(Button), typeof(Coffee.UIExtensions.UIEffect), typeof(SpecialSkillButton));
            var special = button.GetComponent<SpecialSkillButton>();
            special.GlowEffect = button.GetComponent<Coffee.UIExtensions.UIEffect>();
            button.GetComponent<Button>().onClick.AddListener(special.UseSpecialSkill);
            hud.GodSpecialButton = Build.Place(button, 1420, 140, 60, 60);
        }
    }
}
