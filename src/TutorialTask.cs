/*
 * One tutorial step. Its conditions decide when it fires, and its Shows are monologues shown one
 * at a time. The condition methods show the first monologue on success and return this, so the
 * manager keeps the task as current, or return null. OnContinue shows the next unshown monologue
 * and returns null when none is left. Static helpers place arrow pointers over targets and keep
 * them in one shared queue, which InitQueue must create first.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialTask : ScriptableObject
{
    public TutorialTagText[] Shows;
    public TutorialConditions conditions;
    public bool isSuccess;
    public bool isDeleted;
    public int CountShows = 1;


    private static Queue<GameObject> _qPointers;

    #region Init and logics

   

    public static void InitQueue()
    {
        _qPointers = new Queue<GameObject>(6);
    }

    public TutorialTask OnChangeObjectState(bool isDinamic, bool testCreate, bool replace, bool enable)
    {
        // Outside dynamic mode, an object success is not re-evaluated once reached.
        if (isDinamic || !isSuccess)
        {
            isSuccess = conditions.HasObjct(isDinamic, testCreate, replace);
        }

        if (isSuccess)
        {
            if (!conditions.UseResourceRequire)
            {

                isSuccess = false;
                return ShowObjects(enable);
            }
            // If resources are not met yet, isSuccess stays true so that a later OnResourceUpdate
            // can fire the step.
            if (conditions.InitResorceHas())
            {
                isSuccess = false;
                return ShowObjects(enable);
            }


        }
        return null;
    }

    public TutorialTask OnResourceUpdate(ResourceManager.ResourceType type, bool enable)
    {
        // Fires only after the object conditions have already succeeded.
        if (isSuccess && conditions.HasResource(type))
        {
            isSuccess = false;
            return ShowObjects(enable);
        }
        return null;
    }
    #endregion

    #region Actions for tasks

    /// <summary>
    /// Returns this after showing one monologue, so the caller keeps the task current until every
    /// Show is flagged.
    /// </summary>
    public TutorialTask OnContinue(bool enable)
    {
        for (int i = 0; i < Shows.Length; i++)
        {
            if (Shows[i].isShowed) continue;
            GameObject[] gos = Shows[i].GetObjects();
            if (gos == null) continue;

            // When enable is false the Show is only flagged as shown; "gerald_1" is the portrait
            // passed to every monologue.
            if (enable)
                DialogManager.GetInstance().Monolog(
                             "gerald_1",
                             LocalizationManager.GetInstance().Get(Shows[i].ShowText),
                             gos);
            Shows[i].isShowed = true;
            return this;
        }
        return null;
    }

    public TutorialTask ShowObjects(bool enable)
    {
        // Always starts at the first Show, whatever its flag. It returns this after one, or null
        // when Shows is empty.
        for (int i = 0; i < Shows.Length; i++)
        {
            GameObject[] gos = Shows[i].GetObjects();
            if (gos == null) continue;

            if (enable)
                DialogManager.GetInstance().Monolog(
                             "gerald_1",
                             LocalizationManager.GetInstance().Get(Shows[i].ShowText),
                             gos);
            Shows[i].isShowed = true;
            return this;
        }
        return null;        
    }

    #endregion

    #region Pointers object

    // создает указатели для gos и записывает go с которыого создался указатель в gos[i]
    public static void ShowPointers(GameObject[] gos)
    {
        // The counter advances only for entries that are not null, so retargeted objects are
        // written toward the front. For example, [A, null, B] becomes [target of A, target of B,
        // B].
        int counter = 0;
        foreach (GameObject go in gos)
        {
            if (go != null)
                _qPointers.Enqueue(CreatePointer(go, out gos[counter++]));
        }
    }

    public static void DestroyPointers()
    {
        // Removes every arrow created since the queue was built.
        while (_qPointers.Count > 0)
            Destroy(_qPointers.Dequeue());
    }

    /// <summary>
    /// Height comes from the renderer bounds, or else the collider size. The arrow sits 10 units
    /// above the top, 15 lower for an object named Crystal, at z -40, parented to the target and
    /// scaled to 0.4. For example, y 100 with height 20 gives y 130.
    /// </summary>
    private static GameObject CreatePointer(GameObject target, out GameObject newTarget)
    {
        newTarget = GetTargetForPointerFromEmmiter(target);
        if (newTarget == null) return null;

        MeshRenderer renderer = newTarget.GetComponent<MeshRenderer>();
        BoxCollider collider = newTarget.GetComponent<BoxCollider>();

        float sizeZ = renderer != null ? renderer.bounds.size.y : collider.size.y;
        float posX = newTarget.transform.position.x;
        float posY = newTarget.transform.position.y + sizeZ;
        float ofsetY = newTarget.name == "Crystal" ? -15 : 0;
        Vector3 poss = new Vector3(posX, posY + 10 + ofsetY, -40);
        GameObject go = (GameObject)Instantiate(Init.TutorialArrow, poss, Quaternion.identity);
        go.transform.parent = newTarget.transform;
        go.transform.position = poss;
        tk2dSprite tsSprite = go.transform.GetComponent<tk2dSprite>();
        tsSprite.scale = new Vector3(0.4f, 0.4f, 1f);

        return go;
    }

    /// <summary>
    /// Points at the first IconButton found in the target's children, then at a resource emitted by
    /// its emitter, and otherwise at the target itself.
    /// </summary>
    private static GameObject GetTargetForPointerFromEmmiter(GameObject target)
    {
        if (target == null ) return target;

        IconButton[] buttons = target.GetComponentsInChildren<IconButton>();
        if (buttons != null && buttons.Length > 0 && buttons[0] != null)
        {
            return buttons[0].gameObject;
        }
        ResourceEmitter emitter = ResourceEmitter.GetResourceEmmiter(target);
        if (emitter == null) return target;
        GameObject go = emitter.GetEmmitedResource();
        return go != null ? go : target;

    }

    #endregion

  
}
