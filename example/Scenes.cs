/*
 * Builds each scene's objects in code whenever the host loads that scene. Register maps scene
 * names to builders, and the server address is baked into the store's URLs. Add sets a component's
 * fields from name/value pairs through Host.Set, so a misspelt name throws MissingFieldException.
 * MainMenu and MainScene both finish with Store, which creates the shop's dialogs and wires
 * StoreControl to them. The intro and congratulations scenes hold only a LoadNextScene. MainScene
 * makes four markers, each with a boss, and fills the detection, AI and player tables with one
 * entry per StageType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ParticleFX03;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// The host's part that Unity's scene files would hold: each scene's objects, made in code, with
/// their serialized fields set as the Inspector would. The values are this example's own.
/// </summary>
public static class Scenes
{
    public static void Register(string server)
    {
        // The builders are lambdas, so every load of a scene builds fresh objects; registering a
        // name twice keeps the last builder.
        Host.AddScene("mainmenu", () => MainMenu(server));
        // Each of the four intro scenes holds only a LoadNextScene that leads to main.
        foreach (var intro in new[] { "first_intro", "second_intro", "third_intro", "forth_intro" }) Host.AddScene(intro, () => Next("main"));
        Host.AddScene("congratulations", () => Next("mainmenu"));
        Host.AddScene("main", () => MainScene(server));
    }

    /// <summary>
    /// at is applied after parenting and is a world position; with no parent the object sits at the
    /// scene root, and the default places it at the origin.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null, Vector3 at = default)
    {
        var made = new GameObject(name);
        made.transform.SetParent(parent?.transform);
        made.transform.position = at;
        return made;
    }

    /// <summary>
    /// fields alternates name and value: Add&lt;T&gt;(o, "a", 1, "b", x) sets a to 1 and then b to
    /// x. An odd count makes fields[i + 1] throw, and a name that is not a string throws
    /// InvalidCastException.
    /// </summary>
    private static T Add<T>(GameObject owner, params object[] fields) where T : Component
    {
        // Builders run inside Host.Load with its building flag set, which holds Awake and OnEnable
        // back until the whole scene exists. The fields set just below are therefore in place
        // before a script first runs.
        var component = owner.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Host.Set(component, (string)fields[i], fields[i + 1]);
        return component;
    }

    private static GameObject Label(GameObject parent, string name, string text)
    {
        var label = Make(name, parent);
        label.AddComponent<Text>().text = text;
        return label;
    }

    private static void Next(string scene) => Add<LoadNextScene>(Make("LoadNextScene"), "loadNextScene", scene);

    private static void MainMenu(string server)
    {
        var canvas = Make("Canvas");
        var help = Label(canvas, "help", "Point the camera at a boss's marker, then Shoot until it falls.");
        Add<MainMenuController>(Make("MainMenuController"), "mainMenuSceneName", "first_intro", "helpObj", help);
        // true: the menu's store gets a tick under each special product and stays shown at start.
        Store(canvas, server, true);
    }

    /// <summary>
    /// In the main scene (mainMenu false) no ticks are made, so tick1 to tick3 are set to null, and
    /// the store panel joins the dialogs hidden at start.
    /// </summary>
    private static void Store(GameObject canvas, string server, bool mainMenu)
    {
        var store = Make("store", canvas);
        var ticks = new GameObject[3];
        for (int i = 1; i <= 3; i++)
        {
            var product = Label(store, "special" + i, "Special bullet " + i);
            if (mainMenu) ticks[i - 1] = Make("tick" + i, product);
        }
        Label(store, "life1", "20 health");
        var phone = Label(canvas, "givePhoneNumber", "Your mobile number:");
        var sms = Label(canvas, "smsWindow", "Send this SMS to 21213:");
        // The notification is built inactive with an outline effect and SelfHideAfterEnable; it is
        // the one object here that Program.Draw reports as outlined.
        var notification = Label(canvas, "notification", string.Empty);
        notification.AddComponent<BetterOutline>();
        notification.AddComponent<SelfHideAfterEnable>();
        notification.SetActive(false);
        // The order matters: dialogs[0], [1], [5] and [6] are read by index below, so an entry
        // inserted earlier shifts those fields.
        var dialogs = new List<GameObject>
        {
            Label(canvas, "registerInit", "Register by SMS?"),
            Label(canvas, "registerAfterwards", "Register first to buy."),
            phone, sms, notification,
            Label(canvas, "areYouSure", "Are you sure?"),
            Label(canvas, "loader", "Loading...")
        };
        if (!mainMenu) dialogs.Add(store);
        // The "registering" label is made inline, outside dialogs, so it is not in
        // allObjHideAtStart.
        Add<StoreControl>(Make("StoreControl"),
            "registrationCheckURL", server + "/sms", "buyUrl", server + "/payment", "IsItMainMenu", mainMenu,
            "registerInit", dialogs[0], "registerAfterwards", dialogs[1], "givePhoneNumber", phone, "smsWindow", sms,
            "notification", notification, "areYouSure", dialogs[5], "loader", dialogs[6],
            "registering", Label(canvas, "registering", "Registering..."),
            "allObjHideAtStart", dialogs.ToArray(), "allObjShowAtStart", new GameObject[0],
            "mobNumInput", Make("mobNumInput", phone).AddComponent<InputField>(),
            "notificationTXT", notification.GetComponent<Text>(), "dynamicSMS_TXT", Label(sms, "smsText", string.Empty).GetComponent<Text>(),
            "tick1", ticks[0], "tick2", ticks[1], "tick3", ticks[2]);
    }

    /// <summary>
    /// The bullet is built as a scene object and then made a prefab, so its scripts stay dormant
    /// until Instantiate copies it; every copy has a 0.2 collider and the Rotating speed (0, 0,
    /// 720).
    /// </summary>
    private static GameObject Bullet<T>(string name) where T : Component
    {
        var bullet = Make(name);
        bullet.AddComponent<T>();
        bullet.AddComponent<SphereCollider>().radius = 0.2f;
        Add<Rotating>(bullet, "rotationSpeed", new Vector3(0, 0, 720));
        return Host.MakePrefab(bullet);
    }

    private static void MainScene(string server)
    {
        var canvas = Make("Canvas");
        var player = Make("ARCamera");
        player.tag = "arPlayer";
        player.AddComponent<SphereCollider>();
        // bars[0] is the player's bar and bars[1] the boss's; the GameManager and
        // GameSceneUIVizController fields below depend on that order.
        var bars = new[] { Make("playerLifebar", canvas), Make("bossLifebar", canvas) };
        var manager = Add<GameManager>(Make("GameManager"), "gameOverObject", Label(canvas, "gameOver", "Game over!"),
            "playerBar", Make("playerBar", bars[0]).AddComponent<Image>(), "bossBar", Make("bossBar", bars[1]).AddComponent<Image>());
        var detection = Make("DetectionControl").AddComponent<DetectionControl>();

        // DetectionData is a non-public type nested in DetectionControl, so it is reached by
        // reflection. The list is built as List<DetectionData> through MakeGenericType rather than
        // as a list of object.
        var dataType = typeof(DetectionControl).GetNestedType("DetectionData", BindingFlags.NonPublic);
        var detectionData = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(dataType));
        var world = Add<WorldAppearControl>(Make("WorldAppearControl"), "detectionControl", detection);
        var ui = Add<GameSceneUIVizController>(Make("GameSceneUIVizController"), "detectionControl", detection,
            "killedBossUI", Label(canvas, "killedBossUI", "This boss is already beaten."),
            "notYetBossUI", Label(canvas, "notYetBossUI", "Not yet! Beat the bosses before it."),
            "correctBossInstruction", Label(canvas, "correctBossInstruction", "Shoot the boss before it beats you!"),
            "bossLifebar", bars[1], "playerLifebar", bars[0]);
        var profiles = new List<AIStateProfile>();
        var infos = new AIStateInfo[4];
        var items = new SpawnableItemPlayer[4];
        var bossBullet = Bullet<BulletAI>("bossBullet");
        var premium = new[] { Bullet<BulletPlayer>("special1"), Bullet<BulletPlayer>("special2"), Bullet<BulletPlayer>("special3") };
        var playerBullet = Bullet<BulletPlayer>("playerBullet");
        // One entry per boss: boss 1 gets gethit1-2 and attack1-2, boss 2 gets gethit1-3 and
        // attack1-6, and bosses 3 and 4 get gethit1 and attack1-3.
        int[] hits = { 2, 3, 1, 1 }, attacks = { 2, 6, 3, 3 };

        for (int i = 0; i < 4; i++)
        {
            var stage = (StageType)i;
            // Markers stand 3 units apart on x at z 5; marker3 is at (6, 0, 5).
            var at = new Vector3(3 * i, 0, 5);
            var marker = Make("marker" + (i + 1), null, at);
            // The boss is placed at its marker's own point, so its local offset is zero and it
            // shows or hides with the marker.
            var boss = Make("boss" + (i + 1), marker, at);
            boss.tag = "boss";
            boss.AddComponent<SphereCollider>().radius = 1;
            var animator = boss.AddComponent<Animator>();
            for (int h = 1; h <= hits[i]; h++) Host.Bind(animator, "gethit" + h, new BetterTrigger { propName = "gethit" + h });
            for (int a = 1; a <= attacks[i]; a++) Host.Bind(animator, "attack" + a, new BetterTrigger { propName = "attack" + a });
            // Only bosses 3 and 4 get a shout trigger, matching the Shout entry their profiles get
            // below.
            if (i >= 2) Host.Bind(animator, "shout", new BetterTrigger { propName = "shout" });
            // Field names are built from the boss number, e.g. crossBoss3 and boss3UI for i = 2.
            Host.Set(world, "crossBoss" + (i + 1), Make("cross", marker, at));
            Host.Set(ui, "boss" + (i + 1) + "UI", Label(canvas, "boss" + (i + 1) + "UI", "Boss " + (i + 1)));

            var data = Activator.CreateInstance(dataType);
            Host.Set(data, "target", marker.transform);
            Host.Set(data, "bindingStage", stage);
            // The marker's ImageTargetBehaviour is what Program's track and lose commands switch.
            Host.Set(data, "targetScript", marker.AddComponent<ImageTargetBehaviour>());
            detectionData.Add(data);

            var chances = new List<StateProbabilty> { new StateProbabilty { state = AIState.Meele, probablity = 0.3f } };
            // Bosses 1 and 2 list only Meele at 0.3. Bosses 3 and 4 list Shout at 0.2 first, then
            // Meele at 0.3.
            if (i >= 2) chances.Insert(0, new StateProbabilty { state = AIState.Shout, probablity = 0.2f });
            profiles.Add(new AIStateProfile { stage = stage, probList = chances });

            // Boss shots spawn from a point on the boss and aim at a point on the player, with
            // 15-20 damage and 8-10 speed, the same for every stage.
            infos[i] = new AIStateInfo
            {
                bindingStage = stage, bossAnim = animator, shootInterval = 0.6f, meeleAttackIntervalIfApplicable = 0.5f,
                meeleDamageMax = 15, meeleDamageMin = 10, bulletDamageMax = 20, bulletDamageMin = 15, bulletSpeedMax = 10, bulletSpeedMin = 8,
                prefabList = new[] { bossBullet.transform }, spawnPositions = new[] { Make("spawn", boss, at).transform },
                targetPositions = new[] { Make("target", player).transform }
            };
            // Player shots go the other way, from the player to the boss, with 25-35 damage; every
            // stage shares the three special prefabs as its premium list.
            items[i] = new SpawnableItemPlayer
            {
                bindingStage = stage, prefabList = new[] { playerBullet.transform }, premiumList = Array.ConvertAll(premium, p => p.transform),
                spawnPositions = new[] { Make("spawn", player).transform }, targetPositions = new[] { Make("target", boss, at).transform },
                bulletDamageMax = 35, bulletDamageMin = 25, bulletSpeedMax = 20, bulletSpeedMin = 15
            };
        }

        // The list is assigned after the loop, so it holds all four markers in stage order.
        Host.Set(detection, "allDetectionData", detectionData);
        Host.Set(detection, "gameMan", manager);
        var ai = Make("AI");
        // Both AI scripts sit on one object, and AIControl is handed the AIStateControl created
        // just before it.
        var stateControl = Add<AIStateControl>(ai, "detectionControl", detection, "profile", profiles);
        Add<AIControl>(ai, "stateControl", stateControl, "detectionControl", detection, "allStateInfo", infos);
        Add<PlayerControl>(player, "allItemList", items);
        // false: main-scene store, hidden at start and without ticks.
        Store(canvas, server, false);
    }
}
