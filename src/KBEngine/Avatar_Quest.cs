/*
 * Keeps the client's daily quest list in step with the server. onQuestInfoList replaces
 * List_Quests wholesale and raises a progress tip for each quest whose schedule went up.
 * respGetQuestAwards drops a quest once its award is claimed. Both refresh the quest panel when it
 * exists and then recheck the corner badge.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace KBEngine
{
	// 每日任务：List_Quests（questID, questSchedule）由服务端下发，政务列表 ZhengWu2_SetParament 与朝廷角标读取
	public partial class Avatar
	{
		#region 每日任务
		// 登录、换日或任务进度变化时下发整张任务表；进度增加的任务加入任务提示
		public void onQuestInfoList(List<object> QUEST_LIST)
		{
			// This copy is taken before Clear so each incoming quest can be compared with its
			// previous schedule; without it the lookup below would search an empty list.
			List<Dictionary<string, int>> oldQuests = new List<Dictionary<string, int>>(List_Quests);
			List_Quests.Clear();
			foreach (Dictionary<string, object> item in QUEST_LIST)
			{
				Dictionary<string, int> itemInfo = new Dictionary<string, int>();
				itemInfo.Add("questID", (int)item["questID"]);
				itemInfo.Add("questSchedule", (int)item["questSchedule"]);
				List_Quests.Add(itemInfo);
				// 任务进度增加：弹出任务进度提示
				Dictionary<string, int> oldQuest = oldQuests.Find(q => q["questID"] == itemInfo["questID"]);
				// A quest missing from the previous list gets no tip, and neither does one whose
				// schedule stayed the same or fell. For example, old 2 and new 3 calls
				// fn_AddShowTipsInfo(id, 2, 3).
				if (oldQuest != null && oldQuest["questSchedule"] < itemInfo["questSchedule"])
					fn_AddShowTipsInfo(itemInfo["questID"], oldQuest["questSchedule"], itemInfo["questSchedule"]);
			}
			Debug.Log("onQuestInfoList:" + List_Quests.Count);

			if (ZhengWu2_SetParament.self)
			{
				ZhengWu2_SetParament.self.fn_CopyItem();
				ZhengWu2_SetParament.self.fn_RefurbishItems();
			}
			fn_CheckCornShow();
		}

		// 领取任务奖励的返回：成功时该任务从列表移除（奖励经 copper/gold 等属性同步）
		public void respGetQuestAwards(int questID, int errorCode)
		{
			Debug.Log("respGetQuestAwards:" + questID + "  errorCode:" + errorCode);
			if (errorCode != 0)
				return;

			// A failed claim returns above, and an unknown questID leaves both the list and the
			// badge untouched.
			Dictionary<string, int> quest = List_Quests.Find(q => q["questID"] == questID);
			if (quest != null)
			{
				List_Quests.Remove(quest);
				if (ZhengWu2_SetParament.self)
				{
					ZhengWu2_SetParament.self.fn_CheckRemoveOneItem();
				}
				fn_CheckCornShow();
			}
		}
		#endregion
	}
}
