using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

/// <summary>
/// One test a job of the game, each driving the example's scenes as a player would.
/// </summary>
public class JobTests
{
    [Fact]
    public void MainMenuResetsHealthPromptsRegistrationTicksOwnedSpecialsAndPlays()
    {
        // Both healths start at 3 so that the three 100s asserted next show the menu reset them.
        GameManager.playerHealth = GameManager.bossHealth = 3;
        Menu();
        Assert.Equal(new[] { 100f, 100f, 100f }, new[] { GameManager.playerHealth, GameManager.playerHealthInit, GameManager.bossHealth });
        Assert.DoesNotContain("help", Screen());
        Assert.Contains("registerInit: Register by SMS?", Screen());

        // The purchase is marked after the registered menu has started, so Game.Start runs again
        // to rebuild the menu with special2 owned; only that entry should carry tick2.
        Menu(registered: true);
        PurchaseUtility.SetProductAsAcquired("special2");
        Game.Start(Address);
        Assert.DoesNotContain("registerInit", Screen());
        Assert.Contains("special1: Special bullet 1\n    special2: Special bullet 2\n      tick2\n    special3", Screen());

        // The stage is set to Boss3 first, so Play is seen to put it back to Boss1 rather than
        // keep it.
        GameManager.currentStage = StageType.Boss3;
        Run("Play");
        Assert.Equal(StageType.Boss1, GameManager.currentStage);
        Assert.Equal("first_intro", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void IntroAndCongratulationsScenesLoadTheirNextSceneAfterTheirDelay()
    {
        Menu();
        // The scene is still first_intro after 2.4 s and main after 2.6 s, so the intro's delay
        // falls between those two times.
        Run("Play", "wait 2.4");
        Assert.Equal("first_intro", SceneManager.GetActiveScene().name);
        Run("wait 0.2");
        Assert.Equal("main", SceneManager.GetActiveScene().name);

        Host.Boot("congratulations");
        Assert.Contains("+ scene: mainmenu", Run("wait 2.6"));
    }

    [Fact]
    public void MarkersRaiseStartStayEndAndShowTheCurrentBossOthersWithoutTheirBossAndACrossOnBeatenOnes()
    {
        Fight();
        var events = "";
        var detection = One<DetectionControl>();
        detection.OnStartDetectionCorrectBoss += (t, s) => events += "start ";
        // This handler adds "stay " only when the last event was not already a stay, so the many
        // frames spent on the marker collapse into one word.
        detection.OnDetectingCorrectBoss += (t, s) => events += events.EndsWith("stay ") ? "" : "stay ";
        detection.OnEndDetectionCorrectBoss += (t, s) => events += "end";
        Assert.Contains("in view: marker1 boss1", Run("hide WorldAppearControl", "show WorldAppearControl", "track 1", "wait 0.1", "lose 1"));
        Assert.Equal("start stay end", events);
        Assert.DoesNotContain("in view", Screen());
        // A newline is appended so that "marker2\n" still matches when marker2 is the last line,
        // which proves no boss name follows it while Boss1 is current.
        Assert.Contains("in view: marker2\n", Run("track 2") + "\n");

        // The 2.6 s wait passes second_intro's delay; marker1 then shows a cross because its boss
        // is beaten, and marker2 shows boss2 as the current boss.
        Run("lose 2", "FinishBoss", "wait 2.6", "track 1", "track 2");
        Assert.Contains("in view: marker1 cross\n  in view: marker2 boss2", Screen());
    }

    [Fact]
    public void FightScreenShowsTheCurrentBossBarsAndInstructionAndJudgesOtherMarkers()
    {
        Fight();
        var seen = Run("track 1");
        Assert.Contains("playerLifebar\n    playerBar 1.00\n  bossLifebar\n    bossBar 1.00\n  correctBossInstruction", seen);
        Assert.Contains("boss1UI: Boss 1", seen);
        // By 2.5 s after tracking, the instruction has been removed.
        Assert.Contains("- correctBossInstruction", Run("wait 2.5"));

        var other = Run("lose 1", "track 2");
        Assert.Contains("notYetBossUI: Not yet!", other);
        // Only the text after the last "scene:" line is checked, so bars printed earlier in the
        // output don't count.
        Assert.DoesNotContain("Lifebar", other.Split("scene:").Last());

        Run("lose 2", "FinishBoss", "wait 2.6");
        Assert.Contains("killedBossUI: This boss is already beaten.", Run("track 1"));
    }

    [Fact]
    public void BossRollsItsStateShootsBulletsThatHurtAndStrikesInMelee()
    {
        Fight();
        // Health is raised to 1000 so the boss's hits can't end the fight during the test.
        GameManager.playerHealth = 1000;
        var boss = Game.Find("boss1").GetComponent<Animator>();
        StateLeft.Watch(boss, "attack1", "attack2");
        var stateControl = One<AIStateControl>();
        // One<BulletAI> needs exactly one boss bullet, so 0.7 s is enough time for a single shot.
        Run("hide AI", "show AI", "track 1", "wait 0.7");
        var bullet = One<BulletAI>().transform;
        // While focus is off, neither health nor the bullet changes; the bullet's position is kept
        // so the resumed run can be seen to move it.
        Run("focus off", "wait 0.5");
        Assert.Equal(1000, GameManager.playerHealth);
        var frozen = bullet.position;
        Run("focus on", "wait 0.5");
        Assert.NotEqual(frozen.z, bullet.position.z);
        Assert.True(GameManager.playerHealth < 1000);

        // A single entry with probability 1 forces every roll for Boss1 to Meele; Host.Set swaps
        // this table into the private profile field.
        var table = new StateProbabilty { state = AIState.Meele, probablity = 1 };
        Host.Set(stateControl, "profile", new List<AIStateProfile> { new AIStateProfile { stage = StageType.Boss1, probList = new List<StateProbabilty> { table } } });
        Run("wait 1.5");
        var health = GameManager.playerHealth;
        // The list is cleared so that only states left during the next second are counted.
        StateLeft.Names.Clear();
        Run("wait 1");
        Assert.Equal(AIState.Meele, stateControl.currentAistate);
        Assert.Empty(All<BulletAI>());
        // The melee strikes in that second cost the player between 10 and 30 health.
        Assert.InRange(health - GameManager.playerHealth, 10, 30);
        Assert.NotEmpty(StateLeft.Names);
        Assert.False(boss.GetBool("attack1") || boss.GetBool("attack2"));

        GameManager.currentStage = StageType.Boss3;
        // Reusing the same table object, now set to Shout with a Boss3 profile, makes boss3 shout
        // once marker 3 is tracked.
        table.state = AIState.Shout;
        Host.Set(stateControl, "profile", new List<AIStateProfile> { new AIStateProfile { stage = StageType.Boss3, probList = new List<StateProbabilty> { table } } });
        StateLeft.Watch(Game.Find("boss3").GetComponent<Animator>(), "shout");
        Run("lose 1", "track 3", "wait 1");
        Assert.Contains("shout", StateLeft.Names);
    }

    [Fact]
    public void PlayerShotsHitTheBossPlayAHitAnimationAndOwnedPremiumBulletsJoinThePool()
    {
        Fight(registered: true);
        PurchaseUtility.SetProductAsAcquired("special1");
        var boss = Game.Find("boss1").GetComponent<Animator>();
        StateLeft.Watch(boss, "gethit1", "gethit2");
        Run("track 1", "Shoot", "wait 0.5");
        // A single shot takes the boss from 100 to between 65 and 75. StateLeft should record
        // exactly one hit state, and its bool should be false again afterwards.
        Assert.InRange(GameManager.bossHealth, 65, 75);
        Assert.Single(StateLeft.Names);
        Assert.False(boss.GetBool(StateLeft.Names[0]));

        // Six shots with special1 owned are expected to draw from both the plain and the premium
        // bullets.
        Run("lose 1", "Shoot", "Shoot", "Shoot", "Shoot", "Shoot", "Shoot");
        var names = All<BulletPlayer>().Select(b => b.name).Distinct().OrderBy(n => n);
        Assert.Equal(new[] { "playerBullet", "special1" }, names);
    }

    [Fact]
    public void BeatingABossMovesOnAndTheFourthEndsTheGame()
    {
        Fight();
        // Four shots empty the 100 health, so the stage moves to Boss2, second_intro loads and the
        // boss's health is back to 100.
        Run("track 1", "Shoot", "Shoot", "Shoot", "Shoot", "wait 0.5");
        Assert.Equal("second_intro", SceneManager.GetActiveScene().name);
        Assert.Equal(StageType.Boss2, GameManager.currentStage);
        Assert.Equal(100, GameManager.bossHealth);

        // Setting the stage to Boss4 makes the next win the fourth, which should load
        // congratulations instead of an intro.
        GameManager.currentStage = StageType.Boss4;
        Run("wait 2.6", "track 4", "Shoot", "Shoot", "Shoot", "Shoot", "wait 0.5");
        Assert.Equal("congratulations", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LosingShowsGameOverAndStopsTheFightRetryReplaysQuitLeavesAndLostFocusPauses()
    {
        Fight();
        // One shot and 6 s of boss attacks bring the player's bar to zero.
        Assert.Contains("playerBar 0.00\n", Run("track 1", "Shoot", "wait 6"));
        Assert.Contains("gameOver: Game over!", Screen());
        Assert.True(GameManager.instance.isGameOver);
        // The screen is captured and compared again after 2 s to show the fight stopped.
        var over = Screen();
        Run("wait 2");
        Assert.Equal(over, Screen());

        Run("Retry");
        Assert.Equal("main", SceneManager.GetActiveScene().name);
        // Retry reloads main with both healths reset to 100 and without the game-over text.
        Assert.Equal(new[] { 100f, 100f }, new[] { GameManager.playerHealth, GameManager.bossHealth });
        Assert.DoesNotContain("gameOver", Run("track 1", "focus off"));
        Assert.True(GameManager.instance.isGamePaused);
        Run("Quit");
        Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public async Task RegistrationBySmsSucceedsOnceTheSmsArrivesAndFailsAfterTheLastCheck()
    {
        Menu();
        Assert.Contains("givePhoneNumber", Run("Register_Yes"));
        var sms = Run("type 01811111111", "MobileNumber_Yes");
        Assert.Contains("smsText: fenlalia 01811111111", sms);
        Assert.Contains("open sms:21213?body=fenlalia+01811111111", Run("SMS_Send"));
        (await new HttpClient().PostAsync(Address + "/sms", new StringContent("fenlalia 01811111111"))).EnsureSuccessStatusCode();
        Assert.Contains("+ notification: Registration Successful!", Run("wait 0.5"));
        Assert.True(PurchaseUtility.IsUserRegistered());
        Assert.StartsWith("tel:", PurchaseUtility.GetUserMaskID());
        // Once registered, Register_Yes opens smsWindow instead of asking for a number again.
        Assert.Contains("smsWindow", Run("Register_Yes"));

        Menu();
        // Nothing is typed here, so no SMS arrives. After 1.9 s no outcome is shown (Replace drops
        // the word "Registering"), and 0.3 s later the failure appears, so the last check falls
        // between 1.9 and 2.2 s.
        var failed = Run("Register_Yes", "type", "MobileNumber_Yes", "SMS_Send", "wait 1.9");
        Assert.DoesNotContain("Registration", failed.Replace("Registering", ""));
        Assert.Contains("+ notification: Registration Failed!", Run("wait 0.3"));
        Assert.False(PurchaseUtility.IsUserRegistered());
    }

    [Fact]
    public void StoreAsksToRegisterConfirmsAndBuysThroughTheBillingServer()
    {
        Menu();
        // An unregistered player is asked to register before buying.
        Assert.Contains("registerAfterwards", Run("TryBuyProduct special1"));

        Menu(registered: true);
        Assert.Contains("areYouSure", Run("TryBuyProduct special1"));
        Assert.DoesNotContain("areYouSure", Run("DoNoBuy"));
        // Server.Paying is false here, so the billing server refuses and the product stays
        // unowned.
        Assert.Contains("notification: Purchase Failed!", Run("TryBuyProduct special1", "BuyProduct"));
        Assert.False(PurchaseUtility.IsProductAcquired("special1"));

        Server.Paying = true;
        Assert.Contains("notification: Purchase Success!", Run("TryBuyProduct special1", "BuyProduct"));
        Assert.Contains("already been acquired", Run("TryBuyProduct special1"));
        // The menu is started again so that the new purchase shows as tick1.
        Game.Start(Address);
        Assert.Contains("special1: Special bullet 1\n      tick1", Screen());

        // Menu clears PlayerPrefs, yet buying again answers Already Purchased and marks the
        // product owned again.
        Menu(registered: true);
        Server.Paying = true;
        Assert.Contains("notification: Already Purchased!", Run("TryBuyProduct special1", "BuyProduct"));
        Assert.True(PurchaseUtility.IsProductAcquired("special1"));

        // Play and 2.6 s reach the fight; life1 then raises health from 50 to 70.
        Run("Play", "wait 2.6");
        GameManager.playerHealth = 50;
        Run("TryBuyProduct life1", "BuyProduct");
        Assert.Equal(70, GameManager.playerHealth);
    }

    [Fact]
    public void OutlinedTextHasTwelveCopiesATextHidesAfterShowingAndBulletsSpin()
    {
        Menu();
        var notification = Game.Find("notification");
        notification.GetComponent<Text>().text = "Hi";
        // 156 is the 12 vertices of "Hi" times 13: twelve outline copies plus the original.
        Assert.Contains("notification: Hi [outlined, 156 vertices]", Run("show notification", "wait 1.3"));
        // By 1.5 s the notification is hidden again.
        Assert.Contains("s - notification", Run("wait 0.2"));

        var quads = Enumerable.Range(0, 6).Select(i => new UIVertex { position = new Vector3(i, 0, 0), uv1 = new Vector2(1, 1) }).ToList();
        var mesh = new VertexHelper();
        mesh.AddUIVertexTriangleStream(quads);
        notification.GetComponent<Text>().material.shader = Shader.Find("Text Effects/Fancy Text");
        Run("show notification");
        notification.GetComponent<BetterOutline>().ModifyMesh(mesh);
        var drawn = new System.Collections.Generic.List<UIVertex>();
        mesh.GetUIVertexStream(drawn);
        // 6 vertices times 13 gives 78. The last six are the originals in order, and all 72 copies
        // have uv1.x set to 0 under the Fancy Text shader, where the originals had 1.
        Assert.Equal(78, drawn.Count);
        Assert.Equal(quads.Select(v => v.position.x), drawn.Skip(72).Select(v => v.position.x));
        Assert.All(drawn.Take(72), v => Assert.Equal(0, v.uv1.x));

        Fight();
        Run("track 1", "Shoot");
        var bullet = One<BulletPlayer>().transform;
        // A new bullet starts at 12 degrees, and ForcedRotation 0.25 turns it by another 192.
        Assert.Equal(12, bullet.eulerAngles.z, 2);
        Run("ForcedRotation 0.25");
        Assert.Equal(204, bullet.eulerAngles.z, 2);
    }
}
