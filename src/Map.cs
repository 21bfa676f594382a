/*
 * Turns an authored map prefab into live gameplay objects. Init walks the map's direct children,
 * recursing through groups via ActivateChildObjects, and fetches a pooled object named after each
 * placeholder. It copies each placeholder's pose and settings onto that object and parks it under
 * a temporary container. It then applies the road material and, in FREELIVE mode, attaches a
 * pooled city. Every spawned object is recorded so ReleaseTemp can destroy guide arrows, return
 * pooled objects and the city to ObjectManager, and drop the container.
 */
using System.Collections.Generic;
using System.Linq;
using Dreamteck.Splines;
using UnityEngine;

// A map is Unity Prefab which consists of Dreamteck's SplineComputer and Other objects
// About spline computer you need to refer to Dreamteck Spline User Manual
public class Map : MonoBehaviour {
    public Material line;
    public Material boxbase;
    public Material boxline;

    /// <summary>
    /// Container for every object Init spawns; created on demand, parented to the map only after
    /// spawning, and destroyed by ReleaseTemp.
    /// </summary>
    GameObject tempObject;

    // Used to identify Goal Line
    public GameObject goalLine;

    // level Jump Prefab
    public GameObject levelJumpPrefab;

    // previously made pool objects
    List<GameObject> poolObjects = new List<GameObject>();

    /// <summary>
    /// Guide arrows are instantiated rather than pooled, so ReleaseTemp destroys them instead of
    /// returning them.
    /// </summary>
    List<GameObject> guideArrows = new List<GameObject>();

    // This is List which has reference of Empty Gameobject of AI Guide
    public List<GameObject> aiGuides = new List<GameObject>();

    public int minimapId;

    /// <summary>
    /// Local offset at which the pooled city is placed under the map.
    /// </summary>
    public Vector3 cityPos = new Vector3(0, -200, 400);

    // Minimap which will be generated from spline computer
    // It will copied by it's clone when MiniMap script initialize
    public SplineComputer minimap;

    /// <summary>
    /// Init and ActivateChildObjects use a local of the same name from GetRoadWidth rather than
    /// this field.
    /// </summary>
    public float roadWidth;
    public int laneCount;

    public GameObject city;

    /// <summary>
    /// UpdateMaterial maps 1 to 5 onto road1 to road5 of the current road info; any other value
    /// leaves the renderer's material unchanged.
    /// </summary>
    public int roadMaterialType = 1;

    public void Init() {
        // Runs before any spawning, so the AI guide list holds only the authored children.
        MakeAIGuide();

        if (tempObject == null) tempObject = new GameObject("Temp");

        // Two different widths are used: roadWidth comes from laneCount and feeds SetWidth on
        // lane-moving entities, while roadSize is the PathGenerator size and feeds InitRoadWidth
        // on gates, area gimmicks and coins.
        var roadWidth = GetRoadWidth();
        var roadSize = GetComponent<PathGenerator>().size;
        for (int i = 0; i < transform.childCount; ++i) {
            var child = transform.GetChild(i);

            // 테스트 카트리지 오브젝트는 제외
            if( DalmevanSauce.GetPlayerCohort() != "COINS:Add more coins" && child.CompareTag("Test") ) continue;

            // if this has child named Group, we have to handle
            if (child.childCount > 0 && !child.CompareTag("Gimmick") && !child.CompareTag("GateLR")) {
                ActivateChildObjects(child);
            } else {
                // The pool key is the first space-separated word of the name, so a copy named
                // "GateLR (1)" still spawns from the GateLR pool; when the pool returns null the
                // placeholder is skipped.
                var names = child.name.Split(' ');
                var obj = ObjectManager.Instance.GetObject(names[0]);
                if (obj != null) {
                    // The spawned object takes the placeholder's world position, rotation and
                    // local scale, is then reparented under the container and activated.
                    obj.transform.position = child.transform.position;
                    obj.transform.localScale = child.transform.localScale;
                    obj.transform.rotation = child.transform.rotation;
                    obj.transform.SetParent(tempObject.transform);
                    poolObjects.Add(obj);
                    obj.SetActive(true);

                    // Checks run in this order and the first match wins: WordLR by tag, WordObject
                    // by component, ObstacleLR by tag, then GateLR, AreaGimmick and CoinLR by name
                    // prefix, and any other BallLR last. Each entity copies its settings from the
                    // placeholder's matching component.
                    if (obj.CompareTag("WordLR")) {
                        var entity = obj.GetComponent<WordLR>();
                        if (entity != null) {
                            entity.SetWidth(roadWidth);
                            entity.CopyObject(child.GetComponent<WordLR>());
                        }
                    } else if (obj.GetComponent<WordObject>()) {
                        var entity = obj.GetComponent<WordObject>();
                        if (entity != null) {
                            entity.CopyObject(child.GetComponent<WordObject>());
                        }
                    } else if (obj.CompareTag("ObstacleLR")) {
                        var entity = obj.GetComponent<ObstacleLR>();
                        if (entity != null) {
                            entity.SetWidth(roadWidth);
                            entity.CopyObject(child.GetComponent<ObstacleLR>());
                        }
                    } else if (names[0] == "GateLR") {
                        var entity = obj.GetComponent<Gate>();
                        if (entity != null) {
                            // The road size is set before CopyObject and Init so the gate's travel
                            // and side cubes match this road.
                            entity.InitRoadWidth(roadSize);
                            entity.CopyObject(child.GetComponent<Gate>());
                            entity.Init();
                        }
                    } else if (names[0] == "AreaGimmick") {
                        var entity = obj.GetComponent<AreaGimmick>();
                        if (entity != null) {
                            entity.InitRoadWidth(roadSize);
                            entity.CopyObject(child.GetComponent<AreaGimmick>());
                            entity.InitPosition();
                        }
                    } else if (names[0] == "CoinLR") {
                        var entity = obj.GetComponent<CoinLR>();
                        if (entity != null) {
                            entity.InitRoadWidth(roadSize);
                            entity.CopyObject(child.GetComponent<CoinLR>());
                            entity.InitPosition();
                            entity.SetMove();
                        }
                    } else {
                        var entity = obj.GetComponent<BallLR>();
                        if (entity != null) {
                            entity.SetWidth(roadWidth);
                            entity.CopyObject(child.GetComponent<BallLR>());
                        }
                    }
                }
            }
        }

        // Parented only after the loop, so the child loop above never visits the container; from
        // here on it moves with the map.
        tempObject.transform.SetParent(transform);
        // Passing true lets the fixed-order road skin cohort advance the road for the next map.
        UpdateMaterial(true);

        // 도시
        if (GameLogic.gameMode == GameMode.FREELIVE) {
            if( StageManager.Instance.devMode == DEVMODE.GREENBG ) {
                return;
            }

            // A city is fetched only when none is attached, so repeated Init calls reuse it until
            // ReleaseTemp returns it; the GREENBG dev mode skips the city altogether.
            if (city == null) {
                city = ObjectManager.Instance.GetObject("City");
                if (city != null) {
                    city.SetActive(true);
                    city.transform.SetParent(transform);
                    city.transform.localPosition = cityPos;

                    var meshRenderer = city.GetComponent<MeshRenderer>();
                    if (meshRenderer != null)
                        meshRenderer.material = SkinManager.Instance.curSkinInfo.city_mat1;
                }
            }
        }
    }

    // 여기서부터 재귀로 들어감
    void ActivateChildObjects(Transform child) {
        // Set only when this group is a BallGroup in FREELIVE mode. Nested groups get their own
        // value, so only Balls directly inside this group join its AvoidArea.
        AvoidArea avoidArea = null;

        if (GameLogic.gameMode == GameMode.FREELIVE) {
            if (child.CompareTag("BallGroup")) {
                var area = ObjectManager.Instance.GetObject("AvoidArea");
                if (area != null) {
                    area.transform.position = child.transform.position;
                    area.transform.rotation = child.transform.rotation;
                    area.transform.SetParent(tempObject.transform);
                    poolObjects.Add(area);
                    area.SetActive(true);

                    // The AvoidArea component sits on the pooled area's first child and is
                    // initialised before any ball is added.
                    var areaCollider = area.transform.GetChild(0);
                    if (areaCollider != null) {
                        avoidArea = areaCollider.GetComponent<AvoidArea>();
                        avoidArea.Init();
                    }
                }
            }
        }

        var roadSize = GetComponent<PathGenerator>().size;
        var roadWidth = GetRoadWidth();
        for (int i = 0; i < child.transform.childCount; ++i) {
            var chi = child.transform.GetChild(i);

            // Inactive placeholders inside groups are skipped; Init makes no such check for direct
            // children.
            if (!chi.gameObject.activeSelf) continue;

            if (chi.CompareTag("Group")) {
                ActivateChildObjects(chi);                
            } else {
                var names = chi.name.Split(' ');
                var obj = ObjectManager.Instance.GetObject(names[0]);
                if (obj == null) continue;

                obj.transform.position = chi.transform.position;
                obj.transform.localScale = chi.transform.localScale;
                obj.transform.rotation = chi.transform.rotation;
                obj.transform.SetParent(tempObject.transform);
                poolObjects.Add(obj);
                obj.SetActive(true);

                // guideArrowCount lives on StageManager and drops by one per arrow, so only that
                // many Red objects in total get an arrow, counted across maps.
                if (StageManager.Instance.guideArrowCount > 0
                && obj.CompareTag("Red")) {
                    var go = Instantiate(StageManager.Instance.guideArrow, obj.transform);
                    guideArrows.Add(go);
                    StageManager.Instance.guideArrowCount--;
                }

                // Dispatch here is by component only and the first match wins. A Ball is started
                // directly and, inside a BallGroup, linked with the group's AvoidArea in both
                // directions.
                if (obj.GetComponent<WordLR>()) {
                    obj.GetComponent<WordLR>().SetWidth(roadWidth);
                    obj.GetComponent<WordLR>().CopyObject(chi.GetComponent<WordLR>());
                } else if (obj.GetComponent<WordObject>()) {
                    obj.GetComponent<WordObject>().CopyObject(chi.GetComponent<WordObject>());
                } else if (obj.GetComponent<CoinLR>()) {
                    var entity = obj.GetComponent<CoinLR>();
                    if (entity != null) {
                        entity.InitRoadWidth(roadSize);
                        entity.CopyObject(chi.GetComponent<CoinLR>());
                        entity.InitPosition();
                        entity.SetMove();
                    }
                } else if (obj.GetComponent<BallLR>()) {
                    obj.GetComponent<BallLR>().SetWidth(roadWidth);
                    obj.GetComponent<BallLR>().CopyObject(chi.GetComponent<BallLR>());
                } else if (obj.GetComponent<ObstacleLR>()) {
                    obj.GetComponent<ObstacleLR>().SetWidth(roadWidth);
                    obj.GetComponent<ObstacleLR>().CopyObject(chi.GetComponent<ObstacleLR>());
                } else if (obj.GetComponent<Ball>()) {
                    obj.GetComponent<Ball>().Start();

                    if (avoidArea != null) {
                        avoidArea.AddBall(obj);
                        obj.GetComponent<Ball>().avoidArea = avoidArea;
                    }

                }
            }
        }
    }

    public void ReleaseTemp() {
        // Does nothing when Init never ran or the map was already released; in that case the goal
        // line and city are left untouched too.
        if (tempObject == null) return;

        // Arrows are instantiated children of pooled objects and are destroyed rather than pooled.
        for( int i = 0; i < guideArrows.Count; ++i ) {
            var arrow = guideArrows[i];
            if (arrow != null)
                Destroy(arrow);
        }
        guideArrows.Clear();

        for (int i = 0; i < poolObjects.Count; ++i) {
            var child = poolObjects[i];
            if (child != null)
                ObjectManager.Instance.PushObject(child.name, child);
        }
        poolObjects.Clear();

        Destroy(tempObject);
        tempObject = null;

        // The goal line is destroyed rather than pooled.
        if (goalLine != null) {
            Destroy(goalLine);
            goalLine = null;
        }

        // The city goes back to the pool under its name and is fetched again on the next Init.
        if (city != null) {
            ObjectManager.Instance.PushObject(city.name, city);
            city = null;
        }
    }

    /// <summary>
    /// With bNextRoad true and the fixed-order road skin cohort active, RoadManager is advanced
    /// after the material is set, so the next map uses the next road.
    /// </summary>
    public void UpdateMaterial(bool bNextRoad = false) {
        var mesh = GetComponent<MeshRenderer>();
        if (mesh != null) {
            switch (roadMaterialType) {
                case 1:
                    mesh.material = RoadManager.Instance.curRoadInfo.road1;
                    break;
                case 2:
                    mesh.material = RoadManager.Instance.curRoadInfo.road2;
                    break;
                case 3:
                    mesh.material = RoadManager.Instance.curRoadInfo.road3;
                    break;
                case 4:
                    mesh.material = RoadManager.Instance.curRoadInfo.road4;
                    break;
                case 5:
                    mesh.material = RoadManager.Instance.curRoadInfo.road5;
                    break;
            }
        }

        // 도로스킨 고정 주문
        if (bNextRoad && DalmevanSauce.GetPlayerCohort() == "CHANGE_ROAD_SKIN(FIX_ORDER)") {
            RoadManager.Instance.SetNextRoad();
        }
    }

    public void MakeAIGuide() {
        // Only RACE mode collects guides. The list is cleared first so repeated calls don't
        // duplicate entries, and every direct child not tagged Untagged counts as a guide.
        if (GameLogic.gameMode != GameMode.RACE) return;

        aiGuides.Clear();
        for (int i = 0; i < transform.childCount; ++i) {
            var chi = transform.GetChild(i);
            if (!chi.CompareTag("Untagged"))
                aiGuides.Add(chi.gameObject);
        }

    }

    public void SetMiniMap() {
        UI.Instance.ingame.minimap.SetMiniMap(minimap);
    }

    /// <summary>
    /// Maps laneCount to a width: 3 gives 1.8, 4 gives 2.5 and 5 gives 3.5; any other count falls
    /// back to 1.8.
    /// </summary>
    public float GetRoadWidth() {
        switch( laneCount ) {
            case 3: 
                return 1.8f;
            case 4: 
                return 2.5f;
            case 5:
                return 3.5f;
        }
        return 1.8f;
    }
}
