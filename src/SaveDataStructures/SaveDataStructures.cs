/*
 * Defines the protobuf-net data shapes of a saved game, with PGameSave as the root record holding
 * the saved lists, the camera pose and the tech level. Unity values are carried by small plain
 * classes (PVector2, PVector3, PQuaternion) with implicit conversions both ways, so live Vector3,
 * Quaternion, Transform, GameObject and Unit values can be assigned straight to save fields.
 * Converting a GameObject builds a PTransform from its Transform and links the two by a fresh GUID
 * string. Fields marked ProtoMember are written under their numeric tags, while fields without it,
 * such as orig, live in memory only.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;
using ProtoBuf;

namespace SaveDataStructures
{
    /// <summary>
    /// The ProtoMember numbers are the field tags in the stored bytes. A save is read back by those
    /// numbers, so existing tags must keep their meaning and new fields need unused numbers.
    /// </summary>
    [ProtoContract]
    public class PGameSave
    {
        [ProtoMember(1)]
        public int saveVersion;

        [ProtoMember(2)]
        public List<PGameObject> gameobjects;

        [ProtoMember(3)]
        public List<PBuilding> constructedBuildings;

        [ProtoMember(4)]
        public List<PUnit> spawnedUnits;

        [ProtoMember(5)]
        public List<string> completedObjectives;

        [ProtoMember(6)]
        public List<string> watchedCutscenes;

        /// <summary>
        /// Unlike the lists, cameraPos and cameraRot are not created by the constructor and stay
        /// null until assigned.
        /// </summary>
        [ProtoMember(7)]
        public PVector3 cameraPos;

        [ProtoMember(8)]
        public PQuaternion cameraRot;

        [ProtoMember(9)]
        public List<PResources> resources;

        [ProtoMember(10)]
        public float techLevel;

        [ProtoMember(11)]
        public List<PDestroyed> destroyedUnits;

        [ProtoMember(12)]
        public List<PPosition> movedOriginalUnits;


        /// <summary>
        /// Creates every list empty so callers can add to or iterate them at once. protobuf-net
        /// runs this constructor before filling fields when reading, so a list absent from the
        /// stored data comes back empty rather than null.
        /// </summary>
        public PGameSave()
        {
            gameobjects = new List<PGameObject>();

            constructedBuildings = new List<PBuilding>();

            spawnedUnits = new List<PUnit>();

            completedObjectives = new List<string>();

            watchedCutscenes = new List<string> { };

            resources = new List<PResources>();

            destroyedUnits = new List<PDestroyed>();

            movedOriginalUnits = new List<PPosition>();

        }

    }



    /// <summary>
    /// Carries only x and y. Converting from a Vector3 drops z and converting back gives z = 0, so
    /// (1, 2, 3) becomes (1, 2, 0) after a round trip.
    /// </summary>
    [ProtoContract]
    public class PVector2
    {

        [ProtoMember(1)]
        public float x;

        [ProtoMember(2)]
        public float y;

        public PVector2() { x = 0.0f; y = 0.0f; }

        public PVector2(float x, float y) { this.x = x; this.y = y; }

        public static implicit operator Vector3(PVector2 v)
        {
            return new Vector3(v.x, v.y);
        }

        public static implicit operator PVector2(Vector3 v)
        {
            return new PVector2(v.x, v.y);
        }

    }

    [ProtoContract]
    public class PVector3
    {

        [ProtoMember(1)]
        public float x;

        [ProtoMember(2)]
        public float y;

        [ProtoMember(3)]
        public float z;


        public PVector3() { x = 0.0f; y = 0.0f; z = 0.0f; }

        public PVector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static implicit operator Vector3(PVector3 v)
        {
            return new Vector3(v.x, v.y, v.z);
        }

        public static implicit operator PVector3(Vector3 v)
        {
            return new PVector3(v.x, v.y, v.z);
        }

        /// <summary>
        /// Used by the DebugLogContents methods when they concatenate vector fields into log text.
        /// </summary>
        public override string ToString()
        {
            return "PVector3 x=" + x + " y=" + y + " z=" + z;
        }
    }

    [ProtoContract]
    public class PQuaternion
    {
        [ProtoMember(1)]
        public float x;

        [ProtoMember(2)]
        public float y;

        [ProtoMember(3)]
        public float z;

        [ProtoMember(4)]
        public float w;


        /// <summary>
        /// The parameterless form leaves all four components zero, which differs from
        /// Quaternion.identity (w = 1), so a PQuaternion never given a rotation converts to this
        /// zero quaternion.
        /// </summary>
        public PQuaternion() { x = 0.0f; y = 0.0f; z = 0.0f; w = 0.0f; }

        public PQuaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static implicit operator Quaternion(PQuaternion v)
        {
            return new Quaternion(v.x, v.y, v.z, v.w);
        }

        public static implicit operator PQuaternion(Quaternion v)
        {
            return new PQuaternion(v.x, v.y, v.z, v.w);
        }

        /// <summary>
        /// The rotation as Euler angles in degrees, as Transform.eulerAngles gives them.
        /// </summary>
        public Vector3 ToEulerAngles()
        {
            return new Quaternion(x, y, z, w).eulerAngles;
        }
    }

    /// <summary>
    /// Holds a current position, rotation and scale plus a second initial set, where the initial
    /// rotation is three floats in a PVector3 rather than a quaternion like rotation.
    /// </summary>
    [ProtoContract]
    public class PPosition
    {
        [ProtoMember(1)]
        public PVector3 position;

        [ProtoMember(2)]
        public PQuaternion rotation;

        [ProtoMember(3)]
        public PVector3 localScale;

        [ProtoMember(4)]
        public PVector3 initialPosition;

        [ProtoMember(5)]
        public PVector3 initialRotation;

        [ProtoMember(6)]
        public PVector3 initialScale;

        [ProtoMember(7)]
        public string path;


    }


    /// <summary>
    /// Snapshot of a Transform with both local and world position and rotation but only local
    /// scale. id names this snapshot; gameObjectId is stamped by the PGameObject constructor and
    /// parentId stays empty in this file.
    /// </summary>
    [ProtoContract]
    public class PTransform
    {

        [ProtoMember(1)]
        public string id;

        [ProtoMember(2)]
        public PVector3 localPosition;

        [ProtoMember(3)]
        public PVector3 position;

        [ProtoMember(4)]
        public PQuaternion localRotation;

        [ProtoMember(5)]
        public PQuaternion rotation;

        [ProtoMember(6)]
        public PVector3 localScale;

        [ProtoMember(7)]
        public string gameObjectId;

        [ProtoMember(8)]
        public string parentId;

        /// <summary>
        /// Live reference with no ProtoMember, so it is not written to a save and is null after
        /// loading.
        /// </summary>
        public GameObject orig;


        public PTransform()
        {
            id = "";
            gameObjectId = "";
            parentId = "";
            localPosition = new PVector3(0, 0, 0);
            position = new PVector3(0, 0, 0);
            localRotation = new PQuaternion(0, 0, 0, 0);
            rotation = new PQuaternion(0, 0, 0, 0);
            localScale = new PVector3(0, 0, 0);
            orig = null;
        }


        /// <summary>
        /// Takes already converted values; the casts in the Transform conversion below select the
        /// implicit Vector3 and Quaternion operators.
        /// </summary>
        public PTransform(
            PVector3 _localPosition,
            PVector3 _position,
            PQuaternion _localRotation,
            PQuaternion _rotation,
            PVector3 _localScale,
            GameObject _orig
        )
        {
            // A new GUID per snapshot, so two conversions of the same Transform produce two
            // different ids.
            id = System.Guid.NewGuid().ToString();
            localPosition = _localPosition;
            position = _position;
            localRotation = _localRotation;
            rotation = _rotation;
            localScale = _localScale;
            parentId = "";
            gameObjectId = "";
            orig = _orig;
        }

        public static implicit operator PTransform(Transform trans)
        {
            // Unity's overloaded == also treats a destroyed Transform as null, so both cases log
            // and yield a null PTransform instead of throwing.
            if (trans == null)
            {
                Debug.Log("Cannot serialize NULL transform");
                return null;
            }
            return new PTransform(
                (PVector3)trans.localPosition,
                (PVector3)trans.position,
            (PQuaternion)trans.localRotation,
                (PQuaternion)trans.rotation,
                (PVector3)trans.localScale,
                trans.gameObject
            );
        }


        public void DebugLogContents()
        {
            // PQuaternion has no ToString override, so localRotation and rotation log as the
            // type's name rather than their components.
            Debug.Log(
                "** Transform **" + "\n" +
                "* id = " + id + "\n" +
                "* localPosition = " + localPosition + "\n" +
                "* position = " + position + "\n" +
                "* localRotation = " + localRotation + "\n" +
                "* rotation = " + rotation + "\n" +
                "* localScale = " + localScale + "\n" +
                "* parentId = " + parentId + "\n" +
                "* gameObjectId = " + gameObjectId + "\n" +
                "**      -end-       **"
            );
        }
    }


    [ProtoContract]
    public class PGameObject
    {

        [ProtoMember(1)]
        public string id;

        [ProtoMember(2)]
        public bool activeSelf;

        [ProtoMember(3)]
        public bool isStatic;

        [ProtoMember(4)]
        public int layer;

        [ProtoMember(5)]
        public string tag;

        [ProtoMember(6)]
        public string name;

        [ProtoMember(7)]
        public PTransform transform;

        public GameObject orig;

        public PGameObject()
        {
            id = "";
            activeSelf = false;
            isStatic = false;
            layer = 0;
            tag = "Untagged";
            name = "__EMPTYGAMEOBJECT__";
            transform = null;
            orig = null;
        }

        /// <summary>
        /// Needs a non-null _orig because its transform is read. The transform snapshot is taken
        /// first and then stamped with this object's new id, which is how a PTransform can be
        /// matched back to its PGameObject.
        /// </summary>
        public PGameObject(bool _activeSelf, bool _isStatic, int _layer, string _tag, string _name, GameObject _orig)
        {
            id = System.Guid.NewGuid().ToString();
            activeSelf = _activeSelf;
            isStatic = _isStatic;
            layer = _layer;
            tag = _tag;
            name = _name;
            orig = _orig;
            transform = (PTransform)_orig.transform;
            transform.gameObjectId = id;
        }

        /// <summary>
        /// Each conversion builds a fresh record with a new GUID, so converting the same GameObject
        /// twice gives two unrelated ids. go must be non-null.
        /// </summary>
        public static implicit operator PGameObject(GameObject go)
        {
            return new PGameObject(
                go.activeSelf,
                go.isStatic,
                go.layer,
                go.tag,
                go.name,
                go
            );
        }

        public void DebugLogContents()
        {
            Debug.Log(
                "** PGameObject **" + "\n" +
                "* id = " + id + "\n" +
                "* activeSelf = " + activeSelf + "\n" +
                "* isStatic = " + isStatic + "\n" +
                "* layer = " + layer + "\n" +
                "* tag = " + tag + "\n" +
                "* name = " + name + "\n" +
                "**      -end-       **"
            );
            // Requires transform to be set; the object's own fields are logged first, then the
            // transform's.
            transform.DebugLogContents();
        }

    }



    /// <summary>
    /// Extending protobuf-net's Extensible keeps fields with tags this class doesn't declare when a
    /// save is read and written again.
    /// </summary>
    [ProtoContract]
    public class PUnit : Extensible
    {

        /// <summary>
        /// Neither constructor sets gameObjectId, so it stays null unless assigned after
        /// construction.
        /// </summary>
        [ProtoMember(1)]
        public string gameObjectId;

        [ProtoMember(2)]
        public bool frozen;

        [ProtoMember(3)]
        public bool agressive;

        [ProtoMember(4)]
        public bool retreating;

        [ProtoMember(5)]
        public bool neutral;

        [ProtoMember(6)]
        public bool offsetMovement;

        [ProtoMember(7)]
        public bool movingToTarget;

        [ProtoMember(8)]
        public bool offsetIdle;

        [ProtoMember(9)]
        public bool invulnerable;

        [ProtoMember(10)]
        public bool burnCondition;

        [ProtoMember(11)]
        public bool killable;

        [ProtoMember(12)]
        public int unitType;

        [ProtoMember(13)]
        public int foodAmount;

        [ProtoMember(14)]
        public int expAmount;

        [ProtoMember(15)]
        public int expToGive;

        [ProtoMember(16)]
        public float angle;

        [ProtoMember(17)]
        public float speed;

        [ProtoMember(18)]
        public float life;

        [ProtoMember(19)]
        public float damage;

        [ProtoMember(20)]
        public float nextAttack;

        [ProtoMember(21)]
        public float offsetMovementTime;

        [ProtoMember(22)]
        public PVector3 position;

        /// <summary>
        /// Rotation is stored as three floats in a PVector3, not as a quaternion.
        /// </summary>
        [ProtoMember(23)]
        public PVector3 rotation;

        [ProtoMember(24)]
        public int playerId;

        /// <summary>
        /// The group's index in its player's group list, or -1 when not found; unitGroupType below
        /// holds the group type as an int, or -1 when the unit has no group.
        /// </summary>
        [ProtoMember(25)]
        public int unitGroupId;

        [ProtoMember(26)]
        public int unitGroupType;




        public PUnit() { }



        /// <summary>
        /// The last two parameters come type first, then index, while the fields are declared id
        /// (tag 25) before type (tag 26); swapping the arguments would store each value in the
        /// other field.
        /// </summary>
        public PUnit(
                        bool _frozen,
                        bool _aggressive,
                        bool _retreating,
                        bool _neutral,
                        bool _offsetMovement,
                        bool _movingToTarget,
                        bool _offsetIdle,
                        bool _invulnerable,
                        bool _burnCondition,
                        bool _killable,
                        int _unitType,
                        int _foodAmount,
                        int _expAmount,
                        int _expToGive,
                        float _angle,
                        float _speed,
                        float _life,
                        float _damage,
                        float _nextAttack,
                        float _offsetMovementTime,
                        PVector3 _position,
                        PVector3 _rotation,
                        int _playerId,
            int grouptype,
            int groupindex
                    )
        {
            frozen = _frozen;
            agressive = _aggressive;
            retreating = _retreating;
            neutral = _neutral;
            offsetMovement = _offsetMovement;
            movingToTarget = _movingToTarget;
            offsetIdle = _offsetIdle;
            invulnerable = _invulnerable;
            burnCondition = _burnCondition;
            killable = _killable;
            unitType = _unitType;
            foodAmount = _foodAmount;
            expAmount = _expAmount;
            expToGive = _expToGive;
            angle = _angle;
            speed = _speed;
            life = _life;
            damage = _damage;
            nextAttack = _nextAttack;
            offsetMovementTime = _offsetMovementTime;
            position = _position;
            rotation = _rotation;
            playerId = _playerId;

            // -1 marks a missing group or index; it is logged as an error but still stored, so
            // construction never fails on it.
            if (grouptype == -1)
            {
                Debug.LogError("grouptype == -1");
            }
            if (groupindex == -1)
            {
                Debug.LogError("groupindex == -1");
            }

            unitGroupType = grouptype;
            unitGroupId = groupindex;
        }


        /// <summary>
        /// Reads the live unit's state, casts the unit and group types to int, and finds the
        /// group's position among its player's groups before building the record.
        /// </summary>
        public static implicit operator PUnit(Unit u)
        {
            int unitType = (int)u.UnitType;

            // Stays -1 when the unit has no group, which the constructor then logs.
            int groupType = -1;

            if (u.Group != null)
            {
                groupType = (int)u.Group.UnitGroupType;
            }

            // Looks the player up by u.Player; IndexOf gives -1 when the group is not in that
            // player's list.
            int groupIndex = GameData.players[u.Player].GetUnitGroupsInReference().IndexOf(u.Group);
            
            return new PUnit(
                        u.Frozen,
                        u.agressive,
                        u.retreating,
                        u.neutral,
                        u.offsetMovement,
                        u.movingToTarget,
                        u.offsetIdle,
                        u.Invulnerable,
                        u.BurnCondition,
                        u.killable,
                        unitType,
                        u.FoodAmount,
                        u.ExpAmount,
                        u.ExpToGive,
                        u.Angle,
                        u.Speed,
                        u.Life,
                        u.Damage,
                        u.NextAttack,
                        u.offsetMovementTime,
                        u.Position,
                        u.Rotation,
                        u.Player,
                        groupType,
                        groupIndex
                    );
        }

        
        public void DebugLogContents()
        {
            Debug.Log(
                "** PUnit **" + "\n" +
                " goId = " + gameObjectId + "\n" +
                " frozen = " + frozen + "\n" +
                " aggressive = " + agressive + "\n" +
                " retreating = " + retreating + "\n" +
                " neutral = " + neutral + "\n" +
                " offsetMovement = " + offsetMovement + "\n" +
                " movingToTarget = " + movingToTarget + "\n" +
                " offsetIdle = " + offsetIdle + "\n" +
                " invulnerable = " + invulnerable + "\n" +
                " burnCondition = " + burnCondition + "\n" +
                " killable = " + killable + "\n" +
                " unitType = " + unitType + "\n" +
                " foodAmount = " + foodAmount + "\n" +
                " expAmount = " + expAmount + "\n" +
                " expToGive = " + expToGive + "\n" +
                " angle = " + angle + "\n" +
                " speed = " + speed + "\n" +
                " life = " + life + "\n" +
                " damage = " + damage + "\n" +
                " nextAttack = " + nextAttack + "\n" +
                " offsetMovementTime = " + offsetMovementTime + "\n" +
                " rotation = " + rotation + "\n" +
                " playerId = " + playerId + "\n" +
                "** END"
            );
        }
    }

}
