using System.Collections;
using UnityEngine;

public class ResourceEmitter : MonoBehaviour
{
    // скорость передвижения монет
    private const float MoveSpeed = 300;

    // тип эммита
    public ResourceManager.ResourceType type;

    // колл-во ресурсов
    public int amount;


    public bool sendEmitStartMessage = false;

    public tk2dAnimatedSprite SecondAnimationControl;

    private float _time = 0;

    // таймаут эмита ресурса
    public float timeout = 10.0f;

    // задержка перед додавлением
    public float delay = 5.0f;

    public Vector3 position = Vector3.zero;

    // прогресс эмита
    private float progress = 0.0f;
    // конец эмита
    private float progressEnd = 100.0f;

    // шаг увеличения счетчика(скорость эмита)
    private float step = 10;

    private GameObject idleAnimObject;
    private GameObject workAnimObject;

    private tk2dAnimatedSprite workAnim;
    private tk2dAnimatedSprite idleAnim;

    private GameObject smoke;

    private ProgressBar progressBar;

    // кешируем эммитированный обьект
    private GameObject _emmitedResource;

    // при инициализации
    void Start()
    {
        // получим конфиг
        GetConfig();

        // задержка рассчитывается если она не указана
        if (delay == 0.0f)
        {
            // Half the timeout plus a random part up to the other half, so with timeout 10 the
            // delay falls between 5 and 10 and emitters do not all fire in step.
            delay = timeout / 2 + Random.Range(0.0f, timeout / 2);
        }

        // Only a share of the delay is added to _time; with delay 5 this is about 2.78.
        _time += delay / 1.8f;
        // прогрессбар загрузки ресурса
        progressBar = ProgressBar.Create();
        progressBar.Show(gameObject);

        Transform smokeT = transform.FindChild("smoke");

        //сохраняем работающую анимацию
        Transform idleT = transform.FindChild("idle_sleep");
        Transform workT = transform.FindChild("building_animation");

        if (idleT != null)
        {
            idleAnimObject = idleT.gameObject;
            idleAnim = (idleAnimObject.GetComponent(typeof(tk2dAnimatedSprite)) as tk2dAnimatedSprite);
        }

        if (workT != null)
        {
            workAnimObject = workT.gameObject;
            workAnim = (workAnimObject.GetComponent(typeof(tk2dAnimatedSprite)) as tk2dAnimatedSprite);
        }

        if (smokeT != null)
        {
            smoke = smokeT.gameObject;
        }

        // выясняем позицию к которой что то нужно прицепить
        // последний элемент ставит попапы и обьекты с позиции
        WayPoint wayPoint = PathManager.GetInstance().FindGameObjectWayPoint(gameObject);
        // Without a waypoint, position keeps its inspector value and only x and y are ever
        // overwritten; z stays as set.
        if (wayPoint != null)
        {
            position.x = wayPoint.gameObject.transform.position.x;
            position.y = wayPoint.gameObject.transform.position.y;
        }


        // теперь можно проверить какой обьект был положен в офис, посмотрим по позиции которую задали офису
        // получим список обьктов из птичек
        System.Collections.Generic.List<GameObject> gameObjects = wayPoint != null ? wayPoint.GetGameObjects() : null;

        // есть обьекты которые закреплены за объектом 
        _emmitedResource = null;
        // убедимся что они существуют
        if (gameObjects != null && gameObjects.Count > 0)
        {
            // переберем обьекты
            foreach (GameObject child in gameObjects)
            {
                // Destroyed objects in the waypoint list compare equal to null under Unity's
                // overloaded check and are skipped.
                if (child != null)
                {
                    // если это ресурс
                    if (child.transform.GetComponent<Resource>() != null)
                        _emmitedResource = child;
                }
            }
        }

        // если в игре нет такого ресурса значит нужно создать
        if (_emmitedResource == null)
        {
            // Setting progress past progressEnd makes the first Process loop end at once, so a
            // missing resource is emitted on the first frame instead of after a full fill.
            progress = progressEnd + 10;
            StartCoroutine(Process(gameObject));

        }
        else
        {
            // A resource already tied to the waypoint is reattached, and no new one is made.
            progressBar.Hide();
            AttachResource(gameObject, _emmitedResource);
            progressBar.transform.parent = transform;

        }

        // The bar is hidden on both branches; Process still sends it updates while it runs.
        progressBar.Hide();
    }

    // реагирует только в редакторе unity, рисуем иконку типа ресурса
    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position + position, "typeicon.png");
    }

    /// <summary>
    /// создание монет и их эмит вверх и зависание 
    /// </summary>
    private void EmitResource()
    {
        // из конфига получаем путь к ресурсу
        string resourcePath;

        // If the type has no entry, resourcePath stays null and the load below gets null.
        Init.EmmitTypes.TryGetValue(type, out resourcePath); 
        // только грузить ресурсы но не создавать.
        Object resource = Resources.Load(resourcePath);

        GameObject process = (GameObject)(Instantiate(resource));

        // установим число ресурсов
        SetAmount(process);

        // привяжем ресурс к обьекту
        AttachResource(gameObject, process);

        // получим конфиг скейла из конфига
        process.GetComponent<Resource>().ApplyScaleFromConfig();

        // idle animation
        PlayIdleAnimation();

        // message sent
        if (sendEmitStartMessage)
        {
            SendMessage("EmitStart", SendMessageOptions.DontRequireReceiver);
            // This only creates a wait object; outside a coroutine's yield it does not pause
            // anything.
            new WaitForSeconds(1);
        }

        Vector3 pos1 = position;

        // The resource is tossed from the building's position toward the waypoint position stored
        // in position.
        AnimationEffects.GetInstance().ThrowUpResource(process, transform.position, pos1, this);
        // Kept so GetEmmitedResource returns it; Process clears it again when the next cycle
        // starts.
        _emmitedResource = process;
        Util.StartAttractAtention(_emmitedResource);
    }

    /// <summary>
    /// запуск эмита
    /// </summary>
    /// <param name="flag">флаг работы</param>
    public void Emit(bool flag)
    {
        // Unity's overloaded null check is true once the component's object is destroyed.
        if (gameObject == null)
            return;

        if (flag)
        {
            StartCoroutine(Process(gameObject));
        }
    }
    void SetAmount(GameObject go)
    {
        Resource res = go.GetComponent<Resource>();
        if (res != null)
        {
            res.Count = amount;
        }


    }

    void AttachResource(GameObject go, GameObject icon)
    {
        WayPoint wayPoint = PathManager.GetInstance().FindGameObjectWayPoint(go);
        if (wayPoint != null)
        {
            wayPoint.AttachGameObject(icon);

            // The component is added only when a waypoint is found, so a resource without a
            // waypoint has no link back to this emitter.
            EmittedResource comp = icon.AddComponent<EmittedResource>();
            comp.parent = this;
        }
    }

    /// <summary>
    /// Both sprites are stopped before playing so the new clip starts clean; smoke is hidden only
    /// while idle.
    /// </summary>
    public void PlayIdleAnimation()
    {
        if (workAnim != null)
            workAnim.Stop();

        if (idleAnim != null)
            idleAnim.Stop();
        if (smoke != null)
            smoke.SetActiveRecursively(false);

        if (idleAnimObject != null)
            idleAnimObject.SetActiveRecursively(true);

        if (idleAnim != null)
            idleAnim.Play("idle_sleep");

        if (workAnim != null)
            workAnim.Play("idle_building");

        if (SecondAnimationControl != null)
            SecondAnimationControl.Play("idle_building");

    }

    /// <summary>
    /// Mirrors PlayIdleAnimation: smoke on, the idle object off, both working sprites on the same
    /// clip.
    /// </summary>
    public void PlayWorkAnimation()
    {
        if (workAnim != null)
            workAnim.Stop();
        if (idleAnim != null)
            idleAnim.Stop();
        if (smoke != null)
            smoke.SetActiveRecursively(true);

        if (idleAnimObject != null)
            idleAnimObject.SetActiveRecursively(false);

        if (workAnim != null)
            workAnim.Play("moving_day");
        if (SecondAnimationControl != null)
            SecondAnimationControl.Play("moving_day");
    }


    /// <summary>
    /// корутина которая эмитит ресурс по заполнении прогресса
    /// </summary>
    /// <param name="go">обьект</param>
    /// <returns>перечислитель корутины</returns>
    public IEnumerator Process(GameObject go)
    {
        _emmitedResource = null;

        PlayWorkAnimation();

        // Progress rises by step per second, so with step 10 and progressEnd 100 a fill takes
        // about 10 seconds.
        while (progress < progressEnd)
        {
            progress += Time.deltaTime * step;
            if (progressBar != null)
                progressBar.UpdateProgress(progress);

            yield return new WaitForEndOfFrame();
        }

        // Reset before emitting so the next Process call starts from an empty bar.
        progress = 0;

        // эмитим ресурс
        EmitResource();
    }

    public ProgressBar GetProgressBar()
    {
        return progressBar;
    }

    /// <summary>
    /// получает конфиг
    /// </summary>
    void GetConfig()
    {

        // Each config value falls back to the inspector value when the key is absent.
        timeout = ConfigManager.GetInstance().GetFloatGameParam("game.emitter.timeout", timeout);
        delay = ConfigManager.GetInstance().GetFloatGameParam("game.emitter.delay", delay);
        step = ConfigManager.GetInstance().GetFloatGameParam("game.emitter.step", step);
    }

    public static ResourceEmitter GetResourceEmmiter(GameObject go)
    {
        return go.GetComponent<ResourceEmitter>();
    }

    public GameObject GetEmmitedResource()
    {
        return _emmitedResource;
    }

}
