/*
 * Task atom built from the task atoms on its child objects, sorted by object name in Start.
 * IsCompleted polls each child, notifies and drops newly completed ones, and reports true once
 * every child left is marked completed. The group's own OnTaskComplete destroys it. GetPos lays
 * children out as goal texts along y -390, and UpdateAtomPos slides visible ones into new slots
 * over one second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple task that consist of some atomic tasks.
/// Asks every atomic task for status every frame.
/// It completes when all atomic tasks are completed.
/// Destroys itself when completed.
/// </summary>
public class TaskGroup : TaskAtom
{
	public TaskGroup() {}
		private List<TaskAtom> TaskAtoms;

	public static int SortByGameObjectName(Component c1, Component c2) {
		return string.Compare(c1.gameObject.name, c2.gameObject.name);
	}
	
	void Start () 
	{
		TaskAtoms = new List<TaskAtom>();
		// The group's own TaskAtom is among these, hence the check below.
		TaskAtom[] ta = base.GetComponentsInChildren<TaskAtom>();
		for (int i = 0; i < ta.Length; i++) 
		{
			if (ta[i].gameObject != base.gameObject) {
				TaskAtoms.Add(ta[i]);
			}
		}
		TaskAtoms.Sort(SortByGameObjectName);

		UpdateGoalTexts();
	}
	
    public override bool IsCompleted()
    {   
         // Returns false until Start has built the list.
         if (TaskAtoms == null)
        {
            return false;
        }

        if (TaskAtoms.Count > 0) 
		{    
			for (int i = 0; i < TaskAtoms.Count; i++)
			{
				TaskAtom t = TaskAtoms[i];
				
				// A newly completed child is removed and notified; decrementing i keeps the child
				// that shifts into this slot from being skipped. Children with markAsCompleted set
				// stay in the list and count as done.
				if (t.IsCompleted() && !t.markAsCompleted) {
                    TaskAtoms.Remove(t);
                    i--;
					t.OnTaskComplete();
				}
			}
			foreach(TaskAtom t in TaskAtoms) 
			{
				if (!t.markAsCompleted) {
					return false;
				}
			}
			return true;
		}
		// An empty group counts as complete.
		return true;
    }

	public override void OnTaskComplete() {
		Destroy(base.gameObject);
	}

	public void UpdateGoalTexts() {
		
		int i =0;
		for (int count = (TaskAtoms.Count), index =0; index < count; index++)
		{
		    var tm = TaskAtoms[index].GetComponent<tk2dTextMesh>();
		    string originalText = LocalizationManager.GetInstance().Get(TaskAtoms[index].Description);

			// maxChars allows 10 characters beyond the localized text.
			tm.maxChars = 10 + originalText.Length;
			tm.text = originalText;		
			tm.Commit();
			
			// Description now holds the localized text, which UpdateStatus later extends with the
			// status.
			TaskAtoms[index].Description = tm.text;

			TaskAtoms[index].gameObject.transform.position = GetPos(index, ref i);
			if (TaskAtoms[index].isHide)
			{
				Renderer[] comp = TaskAtoms[index].gameObject.GetComponentsInChildren<Renderer>();
				foreach (var renderer in comp)
				{
					renderer.enabled = false;
				}
            }
		}
	}
	
	public void UpdateAtomPos() {
		int i =0;
		
		for (int count = (TaskAtoms.Count), index =0; index < count; index++)
        {
			if (!TaskAtoms[index].isHide)
			{
				// Only the first three visible atoms move, matching the three slots GetPos has for
				// larger groups.
				if(i>2) {
					break;
				}
	            StartCoroutine(SetPos(TaskAtoms[index].gameObject.transform.position,
	                                  GetPos(index,ref i), TaskAtoms[index],1));
				
			}
					
        }
	}
	
	/// <summary>
	/// Returns the atom's position with y -390 and an x picked from the atom count and slot j,
	/// advancing j. With three or more atoms, slots 0, 1 and 2 sit at -400, centred (text 100 wide
	/// gives -50) and right-aligned at 400. With two, slot 0 ends at -40 and slot 1 starts at 40. A
	/// single atom ends at 110.
	/// </summary>
	private Vector3 GetPos( int index, ref int j) {
		float x, y;
		float distanceBetweenAtom = 40;
		float tmpPos = 0;		
		Vector3 pos = TaskAtoms[index].gameObject.transform.position;
		tk2dTextMesh textMesh = TaskAtoms[index].GetComponent<tk2dTextMesh>();
		textMesh.CalcSize(out x, out y);

		if (TaskAtoms.Count>=3) {
			switch(j) {
			case 0:
				tmpPos =  -400;
				break;
			case 1:
				tmpPos =  -x/2;
				break;
			case 2:
				tmpPos =  400 - x;
				break;
				
			}
			j = j+1;
		} else if (TaskAtoms.Count == 2) {
			
			tmpPos = (-1+j*2) * distanceBetweenAtom + x * (j-1);
			
			j = j+1;
		} else if (TaskAtoms.Count == 1 ) {
				tmpPos = 110 - x;
		}
		pos.x = tmpPos;
		pos.y = -390;
		Logger.Log("pos["+index+"]:"+pos);
		return pos;
	}

    /// <summary>
    /// Coroutine that moves the atom linearly from fromPos toward toPos over time seconds, one step
    /// per frame.
    /// </summary>
    public IEnumerator SetPos(Vector3 fromPos, Vector3 toPos, TaskAtom go, float time)
    {
        float tc = 0f;
        float ta = 0f;
        while (tc < 1)
        {
            go.transform.position = Vector3.Lerp(fromPos, toPos, tc);
            ta += Time.deltaTime;
            tc = ta / time;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Plays the star track over every child without fading them out.
    /// </summary>
    public void HightLightTasks() {
        foreach(TaskAtom a in TaskAtoms) {
            a.HighlightAtom(false);
        }
    }
}
