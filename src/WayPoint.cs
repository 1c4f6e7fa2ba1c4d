/*
 * Builds an undirected graph from waypoint links and finds routes through it by breadth-first
 * search, treating waypoints that hold active objects as barriers. PathManager, a singleton,
 * indexes its active child waypoints in Awake into an adjacency matrix and a cached barrier map.
 * WayPoint.AttachGameObject and DetachGameObject mark that map stale, and FindPath rebuilds it
 * lazily before searching. A search sets WayPoint.Visited flags, records parent links, backtracks
 * them into a PathCollection and clears the flags again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Ordered route from start to destination, plus the first occupied waypoint the route crosses, if
/// any.
/// </summary>
public class PathCollection {
    private WayPoint[] _wayPoints;
    private WayPoint   _firstBarrier;

    public PathCollection(WayPoint[] wayPoints) {
        this._wayPoints = wayPoints;
        this._firstBarrier = null;
    }

    public PathCollection(List<WayPoint> wayPoints, WayPoint firstBarrier) {
        this._wayPoints = wayPoints.ToArray();
        this._firstBarrier = firstBarrier;
    }

    /// <summary>
    /// Out-of-range indexes, negative ones included, give null rather than an exception.
    /// </summary>
    public WayPoint GetWayPoint(int index) {
        if (index > -1 && index < _wayPoints.Length) {
            return _wayPoints[index];
        }
        return null;
    }

    public int GetLength() {
        return _wayPoints.Length;
    }

    /// <summary>
    /// True only when a barrier waypoint exists and at least one of its objects is non-null and
    /// active, so a barrier whose objects were all destroyed or disabled no longer counts.
    /// </summary>
    public bool HasBarrier() {
        var res = (_firstBarrier != null) && (_firstBarrier.GetGameObjects().Count > 0);
        if (res) {
            if (_firstBarrier.GetGameObjects().Any(gameObject => (gameObject != null) && gameObject.active)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the barrier's first attached object even if it is inactive or destroyed; null when
    /// there is no barrier or it holds no objects.
    /// </summary>
    public GameObject GetBarrier() {
        return _firstBarrier != null 
            ? (_firstBarrier.GetGameObjects().Count > 0 ? _firstBarrier.GetGameObjects()[0] : null) 
            : null;
    }

    /// <summary>
    /// Matches by position, not by reference: returns the index of the first waypoint at the
    /// barrier's position, or -1; in [S, A, B, D] with barrier B this returns 2.
    /// </summary>
    public int GetPathLenghtToBarrier() {
        for (int i = 0; i < _wayPoints.Length; i++) {
            if (_wayPoints[i].transform.position == _firstBarrier.transform.position) {
                return i;
            }
        }
        return -1;
    }

    public WayPoint GetBarrierWP() {
        return _firstBarrier;
    }

    /// <summary>
    /// Copies the waypoints back to front, so [A, B, C] becomes [C, B, A]; the result carries no
    /// barrier.
    /// </summary>
    public PathCollection Reverse() {
        var wayPoints = new WayPoint[_wayPoints.Length];
        for (int i = 0; i < _wayPoints.Length; i++) {
            wayPoints[_wayPoints.Length - 1 - i] = _wayPoints[i];
        }        
        return new PathCollection(wayPoints);
    }

    public void DebugPrint() {
        Logger.Log("Print path:");
        for (int i = 0; i < _wayPoints.Length; i++) {
            Logger.Log(_wayPoints[i].ToString());
        }
    }    
    public void DrawPath() {
        PathCollection.DrawPath(this);
    }

    /// <summary>
    /// Draws a green line for 10 seconds between each pair of consecutive waypoints, so n points
    /// give n - 1 lines.
    /// </summary>
    public static void DrawPath(PathCollection path){        
        WayPoint wpLast = null;

        for (var i = 0; i < path.GetLength(); i++)
        {
            var wp = path.GetWayPoint(i);
            if (wpLast != null)
            {
                Logger.DrawLine(wpLast.gameObject.transform.position, wp.gameObject.transform.position, Color.green, 10f);
            }
            wpLast = wp;
        }
    }
}

/// <summary>
/// Owns the waypoint graph; only waypoints under this object that are active at Awake get an index,
/// and the links are built once from them.
/// </summary>
public class PathManager : MonoBehaviour {
    /// <summary>
    /// Records how the search reached a waypoint: current was found as a child of prev; the list of
    /// these is the tree the path is rebuilt from.
    /// </summary>
    private class Vertex {
        private WayPoint prev;
        private WayPoint current;

        public Vertex(WayPoint prev, WayPoint curr) {
            this.prev    = prev;
            this.current = curr;
        }

        public WayPoint GetPrevious() {
            return this.prev;
        }

        public WayPoint GetCurrent() {
            return this.current;
        }
    }

    private List<WayPoint>    _wayPoints = new List<WayPoint>();
    /// <summary>
    /// Symmetric n×n adjacency in _wayPoints index order: 1 where two waypoints are linked, 0
    /// elsewhere, the diagonal included.
    /// </summary>
    private float[,]          _linkMatrix;   
    private static PathManager instance;
    private Dictionary<WayPoint, int> _wpToInd;
    /// <summary>
    /// Index to whether the waypoint held an active object at the last refresh; _isUpdated tells
    /// whether this cache is still current.
    /// </summary>
    private Dictionary<int, bool> _indToBr;
    private bool _isUpdated;

    public PathManager()
        : base() {
    }

    /// <summary>
    /// Sets the singleton before building the matrix, so waypoints can reach it from then on.
    /// </summary>
    void Awake() {
        PathManager.instance = this;
        var waypoints = this.GetComponentsInChildren<WayPoint>(false);
        foreach (var waypoint in waypoints) {
            this._wayPoints.Add(waypoint);
        }
        this.InitLinkMatrix();
    }

    /// <summary>
    /// Checks occupancy live instead of through the cached barrier map, so attachments made since
    /// the last search are seen.
    /// </summary>
    public List<WayPoint> GetFreeWayPoints()
    {
        var wps = new List<WayPoint>(this._wayPoints.Count);
        foreach (var wp in this._wayPoints) {
            if (!HasObject(wp)) {
                wps.Add(wp);
            }
        }
        return wps;
    }

    public PathCollection FindPath(GameObject start, GameObject end) {
        return this.FindPath(start, end, true);
    }

    /// <summary>
    /// Each GameObject is resolved to the first waypoint listing it; if either is on no waypoint
    /// the result is null, not an empty path.
    /// </summary>
    public PathCollection FindPath(GameObject start, GameObject end, bool useBarriers) {
        var s = this.FindGameObjectWayPoint(start);
        var e = this.FindGameObjectWayPoint(end);
        if ((s != null) && (e != null)) {
            return this.FindPath(s, e, useBarriers);
        }
        return null;
    }

    public PathCollection FindPath(WayPoint start, GameObject end, bool useBarriers) {
        var e = this.FindGameObjectWayPoint(end);
        if (e != null) {
            return this.FindPath(start, e, useBarriers);
        }
        return null;
    }

    public PathCollection FindPath(GameObject start, WayPoint end, bool useBarriers) {
        var s = this.FindGameObjectWayPoint(start);
        if (s != null) {
            return this.FindPath(s, end, useBarriers);
        }
        return null;
    }    

    public PathCollection FindPath(WayPoint start, GameObject end) {
        return this.FindPath(start, end, true);
    }

    private static void RecursiveCreateLabels(WayPoint wp, int label){
        if (wp == null){
            return;
        }
        if (wp.label == -1){
            wp.label = label;
            if (wp.CanPass()){
                foreach (var item in wp._wayPoints) {
                    RecursiveCreateLabels(item, label + 1);
                }
            }
        }      
    }

    private void InitWayPoints() {
        foreach (var item in _wayPoints) {
            item.label = -1;
            item.Clean();
        }
    }

    #region public

    /// <summary>
    /// An unreachable destination, or a start equal to the destination, gives an empty
    /// PathCollection, because no vertex in the search tree ends at dest.
    /// </summary>
    public PathCollection FindPath(WayPoint start, WayPoint dest, bool useBarriers) {
        this.UpdateBarriersDic();
        var wayPoints = new List<WayPoint>(this._wayPoints.Count);
        var barrier = new List<WayPoint>(1);
        this.SearchBFS(start, dest, wayPoints, useBarriers, barrier);
        // With barriers in use, a search that met no barrier marks the map stale, so the next
        // FindPath recounts it before searching.
        this._isUpdated = (barrier.Count > 0) || !useBarriers;
        var path = new PathCollection(wayPoints, barrier.Count == 0 ? null : barrier[0]);
        path.DrawPath();
        return path;
    }    

    /// <summary>
    /// Only flags the cache; the recount happens in the next FindPath.
    /// </summary>
    public void OnChangeBarrierMap() {
        this._isUpdated = false;
    }

    #endregion

    /// <summary>
    /// A breadth-first search that avoids barriers as long as it can. Occupied waypoints other than
    /// dest are recorded but parked in bQueue instead of being expanded. Only when the ordinary
    /// frontier runs out without reaching dest is the earliest parked barrier released, one at a
    /// time. A route therefore crosses an occupied waypoint only when no free route exists, and
    /// then crosses the first one found.
    /// </summary>
    private void SearchBFS(WayPoint start, WayPoint dest, List<WayPoint> path, bool useBarriers, List<WayPoint> fBarrier) {
        // Every waypoint marked Visited is kept here so its flag can be cleared after the search.
        var queue  = new Queue<WayPoint>(this._wayPoints.Count);
        var vQueue = new Queue<int>(10);
        var bQueue = new Queue<int>(10);
        var vector = new List<Vertex>(this._wayPoints.Count);

        int currIdx;
        WayPoint child;
        Vertex vertex;
        bool isBarrier;
        bool allVisited;
        bool hasBarrier = false;

        var sIdx = this._wpToInd[start];
        var dIdx = this._wpToInd[dest];
        vQueue.Enqueue(sIdx);

        do {
            while (vQueue.Count > 0) {
                currIdx = vQueue.Dequeue();
                // Stops expanding once dest is dequeued; its vertex was already added when it was
                // discovered.
                if (currIdx == dIdx) {
                    break;
                }
                var children = this.GetChildren(currIdx);
                foreach (var i in children) {
                    // With useBarriers false no waypoint counts as a barrier, and this is a plain
                    // BFS.
                    isBarrier = useBarriers && this._indToBr[i];
                    child = this._wayPoints[i];
                    if (child.Visited || (isBarrier && (i != dIdx))) {
                        // An unvisited barrier is recorded with its parent and marked Visited, but
                        // it goes to bQueue instead of the frontier.
                        if (!child.Visited && isBarrier && (i != dIdx) && (i != sIdx)) {
                            allVisited = true;
                            foreach (var j in children) {
                                allVisited = allVisited && this._wayPoints[j].Visited;
                            }
                            if (!allVisited) {
                                bQueue.Enqueue(i);
                                child.Visited = true;
                                queue.Enqueue(child);
                                vector.Add(new Vertex(this._wayPoints[currIdx], child));
                            }
                        }
                        continue;
                    }
                    // Marking on discovery keeps a waypoint from being queued twice, so the parent
                    // recorded is the first one found.
                    child.Visited = true;
                    queue.Enqueue(child);
                    vQueue.Enqueue(i);
                    vector.Add(new Vertex(this._wayPoints[currIdx], child));
                }
            }

            // After each exhausted frontier the tree is checked for dest; if dest is absent, one
            // parked barrier is released and hasBarrier notes that the route may cross an occupied
            // waypoint.
            vertex = SearchBFS_GetVertex(vector, dest);
            if ((vertex == null) && (bQueue.Count > 0)) {
                vQueue.Enqueue(bQueue.Dequeue());
                hasBarrier = true;
            }
        } while ((vertex == null) && ((bQueue.Count > 0) || (vQueue.Count > 0)));
        // Visited lives on the shared WayPoint components, so it has to be cleared here or the
        // next search would skip these waypoints.
        SearchBFS_ResetVisitedLabel(queue);
        SearchBFS_BuildNewPath(vector, vertex, start, dest, path);

    #region fBarrier
        // Reports the first interior waypoint (endpoints excluded) that is flagged as a barrier
        // and still lists an object; path [S, A, B, D] with B occupied gives fBarrier = [B].
        if (!hasBarrier) {
            return;
        }
        for (int i = 1; i < path.Count - 1; i++) {
            if (this._indToBr[this._wpToInd[path[i]]]) {
                if (path[i].GetGameObjects().Count > 0) {
                    fBarrier.Add(path[i]);
                    return;
                }
            }
        }
    #endregion
    }

    /// <summary>Эта функция сбрасывает метки "посещения" вершин</summary>
    /// <param name="wps">Очередь вершин</param>
    private static void SearchBFS_ResetVisitedLabel(Queue<WayPoint> wps) {
        while (wps.Count > 0) {
            var wp = wps.Dequeue();
            wp.Visited = false;
        }
    }

    /// <summary>
    /// Walks parent links back from dest's vertex and then reverses. Vertices (S,A), (A,B), (B,D)
    /// give D, B, A; S has no vertex of its own, so it is appended, and the reverse yields [S, A,
    /// B, D]. A null vtx leaves path untouched.
    /// </summary>
    private static void SearchBFS_BuildNewPath(List<Vertex> vector, Vertex vtx, WayPoint start, WayPoint dest, List<WayPoint> path) {
        if (vtx == null) {
            return;
        }
        path.Clear();
        var waypoint = vtx.GetCurrent();
        path.Add(waypoint);
        while (true) {
            vtx = SearchBFS_GetVertex(vector, vtx.GetPrevious());
            if (vtx == null) {
                break;
            }
            waypoint = vtx.GetCurrent();
            if (waypoint == null) {
                break;
            }
            path.Add(waypoint);
            if (waypoint == start) {
                break;
            }
        }
        if (waypoint != start) {
            path.Add(start);
        }
        path.Reverse(0, path.Count);
    }

    /// <summary>
    /// Scans from the newest vertex backwards and returns the first whose current waypoint is dest;
    /// null for a null dest or no match.
    /// </summary>
    private static Vertex SearchBFS_GetVertex(List<Vertex> vector, WayPoint dest) {
        if (dest == null) {
            return null;
        }
        Vertex curr = null;
        int length = vector.Count;
		while (length > 0) {
            curr = vector[--length];
            if (curr.GetCurrent() == dest) {
                return curr;
            }
        }
        return null;
    }

    /// <summary>
    /// Linear scan over one matrix row, so each expansion costs O(n) in the number of waypoints.
    /// </summary>
    private List<int> GetChildren(int idx) {
        var children = new List<int>(6);
        for (int i = 0; i < this._wayPoints.Count; i++) {
            if (this._linkMatrix[idx, i] == 1) {
                children.Add(i);
            }
        }
        return children;
    }

    /// <summary>
    /// Fills the upper triangle and mirrors it, so if A lists B but B does not list A, both cells
    /// for the pair are still 1.
    /// </summary>
    private void InitLinkMatrix() {
        var n = this._wayPoints.Count;
        this._linkMatrix = new float[n, n];
        this._indToBr    = new Dictionary<int, bool>(n);
        this._wpToInd    = new Dictionary<WayPoint, int>(n);

        for (int i = 0; i < n; i++) {
            var wp1 = this._wayPoints[i];
            this._wpToInd[wp1]        = i;
            this._indToBr[i]          = HasObject(wp1);
            for (int j = i; j < n; j++) {
                var wp2 = this._wayPoints[j];
                if (wp1 == wp2) {
                    this._linkMatrix[i, j] = 0f;
                    continue;
                }
                this._linkMatrix[i, j] = IsConnected(wp2, wp1) ? 1 : 0;
                this._linkMatrix[j, i] = this._linkMatrix[i, j];
            }
        }
        this._isUpdated = true;
    }

    private void UpdateBarriersDic() {
        if (this._isUpdated) {
            return;
        }
        var size = this._wayPoints.Count;
        for (int i = 0; i < size; i++) {
            this._indToBr[i] = HasObject(this._wayPoints[i]);
        }
        this._isUpdated = true;
    }

    private void PrintMatrix(float[,] matrix) {
        var size = this._wayPoints.Count;
        string indent = "     ";
        for (int i = 0; i < size; i++) {
            indent += i + "   ";
        }
        string str = "\n\n";
        for (int i = 0; i < size; i++) {
            str += i + "   ";
            for (int j = 0; j < size; j++) {
                str += matrix[i, j] + "     ";
            }
            str += '\n';
        }
        str = str.Insert(0, indent);
        Logger.Log(str);
    }

    /// <summary>
    /// A waypoint is a barrier when any attached object is non-null and active; destroyed objects
    /// compare equal to null in Unity and are ignored.
    /// </summary>
    private static bool HasObject(WayPoint wp) {
        foreach (var obj in wp.GetGameObjects()) {
            if ((obj != null) && obj.active) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Links come from the serialized wayPoints arrays on either side, not from the runtime
    /// _wayPoints lists.
    /// </summary>
    private static bool IsConnected(WayPoint current, WayPoint orig) {
        if ((current == null) || (orig == null)) {
            return false;
        }
        if (current.wayPoints != null) {
            foreach (var item in current.wayPoints) {
                if (item == orig) {
                    return true;
                }
            }
        }
        if (orig.wayPoints != null) {
            foreach (var item in orig.wayPoints) {
                if (item == current) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Linear search in index order, so an object attached to several waypoints resolves to the
    /// first of them.
    /// </summary>
    public WayPoint FindGameObjectWayPoint(GameObject go) {
        foreach (var wp in this._wayPoints) {
            if (wp.HasGameObject(go)) {
                return wp;
            }
        }
        return null;
    }


    /// <summary>
    /// Returns the nearest waypoint by straight-line distance; ties keep the earlier one, and an
    /// empty graph returns null.
    /// </summary>
    public WayPoint GetNearWayPoint(Vector3 pos) {
        var minDist = float.MaxValue;
        WayPoint closestWp = null;
        foreach (var wp in this._wayPoints) {
            var dist = Vector3.Distance(wp.GetPosition(), pos);
            if (dist < minDist) {
                closestWp = wp;
                minDist = dist;
            }
        }
        return closestWp;
    }

    public static PathManager GetInstance() {
        return PathManager.instance;
    }

    //================================ добавляет ссылку на игровой объект в вэйпоинт
    static void ConnectGameObjectToWayPoint(WayPoint wp, GameObject go) {
        var objsInWaypoints = new GameObject[wp.gameObjects.Length + 1];

        for (int i = 0; i < wp.gameObjects.Length; i++) {
            objsInWaypoints[i] = wp.gameObjects[i];
        }

        objsInWaypoints[objsInWaypoints.Length - 1] = go;
        wp.gameObjects = objsInWaypoints;
    }

    //================================ связывает в локальном графе два вэйпоинта ================================    
    static void ConnectWayPoints(WayPoint wp1, WayPoint wp2) {
        WayPoint[] temp;
        if (wp1.wayPoints != null) {
            temp = new WayPoint[wp1.wayPoints.Length + 1];
        } else {
            temp = new WayPoint[1];
        }

        for (int i = 0; wp1.wayPoints != null && i < wp1.wayPoints.Length; i++) {
            temp[i] = wp1.wayPoints[i];
        }

        temp[temp.Length - 1] = wp2;
        wp1.wayPoints = temp;

        wp1.SendMessage("Update");
    }

    /// <summary>
    /// Collects objects whose BaseBehaviour construction type matches, skipping null entries and
    /// objects without the component; an object attached to two of the given waypoints is listed
    /// twice.
    /// </summary>
    public List<GameObject> AllObjectsOfTypeInWayPoints(BuildingManager.ConstructionType objtype, WayPoint[] wayPoints) {
        List<GameObject> res = new List<GameObject>();
        foreach (WayPoint wp in wayPoints) {
            List<GameObject> objs = wp.GetGameObjects();
            foreach (var go in objs) {
                if (go == null) {
                    continue;
                }

                BaseBehaviour g = go.GetComponent<BaseBehaviour>();
                if ((g != null) && (g.contructionType == objtype)) {
                    res.Add(go);
                }
            }
        }
        return res; 
    }   
}

/// <summary>
/// ExecuteInEditMode makes Awake, Start and gizmo drawing run in the editor as well as in play
/// mode. The serialized arrays hold the designer's links and occupants. The hidden lists are their
/// runtime copies, and _wayPoints also receives back-links.
/// </summary>
[ExecuteInEditMode]
public class WayPoint : MonoBehaviour {
    #region Public members
    [SerializeField]
    public WayPoint[] wayPoints;

    [SerializeField]
    public GameObject[] gameObjects;

    public bool IsHide = false;

    /// <summary>
    /// Scratch flag for PathManager's search: set while a search runs and cleared when it ends.
    /// </summary>
    [HideInInspector]
    public bool Visited = false;

    [HideInInspector]
    public List<WayPoint> _wayPoints = new List<WayPoint>();

    [HideInInspector]
    public List<GameObject> _gameObjects = new List<GameObject>();

    [HideInInspector]
    public int label = -1;
    #endregion
    #region Unity lifecycle
    /// <summary>
    /// Registers this waypoint with each linked neighbour, then clears its own neighbour list,
    /// which can drop back-links that neighbours added in their own Awake. Start adds them again;
    /// in a loaded scene every Awake runs before any Start, so after Start each link is recorded on
    /// both ends.
    /// </summary>
    void Awake() {
        if (wayPoints != null) {
            for (int i = 0; i < wayPoints.Length; i++) {
                if (wayPoints[i] != null) {
                    wayPoints[i].AddWayPoint(this);
                }
            }
        }

        // Copies the serialized occupants into the list that attach, detach and Clean work on.
        _wayPoints.Clear();
        _gameObjects.Clear();

        if (gameObjects != null) {
            foreach (GameObject gameObject in gameObjects) {
                _gameObjects.Add(gameObject);
            }
        }
    }

    void Start() {
        if (wayPoints != null) {
            foreach (WayPoint wayPoint in wayPoints) {
                // IndexOf guards against duplicates, since a neighbour may already have registered
                // here.
                if (_wayPoints.IndexOf(wayPoint) < 0) {
                    _wayPoints.Add(wayPoint);
                }

                if (wayPoint != null) {
                    wayPoint.AddWayPoint(this);
                }
            }
        }
    }

    void Update() {

    }

    /// <summary>
    /// Editor view: the icon, a triangle above the point, red lines to linked waypoints and yellow
    /// lines to attached objects.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position, "AI/PathIcon.gif");
        DrawDebugView();
        DrawDebugPath();
    }
    #endregion
    #region Debug
    private void DrawDebugPath() {
        if (wayPoints != null) {
            for (int i = 0; i < wayPoints.Length; i++) {
                if (wayPoints[i] != null) {
                    Logger.DrawLine(transform.position, wayPoints[i].transform.position, Color.red);
                }
            }
        }
        if (gameObjects != null) {
            for (int i = 0; i < gameObjects.Length; i++) {
                if (gameObjects[i] != null) {
                    Logger.DrawLine(transform.position, gameObjects[i].transform.position, Color.yellow);
                }
            }
        }
    }

    void DrawDebugView() {
        Logger.DrawLine(transform.position, new Vector3(transform.position.x - 10, transform.position.y + 10, transform.position.z));
        Logger.DrawLine(transform.position, new Vector3(transform.position.x + 10, transform.position.y + 10, transform.position.z));

        Logger.DrawLine(new Vector3(transform.position.x + 10, transform.position.y + 10, transform.position.z),
            new Vector3(transform.position.x - 10, transform.position.y + 10, transform.position.z));
    }
    #endregion
    #region Getters and Setters

    public Vector3 GetPosition() {
        return transform.position;
    }
    #endregion
    #region Waypoints and game actions management

    public void AddWayPoint(WayPoint wayPoint) {
        if (_wayPoints.IndexOf(wayPoint) < 0) {
            _wayPoints.Add(wayPoint);
        }
    }

    /// <summary>
    /// Builds a new list without null entries and swaps it in, so a list obtained earlier from
    /// GetGameObjects no longer tracks this waypoint.
    /// </summary>
    public void Clean() {
        List<GameObject> tempGameObjects = new List<GameObject>();

        foreach (GameObject gameObject in this._gameObjects) {
            if (gameObject != null) {
                tempGameObjects.Add(gameObject);
            }
        }

        _gameObjects = tempGameObjects;
    }

    public bool CanPass() {
        return true;
    }

    /// <summary>
    /// Returns the internal list itself; changes made through it do not send OnChangeBarrierMap, so
    /// the barrier cache stays as it was.
    /// </summary>
    public List<GameObject> GetGameObjects() {
        return _gameObjects;
    }

    /// <summary>
    /// Duplicates are allowed; a PathManager instance must exist, since it is told to mark its
    /// barrier map stale.
    /// </summary>
    public void AttachGameObject(GameObject go) {
        _gameObjects.Add(go);
        PathManager.GetInstance().SendMessage("OnChangeBarrierMap");
    }

    /// <summary>
    /// List.Remove drops only the first occurrence of go.
    /// </summary>
    public void DetachGameObject(GameObject go) {
        _gameObjects.Remove(go);
        PathManager.GetInstance().SendMessage("OnChangeBarrierMap");
    }

    public bool HasGameObject(GameObject go) {
        if (_gameObjects != null) {
            foreach (GameObject _go in _gameObjects) {
                if (_go == go) {
                    return true;
                }
            }
        }

        return false;
    }
    #endregion
}
