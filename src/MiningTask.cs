/*
 * Sends a unit to a walkable spot beside a MineWall and mines the wall for five seconds. Start
 * probes eight spots around the wall and routes a MoveTask to the nearest walkable one, ending at
 * once if none is walkable. Run follows that MoveTask until the unit is within 0.8 of its size of
 * the spot. The first arrival drops the MoveTask, switches the wall to the crack material and
 * starts the five-second timer. Each later Run turns the unit, plays the mine animation and lowers
 * the cutoff until the wall is removed. End destroys the mining particle and restores the wall's
 * normal material.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiningTask : UnitTask
    {
        public Vector3 Target = Vector3.zero;
        public Vector3 finalTarget = Vector3.zero;
        MoveTask subTask;
        float nextPathFinding;

        MineWall wall;
        bool removeWallBlock;

        /// <summary>
        /// The Time.time at which the wall is removed; set on arrival to five seconds ahead.
        /// </summary>
        float miningEndTime;

        GameObject particle, destroyParticle;
        Vector3 Position;

        MeshRenderer wallRenderer;
        /// <summary>
        /// Grows by deltaTime/5, so it reaches 1 after about five seconds, in step with
        /// miningEndTime.
        /// </summary>
        float crackAmount;

        public MiningTask(Unit unit, Vector3 position, MineWall wall) : base(unit)
        {
            this.wall = wall;
        }

        public override void Start()
        {
            started = true;
            crackAmount = 0;

            Vector3[] points = new Vector3[8];

            // Half the wall's footprint plus a 1.5 margin. A WallSize of 1 gives 10/2 + 1.5 = 6.5.
            float range = wall.network.WallSize * 10 / 2 + 1.5f;

            // Eight probes around the wall: four along the axes at range, and four diagonals at
            // (range, range), which lie range*√2 out.
            for(int i=0;i<8;i++)
            {
                Vector3 offset = Vector3.zero;

                switch (i)
                {
                    case 0:
                        offset = new Vector3(range, 0, 0);
                        break;
                    case 1:
                        offset = new Vector3(range, 0, range);
                        break;
                    case 2:
                        offset = new Vector3(0, 0, range);
                        break;
                    case 3:
                        offset = new Vector3(-range, 0, range);
                        break;
                    case 4:
                        offset = new Vector3(-range, 0, 0);
                        break;
                    case 5:
                        offset = new Vector3(-range, 0, -range);
                        break;
                    case 6:
                        offset = new Vector3(0, 0, -range);
                        break;
                    case 7:
                        offset = new Vector3(range, 0, -range);
                        break;
                }
                points[i] = wall.position + offset;
            }

            List<Vector3> walkables = new List<Vector3>();
            foreach(Vector3 p in points)
            {
                // Each probe is snapped to its A* node. Only walkable nodes count, and their
                // landPosition becomes the candidate.
                int nodeIndex = AStarMapGenerator.GetNodeByVector(p);
                AStarNode n = AStarMapGenerator.Nodes[nodeIndex];
                if(n.walkable)
                {
                    walkables.Add(n.landPosition);
                }
            }
            float currentDistance = Mathf.Infinity;
            Vector3 bestPos = Vector3.zero;
            // Keeps the candidate closest to the unit in straight-line distance; on a tie the
            // earlier probe wins.
            for(int i=0;i<walkables.Count;i++)
            {
                float d = Vector3.Distance(unit.Position, walkables[i]);
                if(d<currentDistance)
                {
                    currentDistance = d;
                    bestPos = walkables[i];
                }
            }
            // A bestPos still at zero means no candidate was walkable, so mining ends without
            // moving.
            if(bestPos==Vector3.zero)
            {
                End();
                return;
            }

            finalTarget = bestPos;
            subTask = new MoveTask(unit, finalTarget);
            subTask.Target = finalTarget;
            Debug.Log("Moving task created");
        }

        public override void Run()
        {
            if (!started)
                Start();

            if (subTask != null)
                subTask.Run();

            // 0.8 of the unit's size is the arrival tolerance. While subTask exists this is the
            // first arrival; after that, every Run mines.
            if (Vector3.Distance(finalTarget, unit.Position) <= unit.UnitSize * 0.8f)
            {
                if (subTask != null)
                {
                    crackAmount = 0;
                    if (wallRenderer == null)
                    {
                        // A wall with no block objects leaves the task waiting here, and each Run
                        // retries.
                        if (wall.walls.Count == 0)
                            return;
                        wallRenderer = wall.walls[0].GetComponent<MeshRenderer>();
                        wallRenderer.material = wall.network.highlightMaterial;
                    }
                    // Both the shared crack material and the renderer's material start at cutoff
                    // 1, and the fade counts down from there.
                    wall.network.crackMaterial.SetFloat("_Cutoff", 1);
                    wallRenderer.material = wall.network.crackMaterial;
                    wallRenderer.material.SetFloat("_Cutoff", 1);
                    subTask.End();
                    Debug.Log("Moving task ended");

                    subTask = null;

                    removeWallBlock = false;

                    // Five seconds, matching the crackAmount rate of deltaTime/5.
                    miningEndTime = Time.time + 5;

                    GameObject part = wall.network.miningParticle;
                    if (part != null)
                    {
                        // The particle's rotation comes from the offset from the wall to the unit.
                        Vector3 pos = unit.Position - wall.position;
                        pos.y = unit.Position.y;
                        Quaternion desiredRotation = Quaternion.LookRotation(pos);

                        particle = GameObject.Instantiate(part, wall.position, desiredRotation);
                    }
                    else
                        Debug.LogError("Particle effect is missing");
                }
                else
                {
                    Rotate(wall.position);
                    unit.animationHandler.PlayAnimation(AnimationTypes.Mine, AnimationStates.Once, false);
                    crackAmount += Time.deltaTime / 5;
                    
                    if (wallRenderer == null)
                    {
                        if (wall.walls.Count == 0)
                            return;
                        wallRenderer = wall.walls[0].GetComponent<MeshRenderer>();
                        wallRenderer.material = wall.network.highlightMaterial;
                    }
                    // The cutoff runs from 1 down to 0. Halfway through, crackAmount is 0.5, which
                    // gives a cutoff of 0.5.
                    wallRenderer.material.SetFloat("_Cutoff", Mathf.Clamp01(1 - crackAmount));

                    // Spawned once, 1.5 seconds before removal; the null check on destroyParticle
                    // keeps it to one.
                    if (miningEndTime - 1.5f <= Time.time )
                    {
                        if (destroyParticle == null)
                            destroyParticle = GameObject.Instantiate(wall.network.wallRemovedParticle, wall.position, wall.network.wallRemovedParticle.transform.rotation);
                    }

                    if (miningEndTime <= Time.time)
                    {
                        removeWallBlock = true;
                    }

                    // Removal hides the mining particle and removes the wall, then End destroys
                    // the particle and restores the material.
                    if (removeWallBlock)
                    {
                        // particle is null when miningParticle was missing.
                        if (particle != null)
                            particle.SetActive(false);
                        wall.Remove();
                        removeWallBlock = true;
                        End();
                    }
                }
            }
        }

        public override void End()
        {
            Debug.Log("Mining END");
            if (particle != null)
                GameObject.Destroy(particle);
            if (wallRenderer != null)
                wallRenderer.material = wall.network.normalMaterial;
            ended = true;
        }

        /// <summary>
        /// The same capped turn as the other tasks: at most MaxAngleSpeed degrees toward the wall
        /// per call.
        /// </summary>
        private void Rotate(Vector3 rotateTo)
        {
            float offsetZ = rotateTo.z - unit.Body.position.z;
            float rotY = Mathf.Atan2(rotateTo.x - unit.Body.position.x, offsetZ) * Mathf.Rad2Deg;
            float angle = rotY - unit.Angle;

            angle = ExtensionMethods.CorrectRotation(angle);
            if (angle > unit.MaxAngleSpeed) angle = unit.MaxAngleSpeed;
            if (angle < -unit.MaxAngleSpeed) angle = -unit.MaxAngleSpeed;
            unit.Angle += angle;
            unit.Body.eulerAngles = new Vector3(unit.Rotation.x, unit.Angle, 0);
        }
    }
