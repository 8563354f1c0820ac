/*
 * Sends tutorial, novice-level, quest-award, ladder and debug requests, and keeps local tutorial
 * progress: the guide step, the list of passed novice levels, and the flags for the closing and
 * opening stories. It also keeps AllTips, a queue mapping each key to a list of ids that is read
 * head first. It can draw each battle block's index over the board for debugging. Requests that
 * need the battle go through cellCall; the rest go through baseCall.
 */
#region

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace KBEngine
{
	// 新手引导、教学关、任务与天梯请求、到期提示队列、战场与主界面的调试请求
	public partial class Avatar
	{
		#region 新手引导
		// 引导步骤：本地 guide 同步修改（fn_StartNewGuide 按 guide 分支，set_tutorialID 只打日志）
		public void reqSetTutorialID(int tutorialID)
		{
			Debug.Log("reqSetTutorialID:" + tutorialID + "  guide:" + guide);
			// guide changes before the call, so local code sees the new step without waiting for
			// the server.
			guide = tutorialID;
			baseCall("reqSetTutorialID", tutorialID);
		}
		#endregion

		#region 教学关
		// 进入教学关（地图上或结算面板进入）
		public void reqEnterNovice(int level)
		{
			Debug.Log("reqEnterNovice:" + level);
			baseCall("reqEnterNovice", level);
		}

		// 教学关内重置本关（结算面板，失败后）
		public void reqResetNovice()
		{
			Debug.Log("reqResetNovice");
			cellCall("reqResetNovice");
		}

		// 离开教学关（同 reqExitBattle，战场内发出）；下次进入教学关要重新载入战场
		public void reqLeaveNovice()
		{
			Debug.Log("reqLeaveNovice");
			isLoadedBattle = false;
			cellCall("reqLeaveNovice");
		}

		// 服务端：教学关（新手关）的计算结果  0 无  1 未通过  2 继续  3 通过
		public void onNoviceResult(int result)
		{
			Debug.Log("onNoviceResult:" + result);
			// Only result 3 records a pass, using the level that TutorialLevel reports as current.
			if (result == 3)
			{
				fn_AddDoneLevel(TutorialLevel.self.fn_GetCurLevel());
			}
			TutorialBattle.self.fn_SetNoviceResult(result);
		}

		// 记录通过的教学关；通过最后一关（下一关为 -5：结束故事）即完成基础教学，回主界面时播放结束故事
		public void fn_AddDoneLevel(int level)
		{
			// Repeated levels are ignored, but the final-level check below runs on every call.
			if (!DoneLevelsList.Contains(level))
			{
				DoneLevelsList.Add(level);
				if (Tut.self != null)
				{
					Tut.self.fn_SetLevelDone(level);
				}
			}
			// nextLevel is compared as a string. isDoneBaseLevel makes isFirstDoneTut get set only
			// once.
			if (!isDoneBaseLevel && JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, level, "nextLevel").ToString() == "-5")
			{
				isDoneBaseLevel = true;
				isFirstDoneTut = true;
			}
			Debug.Log("fn_AddDoneLevel:" + level + "  DoneLevels:" + DoneLevelsList.Count + "  isDoneBaseLevel:" + isDoneBaseLevel);
		}

		public bool fn_isDoneLevel(int level)
		{
			return DoneLevelsList.Contains(level);
		}

		// 教学地图：把已通过的关卡标记到标签上
		public void fn_GetLevelListSetLabs()
		{
			if (Tut.self == null)
				return;
			foreach (int level in DoneLevelsList)
			{
				Tut.self.fn_SetLevelDone(level);
			}
		}

		// 开场故事只在本次登录第一次进入时显示
		public bool fn_isFirstEntryStory()
		{
			// Read-once: the first call returns true and clears the flag.
			if (!isFirstEntry)
				return false;
			isFirstEntry = false;
			return true;
		}
		#endregion

		#region 任务、天梯
		public void reqGetQuestAwards(int questID)
		{
			Debug.Log("reqGetQuestAwards:" + questID);
			baseCall("reqGetQuestAwards", questID);
		}

		public void reqCheckGetLadderFinalRewards(int mode)
		{
			Debug.Log("reqCheckGetLadderFinalRewards:" + mode);
			baseCall("reqCheckGetLadderFinalRewards", mode);
		}
		#endregion

		#region 到期提示队列   AllTips: key -> List<int>
		public void fn_AddTimeEndTips(string key, int id)
		{
			// A key's first tip creates its list; values are cast to List<int>, so every AllTips
			// value must be one.
			if (!AllTips.ContainsKey(key))
			{
				AllTips.Add(key, new List<int>());
			}
			((List<int>)AllTips[key]).Add(id);
		}

		// 取下一条（不移除）；没有时 Key 为 null
		public KeyValuePair<string, object> fn_GetNextTimeEndTips()
		{
			// The "next" entry is the first in AllTips' enumeration order. fn_RemoveTimeEndTips
			// then drops every id under that key at once.
			foreach (KeyValuePair<string, object> tips in AllTips)
			{
				return tips;
			}
			return new KeyValuePair<string, object>();
		}

		public void fn_RemoveTimeEndTips(string key)
		{
			AllTips.Remove(key);
		}
		#endregion

		#region 战斗
		// 是否是我方（A 方）
		public bool isPlayerA()
		{
			// False when UI.inst is null.
			return UI.inst != null && UI.inst.playerA() == this;
		}

		// 调试：在战场格子上显示格子编号（场景中有 Debug_Panel/DebugBlocksText 时才显示，重登录时 fn_Relogin_ClearAll 清掉）
		public void fn_CreateSetBlockText()
		{
			if (playerScript == null || playerScript.Blocks == null || playerScript.ComboRect == null)
				return;
			Transform DebugBlocks = playerScript.ComboRect.parent.Find("Debug_Panel/DebugBlocksText");
			if (!DebugBlocks)
				return;

			// The cell index is y * LISTNUM_X + x. For example, if LISTNUM_X were 8, x 2 and y 3
			// would give 26.
			for (int y = 0; y < PlayerScript.LISTNUM_Y; y++)
			{
				for (int x = 0; x < PlayerScript.LISTNUM_X; x++)
				{
					BlockScript block = playerScript.Blocks[x, y];
					if (block == null)
						continue;
					int posID = y * PlayerScript.LISTNUM_X + x;
					// Each label is created once per cell and reused; later calls only move and
					// relabel it.
					if (BlockText[x, y] == null)
					{
						UnityEngine.GameObject newText = new UnityEngine.GameObject("BlockText" + posID, typeof(RectTransform), typeof(Text));
						newText.transform.SetParent(DebugBlocks, false);
						Text text = newText.GetComponent<Text>();
						if (playerScript.Text_HitPoint)
							text.font = playerScript.Text_HitPoint.font;
						text.alignment = TextAnchor.MiddleCenter;
						text.raycastTarget = false;
						BlockText[x, y] = text;
					}
					// The block's world position is projected to the screen on every call, so the
					// labels follow the current camera.
					BlockText[x, y].transform.position = Camera.main.WorldToScreenPoint(block.transform.position);
					BlockText[x, y].text = posID.ToString();
				}
			}
		}

		// 以下为战场调试请求（战斗中经 cell 发送）
		public void reqDebugAISimulation(int mode)
		{
			Debug.Log("reqDebugAISimulation:" + mode);
			cellCall("reqDebugAISimulation", mode);
		}

		public void reqDebugAlignment(string arrayName)
		{
			Debug.Log("reqDebugAlignment:" + arrayName);
			cellCall("reqDebugAlignment", arrayName);
		}

		public void reqDebugHeroPowerAdd()
		{
			cellCall("reqDebugHeroPowerAdd");
		}

		public void reqDebugResetActionPoint()
		{
			cellCall("reqDebugResetActionPoint");
		}

		public void reqDebugResetBarrack()
		{
			cellCall("reqDebugResetBarrack");
		}
		#endregion

		#region 主界面调试请求
		public void reqDebugSetLadderPoint(int mode, int point)
		{
			Debug.Log("reqDebugSetLadderPoint  mode:" + mode + "  point:" + point);
			baseCall("reqDebugSetLadderPoint", mode, point);
		}

		public void reqDebugRefreshQuest()
		{
			Debug.Log("reqDebugRefreshQuest");
			baseCall("reqDebugRefreshQuest");
		}
		#endregion
	}
}
