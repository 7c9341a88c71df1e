/*
 * Decides whether a level obstacle is present for the level generator's current variation, and
 * registers anchor-tagged objects with the nearest enclosing pattern. Awake resolves the
 * generator, the pattern and an optional safety bridge, then runs the check once; OnActivated runs
 * it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObstacleController : MonoBehaviour
{
	private void Awake()
	{
		this.lg = (UnityEngine.Object.FindObjectOfType(typeof(LevelGenerator)) as LevelGenerator);
		this.patternController = this.FindAppropriatePatternController(base.gameObject);
		this.sbc = base.GetComponent<SafetyBridgeController>();
		this.ActivateGameObjects(true);
	}

	private void Start()
	{
	}

	private void OnSpawned()
	{
	}

	private void OnActivated()
	{
		this.ActivateGameObjects(false);
	}

	public bool ActivateGameObjects(bool isAwake)
	{
		// The variation check comes first: a disallowed obstacle is deactivated and returns false.
		// Otherwise it is activated when it has no safety bridge or bridges are on, and is left as
		// it is in any other case.
		if (!this.HasVariation(this.lg.currentVariation))
		{
			base.gameObject.SetActive(false);
			return false;
		}
		if (this.sbc == null || SWGM.shared.gsc.safetyBridgesAreOn)
		{
			base.gameObject.SetActive(true);
		}
		if (base.tag == "StartAnchor")
		{
			this.patternController.SetStoredStartAnchor();
			this.patternController.startAnchor = base.gameObject;
		}
		else if (base.tag == "EndAnchor")
		{
			this.patternController.SetStoredEndAnchor();
			this.patternController.endAnchor = base.gameObject;
		}
		return true;
	}

	/// <summary>
	/// Climbs from the object itself up through its parents and returns the first PatternController
	/// found, or null at the root.
	/// </summary>
	private PatternController FindAppropriatePatternController(GameObject go)
	{
		PatternController patternController = null;
		while (go != null)
		{
			patternController = go.GetComponent<PatternController>();
			if (patternController != null)
			{
				break;
			}
			go = ((go.transform.parent != null) ? go.transform.parent.gameObject : null);
		}
		return patternController;
	}

	public bool HasVariation(string id)
	{
		// An empty list allows every variation, null included; a non-empty list rejects null and
		// otherwise needs an id match.
		if (this.listAllowedVariations.Count == 0)
		{
			return true;
		}
		if (id == null && this.listAllowedVariations.Count > 0)
		{
			return false;
		}
		foreach (PatternVariation patternVariation in this.listAllowedVariations)
		{
			if (patternVariation.id == id)
			{
				return true;
			}
		}
		return false;
	}

	public void CreateChildrenList()
	{
		// Rebuilds the list depth first, each parent before its children, starting with this
		// object; GetChildrenList returns null until this runs.
		this.listChildren = new List<GameObject>();
		this.AddGameObjectToChildrenList(base.gameObject);
	}

	private void AddGameObjectToChildrenList(GameObject go)
	{
		this.listChildren.Add(go);
		foreach (Transform child in go.transform)
		{
			this.AddGameObjectToChildrenList(child.gameObject);
		}
	}

	public List<GameObject> GetChildrenList()
	{
		return this.listChildren;
	}

	private LevelGenerator lg;

	[HideInInspector]
	public PatternController patternController;

	private SafetyBridgeController sbc;

	[HideInInspector]
	public List<PatternVariation> listAllowedVariations = new List<PatternVariation>();

	private List<GameObject> listChildren;
}
