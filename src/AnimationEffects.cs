/*
 * A single persistent component that plays short visual effects in a 2D scene: it attaches named
 * animation clips, spawns particle trails, dust, lightning and rockfall, floats resource gain and
 * loss labels, draws dotted path markers, fades sprites, shakes the camera and throws icons along
 * arcs. Most public methods only start a coroutine on this object, so each effect runs over
 * several frames and then destroys or disables what it spawned, sometimes notifying a receiver
 * with SendMessage. Awake publishes the instance for GetInstance, and Start loads the prefabs, so
 * effects that use them need Start to have run. The object survives scene loads, so its running
 * coroutines do too.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimationEffects : MonoBehaviour {
    /// <summary>
    /// Overwritten by every Awake, so if several copies exist the last one to wake is the one
    /// GetInstance returns.
    /// </summary>
    private static AnimationEffects instance = null;
    /// <summary>
    /// Default label placement relative to the source object, in world units; IncomeYOffset is also
    /// the rise height in AnimateIncomeText when no random height is asked for.
    /// </summary>
    public static float IncomeXOffset = -30f;
    public static float IncomeYOffset = 20f;
	/// <summary>
	/// Both ends of each path segment and every marker are forced to this depth, so marker spacing
	/// is measured in the XY plane only.
	/// </summary>
	public static float ForPathZ = -40f;
	 
	/// <summary>
	/// Pool of clips searched by name when an object's Animation component lacks the requested
	/// clip.
	/// </summary>
	[SerializeField]public AnimationClip[] clips;

    // Building
    private Object buildingEmitObject;
	
	// Star Track
	private Object starTrackObject;
	private Object smallDustObject;
    private Object incomeTextObject;
    private Object electroEmitter;
    private Object bigDustPrefab;
    private Object rockfallEmitter;
    /// <summary>
    /// Created lazily by the first RockfallEffect call and reused by every later call.
    /// </summary>
    private GameObject RockfallEmit;
	
    void Awake() {
        instance = this;
    }

    void Start() {
        DontDestroyOnLoad(gameObject);
        // These prefab references stay null until Start runs; the effect methods that instantiate
        // them depend on this.
        buildingEmitObject = Resources.Load("UI/Game/Particles/BuildingEmit");
        starTrackObject = Resources.Load("UI/Game/Particles/StarTrack");
        smallDustObject = Resources.Load("UI/Game/Particles/SmallDustParticles");
        incomeTextObject = Resources.Load("IncomeText/IncomeText");
        electroEmitter = Resources.Load("Effects/ElectroEmitter");
        bigDustPrefab = Resources.Load("Effects/Dust");
        rockfallEmitter = Resources.Load("Effects/RockfallEmitter");
    }

    // Update is called once per frame
    void Update () {
	
	}
    public static AnimationEffects GetInstance() {
        return instance;
    }

    public void PlayClipOn(GameObject go, string name) {
        PlayClipOn(go, name, null, null);
    }

    public void PlayClipOn(GameObject go, string name, string message) {
        PlayClipOn(go, name, message, go);
    }

    /// <summary>
    /// A null object is ignored. An Animation component is added if missing, and a clip from the
    /// pool is registered under the given name only the first time, so later calls reuse it.
    /// </summary>
    public void PlayClipOn(GameObject go, string name, string message, GameObject receiver) {
        if(go == null) {
            return;
        }
        Animation animation = go.GetComponent<Animation>();
        if(animation == null) animation = go.AddComponent<Animation>();

        if(animation.GetClip(name) == null) {
            animation.AddClip(GetClipByName(name), name);
        }
        StartCoroutine(_playClip(go, name, message, receiver));
    }

    /// <summary>
    /// Plays in Mix mode so clips already running on the object continue, then polls once per frame
    /// until the clip stops; the null check also ends the wait if the component is destroyed, and
    /// the message is sent afterwards if both message and receiver are still present.
    /// </summary>
    IEnumerator _playClip(GameObject go, string name, string message, GameObject receiver) {
        Animation animation = go.GetComponent<Animation>();
        animation.Play(name, AnimationPlayMode.Mix);

        while(animation != null && animation.IsPlaying(name)) {
            yield return new WaitForEndOfFrame();
        }
        if(message != null && receiver != null) receiver.SendMessage(message);
    }

    /// <summary>
    /// Linear search with exact name match that skips empty slots; the first match wins and null is
    /// returned when nothing matches.
    /// </summary>
    public AnimationClip GetClipByName(string name) {
        foreach(AnimationClip anim in clips) {
            if(anim == null) continue;
            if(anim.name == name) {
                return anim;
            }
        }
        return null;
    }

    public void MakeBuildingEmit(Vector3 loc) {
        StartCoroutine(_MakeBuildingEmit(loc));
    }

    /// <summary>
    /// Emits for 1.5 seconds of frame time at fixed depth -50, then stops emission and waits 2 more
    /// seconds so live particles can finish before the object is destroyed.
    /// </summary>
    IEnumerator _MakeBuildingEmit(Vector3 loc) {
        Vector3 start = new Vector3(loc.x, loc.y, -50f);
        GameObject BuildingEmit = Instantiate(buildingEmitObject, start, Quaternion.identity) as GameObject;
        float time = 0f;
        while(time < 1.5f) {
            time += Time.deltaTime;
            yield return 0;
        }

        BuildingEmit.particleEmitter.emit = false;
        yield return new WaitForSeconds(2);
        Destroy(BuildingEmit);
    }

	public void ShowStarTrack2(Vector3 start, Vector3 end) {
		ShowStarTrack2(new Vector2(start.x, start.y), new Vector2(end.x, end.y));
	}

	public void ShowStarTrack2(Vector2 start, Vector2 end) {
		StartCoroutine(_ShowStarTrack2(start, end));
	}

	/// <summary>
	/// Runs in two phases on one trail at depth -99.9: first a growing spiral around start, then an
	/// accelerating approach to end, after which emission stops and the trail is destroyed 3
	/// seconds later.
	/// </summary>
	IEnumerator _ShowStarTrack2(Vector2 start, Vector2 end) {
		Vector3 start3 = Vector3.back*99.9f+new Vector3(start.x, start.y, 0f);
		Vector3 end3 = Vector3.back*99.9f+new Vector3(end.x, end.y, 0f);
		GameObject starTrack = Instantiate(starTrackObject, start3, Quaternion.identity) as GameObject; 
		float time = 0f;

		// around home
		while( time < 3.8f) {
			Vector3 pos = starTrack.transform.position;
			// Radius grows 35 units per unit of time while the angle advances 3 radians per unit;
			// time runs at double speed, so the spiral ends after about 1.9 seconds at radius
			// about 133, having turned about 11.4 radians.
			pos.x = start.x+time*35f*Mathf.Sin(time*3f);
			pos.y = start.y + time*35f*Mathf.Cos(time*3f);
			starTrack.transform.position = pos;
			time += Time.deltaTime*2f;
			yield return 0;
		}

		// to resourcePoint
		time = 0;
		while((starTrack.transform.position-end3).magnitude > 10) {
			Vector3 pos = starTrack.transform.position;
			// Each frame the trail covers a fraction time*0.05 of the remaining x gap but only
			// time*0.01 of the y gap, so it curves and speeds up; at time 1 that is 5% of x and 1%
			// of y per frame. The loop ends within 10 units of end3, whose depth matches the
			// trail's.
			pos.x -= time*0.05f*(pos.x-end3.x);
			pos.y -= time*0.01f*(pos.y-end3.y);
			starTrack.transform.position = pos;
			time += Time.deltaTime*2f;
			yield return 0;
		}

		starTrack.GetComponent<ParticleEmitter>().emit = false;
		yield return new WaitForSeconds(3);
		Destroy(starTrack);
	}

	public void ShowStarTrack(Vector3 start, Vector3 end) {
		ShowStarTrack(new Vector2(start.x, start.y), new Vector2(end.x, end.y));
	}

	public void ShowStarTrack(Vector2 start, Vector2 end) {
		StartCoroutine(_ShowStarTrack(start, end));
	}

	/// <summary>
	/// Same approach phase as the second half of _ShowStarTrack2, without the spiral, loading the
	/// prefab on each call; the null checks let the trail be destroyed elsewhere without errors.
	/// </summary>
	IEnumerator _ShowStarTrack(Vector2 start, Vector2 end) {
		Vector3 start3 = Vector3.back*99.9f+new Vector3(start.x, start.y, 0f);
		Vector3 end3 = Vector3.back*99.9f+new Vector3(end.x, end.y, 0f);
		GameObject starTrack = Instantiate(Resources.Load("UI/Game/Particles/StarTrack"), start3, Quaternion.identity) as GameObject;
		float time = 0f;
		while(starTrack != null && (starTrack.transform.position-end3).magnitude > 10) {
			Vector3 pos = starTrack.transform.position;
			pos.x -= time*0.05f*(pos.x-end3.x);
			pos.y -= time*0.01f*(pos.y-end3.y);
			starTrack.transform.position = pos;
			time += Time.deltaTime*2f;
			yield return 0;
		}

        if(starTrack != null) {
            starTrack.GetComponent<ParticleEmitter>().emit = false;
            yield return new WaitForSeconds(3);
            Destroy(starTrack);
        }
	}

    public GameObject CreateOutline(GameObject g) {
        // Defaults: animated, half white brightness, outline 5% larger than the source sprite.
        return CreateOutline(g, true, Color.white*0.5f, 1.05f);
    }

	/// <summary>
	/// Builds an unparented copy of the first tk2dSprite found on g or its children, with the same
	/// collection and sprite id, scaled by scale and placed 0.01 further along +z. g must contain a
	/// tk2dSprite. The copy does not follow g afterwards, and the caller owns it.
	/// </summary>
	public GameObject CreateOutline(GameObject g, bool playAnim, Color color, float scale) {
		tk2dSprite gSprite = g.GetComponentInChildren<tk2dSprite>();
		GameObject copy = new GameObject(g.name+"(outline)");

		tk2dSprite newSprite = copy.AddComponent<tk2dSprite>();
		newSprite.SwitchCollectionAndSprite(gSprite.collection, gSprite.spriteId);
		newSprite.Build();

		newSprite.scale = gSprite.scale*scale;

		copy.transform.position = g.transform.position+Vector3.forward*0.01f;
		copy.transform.rotation = g.transform.rotation;
		copy.transform.localScale = g.transform.localScale;

        Color col = color;
		// Tint goes to the material property "_Brightness" rather than the sprite color, whose
		// alpha is set to 0 next.
		copy.renderer.material.SetColor("_Brightness", col);
		newSprite.colorAlpha = 0f;

		if(playAnim) PlayClipOn(copy, "GlowSwing");

		return copy;
	}

	public void FadeChangeSprite(float f, float t, float time, GameObject go, string message) {
		// The faded object itself receives the message.
		FadeChangeSprite(f, t, time, go, message, go);
	}

	public void FadeChangeSprite(float f, float t, float time, GameObject go, bool needToDestroy) {
		StartCoroutine(_FadeChangeSprite(f, t, time, go, null, null, needToDestroy));
	}

    public void FadeChangeSpiteAndText(float beforeWaitSeconds, float f, float t, Color cf, Color ct, float time, GameObject go, string message, GameObject receiver, bool needToDestroy) {
        StartCoroutine(_FadeChangeSpiteAndText(f, t, cf, ct, time, go, message, receiver, needToDestroy, beforeWaitSeconds));
    }

	public void FadeChangeSprite(float f, float t, float time, GameObject go, string message, GameObject receiver) {
		StartCoroutine(_FadeChangeSprite(f, t, time, go, message, receiver, false));
	}

    /// <summary>
    /// Collects sprites and text meshes once, so children added later are not faded. After the
    /// initial wait, sprite alpha is lerped f to t and text color cf to ct over time seconds. The
    /// loop stops when rt reaches time, so the last frame may stop short of the end values: with
    /// time 1 and 0.3 s frames, ctm goes 0, 0.3, 0.6, 0.9. A time of zero or less skips the fade
    /// entirely.
    /// </summary>
    IEnumerator _FadeChangeSpiteAndText(float f, float t, Color cf, Color ct, float time, GameObject go, string message, GameObject receiver, bool needToDestroy, float wait) {
        Logger.Log("_FadeChangeSpiteAndText");
        float rt = 0f;
        float val = 0f;
        if(go != null) {
            tk2dBaseSprite[] sprites = go.GetComponentsInChildren<tk2dBaseSprite>();
            tk2dTextMesh[] texts = go.GetComponentsInChildren<tk2dTextMesh>();
            yield return new WaitForSeconds(wait);
            while(rt < time) {
                float ctm = rt/time;
                val = Mathf.Lerp(f, t, ctm);
                foreach(tk2dBaseSprite s in sprites) {
                    if(s != this) {
                        // Both colorAlpha and the color's own alpha are set to the same value.
                        s.colorAlpha = val;
                        Color color = s.color;
                        color.a = val;
                        s.color = color;
                    }
                }

                Color color1 = Color.Lerp(cf, ct, ctm);
                foreach(tk2dTextMesh s in texts) {
                    if(s != this) {
                        s.color = color1;
                    }
                }

                rt += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // Destroy takes effect at the end of the frame, so a receiver that is the destroyed
            // object still gets the message sent below.
            if(needToDestroy) {
                Destroy(go);
            }

            if(message != null && receiver != null) {
                receiver.SendMessage(message, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

	/// <summary>
	/// Alpha-only variant of the fade above; here the message is sent before the optional destroy.
	/// </summary>
	IEnumerator _FadeChangeSprite(float f, float t, float time, GameObject go, string message, GameObject receiver, bool needToDestroy) {
		float rt = 0f;
		float val = 0f;
		if(go != null) {
            tk2dBaseSprite[] sprites = go.GetComponentsInChildren<tk2dBaseSprite>();
			while(rt < time) {
				val = Mathf.Lerp(f, t, rt/time);
				foreach(tk2dBaseSprite s in sprites) {
					if(s != this) {
						s.colorAlpha = val;
					}
				}
				rt += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}

			if(message != null && receiver != null) {
				receiver.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			}

			if(needToDestroy) {
				Destroy(go);
			}
		}
	}

	public void DropObject(GameObject go, Vector3 pos) {
		StartCoroutine(_DropObject(go, pos));
	}

	IEnumerator _DropObject(GameObject go, Vector3 end) {
		yield return null;
	}

	public void ShowErrorObject(GameObject go) {
		PlayClipOn(go, "GlowSwing");
	}

	public void ShowPath(GameObject go, PathCollection path, bool showBarrier) {
		StartCoroutine(_ShowPath(go, path, showBarrier));
	}

	/// <summary>
	/// Builds a marker container under go at local z -1 and fills it segment by segment, carrying
	/// the leftover spacing across corners. The container is shown for 1.4 seconds and destroyed;
	/// then, if asked, the barrier object pulses four times 0.8 seconds apart.
	/// </summary>
	IEnumerator _ShowPath(GameObject go, PathCollection path, bool showBarrier) {
		if(go == null) {
			yield break;
		}

		GameObject pahtCnt = (GameObject) Instantiate(Init.PathContainerPrefab, Vector3.zero, Quaternion.identity);
		pahtCnt.transform.parent = go.transform; 
		pahtCnt.transform.localPosition = new Vector3(0f, 0f, -1f);


		// Used as the waypoint index that splits the path: segments before it get green dots,
		// segments from it onward get red dots, and the first of those is flagged both ways so its
		// first dot is yellow.
		int indexBarrier = path.GetPathLenghtToBarrier();

		float shift = 0f;
		for(int i=0; i<indexBarrier; i++) {
			shift = _ShowPathMarker(pahtCnt, path.GetWayPoint(i), path.GetWayPoint(i+1), true, false, shift);
		}

		for(int i=indexBarrier; i<path.GetLength()-1; i++) {
			shift = _ShowPathMarker(pahtCnt, path.GetWayPoint(i), path.GetWayPoint(i+1), (i==indexBarrier), true, shift);
		}

		// Activated only after every marker exists, so the whole path appears at once.
		pahtCnt.active = true;

		yield return new WaitForSeconds(1.4f);

		Destroy(pahtCnt);

        if (showBarrier) {
            for(int i=0;i<4;i++) {
                ShowErrorObject(path.GetBarrier());
                yield return new WaitForSeconds(0.8f);
            }
        }
	}
	
	// return shift
	static float _ShowPathMarker(GameObject go, WayPoint from_, WayPoint to_, bool isGreen, bool isRed, float shift) {
		// Places dots every 38 units along one segment, starting shift units in, and returns how
		// far into the next segment the next dot belongs. Colour: both flags give yellow, green
		// only gives green, red only gives red, neither gives inactive. If shift exceeds the
		// segment length, no dot is placed and the excess is passed on.
		if(go == null) {
			return 0f;
		}

		float dist = 38f;
		
		string selName = isGreen ? (isRed ? "yellow" : "green") : (isRed ? "red" : "inactive");

		Vector3 from = from_.transform.position;
		from.z = ForPathZ;
		Vector3 to = to_.transform.position;
		to.z = ForPathZ;
		float sqrDist = Vector3.Distance(from, to);
		if(shift > sqrDist) {
			return (shift-sqrDist);
		}

		// Moves the start forward by shift so spacing continues from the previous segment's last
		// dot.
		float t = shift/sqrDist;

		from = Vector3.Lerp(from, to, t);
		t = 0f;
		sqrDist = Vector3.Distance(from, to);
		Vector3 cur = Vector3.Lerp(from, to, t);
		float restSqr = sqrDist;
		// A segment shorter than the spacing still gets one dot at its adjusted start.
		if(restSqr > 0 && restSqr < dist) {
			_ShowPathPoint(go, selName, from);
		}

        int i = 0;
		// Example with a 100-unit segment and shift 0: dots at 0, 38 and 76, remaining gap 24,
		// returns 14, so the next dot lands 38 units after the last one measured along the path.
		while(restSqr > dist && t < 1) {
			t = (dist*i)/sqrDist;
			cur = Vector3.Lerp(from, to, t);
			restSqr = Vector3.Distance(cur, to);

			_ShowPathPoint(go, selName, cur);
			// Only the first dot of the barrier segment is yellow; the rest are red.
			if(selName == "yellow") {
				selName = "red";
			}
            i++;
		}

		return (dist-restSqr);
	}

	/// <summary>
	/// Instantiates one marker, picks its sprite by name, parents it to the container, forces its
	/// depth and activates it.
	/// </summary>
	static void _ShowPathPoint(GameObject go, string spriteName, Vector3 position) {
		if(go == null) {
			return;
		}

		GameObject instObj = (GameObject) Instantiate(Init.MarkerForPathPrefab, Vector3.zero, Quaternion.identity);

		tk2dSprite cm = instObj.GetComponent<tk2dSprite>();
		cm.spriteId = cm.GetSpriteIdByName(spriteName);

		instObj.transform.parent = go.transform;

		position.z = ForPathZ;
		instObj.transform.position = position;

		instObj.active = true;
	}

	public void ShowDustOn(GameObject go) {
        if(go == null) {
            return;
        }
		StartCoroutine(_ShowDustOn(go.transform.position));
	}

	IEnumerator _ShowDustOn(Vector3 position) {
        Vector3 start = new Vector3(position.x, position.y, -40f);
		// Same emit, stop and destroy timing as the building effect, at depth -40; the truth test
		// skips cleanup if the emitter was destroyed meanwhile.
		GameObject buildingEmitter = (GameObject) Instantiate(smallDustObject, start, Quaternion.identity);
		float time = 0f;
		while(time < 1.5f) {
			time += Time.deltaTime;
			yield return 0;
		}

		if(buildingEmitter) {
			buildingEmitter.particleEmitter.emit = false;
			yield return new WaitForSeconds(2);
			Destroy(buildingEmitter);
		}
	}

	public void ShowIncomeText(GameObject go, string message) {
        if(go == null) {
            return;
        }
		StartCoroutine(_ShowIncomeText(go, message));
	}

    public void ShowOutcomeText(GameObject go, string message) {
        if(go == null) {
            return;
        }
        StartCoroutine(_ShowOutcomeText(go, message));
    }

    public void ShowIncomeText(Vector3 position, ResourceManager.ResourceType type, int amount) {
        ShowIncomeText(true, type, amount, position, 30f, 30f, true);
    }

    public void ShowOutcomeText(Vector3 position, ResourceManager.ResourceType type, int amount) {
        ShowIncomeText(false, type, amount, position, 30f, 30f, true);
    }

    /// <summary>
    /// Creates every label in the first frame: one per positive entry of the object's
    /// ResourceGiver, stacked 30 units apart without random height, then one more with random
    /// height if a Resource component holds a positive Count. Finally the message, if any, is sent
    /// to the object itself.
    /// </summary>
    IEnumerator _ShowIncomeText(GameObject go, string message) {
        float yoffset = IncomeYOffset;
        float xoffset = IncomeXOffset;

        ResourceGiver rg = ResourceGiver.GetResourceGiver(go);
        if(rg != null) {
            rg.Unserialize();
            foreach(KeyValuePair<ResourceManager.ResourceType, int> pair in rg.giveResourceTypeAndAmount) {
                if(pair.Value <= 0) continue;
                ShowIncomeText(true, pair.Key, pair.Value, go.transform.position, xoffset, yoffset, false);
                yoffset += 30;
            }
        }

        Resource resource = go.GetComponent<Resource>();
        if(resource != null && resource.Count > 0) {
            ShowIncomeText(true, resource.Type, resource.Count, go.transform.position, xoffset, yoffset, true);
        }

        if(!string.IsNullOrEmpty(message)) {
            go.SendMessage(message);
        }
        yield return 0;
    }

    IEnumerator _ShowOutcomeText(GameObject go, string message) {
        ResourceRequire rr = ResourceRequire.GetResourceRequire(go);
        float yoffset = IncomeYOffset;
        float xoffset = IncomeXOffset;
        if(rr != null) {
            rr.Unserialize();
            foreach(KeyValuePair<ResourceManager.ResourceType, int> pair in rr.needResourceTypeAndAmount) {
                // Besides non-positive amounts, worker, soldier and hero costs get no label.
                if(pair.Value <= 0 || pair.Key == ResourceManager.ResourceType.WORKER || pair.Key == ResourceManager.ResourceType.SOLDIER || pair.Key == ResourceManager.ResourceType.HERO) continue;
                ShowIncomeText(false, pair.Key, pair.Value, go.transform.position, xoffset, yoffset, false);
                yoffset += 30;
            }            
        }

        if(!string.IsNullOrEmpty(message)) {
            go.SendMessage(message);
        }
        yield return 0;
    }

    /// <summary>
    /// Needs children named "icon" and "text" on the label prefab; without them the method returns
    /// before positioning or animating the label.
    /// </summary>
    public void ShowIncomeText(bool isPlus, ResourceManager.ResourceType type, int value, Vector3 position, float xoffset, float yoffset, bool isRandomY) {
        GameObject instObj = (GameObject) Instantiate(incomeTextObject, Vector3.zero, Quaternion.identity);

        Transform t_icon = instObj.transform.FindChild("icon");
        Transform t_text = instObj.transform.FindChild("text");
        if(t_icon == null || t_text == null) {
            return;
        }

        tk2dSprite icon = t_icon.gameObject.GetComponent<tk2dSprite>();
        string spriteName = Util.GetResourceSprite(type);
        icon.spriteId = icon.GetSpriteIdByName(spriteName);

        tk2dTextMesh text = t_text.gameObject.GetComponent<tk2dTextMesh>();
        string sign = isPlus ? "+" : "-";
        Color color = isPlus ? Color.white : Color.red;
        text.color = color;
        // Gives "+5" in white or "-5" in red for a value of 5.
        text.text = sign+value;
        text.Commit();

        // Example: source at (100, 200) with offsets (-30, 20) puts the label at (70, 220, -71).
        position.x += xoffset;
        position.y += yoffset;
        position.z = -71f;

        instObj.transform.position = position;

        StartCoroutine(AnimateIncomeText(instObj, isRandomY));
    }

    /// <summary>
    /// Target height is IncomeYOffset above the start, or with random height anywhere from 10 to 50
    /// units above it. Each frame covers deltaTime*5 of the remaining gap, about 8% at 60 fps,
    /// easing out; the label is destroyed on arrival.
    /// </summary>
    static IEnumerator AnimateIncomeText(GameObject go, bool isRandomY) {
        float startY = go.transform.position.y;
        float yoffset = startY + IncomeYOffset;
        if(isRandomY) {
            float minY = startY + 10f;
            yoffset = Random.Range(minY, minY+40f);
        }

        float timeScale = 5f;
        if(go != null) {
            while(go.transform.position.y < yoffset) {
                Vector3 position = go.transform.position;
                float val = Mathf.Lerp(position.y, yoffset, Time.deltaTime*timeScale);
                position.y = val;
                go.transform.position = position;
                // The eased approach never reaches the target exactly, so a small threshold ends
                // it.
                if(yoffset - go.transform.position.y < 0.005) {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }

            Destroy(go);
        }
    }

	public void MagickEmit(Vector3 position) {
		MakeBuildingEmit(position);
	}

    public void CrazyCamera(float time) {
        StartCoroutine(_CrazyCamera(time));
	}

    /// <summary>
    /// Each frame jumps the camera to integer x and y from -10 to 9, keeping depth, then resets it
    /// to x 0, y 0 and stops the sound. A camera resting elsewhere ends up at that origin.
    /// </summary>
    IEnumerator _CrazyCamera(float timeEnd) {
        Logger.Log("CrazyCamera: coroutine");
        AudioManager.GetInstance().PlaySound("destruction");
        Camera cam = Camera.mainCamera;
        float time = 0f;
        while(time < timeEnd) {
            cam.transform.position = new Vector3(Random.Range(-10,10), Random.Range(-10,10), cam.transform.position.z);
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        cam.transform.position = new Vector3(0f, 0f, cam.transform.position.z);
        AudioManager.GetInstance().StopSound("destruction");
        Logger.Log("ShakeCamera time: "+time);
    }

    public void ShowElectro(Vector3 start, Vector3 end, float time) {
        StartCoroutine(_ShowElectro(start, end, time, -1));
    }

    public void ShowElectro(Vector3 start, Vector3 end, float time, float scale) {
        StartCoroutine(_ShowElectro(start, end, time, scale));
    }

    /// <summary>
    /// Draws a lightning bolt from 200 particles emitted once with automatic emission off. Each
    /// frame particle i sits i/200 along the line from start to end, with end pushed 50 units
    /// toward -z, plus Perlin noise scaled by 60*i/200, so the start stays fixed and wobble grows
    /// toward the end; particle 100 sits halfway with up to half the displacement. Energy is reset
    /// to 1 each frame to keep particles alive.
    /// </summary>
    IEnumerator _ShowElectro(Vector3 start, Vector3 end, float timeEnd, float particleSize) {
        Logger.Log("AnimationEffects: ShowElecrto");

        GameObject emitter = Instantiate(electroEmitter, start, Quaternion.identity) as GameObject;
        ParticleEmitter particleEmitter = emitter.GetComponent<ParticleEmitter>();
        if(particleEmitter == null) {
            Logger.Log("Electro: ParticleEmitter is null!");
            yield break;
        }

        float time = 0f;
        int zigs = 200;
        float speed = 1f;
        float scale = 60f;

        Perlin noise = new Perlin();
        float oneOverZigs = 1f / zigs;

        particleEmitter.emit = false;
        particleEmitter.Emit(zigs);
        Particle[] particles = particleEmitter.particles;

        while(time < timeEnd) {
            // Different time factors per axis make the three noise components drift independently.
            float timex = Time.time * speed * 0.1365143f;
            float timey = Time.time * speed * 1.21688f;
            float timez = Time.time * speed * 2.5564f;

            for(int i=0; i<particles.Length; i++) {
                Vector3 position = Vector3.Lerp(start, new Vector3(end.x, end.y, end.z-50), oneOverZigs * i);
                Vector3 offset = new Vector3(noise.Noise(timex + position.x, 
                                                         timex + position.y, 
                                                         timex + position.z),
                                             noise.Noise(timey + position.x, 
                                                         timey + position.y, 
                                                         timey + position.z),
                                             noise.Noise(timez + position.x, 
                                                         timez + position.y, 
                                                         timez + position.z));
                position += (offset * scale * ((float)i * oneOverZigs));
                particles[i].position = position;
                particles[i].color = Color.white;
                particles[i].energy = 1;

                // The -1 passed by the shorter overload keeps the prefab's particle size.
                if(particleSize > -1) particles[i].size = particleSize;
            }

            // The particles array is a copy, so changes only apply when written back.
            particleEmitter.particles = particles;
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        particleEmitter.emit = false;
        Destroy(emitter);
    }

	/// <summary>
	/// Picks the first non-null object at the target point whose BaseBehaviour construction type
	/// equals the target's, and throws a bomb from the sender to it.
	/// </summary>
	public void EmitBomb(Target target) {
		BaseBehaviour tempB = null;
		List<GameObject> toList= target.TargetPoint.GetGameObjects();
		GameObject newTg = null;
		if(toList != null && toList.Count > 0) {
			int i = 0;
			while(i < toList.Count) {
				newTg = toList[i++];
				if(newTg == null) continue;
				tempB = newTg.gameObject.GetComponent<BaseBehaviour>();
				if(tempB != null && tempB.contructionType == target.TypeObjects) {
					break;
				}
			}
		}
		// Without a match there is nothing to bomb.
		if(newTg == null || tempB == null || tempB.contructionType != target.TypeObjects) return;
		GameObject bomb = (GameObject) Instantiate(Init.bomb);
		ThrowUpResource(bomb, target.Sender.transform.position, newTg.transform.position, null);
	}

    public void ThrowUpResource(GameObject icon, Vector3 startPos, Vector3 endPos, ResourceEmitter re) {
        StartCoroutine(_ThrowUpResource(icon, startPos, endPos, re));
    }

    /// <summary>
    /// Moves an icon along an arc. Progress rises 2 per second up to 1, then 4 per second up to 2,
    /// about 0.75 seconds in all. Vector3.Slerp and Lerp clamp progress to 1, so the arc holds at
    /// its end in the second half while scale has reached its original size, growing from 0.5.
    /// </summary>
    IEnumerator _ThrowUpResource(GameObject icon, Vector3 startPos, Vector3 endPos, ResourceEmitter re) {
        bool toScale = true;

        icon.transform.position = startPos;

        float halfPath = (endPos.x-startPos.x)/2f;

        Vector3 origScale = icon.transform.localScale;
        Vector3 scalingVect = origScale;
        float acceleration = 2.0f;
        float progress = 0f;
        Vector3 scalingStartVect = new Vector3(0.5f, 0.5f, 0.5f);
		// Start and end share one depth, 2 units behind or ahead of the start depending on whether
		// the icon falls or rises.
		float z = (startPos.y > endPos.y ? (startPos.z-2f) : (startPos.z+2f));
		startPos.z = z;
		endPos.z = z;

        Vector3 sfLocalFrom = new Vector3(-halfPath, 1f, 0f);
        Vector3 sfLocalTo = new Vector3(halfPath, 0f, 0f);
        Vector3 endPos2 = startPos;
        endPos2.y = endPos.y;

        if(toScale) {
            icon.transform.localScale = scalingStartVect;
        }
        while(true) {
            if(progress <= 1f) {
                progress += Time.deltaTime*acceleration;
            } else {
                progress += Time.deltaTime*acceleration*2;
            }

			Vector3 sfLocalCur;
			Vector3 curPos;
			if(startPos.y > endPos.y) {
	            // go up
	            sfLocalCur = Vector3.Slerp(sfLocalFrom, sfLocalTo, progress);
	            sfLocalCur.x += halfPath;
	            sfLocalCur += startPos;
	            if(progress >= 1) {
	                curPos = Vector3.Lerp(sfLocalCur, endPos, progress-1);
	            } else {
	                curPos = sfLocalCur;
	            }
			} else {
	            // down
				sfLocalCur = Vector3.Slerp(sfLocalFrom, sfLocalTo, progress);
				sfLocalCur.x+=halfPath;
				// When the start is not above the end, the arc is drawn from start.x at the end's
				// height, so the icon first appears at that height.
				curPos = sfLocalCur+endPos2;
			}
			
			if(icon != null) {
				icon.transform.position = curPos;
				icon.transform.localScale = Vector3.Lerp(scalingStartVect, scalingVect, progress);
			}

			if(progress >= 2) {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        if(re != null) {
            // Spawned as a child so the ground effect follows the icon.
            AddEffectAtGround(icon, re);
        }
        
        yield return null;
		if(icon != null) {
            // The scale is reset to 1 one frame after landing, not to the scale saved at the
            // start.
            icon.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    GameObject AddTrail(GameObject icon){
        GameObject tail = (GameObject) Instantiate(Init.TailPrefab);
        if(tail != null) {
            tail.transform.parent = icon.transform;
            tail.transform.localPosition = new Vector3(0f, 0f, 1f);
        }
        return tail; 
    }
    
    /// <summary>
    /// Food gets the steam prefab, every other type the ground prefab, parented at local z 1.
    /// </summary>
    void AddEffectAtGround(GameObject icon, ResourceEmitter re) {
        GameObject ground = null;

        if(re.type == ResourceManager.ResourceType.FOOD) {
            ground = (GameObject) Instantiate(Init.SteamPrefab);
        } else {
            ground = (GameObject) Instantiate(Init.AtGroundPrefab);
        }

        if(ground != null) {
            ground.transform.parent = icon.transform;
            ground.transform.localPosition = new Vector3(0f, 0f, 1f);
        }
    }

    /// <summary>
    /// Appends the direction suffix BotBehaviour computes from the owner toward masterObject; an
    /// owner without BotBehaviour leaves the name unchanged.
    /// </summary>
    public string GetClipNameWithDirection(string clipName, GameObject owner, GameObject masterObject) {
        BotBehaviour bb = BotBehaviour.GetBotBehaviour(owner);
        if(bb != null) {
            clipName += bb.GetDirectionDouble(masterObject.transform.position);
        }
        return clipName;
    }

    public GameObject ShowDust(GameObject parentObject, float timeEnd) {
        GameObject ret = ShowDust(parentObject);

        // The dust is deactivated, not destroyed, after timeEnd seconds, and the caller still
        // holds the returned reference.
        StartCoroutine(_HideDustAfter(ret, timeEnd));

        return ret;
    }

    public GameObject ShowDust(GameObject parentObject) {
        // Without a timeout the dust stays under its parent until the caller removes it.
        GameObject effect = (GameObject) Instantiate(bigDustPrefab);
        effect.transform.parent = parentObject.transform;
        Vector3 localPos = Vector3.zero;
        localPos.z = -40f; // lower than all build

        effect.transform.localPosition = localPos;

        return effect;
    }

    IEnumerator _HideDustAfter(GameObject dust, float timeEnd) {
        float time = 0f;
        while(time < timeEnd) {
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        if(dust != null) dust.SetActiveRecursively(false);
    }

    public void TeleportDust(Vector3 pos) {
        StartCoroutine(_TeleportDust(pos));
    }

    /// <summary>
    /// Timeline: lightning 500 units upward with particle size 150 runs from 0 to 2.5 s, camera
    /// shake from 1 to 2.5 s, rockfall from 1.5 to 2.5 s.
    /// </summary>
    IEnumerator _TeleportDust(Vector3 pos) {
        Vector3 start = pos;
        pos.y += 500;

        ShowElectro(start, pos, 2.5f, 150f);
        yield return new WaitForSeconds(1);
        CrazyCamera(1.5f);
        yield return new WaitForSeconds(0.5f);
        RockfallEffect(1f);
    }

    /// <summary>
    /// Every call shares the one emitter at (0, 500, -70); if calls overlap, the earlier coroutine
    /// turns emission off and stops the sound when its own time runs out.
    /// </summary>
    public void RockfallEffect(float timeEnd) {
        if(RockfallEmit == null) {
            RockfallEmit = Instantiate(rockfallEmitter, new Vector3(0f, 500f, -70), Quaternion.identity) as GameObject;
        }
        ParticleEmitter emitter = RockfallEmit.GetComponent<ParticleEmitter>();
        emitter.emit = false;
        AudioManager.GetInstance().PlaySound("work_in_mine");
        StartCoroutine(RockfallEffect(timeEnd, emitter));
    }

    IEnumerator RockfallEffect(float timeEnd, ParticleEmitter emitter) {
        emitter.emit = true;
        float time = 0f;
        while(time < timeEnd) {
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        emitter.emit = false;
        AudioManager.GetInstance().StopSound("work_in_mine");
    }
}
