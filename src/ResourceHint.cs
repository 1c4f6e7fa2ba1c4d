/*
 * Shows a hover tooltip for the object this component sits on. The tooltip lists what the object
 * costs, gives and emits, plus any marker records. OnMouseEnter and OnMouseExit set a countdown,
 * and when Update runs it out it calls ShowHint or HideHint. ShowHint puts a hint prefab under
 * this object and writes the caption. It stacks resource rows downward, scales the background to
 * fit them, registers with MainBuilding and then places the hint. HideHint destroys the hint.
 * _resDic and _valDic keep the cost row's text meshes and amounts, so OnHintResourceUpdate can
 * recolour them while the hint is open.
 */
using UnityEngine;
using System.Collections.Generic;

//<Resource Tip>
[AddComponentMenu("Epic Journey/Prefabs/System/Hint/ResourceHint")]
public class ResourceHint : MonoBehaviour 
{	
	/// <summary>
	/// When true, Start turns useForceHintPosition off, so hintPosition is used only by the editor
	/// gizmo.
	/// </summary>
	public bool ResetUseForceHintPosition = true;
	
	private Color colorAvailable = Color.black;
	private Color colorUnavailable = Color.red;
	
	private bool mouseOver;
	/// <summary>
	/// Start loads this from config as "game.hint.delay". The first countdown ends with the mouse
	/// not over the object, so it calls HideHint once.
	/// </summary>
	private float delay = 0.5f;
	private float showDelay = 0.5f;
	private float hideDelay = 0.2f;
	
	/// <summary>
	/// Offset from transform.position, used by GetGlobalPosition and the gizmo when
	/// useForceHintPosition is set.
	/// </summary>
	public Vector2 hintPosition;
	public bool useForceHintPosition;
	private float localHintLayer;
	private float globalHintLayer;
	/// <summary>
	/// Vertical step between hint rows. ScaleHint also multiplies it by the row count to get the
	/// background height.
	/// </summary>
	private float lineHeight = 25;
	
	private GameObject hint;
	private GameObject hintBackground;
	/// <summary>
	/// Stops ShowHint from building a second set of rows while one is already open.
	/// </summary>
	private bool isShown;
	/// <summary>
	/// True only when ShowProgressBar itself made the emitter's bar visible, so HideProgressBar
	/// hides only a bar this hint opened.
	/// </summary>
	private bool IsHideProgressBar;
	private GameObject description;
	private List<GameObject> hintLines = new List<GameObject>();

	private Dictionary<ResourceManager.ResourceType, int> _valDic = new Dictionary<ResourceManager.ResourceType, int>();
	private Dictionary<ResourceManager.ResourceType, tk2dTextMesh> _resDic = new Dictionary<ResourceManager.ResourceType, tk2dTextMesh>();
	/// <summary>
	/// ShowHint resets this to true, and AddLine clears it on any cost the player can't pay. The
	/// caption colour is read from it.
	/// </summary>
	private bool IsResourcesEnough;
	
	private tk2dSprite _hintBackgroundSprite;
	private tk2dTextMesh _caption;
	
	private SelectionManager _sm;

	private DialogManager _dm;
	
	private string _levelText = null;
	
	private void OnDrawGizmos()
	{
		if (useForceHintPosition)
		{
			Gizmos.DrawIcon(new Vector3(hintPosition.x, hintPosition.y, 0) + transform.position, "typeicon.png");
		}		
	}

	private void Start()
	{
		// Config is loaded before the flag reset, so configured delays apply from the first frame.
		GetConfig();
		if (ResetUseForceHintPosition)
		{
			useForceHintPosition = false;
		}
		_levelText = LocalizationManager.GetInstance().Get("action.improve.level");
	}

	private void Update ()
	{
		// The singletons are fetched lazily every frame until they exist.
		if(_sm == null) {
			_sm = SelectionManager.GetInstance();
		}
		if(_dm == null) {
			_dm = DialogManager.GetInstance();
		}
		
		// While the selection is locked the countdown is frozen, so a pending show or hide waits
		// until the lock is released.
		if (_sm != null && _sm.IsLocked) {
			return;
		}
		if (delay > 0)
		{
			delay -= Time.deltaTime;
			//show or hide hint when delay expired
			if (delay <= 0)
			{
				// The hint opens only if the pointer is still over the object and no dialog is
				// talking. If there is no DialogManager, talking is not checked.
				if (mouseOver && ((_dm != null && !_dm.IsStillTalking()) || _dm == null))
				{
					// A child named "Marker(Clone)" suppresses the hint entirely.
					if (MarkerNotFound()) {
						ShowHint();
					}
				}
				else 
				{
					HideHint();
				}
			}
		}
	}
	
	private bool MarkerNotFound() {
		return transform.FindChild("Marker(Clone)") == null;
	}

	private void OnMouseEnter()
	{
		delay = showDelay;
		mouseOver = true;
	}
	
	private void OnMouseExit()
	{
		delay = hideDelay;
		mouseOver = false;
	}
	
	/// <summary>
	/// Only types on the tracked cost row react. After HideHint clears the dictionaries, this does
	/// nothing. The stored amount is re-checked, and the caption turns red if any tracked mesh is
	/// red.
	/// </summary>
	public void OnHintResourceUpdate(ResourceManager.ResourceType type)
	{
		tk2dTextMesh mesh = null;
		if(_resDic.TryGetValue(type, out mesh)) {
			mesh.color = IsAvailable(type, _valDic[type]) ? colorAvailable : colorUnavailable;
			bool flag = false;
			foreach(KeyValuePair<ResourceManager.ResourceType, tk2dTextMesh> kv in _resDic) {
				// The loop stops at the first unavailable mesh, because one is enough to colour
				// the caption red.
				flag = flag || (kv.Value.color == colorUnavailable);
				if (flag) {
					break;
				}
			}
			_caption.color = flag ? colorUnavailable : colorAvailable;
			mesh.Commit();
			_caption.Commit();
		}
	}
	
	public void ShowHint()
	{
		if (isShown)
		{
			return;
		}
		
		// Reset before rows are added, so AddLine can clear it for this build only.
		IsResourcesEnough = true;
		hint = GetOrCreateHint();
		isShown = true;
		
		ShowProgressBar();
		
		
		hint.SetActiveRecursively(true);
		
		//Add description in hint
		AddDescription();
		
		// The description is always the first entry, so ScaleHint measures it along with the
		// resource rows.
		hintLines.Clear();
		
		hintLines.Add(description);
		
		// x is the left inset of every row. y is walked downward as rows are added.
		float x = 10;
		float y = 0;
		// Objects described as "npc.trader" get only the caption and no resource rows.
		if(BaseBehaviour.GetBaseBehaviour(gameObject).description != "npc.trader") {

			// Example: a description at y -20 gives y -30 here, and the first row then lands at
			// -55 with lineHeight 25.
			y = description.transform.localPosition.y - 10;
			
			//Add Require resources in hint
				ResourceRequire rr = ResourceRequire.GetResourceRequire(gameObject);
				if (rr != null)
				{
						y -= lineHeight;
						// The cost row is not a "hint.give" row, so AddLine resets and refills the
						// tracked dictionaries with it.
						AddLine(rr.needResourceTypeAndAmount, rr.actName, x, y);
				}

			
			//Add resources what produce current object in hint
			
			
			Resource resource = gameObject.GetComponent<Resource>();
			if (resource != null && resource.Count > 0)
			{
				
				Dictionary<ResourceManager.ResourceType, int> dict = new Dictionary<ResourceManager.ResourceType, int>();
				
				// The worker row is shown only when there is no cost row. It is also checked
				// against the player's total workers, so it can turn the hint red.
				if (rr == null)
				{
					MasterObject mo = gameObject.GetComponent<MasterObject>();
					if (mo != null && mo.WorkerCount > 0)
					{
						y -= lineHeight;						
						dict.Add(ResourceManager.ResourceType.WORKER, mo.WorkerCount);
						AddLine(dict, resource.actName, x, y);
					}
				}
				
				y -= lineHeight;
				// The same dictionary is reused for the give row after the worker row has been
				// drawn.
				dict.Clear();
				dict.Add(resource.Type, resource.Count);
				// "hint.give" rows are always drawn in the available colour and are never tracked.
				AddLine(dict, "hint.give", x, y);
			}
	
				ResourceGiver rg = ResourceGiver.GetResourceGiver(gameObject);
				if (rg != null)
				{
					y -= lineHeight;
					AddLine(rg.giveResourceTypeAndAmount, rg.actName, x, y);
				}

			
			ResourceEmitter re = gameObject.GetComponent<ResourceEmitter>();
			if (re != null && re.amount > 0)
			{
				y -= lineHeight;						
				Dictionary<ResourceManager.ResourceType, int> dict = new Dictionary<ResourceManager.ResourceType, int>();
				dict.Add(re.type, re.amount);
				AddLine(dict, "hint.give", x, y);
			}
			
			//		Add marker hint
			MarkerHint mh = gameObject.GetComponent<MarkerHint>();
			if (mh != null) 
			{
				y -= lineHeight;
				// AddLineMarker draws two rows 30 units apart. Here y advances by one lineHeight
				// for them.
				AddLineMarker(mh.bestTime, mh.medal, x, y);
			}

			//Add description in hint
			AddDescription();
		}
			
		//Scale hint background
		ScaleHint(x, y);
		
		// The open hint is registered so MainBuilding knows which object is showing one.
		if (MainBuilding.GetInstance()!=null)
		{
			MainBuilding.GetInstance().RegisterActiveHiht(gameObject);
		}
		
		
		//Set hint position
		SetHintPosition();										
	}
	
	/// <summary>
	/// The tracked dictionaries are cleared and the hint unregistered even when no hint exists.
	/// </summary>
	public void HideHint()
	{
		if (MainBuilding.GetInstance()!=null)
		{
			MainBuilding.GetInstance().RegisterActiveHiht(null);
		}
		
		_resDic.Clear();
		_valDic.Clear();
		if (hint == null)
		{
			return;
		}

		hint.SetActiveRecursively(false);
		isShown = false;
		
		//hide progress bar if it show on mouse move
		HideProgressBar();
		// Unity treats destroyed objects as equal to null. So the cached description and
		// hintBackground are looked up again in the next instantiated hint.
		Destroy(hint);
	}
	
	public void ShowProgressBar()
	{
		ResourceEmitter re = GetComponent<ResourceEmitter>();
		if (re != null)
		{
			// If the bar was already visible, the flag is false and HideProgressBar leaves that
			// bar alone.
			IsHideProgressBar = !re.GetProgressBar().IsShow();
			if (IsHideProgressBar)
			{
				re.GetProgressBar().Show(gameObject);
			}
		}											
	}
	
	public void HideProgressBar()
	{
		ResourceEmitter re = GetComponent<ResourceEmitter>();
		if (re != null && IsHideProgressBar)
		{
			re.GetProgressBar().Hide();
		}												
	}
	
	/// <summary>
	/// The hint is made a child of this object at zero local offset, so local positioning is
	/// relative to the object.
	/// </summary>
	private GameObject GetOrCreateHint()
	{
		if(hint == null)
		{
			hint = Instantiate(Init.HintPrefab) as GameObject;
			hint.transform.position = Vector3.zero;
			hint.transform.parent = transform;
			hint.transform.localPosition = Vector3.zero;
		}
		
		return hint;
	}
	
	private void SetHintPosition()
	{
		if(hint == null)
		{
			return;
		}
		
		if (useForceHintPosition)
		{
			hint.transform.position = GetGlobalPosition();
		}
		else 
		{
			hint.transform.localPosition = GetLocalPosition();
		}
		
		// After positioning, the whole hint tree is handed to Util.SetGlobalZLayer with -82.
		Util.SetGlobalZLayer(hint, -82);
	}
	/// <summary>
	/// Checks whether a sprite is one of the given array by reference.
	/// </summary>
	private bool test(tk2dSprite sprite, tk2dSprite[] sprites) {
		foreach(tk2dSprite ts in sprites) {
			if(ts == sprite) {
				return true;
			}
		}
		return false;
	}
		/// <summary>
		/// Finds the object's own visible sprite, skipping the hint's sprites, "shadow_sprite" and
		/// "idle_sleep". It puts the hint above that sprite's scaled height plus 10 plus half the
		/// background height, then keeps it on screen.
		/// </summary>
		private Vector3 GetLocalPosition()
		{
			float y = GetHintSpriteBounds().size.y;
			
			Vector3 pos = Vector3.zero;
		
			tk2dSprite[] sprites = hint.GetComponentsInChildren<tk2dSprite>();
	
				// Because the hint is a child, this lookup may return one of the hint's own
				// sprites.
				tk2dSprite sprite = hint.transform.parent.gameObject.GetComponent<tk2dSprite>();
				if (sprite == null)
				{
					sprite = hint.transform.parent.gameObject.GetComponentInChildren<tk2dSprite>();
				}
				
				tk2dAnimatedSprite asprite = hint.transform.parent.gameObject.GetComponentInChildren<tk2dAnimatedSprite>();
				Transform g = hint.transform.parent.gameObject.transform.FindChild("shadow_sprite");
				Transform s = hint.transform.parent.gameObject.transform.FindChild("idle_sleep");
				
				// If the sprite belongs to the hint, the first sprite on the object that is
				// neither the hint's nor the shadow is used instead.
				if(test(sprite, sprites)) {
					tk2dSprite[] ss = hint.transform.parent.gameObject.GetComponentsInChildren<tk2dSprite>();
					foreach(tk2dSprite ts in ss) {
						if(!test(ts, sprites)) {
							if(ts.transform != g) {
								sprite = ts;
								break;
							}
						}
					}
					if(sprite.transform == g)
						sprite = null;
					if(sprite == null) {
						// When the only animated sprite is the sleep one, another animated sprite
						// is taken. If none exists, none is used.
						if(asprite != null && s != null && asprite == s.GetComponent<tk2dAnimatedSprite>()) {
							tk2dAnimatedSprite[] sss = hint.transform.parent.gameObject.GetComponentsInChildren<tk2dAnimatedSprite>();
							foreach(tk2dAnimatedSprite ts in sss) {
								if(ts.transform != s) {
									asprite = ts;
									break;
								}
							}
							if(asprite.transform == s)
								asprite = null;
						}
					}
				}
				
				float spritey;
				if(asprite != null) {
					// The animated sprite's mesh height wins. It is scaled by the static sprite's
					// transform when one was found.
					spritey = asprite.mesh.bounds.size.y * (sprite != null ? sprite.transform : asprite.transform).localScale.y;		
				}	else
				if(sprite != null) {
					spritey = (sprite.mesh.bounds.size.y * sprite.transform.localScale.y);		
				} else {
					Logger.LogWarning(">Sprite not found!");
					// With no sprite at all, the collider's width stands in for the height.
					spritey = hint.transform.parent.gameObject.collider.bounds.size.x;				
				}
				// Example: spritey 60 and a background height 40 give 60 + 10 + 20 = 90.
				pos.y = spritey + 10 + y / 2;				
			
			Vector3 storagePos = StoragePos(pos);
			return storagePos;
		}
		
		/// <summary>
		/// Converts the local point to screen space and shifts it back inside the camera rect with
		/// a 20-pixel margin.
		/// </summary>
		private Vector3 StoragePos(Vector3 val)
	{

		Vector3 world = hint.transform.TransformPoint (val);
		Vector3 screen = Camera.main.WorldToScreenPoint (world);
		if (hintBackground == null) {
			hintBackground = hint.transform.FindChild ("hintBg").gameObject;
		}
		float ax = hintBackground.renderer.bounds.size.x;
		float ay = hintBackground.renderer.bounds.size.y;
			
		Rect camap = Camera.main.pixelRect;
		Vector3 vector3 = val;
		float xx = screen.x + ax;
		float yy = screen.y + ay;
		if (xx > camap.xMax - 20.0f)
			vector3.x -= -camap.xMax + xx + 20.0f;
		if (yy > camap.yMax - 20.0f)
			vector3.y -= -camap.yMax + yy + 20.0f;
		if (screen.x < 20.0f)
			vector3.x += 20.0f - screen.x + ax / 2.0f;
		if (screen.y < 20.0f)
			vector3.y += 20.0f - screen.y + ay / 2.0f;
			
		return vector3;
	}
	/// <summary>
	/// The forced position is the world offset raised by the full background height.
	/// </summary>
	private Vector3 GetGlobalPosition()
	{
		float y = GetHintSpriteBounds().size.y;
		
		Vector3 pos = new Vector3(hintPosition.x, hintPosition.y, 0) + transform.position;
		pos.y += y;
		
		return pos;
	}
	
	/// <summary>
	/// The background sprite's bounds are cached on first use. The 80x100 box is the fallback when
	/// no background is found.
	/// </summary>
	private Bounds GetHintSpriteBounds()
	{
		if (_hintBackgroundSprite != null)
		{
			return _hintBackgroundSprite.renderer.bounds;
		}
		
		if (hintBackground == null)
		{
			hintBackground = hint.transform.FindChild("hintBg").gameObject;
		}
		
		if (hintBackground != null)
		{
			_hintBackgroundSprite = hintBackground.GetComponent<tk2dSprite>();
			return _hintBackgroundSprite.renderer.bounds;
		}
		
		Vector3 v3Center = Vector3.zero;
		Vector3 v3Size = new Vector3(80, 100);
		return new Bounds(v3Center, v3Size);
	}
	
	/// <summary>
	/// Called twice by ShowHint: first with the reset flag, then after the rows. The second call
	/// repaints the caption red if any cost row failed.
	/// </summary>
	private void AddDescription()
	{
		if (description == null)
		{
			description = hint.transform.FindChild("description").gameObject;
		}
		
		//will avoid unnecessary call BaseBehaviour.GetBaseBehaviour 3 times in cycle
		BaseBehaviour bb = BaseBehaviour.GetBaseBehaviour(gameObject);
		string aDesc = bb.description;
		string bonusStr = string.Empty;
		
		if (bb.actions != null && bb.defaultActIdx < bb.actions.Length)
		{
			BaseAction aba = bb.actions[bb.defaultActIdx];
			
			//Build
			if (aba is BuildConstructionAction)
			{
				// For build actions the caption names the action, not the object.
				aDesc = aba.description;
			}
			
			//Upgrade
			if (aba is ImproveBuildingAction)
			{
				// For upgrades the current UpgradeLevel is appended in brackets after the
				// localized level label.
				bonusStr = "(" + _levelText + " " + bb.UpgradeLevel + ")";
			}
		}

		_caption = description.GetComponent<tk2dTextMesh>();
		// A trailing space is added even when bonusStr is empty.
		_caption.text = LocalizationManager.GetInstance().Get(aDesc) + " " + bonusStr;
		_caption.color = IsAvailable() ? colorAvailable : colorUnavailable;
		_caption.Commit();
	}

//marker hint
	private void AddLineMarker(float time, MarkerHint.MedalType medal, float x, float y) {

		Logger.Log ("-->MarkerHint:"+time+" medal: "+medal);
		// A time of -1 or no medal means there is no record, so no rows are drawn.
		if(time == -1 || medal == MarkerHint.MedalType.NONE)
			return;

		// Row 0 shows the best time and row 1 the medal, placed 30 units lower.
		for(int i = 0; i < 2; i++) {
			GameObject line = Instantiate(Init.HintLinePrefab) as GameObject;
			line.transform.parent = hint.transform;
			hintLines.Add(line);
	
			Vector3 v3 = Vector3.zero;
			v3.x = x;
			v3.y = y - i * 30;
			v3.z = -1f;
			line.transform.localPosition = v3;
			
			tk2dTextMesh textMesh = line.transform.FindChild("text").GetComponent<tk2dTextMesh>();
			if(i == 0)
				textMesh.text = LocalizationManager.GetInstance().Get("hint.marker.time");
			else
				textMesh.text = LocalizationManager.GetInstance().Get("hint.marker.medal");
			
			textMesh.Commit();
			
			
			GameObject resources = line.transform.FindChild("resources").gameObject;
			
			GameObject icon;
			if(i == 0)
				icon = Instantiate(Init.HintIconPrefab) as GameObject;
			else
				icon = Instantiate(Init.HintIconMarkerPrefab) as GameObject;
			icon.transform.parent = resources.transform;
			
			
			Vector3 posIcon = new Vector3(0, 0, 0);
			icon.transform.localPosition = posIcon;
			
			tk2dSprite sprite = icon.GetComponent<tk2dSprite>();
			if(i == 0) {
				sprite.spriteId = sprite.GetSpriteIdByName("time");
			} else {
				switch(medal) {
				case MarkerHint.MedalType.GOLD:
					sprite.spriteId = sprite.GetSpriteIdByName("gold_medal");
					// These returns leave the whole method, so the medal icon gets no Line1 text
					// and the loop ends.
					return;
				case MarkerHint.MedalType.SILVER:
					sprite.spriteId = sprite.GetSpriteIdByName("silver_medal");
					return;
				case MarkerHint.MedalType.BRONZE:
					sprite.spriteId = sprite.GetSpriteIdByName("bronze_medal");
					return;
				}
			}
			
			GameObject go = icon.transform.FindChild("Line1").gameObject;
			tk2dTextMesh tm = go.GetComponent<tk2dTextMesh>();
			tm.text = floatToTime(time);
			tm.color = colorAvailable;
			tm.Commit();
		}
	}

	/// <summary>
	/// Example: 3725 gives hours "1", num 125, minutes "02" and seconds "05", so "1:02:05". The int
	/// cast drops fractions, and integer division makes Ceil have no effect. Hours are not
	/// zero-padded.
	/// </summary>
	public static string floatToTime(float time)
	{
		string retValue; 

		string hours = Mathf.FloorToInt(time / (60 *60)).ToString();
		int num = (int)time % (60 *60);
		
		string min = Mathf.Ceil(num / 60).ToString();
		if(min.Length == 1)
			min = "0" + min;
		
		string sec = Mathf.Ceil(num % 60).ToString();
		if(sec.Length == 1)
			sec = "0" + sec;

		retValue = hours + ":" + min + ":" + sec;
		return retValue;
	}



	
	/// <summary>
	/// Builds one row: the localized label, then one icon per resource laid out left to right, each
	/// spaced 40 plus the width of the previous amount text.
	/// </summary>
	private void AddLine(Dictionary<ResourceManager.ResourceType, int> resources, string text, float x, float y)
	{
		GameObject line = Instantiate(Init.HintLinePrefab) as GameObject;
		line.transform.parent = hint.transform;
		hintLines.Add(line);

		Vector3 v3 = Vector3.zero;
		v3.x = x;
		v3.y = y;
		v3.z = -1f;
		float vspace = 40;
		line.transform.localPosition = v3;
		
		tk2dTextMesh textMesh = line.transform.FindChild("text").GetComponent<tk2dTextMesh>();
		textMesh.text = LocalizationManager.GetInstance().Get(text);
		textMesh.Commit();
		
		GameObject resources_go = line.transform.FindChild("resources").gameObject;

		float resX = 0;
		
		// Each non-give row replaces the tracked set, so only the last such row reacts to
		// OnHintResourceUpdate.
		if (text != "hint.give")
		{
			_resDic.Clear();
		}
		
		if (text != "hint.give")
		{
			_valDic.Clear();
		}

		float textX;
		float resY;

		foreach (KeyValuePair<ResourceManager.ResourceType, int> res in resources) {
			// Zero or negative amounts get no icon.
			if (res.Value < 1) 
			{
				continue;
			}

			// Give rows never count as unaffordable, so they cannot turn the caption red.
			bool isAva = IsAvailable (res.Key, res.Value) || (text == "hint.give");
			if (!isAva) {
				IsResourcesEnough = false;
			}

			GameObject icon = Instantiate (Init.HintIconPrefab) as GameObject;
			icon.transform.parent = resources_go.transform;
			var posIcon = new Vector3 (resX, 0, 0);
			icon.transform.localPosition = posIcon;

			tk2dSprite sprite = icon.GetComponent<tk2dSprite> ();
			sprite.spriteId = sprite.GetSpriteIdByName (Util.GetResourceSprite (res.Key));
			GameObject go = icon.transform.FindChild ("Line1").gameObject;
			tk2dTextMesh mesh = go.GetComponent<tk2dTextMesh> ();
			mesh.text = res.Value.ToString ();
			mesh.color = isAva ? colorAvailable : colorUnavailable;
			mesh.Commit ();
		
			if (text != "hint.give") {
				_resDic.Add (res.Key, mesh);
				_valDic.Add (res.Key, res.Value);
			}

			mesh.CalcSize (out textX, out resY);

			// Example: an amount text 18 wide moves the next icon from 0 to 58.
			resX += vspace + textX; 
		}
	}


	
	/// <summary>
	/// Measures the widest row and counts the rows, then scales the background to fit. The current
	/// background size is the prefab's own size, because each hint is freshly instantiated.
	/// </summary>
	private void ScaleHint(float x, float y)
	{
		if (hintBackground == null)
		{
			hintBackground = hint.transform.FindChild("hintBg").gameObject;
		}
		
		float xHint = hintBackground.renderer.bounds.size.x;
		float yHint = hintBackground.renderer.bounds.size.y;
		
		Bounds bounds;
		
		int linesCount = 1;
		
		float textLength = 0;
		float lineLength = 0;
		float iconLength = 0;
		float maxIconLength = 0;
		float res_iconLength = 0;
		
		Transform resourc;

		Transform textTr;
		
		foreach (GameObject go in hintLines) 
		{					
			if (go == null) 
			{
				continue;
			}
			
			// Rows with their own renderer, such as the caption, add only width and are not
			// counted in linesCount.
			if (go.renderer != null)
			{
				bounds = go.renderer.bounds;
				lineLength = Mathf.Max(bounds.size.x, lineLength);
				
				continue;
			}
			
			iconLength = 0;
			
			resourc = go.transform.FindChild("resources");
			if (resourc != null)
			{
				res_iconLength = 0;
				
				BoxCollider r_box;
				Transform r_text;
				foreach (Transform res in resourc.transform)
				{
					r_box = res.GetComponent<BoxCollider>();
					if (r_box != null)
					{
						// Each icon adds its box width minus 5. The widest amount text is added
						// once per row.
						iconLength += r_box.size.x - 5;
					}
					
					r_text = res.transform.FindChild("Line1");
					if (r_text != null)
					{
						res_iconLength = Mathf.Max(r_text.renderer.bounds.size.x, res_iconLength);
					}
				}
				iconLength += res_iconLength;		  
			}
			maxIconLength = Mathf.Max(iconLength, maxIconLength);
			textTr = go.transform.FindChild("text");
			if (textTr != null)
			{
				bounds = textTr.renderer.bounds;
				textLength = Mathf.Max(bounds.size.x, textLength);
			}
			
			// Counting starts at 1, so the height keeps one spare lineHeight.
			linesCount++;
		}
		
		lineLength = Mathf.Max(textLength + maxIconLength, lineLength);		
		// textLength is reused as half the icon-minus-text width difference and shifts the
		// background sideways.
		textLength = maxIconLength - textLength;
		textLength /= 2;
		
		float yRes = linesCount * lineHeight;
		
		// Example: needed width 200 on a 100-wide background gives a scale of 2.04, the 0.04 being
		// padding.
		float xScale = lineLength / xHint + 0.04f;
		float yScale = yRes / yHint + 0.07f;

		hintBackground.transform.localScale = new Vector3(xScale, yScale, 1);
		
		Vector3 pos = hintBackground.transform.localPosition;
		pos.x += textLength;
		hintBackground.transform.localPosition = pos;
		
		foreach (GameObject go in hintLines)
		{
			if (go.renderer != null)
			{
				// Rows with a renderer are re-aligned to the background's new x and pulled
				// slightly forward in z.
				go.transform.localPosition = new Vector3(pos.x, go.transform.localPosition.y, -0.001f);
			}
		}
	}
		
	private bool IsAvailable()
	{
		return IsResourcesEnough;
	}
	
	/// <summary>
	/// Workers and soldiers are checked against their totals.
	/// </summary>
	private static bool IsAvailable(ResourceManager.ResourceType type, int value)
	{
		if (type == ResourceManager.ResourceType.WORKER)
			type = ResourceManager.ResourceType.TOTAL_WORKER;
		if (type == ResourceManager.ResourceType.SOLDIER)
			type = ResourceManager.ResourceType.TOTAL_SOLDIER;
		return MainBuilding.GetInstance().HasResource(type, value);
	}
				
	/// <summary>
	/// Each parameter is read with the field's current value passed along, and that value is used
	/// as the fallback when the key is missing.
	/// </summary>
	private void GetConfig()
	{
		localHintLayer = ConfigManager.GetInstance().GetFloatGameParam("game.hint.layer.local", localHintLayer);
		globalHintLayer = ConfigManager.GetInstance().GetFloatGameParam("game.hint.layer.global", globalHintLayer);
		delay = ConfigManager.GetInstance().GetFloatGameParam("game.hint.delay", delay);
		showDelay = ConfigManager.GetInstance().GetFloatGameParam("game.hint.delay.show", showDelay);
		hideDelay = ConfigManager.GetInstance().GetFloatGameParam("game.hint.delay.hide", hideDelay);
		lineHeight = ConfigManager.GetInstance().GetFloatGameParam("game.hint.delay.line.height", lineHeight);
	}	

}
