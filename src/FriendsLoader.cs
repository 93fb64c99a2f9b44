/*
 * Shows Facebook avatars on level map nodes: each friend's picture on the level they reached, and
 * the player's own picture on the last opened level. Every refresh, triggered by leaderboard,
 * view-open or prefs messages, first hides the previous pointers. It then lists the new nodes and
 * fills their textures, either at once from cached pictures or later when a profile-picture fetch
 * returns. A failed authentication drops the cached player picture, so the next refresh fetches it
 * again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FriendsLoader : MonoBehaviour
{
	private Texture2D userAvatarTexture = null;

	public Texture2D defaultTexture;
	/// <summary>
	/// Nodes from the parent's LevelMapLevels. Node i holds level i+1.
	/// </summary>
	List<GameObject> buttons = new List<GameObject>();
	/// <summary>
	/// Nodes given an avatar in the current refresh. SetupPointer fills only listed nodes, so a
	/// late fetch for a node no longer listed shows nothing.
	/// </summary>
	List<LevelMapNode> nodesWithPointers = new List<LevelMapNode>();

	private void OnEnable()
	{
		Messenger.AddListener("OnFriendmapLeaderboardsUpdated", OnLevelsViewOpen);
		Messenger.AddListener("LevelsViewOpen", OnLevelsViewOpen);
		Messenger.AddListener("PrefsUpdated", OnLevelsViewOpen);
		Messenger.AddListener<bool>("OnAuthentication", OnAuthentication);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener("OnFriendmapLeaderboardsUpdated", OnLevelsViewOpen);
		Messenger.RemoveListener("LevelsViewOpen", OnLevelsViewOpen);
		Messenger.RemoveListener("PrefsUpdated", OnLevelsViewOpen);
		Messenger.RemoveListener<bool>("OnAuthentication", OnAuthentication);
	}

	private void OnAuthentication(bool authenticated)
	{
		if (!authenticated)
		{
			userAvatarTexture = null;
		}
	}

	private void OnLevelsViewOpen()
	{
		if (FacebookController.IsAuthenticated)
		{
			int start = 0;
			// The range spans every level in LevelManager.
			int end = LevelManager.Instance.levels.Count - 1;

			ClearPointers();
			buttons = this.transform.parent.GetComponent<LevelMapLevels>().GetNodes();
			if (FacebookController.Instance != null)
			{
				var friends = FacebookController.Instance.GetFriendsRange(start, end);
				foreach (LevelInfo friend in friends)
				{
					// A friend's level is shown only if its levelId maps to an existing node, it
					// has at least one player, and it is not the player's own last opened level,
					// which is kept for the user's avatar. Only the first player of each level is
					// shown.
					if ((friend.levelId - 1) >= 0 && (friend.levelId - 1) < buttons.Count && friend.players.Count > 0 && friend.levelId != LevelStateManager.Instance.GetLastOpened())
					{
						LevelMapNode node = buttons[friend.levelId - 1].GetComponent<LevelMapNode>();
						PlayerInfo playerInfo = friend.players[0];
						// Listed before any fetch starts, so SetupPointer accepts the picture when
						// the callback arrives.
						nodesWithPointers.Add(node);
						if (playerInfo.avatar != null)
						{
							SetupPointer(node, playerInfo.avatar);
						}
						else
						{
							Facebook.instance.fetchSmallProfileImageForUserId(playerInfo.facebookId, (tex2d) =>
								{
									// Cached on playerInfo, so later refreshes skip the fetch.
									playerInfo.avatar = tex2d;
									SetupPointer(node, tex2d);
								});
						}
					}
				}

				// A last opened level of 0, or one past the node count, is clamped onto the first
				// or last node.
				LevelMapNode userNode = buttons[Mathf.Clamp(LevelStateManager.Instance.GetLastOpened() - 1, 0, buttons.Count - 1)].GetComponent<LevelMapNode>();
				nodesWithPointers.Add(userNode);

				if (userAvatarTexture == null)
				{
					Facebook.instance.fetchSmallProfileImageForUserId(FacebookController.Instance.currentFacebookId, (tex2d) =>
						{
							userAvatarTexture = tex2d;
							SetupPointer(userNode, tex2d);
						});
				}
				else
				{
					SetupPointer(userNode, userAvatarTexture);
				}
			}
		}
	}

	private void SetupPointer(LevelMapNode node, Texture2D texture)
	{
		if (nodesWithPointers.Contains(node))
		{
			node.avatarRoot.SetActive(true);
			if (texture != null)
			{
				node.avatarTexture.mainTexture = texture;
			}
			else
			{
				// A null texture falls back to defaultTexture.
				node.avatarTexture.mainTexture = defaultTexture;
			}
		}
	}

	private void ClearPointers()
	{
		for (int i = 0; i < nodesWithPointers.Count; i++)
		{
			nodesWithPointers[i].avatarRoot.SetActive(false);
			nodesWithPointers[i].avatarTexture.mainTexture = null;
		}
		nodesWithPointers.Clear();
	}
}
