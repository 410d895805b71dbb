/*
 * Keeps timed modifiers keyed by id. Every frame it ages them, drops the expired ones and passes
 * the summed value of the rest to the subclass through UpdateValue. When the last one expires,
 * Reset restores the subclass's target and the component destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuffData {
	public string id;
	public float value;
	public float length;
	/// <summary>
	/// Counts seconds up from 0. A length of 0 or less never expires.
	/// </summary>
	public float time;
	public bool effectOnly = false;
}

public abstract class Buff : MonoBehaviour {
	public Dictionary<string, BuffData> buffs;

	private int nextBuffIndex = 1;

	public int NextBuffIndex {
		get {
			return nextBuffIndex;
		}
	}

	protected virtual void Awake() {
		buffs = new Dictionary<string, BuffData>();
	}

	protected virtual void Update() {
		float value = 0;
		// Iterates over a copy so entries can be removed from buffs inside the loop.
		Dictionary<string, BuffData> buffsForUpdate = new Dictionary<string, BuffData>(buffs);
		foreach (KeyValuePair<string, BuffData> keyValuePair in buffsForUpdate) {			
			keyValuePair.Value.time += Time.deltaTime;
			if (keyValuePair.Value.length > 0 && keyValuePair.Value.time >= keyValuePair.Value.length) {
				RemoveStack(keyValuePair.Value);
				buffs.Remove(keyValuePair.Key);
				// Returns early, so UpdateValue is not called on the frame the set becomes empty.
				if (buffs.Count <= 0) {
					Reset();					
					DestroyObject(this);
					return;
				}
			} else {
				if (!keyValuePair.Value.effectOnly)
					value += keyValuePair.Value.value;
			}
		}		
		UpdateValue(value);
	}

	public virtual void AddStack(BuffData buff) {
		if (buffs.ContainsKey(buff.id)) {
			// A duplicate id gets the counter appended as three digits, e.g. "atk" with counter 2
			// becomes "atk002". This changes the caller's BuffData id.
			buff.id += nextBuffIndex.ToString("000");			
		}
		buffs.Add(buff.id, buff);
		nextBuffIndex++;
		Debug.Log("AddStack " + Time.realtimeSinceStartup);
	}

	public virtual void AddBuff(BuffData buff) {
		if (buffs.ContainsKey(buff.id)) {
			// An existing id is replaced only if the new length exceeds its remaining time, e.g. 3
			// s left and a new length of 5 replaces it. No new sum is computed here, so the next
			// Update applies it.
			if (buff.length > (buffs[buff.id].length - buffs[buff.id].time))
				buffs[buff.id] = buff;
		} else {
			buffs.Add(buff.id, buff);
			nextBuffIndex++;

			float value = 0;
			Dictionary<string, BuffData> buffsForUpdate = new Dictionary<string, BuffData>(buffs);
			foreach (KeyValuePair<string, BuffData> keyValuePair in buffsForUpdate) {
				if (!keyValuePair.Value.effectOnly)
					value += keyValuePair.Value.value;
			}
			UpdateValue(value);
		}

		Debug.Log("AddBuff " + this.GetType() + " " + Time.realtimeSinceStartup);
	}

	public virtual void RemoveBuff(string id) {
		buffs.Remove(id);
	}

	protected virtual void RemoveStack(BuffData buff) {
		buffs.Remove(buff.id);
	}

	protected abstract void Reset();
	protected abstract void UpdateValue(float value);
}
