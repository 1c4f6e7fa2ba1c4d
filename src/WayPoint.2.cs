using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class WayPoint : MonoBehaviour {
    #region Public members
    [SerializeField]
    public WayPoint[] wayPoints;

    [SerializeField]
    public GameObject[] gameObjects;

    public bool IsHide = false;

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
    /// Runs before Start: each listed neighbour is told about this point so links work both ways
    /// even if the neighbour does not list it back.
    /// </summary>
    void Awake() {
        if (wayPoints != null) {
            for (int i = 0; i < wayPoints.Length; i++) {
                if (wayPoints[i] != null) {
                    wayPoints[i].AddWayPoint(this);
                }
            }
        }

        // Clearing after the neighbour loop drops links the neighbours set through AddWayPoint on
        // this point; Start relies on them adding this point again.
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
                // IndexOf keeps the adjacency list free of duplicates; a null entry is still added
                // here, only the back-link below skips nulls.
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

    /// <summary>
    /// Adds a neighbour only once, so repeated calls from Awake and Start leave a single entry.
    /// </summary>
    public void AddWayPoint(WayPoint wayPoint) {
        if (_wayPoints.IndexOf(wayPoint) < 0) {
            _wayPoints.Add(wayPoint);
        }
    }

    /// <summary>
    /// Rebuilds the list without destroyed objects; Unity's overloaded null check treats destroyed
    /// objects as null.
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

    public List<GameObject> GetGameObjects() {
        return _gameObjects;
    }

    /// <summary>
    /// Every attach or detach tells the path manager that blocking objects changed, so paths get
    /// rebuilt.
    /// </summary>
    public void AttachGameObject(GameObject go) {
        _gameObjects.Add(go);
        PathManager.GetInstance().SendMessage("OnChangeBarrierMap");
    }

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
