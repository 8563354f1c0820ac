using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    // The start job: login, tables loaded, Avatar.fn_Init, MainUI built; back from the tutorial map to the main
    // city, the badge and the top bar show the account; the server's copper change reaches the top bar.
    [Fact]
    public void LoginOpensTheMainCityWithTheAccountsNameAndMoney()
    {
        // Each Game.Start runs the whole start job again, so the second account below starts from
        // the same state.
        Game.Start("alice");
        Assert.True(JSonLoader.self.HeroSkillList.Count > 0);
        Assert.Equal("alice", UI.inst.player().avatarName);
        Assert.True(SceneManager.GetSceneByName("MainUI").isLoaded);
        // A new account lands on the tutorial map. Both clicks are needed to reach the main city,
        // where the badge and the top bar show.
        Program.Perform("click Canvas UI_ShowMode fn_GoBack_Tut");
        Program.Perform("click Canvas UI_ShowMode fn_GoBack");
        Program.Perform("wait 1");
        Assert.Equal("Canvas/IF_PlayerInfo/Text_PlayerName: alice", Game.Show("Canvas/IF_PlayerInfo/Text_PlayerName"));
        Assert.Equal("Canvas/IF_MoneyInfo/I_Bottom_Copper/Icon_Copper/Child0: 1000\nCanvas/IF_MoneyInfo/I_Bottom_Gold/Icon_Gold/Child0: 100",
            Game.Show("Canvas/IF_MoneyInfo"));

        // The top bar follows the server's change only after a frame, hence the wait.
        Program.Perform("set player copper 700");
        Program.Perform("wait 1");
        Assert.Contains("Icon_Copper/Child0: 700", Game.Show("Canvas/IF_MoneyInfo"));
        Assert.Empty(EngineLoop.exceptions);

        // A second login in the same run; the badge must show the new name and not the one left
        // from the first account.
        Game.Start("bob");
        Program.Perform("click Canvas UI_ShowMode fn_GoBack_Tut");
        Program.Perform("click Canvas UI_ShowMode fn_GoBack");
        Program.Perform("wait 1");
        Assert.Equal("Canvas/IF_PlayerInfo/Text_PlayerName: bob", Game.Show("Canvas/IF_PlayerInfo/Text_PlayerName"));
    }
}
