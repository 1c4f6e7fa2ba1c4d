/*
 * Runs the player's home building. It loads the level's starting resources, from config or from
 * fixed defaults, into the ResourceManager on the same object, and keeps a pool of inactive worker
 * objects sized to the total worker count. SendWorker and SendHero hand out tasks queued in
 * SelectionManager: they pick idle or still-home units, charge WORKER or HERO stock, and release
 * units through the door one at a time. ReturnUnit credits the units back and sends the next task.
 * Hiring runs a progress coroutine, then raises totals and reloads hire prices from config keys
 * indexed by hire count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class MainBuilding : BaseBehaviour {
    /// <summary>
    /// Seconds between units leaving in LetThemGo. When a ConfigManager exists, GetConfig
    /// overwrites this value and DelayBetweenSendPeople from game config.
    /// </summary>
    public float DelayBetweenWorkers = 0.2f;
    public float DelayBetweenSendPeople = 0.4f;
    /// <summary>
    /// When false, SendHappyWorkers sends units to the object named WayPointEnd, if that object
    /// exists.
    /// </summary>
    public bool returnToMain = true;

    /// <summary>
    /// Set in Awake. With several buildings, GetInstance returns the last one to wake.
    /// </summary>
    public static MainBuilding instance;

    private float timerToCollectResources = 0.0f;
    private GameObject hero;

    private Transform doorTransform;
    private tk2dAnimatedSprite door;
    private GameObject dest;

    private float _origHireWorkerPrice;
    /// <summary>
    /// Suffix of the worker price config key. It starts at the total worker count from GetConfig
    /// and rises by one each time a price is applied.
    /// </summary>
    private int _hireCount;
    /// <summary>
    /// Pool of worker objects, created inactive at the building's waypoint. GetWorker releases the
    /// inactive ones and AddWorker grows the pool.
    /// </summary>
    private GameObject[] _workers;

    /// <summary>
    /// Workers hired in this scene. Once the count passes 2, Hire hides this building's action
    /// icons.
    /// </summary>
    private int _hiredWorkersCount;
    /// <summary>
    /// Suffix of the soldier price config key. Hire also compares it with 4 to decide whether to
    /// hide the barrack's icons.
    /// </summary>
    private int _hireSoldierCount;
    public bool ShowPathIfError = true;
    public bool ShowBarrierIfError = true;

    private void Awake() {
        Managers.Init();
        instance = this;

        AudioManager.GetInstance().UpdateTheme();
    }

    /// <summary>
    /// GetConfig must run before the price updates, because it sets the _hireCount that the worker
    /// price key uses.
    /// </summary>
    private void Start() {
        BriefingManager.GetInstance().MakeBriefingsActive( true );
        PauseManager.GetInstance().MakePauseManagerActive( true );

        CreateActionIcons();

        doorTransform = transform.FindChild( "Door" );
        if( doorTransform != null ) {
            door = doorTransform.GetComponent<tk2dAnimatedSprite>();
        }
        GetConfig();

        UpdateHireWorkerPrice();
        UpdateHireSoldierPrice();
    }

    /// <summary>
    /// With no ConfigManager, only the base config runs. The delays keep their inspector values,
    /// and no resources, scale or worker pool are set up.
    /// </summary>
    public override void GetConfig() {
        base.GetConfig();
        if( ConfigManager.GetInstance() == null ) {
            return;
        }
        DelayBetweenWorkers = ConfigManager.GetInstance().
            GetFloatGameParam( "game.main.delay.between.workers" );
        DelayBetweenSendPeople = ConfigManager.GetInstance().
            GetFloatGameParam( "game.main.delay.between.send.people" );

        Logger.Log("level name="+Application.loadedLevelName);

        // Level config is looked up by the loaded scene's name. An unknown scene gets 2 workers,
        // 1000 each of money, food, wood and stone, and times of 300 and 190.
        var level = ConfigManager.GetInstance().GetLevel(Application.loadedLevelName);
        if (level == null) {
            Logger.Log("== INIT RESOURCES WITHOUT CONFIG ==");

            level = new LevelConfig();
            level.MainBuildingResources.Add(ResourceManager.ResourceType.WORKER, 2);

            level.MainBuildingResources.Add(ResourceManager.ResourceType.MONEY, 1000);
            level.MainBuildingResources.Add(ResourceManager.ResourceType.FOOD, 1000);
            level.MainBuildingResources.Add(ResourceManager.ResourceType.WOOD, 1000);
            level.MainBuildingResources.Add(ResourceManager.ResourceType.STONE, 1000);

            level.SilverTime = 300;
            level.GoldTime = 190;
        }
        Logger.Log("== LEVEL ==" + level.Name);

        GetComponent<ResourceManager>().GetConfigResource(level);
        // Read back after the resources are applied, so the first price key matches the starting
        // count. For example, the 2 default workers give key suffix 2.
        _hireCount = GetComponent<ResourceManager>().GetTotalWorkerCount();

        var sprite = GetComponent<tk2dSprite>();
        if( sprite != null ) {
            string parameterKey = "game.scale.main.castle";
            // A sprite name starting with camping switches to the camp scale key. Any other name
            // uses the castle key.
            if( sprite.collection.spriteDefinitions[sprite.spriteId].
                name.StartsWith( "camping" )) {

                parameterKey = "game.scale.main.camp";
            }
            transform.localScale = ConfigManager.GetInstance().
                GetVector3GameParam( parameterKey );
        }
         
        // Runs last so that the pool size follows the worker total just loaded.
        InitWorker();
    }

    private void InitWorker()
    {
        int count = GetComponent<ResourceManager>().GetTotalWorkerCount();
        _workers = CreateWorkers( count );
    }

    /// <summary>
    /// Copies the pool into an array one entry longer and appends a new inactive worker, so earlier
    /// entries keep their order.
    /// </summary>
    public void AddWorker()
    {
        GameObject worker = createWorker();
        GameObject[] t = new GameObject[_workers.Length + 1];
        int i = 0;
        for( int j = 0; j < _workers.LongLength; j++ )
        {
            t[i++] = _workers[j];
        }
        t[i] = worker;
        _workers = t;
    }

    /// <summary>
    /// Returns the workers for a task. It returns an empty array when WORKER stock is below the
    /// task's worker count, or when the task is a hire-worker or hire-knight action. forSend is
    /// passed on to GetWorker, which decides whether stock is charged and units released.
    /// </summary>
    public GameObject[] TestWorkers(GameObject task, bool forSend)
    {
        int count = BaseAction.GetWorkerCount(task);

        if (!HasWorkers(count))
        {
            return new GameObject[0];
        }

        IconButton ib = task.GetComponent<IconButton>();

        if (ib != null)
        {
            SellBuyAction act = (ib.GetAction() is SellBuyAction) ? (SellBuyAction)ib.GetAction() : null;
            if (act != null)
            {
                if (act.IsHireKnightAction() || act.IsHireWorkerAction())
                {
                    return new GameObject[0];
                }
            }
        }

        return GetWorker(count, forSend);

    }

    /// <summary>
    /// When workers are short, the task stays queued. ReturnUnit calls this method again each time
    /// a worker comes home.
    /// </summary>
    public void SendWorker() {
        var task = SelectionManager.GetInstance().GetNextTaskForWorker();

        if( task == null || Worker.stopNextTask ) {
            return;
        }

        GameObject[] workerArray = TestWorkers(task, true);
        if (workerArray == null || workerArray.Length == 0)
        {
            return;
        }

        foreach (GameObject go in workerArray)
        {
            if (go != null)
            {
                // Every selected worker gets the same task as a sub-goal, and the task leaves the
                // queue only afterwards.
                go.GetComponent<BotBehaviour>().AddSubGoal(new Goal_Slave(go, task));
            }
        }

        SelectionManager.RemoveFromQueue( task );
    }

    public void SendHero() {
        GameObject task = SelectionManager.GetInstance().GetNextTaskForHero();
        // A hero out on a task takes the next one itself when done (Hero.GoToNextTask).
        if( task != null && !(hero != null && hero.active && !BotBehaviour.GetBotBehaviour(hero).IsIdle()) ) {
            BotBehaviour botBehaviour = GetHero().GetComponent<BotBehaviour>();
            botBehaviour.AddSubGoal( new Goal_Slave( hero, task ) );
            SelectionManager.RemoveFromQueue( task );
        }
    }

    public bool HasResource(ResourceManager.ResourceType type, int count) {
        return GetComponent<ResourceManager>().HasResource(type, count);
    }

    /// <summary>
    /// A null or empty dictionary means no requirement and yields true. The first pair without
    /// enough stock yields false.
    /// </summary>
    public bool HasResources(Dictionary<ResourceManager.ResourceType, int> resources) {
        if ( resources == null ) {
            return true;
        }
        foreach( var pair in resources ) {
            if( !HasResource( pair.Key, pair.Value ) ) {
                return false;
            }
        }
        return true;
    }

    public void StopHint() {
        GetComponent<ResourceManager>().StopHint();
    }

    public void RegisterActiveHiht(GameObject hint) {
        GetComponent<ResourceManager>().RegisterActiveHiht(hint);
    }

    /// <summary>
    /// Each pair goes through GetResource separately, so a pair without enough stock is skipped
    /// while the others are still taken.
    /// </summary>
    public void GetResources(Dictionary<ResourceManager.ResourceType, int> resources) {
        foreach (var pair in resources) {
            GetResource(pair.Key, pair.Value);
        }
    }

    /// <summary>
    /// Takes stock only when there is enough. WORKER is never taken here, because GetWorker charges
    /// workers as they leave.
    /// </summary>
    public void GetResource(ResourceManager.ResourceType type, int count) {
        if (HasResource(type, count) && type != ResourceManager.ResourceType.WORKER) {
            GetComponent<ResourceManager>().GetResource(type, count);
        }
    }

    public void AddResources(Dictionary<ResourceManager.ResourceType, int> resources, bool isShowIncomingResource) {
        
        // Income labels sit 50 units left of the building and stack upward by 30 per shown
        // resource, so three resources appear at y offsets 70, 100 and 130.
        const float resourceXValue = -50.0f;
        float resourceYValue = 70.0f;

        // Counted before filtering, so an entry below 1 still counts toward the two entries needed
        // to make this false.
        var isOneResource = resources.Count < 2;
        foreach (var pair in resources) {
            if( pair.Value < 1 ) {
                continue;
            }

            GetComponent<ResourceManager>().AddResource(pair.Key, pair.Value);
            if (isShowIncomingResource) {
                AnimationEffects.GetInstance().ShowIncomeText(true, 
                    pair.Key, pair.Value, transform.position, resourceXValue, resourceYValue, isOneResource);
                resourceYValue += 30;
            }
        }
    }

    public void AddResources(Dictionary<ResourceManager.ResourceType, int> resources) {
        AddResources(resources, true);
    }

    /// <summary>
    /// Wraps one pair in a dictionary so that the same below-1 skip and label placement apply.
    /// </summary>
    public void AddResource(ResourceManager.ResourceType type, int count, bool isShowIncomingResource) {
        var resources = new Dictionary<ResourceManager.ResourceType, int>();
        resources.Add(type, count);

        AddResources(resources, isShowIncomingResource);
    }

    public void AddResource(ResourceManager.ResourceType type, int count) {
        AddResource(type, count, true);
    }

    public int GetResourceCount(ResourceManager.ResourceType type) {
        return GetComponent<ResourceManager>().GetCount(type);
    }

    public bool HasWorkers(int count) {
        return HasResource(ResourceManager.ResourceType.WORKER, count);
    }

    private GameObject[] CreateWorkers(int count) {
        var result = new GameObject[count];
        for( int i = 0; i < count; i++ ) {
            result[i] = createWorker();
        }
        return result;
    }

    public GameObject[] GetWorker(int count) {
        return GetWorker(count, true);
    }

    /// <summary>
    /// Walks the pool in order, taking idle units and inactive units still at home until count is
    /// reached. Inactive units are also queued for release, and only they are charged as WORKER.
    /// For example, count 2 with one busy active unit and two inactive, non-idle units takes the
    /// two inactive units, charges 2 and releases both. If fewer than count are found, an empty
    /// array is returned and nothing is charged.
    /// </summary>
    public GameObject[] GetWorker(int count, bool forSend)
    {
        var resultAdd = new List<GameObject>(5);
        var resultReturn = new List<GameObject>(5);
        int founded = 0;
        foreach( GameObject go in _workers ) {

            var bnj = go.GetComponent<BotBehaviour>();
            if( bnj != null && bnj.IsIdle() ) {
                resultReturn.Add( go );
                founded++;
            }

            if( founded == count ) {
                break;
            }

            if( go.active == false ) {
                resultAdd.Add(go);
                resultReturn.Add(go);
                founded++;
            }
            if( founded == count ) {
                break;
            }
        }
        if( founded != count ) {
            return new GameObject[0];
        }
        Logger.Log( "Find workers:" + founded + " of it " + resultAdd.Count + " hidden" );

        // With forSend false, the units are only reported: nothing is charged and no inactive unit
        // is activated.
        if (forSend) {
            GetComponent<ResourceManager>().GetResource(ResourceManager.ResourceType.WORKER, resultAdd.Count);
            StartCoroutine(LetThemGo(resultAdd.ToArray()));
        }
        
        return resultReturn.ToArray();
    }

    /// <summary>
    /// Charges one HERO on every call, including when CreateHero returns the existing hero, and
    /// then lets the hero out through the door.
    /// </summary>
    public GameObject GetHero() {
        GetComponent<ResourceManager>().GetResource(ResourceManager.ResourceType.HERO, 1);
        hero = CreateHero();
        var list = new List<GameObject>();
        list.Add(hero);
        StartCoroutine(LetThemGo(list.ToArray()));
        return hero;
    }

    /// <summary>
    /// Loads the price for the current _hireCount, so a count of 3 reads key suffix 3. The count
    /// moves to 4 only if the building has a ResourceRequire to apply the price to.
    /// </summary>
    public void UpdateHireWorkerPrice() {
        string configKey = "actions.hire.worker.default.require." + _hireCount;
        var resources = ConfigManager.GetInstance().GetActionConfig(configKey);

        var resourceRequire = ResourceRequire.GetResourceRequire(gameObject);
        BaseBehaviour baseBehaviour = GetBaseBehaviour(gameObject);
        if (resourceRequire != null)
        {
            resourceRequire.FromDictionary(resources);
            baseBehaviour.CreateActionIcons();
            _hireCount++;
        }
    }

    public void OpenDoor() {
        if (door == null) {
            return;
        }
        door.animationCompleteDelegate = OnDoorAnimationComplete;
        door.Play("door_open");
    }

    public void OnDoorAnimationComplete(tk2dAnimatedSprite sprite, int clipId) {
        if (door == null) {
            return;
        }
        // Cleared before the close clip plays, so finishing that clip does not call this method
        // again.
        door.animationCompleteDelegate = null;
        door.Play("door_close");
        Logger.Log( "Door Animation Executed" );
    }

    public bool CanWalk(GameObject go) {
        return CanWalk(go, true);
    }

    /// <summary>
    /// Finds a path from this building to go, and a null path counts as walkable. When highlight is
    /// on and the path has a barrier, ShowPathIfError plays a sound and shows the path. Otherwise
    /// ShowBarrierIfError flashes the barrier itself.
    /// </summary>
    public bool CanWalk(GameObject go, bool highlight) {
        PathManager a = PathManager.GetInstance();
        GameObject pathGo = GameObject.Find( "Path" );
        var p = a.FindPath(gameObject, go);
        bool isBarrierAtPath = p != null && p.HasBarrier();
        var barrier = p != null ? p.GetBarrier() : null;
        if ( highlight && p != null && isBarrierAtPath && ShowPathIfError ) {
            AudioManager.GetInstance().PlaySound( "SoundWrong" );
            AnimationEffects.GetInstance().ShowPath( pathGo, p, ShowBarrierIfError );
        }

        if( highlight && p != null && isBarrierAtPath && barrier != null && !ShowPathIfError && ShowBarrierIfError ) {
            AnimationEffects.GetInstance().ShowErrorObject( barrier );
        }

        return !isBarrierAtPath;
    }

    /// <summary>
    /// Quest units return a HERO, ordinary units return a WORKER, and war units return nothing.
    /// Quest and ordinary returns try the next queued task at once, and the door opens for every
    /// return.
    /// </summary>
    public void ReturnUnit(BotBehaviour unit)
    {
        if (unit == null) {
            return;
        }

        if (unit.IsQuestPerson) {
            GetComponent<ResourceManager>().AddResource(ResourceManager.ResourceType.HERO, 1);
            // The hero back home is destroyed after this, so a task waiting goes to a new one.
            hero = null;
            SendHero();
        }

        if (!unit.IsWarPerson && !unit.IsQuestPerson) {
            GetComponent<ResourceManager>().AddResource(ResourceManager.ResourceType.WORKER, 1);
            SendWorker();
        }

        OpenDoor();
    }

    public static MainBuilding GetInstance() {
        return instance;
    }

    /// <summary>
    /// Releases one unit per DelayBetweenWorkers, opening the door for each one. Null entries are
    /// skipped without waiting.
    /// </summary>
    private IEnumerator LetThemGo(GameObject[] units) {
        foreach( GameObject go in units ) {
            if( go == null ) {
                continue;
            }

            OpenDoor();

            go.SetActiveRecursively( true );
            yield return new WaitForSeconds( DelayBetweenWorkers );
        }
    }

    /// <summary>
    /// Workers spawn at the building's waypoint with the prefab scale passed as the config default,
    /// and stay hidden until LetThemGo activates them.
    /// </summary>
    private GameObject createWorker() {
        var worker = (GameObject)Instantiate(Init.WorkerPrefab, GetWorkerInitPosition(), transform.rotation);
        worker.transform.localScale = ConfigManager.GetInstance().
            GetVector3GameParam( "game.scale.worker", worker.transform.localScale );
        worker.SetActiveRecursively( false );
        return worker;
    }

    /// <summary>
    /// Only one hero exists at a time, so an existing hero is returned as is.
    /// </summary>
    private GameObject CreateHero() {
        if (hero != null) {
            return hero;
        }
        hero = (GameObject)Instantiate(Init.HeroPrefab, GetWorkerInitPosition(), transform.rotation);
        hero.transform.localScale = ConfigManager.GetInstance().
            GetVector3GameParam( "game.scale.hero", hero.transform.localScale);
        hero.SetActiveRecursively(false);
        return hero;
    }

    private Vector3 GetWorkerInitPosition() {
        PathManager pm = PathManager.GetInstance();
        WayPoint p = pm.FindGameObjectWayPoint(gameObject);
        // Only the waypoint's x and y are used; z is fixed at -30.
        return new Vector3(p.transform.position.x, p.transform.position.y, -30);
    }

    public int GetTotalWorkerCount() {
        return GetComponent<ResourceManager>().GetTotalWorkerCount();
    }

    /// <summary>
    /// Coroutine that plays cheers and clears every worker's goals. It then activates each worker
    /// and sends it to the end waypoint, or to a random free waypoint, to play happiness, with half
    /// a second between workers.
    /// </summary>
    public IEnumerator SendHappyWorkers() {
        if( audio != null ) {
            audio.Play();
        }
        AudioManager.GetInstance().PlaySound( "SoundSalut" );

        GameObject endWp = null;
        if ( !returnToMain ) {
            endWp = GameObject.Find("WayPointEnd");    
        }
        WayPoint wp = null;

        List<WayPoint> waypoints = PathManager.GetInstance().GetFreeWayPoints();
        Logger.Log( "== SendHappyWorkers ==" );

        foreach( GameObject go in _workers ) {
            if( go == null ) {
                continue;
            }

            var bot = BotBehaviour.GetBotBehaviour( go );
            bot.RemoveAllSubGoals();


            if( endWp != null ) {
                wp = endWp.GetComponent<WayPoint>();
            }

            if( endWp == null || wp == null ) {
                // Random.Range with ints excludes the upper bound, so any free waypoint may be
                // picked; an empty list throws here.
                wp = waypoints[Random.Range( 0, waypoints.Count )];
            }

            var goals = new Goal[2];
            goals[0] = new Goal_FollowTo( go, wp );
            goals[1] = new Goal_PlayAnimation( go, "happiness" );

            go.SetActiveRecursively(true);
            bot.AddSubGoals( goals );

            yield return new WaitForSeconds(0.5f);
        }

        // Half a second after the last worker, the hero follows to the end waypoint. GetHero
        // charges one HERO for this.
        if (endWp != null) {
            yield return new WaitForSeconds(0.5f);

            wp = endWp.GetComponent<WayPoint>();
            var bot = GetHero().GetComponent<BotBehaviour>();
            bot.AddSubGoal(new Goal_FollowTo(hero, wp));
        }
    }

    public void HireWorker(IconButton icon, ResourceManager.ResourceType resourceType) {
        StartCoroutine(HireWorkerProcess(icon, resourceType));
    }

    private IEnumerator HireWorkerProcess(IconButton icon, ResourceManager.ResourceType resourceType) {
        float progress = 0;
        var progressBar = ProgressBar.Create();
        progressBar.transform.parent = icon.GetContext().transform;
        progressBar.Show(icon.GetContext());

        while (progress < 100) {
            // Progress rises by 25 per second, so the bar fills in about 4 seconds whatever the
            // frame rate.
            progress += Time.deltaTime * 25;
            progressBar.UpdateProgress(progress);

            yield return new WaitForEndOfFrame();
        }

        Logger.Log("== HIRED = " + resourceType);

        Hire(icon, resourceType);
        progressBar.Hide();
        SelectionManager.GetInstance().RemoveFromQueue(icon.gameObject, true);
    }

    /// <summary>
    /// Worker and soldier hires raise their totals and load the next price before the resource
    /// itself is added. Other types only get the resource, the effects and the unlock.
    /// </summary>
    private void Hire(IconButton icon, ResourceManager.ResourceType resourceType) {
        ResourceManager resourceManager = ResourceManager.GetInstance();

        if (resourceType == ResourceManager.ResourceType.WORKER)
        {
            resourceManager.IncreaseTotalWorker();
            UpdateHireWorkerPrice();
            _hiredWorkersCount++;
        }
        if (resourceType == ResourceManager.ResourceType.SOLDIER)
        {
            resourceManager.IncreaseTotalKnights();
            UpdateHireSoldierPrice();
        }

        resourceManager.AddResource(resourceType, 1);

        if (icon.GetAction().audio != null) {
            icon.GetAction().audio.mute = ProfileSystem.GetInstance().GetCurrentOrDefaultProfile().IsMuteSound;
            icon.GetAction().audio.volume = ProfileSystem.GetInstance().GetCurrentOrDefaultProfile().SoundValue;
            icon.GetAction().audio.Play();
        }
        AnimationEffects.GetInstance().ShowIncomeText(
            true, resourceType, 1, icon.GetContext().transform.position, -10, 30, true);
        AnimationEffects.GetInstance().MakeBuildingEmit(icon.GetContext().transform.position);

        BaseBehaviour.GetBaseBehaviour(icon.GetContext()).UnlockObject();

        if( resourceType == ResourceManager.ResourceType.WORKER ) {
            var b = BaseBehaviour.GetBaseBehaviour( gameObject );
            // Icons stay while hires number 2 or fewer; the third hire hides them.
            b.ShowIcons = _hiredWorkersCount > 2 ? false : true;
            b.CreateActionIcons();
        }

        if( resourceType == ResourceManager.ResourceType.SOLDIER && 
            Barrack.GetInstance() != null ) {
            var b = BaseBehaviour.GetBaseBehaviour( Barrack.GetInstance().gameObject );
            // Compared after UpdateHireSoldierPrice may have raised the count, so the icons hide
            // once the count passes 4.
            b.ShowIcons = _hireSoldierCount > 4 ? false : true;
            b.CreateActionIcons();
        }
    }

    /// <summary>
    /// Without a barrack nothing changes, and _hireSoldierCount stays the same.
    /// </summary>
    private void UpdateHireSoldierPrice() {
        if (Barrack.GetInstance() == null) {
            return;
        }
        string configKey = "actions.hire.soldier.default.require." + _hireSoldierCount;
        var resources = ConfigManager.GetInstance().GetActionConfig( configKey );

        var resourceRequire = ResourceRequire.GetResourceRequire(Barrack.GetInstance().gameObject);
        BaseBehaviour baseBehaviour = GetBaseBehaviour(Barrack.GetInstance().gameObject);
        if (resourceRequire != null) {
            resourceRequire.FromDictionary(resources);
            baseBehaviour.CreateActionIcons();
            _hireSoldierCount++;
        }
    }
}
