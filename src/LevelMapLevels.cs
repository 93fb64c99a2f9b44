/*
 * Builds and serves the level map's nodes. GenerateNodes places a fixed number of level nodes at
 * even steps along the camera path, spreads decorative spots between them, and measures the length
 * the camera scrolls over. The lists and the measured length are serialized fields, so they keep
 * what the last generation produced. At run time the single instance hands out nodes by level
 * number, moves the focus circle, and opens the level start popup when a node reports a click.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelMapLevels : MonoBehaviour
{
	public CameraPath cameraPath;
	public GameObject nodePrefab;
	public GameObject spotPrefab;
	public Transform nodesParent;
	public Transform spotsParent;
	public float distanceBetweenNodes = 50;
	public float distanceBetweenSpots = 10;
	public int spotsCountBetweenNodes = 5;
	public GameObject focusLevelCircle;
	public GameObject levelStartPopup;
	[SerializeField]
	private List<GameObject> nodes = new List<GameObject>();
	[SerializeField]
	private List<GameObject> spots = new List<GameObject>();

	[HideInInspector][SerializeField]
	float mTotalLength = 0;

	/// <summary>
	/// Path length in nodesParent-local units as measured by GenerateNodes. LevelMapCamera divides
	/// its offsets by it.
	/// </summary>
	public float Distance { get { return mTotalLength; } }

	private static LevelMapLevels _instance;
	public static LevelMapLevels Instance { get { return _instance; } }

	/// <summary>
	/// A second instance destroys itself, so only the first serves nodes and handles clicks.
	/// </summary>
	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			GameObject.Destroy(gameObject);
		}
	}

	private void OnEnable()
	{
		LevelMapNode.LevelMapNodeClickCallback += OnLevelMapNodeClick;
	}

	private void OnDisable()
	{
		LevelMapNode.LevelMapNodeClickCallback -= OnLevelMapNodeClick;
	}

	public List<GameObject> GetNodes()
	{
		return nodes;
	}

	/// <summary>
	/// Level numbers start at 1, so level 1 is nodes[0]. Zero, negatives or numbers past the count
	/// return null.
	/// </summary>
	public GameObject GetLevelMapNode(int level)
	{
		GameObject node = null;

		if (nodes.Count >= level && level > 0)
		{
			node = nodes[level - 1];
		}
		return node;

	}

	public void SetFocusOnLevel(int level)
	{
		// Clamped to 1..levelsAmount and then made zero-based. nodes must hold at least
		// levelsAmount entries.
		level = Mathf.Clamp(level - 1, 0, LevelStateManager.Instance.levelsAmount - 1);
		focusLevelCircle.transform.position = nodes[level].transform.position;
	}

	public float DistanceToNode(int level)
	{
		float dist = 0.0f;
		// Sums straight gaps between consecutive nodes' local positions up to node level-1.
		// Because level is raised to at least 3, levels 1 to 3 all return the distance from node 0
		// through node 2.
		level = Mathf.Clamp(level, 3, nodes.Count);
		for (int i = 1; i < level; i++)
		{
			if (nodes.Count >= level)
			{
				dist += (nodes[i].transform.localPosition - nodes[i - 1].transform.localPosition).magnitude;
			}
		}

		return dist;
	}

	public void GenerateNodes()
	{
		float pathLength = this.transform.InverseTransformPoint(Vector3.one * cameraPath.pathLength).x;

		// The node count is fixed. Spots fill each of the 169 gaps with spotsCountBetweenNodes
		// each, which is 845 with the default of 5.
		int nodesAmount = 170;

		int spotsAmount = nodesAmount > 1 ? (nodesAmount - 1) * spotsCountBetweenNodes : 0;
		// Entries whose objects were destroyed are dropped before the counts are compared.
		nodes.RemoveAll(obj => obj == null);
		spots.RemoveAll(obj => obj == null);
		// Surplus nodes come off the end and missing ones are appended from the prefab, so
		// existing nodes keep their index. Without a prefab the list stays short.
		if (nodes.Count > nodesAmount)
		{
			while (nodes.Count > nodesAmount)
			{
				NGUITools.Destroy(nodes[nodes.Count - 1]);
				nodes.RemoveAt(nodes.Count - 1);
			}

		}
		else if (nodes.Count < nodesAmount)
		{
			if (nodePrefab != null)
			{
				while (nodes.Count < nodesAmount)
				{
					GameObject newNode = NGUITools.AddChild(this.gameObject, nodePrefab);
					nodes.Add(newNode);
				}
			}
		}

		if (spots.Count > spotsAmount)
		{
			while (spots.Count > spotsAmount)
			{
				NGUITools.Destroy(spots[spots.Count - 1]);
				spots.RemoveAt(spots.Count - 1);
			}

		}
		else if (spots.Count < spotsAmount)
		{
			if (spotPrefab != null)
			{
				while (spots.Count < spotsAmount)
				{
					GameObject newSpot = NGUITools.AddChild(this.gameObject, spotPrefab);
					spots.Add(newSpot);
				}
			}
		}

		mTotalLength = 0;
		// Sums chords between path points distanceBetweenNodes apart. With pathLength 1000 and
		// spacing 50 this is 20 chords, measured in nodesParent space.
		for (int i = 1, imax = (int)(pathLength / distanceBetweenNodes) + 1; i < imax; i++)
		{
			var prevPos = cameraPath.GetPathPosition((i - 1 > 0) ? (i - 1) * distanceBetweenNodes / pathLength : 0);
			var curPos = cameraPath.GetPathPosition((i > 0) ? (i) * distanceBetweenNodes / pathLength : 0);
			mTotalLength += (nodesParent.InverseTransformPoint(curPos) - nodesParent.InverseTransformPoint(prevPos)).magnitude;
		}

		Transform prevTransform = null;

		for (int i = 0; i < nodes.Count; i++)
		{
			// Node i sits i*distanceBetweenNodes along the path, as a fraction of pathLength. It
			// gets level i+1 and the previous node's transform before UpdateView.
			var position = cameraPath.GetPathPosition((i > 0) ? i * distanceBetweenNodes / pathLength : 0);
			nodes[i].transform.parent = nodesParent;
			nodes[i].transform.localScale = Vector3.one;
			nodes[i].transform.position = position;
			LevelMapNode node = nodes[i].GetComponent<LevelMapNode>();
			node.levelNumber = i + 1;
			node.previousLevelNodeTransform = prevTransform;
			node.UpdateView();
			prevTransform = nodes[i].transform;
		}

		if (nodes.Count > 1)
		{
			for (int i = 0; i < spots.Count; i++)
			{
				int block = i / spotsCountBetweenNodes;
				int spot = i - block * spotsCountBetweenNodes;
				// block is the gap, spot is the index within it, and each group is centred on the
				// gap midpoint. With the defaults, gap 0 centres on 25, the first spot is
				// 25-10*4/2=5, and the rest follow at 15, 25, 35 and 45.
				float cur = block * distanceBetweenNodes + distanceBetweenNodes / 2 - distanceBetweenSpots * (spotsCountBetweenNodes - 1) / 2 + spot * distanceBetweenSpots;

				var position = cameraPath.GetPathPosition(cur / pathLength);
				spots[i].transform.parent = spotsParent;
				spots[i].transform.localScale = Vector3.one;
				spots[i].transform.position = position;
			}
		}
	}

	/// <summary>
	/// Levels that LevelManager does not return open no popup.
	/// </summary>
	private void OnLevelMapNodeClick(LevelMapNode node)
	{
		LevelData data = LevelManager.Instance.GetLevel(node.levelNumber);
		if (data == null)
			return;

		PopupStack.Instance.OpenLevelStartPopup(data);
	}
}
