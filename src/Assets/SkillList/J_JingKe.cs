/*
 * Carries out a skill that sends one of the player's own soldiers onto an enemy soldier: both die
 * or the enemy is weakened to the health the server reports. It builds on Skill_Base, which keeps
 * the picked blocks in static fields shared by every skill instance and turns them into request
 * parameters. fn_SetInitParament must run first, because it fills the board references and then
 * calls fn_Init. During aiming, fn_SkillMode_Reset, fn_SkillMode_PickDown, fn_SkillMode_Drag and
 * fn_isSkillUseable drive the highlighting and the send. When the server replies, fn_SkillOut
 * plays the result as a chain of coroutines.
 */
using HeroClass;
using KBEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;


public class J_JingKe : HeroClass.Skill_Base
{
    //变量申明
    private Transform KillCross;
    public override void fn_Init()
    {
        // Runs from Skill_Base.fn_SetInitParament after playerScript is set, so the prefab lookup
        // below has a valid reference.
        fn_InitKill();
    }

    private void fn_InitKill()
    {
        KillCross = Object.Instantiate(playerScript.MainScript.KillCross);
        // Turned 180 degrees about Y and hidden until fn_KillEffect places it over a target.
        KillCross.eulerAngles = new Vector3(0, 180, 0);
        KillCross.gameObject.SetActive(false);
    }
    public override void fn_SkillMode_Reset()
    {
        //清除所有的高亮显示
        playerScript.fn_ClearAllShow();
        // Clearing the pick flag and the drag backup means a later drag is compared afresh and
        // cannot reuse a target from a cancelled attempt.
        playerScript.fn_ShowSoldiers_Single();

        isPick1DownSuccess = false;
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_PickDown()
    {
        // The first pick must pass the player's own pickability test; otherwise the skill stays
        // unarmed and isPick1DownSuccess stays false.
        if (!playerScript.fn_IsBlockPickable(PickBlock1_Script, true))
            return;

        isPick1DownSuccess = true;
        playerScript.fn_ClearBlocksShow(1);
        // Marking the first block SELFSELECT lets it pass fn_isPicking2HighOrSelect, so the later
        // Pick_1 != Pick_2 checks are what reject dropping back onto it.
        PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);

        // After a valid first pick, every enemy block that holds a soldier becomes a legal target.
        fn_ShowAllSoldiers();
    }

    private void fn_ShowAllSoldiers()
    {
        // Walks the whole 6 by 6 opponent grid and highlights each block whose soldierScript is
        // set; empty blocks keep their state.
        for (byte X = 0; X < LISTNUM_X; X++)
        {
            for (byte Y = 0; Y < LISTNUM_Y; Y++)
            {
                SoldierScript tempSoldier = oppBlocks[X, Y].soldierScript;
                if (!tempSoldier)
                    continue;
                oppBlocks[X, Y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
            }
        }
    }

    public override void fn_SkillMode_Drag()
    {
        // Updates the pick frame only when the block under the drag has changed since the last
        // call, not on every call.
        if (Pick_2 != BackupPickTrans)
        {
            // The target frame shows only when the first pick succeeded and the second block is
            // highlighted or self-selected and differs from the first; otherwise the frame is
            // cleared.
            if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
            {
                playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
            }
            else
            {
                playerScript.fn_SetPickFrameShow(0, null);
            }
        }
        BackupPickTrans = Pick_2;
    }

    public override void fn_isSkillUseable()
    {
        // Runs the same test as the drag frame; on success SEND_SERVER first calls
        // SetParament_Server and then sends the request, and on failure the whole selection is
        // reset.
        if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
        {
            SEND_SERVER();
        }
        else
        {
            fn_SkillMode_Reset();
        }
    }

    public override void SetParament_Server()
    {
        // Para1 carries the caster's soldier id and Para2 the target's; Para3 keeps whatever value
        // it already had.
        Para1 = PickBlock1_Script.soldierScript.sID;
        Para2 = PickBlock2_Script.soldierScript.sID;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
        //改变对应兵牌状态
        Dictionary<string, object> soldierInfo = (Dictionary<string, object>)hpList[0];
        int meID = (int)idList[0];
        int oppID = (int)soldierInfo["id"];
        SoldierScript meSoldier = playerScript.SoldiersSets[meID];
        SoldierScript oppSoldier = playerScript.oppScript.SoldiersSets[oppID];

        // The destination is the target's parent block position, so the caster lands on the block
        // itself.
        Vector3 DestPos = oppSoldier.transform.parent.position;
        //自己的兵位移
        yield return StartCoroutine(playerScript.fn_SubSoldierMove(meSoldier.transform, DestPos, 10));
        // The kill effect starts without a wait, so it plays over the health updates below.
        StartCoroutine(fn_KillEffect(DestPos));

        // Passing minus the current HitPoint drives the caster's health to zero before it is
        // removed from the player's soldier set.
        meSoldier.fn_UpdateHP(-meSoldier.HitPoint, string.Empty);
        playerScript.DestroyRemoveSoldierSets(meID);

        int oppHp = (int) soldierInfo["hp"];
        // The delta is server health minus shown health; for example, HitPoint 8 and "hp" 3 gives
        // -5. fn_SetHP then sets the exact value 3.
        oppSoldier.fn_UpdateHP(oppHp - oppSoldier.HitPoint, string.Empty);
        oppSoldier.fn_SetHP(oppHp);
        StartCoroutine(oppSoldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
        // The half-second wait lets the shockwave run before the destroy check can remove the
        // soldier.
        yield return new WaitForSeconds(0.5f);
        oppSoldier.fn_CheckDestroy(false, SoldierScript.PowerAddTo.Both);

        // The opponent's front-order and average-HP step must finish before new team data is
        // checked, so the two waits run in order.
        yield return StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID));
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }

    private IEnumerator fn_KillEffect(Vector3 DestPos)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillYin);
        // Placed one unit above and half a unit back from the target block.
        KillCross.position = DestPos + Vector3.up + Vector3.forward *-0.5f;
        KillCross.gameObject.SetActive(true);
        // Renderer.material returns this renderer's own material instance, so fading it leaves the
        // shared prefab material unchanged.
        Material mat = KillCross.GetComponent<MeshRenderer>().material;

        float Delay = 1;
        while (Delay > 0.001f)
        {
            Delay -= Time.deltaTime;
            // Rate is the squared time left. At Delay 0.5, Rate is 0.25, so the scale is 1.75 and
            // the alpha 0.25. The cross grows from 1 to 2 while it fades out.
            float Rate = Mathf.Pow(Delay, 2);
            KillCross.localScale = Vector3.one*Mathf.Lerp(2, 1, Rate);
            mat.SetColor("_MainColor", new Color(1, 1, 1, Rate));
            yield return null;
        }
        KillCross.gameObject.SetActive(false);
    }

}
namespace HeroClass
{
    /// <summary>
    /// Base class for skills. It holds the board references taken from the PlayerScript, the shared
    /// pick state, the request parameters and a set of virtual hooks that default to doing nothing.
    /// </summary>
    public class Skill_Base : MonoBehaviour
    {
        //变量申明
        public struct CoordXY
        {
            public int x;
            public int y;
        }
        public PlayerScript playerScript;
        [HideInInspector]
        public Transform PlayerTrans;
        [HideInInspector]
        public BlockScript[,] Blocks;
        [HideInInspector]
        public BlockScript[,] oppBlocks;
        [HideInInspector]
        public Transform[] SoldierLibrary;
        [HideInInspector]
        public Transform Barrack;

        /// <summary>
        /// Board size used for grid loops; GetID and GetXY use a literal 6 of their own.
        /// </summary>
        protected int LISTNUM_X = 6;
        protected int LISTNUM_Y = 6;

        /// <summary>
        /// Static, so every skill instance reads and writes the same picked blocks.
        /// </summary>
        public static Transform Pick_1;
        public static Transform Pick_2;
        public static BlockScript PickBlock1_Script;
        public static BlockScript PickBlock2_Script;
        [HideInInspector]
        public bool isPick1DownSuccess = false;
        [HideInInspector]
        public Transform BackupPickTrans;

        /// <summary>
        /// (-1, -1) means there is no valid pick; otherwise x is the cell id from GetID and y is
        /// the block's AreaID.
        /// </summary>
        public Vector2 Pos1 = new Vector2(-1, -1);
        public Vector2 Pos2 = new Vector2(-1, -1);
        public int Para1;
        public int Para2;
        public int Para3;

        [HideInInspector]
        public string Path_SkillAddition;
        [HideInInspector]
        public string Path_Soldiers;


        public int GetID(int x, int y)
        {
            // Row-major index on a 6-wide grid; for example, x 2 and y 3 give 3 * 6 + 2 = 20.
            return y * 6 + x;
        }

        public CoordXY GetXY(int id)
        {
            CoordXY coord;
            // Inverse of GetID: id 20 gives x = 20 % 6 = 2 and y = 20 / 6 = 3.
            coord.x = id % 6;
            coord.y = id / 6;
            return coord;
        }

        public virtual void SetParament_Server()
        {
        }

        //兵法打包发送，平常的发送
        public void SEND_SERVER()
        {
            // The virtual call comes first so the subclass can fill Para1 to Para3 before they are
            // read.
            SetParament_Server();
            playerScript.fn_reqUseSkill_Server(Para1, Para2, Para3, Pos1, Pos2);
        }

        public virtual void Start()
        {
        }

        public virtual void fn_Init()
        {
        }

        //初始化Skill_Base参数
        public void fn_SetInitParament(PlayerScript playerScr)
        {
            // Paths are built under the application's data folder.
            Path_SkillAddition = Application.dataPath + "/3DModels/SkillsAddition/Addition_Prefabs";
            Path_Soldiers = Application.dataPath + "/3DModels/Soldiers/Soldiers_Prefabs";

            // Every reference is copied before fn_Init, so a subclass's fn_Init can use Blocks,
            // oppBlocks and the others.
            playerScript = playerScr;
            Blocks = playerScript.Blocks;
            oppBlocks = playerScript.oppBlocks;
            Barrack = playerScript.Barrack;
            SoldierLibrary = playerScript.SoldierLibrary;
            PlayerTrans = playerScript.transform;

            fn_Init();
        }

        public void fn_SetPick1(Transform pick)
        {
            Pick_1 = pick;
            // A null transform leaves the block script null, and Unity's bool conversion then
            // makes the checks below false.
            PickBlock1_Script = Pick_1 ? Pick_1.GetComponent<BlockScript>() : null;
            // Pos1 is recorded only when the first block is HIGHLIGHT; any other state resets it
            // to (-1, -1).
            if (fn_isPicking1High())
            {
                Pos1 = new Vector2(GetID(PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y), PickBlock1_Script.AreaID);
            }
            else
            {
                Pos1 = Vector2.one*-1;
            }
        }

        public void fn_SetPick2(Transform pick)
        {
            Pick_2 = pick;
            PickBlock2_Script = Pick_2 ? Pick_2.GetComponent<BlockScript>() : null;
            // Unlike Pos1, Pos2 is recorded for any block, whatever its display state.
            if (PickBlock2_Script)
            {
                Pos2 = new Vector2(GetID(PickBlock2_Script.Coord_X, PickBlock2_Script.Coord_Y), PickBlock2_Script.AreaID);
            }
            else
            {
                Pos2 = Vector2.one * -1;
            }
        }

        public bool fn_Pick1isSoldier()
        {
            // Team_Index 0 marks a lone soldier here and a value above 0 marks a team member, as
            // fn_Pick1isTeam checks next.
            return playerScript.fn_IsBlockPickable(PickBlock1_Script, true)
                   && PickBlock1_Script.soldierScript
                   && PickBlock1_Script.soldierScript.Team_Index == 0;
        }

        public bool fn_Pick1isTeam()
        {
            return playerScript.fn_IsBlockPickable(PickBlock1_Script, true)
                   && PickBlock1_Script.soldierScript
                   && PickBlock1_Script.soldierScript.Team_Index > 0;
        }

        public bool fn_isPicking2HighOrSelect()
        {
            return PickBlock2_Script && (PickBlock2_Script.displayState == BlockScript.DisplayState.HIGHLIGHT ||
                                         PickBlock2_Script.displayState == BlockScript.DisplayState.SELFSELECT);
        }

        private bool fn_isPicking1High()
        {
            return PickBlock1_Script && PickBlock1_Script.displayState == BlockScript.DisplayState.HIGHLIGHT;
        }

        public bool fn_isPicking2High()
        {
            return PickBlock2_Script && PickBlock2_Script.displayState == BlockScript.DisplayState.HIGHLIGHT;
        }
        /// <summary>
        /// 申请兵法时
        /// 重置
        /// </summary>
        public virtual void fn_SkillMode_Reset()
        {
        }
        /// <summary>
        /// 申请兵法时
        /// 拾取Down方式决定的拾取亮显
        /// </summary>
        public virtual void fn_SkillMode_PickDown()
        {
        }
        /// <summary>
        /// 申请兵法时
        /// 拾取Drag方式决定的拾取亮显
        /// </summary>
        public virtual void fn_SkillMode_Drag()
        {
        }
        /// <summary>
        /// 申请兵法时
        /// 点击OK判断兵法可用
        /// </summary>
        public virtual void fn_isSkillUseable()
        {
        }

        /// <summary>
        /// 申请兵法时
        /// 按钮可点击判断
        /// </summary>
        public virtual bool fn_isButtonabel_Special()
        {
            // Defaults to allowing the button; subclasses may override it.
            return true;
        }

        /// <summary>
        /// 取消兵法的时候
        /// 除mode2ing以外的兵法取消
        /// </summary>
        public virtual void fn_SkillCancel()
        {
        }

        /// <summary>
        /// Mode2ing上的兵法点击了就取消
        /// </summary>
        public virtual void fn_UseClickSkill()
        {
        }

        #region 准备使用玩家的兵法

        /// <summary>
        /// 普通兵法出效果
        /// </summary>
        public virtual IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
        {
            // Default: waits one frame and plays nothing.
            yield return null;
        }
        /// <summary>
        /// 特殊的，需要返回服务器的实时血的兵法效果
        /// </summary>
        public virtual IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
        {
            yield return null;
        }

        /// <summary>
        /// 玩家的赦免，在过回合时候使用的兵法
        /// </summary>
        public virtual void fn_SkillUsed_RoundStart()
        {
        }

        /// <summary>
        /// 玩家结束重置兵法
        /// </summary>
        public virtual IEnumerator fn_SkillUsed_RoundEnd()
        {
            yield return null;
        }

        /// <summary>
        /// 玩家使用兵法时候，要改变的行动点数量
        /// </summary>
        public virtual void fn_UseActionPoint()
        {
        }

        /// <summary>
        /// 后发出效果的兵法，留给子类的方法
        /// </summary>
        public virtual void fn_CallAdditional()
        {
        }

        /// <summary>
        /// 玩家兵法在战斗之后的反应
        /// </summary>
        public virtual IEnumerator fn_AttackAffter_Skill()
        {
            yield return null;
        }
        #endregion

        #region  重获玩家被谁保护
        /// <summary>
        /// 重获对方保护的兵法兵法List
        /// </summary>
        public virtual void fn_SetRelogin(List<object> buffList, List<object> idList)
        {
        }
        #endregion

        public virtual void fn_ClearObjects()
        {
        }
    }
}
