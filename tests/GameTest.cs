using System.IO;
using System.Linq;
using AutoChess;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the start's scene as a player would: a fixed seed, PlayerPrefs in a file of the test's
/// own, the Android player, and the scene's own buttons and clicks.
/// </summary>
public abstract class GameTest
{
    protected readonly string prefsFile = Path.GetTempFileName();

    protected GameTest()
    {
        Scene.Register();
        PlayerPrefs.FilePath = prefsFile;
        UnityEngine.Random.InitState(7);
        Application.platform = RuntimePlatform.Android;
        Screen.width = 1080;
        Screen.height = 1920;
        Screen.dpi = 0;
    }

    protected static Scene S => Scene.Current;
    protected static int Gold => int.Parse(S.Gold.text);

    protected static void Start(bool tutorial = false)
    {
        if (!tutorial)
        {
            PlayerPrefs.SetInt("isTutorShown", 1);
        }
        Scene.Load();
    }

    protected static bool Press(string button) => Scene.Press(button);

    protected static void Reward(int times)
    {
        for (int i = 0; i < times; i++)
        {
            Assert.True(Press("reward"));
        }
    }

    protected static Cell Cell(string name) => GameObject.Find(name).GetComponent<Cell>();

    protected static UnitBase UnitAt(string cell) => S.Field.GetUnitByCell(Cell(cell));

    /// <summary>
    /// Rolls (with reward gold) until the unit is offered, buys it and puts it on the cell.
    /// </summary>
    protected static UnitBase Buy(string id, string cell = null)
    {
        for (int tries = 0; tries < 100; tries++)
        {
            int index = S.ShopItems.FindIndex(x => x.gameObject.activeSelf && x.GetDef().unitId == id);
            if (index < 0)
            {
                Reward(2);
                Press("roll");
                continue;
            }
            Reward(5 - Gold);
            var slot = S.Slots.First(x => S.Field.GetUnitByCell(x) == null);
            Assert.True(Press("buy" + index));
            var unit = S.Field.GetUnitByCell(slot);
            if (cell != null)
            {
                Scene.Click(cell);
                Scene.Run(1);
            }
            return unit;
        }
        throw new Xunit.Sdk.XunitException("not offered: " + id);
    }

    /// <summary>
    /// Runs the started round until it is over.
    /// </summary>
    protected static void FightRound()
    {
        for (int i = 0; i < 70 && S.Status.text == "Round"; i++)
        {
            Scene.Run(1);
        }
    }
}
