/*
 * Drives a strategy-style camera in two stages. FixedUpdate reads input and the ground below and
 * writes targets: position, newYpos, angleToBeX, angleToBeY and fovToBe. LateUpdate eases the
 * transform and the Camera's field of view toward those targets, refreshes the health, name and
 * construction bars, then pulls the camera back inside CameraBoundaries. Update runs any return
 * animation started by InitiateReturn and copies speeds from Options. SetPosition, SetRotation,
 * MoveCameraToTarget and ResetPosition let other code write the same targets, while the static
 * Instance, follow, DirCam and camPosition are shared with other classes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraMovement : MonoBehaviour
{
    /// <summary>
    /// Static, so it is one flag for every instance; while it is set, FixedUpdate re-places
    /// position on camPosition each step.
    /// </summary>
    public static bool follow = false;

    /// <summary>
    /// When set, FixedUpdate skips rotation, zoom and panning and LateUpdate skips easing the
    /// transform, but the bars and boundary clamping still run.
    /// </summary>
    public static bool DirCam = false;

    protected float time;
    protected float timeT;
    protected float angleY;
    protected float angleToBeY;
    protected float lastAngleY;
    protected float angleX;
    protected float angleToBeX;
    protected float lastAngleX;
    protected float possibleAngle;
    /// <summary>
    /// Target field of view, eased toward by LateUpdate; every speed is multiplied by fovToBe /
    /// fovStart, so zooming in slows rotation and panning.
    /// </summary>
    protected float fovToBe = 50;
    protected float fovStart;
    protected bool cameraRotating;
    protected float uiMouse;
    protected Transform body;
    /// <summary>
    /// Target position; LateUpdate replaces its y with newYpos and lerps the transform toward it.
    /// </summary>
    protected Vector3 position;
    [HideInInspector]
    public float fovDefaultBackup = 50f;
    protected Transform followed;
    protected Vector3 cameraRotation = Vector3.zero;
    public bool disableCameraMovement;

    public float rotationSpeed = 10f;
    public float vectorSpeed = 1.2f;
    public float zoomSpeed = 8f;
    public float fovMax = 70f;
    public float fovMin = 20f;
    public float rotationMin = 20f;
    public float rotationMax = 57f;
    private float speed = 1.0f;

    public bool cameraReturn = false;

    private Vector3 startPos;
    private Vector3 targetPos;
    private Quaternion startRot;
    private Quaternion targetRot;
    private float startTime;
    private float disLength;
    private List<Building> buildings = new List<Building>();

    public GameObject target;
    public static CameraMovement Instance;
    
    Vector3 lastPos;
    CameraBoundaries cameraBoundaries;
    
    
    bool onHigherGround = false;
    float higherGroundElevation = 0f;
    [HideInInspector]
    public float lowerGroundElevation = 0f;
    /// <summary>
    /// Blended camera height, lerped each step toward lowerGroundElevation plus the rise of any
    /// HighGroundElevation below the camera.
    /// </summary>
    float newYpos;

    Ray ray;
    RaycastHit hit;

    /// <summary>
    /// True while RotateAround orbits a pivot; panning is suppressed and LateUpdate snaps instead
    /// of easing.
    /// </summary>
    bool rotatingAround = false;
    Vector3 rotatingAroundPosition = Vector3.zero;
    float angleAround = 0f;
    float rotatingAroundDistance = 0f;
    void Awake()
    {
        Instance = this;
        angleX = transform.eulerAngles.x;
        angleToBeX = angleX;
        angleY = transform.eulerAngles.y;
        angleToBeY = angleY;
        body = transform;
        position = body.position;
        cameraRotation = body.eulerAngles;
        fovToBe = GetComponent<Camera>().fieldOfView;
        fovStart = fovToBe;
        fovDefaultBackup = fovToBe;
        // LateUpdate calls IsPositionAllowed on this whenever movement is enabled, so a
        // CameraBoundaries component must be on the same object.
        cameraBoundaries = GetComponent<CameraBoundaries>();
    }

    void Start()
    {
        lastPos = transform.position;
        lowerGroundElevation = transform.position.y;
        newYpos = lowerGroundElevation;
    }

    /// <summary>
    /// Re-syncs the targets and the boundary fallback with the transform's current pose, so easing
    /// does not pull the camera back to stale values.
    /// </summary>
    public void ResetPosition()
    {
        angleX = transform.eulerAngles.x;
        angleToBeX = angleX;
        angleY = transform.eulerAngles.y;
        angleToBeY = angleY;
        position = body.position;
        lastPos = transform.position;
        lowerGroundElevation = transform.position.y;
        newYpos = lowerGroundElevation;
    }

    /// <summary>
    /// Moves the target and the transform together, so LateUpdate has nothing to ease; passing true
    /// restarts the height blend at lowerGroundElevation, which the boundary code avoids by passing
    /// false.
    /// </summary>
    public void SetPosition(Vector3 pos, bool setLowerGroundElevation = true)
    {
        if (setLowerGroundElevation)
        {
            newYpos = lowerGroundElevation;
        }
        position = pos;
        body.position = pos;

    }

    /// <summary>
    /// Writes current and target angles alike, so the angle lerp in LateUpdate leaves the new
    /// rotation in place.
    /// </summary>
    public void SetRotation(Quaternion rot)
    {
        angleToBeX = rot.eulerAngles.x;
        angleX = angleToBeX;
        angleToBeY = rot.eulerAngles.y;
        angleY = angleToBeY;
        body.rotation = rot;

    }
    void Update()
    {
        // The return animation runs before the disable check, so it still plays while movement is
        // disabled.
        if (cameraReturn)
        {
            ReturnCamera();
        }
        if (disableCameraMovement) return;
        // Requires Options.instance; speeds set in the Inspector are overwritten every frame.
        rotationSpeed = Options.instance.rotationSpeed;
        vectorSpeed = Options.instance.cameraSpeed;

        
    }
    void FixedUpdate()
    {
        // BackToBase and the ground sampling run even while movement is disabled.
        BackToBase();

        ray = new Ray(transform.position, Vector3.down);
        Debug.DrawRay(transform.position, Vector3.down, Color.red);
        // Casts straight down against only the Elevation layer. A hit carrying HighGroundElevation
        // raises the height target by its rise, a hit without it leaves newYpos unchanged, and no
        // hit eases back to base height.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Elevation")))
        {
            if (hit.transform.gameObject.GetComponent<HighGroundElevation>() != null)
            {
                onHigherGround = true;
                higherGroundElevation = hit.transform.gameObject.GetComponent<HighGroundElevation>().highGroundElevationRise;
                newYpos = Mathf.Lerp(newYpos, lowerGroundElevation + higherGroundElevation, Time.fixedDeltaTime * 2.0f);
            }
            
        }
        else
        {
            newYpos = Mathf.Lerp(newYpos, lowerGroundElevation, Time.fixedDeltaTime * 2.0f);
            onHigherGround = false;

        }

        if (disableCameraMovement) return;


        if (follow)
        {
            Vector3 camOrigin = camPosition;

            Vector3 planeCamOrigin = camOrigin;
            planeCamOrigin.y = position.y;

            Vector3 rayDir = transform.forward;

            // Same placement as MoveCameraToTarget, applied to camPosition every step.
            Vector3 offsetToPlanePos = (position.y - camOrigin.y) / rayDir.y * rayDir;
            float offsetToPlanePosLength = Vector3.Distance(planeCamOrigin + offsetToPlanePos, planeCamOrigin);

            rayDir.y = 0;

            if (position != camOrigin)
            {
                position = planeCamOrigin - rayDir * offsetToPlanePosLength;
            }
        }

        if (!DirCam)
        {
            if (!Controls.mouseMiddleDown)
            {

                // Equals rotationSpeed * fovToBe / fovStart; with rotationSpeed 10, fovToBe 25 and
                // fovStart 50, each step turns 5 degrees.
                float speedB = rotationSpeed - (rotationSpeed - (rotationSpeed * (fovToBe / fovStart)));

                if (Controls.rotateLeft)
                {
                    // Offset from the current angleY, not the target, so holding the key keeps the
                    // target one step ahead of the eased angle.
                    angleToBeY = angleY - speedB;
                }
                else if (Controls.rotateRight)
                {
                    angleToBeY = angleY + speedB;
                }
                cameraRotating = false;

                //zoom through wheel
                if (Controls.mouseWheel != 0)
                {
                    // Zoom is ignored while the inventory is open or no manager exists; the wheel
                    // value is then left unconsumed.
                    if (InventoryUIManager.Instance != null && !InventoryUIManager.Instance.inventoryObject.activeSelf)
                    {
                        if (Controls.mouseWheel > 0)
                        {
                            // Steps by zoomSpeed, then clamps; with fovToBe 25, zoomSpeed 8 and
                            // fovMin 20, the result 17 is clamped to 20.
                            if (fovToBe > fovMin)
                            {
                                fovToBe -= zoomSpeed;
                            }
                            if (fovToBe < fovMin)
                            {
                                fovToBe = fovMin;
                            }
                        }
                        else
                        {
                            if (fovToBe < fovMax)
                            {
                                fovToBe += zoomSpeed;
                            }
                            if (fovToBe > fovMax)
                            {
                                fovToBe = fovMax;
                            }
                        }
                        Controls.mouseWheel = 0;
                    }
                }
            }
            else if (Controls.mouseMiddleDown)
            {
                // First frame of a drag: stores the angles and mouse height the drag is measured
                // from.
                if (!cameraRotating)
                {
                    cameraRotating = true;
                    lastAngleX = angleX;
                    lastAngleY = angleY;
                    uiMouse = Controls.UIMouse.y;
                    possibleAngle = lastAngleX;
                }
                // The drag turns 3 slower than rotationSpeed, or at rotationSpeed if that would be
                // negative, then is scaled by the zoom ratio.
                float speedB = rotationSpeed - 3;
                speedB = speedB < 0 ? rotationSpeed : speedB;
                float speedMiddle = speedB - (speedB - (speedB * (fovToBe / fovStart)));
                float addAngle = (Controls.UIMouse.y - uiMouse) * speedMiddle;

                //in middle mouse drag we rotate on both axis X / Y
                possibleAngle -= addAngle;
                uiMouse = Controls.UIMouse.y;

                // Pitch accumulates from the vertical mouse change and is held within
                // rotationMin..rotationMax degrees.
                if (possibleAngle > rotationMax)
                {
                    possibleAngle = rotationMax;
                }
                else if (possibleAngle < rotationMin)
                {
                    possibleAngle = rotationMin;
                }

                angleToBeX = possibleAngle;
                // Yaw is absolute from the drag start: the horizontal distance from
                // UIMouseMiddleStart times the speed, subtracted from the stored start angle.
                angleToBeY = lastAngleY - (Controls.UIMouseMiddleStart.x - Controls.UIMouse.x) * speedMiddle;
            }

            // The heading starts at the target yaw and adds ±45 for forward diagonals, ±135 for
            // back diagonals, ±90 sideways or 180 backward; keyboard flags win over edge-scroll
            // flags.
            if (Controls.movement && !rotatingAround)
            {
                float clockAngle = angleToBeY;

                if (Controls.up && Controls.left)
                {
                    clockAngle -= 45;
                }
                else if (Controls.up && Controls.right)
                {
                    clockAngle = clockAngle + 45;
                }
                else if (Controls.down && Controls.right)
                {
                    clockAngle = clockAngle + 135;
                }
                else if (Controls.down && Controls.left)
                {
                    clockAngle -= 135;
                }
                else if (Controls.right)
                {
                    clockAngle += 90;
                }
                else if (Controls.left)
                {
                    clockAngle -= 90;
                }
                else if (Controls.down)
                {
                    clockAngle = clockAngle + 180;
                }
                else if (Controls.up)
                {
                    clockAngle = angleToBeY;
                }

                else if (Controls.mouseScrollUp && Controls.mouseScrollLeft)
                {
                    clockAngle -= 45;
                }
                else if (Controls.mouseScrollUp && Controls.mouseScrollRight)
                {
                    clockAngle = clockAngle + 45;
                }
                else if (Controls.mouseScrollDown && Controls.mouseScrollRight)
                {
                    clockAngle = clockAngle + 135;
                }
                else if (Controls.mouseScrollDown && Controls.mouseScrollLeft)
                {
                    clockAngle -= 135;
                }
                else if (Controls.mouseScrollRight)
                {
                    clockAngle += 90;
                }
                else if (Controls.mouseScrollLeft)
                {
                    clockAngle -= 90;
                }
                else if (Controls.mouseScrollDown)
                {
                    clockAngle = clockAngle + 180;
                }
                else if (Controls.mouseScrollUp)
                {
                    clockAngle = angleToBeY;
                }

                // Sin gives x and cos gives z, so heading 0 moves along +z; for example, yaw 0
                // with right held gives clockAngle 90, so xx equals the speed and zz is about 0.
                float headingRad = clockAngle * Mathf.Deg2Rad;

                float speedBvector = vectorSpeed - (vectorSpeed - (vectorSpeed * (fovToBe / fovStart)));

                float xx = speedBvector * Mathf.Sin(headingRad);
                float zz = speedBvector * Mathf.Cos(headingRad);

                if (!Controls.mouseLeftDown)
                {
                    position = position + new Vector3(xx, 0, zz);
                }
            }
        }


    }
    /// <summary>
    /// While N or M is held, orbits around the floor point straight ahead, found by a forward ray
    /// against only the Floor layer within 500 units. Atan2(dx, dz) matches the sin/cos placement
    /// below, and yaw and orbit angle shift by the same amount, so the view keeps facing the pivot.
    /// Releasing both keys ends the orbit.
    /// </summary>
    void RotateAround()
    {
        if (Input.GetKey(KeyCode.N) || Input.GetKey(KeyCode.M))
        {
            RaycastHit firstHit;

            if (!rotatingAround)
            {
                if (Physics.Raycast(transform.position, transform.forward, out firstHit, 500f, 1 << LayerMask.NameToLayer("Floor")))
                {
                    rotatingAroundPosition = firstHit.point;
                    rotatingAround = true;
                    angleAround = Mathf.Atan2(transform.position.x - rotatingAroundPosition.x, transform.position.z - rotatingAroundPosition.z) * Mathf.Rad2Deg;
                    rotatingAroundPosition.y = transform.position.y;
                    rotatingAroundDistance = Vector3.Distance(transform.position, rotatingAroundPosition);
                }
            }

            if (rotatingAround)
            {
                if (Input.GetKey(KeyCode.N))
                {
                    angleToBeY += rotationSpeed;
                    angleAround += rotationSpeed;
                }
                else
                {
                    angleToBeY -= rotationSpeed;
                    angleAround -= rotationSpeed;
                }

                float orbitRad = angleAround * Mathf.Deg2Rad;
                float xx = rotatingAroundDistance * Mathf.Sin(orbitRad);
                float zz = rotatingAroundDistance * Mathf.Cos(orbitRad);

                position = rotatingAroundPosition + new Vector3(xx, 0, zz);
            }
            

        }
        else
            rotatingAround = false;


    }
    void LateUpdate()
    {
        // With movement disabled, the view eases back to fovDefaultBackup and the bars refresh,
        // but the boundary check is skipped.
        if (disableCameraMovement)
        {
            GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, this.fovDefaultBackup, Time.fixedDeltaTime * 5);
            if (HealthBars.Instance != null)
            {
                HealthBars.Instance.UpdateHealthBars();
            }
            if (ItemNames.Instance != null)
            {
                ItemNames.Instance.UpdateItemNames();
            }
            if (ConstructionBars.Instance != null)
            {
                ConstructionBars.Instance.UpdateHealthBars();
            }
            return;
        }


        if (!DirCam)
        {
            // While orbiting, position and angles snap to their targets; only the field of view is
            // eased.
            if (rotatingAround)
            {
                GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, this.fovToBe, Time.fixedDeltaTime * 5);
                body.position = new Vector3(position.x, newYpos, position.z);
                angleX = angleToBeX;
                angleY = angleToBeY;
                body.eulerAngles = new Vector3(angleX, angleY, cameraRotation.y);
            }
            else
            {
                position = new Vector3(position.x, newYpos, position.z);
                // Easing rates per frame are fixedDeltaTime times 20 for position, 12 for the
                // rotation slerp, 10 for the angles and 5 for the field of view.
                body.position = Vector3.Lerp(body.position, position, Time.fixedDeltaTime * 20);

                GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, this.fovToBe, Time.fixedDeltaTime * 5);

                angleX = Mathf.Lerp(angleX, angleToBeX, Time.fixedDeltaTime * 10);

                angleY = Mathf.Lerp(angleY, angleToBeY, Time.fixedDeltaTime * 10);
                body.rotation = Quaternion.Slerp(body.rotation, Quaternion.Euler(new Vector3(angleX, angleY, cameraRotation.y)), Time.fixedDeltaTime * 12);
            }

        }


        if (HealthBars.Instance != null)
        {
            HealthBars.Instance.UpdateHealthBars();
        }
        if (ItemNames.Instance != null)
        {
            ItemNames.Instance.UpdateItemNames();
        }
        if (ConstructionBars.Instance != null)
        {
            ConstructionBars.Instance.UpdateHealthBars();
        }

        // Keeps the last allowed position. Otherwise it tries undoing only x, then only z, then
        // falls back to the whole last position. lastPos changes only on an allowed position.
        if (cameraBoundaries.IsPositionAllowed(transform.position))
        {
            lastPos = transform.position;
            return;
        }
        Vector3 optionalPos = transform.position;
        optionalPos.x = lastPos.x;
        if (cameraBoundaries.IsPositionAllowed(optionalPos))
        {
            // Passing false keeps the blended height; the target moves too, so the next lerp does
            // not drift back out.
            SetPosition(optionalPos, false);
            return;
        }
        optionalPos = transform.position;
        optionalPos.z = lastPos.z;
        if (cameraBoundaries.IsPositionAllowed(optionalPos))
        {
            SetPosition(optionalPos, false);
            return;
        }
        SetPosition(lastPos, false);
    }
    /// <summary>
    /// Shared world point that follow mode tracks, taken from the first selected unit.
    /// </summary>
    static public Vector3 camPosition = Vector3.zero;

    /// <summary>
    /// The F key starts following the first selected unit, and the target tracks whichever unit is
    /// first in the selection. Any movement key, or the mouse within the outermost pixel or two of
    /// a screen edge, ends follow mode.
    /// </summary>
    void Follow()
    {
        if (Controls.fkey)
        {
            if (UnitSelection.selectedUnits.Count > 0)
            {
                followed = UnitSelection.selectedUnits[0].transform;
                follow = true;
            }
            if (followed != null)
            {
                camPosition = followed.position;
            }
        }
        if (follow)
        {
            if (UnitSelection.selectedUnits.Count > 0)
            {
                followed = UnitSelection.selectedUnits[0].transform;
            }
            if (followed != null)
            {
                camPosition = followed.position;
            }
        }
        if (Controls.down && follow || Controls.up && follow || Controls.left && follow || Controls.right && follow || Input.mousePosition.x > (Screen.width - 2) || Input.mousePosition.x < 1 || Input.mousePosition.y > (Screen.height - 2) || Input.mousePosition.y < 1)
        {
            if (follow)
            {
                follow = false;
            }
        }
    }
    /// <summary>
    /// The attack-move key with a selection starts following the first unit and zooms fully in.
    /// </summary>
    void tFollow()
    {
        if (Controls.attackMoveKey)
        {
            if (UnitSelection.selectedUnits.Count > 0)
            {
                follow = true;
                followed = UnitSelection.selectedUnits[0].transform;
                if (followed != null)
                {
                    camPosition = followed.position;
                }
                fovToBe = fovMin;
            }
        }
    }
    /// <summary>
    /// On Backspace release outside cutscenes, centres on player 0's first Hive building, if there
    /// is one.
    /// </summary>
    void BackToBase()
    {
        if (Input.GetKeyUp(KeyCode.Backspace) && !GameData.CutSceneIsPlaying())
        {
            buildings = GameData.players[0].GetBuildings(BuildingTypes.Hive);
            if (buildings != null && buildings.Count > 0)
            {
                MoveCameraToTarget(buildings[0].transform);
            }
        }
    }

    public void MoveCameraToTarget(Transform target)
    {
        MoveCameraToTarget(target.position);
    }

    /// <summary>
    /// Keeps the camera's height and pitch and backs position off so the forward ray hits Target.
    /// The ray length down to Target's height is height / |forward.y|; times the unnormalised
    /// horizontal forward, it gives the horizontal back-off. Example: height 10 at pitch 45° gives
    /// a length of about 14.14 and a back-off of 10.
    /// </summary>
    public void MoveCameraToTarget(Vector3 Target)
    {
        Vector3 planeCamOrigin = Target;
        planeCamOrigin.y = position.y;

        Vector3 rayDir = transform.forward;

        float height = position.y - Target.y;
        Vector3 offsetOnRay = rayDir * (height / Mathf.Abs(rayDir.y));
        float offsetToPlanePosLength = offsetOnRay.magnitude;

        rayDir.y = 0;

        position = planeCamOrigin - rayDir * offsetToPlanePosLength;
    }

    /// <summary>
    /// The factor grows with elapsed seconds and each frame interpolates from the current pose, so
    /// at 0.5 s a step covers half the remaining gap. The animation stops once the factor reaches
    /// 0.9, about 0.9 s after InitiateReturn.
    /// </summary>
    public void ReturnCamera()
    {
        float distCovered = (Time.time - startTime) * speed;
        SetPosition(Vector3.Lerp(position, targetPos, distCovered));
        SetRotation(Quaternion.Slerp(body.rotation, targetRot, distCovered));
        if (distCovered >= 0.9)
        {
            cameraReturn = false;
        }
    }

    /// <summary>
    /// Records the target pose and start time, then sets cameraReturn, which Update checks every
    /// frame.
    /// </summary>
    public void InitiateReturn(Vector3 pos, Quaternion rot)
    {
        startTime = Time.time;
        targetPos = pos;
        targetRot = rot;
        startPos = position;
        startRot = body.rotation;
        disLength = Vector3.Distance(startPos, targetPos);
        cameraReturn = true;

    }

    private void DirectorCamera()
    {
        if (Input.GetKeyUp(KeyCode.B))
        {
            DirCam = !DirCam;
        }
    }
}
