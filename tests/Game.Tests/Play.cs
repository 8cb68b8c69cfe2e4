using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game as the start program does: typed commands on scenes it builds.</summary>
static class Play
{
    public static string Do(params string[] commands)
    {
        string screen = "";
        foreach (string command in commands) screen += GameHost.Execute(command);
        return screen;
    }

    /// <summary>A fresh game at the main menu.</summary>
    public static void ToMainMenu(int seed = 1)
    {
        GameHost.Start(seed);
        Do("wait 1", "key Space", "wait 4");
    }

    /// <summary>A fresh game in a run with the character at index.</summary>
    public static void ToRun(int character, bool firstGame = false, int seed = 1)
    {
        ToMainMenu(seed);
        DataManager.instance.isFirstGame = firstGame;
        Do($"click Canvas/Button_Start_{Prefabs.Characters[character]}", "wait 2");
    }

    public static Transform[] Children(Transform parent) => Enumerable.Range(0, parent.childCount).Select(parent.GetChild).ToArray();

    public static PlayerController Player => InGame_GameManager.instance.playerController;

    public static Transform Enemies => GameObject.Find("Enemies").transform;

    /// <summary>An enemy from prefab at offset from the player, under Enemies.</summary>
    public static EnemyController Spawn(GameObject prefab, Vector3 offset)
        => Object.Instantiate(prefab, Player.transform.position + offset, Quaternion.identity, Enemies).GetComponent<EnemyController>();

    public static void NoExceptions() => Assert.Empty(Engine.Exceptions);
}
