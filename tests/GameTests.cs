/*
 * Drives the menu and Game scenes through Scenes.Open and Scenes.Step, as the command-line host
 * does, then checks objects, singletons and the AudioSource's played list. Each test starts with
 * Open, which resets the static engine state. Most GameTests first let 30 frames pass so the
 * followers have landed. Because that state is static, the tests are run one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MenuTests
{
    /// <summary>
    /// The sprite names equal the menu's field names, because Placeholders names each placeholder
    /// after its field.
    /// </summary>
    static string Sprite(string button) => GameObject.Find(button).GetComponent<Image>().sprite.name;
    static string Loaded => SceneManager.GetActiveScene().name;

    [Fact]
    public void MusicLoopsOnceTheMenuStarts()
    {
        Scenes.Open("menu");
        Assert.True(GameObject.Find("menu").GetComponent<AudioSource>().loop);
    }

    [Fact]
    public void HoverAndLeaveSwapEachButtonsSprite()
    {
        Scenes.Open("menu");
        foreach (var (button, hovered, left) in new[] { ("Jouer", "jouerOnhover", "jouerDefault"), ("Crédit", "creditOnHover", "creditDefault"), ("Quitter", "quitterOnHover", "quitterDefault") })
        {
            Assert.True(Scenes.Step("hover:" + button));
            Assert.Equal(hovered, Sprite(button));
            Assert.True(Scenes.Step("leave:" + button));
            Assert.Equal(left, Sprite(button));
        }
    }

    [Fact]
    public void PlayShowsTheClickedSpriteAndLoadsGame()
    {
        Scenes.Open("menu");
        // The Image is captured before the click, because the load at the end of that frame
        // destroys the menu objects and Find would then give null.
        var jouer = GameObject.Find("Jouer").GetComponent<Image>();
        Assert.True(Scenes.Step("click:Jouer"));
        Assert.Equal("jouerClique", jouer.sprite.name);
        Assert.Equal("Game", Loaded);
    }

    [Fact]
    public void CreditLoadsCreditAndRetourBringsTheMenuBack()
    {
        Scenes.Open("menu");
        var credit = GameObject.Find("Crédit").GetComponent<Image>();
        Assert.True(Scenes.Step("click:Crédit"));
        Assert.Equal("creditClique", credit.sprite.name);
        Assert.Equal("Crédit", Loaded);
        Assert.True(Scenes.Step("click:Retour"));
        Assert.Equal("menu", Loaded);
    }

    [Fact]
    public void QuitShowsTheClickedSpriteAndQuitsAfterOneAndAHalfSeconds()
    {
        Scenes.Open("menu");
        Assert.True(Scenes.Step("click:Quitter"));
        Assert.Equal("quitterClique", Sprite("Quitter"));
        // 70 frames of 0.02 s are 1.4 s after the click frame, short of the delay in the test's
        // name; the next 5 frames pass it.
        Assert.True(Scenes.Step("-*70"));
        Assert.False(Application.quitRequested);
        Assert.True(Scenes.Step("-*5"));
        Assert.True(Application.quitRequested);
    }
}

public class GameTests
{
    static playerManager Player => playerManager.instance;
    static Vector3 At => Player.transform.position;
    static GameObject[] Followers => GameObject.FindGameObjectsWithTag("Creature");
    static IEnumerable<string> Played => soundManager.instance.GetComponent<AudioSource>().played.Select(c => c.name);
    static gameStateManager State => gameStateManager.instance;
    static Animator Leader => Player.leader.GetComponent<Animator>();

    static void Play(params string[] steps)
    {
        foreach (var step in steps) Assert.True(Scenes.Step(step));
    }

    // The Game scene, once the followers have landed.
    static void Game()
    {
        Scenes.Open("Game");
        Play("-*30");
    }

    [Fact]
    public void WalkingMovesAndFlipsTheCrowdAndAWallStopsOnlyTheWayTowardIt()
    {
        Game();
        Play("D*20");
        // 20 frames are 0.4 s, so moving 1 unit means a walking speed of 2.5 units per second.
        Assert.Equal(1f, At.x, 3);
        Assert.False(Player.leader.GetComponent<SpriteRenderer>().flipX);
        Assert.True(Leader.GetBool("run"));
        Play("Q*10");
        Assert.Equal(0.5f, At.x, 3);
        Assert.True(Player.leader.GetComponent<SpriteRenderer>().flipX);
        Assert.All(Followers, f => Assert.True(f.GetComponent<SpriteRenderer>().flipX));
        Play("D*400");
        Assert.True(Player.wallBlockRight);
        Assert.False(Player.wallBlockLeft);
        // 14 is the wall's face at 14.5 minus the player's half width of 0.5.
        Assert.Equal(14f, At.x, 3);
        Play("Q*10");
        // Walking away from the wall clears the flag after it was blocked.
        Assert.Equal(13.5f, At.x, 3);
        Assert.False(Player.wallBlockRight);
    }

    [Fact]
    public void JumpLiftsThePlayerAndTheFollowersOneStepLater()
    {
        Game();
        // The press is caught in its frame and read on the next physics step.
        Play("E", "-");
        // "E" holds the key for one frame and "-" releases it, so the jump is read only once.
        Assert.True(At.y > 0.5f);
        Assert.Equal("jump1", Played.Last());
        Assert.True(Leader.GetBool("jump"));
        // One frame after the jump, the followers are still on the ground.
        Assert.All(Followers, f => Assert.True(f.GetComponent<crowdMover>().groundedBody));
        Play("-");
        Assert.All(Followers, f => Assert.True(f.GetComponent<Rigidbody2D>().velocity.y > 0f));
        Play("-*60");
        Assert.True(Player.isGrounded);
        Assert.Equal(0.5f, At.y, 3);
        Assert.True(Leader.GetBool("idle"));
        Assert.All(Followers, f => Assert.True(f.transform.position.y == 0.5f && f.GetComponent<crowdMover>().groundedBody));
    }

    [Fact]
    public void GlideSpendsEnergyPollutesAndMakesTheFollowersGlide()
    {
        Game();
        Player.energy = 1f;
        Play("Space", "-");
        Assert.Equal(0f, Player.energy);
        // One glide adds 0.1 pollution.
        Assert.Equal(0.1f, State.currentPollutionState, 3);
        Assert.Equal("jump2", Played.Last());
        Play("-");
        // The glide force is twice the jump force.
        Assert.All(Followers, f => Assert.True(f.GetComponent<Rigidbody2D>().velocity.y > 10f));
    }

    [Fact]
    public void NoJumpOrGlideInTheAir()
    {
        Game();
        Player.energy = 5f;
        // The second E and the Space come while the player is in the air, so only the first jump
        // sounds and no energy is spent.
        Play("E", "-", "E", "-", "Space", "-");
        Assert.Single(Played, "jump1");
        Assert.Equal(5f, Player.energy);
    }

    [Fact]
    public void NoGlideOnceEnergyIsSpent()
    {
        Game();
        // The energy starts spent, so Space does nothing.
        Play("Space", "-");
        Assert.True(Player.isGrounded);
        Assert.Empty(Played);
        Assert.Equal(0f, State.currentPollutionState);
    }

    [Fact]
    public void PumpingMovesEnergyFromThePlantUntilItDies()
    {
        Game();
        var plant = GameObject.FindWithTag("Plant").GetComponent<plantManager>();
        // 140 frames at 2.5 units per second bring the player from 0 to x = 7, onto the plant. Ten
        // frames of F then move 0.2 energy out of its 0.5.
        Play("D*140", "F*10");
        Assert.Equal(0.2f, Player.energy, 3);
        Assert.Equal(0.3f, plant.energyStock, 3);
        Assert.Equal(0.2f, State.currentEnvironmentDestroyState, 3);
        Assert.Equal("powerCharge", Played.Last());
        // Thirty more frames of pumping empty the plant.
        Play("F*30");
        var energy = Player.energy;
        // An empty plant gives nothing more, while the destruction still grows.
        Play("F*10");
        Assert.Equal(energy, Player.energy);
        Assert.Equal(1f, State.currentEnvironmentDestroyState, 3);
        Assert.Single(Played, n => n.StartsWith("plantDeath"));
    }

    [Fact]
    public void EatingCountsTheFoodAndRemovesItShortlyAfter()
    {
        Game();
        // 45 frames bring the player to x = 2.25, where its box touches the first food at 3 (0.5 +
        // 0.25 apart). The food is counted at once but destroyed only after a delay.
        Play("D*45");
        Assert.Equal(1, State.currentFoodState);
        Assert.StartsWith("eat", Played.Last());
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Food").Length);
        Play("-*6");
        Assert.Single(GameObject.FindGameObjectsWithTag("Food"));
    }

    [Fact]
    public void TheBubbleShowsOnlyInsideThePnjsTrigger()
    {
        Game();
        var bubble = GameObject.FindWithTag("PNJ").GetComponentInChildren<Canvas>();
        // 220 frames bring the player to x = 11, inside the PNJ's 2-wide trigger; 60 more frames
        // carry it past.
        Play("D*220");
        Assert.True(bubble.enabled);
        Play("D*60");
        Assert.False(bubble.enabled);
    }

    [Fact]
    public void FollowersLandAtThePlayersHeightRunAfterItAndStopNearIt()
    {
        Scenes.Open("Game");
        Assert.All(Followers, f => Assert.False(f.GetComponent<crowdMover>().groundedBody));
        Play("-*30");
        Assert.All(Followers, f => Assert.True(f.GetComponent<crowdMover>().groundedBody));
        // The followers land on the ground at the same y = 0.5 as the player.
        Assert.All(Followers, f => Assert.Equal(At.y, f.transform.position.y));
        Play("D*40");
        Assert.All(Followers, f => Assert.True(f.GetComponent<Animator>().GetBool("run")));
        Play("-*60");
        Assert.All(Followers, f => Assert.True(f.GetComponent<Animator>().GetBool("idle")));
        // The slack of 0.01 above the stopping distance of 1 allows for float rounding.
        Assert.All(Followers, f => Assert.InRange(At.x - f.transform.position.x, 0f, 1.01f));
    }

    [Fact]
    public void TheFollowersAreRescannedByTagNpcWhenAsked()
    {
        Game();
        var npc = Followers[0];
        // The changed tag only takes effect once followersChecking asks for a rescan.
        npc.tag = "Npc";
        Player.followersChecking = true;
        Play("-");
        Assert.Equal(new[] { npc }, Player.followers);
        Assert.False(Player.followersChecking);
    }

    [Fact]
    public void TheCameraFollowsXAndTrailsOnlyAboveTheJumpLimit()
    {
        Game();
        var camera = GameObject.FindWithTag("MainCamera").transform;
        Play("D*20");
        Assert.Equal(At.x, camera.position.x);
        // Holding E keeps the peak between 1.5 and 2.5, under the jump limit, so the camera stays
        // at y = 0.
        Play("E*20");
        Assert.InRange(At.y, 1.5f, 2.5f);
        Assert.Equal(0f, camera.position.y);
        Player.energy = 1f;
        // The glide lifts the player above 2.5, and the camera then trails it by exactly that
        // limit.
        Play("-*40", "Space*20");
        Assert.True(At.y > 2.5f);
        Assert.Equal(At.y - 2.5f, camera.position.y, 4);
    }

    [Fact]
    public void ThePlayerIsOneAcrossSceneLoads()
    {
        Game();
        var first = Player;
        // Reloading Game builds a second Player object; the assertions require that only the first
        // one remains.
        SceneManager.LoadScene("Game");
        Play("-");
        Assert.Same(first, Player);
        Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
    }
}
