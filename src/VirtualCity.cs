/*
 * Builds an endless road grid as a 3x3 window of pooled areas around a moving center. Each area
 * has roads on some sides, a central intersection, cars, money and land pieces between the roads.
 * InitializeCity builds all nine areas at once. Afterwards, FixedUpdate watches a one-cell trigger
 * and, once the player leaves it and is 1.5 BlockSize from the center, ContinueGenerate slides the
 * window. That recycles the areas that fell out and builds the new ones over several fixed
 * updates. Road sides are copied from already generated neighbours, so shared edges agree, and the
 * world is shifted back when the center drifts far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MaterialUI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VirtualCity : MonoBehaviour
{
    /// <summary>
    /// Serializable so the parameterless event can be wired in the inspector; raised when a build
    /// completes.
    /// </summary>
    [Serializable]
    public class GenerationEvent : UnityEngine.Events.UnityEvent
    {

    }

    public GameObject Money;
    /// <summary>
    /// Cells are 2*BlockSize apart. Road pieces sit BlockSize/2 from a cell center, and land
    /// quadrants are BlockSize wide.
    /// </summary>
    public float BlockSize = 100f;
    [Range(0f, 1f)]
    public float MoneyOnRoad = 0.2f;
    [Range(0f, 1f)] 
    public float MoneyOnIntersection = 0.8f;
    /// <summary>
    /// Sideways distance of each car from its road's center line.
    /// </summary>
    public float LaneOffset = 0.5f;
    public float CarSpeed = 20f;
    public List<GameObject> CarModels;

    public List<GameObject> Lands1;
    public List<GameObject> Lands2;
    public List<GameObject> Lands3;
    public List<GameObject> Roads;
    public GameObject RoadIntersection;

    public GenerationEvent OnGenerated;

    /// <summary>
    /// One land piece covering the quadrants between two consecutive roads, counted clockwise.
    /// Offset is in units of BlockSize from the area center.
    /// </summary>
    private struct Land
    {
        /// <summary>
        /// Quadrant centers, with index k lying between road side k and side k+1. Index 0 is
        /// north-west between Left and Up, 1 is north-east, 2 is south-east and 3 is south-west.
        /// </summary>
        private static readonly Vector3[] blockOffset = new Vector3[]
        {
            new Vector3(-0.5f, 0f, 0.5f), 
            new Vector3(0.5f, 0f, 0.5f),
            new Vector3(0.5f, 0f, -0.5f),
            new Vector3(-0.5f, 0f, -0.5f),
        };

        public Vector3 Offset;
        public Quaternion Rotation;

        /// <summary>
        /// Number of quadrants covered: 1 to 3 when there are two or more roads, and 4 when start
        /// equals end. It selects Lands1, Lands2 or Lands3 in GenerateArea.
        /// </summary>
        public int BlockUsed;

        public Land(int start, int end)
        {
            // Counts quadrants clockwise from road start to road end, wrapping past side 3.
            // Example: start 3, end 1 gives 1 - 3 + 4 = 2.
            if (start < end)
            {
                BlockUsed = end - start;
            }
            else
            {
                BlockUsed = end - start + 4;
            }

            switch (BlockUsed)
            {
                case 1:
                    Offset = blockOffset[start];
                    break;
                // Takes the midpoint of the two quadrants. Example: roads on Up and Down give
                // Land(1, 3), averaging quadrants 1 and 2 to (0.5, 0, 0), the east half.
                case 2:
                    Offset = (blockOffset[start] + blockOffset[end == 0 ? 3 : end - 1]) / 2f;
                    break;
                // Takes the middle one of three quadrants. Example: roads on Left and Up give
                // Land(1, 0), placed on quadrant 2.
                case 3:
                default:
                    Offset = blockOffset[start == 3 ? 0 : start + 1];
                    break;
            }

            // Turned 90 degrees about Y for each step of the starting road's side index.
            Rotation = Quaternion.Euler(0f, 90f * start, 0f);
        }

        public override string ToString()
        {
            return string.Format("Land -- Position:{0} Block:{1}", Offset, BlockUsed);
        }
    }

    /// <summary>
    /// One grid cell. It holds which of its four sides carry a road, the land pieces between them,
    /// links to adjacent cells and, once built, its container object.
    /// </summary>
    private class Area
    {
        /// <summary>
        /// Side indices run clockwise, with Up as +z. Opposite sides differ by 2, so Left pairs
        /// with Right and Up with Down.
        /// </summary>
        public const int Left = 0;
        public const int Up = 1;
        public const int Right = 2;
        public const int Down = 3;

        public static readonly Vector3[] RoadOffset = new Vector3[]
        {
            Vector3.left, Vector3.forward, Vector3.right, Vector3.back
        };

        public bool[] HasRoad = new bool[4];
        public List<Land> Lands = new List<Land>();

        public Vector3 Center;
        public Area[] Neighbours = new Area[4];
        public GameObject AreaObject;

        /// <summary>
        /// Shared scratch list of sides still free to receive a road; cleared at the start of every
        /// GenerateRoads call.
        /// </summary>
        private static readonly List<int> roadsCandidates = new List<int>();

        /// <summary>
        /// Set by both Generate overloads. Neighbours read it in GenerateRoads to see which shared
        /// edges are already decided.
        /// </summary>
        private bool generated;

        /// <summary>
        /// Registers New and Recycle with ObjectPool&lt;Area&gt;. The static constructor of
        /// VirtualCity calls it before any instance fetches an area.
        /// </summary>
        public static void SetupPool()
        {
            ObjectPool<Area>.Initializer = New;
            ObjectPool<Area>.Finalizer = Recycle;
        }

        private static Area New()
        {
            return new Area();
        }

        /// <summary>
        /// Returns every field to the state of a new Area, so a reused area carries no roads,
        /// lands, links or object over.
        /// </summary>
        private static void Recycle(Area area)
        {
            Array.Clear(area.HasRoad, 0, 4);
            area.Lands.Clear();
            Array.Clear(area.Neighbours, 0, 4);
            area.AreaObject = null;
            area.Center = Vector3.zero;
            area.generated = false;
        }

        /// <summary>
        /// With ignoreNeighbours set, all four sides are road candidates whatever the neighbours
        /// hold.
        /// </summary>
        public void Generate(bool ignoreNeighbours = false)
        {
            if (generated)
            {
                return;
            }
            generated = true;

            GenerateRoads(ignoreNeighbours);
            GenerateLands();
        }

        /// <summary>
        /// Sets the sides directly and skips the generated check, so it also replaces the lands of
        /// an area that was already generated.
        /// </summary>
        public void Generate(bool left, bool up, bool right, bool down)
        {
            generated = true;

            HasRoad[Left] = left;
            HasRoad[Up] = up;
            HasRoad[Right] = right;
            HasRoad[Down] = down;

            GenerateLands();
        }

        /// <summary>
        /// Walks the sides clockwise, adding a land between each pair of consecutive roads plus a
        /// closing land from the last road round to the first. Example: roads on Left and Up give
        /// Land(0, 1) then Land(1, 0). At least one side must have a road.
        /// </summary>
        internal void GenerateLands()
        {
            this.Lands.Clear();

            int start = 0, end = 0;
            for (end = 0; end < 4; end++)
            {
                if (HasRoad[end])
                {
                    start = end;
                    break;
                }
            }

            // After the first loop, start and end both hold the first side with a road.
            for (int i = end + 1; i < 4; i++)
            {
                if (HasRoad[i])
                {
                    this.Lands.Add(new Land(end, i));
                    end = i;
                }
            }

            this.Lands.Add(new Land(end, start));
        }

        /// <summary>
        /// A side facing a generated neighbour copies that neighbour's opposite edge and is fixed.
        /// Every other side becomes a candidate and keeps its current value unless picked, which is
        /// false in a pooled area.
        /// </summary>
        private void GenerateRoads(bool ignoreNeighbours)
        {
            roadsCandidates.Clear();

            int roadCount = 0;
            for (int i = 0; i < 4; i++)
            {
                if (ignoreNeighbours || Neighbours[i] == null || !Neighbours[i].generated)
                {
                    roadsCandidates.Add(i);
                }
                else
                {
                    int j = i > 1 ? i - 2 : i + 2; // find "my" road in "his" hasRoad
                    HasRoad[i] = Neighbours[i].HasRoad[j];
                    if (HasRoad[i])
                    {
                        roadCount++;
                    }
                }
            }

            // Integer Random.Range excludes its upper bound, so the target is 2, 3 or 4. Copied
            // roads count toward it. Example: copied roads on Up and Down with target 3 add one
            // road on Left or Right.
            int targetRoadCount = UnityEngine.Random.Range(2, 5);
            while (roadCount < targetRoadCount && roadsCandidates.Count > 0)
            {
                int i = UnityEngine.Random.Range(0, roadsCandidates.Count);
                int side = roadsCandidates[i];
                roadsCandidates.RemoveAt(i);

                HasRoad[side] = true;
                roadCount ++;
            }
        }
    }

    /// <summary>
    /// The 3x3 window, indexed row*3 + column. Row 0 lies toward +z and column 0 toward -x, and
    /// index 4 is the middle cell around center.
    /// </summary>
    private Area[] areas = new Area[9];

    /// <summary>
    /// Container of the area GenerateArea is building, set back to null when the build finishes.
    /// StopGeneration despawns it if a build was cut short.
    /// </summary>
    private GameObject unfinishedArea;

    public Vector3 Center => center;

    /// <summary>
    /// Local position of the middle cell's center. It moves by whole cells in ContinueGenerate and
    /// returns to zero when the world is shifted.
    /// </summary>
    private Vector3 center = Vector3.zero;

    private BoxCollider centerBlockTrigger;

    /// <summary>
    /// Starts true, so FixedUpdate does nothing until the player has been reported leaving the
    /// trigger.
    /// </summary>
    private bool isPlayerInsideCenterBlock = true;

    static VirtualCity()
    {
        Area.SetupPool();
    }

    public void Awake()
    {
        // The trigger covers exactly one cell, 2*BlockSize square and 200*BlockSize tall; its
        // Enter and Exit events drive isPlayerInsideCenterBlock.
        centerBlockTrigger = gameObject.AddComponent<BoxCollider>();
        centerBlockTrigger.isTrigger = true;
        centerBlockTrigger.size = new Vector3(1, 100, 1)*BlockSize*2f;
    }

    public void Start()
    {
        // Preallocates a TrashMan pool for every prefab the city spawns. The intersection pool
        // holds nine, one per cell of the window.
        CarModels.ForEach(go => TrashMan.manageRecycleBin(new TrashManRecycleBin()
        {
            prefab = go,
            instancesToPreallocate = 2,
            cullExcessPrefabs = false
        }));
        
        Lands1.ForEach(go => TrashMan.manageRecycleBin(new TrashManRecycleBin()
        {
            prefab = go,
            instancesToPreallocate = 4,
            cullExcessPrefabs = false
        }));
        
        Lands2.ForEach(go => TrashMan.manageRecycleBin(new TrashManRecycleBin()
        {
            prefab = go,
            instancesToPreallocate = 4,
            cullExcessPrefabs = false
        }));
        
        Lands3.ForEach(go => TrashMan.manageRecycleBin(new TrashManRecycleBin()
        {
            prefab = go,
            instancesToPreallocate = 4,
            cullExcessPrefabs = false
        }));
        
        Roads.ForEach(go => TrashMan.manageRecycleBin(new TrashManRecycleBin()
        {
            prefab = go,
            instancesToPreallocate = 20,
            cullExcessPrefabs = false
        }));

        TrashMan.manageRecycleBin(new TrashManRecycleBin()
        {
            prefab = RoadIntersection,
            instancesToPreallocate = 9,
            cullExcessPrefabs = false
        });
    }

    /// <summary>
    /// Given player's position, find out which block is it in.
    /// </summary>
    /// <param name="offset">The offset from virtual city origin.</param>
    /// <returns>The block index.</returns>
    private int GetAreaBlock(Vector4 offset)
    {
        // Maps an offset to a grid index in areas of BlockSize*2, each axis clamped to one cell
        // either way; offset.x = 1.6*BlockSize is 0.8 of an area and gives floor(0.8 + 1.5) = 2 for
        // the column. Positive z gives a lower row, so z = +2*BlockSize lands in row 0.
        Vector4 vec = offset/(BlockSize*2f);

        return Mathf.FloorToInt(Mathf.Clamp(vec.x, -1f, 1f) + 0.5f + 1f) +
                    Mathf.FloorToInt(Mathf.Clamp(-vec.z, -1f, 1f) + 0.5f + 1f)*3;
    }

    /// <summary>
    /// Given a block index, get the offset of the block from the virtual city origin.
    /// </summary>
    /// <param name="block">The block index.</param>
    /// <returns>The block offset.</returns>
    private Vector3 GetAreaOffset(int block)
    {
        // Column block%3 - 1 gives x, and row block/3 - 1 with its sign flipped gives z, both in
        // steps of 2*BlockSize. Example: block 5 gives (2*BlockSize, 0, 0), and block 0 gives
        // (-2*BlockSize, 0, 2*BlockSize).
        return new Vector3(block%3 - 1, 0f, -(block/3 - 1))*BlockSize*2f;
    }

    /// <summary>
    /// Determines whether block 1 is adjacent to block 2.
    /// </summary>
    /// <param name="block1">The block index 1.</param>
    /// <param name="block2">The block index 2.</param>
    /// <returns></returns>
    private bool IsAreaAdjacent(int block1, int block2)
    {
        if (block1 == block2)
        {
            return true;
        }

        Vector3 offset = GetAreaOffset(block1) - GetAreaOffset(block2);
        // Offsets are whole multiples of 2*BlockSize, so halving them and comparing with BlockSize
        // accepts a gap of at most one cell per axis; diagonal cells count as adjacent. Example:
        // blocks 3 and 5 are two columns apart, so they are not adjacent.
        return Mathf.Abs(offset.x / 2f) <= BlockSize && Mathf.Abs(offset.z / 2f) <= BlockSize;
    }

    public Vector3 GetAreaCenter(int blockIndex)
    {
        return center + GetAreaOffset(blockIndex);
    }

    /// <summary>
    /// Finds the side of from that links to to and reports whether that side has a road. Indices
    /// outside 0 to 8, equal indices and cells that are not side by side all give false.
    /// </summary>
    public bool HasRoad(int from, int to)
    {
        if (from < 0 || from >= 9 || to < 0 || to >= 9)
        {
            return false;
        }

        var fromArea = areas[from];
        var toArea = areas[to];

        for (int i = 0; i < 4; i++)
        {
            if (fromArea.Neighbours[i] == toArea)
            {
                return fromArea.HasRoad[i];
            }
        }

        return false;
    }

    public void InitializeCity()
    {
        // generate first block
        Area centerArea = ObjectPool<Area>.Get();
        centerArea.Center = center;
        // The middle cell is fixed to a north-south road and marked generated before GenerateAreas
        // runs. The Generate(true) there then does nothing, and its neighbours copy its Up and
        // Down edges.
        centerArea.Generate(false, true, false, true);
        areas[4] = centerArea;

        GenerateAreas();

        for (int i = 0; i < 9; ++i)
        {
            // Each GenerateArea iterator is run to its end with its yields ignored, so all nine
            // areas are built in this one frame.
            IEnumerator generator = GenerateArea(i);
            while (generator.MoveNext())
            {
            }
        }

        centerBlockTrigger.center = center;
        centerBlockTrigger.size = new Vector3(1, 100, 1) * BlockSize*2f;

        OnGenerated.Invoke();
    }

    public void ClearCity()
    {
        // Stops any spread-out build first so no half-built container is left. The center itself
        // is not reset.
        StopGeneration();
        for (int i = 0; i < 9; i++)
        {
            Area area = areas[i];
            if (area != null)
            {
                if (area.AreaObject)
                {
                    DespawnArea(area.AreaObject);
                }
                ObjectPool<Area>.Release(area);
                areas[i] = null;
            }
        }
    }

    private void GenerateAreas()
    {
        // create empty areas
        for (int i = 0; i < 9; i++)
        {
            // Only empty slots get a new area. Its center uses the same layout GetAreaOffset
            // computes.
            if (areas[i] == null)
            {
                Area area = ObjectPool<Area>.Get();
                area.Center = center + new Vector3(i % 3 - 1, 0, -(i / 3 - 1)) * BlockSize * 2;
                areas[i] = area;
            }
        }

        // associate neighbours
        for (int i = 0; i < 9; i++)
        {
            // Links are rebuilt for every slot, including kept areas that moved to new indices.
            // Outer sides of edge cells stay null.
            Area area = areas[i]; // current block

            if (i % 3 > 0)
            {
                int neighbourLeft = i - 1;
                area.Neighbours[Area.Left] = areas[neighbourLeft];
            }
            if (i % 3 < 2)
            {
                int neighbourRight = i + 1;
                area.Neighbours[Area.Right] = areas[neighbourRight];
            }

            if (i / 3 > 0)
            {
                int neighbourUp = i - 3;
                area.Neighbours[Area.Up] = areas[neighbourUp];
            }
            if (i / 3 < 2)
            {
                int neighbourDown = i + 3;
                area.Neighbours[Area.Down] = areas[neighbourDown];
            }
        }

        // If the middle cell was already generated, this call does nothing. Edge cells come next
        // and copy their edge with the middle cell: areas[1] takes HasRoad[Down] from
        // areas[4].HasRoad[Up]. Corners go last, so each finds both of its edge neighbours decided
        // and copies both shared edges.
        areas[4].Generate(true);

        // generate roads and lands for each area
        areas[1].Generate(false);     
        areas[7].Generate(false);
        areas[3].Generate(false);
        areas[5].Generate(false);
        areas[0].Generate(false);
        areas[2].Generate(false);
        areas[6].Generate(false);
        areas[8].Generate(false);
    }

    /// <summary>
    /// centerIndex is the window cell the player has moved into, and it becomes the new index 4.
    /// </summary>
    private void ContinueGenerate(int centerIndex)
    {
        Vector3 offset = GetAreaOffset(centerIndex);

        // recycle far away blocks, reassign the remained blocks
        Area[] newAreas = new Area[9];
        for (int i = 0; i < 9; ++i)
        {
            Area area = areas[i];
            // Cells more than one step from the new middle leave the window. Their objects are
            // despawned, and the areas are unlinked and returned to the pool.
            if (!IsAreaAdjacent(centerIndex, i))
            {
                if (area.AreaObject)
                {
                    // recycle cars
                    DespawnArea(area.AreaObject);
                    area.AreaObject = null;
                }
                // unlink from neighbours
                for (int j = 0; j < 4; j++)
                {
                    // Clearing the link on the neighbour's side as well keeps kept areas from
                    // pointing at a pooled area.
                    int oppositeSide = j > 1 ? j - 2 : j + 2;
                    if (area.Neighbours[j] != null)
                    {
                        area.Neighbours[j].Neighbours[oppositeSide] = null;
                        area.Neighbours[j] = null;
                    }
                }

                ObjectPool<Area>.Release(area);
                areas[i] = null;
            }
            else
            {
                // offset index
                int newIndex = i - centerIndex + 4;
                // Adding 4 - centerIndex moves the new middle to index 4. Example: for centerIndex
                // 5, kept index 1 becomes 0, 4 becomes 3 and 8 becomes 7. Only adjacent cells
                // reach this line, so no index wraps into another row.
                newAreas[newIndex] = area;
            }
        }

        // Once |x| + |z| of center reaches 5000, everything moves by difference = -center -
        // offset, which puts the new middle cell's center at the local origin. Example: center
        // (4800, 0, 400) and offset (200, 0, 0) give difference (-5000, 0, -400).
        if (Mathf.Abs(center.x) + Mathf.Abs(center.z) >= 5000)
        {
            Vector3 difference = -center - offset;

            for (int i = 0; i < 9; i++)
            {
                // This loops over the old array, where released cells are already null, so only
                // kept areas move.
                Area area = areas[i];
                if (area != null)
                {
                    area.Center += difference;
                    if (area.AreaObject != null)
                    {
                        area.AreaObject.transform.position += difference;
                    }
                }
            }

            // For player
            List<GameObject> roots = ListPool<GameObject>.Get(200);
            SceneManager.GetActiveScene().GetRootGameObjects(roots);
            for (var i = 0; i < roots.Count; i++)
            {
                var rootGameObject = roots[i];
                // Root objects tagged Origin are left in place; every other root moves by
                // difference.
                if (rootGameObject.CompareTag("Origin")) continue;
                rootGameObject.transform.position += difference;

                // handle particle specially because they belongs to the parent object who has no relative offset.
                List<ParticleSystem> particles = ListPool<ParticleSystem>.Get(5);
                rootGameObject.GetComponentsInChildren(particles);
                for (int j = 0; j < particles.Count; j++)
                {
                    var particleSystem = particles[j];
                    var liveParticles = ArrayPool<ParticleSystem.Particle>.Get(200);
                    int count = particleSystem.GetParticles(liveParticles);
                    for (int k = 0; k < count; k++)
                    {
                        liveParticles[k].position += difference;
                    }

                    particleSystem.SetParticles(liveParticles, count);
                    ArrayPool<ParticleSystem.Particle>.Release(liveParticles);
                }
                ListPool<ParticleSystem>.Release(particles);
            }

            ListPool<GameObject>.Release(roots);
            // With offset set to -center, the addition below brings center to zero.
            offset = -center;
        }

        center += offset;
        centerBlockTrigger.center = center;
        // The new array must be in place before GenerateAreas fills its empty slots and relinks
        // it.
        areas = newAreas;

        GenerateAreas();
        // Stopping the previous run despawns its half-built container. That area's AreaObject is
        // still null, so the new run builds it again.
        StopGeneration();
        // The coroutine is started by name because StopCoroutine with a string stops only
        // coroutines started through the string overload.
        StartCoroutine("GenerateNewAreas");
    }

    /// <summary>
    /// Stops the spread-out generation and returns the area it had half built to the pools.
    /// </summary>
    private void StopGeneration()
    {
        StopCoroutine("GenerateNewAreas");
        if (unfinishedArea)
        {
            DespawnArea(unfinishedArea);
        }
    }

    /// <summary>
    /// Returns the area object's direct children to the pools, then destroys the container.
    /// </summary>
    private void DespawnArea(GameObject areaObject)
    {
        Transform trans = areaObject.transform;
        // Works down from the last child, so the remaining indices stay valid if despawning
        // detaches a child. Every piece GenerateArea spawns is a direct child of the container.
        for (int j = trans.childCount - 1; j >= 0; j--)
        {
            TrashMan.despawn(trans.GetChild(j).gameObject);
        }

        Destroy(areaObject);
    }

    private IEnumerator GenerateNewAreas()
    {
        // Builds each cell that has no object yet, one GenerateArea step per fixed update, so a
        // window shift spreads its spawning over many physics steps. OnGenerated fires only if the
        // run is not stopped first.
        var interval = new WaitForFixedUpdate();
        yield return interval;
        for (int i = 0; i < 9; ++i)
        {
            if (areas[i].AreaObject != null)
            {
                // already generated continue
                continue;
            }

            IEnumerator generator = GenerateArea(i);
            while (generator.MoveNext())
            {
                yield return interval;
            }

            yield return interval;
        }

        // after generation was completed, invoke event
        OnGenerated.Invoke();
    }

    private IEnumerator GenerateArea(int index)
    {
        Area area = areas[index];
        // AreaObject is set only when the generator finishes, so an area whose run was stopped
        // midway is built again from scratch; until then the object is unfinishedArea.
        var areaTrans = new GameObject("Area").transform;
        unfinishedArea = areaTrans.gameObject;
        // Pieces are parented to a new container placed at area.Center in this object's space. The
        // generator yields after each piece so callers can pace the build.
        areaTrans.SetParent(transform, false);
        areaTrans.localPosition = area.Center;

        #region Lanes
        // Example: with BlockSize 100, the Left road piece is centered at (-50, 0, 0), halfway to
        // the cell edge.
        float offset = BlockSize*0.5f;
        for (int i = 0; i < 4; i++)
        {
            if (area.HasRoad[i])
            {
                GenerateLanes(Area.RoadOffset[i]*offset, Quaternion.identity, areaTrans);
                if (UnityEngine.Random.value < MoneyOnRoad)
                {
                    var money = TrashMan.spawn(Money, default(Vector3), default(Quaternion), areaTrans).transform;
                    // Road money lies BlockSize times 0.5 to 1 from the cell center, which is 50
                    // to 100 units with BlockSize 100.
                    money.localPosition = Area.RoadOffset[i] * offset * 2f * UnityEngine.Random.Range(0.5f, 1f);
                }

                yield return null;
            }
        }

        #endregion

        // Road intersection
        Transform intersection = TrashMan.spawn(RoadIntersection, default(Vector3), default(Quaternion), areaTrans).transform;
        intersection.localPosition = Vector3.zero;
        yield return null;
        
        // Money
        if (index != 4 && UnityEngine.Random.value < MoneyOnIntersection)
        {
            var money = TrashMan.spawn(Money, default(Vector3), default(Quaternion), areaTrans).transform;
            money.localPosition = Vector3.zero;
            yield return null;
        }
        
        // lands
        for (int i = 0; i < area.Lands.Count; i++)
        {
            Land land = area.Lands[i];

            GameObject prefab;
            // A land covering all four quadrants, which happens when there is only one road, also
            // draws from Lands3.
            switch (land.BlockUsed)
            {
                case 1:
                    prefab = Lands1[UnityEngine.Random.Range(0, Lands1.Count)];
                    break;
                case 2:
                    prefab = Lands2[UnityEngine.Random.Range(0, Lands2.Count)];
                    break;
                case 3:
                default:
                    prefab = Lands3[UnityEngine.Random.Range(0, Lands3.Count)];
                    break;
            }

            Transform landTransform = TrashMan.spawn(prefab, default(Vector3), default(Quaternion), areaTrans).transform;
            // Offsets of ±0.5 times BlockSize put a one-quadrant land at its quadrant's center,
            // for example (-50, 0, 50) for quadrant 0 with BlockSize 100.
            landTransform.localPosition = land.Offset*BlockSize;
            landTransform.localRotation = land.Rotation;
            yield return null;
        }

        // record area game object for future destruction
        area.AreaObject = areaTrans.gameObject;
        unfinishedArea = null;
    }

    private Transform GenerateLanes(Vector3 center, Quaternion rotation, Transform block)
    {
        // Spawns one random road piece at the given local point and one car driving on it.
        Transform trans = TrashMan.spawn(Roads[UnityEngine.Random.Range(0, Roads.Count)]).transform;
        trans.SetParent(block, false);
        trans.localPosition = center + new Vector3(0, 0.05f);
        // LookAt turns the piece to face the container's origin, so it lines up with its side.
        trans.LookAt(block);

        // Crossing with down gives the horizontal direction at right angles to the road. For the
        // Left road at (-50, 0, 0) this is +z, so the car runs LaneOffset to the +z side.
        Vector3 offset = Vector3.Cross(center, Vector3.down).normalized 
            * LaneOffset;

        // The car starts between 0.36 and 1.44 times center out along its road, faces the
        // intersection and gets a velocity of CarSpeed toward it.
        GenerateCar(center*1.8f* UnityEngine.Random.Range(0.2f, 0.8f) + offset,
            Quaternion.LookRotation(-center), -center.normalized * CarSpeed, block);
        return trans;
    }

    private void GenerateCar(Vector3 position, Quaternion rotation, Vector3 velocity, Transform block)
    {
        GameObject car = TrashMan.spawn(CarModels[UnityEngine.Random.Range(0, CarModels.Count)]);
        car.transform.SetParent(block, false);
        // Lifted one unit above the road surface.
        car.transform.localPosition = position + Vector3.up * 1f;
        car.transform.localRotation = rotation;

        var constanceSpeed = car.GetAddComponent<ConstanceSpeed>();
        constanceSpeed.velocity = velocity;
        // Enabled again here because TrafficLight disables this component, and a pooled car comes
        // back with it still disabled.
        constanceSpeed.enabled = true;
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            isPlayerInsideCenterBlock = true;
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            isPlayerInsideCenterBlock = false;
        }
    }

    public void FixedUpdate()
    {
        if (!isPlayerInsideCenterBlock)
        {
            GameObject player = MainGame.Instance.Player;
            // Measured in this object's local space so it compares directly with center.
            Vector3 offset = transform.InverseTransformPoint(player.transform.position) - center;
            if (offset.magnitude >= BlockSize * 1.5f)
            {
                // Example with BlockSize 100: offset (120, 0, 120) has length about 170, at least
                // 150. It maps to column 2, row 0, index 2, the north-east corner, so the window
                // moves diagonally.
                int block = GetAreaBlock(offset);
                ContinueGenerate(block);

                // The trigger has just moved, so the flag is read from its bounds right away
                // rather than left to later trigger events.
                isPlayerInsideCenterBlock = centerBlockTrigger.bounds.Contains(player.transform.position);
            }
        }
    }
}
