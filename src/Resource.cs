/*
 * Describes a collectible resource: its type and amount, and how collection behaves; the amount is
 * read from configuration unless the resource was emitted. Got hands the amount to the collecting
 * bot or straight to the main building. It then detaches the object from its waypoint and plays a
 * fade that ends in OnLastAnimEnd destroying it.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class Resource : MonoBehaviour {
  public ResourceManager.ResourceType Type;
  public int Count;
  public bool CollectImmediatly = false;
  public bool DestroyAfterGot = true;
  public bool DetachAfterGot = true;
  public bool NotCarryToHome;
  public string actName;
  public string playDestroyAnimation;

  // Use this for initialization
  private void Awake () {
    // Objects with an AudioSource get an AudioVolumeCustomizator if they lack one, and every
    // resource ensures a ResourceHint.
    AudioSource audio = gameObject.GetComponent<AudioSource>();
    if (audio != null) {
      AudioVolumeCustomizator customizator = gameObject.GetComponent<AudioVolumeCustomizator>();
      if (customizator == null) {
        gameObject.AddComponent<AudioVolumeCustomizator>();
      }
    }
    if (GetComponent<ResourceHint>() == null) {
      gameObject.AddComponent<ResourceHint>();
    }
  }

  // Use this for initialization
  private void Start () {
    var emittedComponent = GetComponent<EmittedResource>();
    // Emitted resources keep their Count as set, while others read it from config; scale is always
    // applied from config.
    if (emittedComponent == null) {
      GetConfig();
    }
    ApplyScaleFromConfig();
  }

  public void OnStartGetting() {
    if (audio != null) {
			// Without a current profile the clip plays at its existing volume; a muted profile
			// plays it at zero.
			if (ProfileSystem.GetInstance().GetCurrentProfile() != null) {
				audio.volume = ProfileSystem.GetInstance().GetCurrentProfile().IsMuteSound ? 0f : ProfileSystem.GetInstance().GetCurrentProfile().SoundValue;
			}
      audio.Play();
    }
  }

  public void Got(BotBehaviour bot) {
    if (audio != null) audio.Stop();
    if (Type == ResourceManager.ResourceType.TIME && TaskManager.GetInstance() != null) {
      // TIME resources also send their Count as added time, before the branch below can reset it.
      TaskManager.GetInstance().SendMessage("AddTime", Count);
    }
    if (!NotCarryToHome) {
      bot.LoadResource(Type, Count);
      // The resource holds nothing after handing its amount to the bot.
      Count = 0;
    }
    else {
      AnimationEffects.GetInstance().ShowIncomeText(gameObject, null);
      MainBuilding.GetInstance().AddResource(Type, Count, false); //BAG FIX: Bot was add resouce to storage after carry resource to storage + if bot was not create yet occured an exception
    }

    //detach from WayPoint
    if (DetachAfterGot && gameObject != null) {
      WayPoint wayPoint = PathManager.GetInstance().FindGameObjectWayPoint(gameObject);
      if (wayPoint != null) {
        wayPoint.DetachGameObject(gameObject);
      }
    }

    // destroy resource
    if (DestroyAfterGot && gameObject != null) {
      AnimationEffects.GetInstance().PlayClipOn(gameObject, "ResourceCollectAnimation");
      AnimationEffects.GetInstance().ShowDustOn(gameObject);
      AnimationEffects.GetInstance().FadeChangeSprite(1f, 0f, 0.4f, gameObject, "OnLastAnimEnd");
    }
  }

  public void OnLastAnimEnd() {
    gameObject.active = false;
    Destroy(gameObject);
  }

  private void GetConfig() {
    var resType = Type.ToString().ToLower();
    var subKey = tag == "goaf" ? ".goaf" : string.Empty;
    // For type TIME this gives game.resource.time.count, or game.resource.time.goaf.count when
    // tagged goaf; the current Count is the fallback.
    var key = "game.resource." + resType + subKey + ".count";
    Count = (int)ConfigManager.GetInstance().GetFloatGameParam(key, Count);
  }

  public void ApplyScaleFromConfig() {
    var scaleKey = "game.scale." + Type.ToString().ToLower();
    gameObject.transform.localScale = ConfigManager.GetInstance().GetVector3GameParam(scaleKey, transform.localScale);
  }
}
