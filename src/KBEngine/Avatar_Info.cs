/*
 * Plain data holders nested in Avatar for lists the server sends: 1v1 arena pairings, ranking
 * entries, the values reported after a ladder match, friends, friend requests and challengers.
 * Each class has only public fields and no logic, so every field keeps its type's default (zero,
 * false or null) until something fills it.
 */
using System;
using System.Collections.Generic;

namespace KBEngine
{
	// 服务端列表数据在客户端的存放结构
	public partial class Avatar
	{
		// 1V1 擂台（1P 守擂，2P 挑战）
		public class OneVsOneInfo
		{
			/// <summary>
			/// Both sides carry the same five fields, suffixed _1P and _2P; player ids are ulong
			/// here as in the other classes.
			/// </summary>
			public ulong DBID_1P;
			public string Name_1P;
			public int Division_1P;
			public int WinCount_1P;
			public int LoseCount_1P;
			public ulong DBID_2P;
			public string Name_2P;
			public int Division_2P;
			public int WinCount_2P;
			public int LoseCount_2P;
			public int startChallenge;
			public int status;
			public int isonline;
			public int jackpot;
			public int entranceCost;
		}

		// 排行榜条目
		public class MatchListInfo
		{
			public ulong pID;
			public string name;
			public int rank;
			public int state;
			public int point;
			public int status;
		}

		// 天梯战后结算参数
		public class RankParament
		{
			public bool hasData;
			public int matchMode;
			public int oldLevelScore;
			public int newLevelScore;
			public int oldMax;
			public int comboWin;
			public int oldLevelRankID;
			public int oldScoreWeek;
			public int oldScoreMoon;
			public int rankUpDown;
			public int nextNewLevelScore;
			public int nextNewMax;
			public int nextLevelRankID;
			public int old5Win;
			public int win5Up;
		}

		// 好友
		public class FriendInfo
		{
			public ulong pID;
			public int eID;
			public string name;
			public int chatID;
			public bool hasNewChat;
			/// <summary>
			/// Stays null until a list is assigned; each entry is a string-to-string dictionary.
			/// </summary>
			public List<Dictionary<string, string>> talks;
		}

		// 好友申请
		public class ReqAddInfo
		{
			public ulong pID;
			public string name;
			public int country;
		}

		// 挑战者
		public class ChallengerClass
		{
			public ulong DBID;
			public string Name;
			public int Division;
			public int WinCount;
			public int LoseCount;
		}
	}
}
