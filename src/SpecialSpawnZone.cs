/*
 * Drives a fleeing collectible: each physics step it sums steering contributions into one
 * velocity, normalises it, blends it with last step's velocity and moves at a fixed speed.
 * WanderArriving periodically picks a random point far from all players and steers toward it.
 * CollisionAvoidance pushes away from nearby players and switches wandering off when one is very
 * close. WallAvoidance deflects off walls, using raycast hits gathered at the end of the previous
 * step. Start must run first, because it fills the player, base and transform lists that every
 * other step reads, and the object destroys itself once the inherited occupied flag is false.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpecialSpawnZone : SpawnZone
{
    /// <summary>
    /// Candidate destination scored by how far it lies from the players; a higher pointValue means
    /// a better place to flee to.
    /// </summary>
    private class WanderPoint
    {
        public Transform snitchTransform;
        public Vector2 point;
        public int pointValue;

        public WanderPoint(Vector2 _point)
        {
            point = _point;
        }

        public WanderPoint(Vector2 _point, int _value, Transform _transform)
        {
            point = _point;
            pointValue = _value;
            snitchTransform = _transform;
        }

        /// <summary>
        /// Sums straight-line distances from the point to every transform and truncates the sum to
        /// int. For example, distances 2.0 and 3.5 give 5.5, stored as 5.
        /// </summary>
        public void CalculateValue(List<Transform> transforms, Vector2 snitchPos)
        {
            float _value = 0;

            foreach (var transform in transforms)
            {
                //calculate distance between this point and the player
                float distance = Vector2.Distance(point, transform.position);

                //add distance to _value
                _value += distance;
            }

            pointValue = (int)_value;

            
        }

        /// <summary>
        /// Projects playerPoint onto the segment from snitchPos toward point and clamps the result
        /// to that segment's two ends.
        /// </summary>
        Vector2 ClosestPointOnLine(Vector2 playerPoint, Vector2 snitchPos)
        {
            Vector2 PS0 = playerPoint - snitchPos;

            Vector2 S0P1 = (point - snitchPos).normalized;

            float maxMag = Vector2.Distance(snitchPos, point);

            float scalarProjection = Vector2.Dot(PS0, S0P1);
                       
            if (scalarProjection <= 0)
                return snitchPos;

            if (scalarProjection >= maxMag)
                return point;
                          
            Vector2 vectorProjection = S0P1 * scalarProjection;

            Vector2 closestPoint = snitchPos + vectorProjection;

            return closestPoint;            
        }

    }



    /// <summary>
    /// Start overwrites any serialized value with fixed bounds: x from -9.65 to 9.65, y from -5.3
    /// to 2.95.
    /// </summary>
    [SerializeField] Rect stageRect;
    Rect smallStageRect;
    Vector3[] stageMidPoints;
    List<PentagrabPlayer> players = new List<PentagrabPlayer>();
    List<RitualBase> ritualBases = new List<RitualBase>();
    public List<Transform> playerTransforms = new List<Transform>();
    List<Transform> baseTransforms = new List<Transform>();


    float speed = 12;
    Vector3 velocity;

    bool wander = true;
    Vector3 previousPos = new Vector3();

    TrailRenderer trailRenderer;


    List<RaycastHit2D> raycastHits = new List<RaycastHit2D>();

    private void Start()
    {
        trailRenderer = GetComponent<TrailRenderer>();
        trailRenderer.sortingLayerName = "Player";
        trailRenderer.sortingOrder = 3;



        stageRect = new Rect(-9.65f, -5.3f , 19.3f, 8.25f);
        // Scales every field by 0.85 about the world origin, not about the stage centre. This
        // gives x from -8.2025 to 8.2025 and y from -4.505 to 2.5075.
        smallStageRect = new Rect(stageRect.x * 0.85f, stageRect.y * 0.85f, stageRect.width * 0.85f, stageRect.height * 0.85f);

        // Midpoints of the top, left, bottom and right edges of the stage, in that order.
        stageMidPoints = new Vector3[4]
        {
            new Vector3(stageRect.center.x, stageRect.yMax,0),
            new Vector3(stageRect.xMin, stageRect.center.y, 0),
            new Vector3(stageRect.center.x, stageRect.yMin, 0),
            new Vector3(stageRect.xMax, stageRect.center.y, 0)
        };


        players = FindObjectsOfType<PentagrabPlayer>().ToList();

        // Sorting both lists by player number lets index i pair each player with their own base.
        players.Sort((a, b) => { return (a.PlayerID.Number.CompareTo(b.PlayerID.Number)); });

        ritualBases = FindObjectsOfType<RitualBase>().ToList();

        ritualBases.Sort((a, b) => { return (a.PlayerID.Number.CompareTo(b.PlayerID.Number)); });

        // Assumes there are at least as many ritual bases as players; a missing base throws here.
        for (int i = 0; i < players.Count; i++)
        {
            playerTransforms.Add(players[i].transform);
            baseTransforms.Add(ritualBases[i].transform);
        }

        EvbeNia.ItemUtils.InitialiseSpecificItem(this, EvbeNia.ItemState.Stationary, EvbeNia.ItemType.Snitch);
    }

    /// <summary>
    /// Speed and the avoidance values below are in world units; newPointTime is the number of
    /// seconds between picks of a new wander point.
    /// </summary>
    float avoidanceForce = 18;
    Vector2 avoidanceVel = Vector2.zero;

    public List<PentagrabPlayer> closestPlayers = new List<PentagrabPlayer>();
    public List<RitualBase> closestBases = new List<RitualBase>();

    float newPointTime = 1;
    float radius = 0.85f;

    private void FixedUpdate()
    {
        if (!occupied)
        {
            Destroy(this.gameObject);
        }

        if (startWander)
        {
            WanderArriving();
        }



        CollisionAvoidance();

        WallAvoidance();


        // Every contribution is added into velocity first, so only the combined direction survives
        // this normalisation.
        velocity.Normalize();

        // Moves only 10% of the way from last step's direction toward the new one, which smooths
        // out sharp turns.
        velocity = Vector3.Lerp(previousVel, velocity, 0.1f);

        // Time.deltaTime inside FixedUpdate is the fixed step, so the object covers speed (12)
        // units per second.
        transform.Translate(velocity * speed * Time.deltaTime);


        Vector2 origin = new Vector2(transform.position.x, transform.position.y);

        Vector2 destination = (Vector2)(((transform.position - previousPos).normalized) + transform.position);
        // destination2 is used only for the debug line.
        Vector2 destination2 = (Vector2)(((transform.position - previousPos).normalized * 2) + transform.position);
        Debug.DrawLine(origin, destination2, Color.cyan);

        // Casts a ray one unit long from the current position along the heading; the hits are kept
        // for WallAvoidance on the next FixedUpdate.
        raycastHits = Physics2D.RaycastAll(origin, destination - origin, 1).ToList();

        previousPos = transform.position;
        previousVel = velocity;

        if (!occupied)
        {
            Destroy(this);
        }
    }

    void CollisionAvoidance()
    {
        avoidanceVel = Vector2.zero;
        Vector2 vel = new Vector2();

        // closestPlayers is the same list object as players, so this sort reorders players itself;
        // the same holds for closestBases and ritualBases.
        closestPlayers = players;
        closestPlayers.Sort((a, b) => {
            float a2 = Vector2.Distance(a.transform.position, transform.position);
            float b2 = Vector2.Distance(b.transform.position, transform.position);

            return (a2.CompareTo(b2));
        });

        closestBases = ritualBases;
        ritualBases.Sort((a, b) => {
            float a2 = Vector2.Distance(a.transform.position, transform.position);
            float b2 = Vector2.Distance(b.transform.position, transform.position);

            return (a2.CompareTo(b2));
        });


        //get players that are closest to snitch
        
        for (int i = 0; i < closestPlayers.Count; i++)
        {
            // Measures from the centre of the first BoxCollider2D on the player, not from its
            // transform.
            Vector2 playerPos = closestPlayers[i].GetComponents<BoxCollider2D>()[0].bounds.center;
            //each player has x amount of avoidance, closest player has more than the farest player
            float distance = Vector2.Distance(transform.position, playerPos);

            avoidanceVel = Vector2.zero;

            // Only players within 3.5 units push. At a distance under 1.5, wandering stops so that
            // pure fleeing takes over. Only the nearest player, checked first, turns wandering back
            // on, so a farther player cannot undo the stop.
            if (distance < 3.5f)
            {

                if (distance < 1.5f)
                {
                    startWander = false;
                }
                else if (i == 0)
                    startWander = true;


                // The push points from the player toward where the object is heading (position
                // plus velocity), not simply toward its current position.
                vel = new Vector2(transform.position.x + velocity.x - playerPos.x, transform.position.y + velocity.y - playerPos.y);

                vel.Normalize();

                // Weights depend on proximity rank. For example, if the nearest player is 2 units
                // away, a unit push times 9 is added; the fourth nearest adds only times 1. Ranks
                // beyond 3 keep the unit length.
                switch (i)
                {
                    case 0:
                        vel *= 9;
                        break;

                    case 1:
                        vel *= 6;
                        break;

                    case 2:
                        vel *= 3;
                        break;

                    case 3:
                        vel *= 1;
                        break;
                }
                velocity += (Vector3)vel;

            }
            else if (i == 0)
            {
                startWander = true;
            }
           
        }
    }

    /// <summary>
    /// Read-only access to the current steering velocity.
    /// </summary>
    public Vector3 Velocity
    {
        get
        {
            return velocity;
        }
    }

    bool startWander = false;
    Vector3 wanderPoint;
    float createPointTime = 0;
    void WanderArriving()
    {
        // Starts a new search at most once every newPointTime (1) second; between searches it
        // keeps heading to the last point chosen.
        if (Time.time >= createPointTime + newPointTime)
        {
            createPointTime = Time.time;
            StartCoroutine(WanderPointAlgorithm());
        }

        // Steers toward the point at half speed (6) with a time target of 1, which leaves velocity
        // unscaled.
        Arriving(wanderPoint, speed * 0.5f, 1);
    }

    /// <summary>
    /// Samples 10 random points in the shrunken stage and keeps the one with the largest summed
    /// distance to the players. The coroutine runs every sample before its only yield, so the
    /// result is ready the same frame.
    /// </summary>
    IEnumerator WanderPointAlgorithm()
    {
        WanderPoint _wanderPoint = new WanderPoint(Vector3.zero, 0, transform);
        // The starting candidate has value 0 at the origin, so if no sample scores above 0 the
        // object heads to (0,0).
        WanderPoint previousPoint = _wanderPoint;
                

        int contigencyCounter = 0;

        while (contigencyCounter < 10)
        {
            //create random point
            float randX = Random.Range(smallStageRect.xMin, smallStageRect.xMax);
            float randY = Random.Range(smallStageRect.yMin, smallStageRect.yMax);



            //calculate value of point
            _wanderPoint = new WanderPoint(new Vector3(randX, randY, 0));
            _wanderPoint.CalculateValue(playerTransforms, transform.position);

            //if greater than previous point
            if (_wanderPoint.pointValue > previousPoint.pointValue)
            {
                wanderPoint = _wanderPoint.point;
                previousPoint = _wanderPoint;
            }
            

            contigencyCounter++;
        }

        wanderPoint = previousPoint.point;

        yield return null;
    }

    /// <summary>
    /// Adds the offset to the target onto velocity. It leaves velocity unclamped if the total
    /// magnitude is below radius (0.85); otherwise it divides by timeTarget and caps the magnitude
    /// at _speed.
    /// </summary>
    void Arriving(Vector3 target, float _speed, float timeTarget)
    {       
        Vector3 desired = target - transform.position;
                   
        velocity += desired;

        //if close to target, don't move
        if (velocity.magnitude < radius)
        {
            return;
        }


        velocity /= timeTarget;

        if (velocity.magnitude > _speed)
        {
            velocity.Normalize();
            velocity *= _speed;
        }
    }
    Vector3 previousVel = Vector3.zero;

    /// <summary>
    /// Reacts only to the first hit on the Wall or SnitchWall layer. Velocity becomes a unit vector
    /// plus twice the surface normal. For example, moving right (1,0) into a wall with normal
    /// (-1,0) gives (-1,0), a full reversal.
    /// </summary>
    void WallAvoidance()
    {
        foreach (var hit in raycastHits)
        {
            if (hit.collider != null)
            {
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") || hit.collider.gameObject.layer == LayerMask.NameToLayer("SnitchWall"))
                {
                    velocity.Normalize();
                    velocity += (Vector3)hit.normal * 2;
                    break;
                }
            }
            else
                continue;

        }
    }
}
