/*
 * Keeps a character hidden until a rock fall, then puts it back where it was placed, plays dust
 * effects, reveals it and starts its monolog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gendalf : MonoBehaviour {

    public string spriteId;
    public string monolog;

    private Vector3 destinationPos;
    private MeshRenderer mr;

    /// <summary>
    /// Saves the placed position, then parks the object at height 420 with its renderer off.
    /// </summary>
    void Start () {
        this.destinationPos = this.transform.position;
        this.transform.position = new Vector3(this.transform.position.x, 420, this.transform.position.z);
        this.mr = this.transform.GetComponent<MeshRenderer>();
        this.mr.enabled = false;
    }

    /// <summary>
    /// Coroutine, so it must be started with StartCoroutine; the sprite reappears 2 s (1.7 + 0.3)
    /// after the teleport dust.
    /// </summary>
    public IEnumerator OnRockFall() {
        this.transform.position = this.destinationPos;
        AnimationEffects.GetInstance().TeleportDust(this.transform.position);
        
        var anSprite = this.GetComponent<tk2dAnimatedSprite>();
        
        yield return new WaitForSeconds(1.7f);
        
        AnimationEffects.GetInstance().ShowDust(this.gameObject, 3f);

        yield return new WaitForSeconds(0.3f);

        this.mr.enabled = true;
        anSprite.Play("stop");

        DialogManager.GetInstance().Monolog(this.spriteId, this.monolog);
       
    }
}
