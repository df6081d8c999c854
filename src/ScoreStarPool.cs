/*
 * Keeps one inactive template per ScoreStar.State, prepared once with SetStatic, plus a queue of
 * reusable clones for each state, keyed by the enum's integer value. GetStar reuses a queued star
 * or clones that state's template, then activates it and detaches it from the pool. ReleaseStar
 * parents the star back under the pool, deactivates it and queues it under its StaticState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ScoreStarPool : PersistentSingletonMonoBehaviour<ScoreStarPool> {
	[SerializeField]
	private ScoreStar scoreStar;

	private Dictionary<int, ScoreStar> cloneInstanceByState = new Dictionary<int, ScoreStar>();
	private Dictionary<int, Queue<ScoreStar>> poolByState = new Dictionary<int, Queue<ScoreStar>>();

	protected override void OnFirstLoad() {
		foreach (ScoreStar.State state in Enum.GetValues(typeof(ScoreStar.State))) {
			int stateInt = (int)state;
			ScoreStar template = scoreStar.InstantiateGameObject();
			template.SetStatic(state);
			template.gameObject.SetActive(false);
			template.transform.parent = transform;
			cloneInstanceByState[stateInt] = template;
			poolByState[stateInt] = new Queue<ScoreStar>();
		}
	}

	public ScoreStar GetStar(ScoreStar.State state) {
		int stateInt = (int)state;
		Queue<ScoreStar> stateQueue = poolByState[stateInt];
		ScoreStar star;
		if (stateQueue.Count > 0) {
			star = stateQueue.Dequeue();
		} else {
			// The clone comes from the prepared template, so its shape components are already
			// stripped and its inner star scale is already set. StaticState is an auto-property
			// without SerializeField, so it is set here explicitly. The clone is kept across scene
			// loads so it can be released back to the pool later.
			star = cloneInstanceByState[stateInt].InstantiateGameObject();
			star.StaticState = state;
			DontDestroyOnLoad(star.gameObject);
		}
		star.gameObject.SetActive(true);
		// The returned star is a root object, no longer under the pool.
		star.transform.parent = null;
		return star;
	}

	public void ReleaseStar(ScoreStar star) {
		star.transform.parent = transform;
		star.gameObject.SetActive(false);
		// The queue is chosen from StaticState, so a star whose StaticState was changed lands in
		// that state's queue.
		int stateInt = (int)star.StaticState;
		poolByState[stateInt].Enqueue(star);
	}
}
