// Does Unity's part: builds the scenes that the scripts look up, plays the steps given on the command
// line (see README.md) and prints the loaded scene's state after each.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// A run always begins on the menu, so the steps must click Jouer before any Game step can work.
Scenes.Open("menu");
Console.WriteLine(Scenes.State());
foreach (var step in args)
{
    // A step that does not parse, or that names a button missing from the current scene, runs no
    // frame.
    if (!Scenes.Step(step)) { Console.WriteLine($"skipped: {step}"); continue; }
    Console.WriteLine(Scenes.State());
    // Any steps still left after the quit request are dropped.
    if (Application.quitRequested) { Console.WriteLine("the game quits"); return; }
}

public static class Scenes
{
    // What Unity's event system calls on menu for each button.
    static readonly Dictionary<string, Action<menu>> buttons = new Dictionary<string, Action<menu>>
    {
        ["hover:Jouer"] = m => m.onHoverJouer(), ["leave:Jouer"] = m => m.onExitJouer(), ["click:Jouer"] = m => m.play(),
        ["hover:Crédit"] = m => m.onHoverCredit(), ["leave:Crédit"] = m => m.onExitCredit(), ["click:Crédit"] = m => m.credit(),
        ["hover:Quitter"] = m => m.onHoverQuitter(), ["leave:Quitter"] = m => m.onExitQuitter(), ["click:Quitter"] = m => m.quit(),
        ["click:Retour"] = m => m.men(),
    };

    // Starts from nothing with the named scene loaded and started.
    public static void Open(string scene)
    {
        Engine.Reset();
        // Reset removes earlier handlers, so each Open subscribes exactly one builder.
        SceneManager.sceneLoaded += loaded => Build(loaded.name);
        SceneManager.LoadScene(scene);
        // LoadScene only records the name. The load happens at the end of this frame: sceneLoaded
        // builds the objects, then Awake and Start run on them.
        Engine.Frame();
    }

    public static void Build(string scene)
    {
        // Any other name, even an unknown one, builds a menu; only "Crédit" gives the layout with
        // Retour.
        if (scene == "Game") Game();
        else Menu(scene);
    }

    // A button press or keys joined with '+' ('-' for none), then one frame, or N frames with '*N'.
    public static bool Step(string step)
    {
        var parts = step.Split('*');
        int frames = 1;
        // "D*20" gives the parts D and 20, so 20 frames. "D*x" and "D*2*3" are rejected. A count
        // of 0 or less parses, runs no frame and still returns true.
        if (parts.Length > 2 || parts.Length == 2 && !int.TryParse(parts[1], out frames)) return false;
        var keys = new List<KeyCode>();
        // A button press is applied once, before its frames, and holds no key during them.
        if (buttons.TryGetValue(parts[0], out var press))
        {
            // The button object must exist in the current scene: on the menu "click:Retour" fails,
            // and in Game every button fails.
            if (GameObject.Find(parts[0].Split(':')[1]) == null) return false;
            // The press only changes state; a scene load it asks for happens at the end of the
            // next frame.
            press(GameObject.Find("menu").GetComponent<menu>());
        }
        else if (parts[0] != "-")
            foreach (var name in parts[0].Split('+'))
                if (Enum.TryParse(name, out KeyCode key)) keys.Add(key);
                else return false;
        // The same keys are held each frame, so GetKeyDown is true only in the first frame of
        // "*N". The loop stops early once the game asks to quit.
        for (int i = 0; i < frames && !Application.quitRequested; i++) Engine.Frame(keys.ToArray());
        return true;
    }

    /// <summary>
    /// A width of 0 means no collider. The components are added in the order given, and their Awake
    /// runs only at the next frame's Init.
    /// </summary>
    static GameObject Make(string name, string tag, float x, float y, float width, float height, bool trigger, params Type[] components)
    {
        var made = new GameObject(name) { tag = tag };
        made.transform.position = new Vector2(x, y);
        if (width > 0f)
        {
            var box = made.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = trigger;
        }
        foreach (var type in components) made.AddComponent(type);
        return made;
    }

    // Art and sound are blank placeholders named after the field that holds them.
    static void Placeholders(MonoBehaviour script)
    {
        // Only public fields are set. Each placeholder carries its field's name, so "jump1" or
        // "jouerDefault" is what State and the tests read back.
        foreach (var field in script.GetType().GetFields().Where(f => f.FieldType == typeof(Sprite) || f.FieldType == typeof(AudioClip)))
        {
            var art = (UnityEngine.Object)Activator.CreateInstance(field.FieldType);
            art.name = field.Name;
            field.SetValue(script, art);
        }
    }

    public static void Menu(string scene)
    {
        var m = Make("menu", "Untagged", 0f, 0f, 0f, 0f, false, typeof(menu), typeof(AudioSource)).GetComponent<menu>();
        Placeholders(m);
        // The clip is set before menu's Awake and Start run, since those run only at the Init
        // after the load.
        m.GetComponent<AudioSource>().clip = m.main;
        // The Crédit scene holds only the menu object and Retour.
        if (scene == "Crédit")
        {
            Make("Retour", "Untagged", 0f, -2f, 0f, 0f, false, typeof(Image));
            return;
        }
        Make("Jouer", "Untagged", 0f, 1f, 0f, 0f, false, typeof(Image)).GetComponent<Image>().sprite = m.jouerDefault;
        Make("Crédit", "Untagged", 0f, 0f, 0f, 0f, false, typeof(Image)).GetComponent<Image>().sprite = m.creditDefault;
        Make("Quitter", "Untagged", 0f, -1f, 0f, 0f, false, typeof(Image)).GetComponent<Image>().sprite = m.quitterDefault;
    }

    public static void Game()
    {
        // The ground spans x from -10 to 40, and its top is at y = 0.
        Make("Ground", "Ground", 15f, -0.5f, 50f, 1f, false);
        // The thin trigger overlaps the bottom of anything that rests on the ground.
        Make("GroundTrigger", "Untagged", 15f, 0f, 50f, 0.1f, true, typeof(groundManager));
        // The player's 1×1 box centred at y = 0.5 sits exactly on the ground top.
        var player = Make("Player", "Player", 0f, 0.5f, 1f, 1f, false, typeof(playerManager), typeof(Rigidbody2D), typeof(Animator), typeof(SpriteRenderer));
        // A jump stays under the camera's jump limit and lands before the followers do.
        player.GetComponent<Rigidbody2D>().gravityScale = 2f;
        Make("Leader", "Leader", 0f, 0.5f, 0f, 0f, false, typeof(Animator), typeof(SpriteRenderer)).transform.parent = player.transform;
        // The followers are at x = -1.5 and -3 and start 1 unit up, so they fall for their first
        // frames. With stoppingDistance 1, they stop one unit from their destination.
        for (int i = 1; i <= 2; i++)
            Make("Creature" + i, "Creature", -1.5f * i, 1.5f, 1f, 1f, false, typeof(crowdMover), typeof(PolyNavAgent),
                typeof(Rigidbody2D), typeof(Animator), typeof(SpriteRenderer)).GetComponent<PolyNavAgent>().stoppingDistance = 1f;
        Make("Camera", "MainCamera", 0f, 0f, 0f, 0f, false, typeof(cameraMover));
        Make("Food", "Food", 3f, 0.5f, 0.5f, 0.5f, true);
        Make("Food", "Food", 4f, 0.5f, 0.5f, 0.5f, true);
        // The plant holds 0.5 energy to give.
        Make("Plant", "Plant", 7f, 1f, 2f, 2f, true, typeof(plantManager)).GetComponent<plantManager>().energyStock = 0.5f;
        var pnj = Make("PNJ", "PNJ", 11f, 1f, 2f, 2f, true);
        // The bubble is a child of PNJ and starts hidden, so PNJ's scripts can find it with
        // GetComponentInChildren.
        var bubble = Make("Bubble", "Untagged", 11f, 2.5f, 0f, 0f, false, typeof(Canvas));
        bubble.transform.parent = pnj.transform;
        bubble.GetComponent<Canvas>().enabled = false;
        // The wall's left face is at x = 14.5, so the player's box stops with its centre at 14.
        Make("Wall", "Wall", 15f, 2f, 1f, 4f, false);
        Placeholders(Make("soundManager", "Untagged", 0f, 0f, 0f, 0f, false, typeof(soundManager), typeof(AudioSource)).GetComponent<soundManager>());
        Make("gameStateManager", "Untagged", 0f, 0f, 0f, 0f, false, typeof(gameStateManager));
    }

    /// <summary>
    /// Gives the names of the set flags among the four, joined by '+'. The result is empty if none
    /// is set.
    /// </summary>
    static string Animation(GameObject owner)
    {
        var animator = owner.GetComponent<Animator>();
        return string.Join("+", new[] { "idle", "run", "jump", "petitjeump" }.Where(animator.GetBool));
    }

    public static string State()
    {
        var scene = SceneManager.GetActiveScene().name;
        // Outside Game, only buttons present in the scene are listed; a button with no sprite
        // shows "-".
        if (scene != "Game")
            return scene + ": " + string.Join(" ", new[] { "Jouer", "Crédit", "Quitter", "Retour" }.Select(GameObject.Find).Where(b => b != null)
                .Select(b => $"{b.name}={b.GetComponent<Image>().sprite?.name ?? "-"}")) + $" music loops={GameObject.Find("menu").GetComponent<AudioSource>().loop}";
        // Reads the singletons, so it needs a frame to have run Awake on the Game scene.
        var p = playerManager.instance;
        var state = gameStateManager.instance;
        var followers = GameObject.FindGameObjectsWithTag("Creature")
            .Select(g => $"{g.transform.position} {(g.GetComponent<crowdMover>().groundedBody ? "grounded" : "airborne")} {Animation(g)}");
        return $"Game: player {p.transform.position} grounded={p.isGrounded} energy={p.energy:F2} walls L/R={p.wallBlockLeft}/{p.wallBlockRight}"
            + $" | leader {Animation(p.leader)} flipX={p.leader.GetComponent<SpriteRenderer>().flipX} | followers {string.Join(", ", followers)}"
            + $" | camera {GameObject.FindWithTag("MainCamera").transform.position}"
            + $" | food eaten={state.currentFoodState} pollution={state.currentPollutionState:F2} destruction={state.currentEnvironmentDestroyState:F2}"
            + $" | sound {soundManager.instance.GetComponent<AudioSource>().played.LastOrDefault()?.name ?? "-"}"
            + $" | plant stock={GameObject.FindWithTag("Plant").GetComponent<plantManager>().energyStock:F2} food left={GameObject.FindGameObjectsWithTag("Food").Length}"
            + $" | bubble shows={GameObject.FindWithTag("PNJ").GetComponentInChildren<Canvas>().enabled}";
    }
}
