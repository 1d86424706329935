using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The scripts keep static state (GameManager's healths and stage, PlayerPrefs).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example's scenes with typed commands, as a player would, against the stand-in server
/// on a free port of this machine.
/// </summary>
public static class Play
{
    public static readonly string Address = StartServer();

    private static string StartServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server.Start(port);
        return "http://127.0.0.1:" + port;
    }

    public static void Menu(bool registered = false)
    {
        PlayerPrefs.DeleteAll();
        Server.Paying = false;
        Random.InitState(7);
        if (registered)
        {
            PurchaseUtility.SaveMobileNumber("01700000000");
            PurchaseUtility.SaveUserMaskID("tel:test");
            PurchaseUtility.MakeRegistered();
        }
        Game.Start(Address);
    }

    public static void Fight(bool registered = false)
    {
        Menu(registered);
        Run("Play", "wait 2.6");
    }

    public static string Run(params string[] commands)
    {
        var output = new StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(output);
        foreach (var command in commands) Game.Command(command, output);
        System.Console.SetOut(console);
        return output.ToString();
    }

    public static string Screen() => string.Join("\n", Game.Screen());

    public static List<T> All<T>() => Game.Objects().Select(o => o.GetComponent<T>()).Where(c => c != null).ToList();

    public static T One<T>() => All<T>().Single();
}

/// <summary>
/// Records each animator state that is left, bound beside the scene's BetterTriggers.
/// </summary>
public class StateLeft : StateMachineBehaviour
{
    public static readonly List<string> Names = new List<string>();
    private readonly string state;

    private StateLeft(string state) => this.state = state;

    public static void Watch(Animator animator, params string[] states)
    {
        Names.Clear();
        foreach (var state in states) Host.Bind(animator, state, new StateLeft(state));
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) => Names.Add(state);
}
